using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Brimerel.Automation.Motion.Framework.MotionPlanner;

namespace Brimerel.Automation.Motion.Framework.MotionData {
	/// <summary>
	/// Represents regions in a Database read from a section data file.
	/// </summary>
	public class RegionItem : RoutingItem {
		// Location names and patterns that make up the region.
		private Collection<string> locationPatterns;
		// Name of the settings used for moves within the region.
		private string settingsName;
		/// <summary>The LocationPatterns property getter.</summary>
		public Collection<string> LocationPatterns {
			// Returns the live collection, so callers' edits change this region's patterns
			// directly.
			get {
				return locationPatterns;
			}
		}
		/// <summary>The SettingsName property getter.</summary>
		public string SettingsName {
			get {
				return settingsName;
			}
			set {
				settingsName = value;
			}
		}
		/// <summary>The IsValid property getter.</summary>
		[System.Xml.Serialization.XmlIgnore]
		public override bool IsValid {
			get {
				if (!base.IsValid) {
					return false;
				}
				// A region with no patterns and no settings name is accepted, but
				// ConstructPlannerEdges still warns for it because the pattern list is empty.
				if ((LocationPatterns.Count == 0) && String.IsNullOrEmpty(SettingsName)) {
					// A completely empty but valid region: just ignore it.
					return true;
				}
				foreach (string s in LocationPatterns) {
					if (!DBConfiguration.ItemPatternIsValid(s)) {
						return false;
					}
				}
				if (!DBConfiguration.FullNameIsValid(SettingsName)) {
					return false;
				}
				return true;
			}
		}
		// Inherited virtual function.
		protected internal override void AddXmlAttributes(IXPathNavigable xmlSink) {
			if (xmlSink == null) {
				throw new ArgumentNullException("xmlSink");
			}
			base.AddXmlAttributes(xmlSink);
			// Reuse the sink when it is already a navigator; otherwise create one over it.
			XPathNavigator nav = xmlSink as XPathNavigator;
			if (nav == null) {
				nav = xmlSink.CreateNavigator();
			}
			StringBuilder sb = new StringBuilder();
			bool first = true;
			foreach (string s in locationPatterns) {
				if (!first) {
					sb.Append(" ");
				}
				first = false;
				sb.Append(s);
			}
			// Patterns are joined with single spaces to match the Split(' ') in the XML
			// constructor, so written regions read back the same.
			nav.CreateAttribute(null, "points", String.Empty, sb.ToString());
			nav.CreateAttribute(null, "speed", String.Empty, settingsName);
		}
		/// <summary>Initialize a new instance from XML stored in an IXPathNavigable child, belonging to the specified file.</summary>
		public RegionItem(IXPathNavigable xmlSource, string fileName) : base(xmlSource, fileName) {
			// Initialize from xml element and attributes.
			XPathNavigator nav = xmlSource.CreateNavigator();
			// GetAttribute yields an empty string for a missing attribute, so an absent speed is
			// allowed here and only checked by IsValid.
			settingsName = nav.GetAttribute("speed", String.Empty);
			if (!String.IsNullOrEmpty(settingsName) && !DBConfiguration.FullNameIsValid(settingsName)) {
				throw new InvalidSectionFileFormatException(String.Format(
					CultureInfo.InvariantCulture,
					"Invalid speed attribute in {0} '{1}' in section file '{2}'.",
					nav.Name,
					Name,
					fileName));
			}
			locationPatterns = new Collection<string>();
			string pointsValue = nav.GetAttribute("points", String.Empty);
			if (!String.IsNullOrEmpty(pointsValue)) {
				// Consecutive spaces produce empty entries, which must still pass
				// ItemPatternIsValid below.
				string[] patterns = pointsValue.Split(' ');
				foreach (string s in patterns) {
					locationPatterns.Add(s);
				}
				foreach (string s in locationPatterns) {
					if (!DBConfiguration.ItemPatternIsValid(s)) {
						throw new InvalidSectionFileFormatException(String.Format(
							CultureInfo.InvariantCulture,
							"Invalid points attribute in {0} '{1}' in section file '{2}'.",
							nav.Name,
							Name,
							fileName));
					}
				}
			}
		}
		// Inherited virtual function.
		public override void ConstructPlannerEdges(Database database) {
			// An empty region adds no edges; it only reports a warning.
			if (locationPatterns.Count == 0) {
				database.AddPlannerDiagnostic(DiagnosticSeverity.Warning, FullName, "Untaught Region omitted.");
			} else {
				List<LocationGraphNode> nodes = new List<LocationGraphNode>();
				string qualifiedSettingsName = SettingsName;
				// An unqualified settings name refers to this region's own section, e.g. "Fast" in
				// section "Deck" becomes "Deck:Fast".
				if (!qualifiedSettingsName.Contains(":")) {
					qualifiedSettingsName = Section.Name + ":" + qualifiedSettingsName;
				}
				SettingsItem settingsItem = database.GetItem(qualifiedSettingsName) as SettingsItem;
				if (settingsItem == null) {
					database.AddPlannerDiagnostic(DiagnosticSeverity.Error, FullName, String.Format(CultureInfo.InvariantCulture, "Settings '{0}' not found or not valid.", qualifiedSettingsName));
					database.AddPlannerDiagnostic(DiagnosticSeverity.Error, FullName, "Region omitted because of errors.");
					// Stop before collecting nodes, so a region with bad settings contributes no
					// edges at all.
					return;
				}
				foreach (string lPattern in LocationPatterns) {
					if (lPattern.Contains("#")) {
						// Location pattern.
						string sectionName = Section.Name;
						if (lPattern.Contains(":")) {
							// The section is the text before the first colon, e.g. "Deck:A#"
							// searches section "Deck".
							sectionName = lPattern.Substring(0, lPattern.IndexOf(":", StringComparison.Ordinal));
						}
						Regex lPatternRegex = DBConfiguration.RegexFromItemPattern(Section.Name, lPattern);
						try {
							Section targetSection = database.GetSection(sectionName);
							foreach (Item item in targetSection.Items) {
								if (!(item is LocationItem)) {
									continue;
								}
								Match m = lPatternRegex.Match(item.FullName);
								if (!m.Success) {
									continue;
								}
								// Relies on the regex from RegexFromItemPattern having a group
								// named index; int.Parse throws if that capture is not an integer.
								int index = int.Parse(m.Result("${index}"), CultureInfo.InvariantCulture);
								if (!Matches.Matches(index)) {
									continue;
								}
								LocationGraphNode lgn = Section.Database.RootLGN.GetLocationGraphNode(item.FullName);
								// Only locations with a valid taught position become nodes; others
								// are skipped silently.
								if ((lgn != null) && (lgn.Location != null) && (lgn.Location.Location != null)
								&& (lgn.Location.Location.Valid)) {
									nodes.Add(lgn);
								}
							}
						} catch (SectionNotFoundException) {
							database.AddPlannerDiagnostic(DiagnosticSeverity.Warning, FullName, String.Format(CultureInfo.InvariantCulture, "Nonexistent section '{0}' referenced in region.", sectionName));
							// A missing section drops only this pattern; the other patterns still
							// supply nodes.
							continue;
						}
					} else {
						// Single location.
						string lName = lPattern;
						if (!lPattern.Contains(":")) {
							lName = Section.Name + ":" + lPattern;
						}
						LocationGraphNode lgn = null;
						lgn = Section.Database.RootLGN.GetLocationGraphNode(lName);
						if ((lgn != null) && (lgn.Location.Location.Valid)) {
							nodes.Add(lgn);
						} else {
							database.AddPlannerDiagnostic(DiagnosticSeverity.Warning, FullName, String.Format(CultureInfo.InvariantCulture, "Nonexistent location '{0}' referenced in region.", lPattern));
						}
					}
				}
				foreach (LocationGraphNode lgn1 in nodes) {
					foreach (LocationGraphNode lgn2 in nodes) {
						// Every ordered pair gets its own edge, so 4 nodes give 12 AddNeighbor
						// calls, and no node links to itself.
						if (lgn1 == lgn2) {
							continue;
						}
						double straightLineDistance = Section.Database.Planner.Distance(lgn1.Location.FullName, lgn2.Location.FullName, StraightLine);
						lgn1.AddNeighbor(lgn2, settingsItem.Settings, StraightLine, straightLineDistance, CapsuleRadius, RequiredGripperState);
						// We decided that it's not useful to record the region that a
						// path came from: a path from A to B has a certain cost, regardless
						// of where it is used.
					} // lgn2
				} // lgn1
			} // end if LocationPatterns.Count != 0
		}
		/// <summary>Initialize a new instance.</summary>
		public RegionItem() {
			locationPatterns = new Collection<string>();
			settingsName = String.Empty;
		}
		/// <summary>Make a member-by-member copy of this object into the specified RoutingItem, which must have the same dynamic type as this.</summary>
		protected internal void CopyIntoClone(RegionItem clone) {
			base.CopyIntoClone(clone);
			// A fresh collection keeps later edits to the clone's patterns from reaching this
			// instance.
			clone.locationPatterns = new Collection<string>();
			foreach (string s in locationPatterns) {
				clone.locationPatterns.Add(s);
			}
			clone.settingsName = settingsName;
		}
		// Inherited virtual function.
		public override Item DeepClone() {
			RegionItem result = new RegionItem();
			CopyIntoClone(result);
			return result;
		}
	}
}
