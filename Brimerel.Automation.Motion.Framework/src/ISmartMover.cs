using System;
using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;
using Brimerel.Automation.Motion.Framework.QueuedCommands;
using Brimerel.Automation.Motion.Framework.Locations;

namespace Brimerel.Automation.Motion.Framework
{
	/// <summary>
	/// SmartMover is a Motion Framework 3 SmartMover interface allowing more
	/// advanced operations than MoverEx.  Every SmartMover uses a queue of
	/// asynchronous commands.  
	/// </summary>
	public interface ISmartMover
	{
		/// <summary>
		/// Retrieves the configuration of this Mover.
		/// </summary>
		/// <returns>An IPlatformConfiguration instance.</returns>
		IPlatformConfiguration GetConfiguration();

		/// <summary>
		/// Retrieves the tool transform.
		/// </summary>
		/// <returns>A tool Transform.</returns>
		Transform GetToolTransform();

		/// <summary>
		/// Sets the tool transform.
		/// </summary>
		/// <param name="toolTransform">A tool Transform.</param>
		void SetToolTransform(Transform toolTransform);

		/// <summary>
		/// Retrieves the offset transform.
		/// </summary>
		/// <returns>Offset Transform.</returns>
		Transform GetOffsetTransform();

		/// <summary>
		/// Sets the offset transform.
		/// </summary>
		/// <param name="offsetTransform">Offset Transform.</param>
		void SetOffsetTransform(Transform offsetTransform);

		/// <summary>
		/// Retrieves the current motion settings.
		/// </summary>
		/// <returns>A MotionSettings object.</returns>
		MotionSettings GetMotionSettings();

		/// <summary>
		/// Sets new motion settings.
		/// </summary>
		/// <param name="settings">The new motion settings.</param>
		void SetMotionSettings(MotionSettings settings);

		/// <summary>
		/// Retrieves the current gripper settings.
		/// </summary>
		/// <returns>A GripperSettings object.</returns>
		GripperSettings GetGripperSettings();

		/// <summary>
		/// Sets new gripper settings.
		/// </summary>
		/// <param name="settings">The new gripper settings.</param>
		void SetGripperSettings(GripperSettings settings);

		/// <summary>
		/// Allows the client to internally access the robot traits.  Useful for
		/// derived classes and client code.
		/// </summary>
		/// <returns>The robot traits.</returns>
		IDatabase GetMotionDatabase();

		/// <summary>
		/// Retrieves the command formatter.  Useful for derived classes,
		/// and for clients.
		/// </summary>
		/// <returns>The command formatter.</returns>
		CommandFormatter GetCommandFormatter();

		/// <summary>
		/// Retrieves the current mover state.
		/// </summary>
		/// <returns>The mover state.</returns>
		MoverState GetMoverState();

		/// <summary>
		/// Retrieves the current motor state.
		/// </summary>
		/// <param name="motorNumber">The motor number.</param>
		/// <returns>The motor state.</returns>
		IMotorState GetMotorState(int motorNumber);

		/// <summary>
		/// Retrieves the current gripper state.
		/// </summary>
		/// <returns>The gripper state.</returns>
		IGripperState GetGripperState();

		/// <summary>
		/// Retrieves the current mover error state.
		/// </summary>
		/// <returns>A MoverErrorState object.</returns>
		MoverErrorState GetErrorState();

		/// <summary>
		/// Manually disposes of all in-progress moves and errors.
		/// </summary>
		void ClearError();

		#region Asynchronous Operations
		/// <summary>
		/// Asynchronous commands call Enqueue instead of actually transmitting
		/// to the device.  Synchronous commands are not ordinarily subject to
		/// thread safety issues since only one thread of execution will be
		/// controlling the device at a time.  But if asynchronous commands 
		/// are being used, a separate thread queues the command and the main/
		/// primary thread goes on executing the queue.  The Enqueue method is
		/// thread safe.
		/// </summary>
		/// <param name="command">Command to queue for execution.</param>
		void Enqueue(QueuedCommand command);

		/// <summary>
		/// Some mover exceptions are recoverable.  A recoverable exception
		/// stops the queued command that caused it, and does not commit changes
		/// to the database.  The Recover command allows one command to
		/// try operation again, to be considered complete and move on to the
		/// next command, or to clear the errors and cancel the command and
		/// all pending commands.
		/// </summary>
		/// <param name="method">A RecoveryMethod indicating what method is to
		/// be used.</param>
		void Recover(RecoveryMethod method);
		#endregion

		#region Convenience Methods
		/// <summary>
		/// Safely cancels the current action and halts all motion.  This can 
		/// either wait for acknowledgment of the halt from the device or not,
		/// depending on the device's formatter.  If the device is busy moving 
		/// the mover is not powered off but all pending commands are cancelled
		/// and all in-progress errors are cleared with a RecoveryMethod of 
		/// Cancel.
		/// </summary>
		void Halt();

		/// <summary>
		/// Performs a safe Halt and commands the device (if it can) to go 
		/// limp in preparation for manual intervention.  This is a command
		/// sent to the device.
		/// </summary>
		void ManualStop();

		/// <summary>
		/// Pauses the mover.  If the mover was busy moving, it stops.  No
		/// commands are cancelled from the queue.  Upon the next Unpause, 
		/// the mover resumes pending commands.
		/// </summary>
		void Pause();

		/// <summary>
		/// Unpauses the mover.  If there are commands which are waiting in
		/// the queue (because it was paused), they are executed.
		/// </summary>
		void Unpause();

		/// <summary>
		/// Attempts to shut down the mover smoothly.  Some mover connections
		/// may not support shutdown.
		/// </summary>
		void Shutdown();
		#endregion

		#region Events

		/// <summary>
		/// The StateChanged event replaces the Dimension 4 devices status events.
		/// </summary>
		event System.EventHandler<StateChangedEventArgs> StateChanged;

		#endregion
	}

	/// <summary>
	/// A "coarse" state summary of the mover.
	/// </summary>
	[Serializable]
	public enum MoverStateSummary
	{
		/// <summary>
		/// Power is off.
		/// </summary>
		Off,

		/// <summary>
		/// Mover is starting up.
		/// </summary>
		Initialising,

		/// <summary>
		/// Mover is ready.
		/// </summary>
		Ready,

		/// <summary>
		/// Mover is busy executing commands.
		/// </summary>
		Executing,

		/// <summary>
		/// Mover is paused.
		/// </summary>
		Pause,

		/// <summary>
		/// Mover has a fault that must be cleared.
		/// </summary>
		Fault,

		/// <summary>
		/// Mover is shutting down.
		/// </summary>
		Shutdown
	}

}
