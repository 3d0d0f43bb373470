using System;
using System.ComponentModel;
using System.Globalization;

namespace Brimerel.Automation.Motion.Framework.MotionPlatforms
{
	/// <summary>
	/// The motion profile of a move: velocity, acceleration and jerk, each a fraction of the
	/// platform's maximum. The text form is "{velocity, acceleration, jerk}".
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(MotionSettingsConverter))]
	public struct MotionSettings
	{
		/// <summary>The smallest velocity fraction.</summary>
		public const double MinimumVelocity = 0.01;

		/// <summary>The largest velocity fraction.</summary>
		public const double MaximumVelocity = 1.0;

		/// <summary>The smallest acceleration fraction.</summary>
		public const double MinimumAcceleration = 0.01;

		/// <summary>The largest acceleration fraction.</summary>
		public const double MaximumAcceleration = 1.0;

		/// <summary>The smallest jerk fraction.</summary>
		public const double MinimumJerk = 0.01;

		private double velocity;
		private double acceleration;
		private double jerk;

		/// <summary>
		/// Initializes a new instance of the <see cref="MotionSettings"/> struct.
		/// </summary>
		/// <param name="velocity">The velocity fraction.</param>
		/// <param name="acceleration">The acceleration fraction.</param>
		/// <param name="jerk">The jerk fraction.</param>
		public MotionSettings(double velocity, double acceleration, double jerk)
		{
			this.velocity = velocity;
			this.acceleration = acceleration;
			this.jerk = jerk;
		}

		/// <summary>Gets or sets the velocity fraction.</summary>
		public double Velocity
		{
			get { return velocity; }
			set { velocity = value; }
		}

		/// <summary>Gets or sets the acceleration fraction.</summary>
		public double Acceleration
		{
			get { return acceleration; }
			set { acceleration = value; }
		}

		/// <summary>Gets or sets the jerk fraction.</summary>
		public double Jerk
		{
			get { return jerk; }
			set { jerk = value; }
		}

		/// <summary>
		/// Gets the marker for "use the platform's settings": all zero, below every minimum, so
		/// it never equals a real setting.
		/// </summary>
		public static MotionSettings Default
		{
			get { return new MotionSettings(0, 0, 0); }
		}

		/// <summary>Gets a value indicating whether this is the <see cref="Default"/> marker.</summary>
		public bool IsDefault
		{
			get { return this == Default; }
		}

		/// <summary>
		/// Parses the text form "{velocity, acceleration, jerk}" (invariant culture).
		/// </summary>
		/// <param name="s">The text.</param>
		/// <returns>The settings.</returns>
		/// <exception cref="FormatException">The text is not in that form.</exception>
		public static MotionSettings Parse(string s)
		{
			double[] values = ParseTriple(s);
			return new MotionSettings(values[0], values[1], values[2]);
		}

		/// <summary>
		/// Reads the three numbers of the text form "{a, b, c}" (invariant culture), which
		/// MotionSettings and GripperSettings share.
		/// </summary>
		/// <exception cref="FormatException">The text is not in that form.</exception>
		internal static double[] ParseTriple(string s)
		{
			if (s == null)
			{
				throw new ArgumentNullException("s");
			}

			string content = s.Trim();
			if (content.StartsWith("{", StringComparison.Ordinal) && content.EndsWith("}", StringComparison.Ordinal))
			{
				content = content.Substring(1, content.Length - 2);
			}

			string[] parts = content.Split(',');
			if (parts.Length != 3)
			{
				throw new FormatException(s);
			}

			return new double[]
			{
				double.Parse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture),
				double.Parse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture),
				double.Parse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture)
			};
		}

		/// <summary>Formats these settings as "{velocity, acceleration, jerk}".</summary>
		/// <returns>The text form, which <see cref="Parse"/> reads back.</returns>
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{{{0}, {1}, {2}}}", velocity, acceleration, jerk);
		}

		/// <summary>Compares two settings component by component.</summary>
		public static bool operator ==(MotionSettings a, MotionSettings b)
		{
			return a.velocity == b.velocity && a.acceleration == b.acceleration && a.jerk == b.jerk;
		}

		/// <summary>Compares two settings component by component.</summary>
		public static bool operator !=(MotionSettings a, MotionSettings b)
		{
			return !(a == b);
		}

		/// <inheritdoc/>
		public override bool Equals(object obj)
		{
			return obj is MotionSettings && this == (MotionSettings)obj;
		}

		/// <inheritdoc/>
		public override int GetHashCode()
		{
			return velocity.GetHashCode() ^ acceleration.GetHashCode() ^ jerk.GetHashCode();
		}
	}
}
