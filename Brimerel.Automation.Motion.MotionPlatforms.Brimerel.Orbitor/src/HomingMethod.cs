namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor
{
    #region public enum

    /// <summary>
    /// Defines the axis homing method for an Orbitor Plate Feeder
    /// </summary>
    public enum HomingMethod
    {
        /// <summary>
        /// Determine position zero when a sensor input becomes active.
        /// </summary>
        Sensor,

        /// <summary>
        /// Pushes an object into a hard stop to determine position zero.
        /// </summary>
        HardStop
    }
    #endregion
}
