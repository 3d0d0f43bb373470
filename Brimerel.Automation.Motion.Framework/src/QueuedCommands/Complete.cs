using System;

using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework.QueuedCommands
{
    /// <summary>
    /// Represents a queued "Complete" command.
    /// </summary>
    public class Complete : QueuedCommand
    {
        private string operationName;
        private string locationName;
        private ISectionHandler handler;

        /// <summary>
        /// Gets or sets the complete operation name.
        /// </summary>
        public string OperationName
        {
            get { return operationName; }
            set { operationName = value; }
        }

        /// <summary>
        /// Gets or sets the complete location name.
        /// </summary>
        public string LocationName
        {
            get { return locationName; }
            set { locationName = value; }
        }

        /// <summary>
        /// Validates this command in the motion database and platform context
        /// in which it is assumed this command is to execute.
        /// </summary>
        /// <param name="motionDatabase">The motion database.</param>
        /// <param name="platform">The motion platform.</param>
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

            // With no location name, no handler is created and Execute becomes a no-op.
            if (!string.IsNullOrEmpty(locationName))
            {
                // The section handler is resolved here, during validation, and kept for Execute;
                // without a prior Validate, Execute does nothing.
                SectionInfo sectionInfo = motionDatabase.GetSectionInfo(DBConfiguration.SectionName(locationName));
                handler = DBConfiguration.CreateSectionHandler(motionDatabase, sectionInfo);
            }
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="smartMover">The system in which to execute the command.</param>
        public override void Execute(ISmartMover smartMover)
        {
            if (smartMover == null)
            {
                throw new ArgumentNullException("smartMover");
            }

            // A null handler means validation did not run or had no location, so completion is
            // silently skipped.
            if (handler != null)
            {
                // The properties are read at execution time, so changes after Validate still reach
                // the handler, though the handler's section does not change.
                handler.Complete(OperationName, LocationName);
            }
        }

        /// <summary>Initializes a new instance of the <see cref="Complete"/> class.</summary>
        public Complete()
        {
            Tag = "Complete";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Complete"/> class that
        /// uses the specified values.
        /// </summary>
        /// <param name="operationName">Complete operation name.</param>
        /// <param name="locationName">Complete location name.</param>
        public Complete(string operationName, string locationName)
            : this()
        {
            this.operationName = operationName;
            this.locationName = locationName;
            // A null name appears as an empty part, e.g. Complete(Pick, ) when the location is
            // null.
            Description = "Complete(" + operationName + ", " + locationName + ")";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Complete"/>
        /// class that uses the specified parameters.
        /// </summary>
        /// <param name="operationName">Complete operation name.</param>
        /// <param name="locationName">Complete location name.</param>
        /// <param name="description">Any description information desired.</param>
        /// <param name="sequenceComplete">
        /// If <c>true</c>, execution is suspended until other
        /// commands in a sequence complete; otherwise, queued commands continue to execute.
        /// </param>
        /// <param name="recoveryDirector">Command-specific, user created error resolution functions.</param>
        public Complete(string operationName, string locationName, string description, bool sequenceComplete, RecoveryDirector recoveryDirector)
            : this(operationName, locationName)
        {
            // This overwrites the description built by the two-argument constructor.
            this.Description = description;
            this.SequenceComplete = sequenceComplete;
            this.RecoveryDirector = recoveryDirector;
        }
    }
}
