/*
 * Resolves the framework's data, log and install directories and the list-file paths built on
 * them, and loads framework assemblies by name. Each directory comes first from an environment
 * variable and otherwise from a platform-specific default, then is cached in a static field so
 * later reads skip the lookup. The list-file paths depend on LocalMoverRootDirectory, and
 * LoadMoverRelatedAssembly falls back to InstallDirectory when a normal load cannot find the file.
 * MissingControlSystemHandler is a placeholder handler that reports its control system as
 * unusable.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Reflection;

namespace Brimerel.Automation.Motion.Framework {
    public static class Paths {

        /// <summary>
        /// Read with Registry.GetValue, which returns null when this key is absent and returns the
        /// empty-string default when the value is absent.
        /// </summary>
        private const string InstallDirectoryKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Brimerel Scientific\MoverFramework";
        private const string InstallDirectoryName = "InstallPath";
        private static string localMoverRootDirectory;
        private static string localMoverLogDirectory;
        private static string installDirectory;

        public static string LocalMoverRootDirectory {
            get {
                // The cache counts as unset while null or empty, so the environment variable and
                // the defaults are checked again on each read until a non-empty path is found.
                if(String.IsNullOrEmpty(localMoverRootDirectory))
                    localMoverRootDirectory = Environment.GetEnvironmentVariable("MOVER_DATABASE_PATH");
                if(String.IsNullOrEmpty(localMoverRootDirectory)) {
                    // For compatibility with existing code, we need to look to the local info in these
                    // hard-wired directories.
                    string commonAppData;
                    OperatingSystem os = Environment.OSVersion;
                    if (os.Platform == PlatformID.Unix) {
                        commonAppData = "/dim4/Config";
                    } else if (os.Platform == PlatformID.Win32NT) {
                        // A major version above 5 selects the shared Public Documents tree; e.g. a
                        // Personal folder of C:\Users\x\Documents climbs two levels to C:\Users,
                        // giving C:\Users\Public\Documents\Brimerel Scientific\Mover Framework.
                        if (os.Version.Major > 5)
                        {
                            commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                            commonAppData = Path.GetDirectoryName(Path.GetDirectoryName(commonAppData));
                            commonAppData = Path.Combine(commonAppData, "Public");
                            commonAppData = Path.Combine(commonAppData, "Documents");
                            commonAppData = Path.Combine(commonAppData, "Brimerel Scientific");
                            commonAppData = Path.Combine(commonAppData, "Mover Framework");
                        }
                        else
                        {
                            // If the common application data folder comes back empty,
                            // commonAppData stays empty and the final result is the relative path
                            // Movers.
                            commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                            if (!string.IsNullOrEmpty(commonAppData))
                            {
                                commonAppData = Path.Combine(commonAppData, "Brimerel");
                                commonAppData = Path.Combine(commonAppData, "Automation");
                            }
                        }
                    } else {
                        // Other platforms: use the root of the system directory.
                        string systemRoot = Environment.SystemDirectory;
                        // Climbs until GetDirectoryName returns null or empty, which happens at
                        // the root; e.g. C:\Windows\System32 becomes C:\Windows and then C:\.
                        while (!string.IsNullOrEmpty(Path.GetDirectoryName(systemRoot)))
                            systemRoot = Path.GetDirectoryName(systemRoot);
                        commonAppData = Path.Combine(systemRoot, "MoverFramework");
                    }
                    // Every default branch ends in a Movers subfolder, while a value taken from
                    // MOVER_DATABASE_PATH is used as given.
                    localMoverRootDirectory = Path.Combine(commonAppData, "Movers");
                }
                return localMoverRootDirectory;
            }
        }

        public static string LocalMoverLogDirectory
        {
            get {
                // Follows the same lazy rule as the root directory: MOVER_LOG_PATH wins, and the
                // defaults apply while the cache is null or empty.
                if (String.IsNullOrEmpty(localMoverLogDirectory))
                    localMoverLogDirectory = Environment.GetEnvironmentVariable("MOVER_LOG_PATH");
                if (String.IsNullOrEmpty(localMoverLogDirectory))
                {
                    // For compatibility with existing code, we need to look to the local info in these
                    // hard-wired directories.
                    string logAppData;
                    OperatingSystem os = Environment.OSVersion;
                    Version v = os.Version;
                    if (os.Platform == PlatformID.Win32NT)
                    {
                        logAppData = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        logAppData = Path.GetDirectoryName(Path.GetDirectoryName(logAppData));
                        // Here a major version of 5 or lower uses All Users instead of Public,
                        // both under the folder two levels above Personal.
                        if (v.Major > 5)
                            logAppData = Path.Combine(logAppData, "Public");
                        else
                            logAppData = Path.Combine(logAppData, "All Users");
                        logAppData = Path.Combine(logAppData, "Documents");
                        logAppData = Path.Combine(logAppData, "Brimerel Scientific");
                        logAppData = Path.Combine(logAppData, "Mover Framework");
                    }
                    else if (os.Platform == PlatformID.Unix)
                        logAppData = "/dim4";
                    else
                    {
                        // Other platforms: use the root of the system directory.
                        string systemRoot = Environment.SystemDirectory;
                        while (!string.IsNullOrEmpty(Path.GetDirectoryName(systemRoot)))
                            systemRoot = Path.GetDirectoryName(systemRoot);
                        logAppData = Path.Combine(systemRoot, "MoverFramework");
                    }
                    // Only the parent folder is created here, before Log is joined onto it;
                    // nothing is created when MOVER_LOG_PATH supplies the value.
                    if (!Directory.Exists(logAppData))
                        Directory.CreateDirectory(logAppData);
                    localMoverLogDirectory = Path.Combine(logAppData, "Log");
                }
                return localMoverLogDirectory;
            }
        }

        public static string InstallDirectory {
            get {
                // Unlike the other two caches, this one is tested only for null, so an empty
                // string from the environment variable or the registry is kept and returned.
                if (installDirectory == null) {
                    installDirectory = Environment.GetEnvironmentVariable("MOVER_INSTALL_PATH");
                }
                if (installDirectory == null) {
                    OperatingSystem os = Environment.OSVersion;
                    if (os.Platform == PlatformID.Win32NT) {
                        object dir = Registry.GetValue(InstallDirectoryKey, InstallDirectoryName, string.Empty);
                        // A missing registry key yields null, which leaves the cache unset so the
                        // next read queries again; a missing value yields an empty string.
                        installDirectory = dir as String;
                    } else if (os.Platform == PlatformID.Unix) {
                        installDirectory = "/dim4/dotNet";
                    } else {
                        installDirectory = "";
                    }
                }
                return installDirectory;
            }
        }

        public static string StandardConfigFileName {
            get {
                return "Mover.cfg";
            }
        }

        public static string StandardMoverListFileName {
            get {
                return "MoverList.xml";
            }
        }

        public static string StandardControlSystemListFileName {
            get {
                return "ControlSystemList.xml";
            }
        }

        public static string LocalMoverListFilePath {
            get {
                // Stays null or empty when the root directory is, instead of being combined with
                // the file name.
                string rv = LocalMoverRootDirectory;
                if (!string.IsNullOrEmpty(rv))
                    rv = Path.Combine(rv, StandardMoverListFileName);
                return rv;
            }
        }

        public static string LocalControlSystemListFilePath {
            get {
                string rv = LocalMoverRootDirectory;
                if (!string.IsNullOrEmpty(rv))
                    rv = Path.Combine(rv, StandardControlSystemListFileName);
                return rv;
            }
        }

        /// <summary>
        /// Load the specified mover-related assembly.
        /// </summary>
        /// <param name="moduleName">The name of the module to load; no ".dll" extension is required.</param>
        /// <returns>The loaded assembly.</returns>
        public static Assembly LoadMoverRelatedAssembly(string moduleName)
        {
            // Compares simple assembly names, so a request for this framework's own module returns
            // the executing assembly without loading anything.
            string ourName = Assembly.GetExecutingAssembly().GetName().Name;
            Assembly rv = null;
            if (ourName == moduleName)
                rv = Assembly.GetExecutingAssembly();
            else
            {
                try
                {
                    // Load resolves the name through the normal probing rules; only
                    // FileNotFoundException triggers the install-directory fallback, and other
                    // failures propagate.
                    rv = Assembly.Load(moduleName);
                }
                catch (FileNotFoundException)
                {
                    if (!string.IsNullOrEmpty(InstallDirectory))
                    {
                        // The .dll extension is appended, e.g. Foo becomes
                        // InstallDirectory\Foo.dll; when no install directory is known, the
                        // original exception is rethrown.
                        rv = Assembly.LoadFrom(Path.Combine(InstallDirectory, moduleName + ".dll"));
                    }
                    else
                        throw;
                }
            }
            return rv;
        }
    }

    /// <summary>
    /// Stands in for a control system whose support files cannot be loaded: creating a mover always
    /// throws, and status updates mark it unavailable, unconfigurable and unconnectable.
    /// </summary>
    class MissingControlSystemHandler : IControlSystemHandler {
        public ISmartMover CreateMover(SmartMoverInfo info) {
            throw new InvalidOperationException(Resources.moverSupportFilesMissing);
        }

        public void UpdateControlSystemStatus(ControlSystemInfo csi) {
            csi.Available = false;
            csi.Configurable = false;
            csi.Connectable = false;
        }
    }
}
