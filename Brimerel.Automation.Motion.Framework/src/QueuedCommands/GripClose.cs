using System;

using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework.QueuedCommands
{
    /// <summary>
    /// Represents a queued "Grip Close" command.
    /// </summary>
    public class GripClose : QueuedCommand
    {
        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="smartMover">
        /// The system in which to execute the command.
        /// </param>
        /// <remarks>
        /// This version of Execute() bypasses the normal operation of a SmartMover's Enqueue(),
        /// Execute(), and Completed() methods.
        /// </remarks>
        public override void Execute(ISmartMover smartMover)
        {
            if (smartMover == null)
            {
                throw new ArgumentNullException("smartMover");
            }

            // Only a Mover exposes MotionPlatform, so any other ISmartMover is rejected before the
            // gripper is reached.
            Mover smartMoverAsMover = smartMover as Mover;
            if (smartMoverAsMover == null)
            {
                throw new ArgumentException(Resources.doesNotImplementISmartMover, "smartMover");
            }

            // Closes the gripper directly, so the mover's Enqueue, Execute and Completed steps
            // never run for this command.
            smartMoverAsMover.MotionPlatform.Gripper.Close(Description, GripperSettings);
        }

        /// <summary>Initializes a new instance of the <see cref="GripClose"/> class.</summary>
        public GripClose()
        {
            // The tag is set here so every other constructor, which chains to this one, gets the
            // same tag.
            Tag = "GripClose";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GripClose"/> class that
        /// uses the specified <see cref="GripperSettings"/>, and the other parameters
        /// have the specified values.
        /// </summary>
        /// <param name="settings">Gripper settings.</param>
        public GripClose(GripperSettings settings)
            : this()
        {
            this.GripperSettings = settings;
            // This default description replaces whatever the parameterless constructor left; the
            // four-argument constructor then overwrites it again.
            Description = "GripClose()";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GripClose"/> class that
        /// uses the specified parameters.
        /// </summary>
        /// <param name="settings">Gripper settings.</param>
        /// <param name="description">Any description information desired.</param>
        /// <param name="sequenceComplete">
        /// If <c>true</c>, execution is suspended until other
        /// commands in a sequence complete; otherwise, queued commands continue to execute.
        /// </param>
        /// <param name="recoveryDirector">Command-specific, user created error resolution functions.</param>
        public GripClose(GripperSettings settings, string description, bool sequenceComplete, RecoveryDirector recoveryDirector)
            : this(settings)
        {
            this.Description = description;
            this.SequenceComplete = sequenceComplete;
            // A null recovery director is accepted and stored as given.
            this.RecoveryDirector = recoveryDirector;
        }
    }
}
