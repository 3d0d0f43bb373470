namespace Brimerel.Automation.Motion.Framework.MotionData
{
    /// <summary>
    /// A system specific default handler class.
    /// </summary>
    /// <remarks>This handler will be assigned always to an entire section, but must be refined for a section by specifying an alternative handler.</remarks>
    internal class DefaultHandler : SectionHandler
    {
	/// <summary>
	/// Initializes a new instance of the DefaultHandler class.
	/// </summary>
	/// <param name="database">The database file in which the section is located.</param>
	/// <param name="sectionName">The section local name of this section.</param>
	public DefaultHandler(IDatabase database, string sectionName)
	    : base(database, sectionName)
	    {
	    }

	/// <summary>
	/// Gets the name of this handler.
	/// </summary>
	public override string Name
	    {
	    // This matches the "Default" handler name that Section assigns to every new section.
	    get
		{
		return "Default";
		}
	    }
	}
}
