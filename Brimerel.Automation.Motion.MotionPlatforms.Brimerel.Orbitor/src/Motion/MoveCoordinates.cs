namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor.Motion
{
#pragma warning disable 1591
    /// <summary>
    /// Identifies the coordinate system for positions and speeds.
    /// </summary>
    public enum MoveCoordinates
    {
        /// <summary>
        /// Native motor position units
        /// </summary>
        Motor,

        /// <summary>
        /// Rotational or linear amounts of individual joints
        /// </summary>
        Joint,

        /// <summary>
        /// Project path along xyz axes
        /// </summary>
        Cartesian
    }
#pragma warning restore 1591
}
