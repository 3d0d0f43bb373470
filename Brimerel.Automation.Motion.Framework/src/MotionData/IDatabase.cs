using System;
using System.Collections.ObjectModel;

namespace Brimerel.Automation.Motion.Framework.MotionData
{
	/// <summary>
	/// The methods exposed for working with the robot database.  Actual implementations of this interface
	/// tend to be emplotyed within a SmartMover and typically not used by themselves by external applications. 
	/// This is in constrast to IMotionPlatform which can be used, on its own, by applications.
	/// </summary>
	public interface IDatabase
	{
		/// <summary>
		/// Gets the directory where the Motion Database resides.  Empty string is a return value if the
		/// Motion Database has not yet been assigned a directory to exist in.
		/// </summary>
		/// <returns>string representing the current directory being used by the Motion Database.  If not yet
		/// set to a directory, an empty string is returned.</returns>
		String GetDirectory();

		/// <summary>
		/// Sets the directory used by the Motion Database.  If given a non null/non-empty string, it is copied
		/// to an internal string and used as needed by Load and Save methods.  If null or empty string, is given
		/// any internal Motion Database stored directory is set to empty string.
		/// No I/O directly occurs as part of this method call.
		/// </summary>
		/// <param name="dirName">Name of directory to be used by Motion Database.  Can be Null or empty to signify
		/// not using a directory.</param>
		void SetDirectory(string dirName);

		/// <summary>
		/// Saves any modifications to the Motion Database.  If there is no internal directory specified for the Motion Database, 
		/// this method throws an exception.
		/// </summary>
		/// <exception cref="NameInvalidException">Thrown if there is no internal directory currently assigned to the Motion 
		/// Database instance via the SetDirectory method, or if not database name (directory name to Save/Load).</exception>
		void Save();

		/// <summary>
		/// Loads the contents of the Motion Database into the collection of sections given the
		/// internal directory path is valid and contains Motion Database files to load.</summary>
		/// <exception cref="NameInvalidException">Thrown if there is no internal directory currently assigned to the Motion 
		/// Database instance via the SetDirectory method.</exception>
		void Load();

		/// <summary>Determines if a Motion Database instance has been updated in memory.</summary>
		/// <returns>True if the database has been modified, else false.</returns>
		bool Modified();


		/// <summary>Gets the list of diagnostic messages accumulated by the database's ExtraConfigHandler.</summary>
		/// <returns>The collection of accumulated diagnostic messages.</returns>
		Collection<DatabaseDiagnosticMessage> GetDiagnostics();

		/// <summary>Gets the a collection of SectionInfo objects.</summary>
		/// <returns>The collection of SectionInfo objects.</returns>
		Collection<SectionInfo> GetSectionInfoList();

		/// <summary>
		/// Gets a single SectionInfo for a named section.  For Advanced types of databases, this may query
		/// additional information, but in all cases - a valid SectionInfo is always returned.
		/// </summary>
		/// <param name="name">Name of section for SectionInfo to be returned for.</param>
		/// <returns>Valid SectionInfo instance.</returns>
		/// <exception cref="SectionNotFoundException">Thrown if named section not found or error in loading section.</exception>
		/// <exception cref="SectionInfoException">Thrown if unable to obtain accurate SectionInfo for given section.</exception>
		SectionInfo GetSectionInfo(string name);

		/// <summary>
		/// Attempts to extract a valid SectionInfo related to the specified name of database section.  Interface allows for 
		/// methods that have a advanced internal database implementation to create and return accurate SectionInfo for the named
		/// entity or eventually return a SectionInfo for the named entity if it already exists.  This Try method is better and should
		/// be attempted before GetSectionInfo is attempted since the Try only attempts to return a SectionInfo the is already
		/// internally maintained.  GetSectionInfo will force creation of a SectionInfo if none exists and could impact performance for
		/// databases that can create the SectionInfo with more accurate and current information if the lazy evaluaction of SectionInfo
		/// internally.
		/// </summary>
		/// <param name="name">Name of section to return valid SectionInfo for.</param>
		/// <param name="info">Valid SectionInfo if a database instance is capable of understanding the given named section.</param>
		/// <returns>True if SectionInfo method has set the SectionInfo (out-param) else returns false.</returns>
		bool TryGetSectionInfo(string name, out SectionInfo info);

		/// <summary>
		/// Takes a valid SectionInfo object, copies it and saves it internally.  In the case of databases that have 
		/// advanced internal emplementations of the SectionInfo concepts, this again need not immediately do a save or 
		/// "Flush" of the internal value but may replace a value already contained inside a section handler with this new value.   
		/// Section handlers can/may do an internal validation of this data and may adjust some element of the given SectionInfo
		/// in the process of making sure that data is consistent when save was called so this method would be the one to update
		/// the existing SectionInfo with anything final from the section handler.
		/// </summary>
		/// <param name="info">SectionInfo object (with at least Name set to name of section/handler that exists in 
		/// the database).</param>
		/// <exception cref="SectionNotFoundException">Thrown if no named section exists in the database.</exception>
		void UpdateSectionInfo(SectionInfo info);

		/// <summary>Creates a section in the given motion database.  The section must already be registered.  The section is not temporary.
		/// </summary>
		/// <param name="name">Name of section to be created.</param>
		void CreateSection(string name);

		/// <summary>Creates a section in the given motion database.  The section must already be registered.
		/// </summary>
		/// <param name="name">Name of section to be created.</param>
		/// <param name="temporary">Is this a temporary section (if so, we don't need to save it's state).</param>
		void CreateSection(string name, bool temporary);

		/// <summary>Deletes the section with the specified name from the database's collection.
		/// </summary>
		/// <param name="name">Name of the section to be deleted.</param>
		void DeleteSection(string name);

		/// <summary>Renames the specified section from the target name to the given name. 
		/// </summary>
		/// <param name="name">Name of the original name of the section to be renamed</param>
		/// <param name="newName">The new name of the section to be renamed</param>
		void RenameSection(string name, string newName);

		/// <summary>
		/// Gets a collection of the item names in a section.
		/// </summary>
		/// <param name="sectionName">name of the section for which the item names are to be gotten.
		/// </param>
		/// <returns>returns a collection of the name of Item contained in Section</returns>
		Collection<ItemIdentification> GetItemNames(string sectionName);

		/// <summary>Creates an Item in the given section.
		/// </summary>
		/// <param name="newItem">Item to create.</param>
		void CreateItem(Item newItem);

		/// <summary>Deletes the item with the specified name from the database.
		/// </summary>
		/// <param name="name">Name of the item to be deleted.</param>
		void DeleteItem(string name);

		/// <summary>
		/// Moves an item from one stack to another in a database
		/// </summary>
		/// <param name="name">Name of item to move from stack</param>
		/// <param name="newName">name of stack to move item to</param>
		void MoveItem(string name, string newName);

		/// <summary>Returns an item with the specified name and type.  If the specified item is a Location type, the name can be any location name in the following sections (in this order):
		/// region, stack, path, calibration.  If no location is found the null pointer is returned.
		/// </summary>
		/// <param name="itemName">Name of item.</param>
		/// <param name="type">Type of item.</param>
		/// <returns>Returns item with the specified name and type.</returns>
		Item GetItem(string itemName, ItemType type);

		/// <summary>Updates the specified item within the section it is in.
		/// </summary>
		/// <param name="updatedItem">Updated location.</param>
		void UpdateItem(Item updatedItem);

		/// <summary>
		/// Rebuilds the kinematics tables for all locations as needed.
		/// Does nothing if there are no kinematics, or if nothing in 
		/// the database has changed since last time this was called.
		/// </summary>
		void Interpolate();

		/// <summary>
		/// Interpolates a single section.
		/// </summary>
		/// <param name="sectionName">Name of the section to interpolate.</param>
		void Interpolate(string sectionName);

		/// <summary>
		/// Returns a StateElement with the provided name.
		/// </summary>
		/// <param name="name">the name of the state element.</param>
		/// <returns>the state element.</returns>
		StateElement GetStateElement(string name);

		/// <summary>
		/// Sets the value of a StateElement.
		/// </summary>
		/// <param name="name">the name of the state element.</param>
		/// <param name="value">the new value of the state element.</param>
		void SetStateElement(string name, object value);

		/// <summary>
		/// Retrieves the collection of state element names.
		/// </summary>
		/// <returns>the collection of state element names.</returns>
		Collection<string> GetStateElementNames();

		/// <summary>
		/// Forces all state to reset to the default values stored in the
		/// database itself.  Note that this does not call Save unless the
		/// database was changed from the default.
		/// </summary>
		void FlushState();

	}

	/// <summary>Defines the types of items that may be in the database. 
	/// </summary>
	public enum ItemType
	{
		/// <summary>
		/// Beginning of Motion Database location types.
		/// This is NOT a reference to an Automation.MotionDatabaseBase.Location.
		/// </summary>
		Location = 0,

		/// <summary>
		/// Reference to Automation.MotionDatabaseBase.Interpolation
		/// </summary>
		Interpolation,

		/// <summary>
		/// Reference to Automation.MotionDatabaseBase.Speed
		/// </summary>
		Speed,

		/// <summary>
		/// Reference to Automation.MotionDatabaseBase.Path
		/// </summary>
		Path,

		/// <summary>
		/// Reference to Automation.MotionDatabaseBase.Region
		/// </summary>
		Region,

		/// <summary>
		/// Reference to Automation.MotionDatabaseBase.Extrapolation
		/// </summary>
		Extrapolation
	}

	/// <summary>
	/// A required grip state.
	/// </summary>
	public enum RequiredGripCommandState
	{
		/// <summary>
		/// State does not matter.
		/// </summary>
		Any,
		
		/// <summary>
		/// Gripper should be closed.
		/// </summary>
		Closed,

		/// <summary>
		/// Gripper should be open.
		/// </summary>
		Opened
	}

	/// <summary>Defines a possible severity for a mover/database Diagnostic.</summary>
	internal enum DiagnosticSeverity
	{
		/// <summary>Informational message.  Non-fatal.</summary>
		Information,

		/// <summary>Warning message.  Looks like a problem but is recoverable.</summary>
		Warning,

		/// <summary>Non-fatal diagnostic message.</summary>
		Error,

		/// <summary>Fatal diagnostic message.</summary>
		Fatal
	}


	/// <summary>
	/// Describes the type of coordinate system for extrapolation locations.
	/// </summary>
	public enum ExtrapolationCoordinateSystem
	{
		/// <summary>
		/// Unspecified
		/// </summary>
		None,

		/// <summary>
		/// Joint coordinates are to be used.
		/// </summary>
		Joint,

		/// <summary>
		/// Cartesian coordinates are to be used, with the base transform.
		/// </summary>
		Cartesian,

		/// <summary>
		/// Cartesian coordinates with the tool transform applied.
		/// </summary>
		Tool
	}

	/// <summary>
	/// Abstracts common operations of a Motion Database's Sections.
	/// </summary>
	public interface ISectionHandler
	{
		#region SectionHandler Plugin Contracts
		/// <summary>
		/// Acquires name for Section handled.
		/// </summary>
		/// 
		/// <value>
		/// Name of Section that the underlying section handler applies to.
		/// </value>
		string Name
		{
			// Identifies the section this handler applies to.
			get;
		}
		#endregion
	

		/// <summary>
		/// The section is being created.
		/// </summary>
		void CreateState();

		/// <summary>
		/// The section is being deleted.
		/// </summary>
		void DeleteState();

		/// <summary>
		/// The information stored in this section is being renamed.
		/// </summary>
		/// <param name="newSectionName">The new name to store this database section (valid, unique).</param>
		void RenameState(string newSectionName);

		/// <summary>
		/// This section was used to geet the specified location during the specified operation.  This is an
		/// opportunity for any updates needed to be called by section handler for SectionInfo and such.
		/// </summary>
		/// <param name="operationName">Operation that caused the call to Complete.</param>
		/// <param name="locationName">Location that completed the move/operation.</param>
		void Complete(string operationName, string locationName);

		/// <summary>
		/// In the case of deferred location or section wide deltas that have not been evaluated - the section
		/// handler should ensure that anything that might have been deferred or delayed is resolved at this point
		/// and provide back the new final location in the section to be used for a destination - used by some 
		/// section handlers/databases for destinations of moves.
		/// </summary>
		/// <param name="destination">Name of location or entity who's destination may still have undefined or 
		/// deferred attributes that need to be evaluated.</param>
		/// <returns>Return a location named destination that is a resolved version of the Name in question, 
		/// destination</returns>
		/// <exception cref="NameNotFoundException">Thrown if destination is not known to section handler.</exception>
		string ComputeActualDestination(string destination);

		/// <summary>
		/// Some databases that support extrapolation require that the Items being extrapolated exist and are
		/// up to date in the database when extrapolation is invoked.  (Non-extrapolating databases will not
		/// normally look at this input collection and may just ignor the input.)  The input collection of Items
		/// should be resolved into proper locations for use by the extrapolation and a collection of outputs
		/// returned to the caller.  The number and order of outputs should be identical to the number and order
		/// of locations in the inputs.  In the case of locations withOUT extrapolation specified or 
		/// non-extrapolatable locations, the section handler should do its best and return a location that is as
		/// similar to the input location as possible.
		/// </summary>
		/// <param name="items">Collection of Items to be resolved into a final location.</param>
		/// <returns>A collection of returned locations - each a resolution of the items in their order based 
		/// on direct or extrapolated locations as appropriate.</returns>
		Collection<Item> Extrapolate(System.Collections.Generic.IEnumerable<Item> items);

		/// <summary>
		/// Interpolation - typically to apply offsets to locations should call this function after settings the 
		/// database to its state but before setting the mover to its state when a CompoundOperation is applied
		/// in a sequence.
		/// </summary>
		/// <param name="items">Collection of Items to be resolved into a final location.</param>
		/// <returns>A collection of SectionHandler Items - one for each and corresponding to each of the input 
		/// items which has been resolved as much as possible into actual locations and their offset applied to
		/// are how they should be represented by the motion system to make a CompoundOperation work.</returns>
		Collection<Item> Interpolate(System.Collections.Generic.IEnumerable<Item> items);

	}

	/// <summary>
	/// Describes a stack.
	/// </summary>
	public interface IStackConfiguration
	{
		/// <summary>
		/// Sets the spacing between plates in the stack.
		/// </summary>
		/// <param name="mm">The spacing between plates, in millimeters.</param>
		void SetSpacing(double mm);

		/// <summary>
		/// Gets the spacing between plates in the stack.
		/// </summary>
		/// <returns>The spacing between plates, in millimeters.</returns>
		double GetSpacing();

		/// <summary>
		/// Records the number of plates now in the stack.  This number must be
		/// between 0 and the capacity of the stack.
		/// </summary>
		/// <param name="n">The new plate count.</param>
		void SetCount(int n);

		/// <summary>
		/// Returns the number of plates in the stack.
		/// </summary>
		/// <returns>The number of plates in the stack.</returns>
		int GetCount();

		/// <summary>
		/// Computes the number of plates the stack can hold based on the height
		/// of the stack holder and the current plate spacing.
		/// </summary>
		/// <returns>The number of plates the stack can hold.</returns>
		int GetCapacity();
	}

}
