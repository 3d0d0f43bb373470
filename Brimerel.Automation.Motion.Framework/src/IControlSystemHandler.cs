namespace Brimerel.Automation.Motion.Framework
{
	/// <summary>
	/// Handles the creation of movers and the status of a kind of control
	/// system connection.
	/// </summary>
	public interface IControlSystemHandler
	{
		/// <summary>
		/// Creates a SmartMover object for this connection.
		/// </summary>
		/// <param name="info">The SmartMoverInfo object.</param>
		/// <returns>A SmartMover object.</returns>
		ISmartMover CreateMover(SmartMoverInfo info);

		/// <summary>
		/// Updates the control system status.
		/// </summary>
		/// <param name="csi">The control system status.</param>
		void UpdateControlSystemStatus(ControlSystemInfo csi);
	}
}
