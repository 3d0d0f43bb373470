using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlanner;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework.QueuedCommands
{
	/// <summary>
	/// Queued command that homes all motors on the platform
	/// </summary>
	public class HomeAll : QueuedCommand
	{
		/// <summary>
		/// The platform being acted upon
		/// </summary>
		private IMotionPlatform platform;

		/// <summary>
		/// Specifies whether to home all motors
		/// only if one or more of the motors is not homed.
		/// </summary>
		private bool onlyIfNecessary;

		/// <summary>
		/// Initializes a new instance of the HomeAll class.
		/// </summary>
		public HomeAll()
		{
			this.Tag = "HomeAll";
		}

		/// <summary>
		/// Initializes a new instance of the HomeAll class.
		/// </summary>
		/// <param name="onlyIfNecessary">True to home only if one or more of the motors is not homed</param>
		public HomeAll(bool onlyIfNecessary)
			: this()
		{
			this.onlyIfNecessary = onlyIfNecessary;
		}

		/// <summary>
		/// Gets platform
		/// </summary>
		private IMotionPlatform Platform
		{
			get
			{
				return this.platform;
			}
		}

		/// <summary>
		/// Gets or sets whether to home all motors
		/// only if one or more of the motors is not homed.
		/// </summary>
		public bool OnlyIfNecessary
		{
			get
			{
				return this.onlyIfNecessary;
			}

			set
			{
				this.onlyIfNecessary = value;
			}
		}

		/// <summary>
		/// Smartly moves the way the derived class wants to move.
		/// </summary>
		/// <param name="smartMover">Smart mover</param>
		public override void Execute(ISmartMover smartMover)
		{
			// Execute uses the platform stored by Validate, so Validate must run first; the
			// smartMover argument is not used.
			if (this.OnlyIfNecessary == true)
			{
				// Starts true and is ANDed with every motor, so a single unhomed motor forces
				// homing. A platform with no motors counts as homed, so homing is skipped.
				bool homed = true;
				foreach (IMotor motor in this.Platform.Motors)
				{
					homed &= motor.IsHomed;
				}

				if (homed == true)
				{
					// skip if already homed and onlyIfNecessary is true
					return;
				}
			}

			// Steps run in the configured order, each a keyword followed by space-separated
			// arguments. A missing argument throws IndexOutOfRangeException, and a doubled space
			// yields an empty word that int.Parse rejects with FormatException.
			foreach (string step in this.Platform.Configuration.HomeSequence)
			{
				string[] words = step.Split(new char[] { ' ' });

				if (words.Length < 1)
				{
					;    // ignore empty lines
				}
				else
				{
					double engineeringUnits;
					int counts;
					int motorIndex;

					// Unknown keywords, including the empty word of a blank step, match no case
					// and are skipped.
					switch (words[0])
					{
						case "Home":
							motorIndex = int.Parse(words[1], CultureInfo.InvariantCulture);
							this.Platform.Motors[motorIndex].Home("Homing axis " + motorIndex.ToString(CultureInfo.InvariantCulture));
							break;

						case "MotorAbs":
							// e.g: MotorAbs 0 12250
							motorIndex = int.Parse(words[1], CultureInfo.InvariantCulture);
							counts = int.Parse(words[2], CultureInfo.InvariantCulture);
							this.Platform.Motors[motorIndex].MoveAbsolute(string.Empty, counts);
							break;

						case "JointAbs":
							// e.g: JointAbs 0 180
							motorIndex = int.Parse(words[1], CultureInfo.InvariantCulture);
							engineeringUnits = double.Parse(words[2], CultureInfo.InvariantCulture);
							// Joint units are converted to counts and truncated toward zero: 180
							// with 360 units per turn and 4000 counts per revolution gives (180 /
							// 360) * 4000 = 2000.
							counts = (int)((engineeringUnits / Platform.Configuration.Motors[motorIndex].EngineeringUnitsPerTurn) *
								Platform.Configuration.Motors[motorIndex].CountsPerRevolution);

							this.Platform.Motors[motorIndex].MoveAbsolute(string.Empty, counts);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Validates data, such as the presence of approach and centering behaviors for different stack sections,
		/// when initializing the queued command from XML during the Motion Worker configuration cycle.
		/// </summary>
		/// <param name="motionDatabase">Motion database being used by Motion Worker</param>
		/// <param name="platform">MotionPlatform being used by Motion Worker</param>
		/// <exception cref="ArgumentNullException">Missing motion database</exception>
		public override void Validate(IDatabase motionDatabase, IMotionPlatform platform)
		{
			if (motionDatabase == null)
			{
				throw new ArgumentNullException("motionDatabase");
			}

			if (platform == null)
			{
				throw new ArgumentNullException("platform");
			}

			// Kept for Execute, which reads the motors and the home sequence from it.
			this.platform = platform;

			// Yes, this is a bit of a hack but the XML specifies motion settings = none,
			// yet we want whatever was specified for the platform.
			if (this.MotionSettings.IsDefault == true)
			{
				this.MotionSettings = platform.MotionSettings;
			}

			// Yes, this is a bit of a hack but the XML specifies gripper settings = none,
			// yet we want whatever was specified for the platform.
			if (this.GripperSettings.IsDefault == true)
			{
				this.GripperSettings = platform.GripperSettings;
			}
		}
	}
}
