namespace Brimerel.Automation.Motion.Framework
{

	/// <summary>
	/// Describes something that is equivalent to a SmartMover in its error 
	/// handling.  IMover is public for use with client-defined commands.
	/// </summary>
	public interface IMover
	{

		/// <summary>
		/// Sets an error that started asynchronously.
		/// </summary>
		/// <param name="exception">Exception to set.</param>
		void AsynchError(MoverException exception);

		/// <summary>
		/// The total number of errors in progress.  Should normally be 1 or 0.
		/// If the mover has been commanded asynchronously while it has a fault
		/// in progress, this may be greater than 1.
		/// </summary>
		int ErrorsInProgress { get;}

		/// <summary>
		/// Gets the current level of recovery.
		/// </summary>
		int RecoveryLevel { get; }
	}

}
