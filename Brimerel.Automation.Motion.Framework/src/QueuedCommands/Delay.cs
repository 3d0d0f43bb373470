using System;
using System.Globalization;

namespace Brimerel.Automation.Motion.Framework.QueuedCommands {
    /// <summary>Represents a queued primitive command that makes the platform wait a given
    /// number of milliseconds before the next action.</summary>
    public class Delay : QueuedCommand {

        private uint milliseconds;

        /// <summary>Gets or sets the delay in milliseconds.</summary>
        public uint Milliseconds {
            get { return milliseconds; }
            set { milliseconds = value; }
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
            mover.MotionPlatform.Delay(milliseconds);
        }

        #endregion

        public Delay() {
            Tag = "Delay";
        }

        public Delay(uint milliseconds)
            : this()
        {
            this.milliseconds = milliseconds;
            Description = "Delay(" + milliseconds.ToString(CultureInfo.InvariantCulture) + ")";
        }
    }
}
