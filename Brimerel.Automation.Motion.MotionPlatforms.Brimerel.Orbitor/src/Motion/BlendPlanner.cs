namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor.Motion
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Text;
	using global::Brimerel.Automation.Motion.Framework;
	using global::Brimerel.Automation.Motion.Framework.Locations;
	using global::Brimerel.Automation.Motion.Framework.MotionPlatforms;
	using global::Brimerel.Automation.Motion.Devices.Common;

	[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Passed to constructors, which then dispose them - no need for the planner to do so.")]
	internal class BlendPlanner
	{
		/// <summary>
		/// Lets a blend exceed its nominal acceleration by 10 percent.
		/// </summary>
		public const double BLEND_OVERACCEL_FACTOR = 1.1;
		/// <summary>
		/// Caps the combined fraction of a move consumed by blends at both ends, so a straight part
		/// of at least 30 percent remains.
		/// </summary>
		private const double MAX_FRACTION_BLENDED = 0.7d;

		/// <summary>
		/// Velocity mismatch between adjacent segments, as a fraction of a motor's max velocity,
		/// above which planning passes repeat.
		/// </summary>
		public const double MISMATCH_THRESHOLD = 0.01d;

		/// <summary>
		/// Roughly the smallest positive single-precision value, so only deltas that are
		/// effectively zero are skipped.
		/// </summary>
		public const double MOTOR_EPSILON = 5.605193857299268e-45;

		/// <summary>
		/// Consider all axes as equal if their displacement in motor steps is less than the pulse tolerance, 
		/// which is estimated at 1 hundredth of a degree.
		/// </summary>
		public const double PULSE_TOLERANCE = 5d;

        public IPlatformConfiguration Config
        {
            get { return this.config; }
        }

        public Collection<IMotor> Motors
        {
            get { return this.platform.Motors; }
        }

        public IKinematics Kinematics
        {
            get { return config.Kinematics; }
        }

        public Transform ToolTransform
        {
            get { return this.platform.ToolTransform; }
        }

        /// <summary>
        /// Controls whether the motions are blended into a single omogeneous motion series.
        /// </summary>
        /// <value>
        /// True to blend the individual moves in a move sequence into a single unified motion
        /// profile, which makes for smoother motion at greater scalar speed.
        /// </value>
        public bool BlendingEnabled
        {
            get { return blendingEnabled; }
            set { blendingEnabled = value; }
        }

		public void dumpSegments(Collection<MotionSegment> plan, string title)
		{
            StringBuilder output = new StringBuilder();
			output.AppendLine();
			output.AppendLine(title + ":");
			foreach (MotionSegment segment in plan)
			{
				StraightSegment line = segment as StraightSegment;
				if (line != null)
				{
					output.AppendLine(string.Format(CultureInfo.InvariantCulture,
						"Straight Segment (duration = {0}, farthestAxis = {1})", line.Duration, line.FarthestAxis));
					output.AppendLine(string.Format(CultureInfo.InvariantCulture,
						"  Master: {0} @ {1} -> {2} @ {3} (v <= {4}, a <= {5} ({6} actual), j <= {7}",
						line.Motion.Start, line.Motion.StartVelocity, line.Motion.End,
						line.Motion.EndVelocity, line.Motion.MaxVelocity, line.Motion.MaxAcceleration,
						line.Motion.ActualAcceleration, line.Motion.MaxJerk));
					for (int axis = 0; axis < AxisVector.NumberOfAxes; ++axis)
					{
						if (line.Start[axis] == line.End[axis])
							output.AppendLine(string.Format(CultureInfo.InvariantCulture, "    Axis {0}: {1} STOPPED",
								axis, line.Start[axis]));
						else
							output.AppendLine(string.Format(CultureInfo.InvariantCulture, "    Axis {0}: {1} -> {2}",
								axis, line.Start[axis], line.End[axis]));
					}
				}
				else
				{
					BlendSegment blend = segment as BlendSegment;
					if (blend != null)
					{
						output.AppendLine(string.Format(CultureInfo.InvariantCulture,
							"Blend Segment (duration = {0}, maxV = {1}, maxA = {2})", blend.Duration,
							blend.MaxVelocity, blend.MaxAcceleration));
						for (int axis = 0; axis < AxisVector.NumberOfAxes; ++axis)
						{
							if (blend.Start[axis] == blend.End[axis] && blend.StartVelocity[axis] == 0 &&
								blend.EndVelocity[axis] == 0)
								output.AppendLine(string.Format(CultureInfo.InvariantCulture, "    Axis {0}: {1} STOPPED",
									axis, blend.Start[axis]));
							else
								output.AppendLine(string.Format(CultureInfo.InvariantCulture,
									"    Axis {0}: {1} -> {2} -> {3}", axis, blend.Start[axis], blend.Mid[axis],
									blend.End[axis]));
						}
					}
					else
						output.AppendLine("Unknown Segment");
				}
			}

			Log(output.ToString());
		}

		private void SetVelocityConstraints(Collection<MotionSegment> p)
		{
			BlendSegment b;
			int i;
			for (i = 0; i < p.Count; i++)
			{
				// Without blending every segment starts and ends at rest; with blending only the
				// ends of the whole plan are forced to zero.
				if (!BlendingEnabled || i == 0)
				{
					// If we're not blending the first segment should start from a stop.
					p[i].StartVelocity = AxisVector.Zero;
				}

				if (!BlendingEnabled || i == p.Count - 1)
				{
					// If we're not blending the last segment should finish at a stop.
					p[i].EndVelocity = AxisVector.Zero;
				}

				if (!BlendingEnabled)
					continue;

				StraightSegment sl = p[i] as StraightSegment;
				// By default the blend velocity is zero
				if (sl != null)
				{
					// Adjust the velocity of the plane BlendSegment to match its corresponding LineSegment.

					// Assume that the blending segment's start times match the preceding line's velocity
					// profile and force it to conform if this is not the case.
					if (i > 0 && (b = p[i - 1] as BlendSegment) != null)
					{
						b.EndVelocity = new AxisVector(sl.StartVelocity);
					}

					// Assume that the blending segment's end times match the proceeding line's velocity
					// profile and force it to conform if this is not the case.
					if (i < p.Count - 1 && (b = p[i + 1] as BlendSegment) != null)
					{
						b.StartVelocity = new AxisVector(sl.EndVelocity);
					}
				}
			}

			//match the velocity profiles of the plane and line segments and then check blend feasibility
			for (i = 0; i < p.Count - 1; i++)
			{
				// Two adjacent blends share a boundary velocity; averaging the first's end and the
				// second's start velocities on moving axes keeps both ends equal.
				if (p[i] is BlendSegment && p[i + 1] is BlendSegment)
				{
					BlendSegment a = (BlendSegment)p[i];
					BlendSegment b2 = (BlendSegment)p[i + 1];
					for (int j = 0; j < AxisVector.NumberOfAxes; j++)
					{
						if (a.EndVelocity[j] != 0)
						{
							double avg = (a.EndVelocity[j] + b2.StartVelocity[j]) / 2.0d;
							a.EndVelocity[j] = avg;
							b2.StartVelocity[j] = avg;
						}
					}
				}

				StraightSegment c = p[i] as StraightSegment;
				StraightSegment d = p[i + 1] as StraightSegment;
				// Two straight segments back to back have no blend between them, so the robot must
				// stop at their junction.
				if (c != null && d != null)
				{
					c.Motion.EndVelocity = 0.0d;
					d.Motion.StartVelocity = 0.0d;
				}
			}
		}

		/// <summary>
		/// Returns a fraction of the move (0 to 1) that the blend radius covers, limited by the
		/// joint whose radius is smallest relative to its travel. Example: radius 2, delta 10 gives
		/// 0.2.
		/// </summary>
		private double computeParametricRadius(JointLocation start, JointLocation end)
		{
			// loop through all of the joints and computes the minimum param radius
			double minRadius = 1;

			for (int i = 0; i < Config.Joints.Count; ++i)
			{
				double radius;
				switch (Config.Joints[i].Type)
				{
					case JointType.Rotational:
						radius = start.AngularRadius;
						break;
					case JointType.Linear:
						radius = start.LinearRadius;
						break;
					// Unknown joint types give radius 0, which forces the result to 0 and disables
					// blending for this move if the joint moves.
					default:
						radius = 0;
						break;
				}

				double delta = end[i] - start[i];

				// Skip out if there's no delta on this axis
				if (Math.Abs(delta) <= MOTOR_EPSILON)
					continue;

				// How far along this joint is the radius circle
				double tempRadius = Math.Abs(radius / delta);

				// Otherwise keep only the smallest radius
				if (tempRadius < minRadius)
				{
					minRadius = tempRadius;
				}
			}

			// Return the smallest radius we found in the loop
			return minRadius;
		}

		/// <summary>
		/// Linear interpolation per axis; t = 0 gives start, t = 1 gives end.
		/// </summary>
		private static JointLocation interpolateJoint(JointLocation start, JointLocation end, double t)
		{
			JointLocation i = new JointLocation();
			for (int j = 0; j < AxisLocation.NumberOfAxes; j++)
			{
				i[j] = start[j] + ((end[j] - start[j]) * t);
			}

			return i;
		}

		/// <summary>
		/// Converts an array of motor-space destinations into PVT profiles which execute the moves at maximum velocity
		///     and acceleration. If multiple segments, they are optimized (backed-off in time) to execute with
		///     continuous velocity.
		/// </summary>
		/// <remarks>
		/// Note needn't do zero check because not allowed to be dealing with zero length vector
		/// </remarks>
		public Collection<MotionSegment> ConstructSegments(JointLocation startLocation, List<PlannerMoveElement> p)
		{
			//PROBLEM: USE OF ALL ACTIVE AXES HERE IS INCORRECT, ONLY USE active Axes on move. Nope, the kinematic transformation
			//provides a complete set of valid motor destinations without the extra axes. Equally we only need velocities and
			//accelerations for the joints on a move and start and end locations for the axes. It is adequate however to use
			//every axis everywhere.
			Collection<MotionSegment> segmentList = new Collection<MotionSegment>();
			JointLocation f0_startCornerA = startLocation;
			JointLocation f1_startCornerB = startLocation;

			for (int i = 0; i < p.Count; i++)
			{
				JointLocation joint_endCornerB = p[i].JointDestination;
				double alpha;
				double beta;

				if (BlendingEnabled)
				{
					// The first move has no incoming blend and the last has no outgoing one, so
					// the plan starts and stops without a rounded corner.
					if (i == 0)
						alpha = 0;
					else
						alpha = computeParametricRadius(f1_startCornerB, joint_endCornerB);

					if (i == p.Count - 1)
						beta = 0;
					else
						beta = computeParametricRadius(joint_endCornerB, f1_startCornerB);

					// Example: alpha 0.5, beta 0.4 gives phi 0.2; 0.5 - 0.2 = 0.3 is not above
					// 0.4, so beta becomes 0.2 and the sum is 0.7.
					if (alpha + beta > MAX_FRACTION_BLENDED)
					{
						double phi;
						phi = (alpha + beta) - MAX_FRACTION_BLENDED;

						if (alpha - phi > beta)
						{
							alpha = alpha - phi;
						}
						else if (beta - phi > alpha)
						{
							beta = beta - phi;
						}
						else
						{
							// When neither side can take all the reduction, split the 0.7
							// allowance evenly.
							alpha = 0.35;
							beta = 0.35;
						}
					}
				}
				else
				{
					alpha = 0;
					beta = 0;
				}

				// Figure out where X1 is
				JointLocation f2_endCornerA = interpolateJoint(f1_startCornerB, joint_endCornerB, alpha);

				// Figure out where X3 is
				JointLocation f3_startCornerC = interpolateJoint(joint_endCornerB, f1_startCornerB, beta);

				// Add the blending segment for this move
				if (AxisVector.MaxAxisDelta(Kinematics.ToMotor(f0_startCornerA),
					Kinematics.ToMotor(f2_endCornerA)) >= 1d)
				{
					// The blend takes the faster settings of the two moves it joins; the first
					// move has no predecessor and uses its own.
					MotionSettings ms_A = p[i == 0 ? 0 : i - 1].Element.Settings;
					MotionSettings ms_B = p[i].Element.Settings;
					segmentList.Add(new BlendSegment(this,
						new AxisVector(Kinematics.ToMotor(f0_startCornerA)), // Start @ f0_startCornerA
						new AxisVector(Kinematics.ToMotor(f1_startCornerB)), // Mid @ f1_startCornerB
						new AxisVector(Kinematics.ToMotor(f2_endCornerA)), // End @ f2_endCornerA
						Math.Max(ms_A.Velocity, ms_B.Velocity),
						Math.Max(ms_A.Acceleration, ms_B.Acceleration)));
				}

				// Add the normal segment for this move
				if (AxisVector.MaxAxisDelta(Kinematics.ToMotor(f2_endCornerA),
					Kinematics.ToMotor(f3_startCornerC)) >= 1d)
				{
					MotionSettings ms = p[i].Element.Settings;
					segmentList.Add(new StraightSegment(this,
						new AxisVector(Kinematics.ToMotor(f2_endCornerA)), // Start @ f2_endCornerA
						new AxisVector(Kinematics.ToMotor(f3_startCornerC)), // End @ f3_startCornerC
						ms.Velocity,
						ms.Acceleration,
						ms.Jerk));
				}

				// The next blend runs from this line's end (f3) past the corner at this
				// destination.
				f1_startCornerB = joint_endCornerB;
				f0_startCornerA = f3_startCornerC;
			}

			return segmentList;
		}

		/// <summary>
		/// True when any motor's velocity jump at any boundary exceeds MISMATCH_THRESHOLD of that
		/// motor's max velocity.
		/// </summary>
		private bool CheckForMismatch(Collection<MotionSegment> p)
		{
			double mismatch = 0.0;
			for (int i = 0; i < p.Count - 1; i++)
			{
				AxisVector vel = p[i].EndVelocity;
				AxisVector nextVel = p[i + 1].StartVelocity;

				// Scan each axis for mismatch greater than threshold
				for (int j = 0; j < Motors.Count; j++)
				{
					// Ignore the pseudo-axis, which is not an OrbitorMotor.
					OrbitorMotor m = Motors[j] as OrbitorMotor;
					if (m == null)
						continue;
					double delta = Math.Abs((vel[j] - nextVel[j]) / m.MaxVelocity);

					// Keep the highest mismatch detected
					if (delta > mismatch)
					{
						mismatch = delta;
					}
				}
			}

			// Flag as mismatched if we're above the threshold
			if (mismatch > MISMATCH_THRESHOLD)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Both loops keep at least one move, so a plan that is entirely within tolerance still
		/// keeps its final destination.
		/// </summary>
		private void CleanMoveSequence(MotorLocation startLocation, List<PlannerMoveElement> plan)
		{
			// Remove any initial sequences which are infinitesmally close - 
			// otherwise this creates a backskip whilst moving to system.initial and then
			// never empties as the deceleration regime is never reached, inducing an infinite loop.
			while (plan.Count > 1 && AxisVector.MaxAxisDelta(startLocation, plan[0].MotorDestination) <= PULSE_TOLERANCE)
			{
				Log("CleanMoveSequence: deleting initial move.");
				plan.RemoveAt(0);
			}

			// Similarly if the last two are within the tolerance, remove the last one.
			// This often occurs as a side effect of the carefully structured burst moves.
			while (plan.Count > 1 && AxisVector.MaxAxisDelta(plan[plan.Count - 2].MotorDestination, plan[plan.Count - 1].MotorDestination) <= PULSE_TOLERANCE)
			{
				Log("CleanMoveSequence: deleting penultimate move.");
				// The last destination is kept and the one before it removed, so the sequence
				// still ends at the requested point.
				plan.RemoveAt(plan.Count - 2);
			}
		}

		/// <summary>
		/// Translates the moves into a profile that conforms to the motor's specifications (where they exist).
		/// </summary>
		/// <param name="motorStartLocation">The stating position of the robot.</param>
		/// <param name="elementList">The motion sequence - either a move or a branch (which is disallowed by this planning routine).</param>
		/// <returns>A collection containing the instructions for motor execution.</returns>
		/// <remarks>
		/// All segments are kinematically optimized using CircularOptimization.APriori.
		/// </remarks>
		[SuppressMessage("Microsoft.Design", "CA1502:AvoidExcessiveComplexity", Justification = "This is a complex algorithm.")]
		public Collection<MotionSegment> PlanSequence(MotorLocation motorStartLocation, Collection<MoveElement> elementList, int start, int end, out JointLocation unoptimizedEndpoint, out JointLocation optimizedEndpoint)
		{
			if (elementList == null)
				throw new ArgumentNullException("elementList");
			if (elementList.Count == 0)
				throw new ArgumentException("Attempted to plan an empty list of moves", "elementList");

			JointLocation startLocation = Kinematics.ToJoint(motorStartLocation);

			// It is assumed that Kinematics.ToJoint will correctly construct the joint vector on return
			// There is no need to verify here because all kinematic transformations which return joint locations are guaranteed
			// to be neo-platform compliant.

			// Convert all the user's moves into a motor space, which directly represents each
			// axis' execution.  The result is the sequence of motor destinations we wish to send 
			// to the motor
			// Needed to be strongly typed because the indices constitute a valid Collection
			// in their own right.  We've got to remove subsequences if they are infeasible
			// hence the collection has to be type-strong.
			List<PlannerMoveElement> plan = new List<PlannerMoveElement>();

			JointLocation previousLocation = startLocation;
			for (int index = start; index <= end; ++index)
			{
				PlannerMoveElement pe = new PlannerMoveElement(this, previousLocation, elementList[index]);
				previousLocation = pe.JointDestination;
				plan.Add(pe);
			}

			// The limit check uses the destination before cleanup, so a trailing move that cleanup
			// would drop is still checked.
			optimizedEndpoint = new JointLocation(plan[plan.Count - 1].JointDestination);
			if (!Kinematics.InLimits(optimizedEndpoint))
				throw new KinematicsException(Resources.JointLimitsExceeded);

			unoptimizedEndpoint = new JointLocation(plan[plan.Count - 1].UnoptimisedDestination);

			CleanMoveSequence(motorStartLocation, plan);

			// Whilst not a net vector (so will still execute particular renditions of the move) the motions
			// are degenerate and effectively give no change of joint states.
			// Finally there is overkill here because only the ultimate overshoot
			// should be killed off.
			MotorLocation lastMoveLocation = motorStartLocation;
			// Removes each move less than one step from the last kept destination; index is not
			// advanced after a removal, so the next element is checked at the same slot.
			for (int index = 0; index < plan.Count; ++index)
			{
				// Introducing possibility of values < minpos into plan because
				// carefully constructed bursts deliberately created relatively small
				// motions.
				while (index < plan.Count && AxisVector.MaxAxisDelta(lastMoveLocation, plan[index].MotorDestination) < 1d)
				{
					plan.RemoveAt(index);
				}

				if (index < plan.Count)
					lastMoveLocation = plan[index].MotorDestination;
			}

			// Runs after the joint destinations are fixed, so only the Coordinates tag changes and
			// no destination is recomputed.
			foreach (PlannerMoveElement e in plan)
			{
				if (e.Coordinates == MoveCoordinates.Cartesian)
				{
					// All cartesian moves are now handled from the joint coordinate set
					e.Coordinates = MoveCoordinates.Joint;
				}
			}

			// The move sequence is entirely backskip or no motion so we simply return
			Collection<MotionSegment> workMotionPlan = ConstructSegments(startLocation, plan);
			// An empty result means every move fell below one motor step.
			if (workMotionPlan.Count == 0)
				return workMotionPlan;
			workMotionPlan[0].StartVelocity = AxisVector.Zero;
			workMotionPlan[workMotionPlan.Count - 1].EndVelocity = AxisVector.Zero;

			SetVelocityConstraints(workMotionPlan);
			bool replan;
			// Forward passes push each end velocity into the next segment's start, backward passes
			// pull start velocities back, until adjacent velocities agree. No iteration limit
			// applies.
			do
			{
				int i;
				for (i = 0; i < workMotionPlan.Count; i++)
				{
					workMotionPlan[i].Plan();

					if (i != workMotionPlan.Count - 1)
					{
						workMotionPlan[i + 1].StartVelocity = workMotionPlan[i].EndVelocity;
					}
				}

				replan = CheckForMismatch(workMotionPlan);

				if (!replan)
					break;

				for (i = workMotionPlan.Count - 1; i >= 0; i--)
				{
					workMotionPlan[i].Plan();

					if (i != 0)
					{
						workMotionPlan[i - 1].EndVelocity = workMotionPlan[i].StartVelocity;
					}
				}

				replan = CheckForMismatch(workMotionPlan);
			}
			while (replan);

			dumpSegments(workMotionPlan, "After Forward and Backplanning");

			return workMotionPlan;
		}

		/// <summary>
		/// Adds a PVT segment to each motor's queue
		/// </summary>
		public void EnqueueBlendedMoveSequence(Collection<MotionSegment> p)
		{
			try
			{
				for (int i = 0; i < Motors.Count; i++)
				{
					// Ignore the pseudo-axis
					OrbitorMotor m = Motors[i] as OrbitorMotor;
					if (m == null)
						continue;

					m.Motor.CompletionReset();
					int syncCounter = 0;
					// Places a sync wait at the head of each motor's queue before its segments.
					m.Motor.Wait(OrbitorMotionPlatform.MotorGoFlag, OrbitorMotionPlatform.MotorGoFlag);
					syncCounter++;

					foreach (MotionSegment s in p)
					{
						s.Enqueue(m, i);
						syncCounter++;
					}
				}
			}
			catch (global::Brimerel.Automation.Motion.Devices.JalleVik.ThermotorException)
			{
				platform.HaltAllMotors();
				throw;
			}
			catch (TransportLayerException)
			{
				platform.HaltAllMotors();
				throw;
			}
		}

		public void Log(string logMessage)
		{
			platform.Log(logMessage);
		}

		private IPlatformConfiguration config;
		private OrbitorMotionPlatform platform;
		private bool blendingEnabled;

		/// <summary>
		/// Initializes a new instance of the BlendPlanner class.
		/// </summary>
		/// <param name="config">The configuration of the platform.</param>
		public BlendPlanner(IPlatformConfiguration config, OrbitorMotionPlatform platform)
		{
            this.config = config;
            this.platform = platform;
			// Blending is on by default.
			this.blendingEnabled = true;
		}
	}
}
