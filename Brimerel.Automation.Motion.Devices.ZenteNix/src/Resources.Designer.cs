namespace Brimerel.Automation.Motion.Devices.ZenteNix {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brimerel.Automation.Motion.Devices.ZenteNix.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The reply packet checksum is wrong..
        /// </summary>
        internal static string ChecksumError {
            get {
                return ResourceManager.GetString("ChecksumError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The reply packet header is invalid..
        /// </summary>
        internal static string InvalidPacketHeader {
            get {
                return ResourceManager.GetString("InvalidPacketHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to read from the serial port..
        /// </summary>
        internal static string RxIOError {
            get {
                return ResourceManager.GetString("RxIOError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The reply packet sequence number is wrong..
        /// </summary>
        internal static string SequenceError {
            get {
                return ResourceManager.GetString("SequenceError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to open the serial port..
        /// </summary>
        internal static string SerialPortOpenError {
            get {
                return ResourceManager.GetString("SerialPortOpenError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The module did not reply in time..
        /// </summary>
        internal static string TimedOut {
            get {
                return ResourceManager.GetString("TimedOut", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to write to the serial port..
        /// </summary>
        internal static string TxIOError {
            get {
                return ResourceManager.GetString("TxIOError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The reply packet came from the wrong address..
        /// </summary>
        internal static string WrongPacketAddress {
            get {
                return ResourceManager.GetString("WrongPacketAddress", resourceCulture);
            }
        }
    }
}
