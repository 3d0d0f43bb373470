namespace Brimerel.Automation.Motion.Framework.QueuedCommands
{
	/// <summary>
	/// Used for the Recover command.
	/// </summary>
  public enum RecoveryActionType
  {
		/// <summary>
		/// Do not use this type when recovering.
		/// </summary>
    None,

		/// <summary>
		/// This error is not recoverable.
		/// </summary>
    Unrecoverable,
    
		/// <summary>
		/// Not used.
		/// </summary>
		CantHappen,
    
		/// <summary>
		/// Jump to a different portion of the sequence.
		/// </summary>
		Goto
  }
}
