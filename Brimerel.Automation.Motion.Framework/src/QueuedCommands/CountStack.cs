using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlanner;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework.QueuedCommands
{
	/// <summary>
	/// Queued command to count the stack using the gripper.
	/// </summary>
	public class CountStack : QueuedCommand
	{
		/// <summary>
		/// Section name of the stack being counted
		/// </summary>
		private string stackSectionName;

		/// <summary>
		/// Whether to grip the top plate
		/// </summary>
		private bool gripTopPlate;

		private StackHandler stackHandler;
		private double spacing;
		private int capacity;

		/// <summary>
		/// Validate fills this in order nest[1] to nest[capacity], so nests[k - 1] holds nest[k].
		/// </summary>
		private Collection<GenericLocation> nests = new Collection<GenericLocation>();

		/// <summary>
		/// Entry speed override for this stack.
		/// </summary>
		private MotionSettings entrySpeed;

		/// <summary>
		/// Stack speed override for this stack.
		/// </summary>
		private MotionSettings stackSpeed;

		/// <summary>
		/// Initializes a new instance of the CountStack class.
		///
		/// For serialization.
		/// </summary>
		public CountStack()
		{
			this.Tag = "CountStack";
		}

		/// <summary>
		/// Initializes a new instance of the CountStack class
		/// </summary>
		/// <param name="stackSectionName">ISO approach name</param>
		/// <param name="motionSettings">Motion settings</param>
		/// <param name="offsetTransform">Transformation to apply prior to moving the robot</param>
		/// <param name="gripTopPlate">True to grip top plate</param>
		public CountStack(string stackSectionName, MotionSettings motionSettings, Transform offsetTransform, bool gripTopPlate)
			: this()
		{
			if (stackSectionName == null)
			{
				throw new ArgumentNullException("stackSectionName");
			}

			this.StackSectionName = stackSectionName;
			this.MotionSettings = motionSettings;
			this.OffsetTransform = offsetTransform.DeepClone();
			this.Description = "CountStack(" + stackSectionName + ")";
			this.GripTopPlate = gripTopPlate;
		}

		/// <summary>
		/// Initializes a new instance of the CountStack class
		/// </summary>
		/// <param name="stackSectionName">ISO approach name</param>
		/// <param name="settings">Motion settings</param>
		/// <param name="offsetTransform">Transformation to apply prior to moving the robot</param>
		/// <param name="description">User description</param>
		/// <param name="sequenceComplete">True to wait until the sequence of motions is complete
		/// beyond the current motion, false to simply start the motion and return immediately</param>
		/// <param name="recoveryDirector">Recovery director for exception handling</param>
		/// <param name="gripTopPlate">True to grip top plate</param>
		public CountStack(string stackSectionName, MotionSettings settings, Transform offsetTransform, string description, bool sequenceComplete, RecoveryDirector recoveryDirector, bool gripTopPlate)
			: this(stackSectionName, settings, offsetTransform, gripTopPlate)
		{
			// Replaces the default description set by the chained constructor.
			this.Description = description;
			this.SequenceComplete = sequenceComplete;
			this.RecoveryDirector = recoveryDirector;
		}

		/// <summary>
		/// Gets or sets stack section name
		/// </summary>
		public string StackSectionName
		{
			get
			{
				return this.stackSectionName;
			}

			set
			{
				this.stackSectionName = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to grip the top plate
		/// </summary>
		public bool GripTopPlate
		{
			get
			{
				return this.gripTopPlate;
			}

			set
			{
				this.gripTopPlate = value;
			}
		}

		/// <summary>
		/// Validates data, such as the presence of approach and centering behaviors for different stack sections,
		/// when initializing the queued command from XML during the Motion Worker configuration cycle.
		/// </summary>
		/// <param name="motionDatabase">Motion database being used by Motion Worker</param>
		/// <param name="platform">MotionPlatform being used by Motion Worker</param>
		/// <exception cref="ArgumentNullException">Missing motion database</exception>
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

			SectionInfo info = motionDatabase.GetSectionInfo(StackSectionName);
			// A section that is not a stack gives null from the cast and is rejected below.
			stackHandler = DBConfiguration.CreateSectionHandler(motionDatabase, info) as StackHandler;

			if (stackHandler == null)
			{
				throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, Resources.sectionIsNotAStack, StackSectionName));
			}

			spacing = stackHandler.GetSpacing();
			if (spacing <= 0)
			{
				throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, Resources.stackNotConfigured, StackSectionName));
			}

			// If the capacity is wrong, well, makes life difficult
			capacity = stackHandler.GetCapacity();
			if (capacity <= 0)
			{
				throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, Resources.stackNotConfigured, StackSectionName));
			}

			// Every nest from 1 to capacity must exist, and the first missing one aborts
			// validation with DBException.
			for (int k = 1; k <= capacity; k++)
			{
				string name = "nest[" + k.ToString(CultureInfo.InvariantCulture) + "]";

				// get Descartes location nest[k] 
				LocationItem item = motionDatabase.GetItem(
					DBConfiguration.CanonicalItemName(name, StackSectionName),
					ItemType.Location) as LocationItem;

				if (item == null)
				{
					throw new DBException(string.Format(CultureInfo.InvariantCulture, Resources.itemNotFound, name));
				}

				nests.Add(item.Location);
			}

			SettingsItem speedItem;
			speedItem = motionDatabase.GetItem(
				DBConfiguration.CanonicalItemName("entry.speed", StackSectionName),
				ItemType.Speed) as SettingsItem;

			if (speedItem != null)
			{
				entrySpeed = speedItem.Settings;
			}
			else
			{
				// Speeds are scale factors applied to the command's own MotionSettings in Execute.
				// A missing entry.speed scales velocity and acceleration by 0.1 and leaves jerk
				// unchanged.
				entrySpeed = new MotionSettings(0.1, 0.1, 1.0);
			}

			speedItem = motionDatabase.GetItem(
				DBConfiguration.CanonicalItemName("stack.speed", StackSectionName),
				ItemType.Speed) as SettingsItem;

			if (speedItem != null)
			{
				stackSpeed = speedItem.Settings;
			}
			else
			{
				stackSpeed = new MotionSettings(0.1, 0.1, 1.0);
			}
		}

		/// <summary>
		/// Smartly moves the way the derived class wants to move.
		/// </summary>
		/// <param name="smartMover">Smart mover</param>
		public override void Execute(ISmartMover smartMover)
		{
			if (smartMover == null)
			{
				throw new ArgumentNullException("smartMover");
			}

			// Only the concrete Mover exposes the platform and planner needed here, so any other
			// ISmartMover throws ArgumentException.
			Mover mover = smartMover as Mover;
			if (mover == null)
			{
				throw new ArgumentException(Resources.doesNotImplementISmartMover, "smartMover");
			}

			MotionPlatform motionPlatform = mover.MotionPlatform;
			Planner locator = mover.Planner;

			PlatformConfiguration config = motionPlatform.Configuration;
			IKinematics kinematics = config.Kinematics;

			// Without object detection, checking starts at nest[capacity].
			int closestNest = this.capacity;

			// Open gripper
			motionPlatform.Gripper.Open("Opening gripper", GripperSettings);

			// If object detection... then determine at what nest we are expected to stop on objectDetected
			if (config.SupportsObjectDetection)
			{
				// Probe move toward nest[1] that stops when an object is detected. The nest
				// nearest to where the robot stopped becomes the first nest checked.
				MoveElement element = new MoveElement(DBConfiguration.CanonicalItemName("nest[1]", this.StackSectionName), nests[0], config.ObjectDetectionMotionSettings, OffsetTransform, this, kinematics.SupportsStraightLineMoves);
				element.Options = MoveElementOptions.StopOnObjectDetected;

				Collection<MoveElement> moveSequence = new Collection<MoveElement>();
				moveSequence.Add(element);

				motionPlatform.MoveSequence(moveSequence);

				double minDistance = double.MaxValue;
				JointLocation jointLocation = kinematics.ToJoint(motionPlatform.ActualMotorLocation);

				CartesianLocation robotCartesianLocation = kinematics.ToCartesian(jointLocation, motionPlatform.ToolTransform);

				// Scans from capacity down with a strict comparison, so on equal distances the
				// higher-numbered nest is kept.
				for (int i = this.capacity; i >= 1; i--)
				{
					CartesianLocation nestLocation;
					if (nests[i - 1] is CartesianLocation)
					{
						nestLocation = nests[i - 1] as CartesianLocation;
					}
					else
					{
						nestLocation = kinematics.ToCartesian(nests[i - 1] as JointLocation, motionPlatform.ToolTransform);
					}

					// Distance combines position and extra axis: a position offset of 3 and an
					// extra-axis offset of 4 give sqrt(9 + 16) = 5.
					double distance = Math.Sqrt(
						(robotCartesianLocation.Position.Position - nestLocation.Position.Position).LengthSquared
						+ (robotCartesianLocation.ExtraAxis - nestLocation.ExtraAxis) *
						(robotCartesianLocation.ExtraAxis - nestLocation.ExtraAxis));

					if (distance < minDistance)
					{
						minDistance = distance;
						closestNest = i;
					}
				}
			}

			// Stays 0 when no nest reports an object, and the endpoint then ends as nest[1], the
			// last nest tried.
			int count = 0;
			string endpointName = string.Empty;

			// This loop works up from the deepest to the shallowest nest
			for (int k = closestNest; k >= 1; k--)
			{
				endpointName = DBConfiguration.CanonicalItemName("nest[" + k.ToString(CultureInfo.InvariantCulture) + "]", this.StackSectionName);

				// Open gripper
				motionPlatform.Gripper.Open("Opening gripper for " + endpointName + " check", GripperSettings);

				MotionSettings settings;
				// Entry speed is used only for a move to nest[capacity]; when detection starts
				// lower, every move uses stack speed. Example: entry velocity 0.1 and command
				// velocity 0.5 give 0.05.
				if (k == this.capacity)
				{
					settings = new MotionSettings(entrySpeed.Velocity * MotionSettings.Velocity, entrySpeed.Acceleration * MotionSettings.Acceleration, entrySpeed.Jerk * MotionSettings.Jerk);
				}
				else
				{
					settings = new MotionSettings(stackSpeed.Velocity * MotionSettings.Velocity, stackSpeed.Acceleration * MotionSettings.Acceleration, stackSpeed.Jerk * MotionSettings.Jerk);
				}

				// Move to nest
				MoveElement element = new MoveElement(endpointName, nests[k - 1], settings, OffsetTransform, this, kinematics.SupportsStraightLineMoves);

				Collection<MoveElement> moveSequence = new Collection<MoveElement>();
				moveSequence.Add(element);

				motionPlatform.MoveSequence(moveSequence);

				// Close gripper
				motionPlatform.Gripper.Close("Opening gripper for " + endpointName + " check", GripperSettings);

				// If object in gripper, break
				if (motionPlatform.Gripper.ObjectInGripper(GripperSettings))
				{
					// The nest index where a plate is first felt becomes the stack count.
					count = k;
					break; // leave the for loop, we are done
				}
			}

			// Open gripper
			if (!GripTopPlate)
			{
				// When GripTopPlate is set the gripper stays closed, holding the plate found, if
				// any.
				motionPlatform.Gripper.Open("Final GripOpen()", GripperSettings);
			}

			// The endpoint is recorded at the commanded location of the last nest moved to, under
			// that nest's name.
			JointLocation loc = kinematics.ToJoint(motionPlatform.CommandedMotorLocation);

			locator.SetEndpoint(endpointName, loc, OffsetTransform);
			// Overwrites the stack handler's count even when it is 0.
			stackHandler.SetCount(count);
		}
	}
}
