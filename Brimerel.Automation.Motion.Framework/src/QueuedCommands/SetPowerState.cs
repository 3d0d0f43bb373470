using System;

namespace Brimerel.Automation.Motion.Framework.QueuedCommands {
    /// <summary>Represents a queued primitive command that powers the platform's motors on or
    /// off. It is the only command the mover runs, and accepts, while it is off.</summary>
    public class SetPowerState : QueuedCommand {

        private bool on;

        /// <summary>Gets or sets a value indicating whether power is switched on.</summary>
        public bool On {
            get { return on; }
            set { on = value; }
        }

        #region Queued Command Overrides

        public override void Execute(ISmartMover smartMover) {
            if (smartMover == null) {
                throw new ArgumentNullException("smartMover");
            }
            Mover mover = smartMover as Mover;
            if (mover == null) {
                throw new ArgumentException(Resources.doesNotImplementISmartMover, "smartMover");
            }
            mover.MotionPlatform.SetPowerState(Description, on);
        }

        #endregion

        public SetPowerState() {
            Tag = "SetPowerState";
        }

        public SetPowerState(bool on)
            : this()
        {
            this.on = on;
            Description = "SetPowerState(" + (on ? "on" : "off") + ")";
        }
    }
}
