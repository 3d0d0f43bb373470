using System;
using System.ComponentModel;
using System.Globalization;

namespace Brimerel.Automation.Motion.Framework.MotionPlatforms
{
	/// <summary>
	/// The settings of a grip: force (a fraction of the maximum), the distance to open to
	/// (1000000 opens fully) and the width below which no object is detected. The text form is
	/// "{force, openDistance, objectDetectionWidth}".
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GripperSettingsConverter))]
	public struct GripperSettings
	{
		private double force;
		private double openDistance;
		private double objectDetectionWidth;

		/// <summary>
		/// Initializes a new instance of the <see cref="GripperSettings"/> struct.
		/// </summary>
		/// <param name="force">The grip force fraction.</param>
		/// <param name="openDistance">The distance to open to.</param>
		/// <param name="objectDetectionWidth">The object detection width.</param>
		public GripperSettings(double force, double openDistance, double objectDetectionWidth)
		{
			this.force = force;
			this.openDistance = openDistance;
			this.objectDetectionWidth = objectDetectionWidth;
		}

		/// <summary>Gets or sets the grip force fraction.</summary>
		public double Force
		{
			get { return force; }
			set { force = value; }
		}

		/// <summary>Gets or sets the distance to open to.</summary>
		public double OpenDistance
		{
			get { return openDistance; }
			set { openDistance = value; }
		}

		/// <summary>Gets or sets the object detection width.</summary>
		public double ObjectDetectionWidth
		{
			get { return objectDetectionWidth; }
			set { objectDetectionWidth = value; }
		}

		/// <summary>Gets the marker for "use the platform's settings": all zero.</summary>
		public static GripperSettings Default
		{
			get { return new GripperSettings(0, 0, 0); }
		}

		/// <summary>Gets a value indicating whether this is the <see cref="Default"/> marker.</summary>
		public bool IsDefault
		{
			get { return force == 0 && openDistance == 0 && objectDetectionWidth == 0; }
		}

		/// <summary>
		/// Parses the text form "{force, openDistance, objectDetectionWidth}" (invariant culture).
		/// </summary>
		/// <param name="s">The text.</param>
		/// <returns>The settings.</returns>
		/// <exception cref="FormatException">The text is not in that form.</exception>
		public static GripperSettings Parse(string s)
		{
			double[] values = MotionSettings.ParseTriple(s);
			return new GripperSettings(values[0], values[1], values[2]);
		}

		/// <summary>Formats these settings as "{force, openDistance, objectDetectionWidth}".</summary>
		/// <returns>The text form, which <see cref="Parse"/> reads back.</returns>
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{{{0}, {1}, {2}}}", force, openDistance, objectDetectionWidth);
		}
	}
}
