using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

#pragma warning disable 1591
namespace Brimerel.Automation.Motion.Framework.QueuedCommands
{
    /// <summary>
    /// An abstract base class for commands which can be enqued.
    /// </summary>
    [Serializable, XmlInclude(typeof(MoveRelative)), XmlInclude(typeof(GripOpen)), XmlInclude(typeof(HomeMotor)), XmlInclude(typeof(GripClose)), XmlInclude(typeof(MoveStraightTo)), XmlInclude(typeof(MoveTo)), XmlInclude(typeof(SetMotorPosition)), XmlInclude(typeof(SetPowerState)), XmlInclude(typeof(SmartMoveSafe)), XmlInclude(typeof(SmartMoveTo)), XmlInclude(typeof(Transport)), XmlInclude(typeof(GripTo)), XmlInclude(typeof(LimpMotor)), XmlInclude(typeof(HomeAll)), XmlInclude(typeof(CalibrateMotor)), XmlInclude(typeof(Complete)), XmlInclude(typeof(Composite)), XmlInclude(typeof(CountStack)), XmlInclude(typeof(Delay)), XmlInclude(typeof(GripCheck))]
    public abstract class QueuedCommand
    {
        /// <summary>
        /// XmlSerializer can only write or read a subclass through this base type if it appears in
        /// the XmlInclude list above. Each new command type must be added there.
        /// </summary>
        private bool hasBeenEnqueued;
        [DefaultValue(false)]
        public virtual bool HasBeenEnqueued
        {
            get { return this.hasBeenEnqueued; }
            set { this.hasBeenEnqueued = value; }
        }
        private uint serialNumber;

        public uint SerialNumber
        {
            get { return this.serialNumber; }
            set { this.serialNumber = value; }
        }

        /// <summary>
        /// Occurs when [state changed].
        /// </summary>
        public event EventHandler<CommandStateChangedEventArgs> StateChanged;

        private CommandState state;
        /// <summary>
        /// DefaultValue only lets XmlSerializer omit the element when the value is Pending; it does
        /// not initialise the field.
        /// </summary>
        [DefaultValue(CommandState.Pending)]
        public virtual CommandState State
        {
            get { return this.state; }
            // Assigning here raises no StateChanged. Go through OnStateChanged when listeners must
            // be told.
            set { state = value; }
        }

        private string description;

        public string Description
        {
            get { return description; }
            set { description = value; }
        }


        private string tag;

        public string Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        private bool sequenceComplete;

        public bool SequenceComplete
        {
            get { return sequenceComplete; }
            set { sequenceComplete = value; }
        }
        
        private RecoveryDirector recoveryDirector;
        public RecoveryDirector RecoveryDirector
        {
            get
            {
                // Created on first read, so this never returns null, including after deserialising
                // XML without the element or after null is assigned.
                if (recoveryDirector == null)
                {
                    recoveryDirector = new RecoveryDirector();
                }
                return recoveryDirector;
            }
            set { recoveryDirector = value; }
        }

        private bool skipOnFirstEncounter;
        /// <summary>
        /// Describes whether the platform should skip running the command if it is the top of the queue when restoring the queue.
        /// </summary>
        [DefaultValue(false)]
        public bool SkipOnFirstEncounter
        {
            get { return skipOnFirstEncounter; }
            set { skipOnFirstEncounter = value; }
        }

        private bool hasBeenEncountered;

        /// <summary>
        /// Describes whether the platform has encountered this command at the head of the queue.
        /// </summary>
        [DefaultValue(false)]
        public bool HasBeenEncountered
        {
            get { return this.hasBeenEncountered; }
            set { this.hasBeenEncountered = value; }
        }

        /// <summary>
        /// Gets the command count. For commands which delegate control to subordinate commands, this property must be updated to reflect the addition of new subordinate commands.
        /// </summary>
        /// <value>The command count.</value>
        [XmlIgnore]
        public virtual int CommandCount
        {
            // A single command counts as 1. Composite commands override this. It is computed,
            // hence XmlIgnore.
            get { return 1; }
        }

        private MotionSettings motionSettings;
        /// <summary>
        /// Gets or sets the motion settings associated with this command.
        /// </summary>
        /// <value>The motion settings.</value>
        public MotionSettings MotionSettings
        {
            get { return motionSettings; }
            set { motionSettings = value; }
        }

        private Transform offsetTransform;
        /// <summary>
        /// Gets or sets the offset transform.
        /// </summary>
        /// <value>The offset transform.</value>
        public Transform OffsetTransform
        {
            get { return offsetTransform; }
            // The value is cloned so later edits to the caller's transform do not reach this
            // command. The getter returns the held instance itself.
            set { offsetTransform = value.DeepClone();}
        }

        private GripperSettings gripperSettings;

        public GripperSettings GripperSettings
        {
            get { return gripperSettings; }
            set { gripperSettings = value; }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="QueuedCommand"/> class.
        /// </summary>
        protected QueuedCommand()
        {
            // The Default markers tell Validate to fill these settings from the platform.
            // Assigning through the property means the offset is cloned.
            OffsetTransform = Transform.Default;
            MotionSettings = MotionSettings.Default;
            GripperSettings = GripperSettings.Default;
            SequenceComplete = true;
        }

        /// <summary>
        /// Executes this command against a smart mover.
        /// </summary>
        /// <param name="smartMover">The smart mover.</param>
        public virtual void Execute(ISmartMover smartMover)
        {
            // Each concrete command must override this; the base always throws.
            throw new NotImplementedException(Resources.unimplemented);
        }
        
        /// <summary>
        /// Validates this command against the motion database and platform.
        /// </summary>
        /// <param name="motionDatabase">The motion database.</param>
        /// <param name="platform">The mover.</param>
        public virtual void Validate(MotionData.IDatabase motionDatabase, MotionPlatforms.IMotionPlatform platform)
        {
            if (motionDatabase == null)
            {
                throw new ArgumentNullException("motionDatabase");
            }
            if (platform == null)
            {
                throw new ArgumentNullException("platform");
            }

            // Only settings still at their default are replaced, so values set per command
            // survive. Validate changes this command.
            if (MotionSettings.IsDefault)
            {
                MotionSettings = platform.MotionSettings;
            }
        
            if(GripperSettings.IsDefault)
            {
                GripperSettings = platform.GripperSettings;
            }
        
            if(OffsetTransform.IsDefault)
            {
                // Cloned here and cloned again by the setter, so this command never shares the
                // platform's transform.
                OffsetTransform = platform.OffsetTransform.DeepClone();
            }
        }

        /// <summary>
        /// Called when our state changes.
        /// </summary>
        /// <param name="s">The s.</param>
        public virtual void OnStateChanged(CommandState s)
        {               
            // don't bother if the command hasn't actually changed state
            if (s == this.State)
            {
                // An unchanged state produces no event and no write.
                return;
            }          
            // get a local instance of the change event
            EventHandler<CommandStateChangedEventArgs> eventHandler = this.StateChanged;
            // now actually update the variable
            this.State = s;
            // Raise an event if there is a change event handler for it
            if (eventHandler != null)
            {
                // The handler was read before the null check, so an unsubscribe in between cannot
                // cause a null call. State is already updated, so handlers that read State see the
                // new value.
                eventHandler(this, new CommandStateChangedEventArgs(s, this.Description, this.SerialNumber));
            }
        }

        /// <summary>
        /// Flattens the command into a list.
        /// </summary>
        /// <remarks>Default implementation appends itself to the list. Override to handle the composite design pattern, where objects may have children or subordinate commands.</remarks>
        /// <param name="list">The list that should receive a list of all the commands.</param>
        public virtual void FlattenIntoList(System.Collections.Generic.ICollection<QueuedCommand> list)
        {
            // The list must not be null. Composite commands override this to add their children.
            list.Add(this);
        }
    }
#pragma warning restore 1591
}
