using System;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework.QueuedCommands {

    /// <summary>
    /// A queued command that instructs the gripper to do a grip check then wait for a queue beat.
    /// </summary>
    public class GripCheck : QueuedCommand {
        bool expectPlate;
        /// <summary>
        /// True to expect the gripper to be gripping a plate, false (the default) to expect
        /// the gripper to be empty.
        /// </summary>
        public virtual bool ExpectPlate {
            get { return this.expectPlate; }
            set { this.expectPlate = value; }
        }
        /// <summary>
        /// Execute this
        /// <see cref="Brimerel.Automation.Motion.Framework.QueuedCommands.GripCheck"/> Command
        /// </summary>
        /// <param name="smartMover">the <see cref="ISmartMover"/> that this Command is executed by</param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when 
        /// <paramref name="smartMover"/> is null.
        /// </exception>
        public override void Execute(ISmartMover smartMover) {
            if (smartMover == null) {
                throw new ArgumentNullException("smartMover");
            }
            // Only the concrete Mover exposes the motion platform, so any other ISmartMover
            // implementation is rejected.
            Mover mover = smartMover as Mover;
            if (mover == null) {
                throw new ArgumentException(Resources.doesNotImplementISmartMover, "smartMover");
            }
            // The gripper compares the expected plate state against what it detects; ExpectPlate
            // defaults to false, which means an empty gripper is expected.
            mover.MotionPlatform.Gripper.Check(this.Description, this.ExpectPlate, this.GripperSettings);
        }
        /// <summary>
        /// Construct a <see cref="Brimerel.Automation.Motion.Framework.QueuedCommands.GripCheck"/> queued command
        /// </summary>
        public GripCheck() {
            this.Tag = "GripCheck";
        }
        /// <summary>
        /// Construct a <see cref="Brimerel.Automation.Motion.Framework.QueuedCommands.GripCheck"/> queued command
        /// </summary>
        public GripCheck(bool expectPlate, GripperSettings settings)
            : this() {
            this.expectPlate = expectPlate;
            this.GripperSettings = settings;
            // The two-argument constructor builds the description from the flag, e.g.
            // "GripCheck(True)"; the five-argument one replaces it with the supplied text.
            this.Description = "GripCheck(" + expectPlate.ToString() + ")";
        }

        /// <summary>
        /// Construct a <see cref="Brimerel.Automation.Motion.Framework.QueuedCommands.GripCheck"/> queued command.
        /// </summary>
        /// <param name="expectPlate">True if a plate is expected to be gripped, false if the gripper is expected to be empty.</param>
        /// <param name="settings"><see cref="GripperSettings"/> to be applied while performing the grasp detect operation.</param>
        /// <param name="description">Content to be used for the <see cref="Description"/>.</param>
        /// <param name="sequenceComplete">True if this is the last command in a command sequence, false otherwise.</param>
        /// <param name="recoveryDirector">The <see cref="Brimerel.Automation.Motion.Framework.RecoveryDirector"/> object to be used when recovering from a failure
        /// of this command.</param>
        public GripCheck(bool expectPlate, GripperSettings settings, string description, bool sequenceComplete, RecoveryDirector recoveryDirector)
            : this(expectPlate, settings) {
            this.Description = description;
            this.SequenceComplete = sequenceComplete;
            this.RecoveryDirector = recoveryDirector;
        }
    }
}
