using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework.Forms.Controls
{
    /// <summary>
    /// Asks for the position, in motor counts, that one motor is to take as its current position
    /// without moving. It opens on the motor's actual position and closes with OK only on a
    /// number. Position gives the position entered, in motor counts; the layout is JointAbsForm's.
    /// </summary>
    public class SetAbsForm : JointAbsForm
    {
        // SetMotorPosition takes motor counts, as the motor's actual position is kept.
        public SetAbsForm(int axisNumber, ISmartMover mover, IPlatformConfiguration configuration, CommandFormatter formatter)
            : base("Set " + configuration.Motors[axisNumber].Name + " Position",
                   configuration.Motors[axisNumber].Name + " position:",
                   "counts",
                   mover.GetMotorState(axisNumber).ActualPosition,
                   "F0")
        {
            this.Name = "SetAbsForm";
        }
    }
}
