using System;
using Brimerel.Automation.Motion.Framework.QueuedCommands;
using Brimerel.Automation.Motion.Framework.MotionData;

namespace Brimerel.Automation.Motion.Framework.MotionPlatforms
{
	/// <summary>
	/// Describes the operations permitted on a gripper.  Grippers capable of
	/// modification (such as microtiter plate grippers) include more detail
	/// in this description.
	/// </summary>
	public interface IGripperOperations
	{

		/// <summary>
		/// Checks the gripper to make sure a plate is present or not as expected.
		/// </summary>
		/// <param name="description">Description for error messages.</param>
		/// <param name="expectPlate">Use true if checking for a plate, false if
		/// checking for gripper being empty.</param>
		/// <param name="settings">The gripper settings to use for the operation.</param>
		void Check(string description, bool expectPlate, GripperSettings settings);

		/// <summary>
		/// Closes the gripper.
		/// </summary>
		/// <param name="description">Description for log files.</param>
		/// <param name="settings">The gripper settings to use for the operation.</param>
		void Close(string description, GripperSettings settings);

		/// <summary>
		/// Opens the gripper.
		/// </summary>
		/// <param name="description">Description for log files.</param>
		/// <param name="settings">The gripper settings to use for the operation.</param>
		void Open(string description, GripperSettings settings);

		/// <summary>
		/// Opens or closes the gripper until the gripper is at a specific 
		/// distance.
		/// </summary>
		/// <param name="description">Description for log files.</param>
		/// <param name="distance">Distance to open/close to.</param>
		/// <param name="settings">The gripper settings to use for the operation.</param>
		void GripTo(string description, double distance, GripperSettings settings);
	}

	/// <summary>
	/// Options for a gripper's state.
	/// </summary>
	public enum GripCommandState
	{
		/// <summary>
		/// The gripper is fully closed.
		/// </summary>
		Closed,

		/// <summary>
		/// The gripper is open.
		/// </summary>
		Opened,

		/// <summary>
		/// The gripper is at a particular diistance somewhere betwen fully open
		/// and fully closed.
		/// </summary>
		AtDistance
	}

	/// <summary>
	/// Gets the state of the gripper.  This information is not related to a
	/// specific settings object because it describes the state of hardware;
	/// the settings could vary from one operation to the next.
	/// </summary>
	public interface IGripperState
	{

		/// <summary>
		/// The state of the gripper as commanded.  If the gripper can't give
		/// feedback, this state is used to decide what state the gripper
		/// is in.
		/// </summary>
		GripCommandState CommandState { get; }

		/// <summary>
		/// The distance between the gripper jaws.  This includes fingers.
		/// If the gripper does not allow feedback, the value returned here
		/// depends on the gripper control type.
		/// </summary>
		double Distance { get; }

		/// <summary>
		/// The current temperature.
		/// </summary>
		double Temperature { get; }

		/// <summary>
		/// Determines whether an object is present between the jaws at 
		/// the specified distance.  
		/// </summary>
		/// <param name="settings">The gripper settings to use the GetUnits
		/// conversion for, if needed.</param>
		/// <returns>True if object is in gripper.</returns>
		bool ObjectInGripper(GripperSettings settings);

	}

	/// <summary>
	/// The configuration for a gripper.
	/// </summary>
	public interface IGripperConfiguration
	{
		/// <summary>
		/// Type of gripper.
		/// </summary>
		GripperType GripperType { get; set;}

		/// <summary>
		/// Default grip settings for this gripper.
		/// </summary>
		GripperSettings DefaultGripperSettings { get; set;}

	}

	/// <summary>
	/// Various kinds of grippers.
	/// </summary>
	[Serializable]
	public enum GripperType
	{
		/// <summary>
		/// No gripper.
		/// </summary>
		None,

		/// <summary>
		/// A pneumatic gripper.
		/// </summary>
		Air,

		/// <summary>
		/// An electric gripper.
		/// </summary>
		Servo,

		/// <summary>
		/// A vacuum pickup gripper.
		/// </summary>
		Vacuum,

		/// <summary>
		/// Other.
		/// </summary>
		Other,

		/// <summary>
		/// A TruBalance gripper, driven through Thermotor I/O like an air gripper.
		/// </summary>
		TruBalance
	}

	/// <summary>
	/// A platform gripper: its state and the operations permitted on it.
	/// </summary>
	public interface IGripper : IGripperState, IGripperOperations
	{
	}
}
