using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework.MotionData
{
	/// <summary>
	/// Object that aids in the storing of state between runs.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Class is meant to couple in many different object in a facacde pattern to streamline use")]
	internal class RunTimeState
	{
		/// <summary>
		/// Object to use for lock
		/// </summary>
		private object stateLock = new object();

		/// <summary>
		/// True if the state dictionary has been modified
		/// </summary>
		private bool modified;

		/// <summary>
		/// Dictionary containing state
		/// </summary>
		private SortedDictionary<string, StateElement> stateDictionary;

		/// <summary>
		/// The file to which the state is saved.
		/// </summary>
		private string stateFileName;

		/// <summary>
		/// Initializes a new instance of the RunTimeState class.
		/// </summary>
		public RunTimeState()
		{
			this.stateDictionary = new SortedDictionary<string, StateElement>();
			this.stateFileName = DBConfiguration.DefaultStateFileName;
		}

		/// <summary>
		/// Gets or sets the name of the XML file to which the state is serialized to and loaded from.
		/// </summary>
		[SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands", Justification = "Run object is constrained to managed code with trusted inputs")]
		public string StateFileName
		{
			get
			{
				return this.stateFileName;
			}

			set
			{
				this.stateFileName = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the state has changed since the last load or save.
		/// </summary>
		public bool Modified
		{
			get
			{
				return this.modified;
			}

			set
			{
				this.modified = value;
			}
		}

		/// <summary>
		/// Returns a state element
		/// </summary>
		/// <param name="name">Name of state element</param>
		/// <returns>State element stored in this Run if it exists, null otherwise</returns>
		public StateElement GetStateElement(string name)
		{
			StateElement element;

			// The returned element is the stored instance, so changing it alters state without
			// setting Modified. A null name throws ArgumentNullException.
			lock (this.stateLock)
			{
				if (!this.stateDictionary.TryGetValue(name, out element))
				{
					element = null;
				}
			}

			return element;
		}

		/// <summary>
		/// Sets an object in this run
		/// </summary>
		/// <param name="name">State element name</param>
		/// <param name="value">Object to set for the state element... value must be serializable, and the underlying ObjectType can be retrieved using .GetType()</param>
		public void SetStateElement(string name, object value)
		{
			lock (this.stateLock)
			{
				// Remove then add, so a null value deletes the entry. Modified is set only when
				// something was removed or added, so clearing an absent name changes nothing.
				if (this.stateDictionary.Remove(name))
				{
					this.Modified = true;
				}

				if (value != null)
				{
					var element = new StateElement()
					{
						Name = name,
						Value = value
					};

					this.stateDictionary.Add(name, element);
					this.Modified = true;
				}
			}
		}

		/// <summary>
		/// Gets the names of the state elements
		/// </summary>
		/// <returns>Returns array of state element names handled by this run</returns>
		public Collection<string> GetStateElementNames()
		{
			// Returns a copy, sorted by the default string comparer, so callers can iterate
			// without holding the lock.
			Collection<string> names = new Collection<string>();

			lock (this.stateLock)
			{
				foreach (string name in this.stateDictionary.Keys)
				{
					names.Add(name);
				}
			}

			return names;
		}

		/// <summary>
		/// Flushes information as necessary
		/// </summary>
		public void Flush()
		{
			// Writes only after a change. Save with no file name returns early and leaves Modified
			// set.
			if (this.Modified == true)
			{
				this.Save();
			}
		}

		/// <summary>
		/// Saves the state
		/// </summary>
		///
		// Constrained to managed caller, trusted data and paths configured by the Motion Worker
		// administrator... likely to not be remediated below.  Remove suppressions if designs change.
		[SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands", Justification = "Calls to Save originate from managed callers, file names are trusted")]
		[SuppressMessage("Microsoft.Security", "CA2103:ReviewImperativeSecurity", Justification = "Calls to Save originate from managed callers, file names are trusted")]
		public void Save()
		{
			if (string.IsNullOrEmpty(this.StateFileName) == true)
			{
				// nowhere to save the state
				return;
			}

			Collection<StateElement> saveState = new Collection<StateElement>();

			// Snapshot taken under the lock; the file is written outside it so other threads are
			// not blocked during disk I/O.
			lock (this.stateLock)
			{
				foreach (KeyValuePair<string, StateElement> kvp in this.stateDictionary)
				{
					saveState.Add(kvp.Value);
				}

				this.Modified = false;
			}

			// FileMode.Create replaces any existing file. If writing throws, Modified is set true
			// again and a later Flush tries again.
			try
			{
				using (FileStream fs = new FileStream(this.StateFileName, FileMode.Create, FileAccess.ReadWrite))
				{
					XmlSerializer ser = new XmlSerializer(saveState.GetType());
					ser.Serialize(fs, saveState);
				}
			}
			catch
			{
				lock (this.stateLock)
				{
					this.Modified = true;
				}

				throw;
			}
		}

		/// <summary>
		/// Loads the state
		/// </summary>
		///
		// Constrained to managed caller, trusted data and paths configured by the Motion Worker
		// administrator... likely to not be remediated below.  Remove suppressions if designs change.
		[SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands", Justification = "Calls to Load originate from managed callers, file names are trusted")]
		[SuppressMessage("Microsoft.Security", "CA2103:ReviewImperativeSecurity", Justification = "Calls to Load originate from managed callers, file names are trusted")]
		public void Load()
		{
			if (File.Exists(this.StateFileName) == true)
			{
				Collection<StateElement> loadState = new Collection<StateElement>();

				using (FileStream fs = new FileStream(this.StateFileName, FileMode.Open, FileAccess.Read))
				{
					XmlReaderSettings readerSettings = new XmlReaderSettings();
					// DTDs are rejected and no resolver is set, so the file cannot pull in
					// external entities or documents.
					readerSettings.DtdProcessing = DtdProcessing.Prohibit;
					readerSettings.XmlResolver = null;

					// Deserializing before taking the lock means a malformed file throws with the
					// current state still in place.
					using (XmlReader reader = XmlReader.Create(fs, readerSettings))
					{
						XmlSerializer ser = new XmlSerializer(loadState.GetType());
						loadState = (Collection<StateElement>)ser.Deserialize(reader);
					}
				}

				lock (this.stateLock)
				{
					this.stateDictionary.Clear();
					foreach (StateElement element in loadState)
					{
						// Two elements with the same name throw ArgumentException. Load leaves
						// Modified unchanged.
						this.stateDictionary.Add(element.Name, element);
					}
				}
			}
			else
			{
				// always have an empty state dictionary
				lock (this.stateLock)
				{
					// A missing file clears the state rather than keeping what was there.
					this.stateDictionary.Clear();
				}
			}
		}
	}
}
