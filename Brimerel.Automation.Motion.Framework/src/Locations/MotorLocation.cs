using System;
namespace Brimerel.Automation.Motion.Framework.Locations
{
	/// <summary>
	/// A Location stored in motor space.
	/// </summary>
	public class MotorLocation : AxisLocation
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MotorLocation"/> class.
		/// </summary>
		public MotorLocation() : base() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="MotorLocation"/> class from an older location.
		/// </summary>
		/// <param name="oldLocation">The old location.</param>
		public MotorLocation(MotorLocation oldLocation) : base(oldLocation)
		{
		}

		/// <summary>
		/// Interpolates in motor Location by a factor.
		/// </summary>
		/// <param name="start">The start.</param>
		/// <param name="end">The end.</param>
		/// <param name="t">The t.</param>
		/// <returns>Resulting Location.</returns>
		public static MotorLocation Interpolate(MotorLocation start, MotorLocation end, double t)
		{
			if (start == null)
			{
				throw new ArgumentNullException("start");
			}

			if (end == null)
			{
				throw new ArgumentNullException("end");
			}

			// Interpolation is refused, returning null, when either end is invalid or the two
			// differ in offset invariance, since mixing them gives no meaningful location.
			if (!start.Valid || !end.Valid || start.OffsetInvariant != end.OffsetInvariant)
			{
				return null;
			}

			// Copying the start carries over its base-location fields, such as offset invariance,
			// into the result.
			MotorLocation newMloc = new MotorLocation(start);
			for (int i = 0; i < AxisLocation.NumberOfAxes; i++)
			{
				// Linear blend per axis; t of 0 gives the start and 1 gives the end, and t outside
				// 0 to 1 extrapolates without clamping. For example, start 0, end 10 and t 0.25
				// give 2.5.
				newMloc[i] = (1 - t) * start[i] + t * end[i];
			}
			newMloc.Valid = true;
			return newMloc;
		}

		/// <summary>
		/// Deeps the clone.
		/// </summary>
		public override GenericLocation DeepClone()
		{
			return new MotorLocation(this);
		}
	}
}
