using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.XPath;

namespace Brimerel.Automation.Motion.Framework.MotionData
{
    using Brimerel.Automation.Motion.Framework.MotionPlanner;

    /// <summary>
    /// Data of a section in the motion database.
    /// </summary>
    public class Section
    {
	#region Fields

	/// <summary>
	/// This section's name; cannot be changed.
	/// </summary>
	private string name;

	/// <summary>
	/// Dictionary of all items, keyed by their (local) name.
	/// Null if the section has been deleted. 
	/// </summary>
	private SortedDictionary<string, Item> itemDictionary;

	/// <summary>
	/// Flag indicating if this section has been modified since it was loaded or saved.
	/// </summary>
	private bool modified;

	/// <summary>
	/// Flag indicating if this section has been deleted.
	/// </summary>
	private bool deleted;

	/// <summary>
	/// Flag indicating section is temporary and should not be permanently saved.
	/// </summary>
	private bool temporary;

	/// <summary>
	/// The database in which this section resides.
	/// </summary>
	private Database database;

	/// <summary>
	/// A comment on this section, freely defined by the user.
	/// </summary>
	private string comment;

	/// <summary>
	/// Flag indicating if this section will be active or not.
	/// </summary>
	private bool enabled;

	/// <summary>
	/// The identifier of the system-specific handler.
	/// </summary>
	private string handlerName;

	/// <summary>
	/// An interface to the handler in order to call it as system-specific callbacks.
	/// </summary>
	private ISectionHandler handler;

	/// <summary>
	/// Identifier for an icon to be displayed near this section.
	/// </summary>
	private string iconName;

	#endregion Fields

	#region Constructors and Destructor

	/// <summary>
	/// Create an empty section.
	/// </summary>
	public Section()
	    {
	    }

	/// <summary>
	/// Create a new section with given name.
	/// </summary>
	/// <param name="database">The database to which this item belongs.</param>
	/// <param name="sectionName">The section local name of the new item.</param>
	/// <param name="setModified">Flag indicating if the object should be classified as modified.</param>
	private Section(Database database, string sectionName, bool setModified)
	    {
	    // Both checks run before anything else, because the handler below is built from the
	    // database and the section name.
	    if (database == null)
		{
		throw new ArgumentNullException("database");
		}

	    if (string.IsNullOrEmpty(sectionName))
		{
		throw new ArgumentNullException("sectionName");
		}

	    this.database = database;
	    // Items are kept and enumerated in the order ItemNameComparer gives their names; Items and
	    // ToXmlNodes both follow that order.
	    this.itemDictionary = new SortedDictionary<string, Item>(new ItemNameComparer());
	    // The loader passes false, so reading a file does not mark the section or its database as
	    // changed.
	    if (setModified)
		{
		this.Modified = true;
		}
	    this.name = sectionName;
	    // Every section starts with the "Default" handler; a handlerName attribute in the file
	    // replaces it.
	    this.handlerName = "Default";
	    this.handler = DBConfiguration.CreateSectionHandler(database, sectionName, this.handlerName);  
	    }

	/// <summary>
	/// Create a new section with given name.
	/// </summary>
	/// <param name="database">The database to which this item belongs.</param>
	/// <param name="sectionName">The section local name of the new item.</param>
	internal Section(Database database, string sectionName) : this(database, sectionName, true)
	    {
	    }

	/// <summary>
	/// Create a new section with given name and configuration in the XML node.
	/// </summary>
	/// <remarks>
	/// Used by the DatabaseLoader only.
	/// </remarks>
	/// <param name="database">The database to which this item belongs.</param>
	/// <param name="sectionName">The section local name of the new item.</param>
	/// <param name="xmlSource">An interface to get the configuration from.</param>
	/// <param name="fileName">Name of the file from which the object was loaded, for diagnostics.</param>
	internal Section(Database database, string sectionName, IXPathNavigable xmlSource, string fileName)
	    : this(database, sectionName, false)
	    {
	    if (xmlSource == null)
		{
		throw new ArgumentNullException("xmlSource");
		}

	    if (fileName == null)
		{
		throw new ArgumentNullException("fileName");
		}

	    //
	    // Attributes of locFile
	    //
	    XPathNavigator iterator = xmlSource.CreateNavigator();
	    if (iterator.Name != "locFile")
		{
		throw new InvalidSectionFileFormatException(string.Format(CultureInfo.InvariantCulture, "Invalid file format in section file '{0}'.", fileName));
		}

	    string attribute = iterator.GetAttribute("version", string.Empty);
	    if (string.IsNullOrEmpty(attribute))
		{
		throw new InvalidSectionFileFormatException(string.Format(CultureInfo.InvariantCulture, "Missing locFile version attribute in section file '{0}'.", fileName));
		}

	    if (XmlConvert.ToDouble(attribute) < XmlConvert.ToDouble(DBConfiguration.MinimumVersion) || XmlConvert.ToDouble(attribute) > XmlConvert.ToDouble(DBConfiguration.MaximumVersion))
		{
		throw new InvalidSectionFileFormatException(string.Format(CultureInfo.InvariantCulture, "Incompatible file version in section file '{0}'; found version {1}, expected {2}..{3}.", fileName, attribute, DBConfiguration.MinimumVersion, DBConfiguration.MaximumVersion));
		}

	    // The attributes below are optional; if one is missing or empty, the default stays
	    // (enabled false, handler "Default").
	    attribute = iterator.GetAttribute("comment", string.Empty);
	    if (!string.IsNullOrEmpty(attribute))
		{
		this.comment = attribute;
		}

	    attribute = iterator.GetAttribute("enabled", string.Empty);
	    if (!string.IsNullOrEmpty(attribute))
		{
		// XmlConvert.ToBoolean accepts "true", "false", "1" and "0"; ToXmlNodes writes "1" or "0".
		// Any other text throws FormatException.
		this.enabled = XmlConvert.ToBoolean(attribute);
		}

	    attribute = iterator.GetAttribute("handlerName", string.Empty);
	    if (!string.IsNullOrEmpty(attribute))
		{
		this.handlerName = attribute;
		this.handler = DBConfiguration.CreateSectionHandler(database, sectionName, this.handlerName);
		}

	    attribute = iterator.GetAttribute("iconName", string.Empty);
	    if (!string.IsNullOrEmpty(attribute))
		{
		this.iconName = attribute;
		}


	    // A locFile with no child elements gives a valid section with no items.
	    if (!iterator.MoveToFirstChild())
		{
		// Empty file
		return;
		}

	    // Inside this do-while, continue jumps to the MoveToNext condition, so skipped subsections
	    // still advance the cursor.
	    do
		{
		// ignoring currently mover info  
		if (iterator.Name == "moverInfo")
		    {
		    continue;
		    }

		// If no descriptor name matches, this fresh descriptor remains, and the ObjectType check
		// below treats it as unknown.
		SubsectionDescriptor descriptor = new SubsectionDescriptor();

		foreach (SubsectionDescriptor thisDescriptor in DBConfiguration.subsectionDescriptors)
		    {
		    if (thisDescriptor.SubsectionName == iterator.Name)
			{
			descriptor = thisDescriptor;
			break;
			}
		    }

		// An unknown subsection only adds a warning; its children are never read.
		if (descriptor.ObjectType == null)
		    {
		    this.Database.AddDatabaseDiagnostic(DiagnosticSeverity.Warning, string.Empty, string.Format(CultureInfo.InvariantCulture, "Unknown subsection '{0}' ignored in section {1}.", iterator.Name, this.Name));
		    continue;
		    }

		if (iterator.MoveToFirstChild())
		    {
		    // Position cursor at data position
		    do
			{
			// Every child must be of the subsection's item type; one wrong element fails the whole
			// load.
			if (iterator.Name != descriptor.ItemName)
			    {
			    throw new InvalidSectionFileFormatException(string.Format(CultureInfo.InvariantCulture, "Invalid item type '{0}' in subsection '{1}' in section file '{2}'.", iterator.Name, descriptor.SubsectionName, fileName));
			    }

			object[] args = new object[] { iterator, fileName };
			// ObjectType needs a constructor taking (XPathNavigator, string). The item gets the
			// shared cursor and must leave it on its own element, because MoveToNext continues
			// from there. A result that is not an Item is dropped. The item's own exception, such
			// as InvalidSectionFileFormatException, is rethrown instead of the reflection wrapper.
			Item item;
			try
			    {
			    item = descriptor.ObjectType.InvokeMember(null,  System.Reflection.BindingFlags.CreateInstance, null, null, args, CultureInfo.InvariantCulture) as Item;
			    }
			catch (System.Reflection.TargetInvocationException tie)
			    {
			    throw tie.InnerException;
			    }
			if (item != null)
			    {
			    // Invalid items are still added, with an error diagnostic, so they remain visible
			    // and get saved.
			    if (!item.IsValid)
				{
				this.Database.AddDatabaseDiagnostic(DiagnosticSeverity.Error, this.Name + ":" + item.Name, string.Format(CultureInfo.InvariantCulture, "Invalid {0} item.", descriptor.ItemNoun));
				}

			    item.Section = this;
			    item.Modified = false;
			    // If two items have the same name, the indexer keeps the later one.
			    this.ItemDictionary[item.Name] = item;
			    }

			// Continue with next item
			} while (iterator.MoveToNext());

		    // All items enumerated
		    iterator.MoveToParent();
		    }
		// All items found

		// process next data type
		} while (iterator.MoveToNext());

	    // end of data reached
	    iterator.MoveToParent();
	    }

	#endregion Constructors and Destructor

	#region Properties

	/// <summary>
	/// Gets or sets the database in which this section resides.
	/// </summary>
	public Database Database
	    {
	    get
		{
		return this.database;
		}

	    set
		{
		this.database = value;
		}
	    }

	/// <summary>
	/// Gets this section's name, defined at creation only.
	/// </summary>
	public string Name
	    {
	    get 
		{
		return this.name;
		}

	    internal set 
		{
		this.name = value;
		}
	    }

	/// <summary>
	/// Gets the dictionary of all items in this database, keyed by their (local) name.
	/// Returns an empty dictionary if the section has been deleted. 
	/// </summary>
	public IEnumerable<Item> Items
	    {
	    get
		{
		foreach (KeyValuePair<string, Item> keyItemPair in this.itemDictionary)
		    {
		    yield return keyItemPair.Value;
		    }
		}
	    }

	/// <summary>
	/// Gets the dictionary of all items in this database, keyed by their (local) name.
	/// Returns empty if the section has been deleted. 
	/// </summary>
	internal SortedDictionary<string, Item> ItemDictionary
	    {
	    get
		{
		return this.itemDictionary;
		}
	    }

	/// <summary>
	/// Gets or sets this section's comment.
	/// </summary>
	/// <value>New comment on this section.</value>
	public string Comment
	    {
	    get
		{
		return this.comment;
		}

	    set
		{
		this.comment = value;
		this.Modified = true;
		}
	    }

	/// <summary>
	/// Gets or sets whether this section will be active.
	/// </summary>
	/// <value>True if the section is to be enabled, false otherwise.</value>
	public bool Enabled
	    {
	    get
		{
		return this.enabled;
		}

	    set
		{
		this.enabled = value;
		this.Modified = true;
		}
	    }

	/// <summary>
	/// Gets or sets a flag indicating if this section has been modified since it was loaded or saved.
	/// </summary>
	/// <remarks>
	/// This property also sets the base property of the database object in order to propagate
	/// the modification up the heirarchy.
	/// If the item was marked temporary and was also loaded or saved, the base property is not set.
	/// </remarks>
	public bool Modified
	    {
	    get
		{
		return this.modified;
		}

	    set
		{
		// Only a change to true is passed on to the database; clearing the flag never resets the
		// database.
		this.modified = value;
		if (this.modified && this.database != null)
		    {
		    //
		    // Only permanent sections affect a database's dirty bit.
		    //
		    this.database.SetModified(temporary);
		    }
		}
	    }

	/// <summary>
	/// Gets a flag indicating that this section has been deleted, false if not.
	/// </summary>
	/// <value>True if this item has been deleted, false if it has not.</value>
	public bool Deleted
	    {
	    get
		{
		return this.deleted;
		}
	    }

	/// <summary>
	/// Gets or sets a flag indicating this section has, will, or should never be saved to a user database in its lifetime.
	/// </summary>
	/// <value>True if the item will never be saved to the database, i.e. if it is temporarily only, false otherwise.</value>
	public bool Temporary
	    {
	    get
		{
		return this.temporary;
		}

	    set
		{
		// The flag is stored before Modified is set, so SetModified receives the new temporary
		// value.
		this.temporary = value;
		this.Modified = true;
		}
	    }

	
	/// <summary>
	/// Gets or sets the system-specific handler identifier.
	/// </summary>
	public string HandlerName
	    {
	    get
		{
		return this.handlerName;
		}

	    set
		{
		this.handlerName = value;
		// Each change of name replaces the handler with a new instance created for that name.
		this.handler = DBConfiguration.CreateSectionHandler(this.Database, this.Name, this.handlerName);
		this.Modified = true;
		}
	    }

	/// <summary>
	/// Gets the interface for system-specific callbacks.
	/// </summary>
	public ISectionHandler Handler
	    {
		get
		    {
		    return this.handler;
		    }
	    }

	/// <summary>
	/// Gets or sets the icon name for this section.
	/// </summary>
	public string IconName
	    {
	    get
		{
		return this.iconName;
		}

	    set
		{
		this.iconName = value;
		this.Modified = true;
		}
	    }

	#endregion Properties

	#region Public and Internal Methods

	/// <summary>
	/// Mark this section as deleted and all the contents as well.
	/// </summary>
	internal void Delete()
	    {
	    // The handler clears its state while the section is still intact; the items are dropped
	    // after that.
	    this.Handler.DeleteState();
	    // From here on the dictionary is null, so callers check Deleted before using Items or
	    // ItemDictionary.
	    this.itemDictionary = null;
	    this.deleted = true;
	    this.Modified = true;
	    }

	/// <summary>
	/// Output this objects data members as element node within the provided parent node.
	/// </summary>
	/// <param name="xmlSink">Parent node the element node will be created within.</param>
	/// <exception cref="MotionDataException">Thrown for any error saving the database.</exception>
	internal void ToXmlNodes(IXPathNavigable xmlSink)
	    {
	    if (xmlSink == null)
		{
		throw new ArgumentNullException("xmlSink");
		}

	    XPathNavigator xw = xmlSink.CreateNavigator();
	    // MoveToFirstChild below lands on locFile only if the sink has no earlier children.
	    xw.AppendChildElement(null, "locFile", string.Empty, null);
	    xw.MoveToFirstChild();

	    xw.CreateAttribute(null, "version", string.Empty, DBConfiguration.ThisVersion);
	    xw.CreateAttribute(null, "comment", string.Empty, this.comment);
	    xw.CreateAttribute(null, "enabled", string.Empty, this.enabled ? "1" : "0");
	    xw.CreateAttribute(null, "handlerName", string.Empty, this.handlerName);
	    xw.CreateAttribute(null, "iconName", string.Empty, this.iconName);
	    xw.CreateAttribute(null, "saveDate", string.Empty, DateTime.Now.ToString());
	    xw.CreateAttribute(null, "savedBy", string.Empty, "TSMF");

	    //
	    // For each sub-section of the XML tree, iterate over all items in the dictionary with a
	    // corresponding object type and write them into the correct position in the XML document.
	    //
	    foreach (SubsectionDescriptor descriptor in DBConfiguration.subsectionDescriptors)
		{
		xw.AppendChildElement(null, descriptor.SubsectionName, string.Empty, null);
		xw.MoveToChild(descriptor.SubsectionName, string.Empty);

		foreach (KeyValuePair<string, Item> keyItemPair in this.itemDictionary)
		    {
		    if (keyItemPair.Value.AutoGenerated)
			{
			// Never write anything that's auto-generated
			continue;
			}

		    if (descriptor.ObjectType.IsInstanceOfType(keyItemPair.Value))
			{
			Item item = keyItemPair.Value;

			xw.AppendChildElement(null, descriptor.ItemName, string.Empty, null);
			xw.MoveToFirstChild();

			// The empty loop moves to the last child, which is the element just appended.
			do
			    {
			    } while (xw.MoveToNext());

			item.AddXmlAttributes(xw);

			// Only the items are marked as saved here; the section's own Modified flag is not
			// touched.
			item.Modified = false;

			xw.MoveToParent();
			}
		    }

		xw.MoveToParent();
		}

	    xw.MoveToParent();
	    }

	/// <summary>
	/// Generate all the interpolated and/or extrapolated items in this section.
	/// </summary>
	public void Interpolate()
	    {
	    // Remove autogenerated items
	    List<string> itemsToRemove = new List<string>();
	    foreach (Item item in this.Items)
		{
		LocationItem locItem = item as LocationItem;
		if (locItem != null)
		    {
		    if (locItem.AutoGenerated)
			{
			itemsToRemove.Add(locItem.Name);
			}
		    }
		}

	    // Names are removed after the scan, because a SortedDictionary cannot change while it is
	    // being enumerated.
	    foreach (string itemName in itemsToRemove)
		{
		this.ItemDictionary.Remove(itemName);
		}

	    // Scan for any interpolation/extrapolation node
	    List<InterpolationItem> interpolationItems = new List<InterpolationItem>();
	    List<ExtrapolationItem> extrapolationItems = new List<ExtrapolationItem>();
	    foreach (Item item in this.Items)
		{
		InterpolationItem interpolationItem = item as InterpolationItem;
		if (interpolationItem != null)
		    {
		    interpolationItems.Add(interpolationItem);
		    }

		ExtrapolationItem extrapolationItem = item as ExtrapolationItem;
		if (extrapolationItem != null)
		    {
		    extrapolationItems.Add(extrapolationItem);
		    }
		}

	    // Passes repeat until one adds nothing, and each pass runs every generator again.
	    // Generators must return only names not yet present, since Add throws on a duplicate key.
	    // A generator that always returns new items keeps the loop running.
	    bool changesMade;
	    do
		{
		changesMade = false;

		// Handler extrapolate items
		if (this.handler != null)
		    {
		    ICollection<Item> autoItems = this.handler.Extrapolate(this.Items);
		    foreach (Item item in autoItems)
			{
			this.ItemDictionary.Add(item.Name, item);
			changesMade = true;

			// Section can be changed already due to added items
			}
		    }

		// Generate all extrapolation items
		foreach (ExtrapolationItem extrapolationItem in extrapolationItems)
		    {
		    List<Item> autoItems = extrapolationItem.Extrapolate();
		    foreach (Item item in autoItems)
			{
			this.ItemDictionary.Add(item.Name, item);
			changesMade = true;
			}
		    }
		} while (changesMade);

	    // Interpolation starts only after extrapolation has settled, so it can use extrapolated
	    // items.
	    do
		{
		changesMade = false;

		// Handler interpolate items
		if (this.handler != null)
		    {
		    ICollection<Item> autoItems = this.handler.Interpolate(this.Items);
		    foreach (Item item in autoItems)
			{
			this.ItemDictionary.Add(item.Name, item);
			changesMade = true;

			// Section can be changed already due to added items
			}
		    }

		// Generate all interpolation items
		foreach (InterpolationItem interpolationItem in interpolationItems)
		    {
		    List<Item> autoItems = interpolationItem.Interpolate();
		    foreach (Item item in autoItems)
			{
			this.ItemDictionary.Add(item.Name, item);
			changesMade = true;
			}
		    }
		} while (changesMade);

	    // The reach check is skipped when there is no planner. A location out of reach is reported
	    // only as a warning and stays in the section.
	    if (this.Database.Planner != null)
		{
		foreach (Item item in this.Items)
		    {
		    LocationItem locItem = item as LocationItem;
		    if (locItem == null)
			{
			continue;
			}

		    if (locItem.Location == null || locItem.Location.Valid == false)
			{
			continue;
			}

		    if (this.Database.Planner.LocationInReach(locItem.Location) == false)
			{
			this.Database.AddDatabaseDiagnostic(DiagnosticSeverity.Warning, item.FullName, "This location may be out of reach.");
			}
		    }
		}
	    }

	/// <summary>
	/// Creates the nodes for the Motion Planner after all interpolations have been made, and
	/// after and any corresponding meta-data has been defined for the nodes.
	/// </summary>
	public void ConstructPlannerNodes()
	    {
	    // Construct all the planner nodes
	    foreach (Item item in this.Items)
		{
		LocationItem locItem = item as LocationItem;

		if (locItem == null)
		    {
		    continue;
		    }

		// Like Interpolate, this skips items without a Location; without a Database.Planner no
		// nodes are constructed.
		if (locItem.Location != null && locItem.Location.Valid && this.Database.Planner != null && this.Database.Planner.LocationIsValid(locItem.Location))
		    {
		    NamedLocation namedLocation = new NamedLocation(locItem.FullName, locItem.Location);
		    LocationGraphNode locationNode = new LocationGraphNode(namedLocation, database);
		    this.Database.NodeList.Add(namedLocation.FullName, locationNode);
		    }
		}
	    }

	/// <summary>
	/// Creates the edges for the Motion Planner after all interpolations have been made, and
	/// after and any corresponding meta-data has been defined for the edges.
	/// </summary>
	public void ConstructPlannerEdges()
	    {
	    // Construct all the planner edges, must be done after nodes have been constructed
	    foreach (Item item in this.Items)
		{
		// Routing items add edges to the database; the nodes from ConstructPlannerNodes must
		// already exist.
		RoutingItem routingItem = item as RoutingItem;
		if (routingItem != null)
		    {
		    routingItem.ConstructPlannerEdges(this.database);
		    }
		}
	    }

	#endregion
	}
}
