/*
 * Queues a gripper open: Execute requires the target to be a Mover and calls Open on its
 * platform's gripper with the command's Description and GripperSettings.
 */
using System;
using Brimerel.Automation.Motion.Framework;
using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework.QueuedCommands {
    /// <summary>Represents a queued primitive command that causes the gripper to open,
    /// releasing any object it holds.</summary>
    /// <seealso cref="GripClose"/>
    public class GripOpen : QueuedCommand {

        #region Queued Command Overrides

        public override void Execute(ISmartMover smartMover) {
            if (smartMover == null) {
                throw new ArgumentNullException("smartMover");
            }            
            Mover mover = smartMover as Mover;      // discouraged ("as" usage), but alternatives are also weak...
            if (mover == null) {
                throw new ArgumentException(Resources.doesNotImplementISmartMover, "smartMover");
            }
            // The settings passed are whatever GripperSettings holds at execution time, not only
            // the value given to the constructor.
            mover.MotionPlatform.Gripper.Open(Description, GripperSettings);
        }

        #endregion

        /// <summary>
        /// Sets the Tag identifying this command type; settings and description can be assigned
        /// afterwards.
        /// </summary>
        public GripOpen() {
            Tag = "GripOpen";
        }

        /// <summary>
        /// Sets a default Description of GripOpen(), which the four-argument constructor then
        /// overwrites with the caller's text.
        /// </summary>
        public GripOpen(GripperSettings settings)
            : this()
        {
            GripperSettings = settings;
            Description = "GripOpen()";
        }

        public GripOpen(GripperSettings settings, string description, bool sequenceComplete, 
            RecoveryDirector recoveryDirector) : this(settings)
        {
            Description = description;
            this.SequenceComplete = sequenceComplete;
            this.RecoveryDirector = recoveryDirector;
        }

    }
}
