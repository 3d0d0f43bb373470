namespace Brimerel.Automation.Motion.Framework.MotionData
{
    /// <summary>
    /// One named value of the database's run-time state, kept in State.xml.
    /// </summary>
    public class StateElement
    {
        /// <summary>Gets or sets the name of the element.</summary>
        public string Name { get; set; }

        /// <summary>Gets or sets the value; it must be XML serializable.</summary>
        public object Value { get; set; }
    }
}
