using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework.QueuedCommands
{
	/// <summary>
	/// Move the robot arm to a named location.
	/// </summary>
	public class MoveTo : QueuedCommand
	{
		/// <summary>
		/// Name of location.
		/// </summary>
		private string destinationName;

		/// <summary>
		/// Normalized, overridden destination.
		/// </summary>
		private GenericLocation destination;

		/// <summary>
		/// Gets or sets the destination name.
		/// </summary>
		/// <value>
		/// The name of the destination.
		/// </value>
		public string DestinationName { get { return destinationName; } set { destinationName = value; } }

		/// <summary>
		/// Gets or sets the destination.
		/// </summary>
		/// <value>
		/// The destination.
		/// </value>
		public GenericLocation Destination 
		{ 
			get 
			{ 
				return destination; 
			} 
			
			set 
			{
				// The stored location is a deep copy, so later changes by the caller do not affect
				// the command. Assigning null throws here.
				destination = value.DeepClone();
			}
		}

		/// <summary>
		/// Validates that all parameters are present and valid, and sets up any needed recovery behavior.
		/// </summary>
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

			// Try to find destination in command if it has not been pre-determined.
			if (this.destination == null)
			{
				LocationItem item;
				lock (motionDatabase)
				{
					// The database is locked because other threads may share it during validation.
					item = motionDatabase.GetItem(this.destinationName, ItemType.Location) as LocationItem;
				}

				if (item == null)
				{
					// Didn't find location we were looking for.
					throw new ItemNotFoundException(string.Format(CultureInfo.InvariantCulture, Resources.locationNotInDatabase, this.destinationName));
				}

				// This is the database's own object; the offset branch below replaces it with a
				// new location rather than changing it in place.
				this.destination = item.Location;
			}

			// Apply offset to destination location.
			if (!this.destination.OffsetInvariant)
			{
				// A joint location whose kinematics lack joint-offset support, or any other
				// location type, passes through with no offset.
				if ((this.destination is JointLocation) && platform.Configuration.Kinematics.SupportsJointOffset)
				{
					this.destination = platform.Configuration.Kinematics.JointOffset(this.destination as JointLocation, this.OffsetTransform);
					this.destination.OffsetInvariant = true;
				}
				else if (this.destination is CartesianLocation)
				{
					// Work on a copy so the location stored in the database stays unchanged.
					CartesianLocation cartesianDestination = new CartesianLocation(this.destination as CartesianLocation);
					cartesianDestination.Position.DisplaceRelative(this.OffsetTransform.Position);
					// The offset rotation is multiplied on the right, so it is applied in the
					// destination's own frame.
					cartesianDestination.Position.Orientation = cartesianDestination.Position.Orientation * this.OffsetTransform.Orientation;
					this.destination = cartesianDestination;
					this.destination.OffsetInvariant = true;
				}
			}
		}

		/// <summary>
		/// Executes " the command".  Note that this will only be called for un-executed commands.
		/// </summary>
		/// <param name="smartMover">Interface to system.</param>
		public override void Execute(ISmartMover smartMover)
		{
			if (smartMover == null)
			{
				throw new ArgumentNullException("smartMover");
			}

			Mover implementation = smartMover as Mover;
			if (implementation == null)
			{
				throw new ArgumentException(Resources.doesNotImplementISmartMover, "smartMover");
			}

			Collection<MoveElement> elements = new Collection<MoveElement>();
			MoveElement element = new MoveElement(this.destinationName, this.destination, this.MotionSettings, this.OffsetTransform, this);
			elements.Add(element);
			// The planner is updated only after MoveSequence returns, so a move that throws leaves
			// the planner's endpoint unchanged.
			implementation.MotionPlatform.MoveSequence(elements);

			// Sync program pointer with simulated arm coordinates.
			JointLocation j = implementation.MotionPlatform.Configuration.Kinematics.ToJoint(implementation.MotionPlatform.CommandedMotorLocation);
			if (!string.IsNullOrEmpty(this.DestinationName))
			{
				// Names are canonicalized so the planner matches endpoints with the database;
				// unnamed moves record a null name.
				implementation.Planner.SetEndpoint(DBConfiguration.CanonicalItemName(this.destinationName), j, this.OffsetTransform);
			}
			else
			{
				implementation.Planner.SetEndpoint(null, j, this.OffsetTransform);
			}
		}

		#region Construction

		/// <summary>
		/// Initializes a new default instance of the <see cref="MoveTo"/> class.
		/// </summary>
		public MoveTo()
		{
			this.Tag = "MoveTo";
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MoveTo"/> class with name-based location.
		/// </summary>
		/// <param name="destinationName">Name of destination to move to.</param>
		/// <param name="settings">Motion settings to apply when moving.</param>
		/// <param name="transform">Transform to apply between named location and destination.</param>
		public MoveTo(string destinationName, MotionSettings settings, Transform transform)
			: this()
		{
			if (string.IsNullOrEmpty(destinationName))
			{
				// An empty name is rejected too, even though the exception type names only null.
				throw new ArgumentNullException("destinationName");
			}

			if (transform == null)
			{
				throw new ArgumentNullException("transform");
			}

			this.destinationName = destinationName;
			this.MotionSettings = settings;
			// Cloned so later changes to the caller's transform do not shift this move.
			this.OffsetTransform = transform.DeepClone();
			this.Description = "MoveTo(" + destinationName + ")";
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MoveTo"/> class with explicit destination.
		/// </summary>
		/// <param name="destination">Destination to move to.</param>
		/// <param name="settings">Motion settings to use when moving.</param>
		/// <param name="transform">Transform to be applied between named location and sequence destination.</param>
		public MoveTo(GenericLocation destination, MotionSettings settings, Transform transform)
			: this()
		{
			if (destination == null)
			{
				throw new ArgumentNullException("destination");
			}

			this.destination = destination.DeepClone();
			this.MotionSettings = settings;
			// Unlike the name-based constructor, transform is not checked here, so passing null
			// throws NullReferenceException.
			this.OffsetTransform = transform.DeepClone();
			this.Description = "MoveTo(" + destination.ToString() + ")";
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MoveTo"/> class.
		/// </summary>
		/// <param name="destination">Destination to move to.</param>
		/// <param name="settings">Motion settings to use when moving.</param>
		/// <param name="transform">Transform to be applied between named location and sequence destination.</param>
		/// <param name="description">Description of command.</param>
		/// <param name="sequenceComplete">True if sequence complete.  Moves as part of a sequence must set this.</param>
		/// <param name="recoveryDirector">Object instance to direct recovery procedures.</param>
		public MoveTo(
			GenericLocation destination, 
			MotionSettings settings, 
			Transform transform, 
			string description, 
			bool sequenceComplete, 
			RecoveryDirector recoveryDirector)
			: this(destination, settings, transform)
		{
			this.Description = description;
			// Next in CommandQueueLevel uses this flag to drop the finished sequence from the
			// retry queue.
			this.SequenceComplete = sequenceComplete;
			this.RecoveryDirector = recoveryDirector;
		}

		#endregion
	}
}
