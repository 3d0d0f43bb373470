namespace Brimerel.Automation.Motion.Framework.Forms.Controls {
    
    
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brimerel.Automation.Motion.Framework.Forms.Controls.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete section '{0}' and every item in it?.
        /// </summary>
        internal static string confirmDeleteSection {
            get {
                return ResourceManager.GetString("confirmDeleteSection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete Section {0}.
        /// </summary>
        internal static string deleteSectionTitle {
            get {
                return ResourceManager.GetString("deleteSectionTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to delete the section: {0}.
        /// </summary>
        internal static string unableToDeleteSection {
            get {
                return ResourceManager.GetString("unableToDeleteSection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to mark the locations: {0}.
        /// </summary>
        internal static string unableToMarkLocations {
            get {
                return ResourceManager.GetString("unableToMarkLocations", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to recalculate the derived locations: {0}.
        /// </summary>
        internal static string unableToRecalculateSection {
            get {
                return ResourceManager.GetString("unableToRecalculateSection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete item '{0}'?.
        /// </summary>
        internal static string confirmDeleteItem {
            get {
                return ResourceManager.GetString("confirmDeleteItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete {0}.
        /// </summary>
        internal static string deleteItemTitle {
            get {
                return ResourceManager.GetString("deleteItemTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to delete the item: {0}.
        /// </summary>
        internal static string unableToDeleteItem {
            get {
                return ResourceManager.GetString("unableToDeleteItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid section name. A section name must start with a letter or '_' and contain only letters, digits, '_' and '.'..
        /// </summary>
        internal static string invalidSectionName {
            get {
                return ResourceManager.GetString("invalidSectionName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to create the section: {0}.
        /// </summary>
        internal static string unableToCreateSection {
            get {
                return ResourceManager.GetString("unableToCreateSection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid item name. An item name must start with a letter or '_' and contain only letters, digits and '_', optionally followed by '.name' parts or '[number]' indices..
        /// </summary>
        internal static string invalidItemName {
            get {
                return ResourceManager.GetString("invalidItemName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to create the item: {0}.
        /// </summary>
        internal static string unableToCreateItem {
            get {
                return ResourceManager.GetString("unableToCreateItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to rename: {0}.
        /// </summary>
        internal static string unableToRenameItem {
            get {
                return ResourceManager.GetString("unableToRenameItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to mark the location: {0}.
        /// </summary>
        internal static string unableToMarkLocation {
            get {
                return ResourceManager.GetString("unableToMarkLocation", resourceCulture);
            }
        }
    }
}
