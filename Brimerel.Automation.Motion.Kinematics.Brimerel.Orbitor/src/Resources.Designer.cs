namespace Brimerel.Automation.Motion.Kinematics.Brimerel.Orbitor {
    
    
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Brimerel.Automation.Motion.Kinematics.Brimerel.Orbitor.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The pose string is not valid; this arm supports only the empty pose..
        /// </summary>
        internal static string invalidPoseString {
            get {
                return ResourceManager.GetString("invalidPoseString", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Internal kinematics error: the arm cannot reach an orientation tilted about the X or Y axis..
        /// </summary>
        internal static string internalKinematicsError {
            get {
                return ResourceManager.GetString("internalKinematicsError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Only a vertical (Z) offset without rotation can be applied to a joint location..
        /// </summary>
        internal static string invalidTransformOnJointLocation {
            get {
                return ResourceManager.GetString("invalidTransformOnJointLocation", resourceCulture);
            }
        }
    }
}
