namespace Brimerel.Automation.Motion.Framework.QueuedCommands
{
   /// <summary>
   /// This class describes the GripTo object. A GripTo object causes the CurrentMover to grip (close) the tool.
   /// </summary>
   public class GripTo : QueuedCommand
   {
      /// <summary>
      /// Stored as given with no range check; the constructor documents it as a percentage width
      /// along the gripper, so interpreting the value is left to the gripper.
      /// </summary>
      private double distance;

      /// <summary>
      /// Gets or sets the distance that the selected tool gripper is where it can grip the tool to be used by the Mover.
      /// </summary>
      public double Distance
      {
         get
         {
           return distance;
         }
         set
         {
           distance = value;
         }
      }

      #region QueuedCommand overrides

      /// <summary>
      /// Calls the specified tool gripper's GripTo method.
      /// </summary>
      /// <param name="smartMover">The Mover to command.</param>
      public override void Execute(ISmartMover smartMover)
      {
         if(smartMover == null)
         {
            throw new System.ArgumentNullException("smartMover");
         }

         // Only the concrete Mover type exposes MotionPlatform, so any other ISmartMover
         // implementation is rejected here instead of failing later with a null reference.
         Mover mover = smartMover as Mover;

         if(mover == null)
         {
            throw new System.ArgumentException(Resources.doesNotImplementISmartMover, "smartMover");
         }

         // Description and GripperSettings come from the base command; with the parameterless
         // constructor they stay unset unless assigned before the command is queued.
         mover.MotionPlatform.Gripper.GripTo(this.Description, this.Distance, this.GripperSettings);
      }

      #endregion

      #region Constructor
      /// <summary>
      /// Initializes a new instance of the <see cref="GripTo"/> class.
      /// </summary>
      public GripTo()
      {
         // Every constructor chains to this one, so each instance is tagged "GripTo" whichever
         // overload builds it.
         this.Tag = "GripTo";
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="GripTo"/> class.
      /// </summary>
      /// <param name="distance">The percentage width along the gripper to which the tool must be gripped.</param>
      /// <param name="settings">The settings for the gripper to be used.</param>
      public GripTo(double distance, Brimerel.Automation.Motion.Framework.MotionPlatforms.GripperSettings settings) : this()
      {
         this.Distance = distance;
         this.GripperSettings = settings;
         // This default text is replaced by the longer constructor, which chains here first and
         // then assigns its own description, even when that is null.
         this.Description = "GripTo()";
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="GripTo"/> class.
      /// </summary>
      /// <param name="distance">The percentage width along the gripper to which the tool must be gripped.</param>
      /// <param name="settings">The settings for the gripper to be used.</param>
      /// <param name="description">Gets or sets a description for the action taken when executing.</param>
      /// <param name="sequenceComplete">Gets or sets a value indicating whether a sequence of commands is complete.</param>
      /// <param name="recoveryDirector">Gets or sets a director object to control a recovery handler that will be called 
      /// if an error occurs during the executing of the command.</param>
      public GripTo(double distance, Brimerel.Automation.Motion.Framework.MotionPlatforms.GripperSettings settings, string description,
         bool sequenceComplete, RecoveryDirector recoveryDirector) : this(distance, settings)
      {
         this.Description = description;
         this.SequenceComplete = sequenceComplete;
         // A null director is accepted as given here.
         this.RecoveryDirector = recoveryDirector;
                 
      }
      #endregion
   }
}
