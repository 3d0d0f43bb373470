using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Brimerel.Automation.Motion.Framework.Locations
{
	/// <summary>
	/// Represents the position of the the eight axes of the ACC robot.
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(JointLocation))]
	[XmlInclude(typeof(MotorLocation))]
	public class AxisLocation : GenericLocation
	{

		/// <summary>
		/// The array is sized by a constant; changing the axis count also requires adding or
		/// removing the matching AxisN properties used for XML serialization.
		/// </summary>
		private double[] axes = new double[numberOfAxes];
		private const int numberOfAxes = 8;

		/// <summary>
		/// Gets or sets the value for the specified axis by indexing.
		/// </summary>
		public double this[int i] { get { return axes[i]; } set { axes[i] = value; } }

		/// <summary>
		/// Gets the number of axes, which determine a location.
		/// </summary>
		/// <value>8 for the ACC.</value>
		[XmlIgnore]
		public static int NumberOfAxes { get { return numberOfAxes; } }

		/// <summary>
		/// Gets or sets the value for the first axis.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(0d)]
		public double Axis0 { get { return this[0]; } set { this[0] = value; } }

		/// <summary>
		/// Gets or sets the value for the second axis.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(0d)]
		public double Axis1 { get { return this[1]; } set { this[1] = value; } }

		/// <summary>
		/// Gets or sets the value for the third axis.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(0d)]
		public double Axis2 { get { return this[2]; } set { this[2] = value; } }

		/// <summary>
		/// Gets or sets the value for the forth axis.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(0d)]
		public double Axis3 { get { return this[3]; } set { this[3] = value; } }

		/// <summary>
		/// Gets or sets the value for the fifth axis.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(0d)]
		public double Axis4 { get { return this[4]; } set { this[4] = value; } }

        /// <summary>
        /// Gets or sets the value for the sixth axis.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(0d)]
        public double Axis5 { get { return this[5]; } set { this[5] = value; } }

        /// <summary>
        /// Gets or sets the value for the seventh axis.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(0d)]
        public double Axis6 { get { return this[6]; } set { this[6] = value; } }

        /// <summary>
        /// Gets or sets the value for the eigth axis.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(0d)]
        public double Axis7 { get { return this[7]; } set { this[7] = value; } }

		/// <summary>
		/// Gets the value of the specified axis.
		/// </summary>
		/// <param name="i">The axis index.</param>
		/// <returns>Value of the parameter.</returns>
		public double GetAxis(int i)
		{
			// Same storage as the indexer and the AxisN properties; all three stay in step.
			return this.axes[i];
		}

		/// <summary>
		/// Sets the value of the specified axis.
		/// </summary>
		/// <param name="i">The axis index.</param>
		/// <param name="v">The value of the axis.</param>
		public void SetAxis(int i, double v)
		{
			this.axes[i] = v;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AxisLocation"/> class.
		/// </summary>
		public AxisLocation() : base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AxisLocation"/> class.
		/// </summary>
		public AxisLocation(AxisLocation oldLocation) : base(oldLocation)
		{
            // The axis values are copied into this instance's own array, so the copy never shares
            // storage with the source.
            oldLocation.axes.CopyTo(axes, 0);
		}

		/// <summary>
		/// Clones this instance.
		/// </summary>
		public override GenericLocation DeepClone()
		{
			// Creates a plain AxisLocation; derived types override this so the clone keeps their
			// runtime type.
			return new AxisLocation(this);
		}
	}
}
