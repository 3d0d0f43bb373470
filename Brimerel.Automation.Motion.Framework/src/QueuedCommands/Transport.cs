using System;
using System.Globalization;
using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework.QueuedCommands {
    /// <summary>Represents a queued command that moves a plate stack by a number of steps. Only a
    /// mover configured as a transporter accepts it.</summary>
    /// <remarks>No platform here offers a transport operation, so Execute is the base one.</remarks>
    public class Transport : QueuedCommand {

        private int stepDelta;
        private bool enableSensors;

        /// <summary>Gets or sets the number of steps to move the plate stack.</summary>
        public int StepDelta {
            get { return stepDelta; }
            set { stepDelta = value; }
        }

        /// <summary>Gets or sets a value indicating whether sensors are used during the transport.</summary>
        public bool EnableSensors {
            get { return enableSensors; }
            set { enableSensors = value; }
        }

        #region Queued Command Overrides

        public override void Validate(IDatabase motionDatabase, IMotionPlatform platform) {
            base.Validate(motionDatabase, platform);
            if (!platform.Configuration.IsTransporter) {
                throw new NotSupportedException(Resources.moverDoesNotSupportTransport);
            }
        }

        #endregion

        public Transport() {
            Tag = "Transport";
        }

        public Transport(int stepDelta, bool enableSensors, MotionSettings settings)
            : this()
        {
            this.stepDelta = stepDelta;
            this.enableSensors = enableSensors;
            MotionSettings = settings;
            Description = "Transport(" + stepDelta.ToString(CultureInfo.InvariantCulture) + ", " + enableSensors.ToString(CultureInfo.InvariantCulture) + ")";
        }
    }
}
