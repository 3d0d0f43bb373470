using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Xml.Serialization;

namespace Brimerel.Automation.Motion.Framework
{
    /// <summary>
    /// Maintains and persists the list of control systems with which this system knows how
    /// to communicate.
    /// </summary>
    /// <remarks>
    /// This class is not thread safe and the objects it manages are not thread safe.
    /// </remarks>
    public class ControlSystemList
    {
        private string listFileName;

        private Collection<ControlSystemInfo> controlSystemInfoCollection = new Collection<ControlSystemInfo>();

        private bool modified;

        /// <summary>
        /// Gets or sets the filename containing the information in this list.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="value"/> is <c>null</c>.
        /// </exception>
        public string ListFileName
        {
            get { return listFileName; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value");
                }

                listFileName = value;
            }
        }

        /// <summary>
        /// Gets or sets the collection of control system information.
        /// </summary>
        /// <value>The control system collection.</value>
        public Collection<ControlSystemInfo> ControlSystemInfoCollection
        {
            get { return controlSystemInfoCollection; }
            private set { controlSystemInfoCollection = value; }
        }

        /// <summary>Gets a value indicating whether the list has been modified.</summary>
        /// <value><c>True</c> if the list has been modified; otherwise, <c>false</c>.</value>
        /// <remarks>
        /// This checks, and perhaps resets, the modified status of each control system.
        /// </remarks>
        public bool Modified
        {
            get
            {
                // Once the list is marked modified it stays so until Load or Save resets it,
                // without rechecking the entries.
                if (modified)
                {
                    return true;
                }

                foreach (ControlSystemInfo controlSystemInfo in ControlSystemInfoCollection)
                {
                    // Side effect may occur.
                    if (controlSystemInfo.Modified)
                    {
                        modified = true;
                        break;
                    }
                }

                return modified;
            }

            private set { modified = value; }
        }

        /// <summary>
        /// Gets an instance of a stored <see cref="ControlSystemInfo"/> by the name of the control
        /// system.
        /// </summary>
        /// <param name="name">A control system name.</param>
        /// <returns>
        /// The ControlSystemInfo corresponding to name; or <c>null</c> if none exists.
        /// </returns>
        public ControlSystemInfo GetControlSystemInfoByName(string name)
        {
            foreach (ControlSystemInfo controlSystemInfo in ControlSystemInfoCollection)
            {
                // The comparison is ordinal and case-sensitive; the first match wins if names
                // repeat.
                if (controlSystemInfo.Name == name)
                {
                    return controlSystemInfo;
                }
            }

            return null;
        }

        /// <summary>
        /// Deletes an instance of a stored <see cref="ControlSystemInfo"/> by the name of the control
        /// system.
        /// </summary>
        /// <param name="name">A control system name.</param>
        public void DeleteControlSystemInfoByName(string name)
        {
            for (int i = 0; i < ControlSystemInfoCollection.Count; i++)
            {
                if (ControlSystemInfoCollection[i].Name == name)
                {
                    ControlSystemInfoCollection.RemoveAt(i);
                    Modified = true;
                    return;
                }
            }

            // A missing name throws rather than returning quietly, unlike the lookup, which
            // returns null.
            throw new KeyNotFoundException();
        }

        /// <summary>
        /// Loads the <see cref="ControlSystemInfo"/> list from the file specified by the
        /// ControlSystemListFileName property.
        /// </summary>
        /// <remarks>
        /// Calling this method fills the ControlSystemList and resets the Modified property.
        /// If the file is not found, an empty list is loaded with one <see cref="ControlSystemInfo"/>
        /// instance enserting the presence of a local system; if an entry is present, it is coerced
        /// to have the properties for local availability.
        /// </remarks>
        public void Load()
        {
            if (string.IsNullOrEmpty(ListFileName))
            {
                throw new InvalidOperationException("ListFileName is invalid.");
            }

            Collection<ControlSystemInfo> controlSystems = new Collection<ControlSystemInfo>();

            XmlSerializer x = new XmlSerializer(controlSystems.GetType());

            FileInfo fileInfo = new FileInfo(listFileName);
            // A missing or zero-length file leaves the list empty instead of failing
            // deserialization on empty input.
            if (fileInfo.Exists && (fileInfo.Length > 0))
            {
                using (FileStream fs = new FileStream(ListFileName, FileMode.Open, FileAccess.Read))
                {
                    controlSystems = (Collection<ControlSystemInfo>)x.Deserialize(fs);
                }
            }

            // Make sure there is an entry for the local system, and that it has the correct properties
            // as well as those returned by CreateLocal; this is to protect against a missing entry
            // in the configuration file, an uninitialized instance, or simply invalid values for
            // properties of the local system.
            bool localSystemFound = false;
            foreach (ControlSystemInfo controlSystemInfo in controlSystems)
            {
                // Entries from the file start as unmodified, so the forced local-system values
                // below do not count as changes.
                controlSystemInfo.Modified = false;
                if (controlSystemInfo.SystemType == ControlSystemType.Local)
                {
                    // Every Local entry, not just the first, is forced to loopback and available,
                    // whatever the file held.
                    controlSystemInfo.NetworkAddress = IPAddress.Loopback;
                    controlSystemInfo.Available = true;
                    localSystemFound = true;
                }
            }

            if (!localSystemFound)
            {
                // Cannot modify the collection in the loop above!
                ControlSystemInfo newControlSystemInfo = ControlSystemInfo.LocalSystem;
                newControlSystemInfo.Modified = false;
                newControlSystemInfo.Available = true;
                controlSystems.Add(newControlSystemInfo);
            }

            Modified = false;

            // The new collection replaces the old only after it is complete, so a deserialization
            // failure leaves the previous list in place.
            ControlSystemInfoCollection = controlSystems;
        }

        /// <summary>
        /// Save the <see cref="ControlSystemInfo"/> list to the file specified by the
        /// ListFileName property.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// ListFileName is <c>null</c>, empty, or refers to a non-existent directory.
        /// </exception>
        public void Save()
        {
            if (string.IsNullOrEmpty(listFileName))
            {
                throw new InvalidOperationException("ListFileName is invalid.");
            }

            XmlSerializer x = new XmlSerializer(controlSystemInfoCollection.GetType());

            // StreamWriter overwrites the file; a missing directory makes this throw.
            using (TextWriter writer = new StreamWriter(listFileName))
            {
                x.Serialize(writer, controlSystemInfoCollection);
            }

            // Entry flags are cleared only after a successful write, so a failed save keeps the
            // list marked modified.
            foreach (ControlSystemInfo f in ControlSystemInfoCollection)
            {
                f.Modified = false;
            }

            Modified = false;
        }

        /// <summary>Find out if the control systems in the list are now available.</summary>
        public void ScanForAvailability()
        {
            foreach (ControlSystemInfo c in controlSystemInfoCollection)
            {
                c.ScanForAvailability();
            }
        }

        /// <summary>
        /// Initializes an instance of this class.
        /// </summary>
        /// <param name="listFileName">The name of a file containing the list of control systems.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The parameter <paramref name="listFileName"/> is <c>null</c> or empty.
        /// </exception>
        /// <remarks>To load the control system list, call Load.<br/>
        /// Any changes by calling methods must be explictly saved, with Save.</remarks>
        public ControlSystemList(string listFileName)
        {
            if (string.IsNullOrEmpty(listFileName))
            {
                throw new ArgumentNullException("listFileName");
            }

            this.listFileName = listFileName;
        }

        /// <summary>Initializes an instance of this class.</summary>
        /// <remarks>Assumes the LocalSystemListFileName is to be used. This file is the one
        /// distributed with the software and installed in a writeable portion of the system.<br/>
        /// To load the local control system list, call Load, which will fill the empty list.<br/>
        /// Any changes by calling methods must be explictly saved, with Save.</remarks>
        public ControlSystemList()
            : this(Paths.LocalControlSystemListFilePath)
        {
        }
    }
}
