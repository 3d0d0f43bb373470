using System.Net;
using System.Xml.Serialization;

namespace Brimerel.Automation.Motion.Framework
{
    /// <summary>
    /// Describes a control system on which movers run: an entry of ControlSystemList.xml.
    /// </summary>
    public class ControlSystemInfo
    {
        private string name;
        private ControlSystemType systemType;
        private IPAddress networkAddress;
        private string moverRootDirectory;
        private bool modified;

        /// <summary>Gets or sets the name of the control system.</summary>
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                Modified = true;
            }
        }

        /// <summary>Gets or sets the kind of control system.</summary>
        public ControlSystemType SystemType
        {
            get { return systemType; }
            set
            {
                systemType = value;
                Modified = true;
            }
        }

        /// <summary>Gets or sets the network address of the control system.</summary>
        [XmlIgnore]
        public IPAddress NetworkAddress
        {
            get { return networkAddress; }
            set { networkAddress = value; }
        }

        /// <summary>Gets or sets the network address as text, the form kept in the list file.</summary>
        [XmlElement("NetworkAddress")]
        public string NetworkAddressText
        {
            get { return networkAddress == null ? null : networkAddress.ToString(); }
            set { networkAddress = string.IsNullOrEmpty(value) ? null : IPAddress.Parse(value); }
        }

        /// <summary>Gets or sets the directory holding the mover list and the movers of this system.</summary>
        public string MoverRootDirectory
        {
            get { return moverRootDirectory; }
            set
            {
                moverRootDirectory = value;
                Modified = true;
            }
        }

        /// <summary>Gets or sets a value indicating whether the system is available.</summary>
        [XmlIgnore]
        public bool Available { get; set; }

        /// <summary>Gets or sets a value indicating whether the system can be configured.</summary>
        [XmlIgnore]
        public bool Configurable { get; set; }

        /// <summary>Gets or sets a value indicating whether movers on the system can be connected.</summary>
        [XmlIgnore]
        public bool Connectable { get; set; }

        /// <summary>Gets or sets a value indicating whether this entry changed since it was loaded or saved.</summary>
        [XmlIgnore]
        public bool Modified
        {
            get { return modified; }
            set { modified = value; }
        }

        /// <summary>
        /// Gets a new entry for the local system: loopback address, movers under
        /// <see cref="Paths.LocalMoverRootDirectory"/>.
        /// </summary>
        public static ControlSystemInfo LocalSystem
        {
            get
            {
                ControlSystemInfo local = new ControlSystemInfo();
                local.Name = "Local";
                local.SystemType = ControlSystemType.Local;
                local.NetworkAddress = IPAddress.Loopback;
                local.MoverRootDirectory = Paths.LocalMoverRootDirectory;
                return local;
            }
        }

        /// <summary>Updates Available, Configurable and Connectable through the handler of this system.</summary>
        public void ScanForAvailability()
        {
            GetHandler().UpdateControlSystemStatus(this);
        }

        /// <summary>
        /// Gets the handler of this kind of system. Only local systems are supported here; any other
        /// gets a handler that reports its support files as missing.
        /// </summary>
        /// <returns>The control system handler.</returns>
        public IControlSystemHandler GetHandler()
        {
            if (SystemType == ControlSystemType.Local)
            {
                return new LocalControlSystemHandler();
            }

            return new MissingControlSystemHandler();
        }
    }
}
