using System;
using System.Collections.ObjectModel;
using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionData;

namespace Brimerel.Automation.Motion.Framework.MotionPlatforms
{
	/// <summary>
	/// Provides a static way of describing a robot platform.
	/// </summary>
	public interface IPlatformConfiguration
	{

		/// <summary>
		/// A mask that if inverted and ANDed with a motor vector indicates
		/// axis values that do not count.  Useful when only a few axes are
		/// actually in use.  Should always be inverted and ANDed with a motor
		/// vector, even when all axes are significant.
		/// </summary>
		uint AllAxesMask { get; }

		/// <summary>
		/// The base transform on the platform.
		/// </summary>
		Transform BaseTransform { get; set;}

		/// <summary>
		/// The category of mover.
		/// </summary>
		MoverCategory Category { get; set;}

		/// <summary>
		/// Connection string (IP address for rack-mounted equipment, 
		/// serial string for SCARA & others, file name for files, etc.)
		/// </summary>
		string ConnectionString { get; set;}

		/// <summary>
		/// Module (dll) name holding the client's access to the robot traits.
		/// </summary>
		string DatabaseModuleName { get; set;}

		/// <summary>
		/// Type name holding the client's access to the robot traits.
		/// </summary>
		string DatabaseTypeName { get; set;}


		/// <summary>
		/// Radius volume in which some cartesian operations slow down.
		/// </summary>
		double DefaultAngularRadius { get; set;}

		/// <summary>
		/// Radius volume in which some cartesian operations slow down.
		/// </summary>
		double DefaultLinearRadius { get; set;}

		/// <summary>
		/// Default gripper settings.
		/// </summary>
		GripperSettings DefaultGripperSettings { get; set;}

		/// <summary>
		/// The default motion settings for the platform.
		/// </summary>
		MotionSettings DefaultMotionSettings { get; set;}

		/// <summary>
		/// The absolute maximum motion settings that can be specified when 
		/// using manual commands.
		/// </summary>
		MotionSettings MaximumManualMotionSettings { get; set; }

		/// <summary>
		/// Default offset transform.
		/// </summary>
		Transform DefaultOffsetTransform { get; set;}

		/// <summary>
		/// Default tool transform.
		/// </summary>
		Transform DefaultToolTransform { get; set;}

		/// <summary>
		/// The description of this platform.
		/// </summary>
		string Description { get; set;}

		/// <summary>
		/// Gripper object and its settings.
		/// </summary>
		GripperConfiguration Gripper { get; set;}

		/// <summary>
		/// The name of an icon in the GUI resource files that depicts this
		/// robot.  The name must be absolute and not contain path information;
		/// for example, "T55181.gif".
		/// </summary>
		string IconName { get; set;}

		/// <summary>
		/// True if this mover transports plates, false if it can transfer
		/// them.  This information is used to determine which homing routines
		/// to execute and to restrict automatic transfers between apparati.
		/// </summary>
		bool IsTransporter { get; set;}

		/// <summary>
		/// True if the mover supports the manual stop operation.
		/// </summary>
		bool SupportsManualStop { get; set;}

		/// <summary>
		/// Joint definitions for platform axes.
		/// </summary>
		Collection<JointConfiguration> Joints { get;}

		/// <summary>
		/// The kinematics component for this platform.  You can create your
		/// own BaseKinematics object and manually assign it here.  On delivery
		/// systems from the mover factory, this is not needed
		/// because the Module and Type name are specified in the database
		/// file.
		/// </summary>
		IKinematics Kinematics { get; set;}

		/// <summary>
		/// Module name (dll) holding the client's robot kinematics.
		/// </summary>
		string KinematicsModuleName { get; set;}

		/// <summary>
		/// The maximum amount of necessary movement along the extra axis
		/// direction.  This value is only used when the mover can transfer
		/// objects directly.  This distance is used when the object may need
		/// to clear an extra axis in order to safely pickup or put down.  Units
		/// must be the same as used in the database items.
		/// </summary>
		Vector3 ExtraAxisDirection { get; set;}

		/// <summary>
		/// Motor definitions for platform axes.
		/// </summary>
		Collection<MotorConfiguration> Motors { get;}

		/// <summary>
		/// List of named locations used in the home sequence.  The number of
		/// entries in this collection determines the number of platform axes,
		/// so it must agree with the number of joints and motors in this
		/// structure.
		/// </summary>
		Collection<string> HomeSequence { get;}

		/// <summary>
		/// Radius volume in which cartesian operations slow down.
		/// </summary>
		double AngularSearchRadius { get; set;}

		/// <summary>
		/// Radius volume in which cartesian operations slow down.
		/// </summary>
		double LinearSearchRadius { get; set;}

		/// <summary>
		/// The name of the maintenance utility, if any, for this robot.
		/// </summary>
		string MaintenanceUtilityName { get; set;}

		/// <summary>
		/// The velocity/speed limit for microtiter platform movements relating
		/// to the stack axis.
		/// </summary>
		double MaxAngularVelocity { get; set;}

		/// <summary>
		/// The velocity/speed limit for microtiter platform movements (non-joint
		/// general purpose XYZ movements) that are higher priority than the 
		/// stack axis.
		/// </summary>
		double MaxLinearVelocity { get; set;}

		/// <summary>
		/// Module (dll) holding the client's robot setup.
		/// </summary>
		string MoverModuleName { get; set;}

		/// <summary>
		/// Type name holding the client's robot setup.
		/// </summary>
		string MoverTypeName { get; set;}


		/// <summary>
		/// The name of this platform configuration.
		/// </summary>
		string Name { get; set;}

		/// <summary>
		/// The number of axis definitions (non-zero ones) in this class instance.
		/// </summary>
		int NumberOfAxes { get; }

		/// <summary>
		/// Module (dll) holding the client's robot platform.
		/// </summary>
		string PlatformModuleName { get; set;}

		/// <summary>
		/// Type name holding the client's robot platform.
		/// </summary>
		string PlatformTypeName { get; set;}

		/// <summary>
		/// Module (dll) created by the Robot Model Designer for the robot 
		/// platform, if any.
		/// </summary>
		string RobotModelModuleName { get; set;}

		/// <summary>
		/// Type name of the Robot Model Designer's robot model for this 
		/// platform, if any.
		/// </summary>
		string RobotModelTypeName { get; set;}


		/// <summary>
		/// Performs a self-consistency check on the configuration.  This 
		/// routine is called automatically on configuration load.
		/// </summary>
		void SanityCheck();

	}

	/// <summary>
	/// Specifies platform movement capabilities.
	/// </summary>
	public enum MoverCategory
	{
		/// <summary>
		/// Platform object is of category CSI1Mover, and has a specialized
		/// kinematic body.  This can move plates among devices but also has
		/// non-XY and non-RZ axes.
		/// </summary>
		Mover,

		/// <summary>
		/// Platform is a simple planar mover.  Plates are transferred.
		/// </summary>
		SimpleMover,

		/// <summary>
		/// Platform is a transporter.  It can move plates from place to place
		/// physically, but not transfer them between apparati.
		/// </summary>
		Transporter,

		/// <summary>
		/// May be used for human interaction.
		/// </summary>
		Other
	}

	/// <summary>
	/// Describes a type of joint.
	/// </summary>
	public enum JointType
	{
		/// <summary>
		/// Unknown/unused joint.
		/// </summary>
		None,

		/// <summary>
		/// A rotational joint.
		/// </summary>
		Rotational,

		/// <summary>
		/// A linear joint.
		/// </summary>
		Linear,

		/// <summary>
		/// A rotational joint which can only take discrete steps.
		/// </summary>
		RotationalStepped,

		/// <summary>
		/// A linear joint which can only take discrete steps.
		/// </summary>
		LinearStepped,

		/// <summary>
		/// Joint associated with human operator.
		/// </summary>
		Other
	}

	/// <summary>
	/// Describes a move using a MoveSequence.
	/// </summary>
	[Flags]
	public enum MoveElementOptions
	{
		/// <summary>
		/// The motor should move as straight as possible in Cartesian space.
		/// </summary>
		StraightLine = 1,

		/// <summary>
		/// Used in conjunction with CheckForObjectDetectedFn.
		/// </summary>
		StopOnObjectDetected = 16,

		/// <summary>
		/// Used in conjunction with CheckForObjectDetectedFn.
		/// </summary>
		ErrorOnObjectDetected = 32,

		/// <summary>
		/// Manual stop is permitted.
		/// </summary>
		ManualStopAllowed = 64
	}

}
