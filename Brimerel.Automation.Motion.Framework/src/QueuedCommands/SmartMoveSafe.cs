using System;
using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;
using Brimerel.Automation.Motion.Framework.Locations;
using System.Collections.ObjectModel;
using System.Text;

namespace Brimerel.Automation.Motion.Framework.QueuedCommands
{
    /// <summary>
    /// This move returns the car safely.
    /// </summary>
    public class SmartMoveSafe : QueuedCommand
    {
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

            // a transporter does not move along the translation axis
            // nor work with the section, so it's easier and more foolproof to
            //  just move to the safe position directly
            if (mover.MotionPlatform.Configuration.IsTransporter)
            {
                // build a new safe location - this is optimally safe but
                //  doesn't actually have to be a proper 'safe' location
                Collection<MoveElement> steps = new Collection<MoveElement>();
                // Rounding each joint to the nearest whole value gives a nearby target. Math.Round
                // rounds a midpoint to the even neighbour, so 2.5 becomes 2.
                JointLocation loc = mover.MotionPlatform.Configuration.Kinematics.ToJoint(mover.MotionPlatform.CommandedMotorLocation);
                JointLocation newLoc = new JointLocation(loc);
                for (int i = 0; i < AxisLocation.NumberOfAxes; i++)
                {
                    newLoc[i] = Math.Round(loc[i]);
                }

                MoveElement safeElement = new MoveElement("", newLoc, MotionSettings, Transform.Identity, this);
                steps.Add(safeElement);
                mover.MotionPlatform.MoveSequence(steps);

                // invalidate the location of the planner
                JointLocation ml = mover.MotionPlatform.Configuration.Kinematics.ToJoint(mover.MotionPlatform.CommandedMotorLocation);
                // The endpoint name is set to null because this target is not a stored location.
                mover.Planner.SetEndpoint(null, ml, Transform.Identity);
            }
            else
            {
                IDatabase db = mover.GetMotionDatabase();

                // look up the current item to see if the endpoint is known and well
                //  formed
                mover.Planner.FindEndpointName(mover, mover.MotionPlatform.Gripper.CommandState);
                // The walk below needs a named start location, so a position the planner cannot
                // name stops the move.
                if (String.IsNullOrEmpty(mover.Planner.Endpoint.FullName))
                {
                    throw new PlannerException(Resources.unknownStartLocation);
                }

                // plan route to a location filtered from the current
                //  location.  For example, if a.b.tweak exists, try
                //  going to a.b.safe then a.safe, then safe.
                string sectionName = DBConfiguration.SectionName(mover.Planner.Endpoint.FullName);
                StringBuilder itemName = new StringBuilder(DBConfiguration.ItemName(mover.Planner.Endpoint.FullName));
                LocationItem l = null;
                // If the current location is itself a valid "safe" item, that item is the target.
                if (itemName.ToString() == "safe" || itemName.ToString().EndsWith(".safe", StringComparison.Ordinal))
                {
                    l = db.GetItem(string.Concat(sectionName, ":", itemName), ItemType.Location) as LocationItem;
                }
                if (l == null || !l.Location.Valid)
                {
                    // Walks up the name. From "a.b.tweak" it tries "a.b.tweak.safe", "a.b.safe",
                    // "a.safe" and then "safe". A trailing "[n]" is cut as one level, so "p[3]"
                    // becomes "p".
                    while (true)
                    {
                        if (itemName.Length == 0)
                        {
                            itemName.Append("safe");
                        }
                        else
                        {
                            itemName.Append(".safe");
                        }
                        l = db.GetItem(string.Concat(sectionName, ":", itemName), ItemType.Location) as LocationItem;
                        if (l != null && l.Location.Valid)
                        {
                            break;
                        }
                        l = null;
                        // "safe" is the last candidate in this section, so stop here.
                        if (itemName.ToString() == "safe")
                        {
                            break;
                        }

                        // Remove the ".safe" just appended before cutting the last name segment.
                        itemName.Length -= ".safe".Length;
                        // don't chop down to just ".safe"
                        // which means we're on ".safe" already
                        if (itemName[itemName.Length - 1] == ']')
                        {
                            while(itemName.Length > 1 && itemName[itemName.Length-1] != '[')
                            {
                                itemName.Length -= 1;
                            }
                            itemName.Length -= 1;
                        }
                        else
                        {
                            while(itemName.Length > 1 && itemName[itemName.Length-1] != '.')
                            {
                                itemName.Length -= 1;
                            }
                            itemName.Length -= 1;
                        }
                    }
                }

                // If nothing valid is found in the section, the default section's "safe" is used.
                // A missing or invalid item throws.
                if (l == null || !l.Location.Valid)
                {
                    // fall back to 'safe' in default section
                    sectionName = DBConfiguration.DefaultSectionName;
                    itemName = new StringBuilder("safe");
                    l = db.GetItem(string.Concat(sectionName, ":", itemName), ItemType.Location) as LocationItem;
                }

                if (l == null || !l.Location.Valid)
                {
                    throw new PlannerException(Resources.unknownDestinationLocation);
                }

                // now do the actual move
                Collection<MoveElement> steps;
                // Hold the database lock while planning so locations cannot change under the
                // planner.
                lock (mover.GetMotionDatabase())
                {
                    steps = mover.Planner.Plan(mover.Planner.Endpoint.FullName, sectionName + ":" + itemName, MotionSettings, OffsetTransform, mover.MotionPlatform.Gripper.CommandState);
                }
                mover.MotionPlatform.MoveSequence(steps);

                // invalidate the location of the planner
                JointLocation ml = mover.MotionPlatform.Configuration.Kinematics.ToJoint(mover.MotionPlatform.CommandedMotorLocation);
                // Record the destination as the new endpoint so the next command plans from it.
                mover.Planner.SetEndpoint(sectionName + ":" + itemName, ml, OffsetTransform);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SmartMoveSafe"/> class.
        /// </summary>
        public SmartMoveSafe()
        {
            this.Tag = "SmartMoveSafe";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SmartMoveSafe"/> class.
        /// </summary>
        /// <param name="motionSettings">The motion settings.</param>
        /// <param name="offsetTransform">The offset transform.</param>
        public SmartMoveSafe(MotionSettings motionSettings, Transform offsetTransform)
            : this()
        {
            this.MotionSettings = motionSettings;
            // Store a copy of the transform so later changes by the caller do not alter the queued
            // move.
            this.OffsetTransform = offsetTransform.DeepClone();
            this.Description = "SmartMoveSafe()";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SmartMoveSafe"/> class.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="transform">The transform.</param>
        /// <param name="description">The description.</param>
        /// <param name="sequenceComplete">if set to <c>true</c> [sequence complete].</param>
        /// <param name="recoveryDirector">The recovery director.</param>
        public SmartMoveSafe(MotionSettings settings, Transform transform, string description, bool sequenceComplete, RecoveryDirector recoveryDirector)
            : this(settings, transform)
        {
            this.Description = description;
            this.SequenceComplete = sequenceComplete;
            this.RecoveryDirector = recoveryDirector;
        }
    }
}
