using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using Brimerel.Automation.Motion.Framework.MotionPlanner;

namespace Brimerel.Automation.Motion.Framework.MotionData
{
    /// <summary>
    /// A representation of the database.
    /// </summary>
    /// <remarks>
    /// <para>The database is a collection of sections each being a collection of
    /// items. The database has a directory name that should be set before
    /// performing any operations on the database using SetDirectory(). The
    /// database may be modified in RAM and can be saved to the directory using Save(). 
    /// The sections will be saved into XML files with the section name as file name
    /// using Save(). Load() can reload the database from the files.  
    /// </para>
    /// <para>The database can also contain some state information, that does not fit
    /// into locations, speeds or regions. This state informaton is stored in a file
    /// having the name DBConfiguration.DefaultStateFileName in the database directory.
    /// The methods GetStateElement, SetStateElement, GetStateElementNames provide
    /// means to access this state information.
    /// </para>
    /// <para>Everytime the database is saved, the planner graph will be
    /// recalculated. After that the path generation methods of the database
    /// will operate on the new planner graph. The database can also have
    /// an explicit planner element that provides services such as reachability
    /// or move based on an instance of Brimerel.Automation.Motion.Framework.MotionPlanner.Planner.
    /// </para>
    /// </remarks>
    public class Database : IDatabase
    {
        #region Private members

        /// <summary>
        /// Set only through DirectoryName, which rejects a directory that does not exist, so a
        /// non-null value always named an existing directory when it was set.
        /// </summary>
        private string directoryName;
        private Dictionary<string, Section> sectionDictionary;
        /// <summary>
        /// Tracks changes to persisted sections only; SetModified(true) and temporary section
        /// creation leave it as it was.
        /// </summary>
        private bool modified;
        private RunTimeState runtimeState;
        private Planner planner;
        private Collection<DatabaseDiagnosticMessage> databaseDiagnostics = new Collection<DatabaseDiagnosticMessage>();
        private Collection<DatabaseDiagnosticMessage> plannerDiagnostics = new Collection<DatabaseDiagnosticMessage>();
        /// <summary>
        /// Null means the planner graph is stale; RootLGN and NodeList rebuild it lazily on first
        /// read.
        /// </summary>
        private LocationGraphNode rootLGN;
        private Dictionary<string, LocationGraphNode> nodeList;

        #endregion Private members

        #region Private properties

        /// <summary>
        /// Gets or sets the node list that associates location names
        /// with the corresponding graph nodes.
        /// </summary>
        /// <value>
        /// The node list.
        /// </value>
        internal Dictionary<string, LocationGraphNode> NodeList
        {
            get
            {
                // A null list means the graph was invalidated, so reading the list rebuilds the
                // whole graph, not just this field.
                if (nodeList == null)
                {
                    BuildPlannerGraph();
                }

                return nodeList;
            }

            private set
            {
                nodeList = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the directory associated with the database.
        /// </summary>
        /// <value>
        /// The name of the directory associated with the database.
        /// </value>
        internal string DirectoryName
        {
            get
            {
                return directoryName;
            }

            set
            {
                if (!Directory.Exists(value))
                {
                    throw new DirectoryNotFoundException(
                        string.Format(
                        CultureInfo.InvariantCulture,
                        Resources.motionDatabaseDirectoryNotFound,
                        value));
                }

                directoryName = value;
            }
        }

        /// <summary>
        /// Gets the root node of the location graph which is used in path generation.
        /// </summary>
        /// <value>
        /// The root LGN.
        /// </value>
        internal LocationGraphNode RootLGN
        {
            get
            {
                // Reading the root rebuilds the graph when it has been invalidated, so callers
                // never see a stale root after an edit.
                if (rootLGN == null)
                {
                    BuildPlannerGraph();
                }

                return rootLGN;
            }

            private set
            {
                rootLGN = value;
            }
        }

        #endregion Private properties

        #region Internal properties

        /// <summary>
        /// Property for the sections of the database.
        /// </summary>
        /// <value>
        /// The sections.
        /// </value>
        internal IEnumerable<Section> Sections
        {
            get
            {
                // Deleted sections stay in the dictionary until Save removes them, so every
                // enumeration must skip them here.
                foreach (KeyValuePair<string, Section> keyValuePair in sectionDictionary)
                {
                    Section section = keyValuePair.Value;
                    if (section.Deleted)
                    {
                        continue;
                    }

                    yield return section;
                }
            }
        }

        /// <summary>
        /// Gets or sets the planner associated with the database.
        /// </summary>
        /// <value>
        /// The planner.
        /// </value>
        internal Planner Planner
        {
            get
            {
                return planner;
            }

            set
            {
                planner = value;
            }
        }

        #endregion Internal properties

        #region Public methods

        /// <summary>
        /// Sets the planner property of the Database class.
        /// </summary>
        /// <param name="p">The planner to be associated with the database.</param>
        public void SetPlanner(Planner p)
        {
            Planner = p;
        }
        /// <summary>
        /// Adds the specified diagnostic message related to the database.
        /// </summary>
        /// <param name="severity">The severity.</param>
        /// <param name="itemId">The item id.</param>
        /// <param name="message">The message.</param>
        internal void AddDatabaseDiagnostic(DiagnosticSeverity severity, string itemId, string message)
        {
            // Diagnostics are deduplicated by Contains, so repeating the same severity, item and
            // message adds no second entry.
            DatabaseDiagnosticMessage msg = new DatabaseDiagnosticMessage(severity.ToString(), itemId, message);
            if (!databaseDiagnostics.Contains(msg))
            {
                databaseDiagnostics.Add(msg);
            }
        }

        /// <summary>
        /// Adds the specified diagnostic message related to the planner.
        /// </summary>
        /// <param name="severity">The severity.</param>
        /// <param name="itemId">The item id.</param>
        /// <param name="message">The message.</param>
        internal void AddPlannerDiagnostic(DiagnosticSeverity severity, string itemId, string message)
        {
            DatabaseDiagnosticMessage msg = new DatabaseDiagnosticMessage(severity.ToString(), itemId, message);
            if (!plannerDiagnostics.Contains(msg))
            {
                plannerDiagnostics.Add(msg);
            }
        }

        /// <summary>
        /// Sets the modified flag of the database. This flag is irrelevant
        /// for low level functions, but is useful for higher level library
        /// users.
        /// </summary>
        /// <param name="temporarySection">
        /// Whether the temporary section is changed.
        /// </param>
        internal void SetModified(bool temporarySection)
        {
            // Temporary sections never reach disk, so changes to them do not set the flag, but the
            // graph is still invalidated because it includes their locations.
            if (!temporarySection)
            {
                modified = true;
            }

            InvalidatePlannerGraph();
        }

        /// <summary>
        /// Gets the item with the specified item name.
        /// </summary>
        /// <param name="name">Name of the item.</param>
        /// <returns>
        /// Clone of the item with the specified name if found otherwise null.
        /// </returns>
        internal Item GetItem(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (!DBConfiguration.FullNameIsValid(name))
            {
                throw new ArgumentException(Resources.invalidDatabaseItemName, "name");
            }

            string sectionName = DBConfiguration.SectionName(name);
            string itemName = DBConfiguration.ItemName(name);

            Section section;
            lock (sectionDictionary)
            {
                if (!sectionDictionary.ContainsKey(sectionName))
                {
                    return null;
                }

                section = sectionDictionary[sectionName];
                if (!section.ItemDictionary.ContainsKey(itemName))
                {
                    return null;
                }

                // Returns a deep clone, so a caller's edits do not touch the stored item until it
                // is passed back through UpdateItem.
                return section.ItemDictionary[itemName].DeepClone();
            }
        }

        /// <summary>
        /// Adds the specified item.
        /// </summary>
        /// <param name="name">Name of the item.</param>
        /// <param name="item">The item.</param>
        /// <param name="overwrite">
        /// if set to <c>true</c> then the existing item will
        /// be overwritten with the specified one.
        /// </param>
        private void AddItem(string name, Item item, bool overwrite)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (!DBConfiguration.FullNameIsValid(name))
            {
                throw new ArgumentException(Resources.invalidDatabaseItemName, "name");
            }

            string sectionName = DBConfiguration.SectionName(name);
            string itemName = DBConfiguration.ItemName(name);

            Section section;
            lock (sectionDictionary)
            {
                if (!sectionDictionary.ContainsKey(sectionName))
                {
                    throw new SectionNotFoundException(
                        string.Format(
                        CultureInfo.InvariantCulture,
                        Resources.sectionNotInDatabase,
                        sectionName));
                }

                section = sectionDictionary[sectionName];
                if (section.ItemDictionary.ContainsKey(itemName))
                {
                    if (!overwrite)
                    {
                        throw new ItemAlreadyExistsException(
                            string.Format(
                            CultureInfo.InvariantCulture,
                            Resources.itemAlreadyExists,
                            itemName));
                    }

                    // The old entry is removed before the new item is stored, so the replacement
                    // is never seen alongside the item it replaces.
                    section.ItemDictionary.Remove(itemName);
                }

                // The database takes ownership of the passed instance: its section, name and
                // Modified flag are overwritten and the caller's reference stays live.
                item.Section = section;
                item.Name = itemName;
                item.Modified = true;
                section.ItemDictionary[itemName] = item;
            }
        }

        /// <summary>
        /// Returns the specified section.
        /// </summary>
        /// <param name="name">The name of the section to be returned.</param>
        /// <returns>
        /// The specified section if found. Otherwise, throws SectionNotFoundException.
        /// </returns>
        internal Section GetSection(string name)
        {
            Section section;
            // Unlike the public lookups, this one takes no lock and returns deleted sections as
            // well.
            if (sectionDictionary.TryGetValue(name, out section))
            {
                return section;
            }
            else
            {
                throw new SectionNotFoundException(
                    string.Format(
                    CultureInfo.InvariantCulture,
                    Resources.sectionNotInDatabase,
                    name));
            }
        }

        /// <summary>
        /// Invalidates the existing planner graph by setting the
        /// nodelist and rootLGN to null.
        /// </summary>
        private void InvalidatePlannerGraph()
        {
            lock (sectionDictionary)
            {
                RootLGN = null;
                NodeList = null;
            }
        }

        /// <summary>
        /// Builds the planner graph.
        /// </summary>
        private void BuildPlannerGraph()
        {
            lock (sectionDictionary)
            {
                // Everything is reset inside the lock so that no reader sees a half-built graph.
                RootLGN = null;
                NodeList = new Dictionary<string, LocationGraphNode>();
                // Planner diagnostics describe only the current graph and are rebuilt from
                // scratch; database diagnostics are kept.
                plannerDiagnostics.Clear();

                // Construct nodes
                foreach (Section section in Sections)
                {
                    section.ConstructPlannerNodes();
                }

                // The root is simply the first node in dictionary order, so it is any node, not a
                // chosen one. If no section builds a node, RootLGN stays null and there is no
                // graph to join, so the build ends here.
                foreach (KeyValuePair<string, LocationGraphNode> item in NodeList)
                {
                    RootLGN = item.Value;
                    break;
                }

                if (rootLGN == null)
                {
                    return;
                }

                // Construct edges
                foreach (Section section in Sections)
                {
                    section.ConstructPlannerEdges();
                }

                // Generate warnings for unconnected locations
                foreach (LocationGraphNode item in RootLGN.NodeList)
                {
                    // A node with no neighbors cannot be reached by any path, so it is reported as
                    // a warning instead of failing the build.
                    if (item.Neighbors.Count == 0)
                    {
                        this.AddPlannerDiagnostic(
                           DiagnosticSeverity.Warning,
                            item.Location.FullName,
                            "Unconnected location.");
                    }
                }
            }
        }

        #endregion Public methods

        /// <summary>
        /// Initializes a new instance of the Database class.
        /// </summary>
        public Database()
        {
            sectionDictionary = new Dictionary<string, Section>();
            // The default section always exists in a fresh database; Load recreates it when no
            // file supplies it.
            sectionDictionary[DBConfiguration.DefaultSectionName] =
                new Section(this, DBConfiguration.DefaultSectionName);
            runtimeState = new RunTimeState();
        }

        /// <summary>
        /// Initializes a new instance of the Database class.
        /// This constructor is used when restoring the database
        /// from a file.
        /// </summary>
        /// <param name="dirName">Name of the directory.</param>
        public Database(string dirName)
            : this()
        {
            // The directory must be set before Load, which reads the directory and the state file
            // from it.
            SetDirectory(dirName);
            Load();
        }

        /// <summary>
        /// Gets the directory name of the database.
        /// </summary>
        /// <returns>
        /// The directory name of the database.
        /// </returns>
        public string GetDirectory()
        {
            return this.DirectoryName;
        }

        /// <summary>
        /// Sets the directory name of the database.
        /// </summary>
        /// <param name="dirName">Name of the directory.</param>
        public void SetDirectory(string dirName)
        {
            DirectoryName = dirName;
            // The state file is kept beside the section files, so changing directory also moves
            // where state is read and written.
            runtimeState.StateFileName = Path.Combine(dirName, DBConfiguration.DefaultStateFileName);
        }

        /// <summary>
        /// Saves the database to the directory.
        /// </summary>
        /// <remarks>
        /// Note that after Save, the "Modified" flag for each section
        /// is cleared in which case the location changes will not be
        /// saved with next Save call.
        /// </remarks>
        public void Save()
        {
            lock (sectionDictionary)
            {
                // Delete Sections
                List<string> deletedKeys = new List<string>();
                Section section;
                foreach (KeyValuePair<string, Section> keyValuePair in sectionDictionary)
                {
                    section = keyValuePair.Value;
                    // A deleted temporary section never had a file, so it is skipped here and is
                    // not removed from the dictionary either.
                    if (section.Deleted && !section.Temporary)
                    {
                        string key = keyValuePair.Key;
                        string fileName = DirectoryName + "/" + key + ".loc";
                        File.Delete(fileName);
                        deletedKeys.Add(key);
                    }
                }

                // Save Modified Sections
                foreach (KeyValuePair<string, Section> keyValuePair in sectionDictionary)
                {
                    section = keyValuePair.Value;
                    // Only modified sections are rewritten; clearing the flag afterwards means
                    // unchanged sections leave their files alone on the next save.
                    if (section.Modified && !section.Deleted && !section.Temporary)
                    {
                        string key = keyValuePair.Key;
                        string fileName = DirectoryName + "/" + key + ".loc";

                        XmlDocument xmlDoc = new XmlDocument(); /* Create a new XmlDocument */
                        // With no resolver, the DOCTYPE below is written as a reference only and
                        // no DTD is fetched.
                        xmlDoc.XmlResolver = null; /* Disable the XML resolver */
                        
                        /* Create the code section doc type */
                        XmlDocumentType docType = xmlDoc.CreateDocumentType("locFile", null, "locfile.dtd", null);
                        xmlDoc.AppendChild(docType);

                        section.ToXmlNodes(xmlDoc);
                        xmlDoc.Save(fileName);
                        section.Modified = false;
                    }
                }

                // Removed deleted sections.
                foreach (string deletedKey in deletedKeys)
                {
                    sectionDictionary.Remove(deletedKey);
                }

                modified = false;
            }
        }

        /// <summary>
        /// Loads the database from its directory.
        /// </summary>
        public void Load()
        {
            // Invalidate the planner graph, not needed anymore...
            // The graph will be regenerated when needed.
            InvalidatePlannerGraph();

            // Load replaces everything, so database diagnostics from the previous contents are
            // dropped.
            databaseDiagnostics.Clear();

            // Wipe out the database
            sectionDictionary.Clear();
            modified = false;

            string[] files = Directory.GetFiles(DirectoryName, "*.loc", SearchOption.TopDirectoryOnly);
            foreach (string fileName in files)
            {
                // Strips the four-character ".loc" extension; for example "C:/db/arm.loc" becomes
                // "C:/db/arm" and then the section name "arm".
                string name = fileName.Remove(fileName.Length - 4, 4);
                name = name.Substring(name.LastIndexOfAny(":/\\".ToCharArray()) + 1);
                // Files whose names are not valid section names are skipped without a message.
                if (!DBConfiguration.SectionNameIsValid(name))
                {
                    continue;
                }

                lock (sectionDictionary)
                {
                    // Two files can map to one name, for example on a case-sensitive file system
                    // when the dictionary comparer does not match; this is reported as an error
                    // instead of one file overwriting the other.
                    if (sectionDictionary.ContainsKey(name))
                    {
                        throw new SectionAlreadyExistsException(
                            string.Format(
                            CultureInfo.InvariantCulture,
                            Resources.sectionAlreadyExists,
                            name));
                    }

                    XmlDocument xmlDoc = new XmlDocument(); /* Create a new XmlDocument */
                    xmlDoc.XmlResolver = null; /* Disable the XML resolver so that external entities are not resolved */

                    // Files are read as UTF-8, the encoding Save writes, whatever encoding their XML
                    // declaration states; plain ASCII files read the same.
                    using (StreamReader reader = new StreamReader(fileName, Encoding.UTF8))
                    {
                        xmlDoc.Load(reader);
                    }

                    sectionDictionary[name] = new Section(this, name, xmlDoc.DocumentElement, fileName);
                }
            }

            lock (sectionDictionary)
            {
                if (!sectionDictionary.ContainsKey(DBConfiguration.DefaultSectionName))
                {
                    // Restores the default section after the dictionary was cleared, so it exists
                    // even in an empty directory.
                    sectionDictionary[DBConfiguration.DefaultSectionName] =
                        new Section(this, DBConfiguration.DefaultSectionName);
                }
            }

            runtimeState.Load();
            // Interpolated items are regenerated after every load, since they are derived from the
            // taught data just read.
            Interpolate();
        }

        /// <summary>
        /// Returns whether the database has been modified.
        /// </summary>
        /// <returns>
        /// Whether the database has been modified.
        /// </returns>
        public bool Modified()
        {
            return modified;
        }

        /// <summary>
        /// Gets the diagnostics of the database.
        /// </summary>
        /// <returns>A list of diagnostic messages.</returns>
        public Collection<DatabaseDiagnosticMessage> GetDiagnostics()
        {
            // Builds the graph when it is stale so the planner diagnostics reflect the current
            // sections.
            if (this.rootLGN == null)
            {
                BuildPlannerGraph();
            }

            Collection<DatabaseDiagnosticMessage> list = new Collection<DatabaseDiagnosticMessage>();

            foreach (var item in this.databaseDiagnostics)
            {
                list.Add(item);
            }

            foreach (var item in this.plannerDiagnostics)
            {
                list.Add(item);
            }

            return list;
        }

        /// <summary>
        /// Gets the list of section information.
        /// </summary>
        /// <returns>List of section information.</returns>
        public Collection<SectionInfo> GetSectionInfoList()
        {
            Collection<SectionInfo> infoArray = new Collection<SectionInfo>();

            SectionInfo current;
            foreach (var item in Sections)
            {
                if (item.Deleted)
                {
                    continue;
                }

                current = new SectionInfo
                {
                    Name = item.Name,
                    Modified = item.Modified,
                    Temporary = item.Temporary,
                    Comment = item.Comment,
                    Enabled = item.Enabled,
                    HandlerName = item.HandlerName,
                    IconName = item.IconName
                };

                infoArray.Add(current);
            }

            return infoArray;
        }

        /// <summary>
        /// Gets the information about the section
        /// having the specified name.
        /// </summary>
        /// <param name="name">The name of the section.</param>
        /// <returns>The info structure for the specified section.</returns>
        public SectionInfo GetSectionInfo(string name)
        {
            SectionInfo info;
            if (this.TryGetSectionInfo(name, out info))
            {
                return info;
            }
            else
            {
                throw new DBException(
                    string.Format(
                    CultureInfo.InvariantCulture, Resources.sectionNotInDatabase, name));
            }
        }

        /// <summary>
        /// Tries to gets the information about the section
        /// having the specified name.
        /// </summary>
        /// <param name="name">The name of the section.</param>
        /// <param name="info">The info.</param>
        /// <returns>
        /// Whether the specified section has been found.
        /// </returns>
        public bool TryGetSectionInfo(string name, out SectionInfo info)
        {
            Section section;
            lock (sectionDictionary)
            {
                if (!sectionDictionary.ContainsKey(name))
                {
                    // An unknown or deleted section yields false and a default info instead of
                    // throwing.
                    info = new SectionInfo();
                    return false;
                }

                section = sectionDictionary[name];
                if (section.Deleted)
                {
                    info = new SectionInfo();
                    return false;
                }

                info = new SectionInfo
                {
                    Name = section.Name,
                    Modified = section.Modified,
                    Temporary = section.Temporary,
                    Comment = section.Comment,
                    Enabled = section.Enabled,
                    HandlerName = section.HandlerName,
                    IconName = section.IconName
                };
            }

            return true;
        }

        /// <summary>
        /// Updates the section information.
        /// </summary>
        /// <param name="info">The information to be updated.</param>
        public void UpdateSectionInfo(SectionInfo info)
        {
            Section section;
            lock (sectionDictionary)
            {
                if (!sectionDictionary.ContainsKey(info.Name))
                {
                    throw new DBException(
                        string.Format(
                        CultureInfo.InvariantCulture, Resources.sectionNotInDatabase, info.Name));
                }

                section = sectionDictionary[info.Name];
                if (section.Deleted)
                {
                    throw new DBException(
                        string.Format(
                        CultureInfo.InvariantCulture, Resources.sectionNotInDatabase, info.Name));
                }

                section.Comment = info.Comment;
                section.Enabled = info.Enabled;
                if (info.HandlerName != section.HandlerName)
                {
                    // The state of the old handler is removed before the name switches, because
                    // Handler presumably resolves from HandlerName.
                    section.Handler.DeleteState();
                    section.HandlerName = info.HandlerName;
                    section.Handler.CreateState();
                }

                section.IconName = info.IconName;
            }
        }

        /// <summary>
        /// Creates new section.
        /// </summary>
        /// <param name="name">The name of the new section.</param>
        /// <param name="temporary">Whether the section is temporary (not saved to database).</param>
        public void CreateSection(string name, bool temporary)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (!DBConfiguration.SectionNameIsValid(name))
            {
                throw new ArgumentException(Resources.invalidDatabaseSectionName, "name");
            }

            lock (sectionDictionary)
            {
                // A name held by a deleted section may be reused; the new section replaces the
                // tombstone in the dictionary.
                if (sectionDictionary.ContainsKey(name))
                {
                    if (!sectionDictionary[name].Deleted)
                    {
                        throw new SectionAlreadyExistsException(
                            string.Format(
                            CultureInfo.InvariantCulture,
                            Resources.sectionAlreadyExists,
                            name));
                    }
                }

                // Restores the flag if constructing a temporary section marks the database as
                // modified.
                bool mod = modified;
                Section section = new Section(this, name);
                section.Enabled = true;
                section.Temporary = temporary;
                if (temporary)
                {
                    modified = mod;
                }

                sectionDictionary[name] = section;
            }
        }

        /// <summary>
        /// Creates new section.
        /// </summary>
        /// <param name="name">The name of the new section.</param>
        public void CreateSection(string name)
        {
            this.CreateSection(name, false);
        }

        /// <summary>
        /// Deletes the specified section.
        /// </summary>
        /// <param name="name">The name of the section to be deleted.</param>
        public void DeleteSection(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (!DBConfiguration.SectionNameIsValid(name))
            {
                throw new ArgumentException(Resources.invalidDatabaseSectionName, "name");
            }

            lock (sectionDictionary)
            {
                if (sectionDictionary.ContainsKey(name))
                {
                    // Deleting only marks the section; its file is removed and its entry dropped
                    // on the next Save.
                    sectionDictionary[name].Delete();
                }
            }
        }

        /// <summary>
        /// Renames the section.
        /// </summary>
        /// <param name="name">The name of the section to be renamed.</param>
        /// <param name="newName">The new name of the section.</param>
        public void RenameSection(string name, string newName)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (newName == null)
            {
                throw new ArgumentNullException("newName");
            }

            if (!DBConfiguration.SectionNameIsValid(newName))
            {
                throw new ArgumentException(Resources.invalidDatabaseSectionName, "newName");
            }

            Section section;
            Section newSection;

            lock (sectionDictionary)
            {
                if (!sectionDictionary.TryGetValue(name, out section))
                {
                    throw new SectionNotFoundException(
                        string.Format(
                        CultureInfo.InvariantCulture,
                        Resources.sectionNotInDatabase,
                        name));
                }

                // Any existing entry blocks the rename, including a deleted one that has not yet
                // been saved away.
                if (sectionDictionary.ContainsKey(newName))
                {
                    throw new SectionAlreadyExistsException(
                        string.Format(
                        CultureInfo.InvariantCulture,
                        Resources.sectionAlreadyExists,
                        newName));
                }

                // Create a copy with the new name
                sectionDictionary.Remove(name);
                section.Name = newName;
                section.Modified = true;
                sectionDictionary.Add(newName, section);
                section.Handler.RenameState(newName);

                // Mark the old section as deleted
                newSection = new Section(this, name);
                // A deleted placeholder stays under the old name so the next Save deletes the old
                // file, while the renamed section, marked modified, is written under its new name.
                sectionDictionary[name] = newSection;
                newSection.Delete();
            }
        }

        /// <summary>
        /// Gets the item names of the specified section.
        /// </summary>
        /// <param name="sectionName">Name of the section.</param>
        /// <returns>A collection of item identifications.</returns>
        public Collection<ItemIdentification> GetItemNames(string sectionName)
        {
            Section section;
            if (!sectionDictionary.TryGetValue(sectionName, out section))
            {
                throw new SectionNotFoundException(
                    string.Format(
                    CultureInfo.InvariantCulture,
                    Resources.sectionNotInDatabase,
                    sectionName));
            }

            Collection<ItemIdentification> idArray = new Collection<ItemIdentification>();

            ItemIdentification id;
            foreach (Item item in section.Items)
            {
                id = new ItemIdentification();
                id.ItemName = item.Name;
                id.Autogenerated = item.AutoGenerated;

                // An item of none of these types keeps the default ItemType.
                if (item is LocationItem)
                    id.ItemType = ItemType.Location;
                else if (item is PathItem)
                    id.ItemType = ItemType.Path;
                else if (item is RegionItem)
                    id.ItemType = ItemType.Region;
                else if (item is SettingsItem)
                    id.ItemType = ItemType.Speed;
                else if (item is InterpolationItem)
                    id.ItemType = ItemType.Interpolation;
                else if (item is ExtrapolationItem)
                    id.ItemType = ItemType.Extrapolation;

                idArray.Add(id);
            }

            return idArray;
        }

        /// <summary>
        /// Creates new item. Should not be used for temporary items.
        /// </summary>
        /// <param name="newItem">The new item.</param>
        public void CreateItem(Item newItem)
        {
            if (newItem == null)
            {
                throw new ArgumentNullException("newItem");
            }

            if (!newItem.IsValid)
            {
                throw new InvalidItemDataException(Resources.invalidItemData);
            }

            this.AddItem(newItem.FullName, newItem, false);
        }

        /// <summary>
        /// Deletes the specified item.
        /// </summary>
        /// <param name="name">The name of the item to be deleted.</param>
        public void DeleteItem(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (!DBConfiguration.FullNameIsValid(name))
            {
                throw new ArgumentException(Resources.invalidDatabaseItemName, "name");
            }

            string sectionName = DBConfiguration.SectionName(name);
            string itemName = DBConfiguration.ItemName(name);

            Section section;
            Item item;
            lock (sectionDictionary)
            {
                if (!sectionDictionary.ContainsKey(sectionName))
                {
                    throw new SectionNotFoundException(
                        string.Format(
                        CultureInfo.InvariantCulture,
                        Resources.sectionNotInDatabase,
                        sectionName));
                }

                section = sectionDictionary[sectionName];
                if (!section.ItemDictionary.ContainsKey(itemName))
                {
                    // When items are deleted recursively
                    // it is possible that this item is not
                    // found but it does not cause a problem.
                    return;
                }

                item = section.ItemDictionary[itemName];
                section.ItemDictionary.Remove(itemName);
                if (!item.AutoGenerated)
                {
                    section.Modified = true;
                }
            }
        }

        /// <summary>
        /// Moves an item from a section to another one.
        /// </summary>
        /// <param name="name">The name of the item to be moved.</param>
        /// <param name="newName">The new name of the item (new section).</param>
        public void MoveItem(string name, string newName)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (!DBConfiguration.FullNameIsValid(name))
            {
                throw new ArgumentException(Resources.invalidDatabaseItemName, "name");
            }

            if (newName == null)
            {
                throw new ArgumentNullException("newName");
            }

            if (!DBConfiguration.FullNameIsValid(newName))
            {
                throw new ArgumentException(Resources.invalidDatabaseItemName, "newName");
            }

            Item item;

            lock (sectionDictionary)
            {
                // GetItem returns a clone, and the clone is what gets added under the new name.
                item = this.GetItem(name);
                if (item == null)
                {
                    throw new ItemNotFoundException(
                        string.Format(
                        CultureInfo.InvariantCulture,
                        Resources.itemNotFound,
                        name));
                }

                if (name == newName)
                {
                    return;
                }

                try
                {
                    // The exception is rethrown with the full new name instead of the bare item
                    // name that AddItem puts in its message.
                    this.AddItem(newName, item, false);
                }
                catch (ItemAlreadyExistsException)
                {
                    throw new ItemAlreadyExistsException(
                        string.Format(
                        CultureInfo.InvariantCulture,
                        Resources.itemAlreadyExists,
                        newName));
                }

                // The original is removed only after the copy has been added, so a failed add
                // leaves the item where it was.
                this.DeleteItem(name);
            }
        }

        /// <summary>
        /// Gets the item with the given name and type from the database.
        /// </summary>
        /// <param name="itemName">
        ///   Name of the item.
        /// </param>
        /// <param name="type">The type.</param>
        /// <returns>
        /// The item with the given name and type if found otherwise,
        /// null.
        /// </returns>
        public Item GetItem(string itemName, ItemType type)
        {
            // The "as" casts return null when the stored item has another type, so a wrong type
            // gives null rather than an exception.
            Item item = this.GetItem(itemName);
            switch (type)
            {
                case ItemType.Location:
                    item = item as LocationItem;
                    break;
                case ItemType.Interpolation:
                    item = item as InterpolationItem;
                    break;
                case ItemType.Speed:
                    item = item as SettingsItem;
                    break;
                case ItemType.Path:
                    item = item as PathItem;
                    break;
                case ItemType.Region:
                    item = item as RegionItem;
                    break;
                case ItemType.Extrapolation:
                    item = item as ExtrapolationItem;
                    break;
                default:
                    break;
            }

            return item;
        }

        /// <summary>
        /// Updates the specified item.
        /// </summary>
        /// <param name="updatedItem">The item to be updated.</param>
        public void UpdateItem(Item updatedItem)
        {
            if (updatedItem == null)
            {
                throw new ArgumentNullException("updatedItem");
            }

            if (!updatedItem.IsValid)
            {
                throw new InvalidItemDataException(Resources.invalidItemData);
            }

            if (string.IsNullOrEmpty(updatedItem.Name))
            {
                throw new ArgumentException(Resources.invalidDatabaseItemName, "updatedItem");
            }

            string sectionName = updatedItem.SectionName;
            string itemName = updatedItem.Name;

            Section section;
            lock (sectionDictionary)
            {
                if (!sectionDictionary.ContainsKey(sectionName))
                {
                    throw new SectionNotFoundException(
                        string.Format(
                        CultureInfo.InvariantCulture,
                        Resources.sectionNotInDatabase,
                        sectionName));
                }

                section = sectionDictionary[sectionName];
                if (!section.ItemDictionary.ContainsKey(itemName))
                {
                    throw new ItemNotFoundException(
                        string.Format(
                        CultureInfo.InvariantCulture,
                        Resources.itemNotFound,
                        updatedItem.FullName));
                }

                // The item must already exist: unlike AddItem, this method never creates an item
                // and keeps the name the item carries.
                section.ItemDictionary.Remove(itemName);
                updatedItem.Section = section;
                updatedItem.Modified = true;
                section.ItemDictionary[itemName] = updatedItem;
            }
        }

        /// <summary>
        /// Interpolates the specified section in its entirety
        /// </summary>
        /// <param name="sectionName">Name of the section</param>
        public void Interpolate(string sectionName)
        {
            if (sectionName == null)
            {
                throw new ArgumentNullException("sectionName");
            }

            if (!DBConfiguration.SectionNameIsValid(sectionName))
            {
                throw new ArgumentException(Resources.invalidDatabaseSectionName, "sectionName");
            }

            lock (sectionDictionary)
            {
                if (sectionDictionary.ContainsKey(sectionName) && !sectionDictionary[sectionName].Deleted)
                {
                    // The graph is invalidated before interpolating, since interpolation changes
                    // the items its nodes are built from.
                    this.InvalidatePlannerGraph();
                    try
                    {
                        sectionDictionary[sectionName].Interpolate();
                    }
                    catch
                    {
                        throw;
                    }
                }
                else
                {
                    throw new SectionNotFoundException(
                        string.Format(
                        CultureInfo.InvariantCulture,
                        Resources.sectionNotInDatabase,
                        sectionName));
                }
            }
        }

        /// <summary>
        /// Interpolates all the sections of the database in its entirety
        /// </summary>
        public void Interpolate()
        {
            lock (sectionDictionary)
            {
                this.InvalidatePlannerGraph();
                try
                {
                    // Only sections that are not deleted are interpolated; an exception stops the
                    // loop, leaving the sections already done updated.
                    foreach (Section section in Sections)
                    {
                        section.Interpolate();
                    }
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Gets the state element by name.
        /// </summary>
        /// <param name="name">Name of the element to be retrieved.</param>
        /// <returns>A deep clone of stored element object if found.</returns>
        public StateElement GetStateElement(string name)
        {
            return this.runtimeState.GetStateElement(name);
        }

        /// <summary>
        /// Sets the state element. If the element exists, its value is updated
        /// otherwise a new element is created in the lookup table.
        /// </summary>
        /// <param name="name">Name of the state element to be set.</param>
        /// <param name="value">The element value.</param>
        public void SetStateElement(string name, object value)
        {
            this.runtimeState.SetStateElement(name, value);
        }

        /// <summary>
        /// Gets the state element names.
        /// </summary>
        /// <returns>Existing state element names.</returns>
        public Collection<string> GetStateElementNames()
        {
            return this.runtimeState.GetStateElementNames();
        }

        /// <summary>
        /// Flushes the state element upon which the client application
        /// decides to access the database file from multiple processes.
        /// </summary>
        public void FlushState()
        {
            this.runtimeState.Flush();
        }
    }
}
