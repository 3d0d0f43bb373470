namespace Brimerel.Automation.Motion.Framework {
    /// <summary>
    /// Contains information needed when the state of a queued command changes.
    /// </summary>
    public class CommandStateChangedEventArgs : System.EventArgs {
        private CommandState state;
        private string description;
        private uint serialNumber;

        /// <summary>
        /// Gets the new <see cref="CommandState"/> of the command.
        /// </summary>
        public CommandState State {
            get { return this.state; }
        }

        /// <summary>
        /// Gets the description of the command.
        /// </summary>
        public string Description {
            get { return this.description; }
        }

        /// <summary>
        /// Gets the serial number of the command.
        /// </summary>
        public uint SerialNumber {
            get { return this.serialNumber; }
        }

        /// <summary>
        /// Construct a <see cref="CommandStateChangedEventArgs"/>
        /// </summary>
        /// <param name="state">New state of the command</param>
        /// <param name="description">Description of the command</param>
        /// <param name="serialNumber">Serial number of the command</param>
        public CommandStateChangedEventArgs(CommandState state, string description, uint serialNumber) {
            this.state = state;
            this.description = description;
            this.serialNumber = serialNumber;
        }
    }
}
