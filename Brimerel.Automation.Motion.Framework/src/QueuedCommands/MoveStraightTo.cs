namespace Brimerel.Automation.Motion.Framework.QueuedCommands
{
   using System.Collections.ObjectModel;
   using Brimerel.Automation.Motion.Framework.Locations;
   using Brimerel.Automation.Motion.Framework.MotionData;
   using Brimerel.Automation.Motion.Framework.MotionPlanner;
   using Brimerel.Automation.Motion.Framework.MotionPlatforms;
	using System;
	using System.Globalization;

/// <summary>
/// Command to Move directly to a specified location, for <see cref="ISmartMover"/>.
/// </summary>
   public class MoveStraightTo : QueuedCommand
   {
      private string destinationName;
      private GenericLocation destination;

/// <summary>
/// The name of the location item to move to. 
/// </summary>
        public string DestinationName
        {
         get 
         {
            return this.destinationName;
         }
         set
         {
            this.destinationName = value;
         }
        }

/// <summary>
/// The GenericLocation (Joint or Cartesian) to move to.
/// </summary>
      public GenericLocation Destination
      {
         get
         {
            return this.destination;
         }
         set
         {
            // The setter stores a clone, so later changes to the caller's object do not alter this
            // command.
            this.destination = value.DeepClone();
         }
      }

		public override void Validate(IDatabase motionDatabase, IMotionPlatform platform)
		{
         if (motionDatabase == null)
            throw new ArgumentNullException("motionDatabase");

         if (platform == null)
            throw new ArgumentNullException("platform");

         base.Validate (motionDatabase, platform);

         // Straight-line moves are rejected up front when the kinematics do not support them.
         if (!platform.Configuration.Kinematics.SupportsStraightLineMoves)
         {
            throw new NotSupportedException(Resources.moverDoesNotSupportStraightLine);
         }

         // A name is resolved only when no explicit destination was given. The database is locked
         // during the lookup, and an unknown name throws ItemNotFoundException.
         if (this.destination == null)
         {
            LocationItem destinationLocationItem;

				lock (motionDatabase)
				{
					destinationLocationItem =
						motionDatabase.GetItem(this.destinationName, ItemType.Location) as LocationItem;
				}

            if (destinationLocationItem == null)
            {
               throw new MotionData.ItemNotFoundException(
                  string.Format(CultureInfo.InvariantCulture,
                  Resources.locationNotInDatabase, this.destinationName));
            }

            this.destination = destinationLocationItem.Location;
         }

         #region validate once more here - in this case match joints, 

         // Only Cartesian destinations are accepted for a straight move.
         if (!(this.destination is CartesianLocation))
         {
            throw new NotSupportedException(Resources.cannotMoveStraightToNonCartesian);
         }

         // The offset is applied once, and the result is marked OffsetInvariant so a second
         // Validate does not apply it again.
         if (!this.destination.OffsetInvariant)
         {
            if (this.destination is JointLocation &&
               platform.Configuration.Kinematics.SupportsJointOffset)
            {
               this.destination =
                  platform.Configuration.Kinematics.JointOffset(
                     this.destination as JointLocation, this.OffsetTransform);
					this.destination.OffsetInvariant = true;
				}
				else if (this.destination is CartesianLocation)
				{
               // A copy is offset so the stored location is not modified. Position is displaced by
               // the offset's position, and orientation is post-multiplied by the offset
               // orientation.
               CartesianLocation cl = new CartesianLocation(this.destination as CartesianLocation);
               cl.Position.DisplaceRelative(this.OffsetTransform.Position);
               cl.Position.Orientation = cl.Position.Orientation * this.OffsetTransform.Orientation;
               this.destination = cl;
					this.destination.OffsetInvariant = true;
				}

            #endregion
         }
		}

/// <summary>
/// Execution of the MoveStraightTo command.
/// </summary>
/// <param name="smartMover"></param>
      public override void Execute(ISmartMover smartMover)
      {
         if (smartMover == null)
            throw new ArgumentNullException("smartMover");

         // Execution needs the concrete Mover to reach its platform and planner. Any other
         // ISmartMover throws.
         Mover mover = smartMover as Mover;
         if (mover == null)
            throw new ArgumentOutOfRangeException("smartMover");

         Collection<MoveElement> expandedSequence = new Collection<MoveElement>();

         // The move is sent as a one-element sequence through the platform.
         MoveElement straightMove = new MoveElement(
            this.destinationName, this.destination, this.MotionSettings,
            this.OffsetTransform, this, true);
         expandedSequence.Add(straightMove);

         mover.MotionPlatform.MoveSequence(expandedSequence);

         // After the move, the commanded motor location is converted to joints and recorded as the
         // planner's endpoint. This lets later planned moves start from where this one ended.
         JointLocation j = mover.MotionPlatform.Configuration.Kinematics.ToJoint(
            mover.MotionPlatform.CommandedMotorLocation);

         if (!string.IsNullOrEmpty(this.DestinationName))
         {
				// Named destinations are recorded under their canonical name. Unnamed ones are
				// recorded with a null name.
				mover.Planner.SetEndpoint(
					DBConfiguration.CanonicalItemName(this.destinationName), j, this.OffsetTransform);
         }
         else
         {
            // Set Planner State based on CartReference passed down
				mover.Planner.SetEndpoint(null, j, this.OffsetTransform);
         }
      }

      /// <summary>
      /// Constructor initialising the class to an undefined state.
      /// </summary>
      /// <overrides>
      /// <see cref="QueuedCommands.QueuedCommand"/>
      /// </overrides>
      public MoveStraightTo()
         : base()
      {
         this.Tag = "MoveStraightTo";
      }

		/// <summary>
		/// Constructor initialising a MoveStraightTo with the specified location in the SmartMover database.
		/// </summary>
		/// <param name="destinationName">Location in the database to move to.</param>
		/// <param name="transform">Tool offset for this move only, the move will ignore any transform used in the database.</param>
		/// <param name="settings">Dynamic settings for this command.</param>
		public MoveStraightTo(string destinationName, MotionSettings settings, Transform transform)
			: this()
		{
         // A null or empty name is rejected with ArgumentNullException in both cases. A null
         // transform is also rejected.
         if (String.IsNullOrEmpty(destinationName))
            throw new ArgumentNullException("destinationName");

         if (transform == null)
            throw new ArgumentNullException("transform");

			this.destinationName = destinationName;
         this.MotionSettings = settings;
         // The transform is cloned so later caller changes do not affect this move.
         this.OffsetTransform = transform.DeepClone();

         this.Description = "MoveStraightTo(" + destinationName + ")";
		}

		/// <summary>
		/// Constructor initialising a MoveStraightTo with the specified location as a destination.
		/// </summary>
		/// <param name="destination">Location to move to.</param>
		/// <param name="transform">Tool offset for this move only, the move will ignore any transform used in the database.</param>
		/// <param name="settings">Dynamic settings for this command.</param>
      public MoveStraightTo(GenericLocation destination, MotionSettings settings, Transform transform)
			: this()
		{
         if (destination == null)
            throw new ArgumentNullException("destination");

			// The destination is cloned, and the Description is built from that location's text.
			this.destination = destination.DeepClone();
         this.MotionSettings = settings;
         this.OffsetTransform = transform.DeepClone();

         this.Description = "MoveStraightTo(" + destination.ToString() + ")";
		}

		public MoveStraightTo(GenericLocation destination, MotionSettings settings, Transform transform,
         string description, bool sequenceComplete, RecoveryDirector recoveryDirector)
			: this(destination, settings, transform)
		{
			// These values replace the Description, SequenceComplete flag and RecoveryDirector set
			// by the chained constructor.
			this.Description = description;
			this.SequenceComplete = sequenceComplete;
			this.RecoveryDirector = recoveryDirector;
		}
   }


}
