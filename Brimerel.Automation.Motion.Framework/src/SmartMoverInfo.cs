using System;
using System.IO;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework
{
	/// <summary>
	/// Provides SmartMover information.
	/// </summary>
	public class SmartMoverInfo
	{
		#region private members

		private string moverName;
		private string description;
		private MoverCategory category;
		private string relativePlatformConfigFileName;
		private string iconName;
		private string maintenanceUtilityName;
		private string relativeDatabasePath;
		private string connectionString;
		private Collection<string> startupSets;
		private string emptyNest;

		private ControlSystemInfo systemInfo;

		/// <summary>
		/// flag set by config editor to indicate that a smartmover has been 
		/// changed since the last sync ui to db persistence event.
		/// </summary>
		private bool modified;

		#endregion

		#region private helpers

		/// <summary>
		/// Looks at the operating system and converts the separator character to the 
		/// appropriate character.  If Unix return forward slash.  Windows or anything
		/// else return back slash.
		/// </summary>
		/// <param name="s">string</param>
		/// <returns>new string</returns>
		private static string FixSeparators(string s)
		{
			// ok fix the slashes backslash for windows, forwardslash elsewhere
			if (Environment.OSVersion.Platform == PlatformID.Unix)
				s = s.Replace('\\', '/');
			else
				s = s.Replace('/', '\\');

			return s;
		}
		#endregion

		#region properties

		/// <summary>
		/// Get or set the name of the SmartMover without the system name.
		/// 
		/// Setting the name is not recommended since SmartMover instances can only be renamed
		/// in the ConfigEditor.  
		/// </summary>
		[XmlElement("Name")]
		public string MoverName
		{
			get { return moverName; }
			set
			{
				moverName = value;
				Modified = true;
			}
		}

		/// <summary>
		/// Get or set the name of the platform configuration file belonging to
		/// this Smart Mover relative to the Smart Mover base directory.
		/// 
		/// Assigning a relative path to this property will result in the event that
		/// the client process is located on the server to properly bind of the microplatform assembly.
		/// 
		/// If an absolute path is specified all bets are off!
		/// 
		/// This can only be changed in the ConfigEditor.  It is exposed publicly
		/// for other clients that we do not know about.
		/// </summary>
		[XmlElement("PlatformConfigFileName")]
		public string RelativePlatformConfigFileName
		{
			get
			{
				if (String.IsNullOrEmpty(relativePlatformConfigFileName))
				{
					// Without an explicit file, the standard config file inside the database
					// directory is used. RelativeDatabasePath must then be non-null for
					// Path.Combine.
					return Path.Combine(RelativeDatabasePath, Paths.StandardConfigFileName);
				}
				else
				{
					// Separators are normalised on every read, so the stored value keeps whatever
					// form was assigned.
					return FixSeparators(relativePlatformConfigFileName);
				}
			}
			set
			{
				relativePlatformConfigFileName = value;
				Modified = true;
			}
		}

		/// <summary>
		/// Name of the database controlled by this SmartMover
		/// 
		/// Assigning a relative path to this property will result in the event that
		/// the client process is located on the server to properly bind the database.
		/// 
		/// If an absolute path is specified all bets are off!
		/// 
		/// This, like the other members in SmartMoverInfo can only be changed by 
		/// the ConfigurationRepository.  It is exposed publicly for clients that
		/// we do not know about.
		/// </summary>
		[XmlElement("DatabasePath")]
		public string RelativeDatabasePath
		{
			// Separators are converted on read, so a stored path with '\\' resolves on Unix and
			// one with '/' resolves on Windows.
			get { return FixSeparators(relativeDatabasePath); }
			set
			{
				relativeDatabasePath = value;
				Modified = true;
			}
		}

		/// <summary>
		/// The fully qualified name, composed from the system name and the mover name
		/// (such as system1.robot1).  Setting it strips any system name prefix and
		/// sets the mover name.
		/// </summary>
		[XmlIgnore]
		public string Name
		{
			get
			{
				// Local systems or an unnamed system give the bare mover name. Otherwise the
				// result is "system.mover".
				if (SystemInfo == null || SystemInfo.SystemType == ControlSystemType.Local || String.IsNullOrEmpty(SystemInfo.Name))
					return MoverName;
				else
					return SystemInfo.Name + "." + MoverName;
			}
			set
			{
				// Only the text before the first dot is removed. "a.b.c" stores "b.c" as the mover
				// name.
				int dotIndex = value.IndexOf('.');
				if (dotIndex < 0)
				{
					MoverName = value;
				}
				else
				{
					MoverName = value.Substring(dotIndex + 1);
				}
				Modified = true;
			}
		}

		/// <summary>
		/// Get or set a description of the Smart Mover
		/// </summary>
		[DefaultValue("")]
		public string Description
		{
			get { return description; }
			set
			{
				description = value;
				Modified = true;
			}
		}

		/// <summary>
		/// Get or set user-defined category
		/// </summary>
		public MoverCategory Category
		{
			get { return category; }
			set
			{
				category = value;
				Modified = true;
			}
		}

		/// <summary>
		/// Get or set the name of the icon to associate with this Smart Mover
		/// 
		/// This must be the name of an icon located in Dev/Bin/[Debug|Release]/Icons
		/// </summary>
		[DefaultValue("Generic")]
		public string IconName
		{
			get
			{
				if (String.IsNullOrEmpty(iconName)) return "Generic";
				else return iconName;
			}
			set
			{
				iconName = value;
				Modified = true;
			}
		}

		/// <summary>
		/// Get or set the name of the maintenance utility to associate with this Smart Mover.
		/// The maintenance utility is a window that pops up on an instance of the mover's
		/// status window when its context menu is selected.  Right now this is specified but not supported.
		/// Descendants should use this to pass a SmartMover to their particular maintenance 
		/// utility upon construction.
		/// </summary>
		[DefaultValue("")]
		public string MaintenanceUtilityName
		{
			get { return maintenanceUtilityName; }
			set
			{
				maintenanceUtilityName = value;
				Modified = true;
			}
		}

		/// <summary>
		/// A read only name derived from the two other path components found in this class.
		/// </summary>
		[XmlIgnore]
		public string PlatformConfigFileName
		{
			get
			{
				// if the PlatformConfigFileName is rooted simply return that.
				if (Path.IsPathRooted(RelativePlatformConfigFileName))
				{
					return RelativePlatformConfigFileName;
				}
				else
				{
					if (SystemInfo == null || SystemInfo.SystemType == ControlSystemType.Local)
					{
						// Relative paths resolve against the local root unless a non-local system
						// supplies its own root. That remote root has its separators normalised
						// too.
						return Path.Combine(Paths.LocalMoverRootDirectory, RelativePlatformConfigFileName);
					}
					else
					{
						return Path.Combine(FixSeparators(SystemInfo.MoverRootDirectory), RelativePlatformConfigFileName);
					}

				}
			}
		}

		/// <summary>
		/// A read only name derived from the two other path components found in this class.
		/// </summary>
		[XmlIgnore]
		public string DatabasePath
		{
			get
			{
				// if the DatabasePath is rooted simply return that.
				if (Path.IsPathRooted(RelativeDatabasePath))
				{
					return RelativeDatabasePath;
				}
				else
				{
					if (SystemInfo == null || SystemInfo.SystemType == ControlSystemType.Local)
					{
						// Uses the same root selection as PlatformConfigFileName, so both files
						// resolve under the same mover directory.
						return Path.Combine(Paths.LocalMoverRootDirectory, RelativeDatabasePath);
					}
					else
					{
						return Path.Combine(FixSeparators(SystemInfo.MoverRootDirectory), RelativeDatabasePath);
					}

				}
			}
		}

		/// <summary>
		/// Get or set the connection string for the saramis database
		/// </summary>
		[DefaultValue("")]
		public string ConnectionString
		{
			get { return connectionString; }
			set
			{
				// the client will need to synchronize the config editor
				// into the database for this property to change.
				connectionString = value;
			}
		}

		/// <summary>
		/// Get the list of startup sets
		/// </summary>
		public Collection<string> StartupSets
		{
			// Only a getter is exposed. Callers edit the collection in place, and those edits do
			// not set Modified.
			get { return startupSets; }
		}

		/// <summary>
		/// Get or set the name of an empty nest or gripper item in the database.
		/// </summary>
		[DefaultValue("")]
		public string EmptyNest
		{
			get { return emptyNest; }
			set
			{
				emptyNest = value;
				Modified = true;
			}
		}

		/// <summary>
		/// Get or set the information about the control system where the SmartMover will run
		/// </summary>
		[XmlIgnore]
		public ControlSystemInfo SystemInfo
		{
			get { return systemInfo; }
 			// This setter does not set Modified either, since SystemInfo is not serialised with
 			// the mover.
 			set { systemInfo = value; }
		}

		/// <summary>
		/// internal flag for configuration repository sync when config editor
		/// modifies this data structure.
		/// </summary>
		[XmlIgnore]
		internal bool Modified
		{
			get { return modified; }
			set { modified = value; }
		}
		#endregion

		#region methods

		/// <summary>
		/// Set the Modified flag to true.  This should be called by the Soundings editor
		/// when changes are made, so the configuration repository will know to update the
		/// data.
		/// </summary>
		public void SetModified()
		{
			Modified = true;
		}

		/// <summary>
		/// Strings start empty rather than null, matching their DefaultValue attributes, so a
		/// serialised default round-trips to the same value. Modified stays false because the
		/// fields are assigned directly.
		/// </summary>
		public SmartMoverInfo()
		{
			description = "";
			// not a very descript name, desired for cleanliness.
			category = Brimerel.Automation.Motion.Framework.MotionPlatforms.MoverCategory.Mover;
			iconName = "Generic";
			maintenanceUtilityName = "";
			relativeDatabasePath = "";
			connectionString = "";
			startupSets = new Collection<string>();
			emptyNest = "";
		}

		#endregion

	}
}
