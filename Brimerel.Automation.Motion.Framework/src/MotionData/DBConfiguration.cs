using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

namespace Brimerel.Automation.Motion.Framework.MotionData
{
  /// <summary>Descriptor for each subsection type allowed in the database.</summary>
  public struct SubsectionDescriptor
  {
    private string subsectionName;

    /// <summary>Get the element name for this subsection type in the XML.</summary>
    public string SubsectionName { get { return subsectionName; } }

    private string itemName;

    /// <summary>Get the element name for an item in a collection
    /// of this subsection type in the XML.</summary>
    public string ItemName { get { return itemName; } }

    private Type objectType;

    /// <summary>Get the .NET type of the CLR objects for this subsection
    /// type.</summary>
    public Type ObjectType { get { return objectType; } }

    private string itemNoun;
    /// <summary>Get or set a noun for naming items of this type.
    /// (This is used to specialize error messages.)
    /// </summary>
    public string ItemNoun { get { return itemNoun; } set { itemNoun = value; } }

    internal SubsectionDescriptor(string subSectionName, string itemName,
      Type objectType, string itemNoun)
    {
      this.subsectionName = subSectionName;
      this.itemName = itemName;
      this.objectType = objectType;
      this.itemNoun = itemNoun;
    }
  }

  /// <summary>
  /// Manifest constants and functions for a motion data
  /// database, plus storage for names of the six subsection
  /// types.
  /// </summary>
  public sealed class DBConfiguration
  {
    static string minimumVersion = "2.0";

    /// <summary>The minimum database version handled by this program.</summary>
    static public string MinimumVersion
    { get { return DBConfiguration.minimumVersion; } }

    static string thisVersion = "2.2";

    /// <summary>The preferred database version.</summary>
    static public string ThisVersion
    { get { return DBConfiguration.thisVersion; } }

    static string maximumVersion = "2.9";

    /// <summary>The maximum database version handled by this program.</summary>
    static public string MaximumVersion
    { get { return DBConfiguration.maximumVersion; } }

    /// <summary>
    /// Type.GetType is called with throwOnError true, so a missing item type fails when the class
    /// is first initialized, not on first lookup. The order here is the order SubsectionTypes
    /// yields.
    /// </summary>
    internal static SubsectionDescriptor[] subsectionDescriptors =
    {
      new SubsectionDescriptor(
        "locations", "location",
        Type.GetType("Brimerel.Automation.Motion.Framework.MotionData.LocationItem", true),
        "location"),
      new SubsectionDescriptor(
        "extrapolations", "extrapolate",
        Type.GetType("Brimerel.Automation.Motion.Framework.MotionData.ExtrapolationItem", true),
        "extrapolation"),
      new SubsectionDescriptor(
        "interpolations", "interpolate",
        Type.GetType("Brimerel.Automation.Motion.Framework.MotionData.InterpolationItem", true),
        "interpolation"),
      new SubsectionDescriptor(
        "speeds", "speed",
        Type.GetType("Brimerel.Automation.Motion.Framework.MotionData.SettingsItem", true),
        "settings"),
      new SubsectionDescriptor(
        "paths", "path",
        Type.GetType("Brimerel.Automation.Motion.Framework.MotionData.PathItem", true),
        "path"),
      new SubsectionDescriptor(
        "regions", "region",
        Type.GetType("Brimerel.Automation.Motion.Framework.MotionData.RegionItem", true),
        "region"),
    };

    /// <summary>Iterable list of the subsection descriptors.</summary>
    static public IEnumerable <SubsectionDescriptor> SubsectionTypes
    {
      get
      {
        // Yields the descriptors one by one, so callers cannot replace entries in the shared array
        // through this property.
        foreach (SubsectionDescriptor sd in DBConfiguration.subsectionDescriptors)
        {
          yield return sd;
        }
      }
    }

    #region Count function

    /// <summary>Count the number of wildcard characters '#' in a regexp constructed
    /// by RegexFromItemPattern()</summary>
    /// <param name="s">Regexp to handle, or <see langword="null"/>.</param>
    static public int NumberOfWildcards(String s)
    {
      // A null or empty string is reported as having no wildcards instead of throwing.
      if (String.IsNullOrEmpty(s))
        return 0;
      // Both counters start at -1 because the first pass always increments count. When IndexOf
      // finds nothing, that final pass leaves count equal to the number of '#' found.
      int index = -1;
      int count = -1;
      do
      {
        index = s.IndexOf('#', index + 1);
        count++;
      }
      while (index >= 0 && index < s.Length - 1);
      return count;
    }

    #endregion

    #region Regexes for name strings

    /// <summary>
    /// A section name may contain dots anywhere after the first character, but never a colon, since
    /// the colon separates section from item.
    /// </summary>
    private static Regex SectionNameRegex
      = new Regex(@"^[A-Za-z_][0-9A-Za-z_\.]*$");
    /// <summary>
    /// Each dotted part of an item name must start with a letter or underscore, and brackets may
    /// hold digits only. For example "a.b[3]" matches but "a.3" does not.
    /// </summary>
    private static Regex ItemNameRegex
      = new Regex(@"^[A-Za-z_][0-9A-Za-z_]*((\.[A-Za-z_][0-9A-Za-z_]*)|(\[[0-9]+\]))*$");
    private static Regex FullNameRegex
      = new Regex(@"^([A-Za-z_][0-9A-Za-z_\.]*:)?[A-Za-z_][0-9A-Za-z_]*((\.[A-Za-z_][0-9A-Za-z_]*)|(\[[0-9]+\]))*$");
    /// <summary>
    /// An empty string matches. An open-ended range is allowed, so "1..4,7,9.." matches.
    /// </summary>
    private static Regex RangeRegex
      = new Regex(@"^([0-9]+(\.\.[0-9]*)?(,[0-9]+(\.\.[0-9]*)?)*)?$");
    /// <summary>
    /// Brackets may hold digits or a single '#'. A string with several '#' still matches this
    /// pattern, so callers also count wildcards.
    /// </summary>
    private static Regex ItemPatternRegex
      = new Regex(@"^([A-Za-z_][0-9A-Za-z_\.]*:)?[A-Za-z_][0-9A-Za-z_]*((\.[A-Za-z_][0-9A-Za-z_]*)|(\[(([0-9]+)|(#))\]))*$");
    private static Regex LocalItemPatternRegex
      = new Regex(@"^[A-Za-z_][0-9A-Za-z_]*((\.[A-Za-z_][0-9A-Za-z_]*)|(\[(([0-9]+)|(#))\]))*$");

    /// <summary>
    /// Whether a string qualifies as a section name.
    /// Leading underscore is allowed.
    /// Embedded dot operator is allowed, even though some other programming languages
    /// regard that as a reserved symbol.
    /// </summary>
    /// <param name="s">String to examine.</param>
    /// <remarks>
    /// Internally connects to the regexp ^[A-Za-z_][0-9A-Za-z_\.]*$
    /// </remarks>
    static public bool SectionNameIsValid(String s)
    {
      // A null string makes Regex.Match throw ArgumentNullException, and the same holds for the
      // other validators.
      return SectionNameRegex.Match(s).Success;
    }

    /// <summary>
    /// Whether a string qualifies as an item name.
    /// Leading underscore is allowed.
    /// Bracketed digits are allowed for indexing an array member (when used alone),
    /// which some other programming languages regard as a reserved symbol.
    /// Section qualifiers are not allowed.
    /// </summary>
    /// <param name="s">String to examine.</param>
    /// <remarks>
    /// Internally connects to the regexp ^[A-Za-z_][0-9A-Za-z_]*((\.[A-Za-z_][0-9A-Za-z_]*)|(\[[0-9]+\]))*$
    /// </remarks>
    static public bool ItemNameIsValid(String s)
    {
      return ItemNameRegex.Match(s).Success;
    }

    /// <summary>
    /// Whether a string qualifies as an item name, which may be qualified by a section name.
    /// Leading underscore is allowed.
    /// Bracketed digits are allowed for indexing an array member (when used alone),
    /// no matter what other programming languages hold as reserved symbols.
    /// Section qualifier is allowed.
    /// </summary>
    /// <param name="s">String to examine.</param>
    /// <remarks>
    /// Internally connects to the regexp ^([A-Za-z_][0-9A-Za-z_\.]*:)?[A-Za-z_][0-9A-Za-z_]*((\.[A-Za-z_][0-9A-Za-z_]*)|(\[[0-9]+\]))*$
    /// </remarks>
    static public bool FullNameIsValid(String s)
    {
      return FullNameRegex.Match(s).Success;
    }

    /// <summary>
    /// Whether a string qualifies as a pattern describing an item name,
    /// optionally qualified by a section name.
    /// </summary>
    /// <param name="s">String to examine.</param>
    /// <remarks>
    /// Same as ItemNameIsValid, except that additionally the string may contain up to
    /// one '#' character which indicates a place that gets filled in with
    /// recognisable integer values.
    /// Internally connects to the regexp
    /// ^([A-Za-z_][0-9A-Za-z_\.]*:)?[A-Za-z_][0-9A-Za-z_]*((\.[A-Za-z_][0-9A-Za-z_]*)|(\[(([0-9]+)|(#))\]))*$
    /// </remarks>
    static public bool ItemPatternIsValid(String s)
    {
      return (ItemPatternRegex.Match(s).Success
        && NumberOfWildcards(s) <= 1);
    }

    /// <summary>
    /// Whether a string qualifies as a pattern describing an item name,
    /// omitting any section name.
    /// </summary>
    /// <param name="s">String to examine.</param>
    /// <remarks>
    /// Same as ItemPatternIsValid, except that
    /// it excludes a section name qualifier, and
    /// the string has to contain exactly one '#' character which indicates a place
    /// that gets filled in with recognisable integer values.
    /// Internally connects to the regexp
    /// ^[A-Za-z_][0-9A-Za-z_]*((\.[A-Za-z_][0-9A-Za-z_]*)|(\[(([0-9]+)|(#))\]))*$
    /// </remarks>
    static public bool InterpolationPatternIsValid(String s)
    {
      // An interpolation pattern needs exactly one wildcard, whereas an extrapolation pattern may
      // have none.
      return (LocalItemPatternRegex.Match(s).Success
        && NumberOfWildcards(s) == 1);
    }

    /// <summary>
    /// Whether a string qualifies as a pattern describing an item name,
    /// omitting any section name.
    /// </summary>
    /// <param name="s">String to examine.</param>
    /// <remarks>
    /// Same as ItemPatternIsValid, except that
    /// it excludes a section name qualifier.
    /// It allows up to one '#' character.
    /// Internally connects to the regexp
    /// DBConfiguration.LocalItemPatternRegex
    /// </remarks>
    static public bool ExtrapolationPatternIsValid(String s)
    {
      return (LocalItemPatternRegex.Match(s).Success
        && NumberOfWildcards(s) <= 1);
    }

    /// <summary>
    /// Whether a string is composed of comma-separated ranges of non-negative integers.
    /// The range ".." operator is allowed.
    /// The string must be non-null but may have zero length before match.
    /// </summary>
    /// <param name="s">String to examine.</param>
    /// <remarks>
    /// Internally connects to the regexp
    /// ^([0-9]+(\.\.[0-9]*)?(,[0-9]+(\.\.[0-9]*)?)*)?$
    /// </remarks>
    static public bool RangeIsValid(String s)
    {
      return RangeRegex.Match(s).Success;
    }

    #endregion

    #region String operations

    /// <summary>
    /// Get the section name portion of a possibly-qualified item name.
    /// Provides a default.
    /// </summary>
    /// <param name="name">Item name that may include a section name
    ///  and colon.</param>
    static public String SectionName(String name)
    {
      return SectionName(name, DefaultSectionName);
    }

    /// <summary>
    /// Get the section name portion of a possibly-qualified item name.
    /// Provides your own default name.
    /// </summary>
    /// <param name="name">Item name that may include a section name
    ///  and colon.</param>
    /// <param name="defaultName">Default name for use if none is found
    /// in name.</param>
    static public String SectionName(String name, String defaultName)
    {
      if (name == null)
        throw new ArgumentNullException("name");
      // Only the first colon splits the name, so "s:a:b" gives section "s".
      int colon = name.IndexOf(':');
      if (colon < 0)
      {
        return defaultName;
      }
      else
      {
        return name.Substring(0, colon);
      }
    }

    /// <summary>
    /// Get the item name portion of a possibly-qualified item name.
    /// </summary>
    /// <param name="name">Item name that may include a section name
    ///  and colon.</param>
    static public String ItemName(String name)
    {
      if (name == null)
        throw new ArgumentNullException("name");
      int colon = name.IndexOf(':');
      if (colon < 0)
      {
        return name;
      }
      else
      {
        // Everything after the first colon is returned, including any later colons.
        return name.Substring(colon + 1);
      }
    }

    /// <summary>
    /// Expand an item name with its default section name.
    /// Use CanonicalItemName() instead, for better style.
    /// </summary>
    /// <param name="name">Non-null item name; it may be already qualified
    /// by a section name.</param>
    [System.Obsolete("This method has a misspelled name.  Use CanonicalItemName(string) instead.")]
    static public String CanonicaltemName(String name)
    {
      return CanonicalItemName(name);
    }

    /// <summary>
    /// Expand an item name with a specified default section name.
    /// Use CanonicalItemName() instead, for better style.
    /// </summary>
    /// <param name="name">Non-null item name; it may be already qualified
    /// by a section name.</param>
    /// <param name="defaultSectionName">Default section name to use if
    /// name doesn't have a qualifier.</param>
    [System.Obsolete("This method has a misspelled name.  Use CanonicalItemName(string, string) instead.")]
    static public String CanonicaltemName(String name, string defaultSectionName)
    {
      return CanonicalItemName(name, defaultSectionName);
    }

    /// <summary>
    /// Expand an item name with its default section name.
    /// </summary>
    /// <param name="name">Non-null item name; it may be already qualified
    /// by a section name.</param>
    static public String CanonicalItemName(String name)
    {
      return CanonicalItemName(name, DefaultSectionName);
    }

    /// <summary>
    /// Expand an item name with a specified default section name.
    /// </summary>
    /// <param name="name">Non-null item name; it may be already qualified
    /// by a section name.</param>
    /// <param name="defaultSectionName">Default section name to use if
    /// name doesn't have a qualifier.</param>
    static public String CanonicalItemName(String name, string defaultSectionName)
    {
      // An empty name is rejected with ArgumentNullException, the same as null.
      if (String.IsNullOrEmpty(name))
        throw new ArgumentNullException("name");
      // A name that already contains a colon is returned unchanged, without any check on the
      // section part.
      if (name.Contains(":"))
        return name;
      // For example "home" becomes "STDloc:home".
      return defaultSectionName + ":" + name;
    }

    /// <summary>
    /// Create a regular expression from an item name pattern.
    /// The section name may be omitted from the pattern, in which
    /// case the resulting regular expression should only be used
    /// for matching names that are all from the one section
    /// (given).
    /// </summary>
    /// <param name="sectionId">Section to qualify the pattern,
    /// required only if the pattern doesn't have an explicit section
    /// name.</param>
    /// <param name="pattern">Pattern of item name conforming
    /// to DBConfiguration.ItemPatternIsValid().</param>
    static public Regex RegexFromItemPattern(String sectionId, String pattern)
    {
      if (String.IsNullOrEmpty(pattern))
        throw new ArgumentNullException("pattern");
      if (!pattern.Contains(":"))
      {
        if (String.IsNullOrEmpty(sectionId))
          throw new ArgumentNullException("sectionId");
        pattern = sectionId + ":" + pattern;
      }
      // Brackets are escaped so they match literally. Dots are left unescaped and so match any
      // character in the resulting regex.
      pattern = pattern.Replace("[", @"\[");
      pattern = pattern.Replace("]", @"\]");
      // The wildcard becomes a named group "index" that callers can read. "a[#]" in section "s"
      // gives ^s:a\[(?<index>[0-9]+)\]$.
      pattern = pattern.Replace("#", "(?<index>[0-9]+)");
      return new Regex(@"^" + pattern + "$");
    }

    #endregion

    #region Section handler operations

    static public ISectionHandler CreateSectionHandler(IDatabase database, SectionInfo info)
    {
      return CreateSectionHandler(database, info.Name, info.HandlerName);
    }

    static public ISectionHandler CreateSectionHandler(
      IDatabase database, String sectionName, String handlerName)
    {
      ISectionHandler handler = null;
      if (database == null)
        throw new ArgumentNullException("database");
      if (String.IsNullOrEmpty(sectionName))
        throw new ArgumentNullException("sectionName");
      if (String.IsNullOrEmpty(handlerName))
        throw new ArgumentNullException("handlerName");
      // The handler name is matched case-sensitively. An unknown name returns null instead of
      // throwing, so callers must check the result.
      switch (handlerName)
      {
        case "Stack":
          handler = new StackHandler(database, sectionName);
          break;
        case "Default":
          handler = new DefaultHandler(database, sectionName);
          break;
        default:
          handler = null;
          break;
      }
      return handler;
    }

    /// <summary>
    /// Returns a new collection on each call. Keep it in step with the cases in
    /// CreateSectionHandler.
    /// </summary>
    static public Collection<String> SectionHandlerNames()
    {
      Collection<String> result =
        new Collection<string>();
      result.Add("Default");
      result.Add("Stack");
      return result;
    }

    #endregion

    /// <summary>The name used for default sections and items.</summary>
    public static string DefaultSectionName { get { return defaultSectionName; } }

    /// <summary>The name used for the temporary recovery section.</summary>
    public static string RecoverySectionName { get { return recoverySectionName; } }

    /// <summary>The default name for an XML file keeping section state.</summary>
    public static string DefaultStateFileName { get { return defaultStateFileName; } }

    /// <summary>
    /// The private constructor means the class is used only through its static members.
    /// </summary>
    DBConfiguration()
    {
      // Prevent instantiation:
    }

    const string defaultSectionName = "STDloc";
    const string recoverySectionName = "TemporaryRecoverySection";
    const string defaultStateFileName = "State.xml";
  }
}
