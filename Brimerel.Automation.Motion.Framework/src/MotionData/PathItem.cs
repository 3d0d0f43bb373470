using System;
using System.Text;
using System.Collections.ObjectModel;
using System.Xml.XPath;
using System.Globalization;
using Brimerel.Automation.Motion.Framework.MotionPlanner;
using System.Text.RegularExpressions;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework.MotionData {
    /// <summary>
    /// Item of a
    /// <see cref="MotionData.Section"/>
    /// that describes a path between names of <see cref="MotionPlanner.Location"/>s
    /// with custom motion <see cref="SettingsItem"/>s for each segment
    /// of that path.
    /// <para>The list of names of Locations and the list of names of SettingsItems are separate
    /// but related so that the n'th entry in the second list of names of SettingsItems
    /// is a property of the connection between the n'th and the (n+1)'th entries
    /// in the first list of names of Locations.</para>
    /// </summary>
    /// <remarks>
    /// <para>Important point: all data must be available via public properties on this class
    /// since contents will be written into the application configuration
    /// to be available to the local Variable teach UI assembly with its reference
    /// to the OLD Motion.Framework.dll.</para>
    /// </remarks>
    public class PathItem : RoutingItem {
        Collection<string> locationPatterns;
        Collection<string> settingsNames;

        /// <summary>
        /// A Collection of Strings that are names of Locations.
        /// <para>See
        /// <see cref="DBConfiguration.ItemPatternIsValid"/>
        /// for what constitutes a valid collection.</para>
        /// </summary>
        public Collection<string> LocationPatterns {
            get { return locationPatterns; }
        }
        /// <summary>
        /// A Collection of Strings that are names of Settings.
        /// <para>See
        /// <see cref="DBConfiguration.ItemPatternIsValid"/>
        /// for what constitutes a valid collection.</para>
        /// </summary>
        public Collection<string> SettingsNames {
            get { return settingsNames; }
        }

        /// <summary>
        /// Return true if the
        /// <see cref="MotionData.PathItem"/>
        /// has well-formed collections of names of
        /// Locations and SettingsItems, otherwise false.
        /// <para>The validity of these names is not tested by this function.</para>
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override bool IsValid {
            get {
                if (!base.IsValid)
                    return false;

                // Both lists empty means an untaught path; it is valid here and skipped with a
                // warning when planner edges are built.
                if (this.LocationPatterns.Count == 0 && this.SettingsNames.Count == 0) { /* an empty path is OK */
                    return true;
                } else {
                    // Each settings name describes the segment between two consecutive locations,
                    // so N locations need exactly N-1 settings, e.g. 3 points and 2 speeds.
                    if (this.LocationPatterns.Count != this.SettingsNames.Count + 1)
                        return false;

                    foreach (string name in this.LocationPatterns) {
                        if (!DBConfiguration.ItemPatternIsValid(name))
                            return false;
                    }

                    foreach (string name in this.SettingsNames) {
                        if (!DBConfiguration.FullNameIsValid(name))
                            return false;
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// Name and write all attributes of this object into xmlSink
        /// </summary>
        /// <param name="xmlSink"></param>
        protected internal override void AddXmlAttributes(IXPathNavigable xmlSink) {
            if (xmlSink == null) {
                throw new ArgumentNullException("xmlSink");
            }
            base.AddXmlAttributes(xmlSink);
            XPathNavigator navigator = xmlSink as XPathNavigator;
            if (navigator == null) {
                navigator = xmlSink.CreateNavigator();
            }
            // Names are joined with single spaces because the constructor splits the "points"
            // attribute on ' ', so a name containing a space would not survive a write and
            // re-read.
            StringBuilder locationsBuilder = new StringBuilder();
            bool firstPass = true;
            foreach (string name in this.locationPatterns) {
                if (!firstPass)
                    locationsBuilder.Append(" ");
                firstPass = false;
                locationsBuilder.Append(name);
            }
            // The attribute is written even when the list is empty, giving points="", which the
            // constructor reads back as an empty collection.
            navigator.CreateAttribute(null, "points", string.Empty, locationsBuilder.ToString());

            StringBuilder settingsBuilder = new StringBuilder();
            firstPass = true;
            foreach (string name in this.settingsNames) {
                if (!firstPass)
                    settingsBuilder.Append(" ");
                firstPass = false;
                settingsBuilder.Append(name);
            }
            navigator.CreateAttribute(null, "speeds", string.Empty, settingsBuilder.ToString());
        }

        /// <summary>
        /// Construct a PathItem from supplied data.
        /// </summary>
        /// <param name="xmlSource">
        /// Should be a
        /// <see cref="MotionData.SectionBuilder"/>
        /// or an
        /// <see cref="MotionData.Item"/>
        /// or an
        /// <see cref="MotionData.Section"/>
        /// </param>
        /// <param name="fileName">Name of file being parsed</param>
        /// <exception cref="MotionData.InvalidSectionFileException"></exception>
        /// <exception cref="MotionData.InvalidSectionFileFormatException"></exception>
        public PathItem(IXPathNavigable xmlSource, string fileName)
            : base(xmlSource, fileName) {
            XPathNavigator navigator = xmlSource.CreateNavigator();

            this.locationPatterns = new Collection<string>();
            string attribute = navigator.GetAttribute("points", string.Empty);
            if (!string.IsNullOrEmpty(attribute)) {
                // Split on a single space keeps empty entries, so doubled spaces produce empty
                // names, which the validity check below then has to reject.
                foreach (string location in attribute.Split(' ')) {
                    this.locationPatterns.Add(location);
                }
                foreach (string name in this.locationPatterns) {
                    if (!DBConfiguration.ItemPatternIsValid(name)) {
                        throw new InvalidSectionFileFormatException(string.Format(CultureInfo.InvariantCulture,
                            "Invalid points attribute in {0} '{1}' in section file '{2}'.",
                            navigator.Name, this.Name, fileName));
                    }
                }
            }

            // The constructor does not check that there is one more location than settings; only
            // IsValid does, so a mismatched item can still be constructed.
            this.settingsNames = new Collection<string>();
            attribute = navigator.GetAttribute("speeds", string.Empty);
            if (!string.IsNullOrEmpty(attribute)) {
                foreach (string settings in attribute.Split(' ')) {
                    this.settingsNames.Add(settings);
                }
                foreach (string name in this.settingsNames) {
                    if (!DBConfiguration.FullNameIsValid(name)) {
                        throw new InvalidSectionFileFormatException(string.Format(CultureInfo.InvariantCulture,
                            "Invalid speeds attribute in {0} '{1}' in section file '{2}'.",
                            navigator.Name, this.Name, fileName));
                    }
                }
            }
        }

        /// <summary>
        /// Construct the
        /// <see cref="MotionPlanner.LocationGraphNode"/>
        /// association that describes this
        /// <see cref="MotionData.PathItem"/>
        /// </summary>
        /// <param name="database">
        /// <see cref="MotionData.Database"/> that owns this
        /// <see cref="MotionData.PathItem"/>
        /// </param>
        /// <exception cref="ApplicationException"></exception>
        public override void ConstructPlannerEdges(Database database) {
            // An untaught path adds no edges and only reports a warning.
            if (this.LocationPatterns.Count == 0 && this.SettingsNames.Count == 0) {
                // empty path
                database.AddPlannerDiagnostic(DiagnosticSeverity.Warning, this.FullName,
                    "Untaught Path omitted.");
                return;
            }

            LocationGraphNode currentPointGraphNode = null, nextPointGraphNode = null;

            // Only the first pattern containing '#' is matched against the graph nodes; the index
            // it yields replaces '#' in every pattern of the path.
            bool hasRegex = false;
            int regexIndex = 0;
            foreach (string locationPattern in this.LocationPatterns) {
                if (locationPattern.Contains("#")) {
                    hasRegex = true;
                    break;
                }
                regexIndex++;
            }
            if (hasRegex) {
                Regex regex = DBConfiguration.RegexFromItemPattern(
                    this.Section.Name,
                    this.LocationPatterns[regexIndex]);
                // Each graph node whose full name matches the pattern supplies one index, and the
                // whole path is repeated for that index, e.g. a match giving 3 turns "Slot#" into
                // "Slot3".
                foreach (LocationGraphNode node in database.RootLGN.NodeList) {
                    Match match = regex.Match(node.Location.FullName);
                    if (!match.Success) continue;
                    // The regex built from the item pattern must define a named group "index" that
                    // captures digits, otherwise int.Parse throws here.
                    int index = int.Parse(match.Result("${index}"), CultureInfo.InvariantCulture);
                    // Indices that the matchRange list excludes are skipped, so no edges are built
                    // for them.
                    if (!this.Matches.Matches(index)) continue;
                    for (int location = 0; location < this.LocationPatterns.Count - 1; location++) {
                        string startingLocationName = this.LocationPatterns[location].Replace("#", index.ToString(CultureInfo.InvariantCulture));
                        // A name containing ':' is taken as fully qualified; otherwise it is
                        // resolved inside this item's own section.
                        if (this.LocationPatterns[location].Contains(":"))
                            currentPointGraphNode = this.Section.Database.RootLGN.GetLocationGraphNode(startingLocationName);
                        else
                            currentPointGraphNode = this.Section.Database.RootLGN.GetLocationGraphNode(this.Section.Name + ":" + startingLocationName);

                        // In the repeated form a missing location stops this index's path
                        // silently, with no diagnostic, unlike the plain form below.
                        if (currentPointGraphNode == null) break;
                        string nextLocationName = this.LocationPatterns[location + 1].Replace("#", index.ToString(CultureInfo.InvariantCulture));
                        if (this.LocationPatterns[location + 1].Contains(":"))
                            nextPointGraphNode = this.Section.Database.RootLGN.GetLocationGraphNode(nextLocationName);
                        else
                            nextPointGraphNode = this.Section.Database.RootLGN.GetLocationGraphNode(this.Section.Name + ":" + nextLocationName);
                        if (nextPointGraphNode == null) break;
                        string setting = this.SettingsNames[location];
                        if (!setting.Contains(":")) {
                            setting = this.Section.Name + ":" + setting;
                        }
                        SettingsItem settingsItem = database.GetItem(setting) as SettingsItem;
                        // Here, as in the plain form below, an invalid settings item also falls
                        // back to the default.
                        if (settingsItem == null || !settingsItem.IsValid) {
                            settingsItem = new SettingsItem();
                            settingsItem.Settings = new MotionSettings(0.01, 0.01, 1.0);
                            // default is slowest possible motion, accommodates the very slowest axes
                            database.AddPlannerDiagnostic(DiagnosticSeverity.Warning, this.FullName,
                                string.Format(CultureInfo.InvariantCulture,
                                    "Settings '{0}' in path not found or not valid.", setting));
                        }

                        // Locations that exist but are not taught break the chain for that segment
                        // only; later segments are still tried.
                        if (currentPointGraphNode.Location.Location.Valid && nextPointGraphNode.Location.Location.Valid) {
                            double distance = this.Section.Database.Planner.Distance(
                                currentPointGraphNode.Location.FullName, nextPointGraphNode.Location.FullName,
                                this.StraightLine);
                            // Edges are added in both directions with the same settings and
                            // distance, so the path can be travelled either way.
                            currentPointGraphNode.AddNeighbor(nextPointGraphNode,
                                settingsItem.Settings, this.StraightLine, distance, this.CapsuleRadius, this.RequiredGripperState);
                            nextPointGraphNode.AddNeighbor(currentPointGraphNode,
                                settingsItem.Settings, this.StraightLine, distance, this.CapsuleRadius, this.RequiredGripperState);
                        }
                        // The end of this segment becomes the start of the next one, so
                        // consecutive segments share their node.
                        currentPointGraphNode = nextPointGraphNode;
                        nextPointGraphNode = null;
                    }
                }
            } else {
                // No patterns, so this is a nonregex path
                if (this.LocationPatterns[0].Contains(":"))
                    currentPointGraphNode = this.Section.Database.RootLGN.GetLocationGraphNode(this.LocationPatterns[0]);
                else
                    currentPointGraphNode = this.Section.Database.RootLGN.GetLocationGraphNode(this.Section.Name + ":" + this.LocationPatterns[0]);

                // Segment k runs from location k-1 to location k and uses settings k-1.
                for (int location = 1; location < this.LocationPatterns.Count; location++) {
                    if (this.LocationPatterns[location].Contains(":"))
                        nextPointGraphNode = this.Section.Database.RootLGN.GetLocationGraphNode(this.LocationPatterns[location]);
                    else
                        nextPointGraphNode = this.Section.Database.RootLGN.GetLocationGraphNode(this.Section.Name + ":" + this.LocationPatterns[location]);

                    string setting = this.SettingsNames[location - 1];
                    if (!setting.Contains(":")) {
                        setting = this.Section.Name + ":" + setting;
                    }
                    SettingsItem settingsItem = database.GetItem(setting) as SettingsItem;
                    if (settingsItem == null || !settingsItem.IsValid) {
                        database.AddPlannerDiagnostic(DiagnosticSeverity.Warning, this.FullName,
                            string.Format(CultureInfo.InvariantCulture,
                                "Settings '{0}' in path not found or not valid.", setting));
                        settingsItem = new SettingsItem();
                        settingsItem.Settings = new MotionSettings(0.01, 0.01, 1.0);
                        // default is slowest possible motion, accommodates the very slowest axes
                    }
                    // A missing location only skips the segments that touch it; the loop goes on
                    // to the later segments.
                    if (currentPointGraphNode == null) {
                        database.AddPlannerDiagnostic(DiagnosticSeverity.Warning, this.FullName,
                            string.Format(CultureInfo.InvariantCulture,
                                "Location '{0}' in path not found or not valid.", this.LocationPatterns[location - 1]));
                    }
                    if (nextPointGraphNode == null) {
                        database.AddPlannerDiagnostic(DiagnosticSeverity.Warning, this.FullName,
                            string.Format(CultureInfo.InvariantCulture,
                                "Location '{0}' in path not found or not valid.", this.LocationPatterns[location]));
                    }
                    if (nextPointGraphNode != null && currentPointGraphNode != null &&
                        nextPointGraphNode.Location.Location.Valid && currentPointGraphNode.Location.Location.Valid &&
                        settingsItem != null) {
                        double distance = this.Section.Database.Planner.Distance(
                                currentPointGraphNode.Location.FullName, nextPointGraphNode.Location.FullName,
                                this.StraightLine);
                        currentPointGraphNode.AddNeighbor(nextPointGraphNode,
                            settingsItem.Settings, this.StraightLine, distance, this.CapsuleRadius,
                            this.RequiredGripperState);
                        nextPointGraphNode.AddNeighbor(currentPointGraphNode,
                            settingsItem.Settings, this.StraightLine, distance, this.CapsuleRadius,
                            this.RequiredGripperState);
                    }
                    currentPointGraphNode = nextPointGraphNode;
                    nextPointGraphNode = null;
                }
            }
        }

        /// <summary>
        /// Construct a <see cref="MotionData.PathItem"/> with empty collections. 
        /// </summary>
        public PathItem() {
            this.locationPatterns = new Collection<string>();
            this.settingsNames = new Collection<string>();
        }

        /// <summary>
        /// Copy everything in this object into the supplied clone.
        /// </summary>
        /// <param name="clone"></param>
        protected internal void CopyIntoClone(PathItem clone) {
            base.CopyIntoClone(clone);
            // New collections are created so the clone and the source do not share lists.
            clone.locationPatterns = new Collection<string>();
            foreach (string name in this.locationPatterns) {
                clone.locationPatterns.Add(name);
            }
            clone.settingsNames = new Collection<string>();
            foreach (string name in this.settingsNames) {
                clone.settingsNames.Add(name);
            }
        }

        /// <summary>
        /// Implementation of <see cref="MotionData.Item.DeepClone"/>
        /// </summary>
        /// <returns>A copy of this object that is not connected to any parent or child objects.</returns>
        public override Item DeepClone() {
            PathItem clone = new PathItem();
            this.CopyIntoClone(clone);
            return clone;
        }
    }
}
