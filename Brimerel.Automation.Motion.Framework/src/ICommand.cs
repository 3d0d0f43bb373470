namespace Brimerel.Automation.Motion.Framework
{

	/// <summary>
	/// The kind of control system a mover is connected through.
	/// </summary>
	public enum ControlSystemType
	{
		/// <summary>
		/// Local
		/// </summary>
		Local,

		/// <summary>
		/// Dimension4
		/// </summary>
		Dimension4
	}

	/// <summary>
	/// The execution state of a queued command.
	/// </summary>
	public enum CommandState
	{
		/// <summary>
		/// The command has not yet been executed.
		/// </summary>
		Pending,

		/// <summary>
		/// The command is currently executing.
		/// </summary>
		Executing,

		/// <summary>
		/// Command completed successfully.
		/// </summary>
		Success,

		/// <summary>
		/// Command execution was unsuccessful.  Recoverable errors, such as 
		/// a failed grip operation, will have this state until the error is 
		/// resolved, which will change the command state to either Cancelled
		/// or Success.
		/// </summary>
		Error,

		/// <summary>
		/// The command was cancelled.
		/// </summary>
		Cancelled
	}

	/// <summary>
	/// A method of recovery from a MoverException.
	/// </summary>
	public enum RecoveryMethod
	{
		/// <summary>
		/// Cancel the command and the queue.
		/// </summary>
		Cancel,

		/// <summary>
		/// Cancel the command and skip to the next command.
		/// </summary>
		Skip,

		/// <summary>
		/// Retry the command.
		/// </summary>
		Retry
	}
}
