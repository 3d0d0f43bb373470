/*
 * Implements power control without touching any device: only the connection flag changes, and
 * polling and powering on or off do nothing.
 */
namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor
{
    using global::Brimerel.Automation.Motion.Framework;
    using global::Brimerel.Automation.Motion.Framework.MotionPlatforms;
    using global::Brimerel.Automation.Motion.Devices.Common;

	public class NullPowerControl : IPowerControl
	{
        public bool IsConnected
        {
            get { return this.isConnected; }
            private set { this.isConnected = value; }
        }

        public string Id
        {
            get
            {
                return "Null powercontrol";
            }
        }

        /// <summary>
        /// Ignores both arguments and always returns true, so connecting never fails; only
        /// Disconnect sets the flag back to false.
        /// </summary>
        public bool TryConnect(MotionPlatform thePlatform, ITransportLayer transport)
        {
            IsConnected = true;
            return IsConnected;
        }

        public void Disconnect()
        {
            this.isConnected = false;
        }

		public void PollStatus(bool isFinished)
		{
		}

		public void PowerOff()
		{
		}

		public void PowerOn()
		{
		}

		private bool isConnected;
    }
}
