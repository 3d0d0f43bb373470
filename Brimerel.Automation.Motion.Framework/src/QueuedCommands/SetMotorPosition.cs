using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework.QueuedCommands
{
    /// <summary>
    /// A queued command to set the motor Position in software.
    /// </summary>
    /// <seealso cref="Brimerel.Automation.Motion.Framework.QueuedCommand" />
    public class SetMotorPosition : QueuedCommand
    {
        /// <summary>
        /// The motor index.
        /// </summary>
        private int n;

        /// <summary>
        /// The position.
        /// </summary>
        private double position;

        /// <summary>
        /// Gets or sets the motor. Set motor actual Position to command Position. High Inertia motion
        /// </summary>
        /// <value>
        /// The n.
        /// </value>
        public int N
        {
            get { return this.n; }
            set { this.n = value; }
        }

        /// <summary>
        /// Gets or sets the Position.
        /// </summary>
        /// <value>
        /// The Position.
        /// </value>
        public double Position
        {
            get { return this.position; }
            set { this.position = value; }
        }

        /// <summary>
        /// Executes the specified smart mover.
        /// </summary>
        /// <param name="smartMover">The smart mover.</param>
        /// <exception cref="System.ArgumentNullException">smartMover is null</exception>
        /// <exception cref="System.ArgumentException">smartMover doesn't implement the ISmartMover interface.</exception>
        public override void Execute(ISmartMover smartMover)
        {
            if (smartMover == null)
            {
                throw new ArgumentNullException("smartMover");
            }

            // The command needs the concrete Mover to reach the motion platform, so any other
            // ISmartMover implementation is rejected.
            Mover mover = smartMover as Mover;
            if (mover == null)
            {
                throw new ArgumentException(Resources.doesNotImplementISmartMover, "smartMover");
            }

            // The motor index is not range-checked here or in Validate. An index outside the
            // platform's motor collection fails only at run time, when the command executes.
            IMotor m = mover.MotionPlatform.Motors[this.n];
            // Only the software position of the motor is set. No motion is commanded, so the
            // physical motor does not move.
            m.SetActualPosition(this.Description, this.Position);
        }

        /// <summary>
        /// Validates the specified motion database.
        /// </summary>
        /// <param name="motionDatabase">The motion database.</param>
        /// <param name="platform">The motion platform.</param>
        /// <exception cref="System.ArgumentNullException">
        /// motionDatabase
        /// or
        /// platform
        /// </exception>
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

            // Validation checks only the two arguments and the base rules. The motor index and
            // position are not checked against the platform.
            base.Validate(motionDatabase, platform);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetMotorPosition"/> class.
        /// </summary>
        public SetMotorPosition()
        {
            this.Tag = "SetMotorPosition";
        }

        /// <summary>
        /// Construction of an instance where the motor should be set to the commanded Position.
        /// A virtual command that will set the motor actual Position to command Position.
        /// </summary>
        /// <param name="n">The motor index.</param>
        /// <param name="position">The Position.</param>
        public SetMotorPosition(int n, double position)
            : this()
        {
            this.n = n;
            this.position = position;
            // The description is formatted with the invariant culture, so the decimal separator in
            // the log text does not depend on the machine's locale.
            this.Description = "SetMotorPosition(" + n.ToString(CultureInfo.InvariantCulture) + ", " + position.ToString(CultureInfo.InvariantCulture) + ")";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetMotorPosition"/> class.
        /// A virtual command that will set the motor actual Position to command Position.
        /// </summary>
        /// <param name="n">The motor index.</param>
        /// <param name="position">The position.</param>
        /// <param name="description">The description.</param>
        /// <param name="sequenceComplete">if set to <c>true</c> [sequence complete].</param>
        /// <param name="recoveryDirector">The recovery director.</param>
        public SetMotorPosition(int n, double position, string description, bool sequenceComplete, RecoveryDirector recoveryDirector)
            : this(n, position)
        {
            // The caller's description replaces the generated one, including its motor index and
            // position.
            this.Description = description;
            this.SequenceComplete = sequenceComplete;
            this.RecoveryDirector = recoveryDirector;
        }
    }
}
