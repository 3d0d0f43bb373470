using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;

using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework
{
    /// <summary>Provides services for SmartMovers.</summary>
    public static class SmartMoverFactory
    {
        /// <summary>
        /// Determines whether a mover is available and connected (locked).
        /// </summary>
        /// <param name="moverName">The mover name.</param>
        /// <returns><c>true</c> if the mover is connected, <c>false</c> otherwise.</returns>
        [Obsolete("Use IsMoverConnected(SmartMoverInfo) instead.")]
        public static bool IsMoverConnected(string moverName)
        {
            // Same check as the SmartMoverInfo overload, keyed on the raw name.
            Mutex testMutex = new Mutex(false, "M_" + moverName, out bool createdNew);
            testMutex.Close();
            return !createdNew;
        }

        /// <summary>
        /// Determines whether a mover is available and connected (locked).
        /// </summary>
        /// <param name="moverInfo">Mover information.</param>
        /// <returns><c>true</c> if the mover is connected, <c>false</c> otherwise.</returns>
        public static bool IsMoverConnected(SmartMoverInfo moverInfo)
        {
            if (moverInfo == null)
            {
                throw new ArgumentNullException("moverInfo");
            }

            // The named mutex is the connection marker: if it already exists, another holder has
            // the mover locked. Opening it with initiallyOwned false and closing at once leaves
            // the lock untouched.
            Mutex testMutex = new Mutex(false, "M_" + moverInfo.Name, out bool createdNew);
            testMutex.Close();
            // createdNew true means no one held the name, so the mover is not connected; for
            // example, no holder of "M_Arm1" gives false.
            return !createdNew;
        }

        /// <summary>
        /// Creates a SmartMover object.
        /// </summary>
        /// <param name="databasePath">The path to the mover database.</param>
        /// <returns>The created SmartMover object.</returns>
        /// <remarks>
        /// The filename of the platform configuration file is assumed to be the same as
        /// the default, and it is assumed to be located in databasePath. That is, it assumes
        /// that databasePath is the same as the DatabasePath property of the
        /// PlatformConfiguration object regardless of what this is set to.
        /// </remarks>
        [Obsolete("Use CreateMover(SmartMoverInfo) instead.")]
        public static ISmartMover CreateMover(string databasePath)
        {
            if (string.IsNullOrEmpty(databasePath))
            {
                // An empty string is rejected with ArgumentNullException as well, not only null.
                throw new ArgumentNullException("databasePath");
            }

            // The assumption is that the platform is accessible from this system at creation time.
            string platformConfigFileName = Path.Combine(databasePath, Paths.StandardConfigFileName);
            // The database path and the combined config path are passed as the relative paths,
            // with the local system as the target.
            return CreateMover(new SmartMoverInfo()
            {
                RelativeDatabasePath = databasePath,
                RelativePlatformConfigFileName = platformConfigFileName,
                SystemInfo = ControlSystemInfo.LocalSystem
            });
        }

        /// <summary>
        /// Creates a SmartMover object.
        /// </summary>
        /// <param name="databasePath">The path to the mover database.</param>
        /// <param name="configFileName">The filename of the platform configuration file.</param>
        /// <returns>The created SmartMover object.</returns>
        [Obsolete("Use CreateMover(SmartMoverInfo) instead.")]
        public static ISmartMover CreateMover(string databasePath, string configFileName)
        {
            if (string.IsNullOrEmpty(databasePath))
            {
                throw new ArgumentNullException("databasePath");
            }

            if (string.IsNullOrEmpty(configFileName))
            {
                throw new ArgumentNullException("configFileName");
            }

            // The assumption is that the platform is accessible from this system at creation time.
            return CreateMover(new SmartMoverInfo()
            {
                RelativeDatabasePath = databasePath,
                RelativePlatformConfigFileName = configFileName,
                SystemInfo = ControlSystemInfo.LocalSystem
            });
        }

        /// <summary>
        /// Creates a SmartMover object.
        /// </summary>
        /// <param name="moverInfo">Contains the platform configuration file relative
        /// path and the database relative directory.</param>
        /// <returns>The created SmartMover object.</returns>
        /// <remarks>
        /// The created instance is not a singleton.
        /// </remarks>
        public static ISmartMover CreateMover(SmartMoverInfo moverInfo)
        {
            if (moverInfo == null)
            {
                throw new ArgumentNullException("moverInfo");
            }

            // Call the handler for the control system.
            ISmartMover smartMover = moverInfo.SystemInfo.GetHandler().CreateMover(moverInfo);

            // Each call returns a new instance from the handler, so two calls give two movers for
            // the same info.
            return smartMover;
        }

        /// <summary>Gets the type of the platform configuration object.</summary>
        /// <param name="configFileName">The filename of the platform configuration file.</param>
        /// <returns>The type of the platform configuration object.</returns>
        public static Type GetConfigurationObjectType(string configFileName)
        {
            Type type = null;

            if (string.IsNullOrEmpty(configFileName))
            {
                throw new ArgumentNullException("configFileName");
            }

            // Checked before parsing so a missing file gives a clear message with its name instead
            // of a failure inside ExtractTypeNames.
            if (!File.Exists(configFileName))
            {
                throw new FileNotFoundException(string.Format(CultureInfo.InvariantCulture, Resources.moverConfigurationFileNotFound, configFileName));
            }

            // Ask the platform configuration file for the names of the
            // motion platform and configuration types (assemblies, namespaces, class).
            PlatformConfiguration.ExtractTypeNames(
                configFileName,
                out string moverModuleName,
                out string moverTypeName,
                out string databaseModuleName,
                out string databaseTypeName,
                out string platformModuleName,
                out string platformTypeName);

            // Figure out the full URN of the PlatformConfiguration object.
            // We can safely assume the object is derived from PlatformConfiguration.
            // Although the type was gotten from reflection, we can be sure the file
            // is not corrupt because it was used to create the platform, or the platform
            // would be null.
            Assembly platformAssembly = Paths.LoadMoverRelatedAssembly(platformModuleName);

            try
            {
                // The namespace and type name are joined with a dot to form the full type name; if
                // the type is missing, p is null and the next line throws.
                Type p = platformAssembly.GetType(platformModuleName + "." + platformTypeName);
                // The property declared on the platform type itself is tried first, so a
                // redeclared Configuration with a more derived type wins over an inherited one.
                PropertyInfo pi = p.GetProperty("Configuration", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
                if (pi == null)
                {
                    // Falls back to an inherited Configuration property when the type declares
                    // none of its own.
                    pi = p.GetProperty("Configuration", BindingFlags.Instance | BindingFlags.Public);
                }

                if (pi != null)
                {
                    type = pi.PropertyType;
                }
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, so the caller sees the original stack.
                throw;
            }

            // If the configuration type cannot be determined from the motion
            // platform, use the base type.
            if (type == null)
            {
                // With no Configuration property found, the base configuration type is returned
                // rather than null.
                type = typeof(PlatformConfiguration);
            }

            return type;
        }
    }
}
