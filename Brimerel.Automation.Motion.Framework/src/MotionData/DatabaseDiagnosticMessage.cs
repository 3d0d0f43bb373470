namespace Brimerel.Automation.Motion.Framework.MotionData
{
    /// <summary>
    /// A diagnostic message about the database or the planner graph built from it. Two messages
    /// with the same severity, item and text are equal.
    /// </summary>
    public class DatabaseDiagnosticMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseDiagnosticMessage"/> class.
        /// </summary>
        /// <param name="severity">The severity.</param>
        /// <param name="itemId">The item id.</param>
        /// <param name="message">The message.</param>
        public DatabaseDiagnosticMessage(string severity, string itemId, string message)
        {
            this.Severity = severity;
            this.ItemId = itemId;
            this.Message = message;
        }

        /// <summary>Gets the severity.</summary>
        public string Severity { get; private set; }

        /// <summary>Gets the id of the item concerned.</summary>
        public string ItemId { get; private set; }

        /// <summary>Gets the message.</summary>
        public string Message { get; private set; }

        public override bool Equals(object obj)
        {
            DatabaseDiagnosticMessage other = obj as DatabaseDiagnosticMessage;
            return other != null && this.Severity == other.Severity && this.ItemId == other.ItemId && this.Message == other.Message;
        }

        public override int GetHashCode()
        {
            return (this.Severity + ":" + this.ItemId + ":" + this.Message).GetHashCode();
        }
    }
}
