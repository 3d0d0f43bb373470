namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor
{
    /// <summary>
    /// Optional interface allows a platform to disable power during robot entry
    /// </summary>
    public interface IPowerControl
    {
        /// <summary>
        /// True when successfully connected to the target controller
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// A name used to identify the power controller in log messages
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Connect to the power control device
        /// </summary>
        /// <param name="thePlatform">Orbitor Platform object reference</param>
        /// <param name="transport">Physical link to the power controller</param>
        /// <returns>True if the connection was made</returns>
        bool TryConnect(Framework.MotionPlatforms.MotionPlatform thePlatform, Devices.Common.ITransportLayer transport);

        /// <summary>
        /// Disconnect the power control device
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Exchange power related status with the device
        /// </summary>
        /// <param name="isFinished">True if the power control should shut off motor output power</param>
        void PollStatus(bool isFinished);

        /// <summary>
        /// Turn off power to the motors
        /// </summary>
        void PowerOff();

        /// <summary>
        /// Turn on power to the motors
        /// </summary>
        void PowerOn();
    }
}
