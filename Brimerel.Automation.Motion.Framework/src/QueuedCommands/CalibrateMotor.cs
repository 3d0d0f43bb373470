/*
 * Queues calibration of one motor: Execute unwraps the target as a Mover and calls Calibrate on
 * the numbered motor of its motion platform, passing the command's Description. The number is
 * range-checked when the command is built and again against the platform's configured axis count
 * in Validate.
 */
using System;
using System.Globalization;
using Brimerel.Automation.Motion.Framework;
using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;
using Brimerel.Automation.Motion.Framework.Locations;

namespace Brimerel.Automation.Motion.Framework.QueuedCommands {
    /// <summary>Represents a queued primitive command that causes the specified motor
    /// to be calibrated.</summary>
    public class CalibrateMotor : QueuedCommand {
        private int motorNumber;

        public int MotorNumber { get { return motorNumber; } set { motorNumber = value; } }

        public override void Execute(ISmartMover smartMover) {
            if (smartMover == null) {
                throw new ArgumentNullException("smartMover");
            }
            // Only Mover instances expose MotionPlatform, so any other ISmartMover implementation
            // is rejected with ArgumentException.
            Mover mover = smartMover as Mover;      // discouraged ("as" usage), but alternatives are also weak...
            if (mover == null) {
                throw new ArgumentException(Resources.doesNotImplementISmartMover, "smartMover");
            }
            mover.MotionPlatform.Motors[MotorNumber].Calibrate(Description);
        }

        public override void Validate(IDatabase motionDatabase, IMotionPlatform platform) {
            if (motionDatabase == null) {
                throw new ArgumentNullException("motionDatabase");
            }
            if (platform == null) {
                throw new ArgumentNullException("platform");
            }
            base.Validate(motionDatabase, platform);
            // Checks against the actual platform's axis count, which can differ from the
            // AxisLocation.NumberOfAxes bound used by the constructor.
            if (motorNumber >= platform.Configuration.NumberOfAxes) {
                throw new ArgumentOutOfRangeException(Resources.motorNumberOutOfRange);
            }
        }

        public CalibrateMotor() {
            // The parameterless constructor sets only the Tag, leaving MotorNumber at 0 and
            // Description unset; properties can be assigned afterwards through their setters.
            Tag = "CalibrateMotor";
        }

        public CalibrateMotor(int motorNumber)
            : this()
        {
            if (motorNumber < 0 || motorNumber >= AxisLocation.NumberOfAxes) {
                throw new ArgumentOutOfRangeException("motorNumber", Resources.motorNumberOutOfRange);
            }
            MotorNumber = motorNumber;
            Description = "CalibrateMotor(" + motorNumber.ToString(CultureInfo.InvariantCulture) + ")";
        }

        /// <summary>
        /// Chains through the range-checked constructor, then replaces its generated Description
        /// with the caller's text.
        /// </summary>
        public CalibrateMotor(int motorNumber, string description, bool sequenceComplete, 
            RecoveryDirector recoveryDirector) : this(motorNumber)
        {
            Description = description;
            this.SequenceComplete = sequenceComplete;
            this.RecoveryDirector = recoveryDirector;
        }

    }

}
