using System;
using System.Reflection;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;
using System.Globalization;
using System.IO;
using Brimerel.Automation.Motion.Framework.MotionData;

namespace Brimerel.Automation.Motion.Framework
{
	/// <summary>
	/// Encapsulates methods for manipulating local connections of SmartMover.
	/// </summary>
	internal class LocalControlSystemHandler : IControlSystemHandler
	{
		#region IControlSystemHandler Members

		/// <summary>
		/// Creates a SmartMover object and/or underlying Robot object for this 
		/// connection.
		/// </summary>
		/// <param name="info">The SmartMoverInfo object.</param>
		/// <returns>A SmartMover object.</returns>
		public ISmartMover CreateMover(SmartMoverInfo info)
		{
			// Validate Input
			if ((string.IsNullOrEmpty(info.DatabasePath))  || (string.IsNullOrEmpty(info.PlatformConfigFileName)))
			{
				throw new ArgumentException("Invalid local connection information.", "info");
			}

			string databasePath = info.DatabasePath;
			string configFileName = info.PlatformConfigFileName;

			// Relative paths are resolved against the local mover root directory. Rooted paths are
			// used as given.
			if (!Path.IsPathRooted(databasePath))
				databasePath = Path.Combine(Paths.LocalMoverRootDirectory, databasePath);
			if (!Path.IsPathRooted(configFileName))
				configFileName = Path.Combine(Paths.LocalMoverRootDirectory, configFileName);

			// Both checks run before any assembly is loaded, so a missing directory or file fails
			// early with a message naming the resolved path.
			if (!Directory.Exists(databasePath))
			{
				throw new DirectoryNotFoundException(
					string.Format(CultureInfo.InvariantCulture, Resources.motionDatabaseDirectoryNotFound, databasePath));
			}

			if (!File.Exists(configFileName))
			{
				throw new FileNotFoundException(
					string.Format(CultureInfo.InvariantCulture, Resources.moverConfigurationFileNotFound, configFileName));
			}

			// Now go out and dynamically create an instance of the mover
			string moverNamespace, moverTypeName, databaseNamespace;
			string databaseTypeName, platformConfigNamespace, platformConfigTypeName;

			// The configuration file supplies the namespace and type name of the mover, the
			// database and the platform. Each namespace also selects the assembly to load.
			PlatformConfiguration.ExtractTypeNames(configFileName, out moverNamespace, out moverTypeName, out databaseNamespace, out databaseTypeName, out platformConfigNamespace, out platformConfigTypeName);

			Assembly moverAssembly = Paths.LoadMoverRelatedAssembly(moverNamespace);
			Assembly platformAssembly = Paths.LoadMoverRelatedAssembly(platformConfigNamespace);
			Assembly databaseAssembly = Paths.LoadMoverRelatedAssembly(databaseNamespace);

			IDatabase db = (IDatabase)databaseAssembly.CreateInstance(
				databaseNamespace + "." + databaseTypeName, false, BindingFlags.ExactBinding, null, null, null, null);
			// The database gets its directory here but is loaded only after the mover has been
			// constructed.
			db.SetDirectory(databasePath);

			IMotionPlatform motionSystem;
			try
			{
				// The platform type must have a constructor taking the configuration file name as
				// its single argument.
				motionSystem = (IMotionPlatform)platformAssembly.CreateInstance(
				platformConfigNamespace + "." + platformConfigTypeName, false, BindingFlags.ExactBinding, null, new object[] { configFileName }, null, null);
			}
			catch (TargetInvocationException tie)
			{
				// Rethrows the constructor's own exception so callers see it instead of the
				// reflection wrapper.
				throw tie.InnerException;
			}
			catch (Exception)
			{
				throw;
			}

			// The mover constructor must accept the platform and the database, in that order.
			ISmartMover mover =
				(ISmartMover)moverAssembly.CreateInstance(
					moverNamespace + "." + moverTypeName, false, BindingFlags.Default, null, new object[] { motionSystem, db }, null, null);
			db.Load();
			return mover;
		}


		/// <summary>
		/// Updates the control system status.
		/// </summary>
		/// <param name="csi">The control system status.</param>
		public void UpdateControlSystemStatus(ControlSystemInfo csi)
		{
			// we are always available..
			csi.Available = true;

			// Local connections are always configurable...(for now).
			csi.Configurable = true;

			// we are always connectable
			csi.Connectable = true;
		}

		#endregion

	}
}
