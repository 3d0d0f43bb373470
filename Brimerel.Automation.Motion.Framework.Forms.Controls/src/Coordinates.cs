namespace Brimerel.Automation.Motion.Framework.Forms.Controls
{
    /// <summary>
    /// A coordinate system to jog in or to display a position in. The order matters: MoverJogger
    /// maps its Joint/Cartesian/Tool combo index to these values with +1 and back with -1.
    /// </summary>
    public enum Coordinates
    {
        /// <summary>
        /// Motor positions, in counts.
        /// </summary>
        Motor,

        /// <summary>
        /// Joint positions, in each joint's units.
        /// </summary>
        Joint,

        /// <summary>
        /// Cartesian position and orientation of the tool in the mover's frame.
        /// </summary>
        Cartesian,

        /// <summary>
        /// Cartesian moves relative to the tool's own frame.
        /// </summary>
        Tool
    }
}
