using System;
using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;
namespace Brimerel.Automation.Motion.Framework.QueuedCommands
{
	/// <summary>
	/// QueuedCommand, which moves the robot relatively from the current position to a target position.
	/// </summary>
	public class MoveRelative : QueuedCommand
	{
		/// <summary>
		/// The delta is a private copy taken in the constructor or setter, so later changes to the
		/// caller's location object do not alter a queued move.
		/// </summary>
		GenericLocation positionDelta;
		bool toolRelative;
		bool straightLine;
		bool manualStop = false;
		bool enableSensors = false;
		/// <summary>
		/// Cached target, computed on the first Execute from the commanded position at that moment;
		/// any later Execute reuses it and moves to the same absolute target rather than adding the
		/// delta again.
		/// </summary>
		GenericLocation destination = null;

		/// <summary>
		/// Gets or sets the position change, to which the robot should be moved.
		/// If a <see cref="JointLocation"/> is used it defines the position change in joint space.
		/// If a <see cref="CartesianLocation"/> is used it defines the position change in Cartesian space.
		/// </summary>
		public GenericLocation PositionDelta
		{
			get { return positionDelta; }
			// Cloning here means a null value throws, and the setter skips the constructor's type
			// and flag checks, so a joint delta set here can still be paired with tool-relative or
			// straight-line flags.
			set { positionDelta = value.DeepClone(); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the robot should do the move relative to the current tool.
		/// This is only permitted if a <see cref="CartesianLocation"/> was used for the position delta.
		/// If the tool relative flag is set to true, th robot moves relative to its tool in tool coordinates.
		/// If the tool relative flag is set to false, th robot moves in absolute Cartesian coordinates
		/// </summary>
		public bool ToolRelative
		{
			get { return toolRelative; }
			set { toolRelative = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the robot should do a move along a straight line.
		/// This is only permitted if a <see cref="CartesianLocation"/> was used for the position delta.
		/// If the straight line flag is not set, the robot does not necessarily move in a straight line,
		/// but attempts to reach the target as fast as possible.
		/// </summary>
		public bool StraightLine
		{
			get { return straightLine; }
			set { straightLine = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the robot should stop on signal the current location.
		/// If set to true, the behavior or <see cref="QueuedCommandQueue.SignalStopAndWaitTillCompleted"/>
		/// and similar commands changes. These commands will attempt to stop at the current locations.
		/// If there is no state, where they can stop, the command is cancelled at the current location.
		/// </summary>
		public bool ManualStop
		{
			get { return manualStop; }
			set { manualStop = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the robots sensors should be used to stop the move.
		/// If a sensor detects a missing or wrong object the robot stops immediately.
		/// </summary>
		public bool EnableSensors
		{
			get { return enableSensors; }
			set { enableSensors = value; }
		}

		/// <summary>
		/// Validates the contents of the command.
		/// The validation is performed with respect to the specified motion platform and motion database.
		/// <para>
		/// In case of an issue an <see cref="System.ArgumentException"/>is thrown.
		/// </para>
		/// </summary>
		/// <param name="motionDatabase">The motion database.</param>
		/// <param name="platform">The platform.</param>
		/// <exception cref="System.NotSupportedException">Manual stop is requested and the mover does not support manual stop.</exception>
		public override void Validate(MotionData.IDatabase motionDatabase, MotionPlatforms.IMotionPlatform platform)
		{
			// Checked before the base validation so an unsupported manual stop is reported as
			// NotSupportedException and not as an argument error.
			if (manualStop && !platform.Configuration.SupportsManualStop)
			{
				throw new NotSupportedException(Brimerel.Automation.Motion.Framework.Resources.moverDoesNotSupportManualStop);
			}
			base.Validate(motionDatabase, platform);
		}

		/// <summary>
		/// Executes the queued command on the specified smart robot.
		/// </summary>
		/// <param name="smartMover">The smart mover.</param>
		public override void Execute(ISmartMover smartMover)
		{
			if (smartMover == null)
			{
				throw new ArgumentNullException("smartMover");
			}

			// Only the concrete Mover exposes the motion platform and planner used below, so any
			// other ISmartMover is rejected as out of range.
			Mover mover = smartMover as Mover;
			if (mover == null)
			{
				throw new ArgumentOutOfRangeException("smartMover");
			}
			System.Collections.ObjectModel.Collection<MotionPlatforms.MoveElement> elements = new System.Collections.ObjectModel.Collection<MotionPlatforms.MoveElement>();

			// Determine the destination
			if (this.destination == null)
			{
				// Determine the start location
				JointLocation start = mover.MotionPlatform.Configuration.Kinematics.ToJoint(mover.MotionPlatform.CommandedMotorLocation);

				// Calculate destination
				if (PositionDelta is JointLocation)
				{
					// Start from a copy of the current joint position so the commanded location
					// read from the platform is never modified in place.
					JointLocation jd = new JointLocation(start);

					JointLocation jr = new JointLocation((JointLocation)this.positionDelta);
					// Joint deltas add axis by axis over all eight axes; for example a start of 10
					// on axis 2 with a delta of -3 gives a target of 7.
					for (int i = 0; i < AxisLocation.NumberOfAxes; i++)
					{
						jd[i] += jr[i];
					}
					this.destination = jd;
				}
				else if (PositionDelta is CartesianLocation)
				{
					// The current Cartesian pose is derived with the current tool transform, so
					// the delta applies to the tool point, not the flange.
					CartesianLocation cd = mover.MotionPlatform.Configuration.Kinematics.ToCartesian(start, mover.GetToolTransform());

					CartesianLocation cr = new CartesianLocation((CartesianLocation)this.positionDelta);

					if (toolRelative) // tool coordinate relative
					{
						// In tool mode the displacement is taken along the tool's own axes and the
						// rotation is multiplied on the right, so it turns about the tool frame.
						cd.Position.DisplaceRelative(cr.Position.Position);
						cd.Position.Orientation *= cr.Position.Orientation;
					}
					else
					{
						// In base mode the displacement adds directly in world coordinates and the
						// rotation is multiplied on the left, so it turns about the world axes.
						cd.Position.Position += cr.Position.Position;
						cd.Position.Orientation = cr.Position.Orientation * cd.Position.Orientation;
					}
					cd.ExtraAxis += cr.ExtraAxis;

					// Consider straight line
					if (!StraightLine)
					{
						// Without a straight line the Cartesian target is solved back to joints
						// near the start, which lets the platform use a joint move to reach it.
						this.destination = mover.MotionPlatform.Configuration.Kinematics.ToJoint(cd, mover.GetToolTransform(), start, true, false);
					}
					else
					{
						// A straight-line move keeps the Cartesian target so the platform can
						// interpolate the path in Cartesian space.
						this.destination = cd;
					}
				}
				else
				{
					// Reached only if the delta is neither joint nor Cartesian, which the
					// constructor rejects, so this is reported as an internal error.
					throw new MoverException(string.Format(System.Globalization.CultureInfo.InvariantCulture, Resources.internalError, new object[] { "MoveRelative()" }));
				}
			}

			// Use a move element
			MotionPlatforms.MoveElement moveElement = new MotionPlatforms.MoveElement(
				string.Empty,
				this.destination,
				MotionSettings,
				Transform.Identity,
				this);
            if (StraightLine)
            {
                moveElement.Options |= MotionPlatforms.MoveElementOptions.StraightLine;
            }
            if (ManualStop)
            {
                moveElement.Options |= MotionPlatforms.MoveElementOptions.ManualStopAllowed;
            }
			if (enableSensors)
			{
				moveElement.Options |= MotionPlatforms.MoveElementOptions.StopOnObjectDetected;
			}
			elements.Add(moveElement);

			// Move the robot
			mover.MotionPlatform.MoveSequence(elements);

			// Setting the end point
			// In case load operation was cancelled, end point will be correctly set anyway
			JointLocation newLocation = mover.MotionPlatform.Configuration.Kinematics.ToJoint(mover.MotionPlatform.CommandedMotorLocation);

			// The planner end point is read back from the commanded position after the move, so it
			// stays correct even if the move stopped early or was cancelled.
			mover.Planner.SetEndpoint(null, newLocation, Transform.Identity);

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MoveRelative"/> class.
		/// </summary>
		public MoveRelative()
		{
			Tag = "MoveRelative";
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MoveRelative"/> class.
		/// </summary>
		/// <param name="positionDelta">The position change, to which the robot should be moved.
		/// If a <see cref="JointLocation"/> is used it defines the position change in joint space.
		/// If a <see cref="CartesianLocation"/> is used it defines the position change in Cartesian space.</param>
		/// <param name="toolRelative">If set to <c>true</c> the robot moves relative to its tool in tool coordinates.
		/// If set to <c>false</c> the robot moves in absolute Cartesian coordinates.</param>
		/// <param name="straightLine">If set to <c>true</c> the robot moves along a straight line.
		/// Otherwise it attempts to reach the target as fast as possible.</param>
		/// <param name="settings">The settings applicable to the move element.
		/// The settings are applied only for this move element, while the settings of the mover remain unchanged.</param>
		/// <exception cref="System.ArgumentNullException">Thrown if <paramref name="positionDelta"/> is <c>null</c>.</exception>
		/// <exception cref="System.ArgumentException">Thrown on several conditions, which indicates that <paramref name="toolRelative"/> and <paramref name="straightLine"/> are invalid.
		/// <para>If <paramref name="positionDelta"/> is none of the supported position types.</para>
		/// <para>If a <see cref="MotorLocation"/> instance is used for <paramref name="positionDelta"/>.</para>
		/// <para>If <paramref name="toolRelative"/> and/or <paramref name="straightLine"/> and a <see cref="JointLocation"/> instance are
		/// used for <paramref name="positionDelta"/>.</para></exception>
		public MoveRelative(
			GenericLocation positionDelta,
			bool toolRelative,
			bool straightLine,
			MotionSettings settings)
			: this()
		{
			this.Description = "MoveRelative()";
			// Checking input data
			if (positionDelta == null)
			{
				throw new ArgumentNullException("positionDelta");
			}
			else if (!(positionDelta is CartesianLocation)
				&& !(positionDelta is JointLocation))
			{
				// Motor-space deltas and any other location type fail here; only joint and
				// Cartesian deltas are supported.
				throw new ArgumentException(Brimerel.Automation.Motion.Framework.Resources.invalidMotorRelativeMove, "positionDelta");
			}
			else if (positionDelta is JointLocation)
			{
				// Tool-relative and straight-line moves need a Cartesian delta, so a joint delta
				// with either flag is rejected.
				if (toolRelative)
				{
					throw new ArgumentException(Brimerel.Automation.Motion.Framework.Resources.invalidToolPositionDelta, "positionDelta");
				}
				else if (straightLine)
				{
					throw new ArgumentException(Brimerel.Automation.Motion.Framework.Resources.invalidStraightPositionDelta, "positionDelta");
				}
			}

			// The caller keeps ownership of the passed location; this command works on its own
			// copy.
			this.positionDelta = positionDelta.DeepClone();
			this.toolRelative = toolRelative;
			this.straightLine = straightLine;
			MotionSettings = settings;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MoveRelative"/> class.
		/// </summary>
		/// <param name="positionDelta">The position change, to which the robot should be moved.
		/// If a <see cref="JointLocation"/> is used it defines the position change in joint space.
		/// If a <see cref="CartesianLocation"/> is used it defines the position change in Cartesian space.</param>
		/// <param name="toolRelative">If set to <c>true</c> the robot moves relative to its tool in tool coordinates.
		/// If set to <c>false</c> the robot moves in absolute Cartesian coordinates.</param>
		/// <param name="straightLine">If set to <c>true</c> the robot moves along a straight line.
		/// Otherwise it attempts to reach the target as fast as possible.</param>
		/// <param name="settings">The settings applicable to the move element.
		/// The settings are applied only for this move element, while the settings of the mover remain unchanged.</param>
		/// <param name="description">The description.</param>
		/// <param name="sequenceComplete">if set to <c>true</c> the sequence is considered complete after the command has been executed.</param>
		/// <param name="recoveryDirector">The recovery director.</param>
		/// <exception cref="System.ArgumentNullException">Thrown if <paramref name="positionDelta"/> is <c>null</c>.</exception>
		/// <exception cref="System.ArgumentException">Thrown on several conditions, which indicates that <paramref name="toolRelative"/> and <paramref name="straightLine"/> are invalid.
		/// <para>If <paramref name="positionDelta"/> is none of the supported position types.</para>
		/// <para>If a <see cref="MotorLocation"/> instance is used for <paramref name="positionDelta"/>.</para>
		/// <para>If <paramref name="toolRelative"/> and/or <paramref name="straightLine"/> and a <see cref="JointLocation"/> instance are
		/// used for <paramref name="positionDelta"/>.</para></exception>
		public MoveRelative(
			GenericLocation positionDelta,
			bool toolRelative,
			bool straightLine,
			MotionSettings settings,
			string description,
			bool sequenceComplete,
			RecoveryDirector recoveryDirector)
			: this(positionDelta, toolRelative, straightLine, settings)
		{
			// Overwrites the default description set by the shorter constructor.
			this.Description = description;
			this.SequenceComplete = sequenceComplete;
			this.RecoveryDirector = recoveryDirector;
		}
	}
}
