using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace Brimerel.Automation.Motion.Framework.MotionData
{
    /// <summary>
    /// A definition of an Interpolation
    /// </summary>
    /// <remarks>
    /// <para>
    /// It has as LocationPattern, which specifies the general form of a location.
    /// For example PP.# matches PP.1, PP.250, and so on.
    /// </para>
    /// <para>
    /// An Interpolation is executed by Interpolate(). 
    /// Interpolate() finds locations that match the location pattern and 
    /// whose index matches the MatchList.
    /// It then divides up any gaps between matching locations into blocks 
    /// of Stride size.
    /// For example,
    /// if Stride is 15 and locations PP.1, PP.16, and PP.46 exist, 
    /// location PP.31 will be derived.
    /// </para>
    /// <para>
    /// The derived locations are returned by Interpolate(); each is assigned to the section
    /// of the location it was derived from.
    /// </para>
    /// </remarks>
    public class InterpolationItem : Item
    {
        private const int MAX_INTERP_INDEX = 65536;
        private string locationPattern;
        private MatchList matches;
        private int stride;

        /// <summary>
        /// The pattern of location names to be considered for interpolation.
        /// </summary>
        public string LocationPattern {
            get { return locationPattern; }
            set { locationPattern = value; }
        }
        
        /// <summary>
        /// The numbers of the initial and final location identifying a given interpolation block.
        /// </summary>
        public MatchList Matches {
            get { return matches; }
            set { matches = value; }
        }

        /// <summary>
        /// The number of location positions in a given block of interpolation
        /// </summary>
        public int Stride {
            get { return stride; }
            set { stride = value; }
        }

        /// <summary>
        /// Whether the Interpolation info is valid (i.e. everything that is necessary for Interpolate() is present)
        /// </summary>
        [XmlIgnore]
        public override bool IsValid
        {
            get
            {
                if (!base.IsValid)
                    return false;
                // An empty pattern means the rule does nothing, so it counts as valid and
                // Interpolate() returns an empty list for it.
                if (string.IsNullOrEmpty(LocationPattern))
                    return true;
                if (!DBConfiguration.InterpolationPatternIsValid(LocationPattern))
                    return false;
                // Stride is the step between generated indexes; zero or negative would make the
                // generation loops never advance, so it must stay in 1..MAX_INTERP_INDEX.
                if (Stride <= 0 || Stride > MAX_INTERP_INDEX)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Adds the attributes of an interpolation rule to its node in the XML section file.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Example:
        /// </para>
        /// <code>
        /// matchRange="1 to end" stride="20" pattern="PP.#" 
        /// </code>
        /// </remarks>
        /// <param name="xmlSink">The XML node to which the interpolation rule's attributes will be added</param>
        protected internal override void AddXmlAttributes(IXPathNavigable xmlSink)
        {
            if (xmlSink == null)
            {
                throw new ArgumentNullException("xmlSink");
            }
            base.AddXmlAttributes(xmlSink);
            XPathNavigator navigator = xmlSink as XPathNavigator;
            if (navigator == null)
            {
                navigator = xmlSink.CreateNavigator();
            }

            // A match list that matches everything is written without a matchRange attribute;
            // reading it back passes an empty string to RangeIsValid and MatchList.
            if (!matches.MatchesAny)
                navigator.CreateAttribute(null, "matchRange", "", matches.ToString());
            navigator.CreateAttribute(null, "stride", "", stride.ToString(System.Globalization.CultureInfo.InvariantCulture));
            navigator.CreateAttribute(null, "pattern", "", LocationPattern);
        }

        internal List<Item> Interpolate()
        {
            List<Item> generatedLocations = new List<Item>();
            if (string.IsNullOrEmpty(LocationPattern) || !IsValid)
                return generatedLocations;
            // The list is sorted ascending, so the last element is the highest index and
            // BinarySearch can be used below.
            List<int> matchingLocations = FindMatchingLocations();

            foreach (int initialIndex in matchingLocations)
            {
                // Only indexes allowed by the match list may start a block.
                if (!Matches.Matches(initialIndex))
                    continue;

                // Walk forward in stride steps from the start index to the next existing location
                // on the same stride grid, e.g. start 1 with stride 15 probes 16, 31, 46.
                int desiredFinalIndex = initialIndex + stride;
                while (desiredFinalIndex <= matchingLocations[matchingLocations.Count - 1])
                {
                    // A probe outside the match list ends the search, so a block never spans
                    // indexes the rule excludes.
                    if (!Matches.Matches(desiredFinalIndex))
                        break;
                    if (matchingLocations.BinarySearch(desiredFinalIndex) < 0)
                    {
                        desiredFinalIndex += stride;
                        continue;
                    }
                    // Neighbours exactly one stride apart leave no gap to fill, so nothing is
                    // generated for this start index.
                    if (desiredFinalIndex - initialIndex == stride)
                        break;
                    string initialName = LocationPattern.Replace("#", initialIndex.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    string finalName = LocationPattern.Replace("#", desiredFinalIndex.ToString(System.Globalization.CultureInfo.InvariantCulture));

                    LocationItem initialItem, finalItem;
                    // The indexes came from this section's items, so a missing key means the
                    // section changed during the call and is reported as an internal error.
                    try
                    {
                        initialItem = Section.ItemDictionary[initialName] as LocationItem;
                        finalItem = Section.ItemDictionary[finalName] as LocationItem;
                    }
                    catch (KeyNotFoundException ex)
                    {
                        throw new DBException(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            Resources.internalError, "Interpolate()"), ex);
                    }
                    Debug.Assert(initialItem != null && finalItem != null);
                    // Each check below stops this start index only; the outer loop still tries the
                    // next matching index.
                    if (!initialItem.Location.Valid || !finalItem.Location.Valid)
                        break;
                    if (!(initialItem.Location is Locations.CartesianLocation) && 
                        !(initialItem.Location is Locations.JointLocation) &&
                        !(initialItem.Location is Locations.MotorLocation))
                    {
                        Section.Database.AddDatabaseDiagnostic(DiagnosticSeverity.Warning, initialItem.FullName, 
                            string.Format(System.Globalization.CultureInfo.InvariantCulture, "This type of location cannot be interpolated."));
                        break;
                    }

                    if ((initialItem.Location is Locations.CartesianLocation && !(finalItem.Location is Locations.CartesianLocation))
                        || (initialItem.Location is Locations.JointLocation && !(finalItem.Location is Locations.JointLocation))
                        || (initialItem.Location is Locations.MotorLocation && !(finalItem.Location is Locations.MotorLocation)))
                    {
                        Section.Database.AddDatabaseDiagnostic(DiagnosticSeverity.Warning, initialItem.FullName, 
                            string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "Cannot be used in interpolation because subsequent location {0} is not of the same type.", finalName));
                        break;
                    }

                    // Endpoints must agree on OffsetInvariant, because each generated location
                    // takes its fields from both ends.
                    if (initialItem.Location.OffsetInvariant != finalItem.Location.OffsetInvariant)
                    {
                        Section.Database.AddDatabaseDiagnostic(DiagnosticSeverity.Warning, initialItem.FullName, 
                            string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                "Cannot be used in interpolation because subsequent location {0} has a different OffsetInvariant flag.", finalName));
                        break;
                    }

                    if (initialItem.Location is Locations.CartesianLocation)
                    {
                        // Cartesian endpoints must share the same Pose before their values can be
                        // blended.
                        if (((Locations.CartesianLocation)initialItem.Location).Pose != 
                                ((Locations.CartesianLocation)finalItem.Location).Pose)
                        {
                            Section.Database.AddDatabaseDiagnostic(DiagnosticSeverity.Warning, initialItem.FullName, 
                                string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "Cannot be used in interpolation because subsequent location {0} has a different Pose.", finalName));
                            break;
                        }
                    }

                    // Fraction per index between the two endpoints. Example: 1 and 46 give 1/45;
                    // index 16 gets t = 15/45 = 1/3 and index 31 gets t = 2/3.
                    double unitStride = 1.0 / (desiredFinalIndex - initialIndex);

                    // Only indexes strictly between the endpoints are created; the endpoints
                    // already exist.
                    for (int generateIndex = initialIndex + stride; generateIndex < desiredFinalIndex;
                        generateIndex += stride)
                    {
                        // Every stride step between the endpoints was already checked against the
                        // match list during the forward probe.
                        Debug.Assert(Matches.Matches(generateIndex));

                        double t = unitStride * (generateIndex - initialIndex);
                        Locations.GenericLocation newLocation;
                        if (initialItem.Location is Locations.CartesianLocation)
                        {
                            newLocation = Locations.CartesianLocation.Interpolate((Locations.CartesianLocation)initialItem.Location,
                                (Locations.CartesianLocation)finalItem.Location, t);
                        }
                        else if (initialItem.Location is Locations.JointLocation)
                        {
                            newLocation = Locations.JointLocation.Interpolate((Locations.JointLocation)initialItem.Location,
                                (Locations.JointLocation)finalItem.Location, t);
                        }
                        else if (initialItem.Location is Locations.MotorLocation)
                        {
                            newLocation = Locations.MotorLocation.Interpolate((Locations.MotorLocation)initialItem.Location,
                                (Locations.MotorLocation)finalItem.Location, t);
                        }
                        else
                        {
                            Debug.Assert(false); newLocation = new Locations.GenericLocation();
                        }

                        LocationItem item = new LocationItem(newLocation);
                        item.Name = LocationPattern.Replace("#", generateIndex.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        item.Modified = true;
                        item.AutoGenerated = true;
                        item.Comment = "Derived by rule '" + Name + "'";
                        item.Section = initialItem.Section;
                        generatedLocations.Add(item);
                    }
                    // At most one block is filled per start index; later gaps are handled when
                    // their own start index comes up in the outer loop.
                    break;
                }
            }
            return generatedLocations;
        }

        private List<int> FindMatchingLocations()
        {
            List<int> matchingLocations = new List<int>();
            // The regex must have a named group "index"; names whose index does not parse as an
            // int are skipped.
            Regex regex = DBConfiguration.RegexFromItemPattern(SectionName, LocationPattern);
            foreach (Item item in Section.Items)
            {
                LocationItem locationItem = item as LocationItem;
                if (locationItem == null)
                    continue;
                Match match = regex.Match(item.FullName);
                if (match.Success)
                {
                    string matchString = match.Result("${index}");
                    int matchInt;
                    if (int.TryParse(matchString, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out matchInt))
                        matchingLocations.Add(matchInt);
                }
            }
            // Interpolate() depends on ascending order for BinarySearch and for using the last
            // element as the upper bound.
            matchingLocations.Sort();
            return matchingLocations;
        }

        /// <summary>Initializes an interpolation rule from an XML node</summary>
        /// <param name="xmlSource">The XML node defining the interpolation rule 
        /// as taken from the section file</param>
        /// <param name="fileName">The file name of the section file from which the interpolation rule was taken</param>
        /// <exception cref="InvalidSectionFileFormatException">The section file contains an invalid <c>matchRange</c>
        /// or <c>pattern</c> attribute on the interpolation rule's node</exception>
        public InterpolationItem(IXPathNavigable xmlSource, string fileName)
            : base(xmlSource, fileName)
        {
            if (xmlSource == null)
            {
                throw new ArgumentNullException("xmlSource");
            }
            XPathNavigator navigator = xmlSource.CreateNavigator();

            string matchesString = navigator.GetAttribute("matchRange", "");
            if (!DBConfiguration.RangeIsValid(matchesString))
            {
                throw new InvalidSectionFileFormatException(string.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    "Invalid matchList attribute on {0} '{1}' in section file '{2}'.", navigator.Name, Name, fileName));
            }
            matches = new MatchList(matchesString);

            locationPattern = navigator.GetAttribute("pattern", "");
            // An empty pattern is allowed and gives a rule that does nothing.
            if (!string.IsNullOrEmpty(locationPattern) && !DBConfiguration.InterpolationPatternIsValid(locationPattern))
            {
                throw new InvalidSectionFileFormatException(string.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    "Invalid pattern attribute on {0} '{1}' in section file '{2}'.", navigator.Name, Name, fileName));
            }

            string strideString = navigator.GetAttribute("stride", "");
            // When stride is missing it defaults to 1, so every index in a gap gets filled.
            if (!string.IsNullOrEmpty(strideString))
                stride = XmlConvert.ToInt32(strideString);
            else
                stride = 1;
        }

        /// <summary>
        /// Create an initialized InterpolationItem
        /// </summary>
        /// <remarks> The location pattern and stride are left unset and a default MatchList is used.
        /// </remarks>
        public InterpolationItem()
        {
            // Stride stays 0 here, so IsValid is false once a pattern is set and no stride has
            // been given.
            matches = new MatchList();
        }

        /// <summary>
        /// Copies all properties to another InterpolationItem
        /// </summary>
        /// <param name="clone">The object to which to copy the properties</param>
        /// <remarks>
        /// This is a helper method to implement DeepClone() in derived types.
        /// </remarks>
        protected internal void CopyIntoClone(InterpolationItem clone)
        {
            base.CopyIntoClone(clone);
            clone.locationPattern = locationPattern;
            // The match list is copied into a new MatchList so that clone and source do not share
            // it.
            clone.matches = new MatchList(matches);
            clone.stride = stride;
        }

        #region IDatabaseItem Members

        /// <summary>
        /// Create a deep clone of this interpolation item
        /// </summary>
        /// <returns>
        /// A new InterpolationItem that is a clone (the same type and all members are equal)
        /// but a different object (not the same instance)
        /// </returns>
        public override Item DeepClone()
        {
            InterpolationItem clone = new InterpolationItem();
            CopyIntoClone(clone);
            return clone;
        }
        
        #endregion

    }
}
