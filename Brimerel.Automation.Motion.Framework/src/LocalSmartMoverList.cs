using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Brimerel.Automation.Motion.Framework
{
    /// <summary>
    /// This class holds collection of SmartMoverInfo of all Smart Movers that are
    /// managed by an Axis Server on a SmartMover Host. The Axis Server creates an 
    /// instance of this class on the Axis Server startup through typical
    /// XML-serializing mechanism, and uses this collection to find the definition of a
    /// SmartMover by its name.
    /// </summary>
    public class LocalSmartMoverList
    {
        /// <summary>
        /// Specific instance of ControlSystemInfo that contains this LocalSmartMoverList.
        /// </summary>
        private ControlSystemInfo systemInfo;

        /// <summary>
        /// Gets the specific instance of ControlSystemInfo that contains this LocalSmartMoverList.
        /// </summary>
        public ControlSystemInfo SystemInfo
        {
            get { return systemInfo; }
        }

        /// <summary>
        /// SmartMoverInfo collection of all Smart Movers that are
        /// managed by an Axis Server.
        /// </summary>
        private Collection<SmartMoverInfo> smartMoverInfoCollection = new Collection<SmartMoverInfo>();

        /// <summary>
        /// Gets all Smart Movers’ SmartMoverInfo collection that are managed by an Axis Server.
        /// </summary>
        public Collection<SmartMoverInfo> SmartMoverInfoCollection
        {
            get { return smartMoverInfoCollection; }
            private set { smartMoverInfoCollection = value; }
        }

        /// <summary>
        /// Flag to mark the modification of SmartMoverInfoCollection: 
        /// remove/add some SmartMoverInfo member, or modify some SmartMoverInfo member’s value
        /// after loaded.
        /// </summary>
        private bool modified;

        /// <summary>
        /// Gets or sets the flag to mark the modification of this object.
        /// </summary>
        public bool Modified
        {
            get
            {
                if (modified)
                {
                    return true;
                }

                // A clear list flag does not mean nothing changed: any member whose own Modified
                // flag is set makes the whole list count as modified.
                foreach (SmartMoverInfo smartMoverInfo in SmartMoverInfoCollection)
                {
                    if (smartMoverInfo.Modified)
                    {
                        // The result is latched into the list flag, so it stays true even after
                        // the member's flag is cleared, until Load, Save or the setter resets it.
                        modified = true;
                        break;
                    }
                }

                return modified;
            }
            set { modified = value; }
        }

        /// <summary>
        /// Initializes a new instance of the LocalSmartMoverList class.
        /// </summary>
        /// <param name="systemInfo">The ControlSystemInfo that contains this object.</param>
        public LocalSmartMoverList(ControlSystemInfo systemInfo)
        {
            // An empty MoverRootDirectory is rejected here as well as a null systemInfo, and both
            // raise ArgumentNullException, because Load and Save cannot build a file path without
            // the directory.
            if (null == systemInfo || string.IsNullOrEmpty(systemInfo.MoverRootDirectory))
            {
                throw new ArgumentNullException("systemInfo");
            }
            
            this.systemInfo = systemInfo;
        }

        /// <summary>
        /// Initializes a new instance of the LocalSmartMoverList class.
        /// </summary>
        public LocalSmartMoverList() : this(ControlSystemInfo.LocalSystem)
        {
        }

        /// <summary>
        /// Gets a SmartMoverInfo by its name in all SmartMoverInfo that are managed by an Axis Server.
        /// </summary>
        /// <param name="name">Name of the SmartMover to search.</param>
        /// <returns>Returns an instance of SmartMoverInfo that are managed by an Axis Server.</returns>
        public SmartMoverInfo GetSmartMoverInfoByName(string name)
        {
            foreach (SmartMoverInfo smi in SmartMoverInfoCollection)
            {
                // Names are compared ordinally and case-sensitively; with duplicate names only the
                // first match is returned, and null is returned when there is no match.
                if (smi.Name == name)
                {
                    return smi;
                }
            }
            return null;
        }

        /// <summary>
        /// Deletes a SmartMoverInfo by its name.
        /// </summary>
        /// <param name="name">Name of the SmartMover to delete.</param>
        public void DeleteSmartMoverInfoByName(string name)
        {
            // Only the first entry with a matching name is removed. A name that is not found
            // throws KeyNotFoundException and leaves the Modified flag unchanged.
            for (int i = 0; i < SmartMoverInfoCollection.Count; i++)
            {
                if (SmartMoverInfoCollection[i].Name == name)
                {
                    SmartMoverInfoCollection.RemoveAt(i);
                    Modified = true;
                    return;
                }
            }
            throw new KeyNotFoundException();
        }

        /// <summary>
        /// Load all SmartMover descriptionss from the configuration file.
        /// </summary>
        public void Load()
        {
            
            if (string.IsNullOrEmpty(SystemInfo.MoverRootDirectory))
            {
                throw new InvalidOperationException("SystemInfo.MoverRootDirectory is invalid.");
            }

            string path = Path.Combine(SystemInfo.MoverRootDirectory,
                                       Framework.Paths.StandardMoverListFileName);

            Collection<SmartMoverInfo> moverInfoCollection = new Collection<SmartMoverInfo>();
            XmlSerializer serializer = new XmlSerializer(moverInfoCollection.GetType());

            FileInfo fileInfo = new FileInfo(path);
            // A missing or zero-length file yields an empty list rather than an error, so a host
            // with no mover list starts with no movers.
            if (fileInfo.Exists && fileInfo.Length > 0)
            {
                using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    // DTDs are refused and no resolver is set, so the settings file cannot pull in
                    // external entities or documents.
                    readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                    readerSettings.XmlResolver = null;
                    using (XmlReader xmlReader = XmlReader.Create(fileStream, readerSettings))
                    {
                        moverInfoCollection = (Collection<SmartMoverInfo>) serializer.Deserialize(xmlReader);
                    }
                }
            }

            // Deserialized entries do not know their owning system, so it is attached here; each
            // entry's flag is cleared because filling its properties during deserialization can
            // set it.
            foreach (SmartMoverInfo i in moverInfoCollection)
            {
                i.SystemInfo = SystemInfo;
                i.Modified = false;
            }

            // The list is swapped in only after parsing succeeds, so a deserialization exception
            // leaves the previously loaded list in place.
            SmartMoverInfoCollection = moverInfoCollection;
            Modified = false;
        }

        /// <summary>
        /// Save all SmartMover descriptions to configuration file.
        /// </summary>
        public void Save()
        {
            if (string.IsNullOrEmpty(SystemInfo.MoverRootDirectory))
            {
                throw new InvalidOperationException("SystemInfo.MoverRootDirectory is invalid.");
            }

            string path = Path.Combine(SystemInfo.MoverRootDirectory, Paths.StandardMoverListFileName);

            XmlSerializer serializer = new XmlSerializer(SmartMoverInfoCollection.GetType());
            // StreamWriter overwrites the file, writing UTF-8 without a byte order mark. The
            // modified flags are cleared only after Serialize returns, so a failed write leaves
            // them set.
            using (TextWriter xmlWriter = new StreamWriter(path))
            {
                serializer.Serialize(xmlWriter, SmartMoverInfoCollection);
            }

            foreach (SmartMoverInfo smi in SmartMoverInfoCollection)
            {
                smi.Modified = false;
            }
            Modified = false;
        }
    }
}
