using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework.QueuedCommands
{
    /// <summary>
    /// Represents a queued command comprised of entities that perform their own <see cref="QueuedCommand"/>
    /// functions: Execute(), Enqueue(), etc.
    /// </summary>
    [Serializable()]
    public class Composite : QueuedCommand
    {
        private Collection<QueuedCommand> members;

        /// <summary>
        /// Gets a value indicating whether this instance has been enqueued.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has been enqueued; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>A composite command is enqueued when it is enqueued <i>or</i>
        /// when any of its members are enqueued.<br/>
        /// Setting the enqueued status of a composite command will cause the enqueued
        /// status of its member to be set to the same value.</remarks>
        public override bool HasBeenEnqueued
        {
            get
            {
                // Any enqueued member makes the composite count as enqueued even if its own flag
                // is false.
                foreach (QueuedCommand m in Members)
                {
                    if (m.HasBeenEnqueued)
                    {
                        return true;
                    }
                }

                return base.HasBeenEnqueued;
            }

            set
            {
                foreach (QueuedCommand c in Members)
                {
                    // Members are set first, then the base, so the pair stays consistent when read
                    // back.
                    c.HasBeenEnqueued = value;
                }

                base.HasBeenEnqueued = value;
            }
        }

        /// <summary>
        /// Gets the member collection of queued commands.
        /// </summary>
        /// <value>The members.</value>
        public Collection<QueuedCommand> Members
        {
            get { return members; }
        }

        /// <summary>Gets the number of queued commands comprising this instance.</summary>
        /// <remarks>
        /// Includes the primitive commands of any composite commands that might be members.
        /// </remarks>
        [XmlIgnore]
        public override int CommandCount
        {
            get
            {
                int count = 0;
                foreach (QueuedCommand qc in members)
                {
                    // Nested composites add their own member totals, so the count is of
                    // primitives; e.g. members of one primitive and a composite of two give 3.
                    count += qc.CommandCount;
                }

                return count;
            }
        }

        /// <summary>
        /// Validates this command in the motion database and platform context
        /// in which it is assumed this command is to execute.
        /// </summary>
        /// <param name="motionDatabase">The motion database.</param>
        /// <param name="platform">The motion platform.</param>
        public override void Validate(IDatabase motionDatabase, IMotionPlatform platform)
        {
            base.Validate(motionDatabase, platform);
            foreach (QueuedCommand m in members)
            {
                m.Validate(motionDatabase, platform);
            }

            // Connected after validation, so each Validate call adds handlers again and events
            // fire once more per extra call.
            ConnectMemberEvents();
        }

        /// <summary>
        /// Connects the member events of this class.
        /// </summary>
        public void ConnectMemberEvents()
        {
            // Connect all events for all members except for the final member.
            for (int i = 0; i < Members.Count - 1; i++)
            {
                Members[i].StateChanged += new EventHandler<CommandStateChangedEventArgs>(CompositeIntermediateStateChangedHandler);
            }

            // Connect only the completed event for the last member.
            Members[Members.Count - 1].StateChanged += new EventHandler<CommandStateChangedEventArgs>(CompositeFinalStateChangedHandler);
        }

        /// <summary>
        /// Flattens a nested <see cref="Composite"/>-structured command into a collection
        /// that has only primitive commands.
        /// </summary>
        /// <param name="list">The flattened collection</param>
        public override void FlattenIntoList(ICollection<QueuedCommand> list)
        {
            foreach (QueuedCommand member in Members)
            {
                // Descriptions are changed in place, so flattening twice appends the suffix twice.
                member.Description = member.Description + " in " + Description;
                member.FlattenIntoList(list);
            }
        }

        /// <summary>
        /// Called when the state of this queued command has changed.
        /// </summary>
        /// <param name="s">The new state.</param>
        /// <remarks>A good place to capture the state of a command, say from Pending to
        /// Executing, because this will be triggered by the parent SmartMover, which is
        /// presumably watching for state changes.</remarks>
        public override void OnStateChanged(CommandState s)
        {
            // A member going back to Pending while the composite executes is swallowed so
            // listeners do not mistake it for a failure.
            if (State == CommandState.Executing && s == CommandState.Pending)
            {
                // This is a member of a composite switching to the Pending state, which should not be propagated via the events
                // because it does not have any meaning. In other words, the commmand has not failed.
            }
            else
            {
                base.OnStateChanged(s);
            }
        }

        /// <summary>
        /// Handles the StateChanged event of the composite command's final member command.
        /// </summary>
        private void CompositeFinalStateChangedHandler(object sender, CommandStateChangedEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // The last member forwards every state, so its completion is the composite's
            // completion.
            OnStateChanged(e.State);
        }

        /// <summary>
        /// Handles the StateChanged event of the composite command's intermediate member command.
        /// </summary>
        private void CompositeIntermediateStateChangedHandler(object sender, CommandStateChangedEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // Intermediate members pass on only Error and Executing; other states are dropped.
            if (e.State == CommandState.Error || e.State == CommandState.Executing)
            {
                OnStateChanged(e.State);
            }
        }

        /// <summary>Initializes an instance of this class.</summary>
        /// <remarks>Indicates that all of the members of this class should be contiguous.</remarks>
        public Composite()
        {
            this.members = new Collection<QueuedCommand>();
        }
    }
}
