namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor.Motion
{
	using global::Brimerel.Automation.Motion.Framework;
	using global::Brimerel.Automation.Motion.Framework.MotionPlatforms;
	using global::Brimerel.Automation.Motion.Framework.Locations;

	/// <summary>
	/// PlannerMoveElement abstracts up additional information required by the motion planner at motor level
	/// </summary>
	internal class PlannerMoveElement
	{
		/// <summary>
		/// We need to store the move coordinates because we will replace all cartesian moves with the corresponding joint moves
		/// but will remember whether the source was cartesian for diagnostic purposes.
		/// </summary>
		private MoveCoordinates coordinates;

		private MoveElement element;
		private JointLocation unoptimisedDestination;
		private JointLocation jointDestination;
		private MotorLocation motorDestination;

		/// <summary>
		/// Gets or sets a value which indicates which coordinates the destination is to be interpreted in.
		/// </summary>
		public MoveCoordinates Coordinates
		{
			get { return coordinates; }
			set { coordinates = value; }
		}

		public MoveElement Element
		{
			get { return this.element; }
		}

		public JointLocation JointDestination
		{
			get { return this.jointDestination; }
		}

		public JointLocation UnoptimisedDestination
		{
			get { return this.unoptimisedDestination; }
		}

		public MotorLocation MotorDestination
		{
			get { return this.motorDestination; }
		}

		public PlannerMoveElement(BlendPlanner planner, JointLocation previousLocation, MoveElement element)
		{
			this.element = element;

			// Cartesian targets are used as solved, without circular optimisation; joint and motor
			// targets are optimised relative to the previous joint location.
			if (element.Location is CartesianLocation)
			{
				this.coordinates = MoveCoordinates.Cartesian;
				this.unoptimisedDestination = planner.Kinematics.ToJoint((CartesianLocation)element.Location, planner.ToolTransform, previousLocation, false, false);
				// Kinematics.ToJoint seems to destroy the radius information from a cartesian
				unoptimisedDestination.AngularRadius = ((CartesianLocation)element.Location).AngularRadius;
				unoptimisedDestination.LinearRadius = ((CartesianLocation)element.Location).LinearRadius;
				this.jointDestination = unoptimisedDestination;
				this.motorDestination = planner.Kinematics.ToMotor(jointDestination);
			}
			else if (element.Location is JointLocation)
			{
				this.coordinates = MoveCoordinates.Joint;
				this.unoptimisedDestination = (JointLocation)element.Location;
				this.jointDestination = CircularOptimisation.APriori(planner.Config, previousLocation, unoptimisedDestination, planner.Config.AllAxesMask);
				this.motorDestination = planner.Kinematics.ToMotor(jointDestination);
			}
			else if (element.Location is MotorLocation)
			{
				this.coordinates = MoveCoordinates.Motor;
				// Overwritten below once the optimised joint destination is converted back to
				// motor space.
				this.motorDestination = (MotorLocation)element.Location;
				this.unoptimisedDestination = planner.Kinematics.ToJoint(motorDestination);
				this.jointDestination = CircularOptimisation.APriori(planner.Config, previousLocation, unoptimisedDestination, planner.Config.AllAxesMask);
				this.motorDestination = planner.Kinematics.ToMotor(jointDestination);
			}
		}
	}
}
