using System;
using System.Xml.Serialization;

namespace Brimerel.Automation.Motion.Framework.Locations
{
	/// <summary>
	/// A location in joint space.
	/// </summary>
	public class JointLocation : AxisLocation
	{
		private double angularRadius;
		private double linearRadius;

		/// <summary>
		/// Gets the angular radius.
		/// </summary>
		public virtual double AngularRadius
		{
			get 
			{ 
				return angularRadius;
			}

			set
			{
				this.angularRadius = value;
			}
		}

		/// <summary>
		/// Gets the linear radius.
		/// </summary>
		public virtual double LinearRadius
		{
			get
			{
				return linearRadius;
			}

			set
			{
				this.linearRadius = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="JointLocation"/> class.
		/// </summary>
		public JointLocation()
			: base()
		{

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="JointLocation"/> class.
		/// </summary>
		/// <param name="oldLocation">The old location.</param>
		public JointLocation(JointLocation oldLocation)
			: base(oldLocation)
		{
			// The radii are copied with the axes so a cloned joint location keeps its blending
			// radii.
			angularRadius = oldLocation.angularRadius;
			linearRadius = oldLocation.linearRadius;
		}

		/// <summary>
		/// Utility method.
		/// </summary>
		public static JointLocation Interpolate(JointLocation start, JointLocation end, double t)
		{
			if (start == null)
			{
				throw new ArgumentNullException("start");
			}

			if (end == null)
			{
				throw new ArgumentNullException("end");
			}

			// As for motor locations, null is returned rather than thrown for invalid or
			// mismatched ends.
			if (!start.Valid || !end.Valid || start.OffsetInvariant != end.OffsetInvariant)
			{
				return null;
			}

			JointLocation newJloc = new JointLocation(start);
			for (int i = 0; i < AxisLocation.NumberOfAxes; i++)
			{
				newJloc[i] = (1 - t) * start[i] + t * end[i];
			}
			// The radii blend with the same factor as the axes; for example, radii 2 and 6 at t
			// 0.5 give 4.
			newJloc.LinearRadius = (1 - t) * start.LinearRadius + t * end.LinearRadius;
			newJloc.AngularRadius = (1 - t) * start.AngularRadius + t * end.AngularRadius;
			newJloc.Valid = true;
			return newJloc;
		}

		/// <summary>
		/// Deeps the clone.
		/// </summary>
		public override GenericLocation DeepClone()
		{
			return new JointLocation(this);
		}
	}
}
