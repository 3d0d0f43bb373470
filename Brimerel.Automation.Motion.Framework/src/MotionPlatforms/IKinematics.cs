using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionData;

namespace Brimerel.Automation.Motion.Framework.MotionPlatforms
{
	/// <summary>
	/// Specifies behavior of the robot kinematics.
	/// </summary>
	public interface IKinematics
	{
		/// <summary>
		/// The PlatformConfiguration instance to use this kinematics with.
		/// </summary>
		PlatformConfiguration Configuration { get; set; }

		/// <summary>
		/// Whether the robot supports Cartesian moves.  In non-Builtin 
		/// configuration modes, the customer's configuration may not support 
		/// these kinematic routines.
		/// </summary>
		bool SupportsCartesianMoves { get; }

		/// <summary>
		/// Whether the robot supports straight-line moves.  In non-Builtin 
		/// configuration modes, the customer's configuration may not support 
		/// these kinematic routines.
		/// </summary>
		bool SupportsStraightLineMoves { get; }

		/// <summary>
		/// Whether the robot supports straight-line moves in joint space.  In non-Builtin
		/// configuration modes, the customer's configuration may not support
		/// these kinematic routines.
		/// </summary>
		bool SupportsStraightLineJointMoves { get; }

		/// <summary>
		/// Whether the joint offset transformation is supported.  In non-Builtin
		/// configuration modes, the customer's configuration may not support
		/// these kinematic routines.
		/// </summary>
		bool SupportsJointOffset { get; }

		/// <summary>
		/// Whether the kinematics is delegated to another entity, such as the 
		/// SmartMover.
		/// </summary>
		bool HasRemoteKinematics { get; }

		/// <summary>
		/// Applies a JointOffsetTransform to joint positions.  Joint 
		/// configurations are unchanged.  No rounding or rescaling of 
		/// location values is performed.  Joint values will not be within 
		/// joint limits.
		/// </summary>
		/// <param name="j">Original joint location to apply the transformation
		/// to.</param>
		/// <param name="offsetTransform">The offset transform to apply.
		/// </param>
		/// <returns>The transformed location.</returns>
		JointLocation JointOffset(JointLocation j, Transform offsetTransform);

		/// <summary>
		/// Applies a JointOffsetTransform in the reverse direction to joint
		/// positions.  Joint configurations are unchanged.  No rounding or 
		/// rescaling of location values is performed.  Joint values will not 
		/// be within joint limits.
		/// </summary>
		/// <param name="j">Original joint position to apply the transformation
		/// to.</param>
		/// <param name="offsetTransform">The offset transform to apply.
		/// </param>
		/// <returns>The transformed location.</returns>
		JointLocation JointInverseOffset(JointLocation j, Transform offsetTransform);

		/// <summary>
		/// Converts a motor joint location to a joint-space location.
		/// </summary>
		/// <param name="m">Motor location to convert.</param>
		/// <returns>The joint location.</returns>
		JointLocation ToJoint(MotorLocation m);

		/// <summary>
		/// Converts a motor vector to a joint vector.
		/// </summary>
		/// <param name="motorVector">The motor vector to convert.</param>
		/// <returns>The joint vector.</returns>
		uint ToJointVector(uint motorVector);
		
		/// <summary>
		/// Converts a joint location to a motor joint location.
		/// </summary>
		/// <param name="j">The joint location to convert.</param>
		/// <returns>The motor location.</returns>
		MotorLocation ToMotor(JointLocation j);

		/// <summary>
		/// Converts a joint vector to a motor vector.
		/// </summary>
		/// <param name="jointVector">The joint vector to convert.</param>
		/// <returns>The motor vector.</returns>
		uint ToMotorVector(uint jointVector);

		/// <summary>
		/// Converts a joint location to a cartesian one.  
		/// </summary>
		/// <param name="j">The joint location.</param>
		/// <param name="toolTransform">The tool transform to apply.</param>
		/// <returns>The cartesian location.</returns>
		/// <remarks>Defined units are typically mm.  Degrees are typical for
		/// rotational values.</remarks>
		CartesianLocation ToCartesian(JointLocation j, Transform toolTransform);

		/// <summary>
		/// Computes the pose of a joint location.
		/// </summary>
		/// <param name="j">A JointLocation.</param>
		/// <returns>The robot pose.</returns>
		/// <remarks>This property might not be supported depending on the
		/// configuration.</remarks>
		string Pose(JointLocation j);

		/// <summary>
		/// Checks to see if a particular pose is valid.
		/// </summary>
		/// <param name="pose">Pose string to evaluate.</param>
		/// <returns>True if pose is valid, else false.</returns>
		/// <remarks>This property might not be supported depending on the
		/// configuration.</remarks>
		bool PoseIsValid(string pose);

		/// <summary>
		/// Converts a cartesian location to a joint location, forcing a 
		/// specific pose.
		/// </summary>
		/// <param name="c">A CartesianLocation.</param>
		/// <param name="toolTransform">The tool transform.</param>
		/// <param name="desiredPose">The desired pose in string form.</param>
		/// <returns>A JointLocation.</returns>
		/// <remarks>This method will throw an exception if the pose cannot 
		/// be computed for some reason. To query number of possible results
		/// and to compute the results individually, use ik_solve/ik_next.
		/// This method may not be supported depending on configuration.</remarks>
		JointLocation ToJoint(
			CartesianLocation c, 
			Transform toolTransform, 
			string desiredPose);

		/// <summary>
		/// Transforms a cartesian location into a joint location, keeping 
		/// configurations as close to a given joint location as possible. 
		/// This method throws an exception to indicate the pose is not valid.
		/// </summary>
		/// <param name="c">A cartesian location.</param>
		/// <param name="toolTransform">The tool transform.</param>
		/// <param name="oldJ">The base joint location to get as close to as 
		/// possible.</param>
		/// <param name="preventPoseChange">Do not allow a pose change if this 
		/// parameter is true.</param>
		/// <param name="forceConversion">If set to true, the routine is free
		/// to alter the location to ensure joint limits are not violated.
		/// </param>
		/// <returns>A joint location.</returns>
		JointLocation ToJoint(
			CartesianLocation c, 
			Transform toolTransform, 
			JointLocation oldJ, 
			bool preventPoseChange, 
			bool forceConversion);

		/// <summary>
		/// Determines whether a joint location is within the motor limits of
		/// an platform.
		/// </summary>
		/// <param name="j">The location to examine.</param>
		/// <returns>True if the location is within limits, else false.</returns>
		bool InLimits(JointLocation j);
	}
}
