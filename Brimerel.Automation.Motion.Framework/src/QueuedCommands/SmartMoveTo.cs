using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework.QueuedCommands
{
    /// <summary>
    /// A command to move the robot to a commanded location given a Motion transform.
    /// </summary>
    /// <seealso cref="Brimerel.Automation.Motion.Framework.QueuedCommand" />
    public class SmartMoveTo : QueuedCommand
    {
        /// <summary>
        /// The destination
        /// </summary>
        private string destination;

        /// <summary>
        /// The actual Destination
        /// </summary>
        /// <remarks>
        /// If this move references a movebuffer or other generated destination, this represent the generated destination.
        /// </remarks>
        private string actualDestination;

        /// <summary>
        /// The destination section handler for this command.
        /// </summary>
        /// <remarks>
        /// The destination name may be a destination in a section.  In that case, the section
        /// will have a handler created for it.
        /// </remarks>
        private ISectionHandler handler;

        /// <summary>
        /// Gets or sets the destination.
        /// </summary>
        /// <value>
        /// The destination.
        /// </value>
        public string Destination
        {
            // When a section handler has produced a translated name, that name wins over the name
            // the command was built with. An empty translation falls back to the original name.
            get
            {
                if (string.IsNullOrEmpty(this.actualDestination))
                {
                    return this.destination;
                }
                else
                {
                    return this.actualDestination;
                }
            }

            // Setting the destination leaves any earlier translated name in place. Validate or
            // Execute must run again before the getter reflects the new value.
            set
            {
                this.destination = value;
            }
        }

        /// <summary>
        /// Validates the specified motion database.
        /// </summary>
        /// <param name="motionDatabase">The motion database.</param>
        /// <param name="platform">The motion platform</param>
        /// <exception cref="System.ArgumentNullException">motionDatabase</exception>
        /// <exception cref="Brimerel.Automation.Motion.Framework.MotionData.ItemNotFoundException">Thrown when the location is not in the database.</exception>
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
            // The translated name is reset to the raw destination first, so a revalidated command
            // never keeps a translation left over from an earlier destination.
            this.actualDestination = this.destination;

            SectionInfo info = null;
            // An empty destination skips the section lookup, so no handler is created and the name
            // is checked against the database as it stands.
            if (!string.IsNullOrEmpty(this.destination))
            {
                info = motionDatabase.GetSectionInfo(DBConfiguration.SectionName(this.destination));
                this.handler = DBConfiguration.CreateSectionHandler(motionDatabase, info);
            }

            // A handler kept from an earlier Validate is still used here, even when the
            // destination is now empty.
            if (this.handler != null)
            {
                // The handler will translate the destination name, if necessary
                this.actualDestination = this.handler.ComputeActualDestination(this.destination);
            }

            // The lookup uses the Destination property, which means the translated name is the one
            // checked against the database.
            LocationItem newLocation;

            // We want to verify that the destination is defined in the motion database, we will resolve the actual location later at run-time
            lock (motionDatabase)
            {
                // Note that the location may or may not be a NamedLocation. Either way, we won't
                // know until run-time, so no sense worrying about it now.
                newLocation = motionDatabase.GetItem(this.Destination, ItemType.Location) as LocationItem;
            }

            // The error message reports the raw destination rather than the translated name, so
            // the reported name may not be the one that was looked up.
            if (newLocation == null)
            {
                throw new ItemNotFoundException(string.Format(CultureInfo.InvariantCulture, Resources.locationNotInDatabase, this.destination));
            }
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

            Mover mover = smartMover as Mover;
            if (mover == null)
            {
                throw new ArgumentException(Resources.doesNotImplementISmartMover, "smartMover");
            }

            // Set up object data required for diagnostic events end points is called as part of Plan as well
            mover.Planner.FindEndpointName(mover, mover.MotionPlatform.Gripper.CommandState);

            // Next, compute destination name, since the name may differ based on the task type of the mover.
            if (this.handler != null)
            {
                string newDest = this.handler.ComputeActualDestination(this.destination);
                // The new name is compared with the current Destination, so an unchanged
                // translation leaves the stored value untouched.
                if (newDest != this.Destination)
                {
                    this.actualDestination = newDest;
                }
            }

            Collection<MoveElement> moveElements;
            // The database is locked only while planning, so that the graph and its path state are
            // not changed during the search. The move itself runs outside the lock.
            lock (mover.GetMotionDatabase())
            {
                moveElements = mover.Planner.Plan(mover.Planner.Endpoint.FullName, this.Destination, this.MotionSettings, this.OffsetTransform, mover.MotionPlatform.Gripper.CommandState);
            }

            mover.MotionPlatform.Log(">>> SmartMoveTo(" + this.destination + "(" + this.Destination + ") + " + this.OffsetTransform.ToString() + ")");
            mover.MotionPlatform.MoveSequence(moveElements);

            // The new endpoint is read back from the commanded motor location after the move, not
            // taken from the database, so any offset transform is included in it.
            JointLocation newEndpoint = mover.MotionPlatform.Configuration.Kinematics.ToJoint(mover.MotionPlatform.CommandedMotorLocation);

            // When using a batteryPack or a member of a section, save the previous location saved in the mover
            mover.Planner.SetEndpoint(DBConfiguration.CanonicalItemName(Destination), newEndpoint, this.OffsetTransform);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SmartMoveTo"/> class.
        /// </summary>
        public SmartMoveTo()
        {
            this.Tag = "SmartMoveTo";
        }

        /// <summary>
        /// Robot transform used to define a the commanded location to move to.
        /// </summary>
        /// <param name="destination">The destination.</param>
        /// <param name="motionSettings">The motion settings.</param>
        /// <param name="offsetTransform">The offset transform.</param>
        /// <exception cref="System.ArgumentNullException">destination</exception>
        /// <remarks>
        /// This constructor feels like data flowing the wrong direction.  Smartmover should be
        /// constructing these other data.
        /// </remarks>
        public SmartMoveTo(string destination, MotionSettings motionSettings, Transform offsetTransform)
            : this()
        {
            // Only null is rejected here. An empty destination is accepted and then fails in
            // Validate, because no location can be found for it.
            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }

            this.destination = destination;
            this.MotionSettings = motionSettings;
            // The offset is deep-cloned so that later changes to the caller's transform do not
            // alter this queued move. A null transform throws at this line.
            this.OffsetTransform = offsetTransform.DeepClone();
            this.Description = "SmartMoveTo(" + destination + ")";
        }

        /// <summary>
        /// Robot transform used to define a the commanded location to move to.
        /// </summary>
        /// <param name="destination">The destination.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="transform">The transform.</param>
        /// <param name="description">The description.</param>
        /// <param name="sequenceComplete">if set to <c>true</c> [sequence complete].</param>
        /// <param name="recoveryDirector">The recovery director.</param>
        /// <remarks>
        /// This constructor feels like data flowing the wrong direction.  Smartmover should be
        /// constructing these other data.
        /// </remarks>
        public SmartMoveTo(string destination, MotionSettings settings, Transform transform, string description, bool sequenceComplete, RecoveryDirector recoveryDirector)
            : this(destination, settings, transform)
        {
            // The caller's description replaces the default one set by the three-argument
            // constructor.
            this.Description = description;
            this.SequenceComplete = sequenceComplete;
            this.RecoveryDirector = recoveryDirector;
        }
    }
}
