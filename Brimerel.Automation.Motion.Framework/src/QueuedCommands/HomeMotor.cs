using System;
using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;
using Brimerel.Automation.Motion.Framework.QueuedCommands;
using Brimerel.Automation.Motion.Framework.Locations;
using System.Globalization;
using System.ComponentModel;

namespace Brimerel.Automation.Motion.Framework.QueuedCommands
{
    /// <summary>
    /// Homes a motor.
    /// </summary>
    public class HomeMotor : QueuedCommand
    {
        /// <summary>
        /// Gets or sets the motor number.
        /// </summary>
        /// <value>The motor number.</value>
        public int MotorNumber
        {
            get
            {
                return motorNumber;
            }
            set
            {
                motorNumber = value;
            }
        }

        /// <summary>
        /// Execute executes the command.
        /// </summary>
        /// <param name="smartMover">The motion platform.</param>
        public override void Execute(ISmartMover smartMover)
        {
            if (smartMover == null)
            {
                throw new ArgumentNullException("smartMover");
            }
            Mover mover = smartMover as Mover;
            if (mover == null)
            {
                throw new ArgumentException(Resources.doesNotImplementISmartMover, "smartMover");
            }

            // Motors is indexed with MotorNumber directly. The default constructor leaves it at 0.
            mover.MotionPlatform.Motors[this.MotorNumber].Home(this.Description);
        }

        /// <summary>
        /// Validates the motor in the class inherited from <see cref="Brimerel.Automation.Motion.Framework.QueuedCommands.QueuedCommand">
        /// QueuedCommand</see>.
        /// </summary>
        /// <param name="motionDatabase">The motion database.</param>
        /// <param name="platform">The platform.</param>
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

            base.Validate(motionDatabase, platform);
            // Checked against the axis count of this platform's configuration. The constructor
            // only checks against AxisLocation.NumberOfAxes.
            if (this.motorNumber >= platform.Configuration.NumberOfAxes)
            {
                throw new ArgumentOutOfRangeException(Resources.motorNumberOutOfRange);
            }
        }

        private int motorNumber;


        /// <summary>
        /// Initializes a new instance of the <see cref="HomeMotor"/> class.
        /// </summary>
        public HomeMotor()
        {
            this.Tag = "HomeMotor";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HomeMotor"/> class.
        /// </summary>
        /// <param name="motorNumber">The motor number.</param>
        public HomeMotor(int motorNumber)
            : this()
        {
            // Rejects negative numbers and numbers from AxisLocation.NumberOfAxes up.
            if (motorNumber < 0 || motorNumber >= AxisLocation.NumberOfAxes)
            {
                throw new ArgumentOutOfRangeException("motorNumber", Resources.motorNumberOutOfRange);
            }
            this.MotorNumber = motorNumber;
            this.Description = "HomeMotor(" + motorNumber.ToString(CultureInfo.InvariantCulture) + ")";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HomeMotor"/> class.
        /// </summary>
        /// <param name="motorNumber">The motor number.</param>
        /// <param name="description">The description.</param>
        /// <param name="sequenceComplete">if set to <c>true</c> [sequence complete].</param>
        /// <param name="recoveryDirector">The recovery director.</param>
        public HomeMotor(int motorNumber, string description, bool sequenceComplete, RecoveryDirector recoveryDirector)
            : this(motorNumber)
        {
            this.Description = description;
            this.SequenceComplete = sequenceComplete;
            this.RecoveryDirector = recoveryDirector;
        }
    }
}
