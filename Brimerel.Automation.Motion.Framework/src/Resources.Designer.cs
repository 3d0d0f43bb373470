namespace Brimerel.Automation.Motion.Framework
{
	/// <summary>
	/// A strongly-typed resource class, for looking up localized strings, etc.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	[System.Diagnostics.DebuggerNonUserCode]
	internal class Resources
	{
		private static System.Resources.ResourceManager resourceMan;

		private static System.Globalization.CultureInfo resourceCulture;

		internal Resources()
		{
		}

		/// <summary>
		/// Returns the cached ResourceManager instance used by this class.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Brimerel.Automation.Motion.Framework.Resources", typeof(Resources).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		/// <summary>
		/// Overrides the current thread's CurrentUICulture property for all
		/// resource lookups using this strongly typed resource class.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Globalization.CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		internal static string accelerationOutOfRange
		{
			get { return ResourceManager.GetString("accelerationOutOfRange", resourceCulture); }
		}

		internal static string cannotEnqueue
		{
			get { return ResourceManager.GetString("cannotEnqueue", resourceCulture); }
		}

		internal static string cannotMoveStraightToNonCartesian
		{
			get { return ResourceManager.GetString("cannotMoveStraightToNonCartesian", resourceCulture); }
		}

		internal static string cannotRecover
		{
			get { return ResourceManager.GetString("cannotRecover", resourceCulture); }
		}

		internal static string cannotRecoverWhenBusy
		{
			get { return ResourceManager.GetString("cannotRecoverWhenBusy", resourceCulture); }
		}

		internal static string cannotRetry
		{
			get { return ResourceManager.GetString("cannotRetry", resourceCulture); }
		}

		internal static string cannotRetryWithGripperEmpty
		{
			get { return ResourceManager.GetString("cannotRetryWithGripperEmpty", resourceCulture); }
		}

		internal static string cannotRetryWithObjectInGripper
		{
			get { return ResourceManager.GetString("cannotRetryWithObjectInGripper", resourceCulture); }
		}

		internal static string deserializationFailed
		{
			get { return ResourceManager.GetString("deserializationFailed", resourceCulture); }
		}

		internal static string doesNotImplementISmartMover
		{
			get { return ResourceManager.GetString("doesNotImplementISmartMover", resourceCulture); }
		}

		internal static string forceOutOfRange
		{
			get { return ResourceManager.GetString("forceOutOfRange", resourceCulture); }
		}

		internal static string HaltCommandReceived
		{
			get { return ResourceManager.GetString("HaltCommandReceived", resourceCulture); }
		}

		internal static string inErrorState
		{
			get { return ResourceManager.GetString("inErrorState", resourceCulture); }
		}

		internal static string internalError
		{
			get { return ResourceManager.GetString("internalError", resourceCulture); }
		}

		internal static string invalidControlSystemName
		{
			get { return ResourceManager.GetString("invalidControlSystemName", resourceCulture); }
		}

		internal static string invalidDatabaseItemName
		{
			get { return ResourceManager.GetString("invalidDatabaseItemName", resourceCulture); }
		}

		internal static string invalidDatabaseSectionName
		{
			get { return ResourceManager.GetString("invalidDatabaseSectionName", resourceCulture); }
		}

		internal static string invalidItemData
		{
			get { return ResourceManager.GetString("invalidItemData", resourceCulture); }
		}

		internal static string invalidItemPattern
		{
			get { return ResourceManager.GetString("invalidItemPattern", resourceCulture); }
		}

		internal static string invalidMotorRelativeMove
		{
			get { return ResourceManager.GetString("invalidMotorRelativeMove", resourceCulture); }
		}

		internal static string invalidMoverName
		{
			get { return ResourceManager.GetString("invalidMoverName", resourceCulture); }
		}

		internal static string invalidStraightPositionDelta
		{
			get { return ResourceManager.GetString("invalidStraightPositionDelta", resourceCulture); }
		}

		internal static string invalidToolPositionDelta
		{
			get { return ResourceManager.GetString("invalidToolPositionDelta", resourceCulture); }
		}

		internal static string itemAlreadyExists
		{
			get { return ResourceManager.GetString("itemAlreadyExists", resourceCulture); }
		}

		internal static string itemNotFound
		{
			get { return ResourceManager.GetString("itemNotFound", resourceCulture); }
		}

		internal static string jerkOutOfRange
		{
			get { return ResourceManager.GetString("jerkOutOfRange", resourceCulture); }
		}

		internal static string kinematicsNotLoaded
		{
			get { return ResourceManager.GetString("kinematicsNotLoaded", resourceCulture); }
		}

		internal static string locationNotInDatabase
		{
			get { return ResourceManager.GetString("locationNotInDatabase", resourceCulture); }
		}

		internal static string motionDatabaseDirectoryNotFound
		{
			get { return ResourceManager.GetString("motionDatabaseDirectoryNotFound", resourceCulture); }
		}

		internal static string motorNumberOutOfRange
		{
			get { return ResourceManager.GetString("motorNumberOutOfRange", resourceCulture); }
		}

		internal static string moverAlreadyInUse
		{
			get { return ResourceManager.GetString("moverAlreadyInUse", resourceCulture); }
		}

		internal static string moverConfigurationFileIsLackingInstantiationInfo
		{
			get { return ResourceManager.GetString("moverConfigurationFileIsLackingInstantiationInfo", resourceCulture); }
		}

		internal static string moverConfigurationFileNotFound
		{
			get { return ResourceManager.GetString("moverConfigurationFileNotFound", resourceCulture); }
		}

		internal static string moverDoesNotSupportManualStop
		{
			get { return ResourceManager.GetString("moverDoesNotSupportManualStop", resourceCulture); }
		}

		internal static string moverDoesNotSupportStraightLine
		{
			get { return ResourceManager.GetString("moverDoesNotSupportStraightLine", resourceCulture); }
		}

		internal static string moverDoesNotSupportTransport
		{
			get { return ResourceManager.GetString("moverDoesNotSupportTransport", resourceCulture); }
		}

		internal static string moverSupportFilesMissing
		{
			get { return ResourceManager.GetString("moverSupportFilesMissing", resourceCulture); }
		}

		internal static string noPathExists
		{
			get { return ResourceManager.GetString("noPathExists", resourceCulture); }
		}

		internal static string notInRecoveryState
		{
			get { return ResourceManager.GetString("notInRecoveryState", resourceCulture); }
		}

		internal static string sectionAlreadyExists
		{
			get { return ResourceManager.GetString("sectionAlreadyExists", resourceCulture); }
		}

		internal static string sectionIsNotAStack
		{
			get { return ResourceManager.GetString("sectionIsNotAStack", resourceCulture); }
		}

		internal static string sectionNotInDatabase
		{
			get { return ResourceManager.GetString("sectionNotInDatabase", resourceCulture); }
		}

		internal static string stackIsEmpty
		{
			get { return ResourceManager.GetString("stackIsEmpty", resourceCulture); }
		}

		internal static string stackIsFull
		{
			get { return ResourceManager.GetString("stackIsFull", resourceCulture); }
		}

		internal static string stackNotConfigured
		{
			get { return ResourceManager.GetString("stackNotConfigured", resourceCulture); }
		}

		internal static string unimplemented
		{
			get { return ResourceManager.GetString("unimplemented", resourceCulture); }
		}

		internal static string unknownDestinationLocation
		{
			get { return ResourceManager.GetString("unknownDestinationLocation", resourceCulture); }
		}

		internal static string unknownLocationType
		{
			get { return ResourceManager.GetString("unknownLocationType", resourceCulture); }
		}

		internal static string unknownStartLocation
		{
			get { return ResourceManager.GetString("unknownStartLocation", resourceCulture); }
		}

		internal static string velocityOutOfRange
		{
			get { return ResourceManager.GetString("velocityOutOfRange", resourceCulture); }
		}

		internal static string wrongStateForEnqueue
		{
			get { return ResourceManager.GetString("wrongStateForEnqueue", resourceCulture); }
		}

		internal static string wrongStateForEnqueueNotPowered
		{
			get { return ResourceManager.GetString("wrongStateForEnqueueNotPowered", resourceCulture); }
		}
	}
}
