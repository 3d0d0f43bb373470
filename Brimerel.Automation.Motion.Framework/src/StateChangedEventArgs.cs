namespace Brimerel.Automation.Motion.Framework {
    /// <summary>
    /// Contains information needed when the state of a 
    /// <see cref="ISmartMover"/> and hence a 
    /// <see cref="Mover"/> changes.
    /// </summary>
    public class StateChangedEventArgs : System.EventArgs {
        /// <summary>
        /// The summary is stored as given and can be replaced later through the State setter.
        /// </summary>
        private MoverStateSummary state;
        /// <summary>
        /// Get/set <see cref="MoverStateSummary"/> that
        /// encodes the <see cref="Mover"/> state.
        /// </summary>
        public MoverStateSummary State {
            get { return this.state; }
            set { this.state = value; }
        }
        /// <summary>
        /// Construct a <see cref="StateChangedEventArgs"/>
        /// </summary>
        /// <param name="state">State of the <see cref="Mover"/></param>
        public StateChangedEventArgs(MoverStateSummary state) {
            this.state = state;
        }
    }
}
