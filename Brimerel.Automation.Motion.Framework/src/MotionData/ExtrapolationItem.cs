/*
 * Derives new location items from existing ones in the same section. The input pattern picks
 * source locations by full name, optionally with a wildcard index that the match list filters. The
 * output pattern names each result, and the ordered steps move a deep clone of each source. The
 * XML constructor and AddXmlAttributes read and write the same attribute names and step child
 * elements, so a saved rule loads back the same. Extrapolate needs Section to be set: it walks
 * Section.Items, skips output names the section already holds, and hands each source to
 * ExtrapolateFromLocation. That method sends every step to the joint, Cartesian or tool helper,
 * and any failing step drops that location.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using Brimerel.Automation.Motion.Framework.Locations;
using Location = Brimerel.Automation.Motion.Framework.Locations.GenericLocation;

namespace Brimerel.Automation.Motion.Framework.MotionData
{
    /// <summary>
    /// <see cref="ExtrapolationItem"/> describes an
    ///  automatically generated location, typically a safe location,
    /// based upon other existing locations.
    /// </summary>
    public class ExtrapolationItem : Item
    {
        #region Private Members
        private string inputPattern;
        private string outputPattern;
        private bool outputInvariant;
        /// <summary>
        /// Both constructors create this, and AddXmlAttributes reads MatchesAny without a null
        /// check, so it must stay non-null.
        /// </summary>
        private MatchList matches;
        /// <summary>
        /// Both constructors create this list. Steps has no setter, so callers edit it in place,
        /// and CopyIntoClone clears and refills the clone's list.
        /// </summary>
        private Collection<ExtrapolationStep> steps;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="InputPattern"/>. 
        /// </summary>
        /// <value>The <see cref="InputPattern"/>. </value>
        public string InputPattern
        {
            set
            {
                inputPattern = value;
            }
            get
            {
                return inputPattern;      
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="OutputPattern"/>. 
        /// </summary>
        /// <value>The <see cref="OutputPattern"/>. </value>
        public string OutputPattern
        {
            set
            {
                outputPattern = value;
            }
            get
            {
                return outputPattern;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Matches"/>. If the
        ///  InputPattern contains a wildcard rather than a simple
        ///  name, this determines which of the named locations
        ///  will be extrapolated.
        /// </summary>
        /// <value>The <see cref="Matches"/>. </value>
        public MatchList Matches
        {
            set
            {
                matches = value;
            }
            get
            {
                return matches;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the generated locations
        /// are marked as offset invariant.
        /// </summary>
        /// <value><c>true</c> if the generated locations are offset invariant; otherwise, <c>false</c>.</value>
        public bool OutputInvariant
        {
            get { return outputInvariant; }
            set { outputInvariant = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="Steps"/>. This collection
        ///  of steps indicates how to transform the original location
        ///  to form the new, extrapolated location.  The steps
        ///  will always be processed in the order they appear in the
        ///  collection.
        /// </summary>
        /// <value>The <see cref="Steps"/>. </value>
        public Collection<ExtrapolationStep> Steps
        {
            // The returned collection is the live list, so adding or removing steps here changes
            // what the next Extrapolate call applies.
            get { return steps; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is valid. The instance is valid if:
        /// the base is valid and either the rule is empty, or
        /// both patterns are valid and have the same number of wildcards.
        /// </summary>
        /// <returns>
        /// true if this instance is valid; otherwise, false.
        /// </returns>
        [System.Xml.Serialization.XmlIgnore]
        public override bool IsValid
        {
            get
            {
                // if base class is not valid, fail
                if (!base.IsValid) return false;

                // if null, this is just a placeholder
                if (String.IsNullOrEmpty(InputPattern) &&
                    String.IsNullOrEmpty(OutputPattern) &&
                    Steps.Count == 0)
                {
                    // All three empty is a placeholder rule that is valid but produces nothing. If
                    // the patterns are empty but steps exist, the check below fails instead. For
                    // example, an input pattern with one wildcard and an output pattern with none
                    // fails the wildcard-count test.
                    return true;
                }

                // null or else invalid input is of course an error
                if (String.IsNullOrEmpty(InputPattern) ||
                    !DBConfiguration.ExtrapolationPatternIsValid(InputPattern))
                {
                    return false;
                }

                // also for the output pattern
                if (String.IsNullOrEmpty(OutputPattern) ||
                    !DBConfiguration.ExtrapolationPatternIsValid(OutputPattern))
                {
                    return false;
                }

                // make sure the wildcards line up
                if (!(DBConfiguration.NumberOfWildcards(InputPattern) ==
                    DBConfiguration.NumberOfWildcards(OutputPattern)))
                {
                    return false;
                }

                return base.IsValid;
            }
        }

        #endregion

        #region Peristence Methods
        /// <summary>
        /// Copies the match range, patterns, output invariance and steps of <i>this</i>
        /// <see cref="ExtrapolationItem"/> into the given <see cref="IXPathNavigable">xmlSink</see>.
        /// </summary>
        /// <param name="xmlSink">The destination for serialized data</param>
        protected internal override void AddXmlAttributes(IXPathNavigable xmlSink)
        {
            if (xmlSink == null)
            {
                throw new System.ArgumentNullException("xmlSink");
            }

            // The base attributes are written first, onto the same node as this rule's own
            // attributes.
            base.AddXmlAttributes(xmlSink);
            // A navigator passed in is used directly, so the attributes land on whatever node it
            // is positioned on. Otherwise a new navigator is created from the sink.
            XPathNavigator n = xmlSink as XPathNavigator;
            if (n == null)
            {
                n = xmlSink.CreateNavigator();
            }

            // note, we skip writing out the matches if it matches
            //  everything or else elements that don't match will
            //  be overwritten at load time
            if (!matches.MatchesAny)
            {
                n.CreateAttribute(null, "matchRange", String.Empty, matches.ToString());
            }

            n.CreateAttribute(null, "inputPattern", String.Empty, InputPattern);
            n.CreateAttribute(null, "outputPattern", String.Empty, OutputPattern);
            // Boolean.ToString writes "True" or "False", which Boolean.TryParse in the XML
            // constructor accepts.
            n.CreateAttribute(null, "outputInvariant", String.Empty, OutputInvariant.ToString());

            foreach (ExtrapolationStep step in steps)
            {
                // AppendChildElement leaves the navigator on the parent. Moving to the first child
                // and then stepping with MoveToNext until it fails lands on the step just
                // appended, so the attributes below go onto that step.
                n.AppendChildElement(null, "step", String.Empty, null);
                n.MoveToFirstChild();
                while (n.MoveToNext())
                { }

                n.CreateAttribute(null, "coordinateSystem", String.Empty, step.CoordinateSystem.ToString());
                // A None step writes only its coordinate system, which matches the constructor
                // building a None step from that attribute alone.
                if (!(step.CoordinateSystem == ExtrapolationCoordinateSystem.None))
                {
                    n.CreateAttribute(null, "axis", String.Empty, step.Axis);
                    // Invariant culture keeps the decimal point stable, so the constructor's
                    // invariant parse reads the same number back.
                    n.CreateAttribute(null, "distance", String.Empty, step.Distance.ToString(CultureInfo.InvariantCulture));
                    // The toward attributes appear only when TowardMode is true. When they are
                    // missing on load, the constructor uses false and 0.0.
                    if (step.TowardMode)
                    {
                        n.CreateAttribute(null, "towardMode", String.Empty, step.TowardMode.ToString());
                        n.CreateAttribute(null, "towardValue", String.Empty, step.TowardValue.ToString(CultureInfo.InvariantCulture));
                    }
                }

                // Returning to the item element here means the next step is appended as a sibling
                // rather than nested inside this one.
                n.MoveToParent();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtrapolationItem"/> class. Initializes
        /// the instance from the given XML source.
        /// </summary>
        /// <param name="xmlSource">The object from which the <see cref="ExtrapolationItem"/> is to be created.</param>
        /// <param name="fileName">The filename from which the <paramref name="xmlSource"/> was loaded
        /// (used in diagnostics).</param>
        public ExtrapolationItem(IXPathNavigable xmlSource, string fileName)
            : base(xmlSource, fileName)
        {
            if (xmlSource == null)
            {
                throw new System.ArgumentNullException("xmlSource");
            }

            XPathNavigator n = xmlSource.CreateNavigator();

            // XPathNavigator.GetAttribute returns an empty string for a missing attribute. An
            // omitted matchRange therefore reaches RangeIsValid as empty, and AddXmlAttributes
            // omits it for match-everything ranges.
            string matchRange = n.GetAttribute("matchRange", String.Empty);
            if (!DBConfiguration.RangeIsValid(matchRange))
            {
                throw new InvalidSectionFileFormatException(String.Format(CultureInfo.InvariantCulture, "Invalid matchList attribute on {0} '{1}' in section file '{2}'.", new object[] { n.Name, Name, fileName }));
            }
            matches = new MatchList(matchRange);

            inputPattern = n.GetAttribute("inputPattern", String.Empty);
            // Empty patterns are accepted here so placeholder rules load. The wildcard-count
            // agreement is checked only by IsValid.
            if (!String.IsNullOrEmpty(inputPattern) &&
                !DBConfiguration.ExtrapolationPatternIsValid(inputPattern))
            {
                throw new InvalidSectionFileFormatException(String.Format(CultureInfo.InvariantCulture, "Invalid inputPattern attribute on {0} '{1}' in section file '{2}'.", new object[] { n.Name, Name, fileName }));
            }

            outputPattern = n.GetAttribute("outputPattern", String.Empty);
            if (!String.IsNullOrEmpty(outputPattern) &&
                !DBConfiguration.ExtrapolationPatternIsValid(outputPattern))
            {
                throw new InvalidSectionFileFormatException(String.Format(CultureInfo.InvariantCulture, "Invalid outputPattern attribute on {0} '{1}' in section file '{2}'.", new object[] { n.Name, Name, fileName }));
            }

            string outputInvariantAttribute = n.GetAttribute("outputInvariant", String.Empty);
            // A missing outputInvariant attribute leaves the field at its default of false.
            if (!String.IsNullOrEmpty(outputInvariantAttribute))
            {
                if (!Boolean.TryParse(outputInvariantAttribute, out this.outputInvariant))
                {
                    throw new InvalidSectionFileFormatException(String.Format(CultureInfo.InvariantCulture, "Invalid outputInvariant attribute on {0} '{1}' in section file '{2}'.", new object[] { n.Name, Name, fileName }));
                }
            }

            // The list is created before the early return, so an element with no children still
            // ends up with an empty Steps collection.
            steps = new Collection<ExtrapolationStep>();

            if (!n.MoveToFirstChild())
            {
                return;
            }

            do
            {
                // A continue inside a do-while jumps to the MoveToNext condition, so elements that
                // are not steps are skipped and the loop still advances.
                if (n.Name != "step")
                {
                    continue;
                }

                try
                {
                    // Enum.Parse throws on an empty or unknown name, and the catch below turns
                    // that into a format error.
                    ExtrapolationCoordinateSystem system = (ExtrapolationCoordinateSystem)Enum.Parse(typeof(ExtrapolationCoordinateSystem), n.GetAttribute("coordinateSystem", String.Empty));
                    if (system == ExtrapolationCoordinateSystem.None)
                    {
                        steps.Add(new ExtrapolationStep() { CoordinateSystem = system });
                    }
                    else
                    {
                        string axis = n.GetAttribute("axis", String.Empty);
                        double distance = double.Parse(n.GetAttribute("distance", String.Empty), CultureInfo.InvariantCulture);
                        bool towardMode = false;
                        double towardValue = 0.0;
                        // When towardMode is present, even as "False", towardValue is parsed as
                        // well.
                        string s = n.GetAttribute("towardMode", String.Empty);
                        if (!String.IsNullOrEmpty(s))
                        {
                            towardMode = Boolean.Parse(s);
                            towardValue = Double.Parse(n.GetAttribute("towardValue", String.Empty), CultureInfo.InvariantCulture);
                        }

                        steps.Add(new ExtrapolationStep()
                        {
                            CoordinateSystem = system,
                            Axis = axis,
                            Distance = distance,
                            TowardMode = towardMode,
                            TowardValue = towardValue
                        });
                    }
                }
                catch
                {
                    // Any parse failure inside a step, such as a bad enum, number or boolean,
                    // becomes one format error naming the element, the item and the file. The
                    // original exception is not kept.
                    throw new InvalidSectionFileFormatException(String.Format(CultureInfo.InvariantCulture, "Invalid attribute values on {0} '{1}' in section file '{2}'.", new object[] { n.Name, Name, fileName }));
                }
            }
            while (n.MoveToNext());

            // Takes the navigator from the last child back up to the item element.
            n.MoveToParent();
        }

        /// <summary>
        /// Initializes a new instance of <see cref="ExtrapolationItem"/> to a "blank" state.
        /// </summary>
        public ExtrapolationItem()
            : base()
        {
            // A blank rule has a match-everything list and no steps, which IsValid treats as a
            // placeholder.
            matches = new MatchList();
            steps = new Collection<ExtrapolationStep>();
        }

        #endregion
        #region Extrapolation Methods

        /// <summary>
        /// Extrapolates the determined items.
        /// </summary>
        /// <returns>The generated location items.</returns>
        internal List<Item> Extrapolate()
        {
            // check for invalid or null rule
            List<Item> generated = new List<Item>();
            // IsValid accepts the empty placeholder, so the pattern checks are still needed to
            // return an empty list for it. The result is never null.
            if (!IsValid ||
                String.IsNullOrEmpty(InputPattern) ||
                String.IsNullOrEmpty(OutputPattern))
            {
                return generated;
            }

            // The regex is matched against each item's full name. For wildcard patterns it must
            // expose a group named index, which is read below.
            Regex inputRegex = DBConfiguration.RegexFromItemPattern(this.Section.Name, InputPattern);
            bool wildCarded = (DBConfiguration.NumberOfWildcards(InputPattern) > 0);

            foreach (Item i in this.Section.Items)
            {
                LocationItem locationItem = i as LocationItem;
                // Only valid location items with valid locations can be sources, so other rules
                // and items of other kinds are ignored.
                if (locationItem == null || !locationItem.IsValid || !locationItem.Location.Valid)
                {
                    continue;
                }

                // does this item match the regex and (if wildcarded) the
                //  matchlist?
                Match m = inputRegex.Match(locationItem.FullName);
                if (!m.Success)
                {
                    continue;
                }

                int index = 0;
                if (wildCarded)
                {
                    // The digits captured by the wildcard become the index. The match list filters
                    // only wildcard rules, and matchRange has no effect on plain-name rules.
                    index = int.Parse(m.Result("${index}"), CultureInfo.InvariantCulture);
                    if (!Matches.Matches(index))
                    {
                        continue;
                    }
                }

                string outputName;
                if (wildCarded)
                {
                    // String.Replace substitutes every '#'. For example, index 3 turns "a#.safe"
                    // into "a3.safe".
                    outputName = OutputPattern.Replace("#", index.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    outputName = OutputPattern;
                }

                // if we've already generated a name don't do that again.
                if (this.Section.ItemDictionary.ContainsKey(outputName))
                {
                    continue;
                }

                // now perform each of the steps as individual steps
                Location result = ExtrapolateFromLocation(locationItem);
                // A null result means a step failed, and a diagnostic has already been recorded,
                // so this source is silently skipped.
                if (result != null)
                {
                    // The new item points at the section but is not added to it here. The caller
                    // receives it only through the returned list.
                    LocationItem gen = new LocationItem(result);
                    gen.Name = outputName;
                    gen.Modified = true;
                    gen.AutoGenerated = true;
                    gen.Comment = "Derived by rule '" + Name + "'";
                    gen.Section = this.Section;

                    // save to the list of new locations
                    generated.Add(gen);
                }
            }

            return generated;
        }

        private Location ExtrapolateFromLocation(LocationItem item)
        {
            // Working on a deep clone leaves the source item untouched, even when a later step
            // fails and the clone is thrown away.
            Location loc = item.Location.DeepClone();
            // The OR means a rule can mark its output offset invariant but never clears invariance
            // carried over from the source.
            loc.OffsetInvariant |= outputInvariant;

            //Joint Steps
            JointLocation jLoc = loc as JointLocation;
            // With no steps, either branch returns the clone unchanged apart from the invariance
            // flag. Steps run in list order, and the first failure aborts the whole location.
            if (jLoc != null)
            {
                foreach (ExtrapolationStep step in Steps)
                {
                    switch (step.CoordinateSystem)
                    {
                        case ExtrapolationCoordinateSystem.None:
                            break;
                        case ExtrapolationCoordinateSystem.Cartesian:
                        case ExtrapolationCoordinateSystem.Tool:
                            // A joint location can only take Joint and None steps. Any Cartesian
                            // or Tool step rejects the whole location with an error naming the
                            // source and this rule.
                            this.Section.Database.AddDatabaseDiagnostic(
                                DiagnosticSeverity.Error,
                                item.FullName,
                                String.Format(CultureInfo.InvariantCulture, "Cannot extrapolate from a joint location using rule '{0}'.", new object[] { FullName }));
                            return null;

                        case ExtrapolationCoordinateSystem.Joint:
                            // ApplyJointStep changes jLoc in place. Because jLoc is the same
                            // object as loc, the assignment below only restates that.
                            if (!this.ApplyJointStep(jLoc, step))
                            {
                                return null;
                            }
                            loc = jLoc;
                            break;
                    }
                }
            }
            
            //Cartesian Steps
            else
            {
                CartesianLocation cLoc = loc as CartesianLocation;
                if (cLoc != null)
                {
                    foreach (ExtrapolationStep step in Steps)
                    {
                        switch (step.CoordinateSystem)
                        {
                            case ExtrapolationCoordinateSystem.None:
                                break;

                            case ExtrapolationCoordinateSystem.Joint:
                                // A Cartesian location cannot take joint steps, so the rule is
                                // rejected for this source with an error diagnostic.
                                this.Section.Database.AddDatabaseDiagnostic(
                                    DiagnosticSeverity.Error,
                                    item.FullName,
                                    String.Format(CultureInfo.InvariantCulture, "Cannot extrapolate from a Cartesian location using rule '{0}'.", new object[] { FullName }));
                                return null;

                            case ExtrapolationCoordinateSystem.Cartesian:
                                if (!this.ApplyCartesianStep(cLoc, step))
                                {
                                    return null;
                                }
                                loc = cLoc;
                                break;

                            case ExtrapolationCoordinateSystem.Tool:
                                if (!this.ApplyToolStep(cLoc, step))
                                {
                                    return null;
                                }
                                loc = cLoc;
                                break;
                        }
                    }
                    loc = cLoc;
                }
                else
                {
                    // Locations that are neither joint nor Cartesian are not supported and produce
                    // an error for each matching source.
                    this.Section.Database.AddDatabaseDiagnostic(
                        DiagnosticSeverity.Error,
                        item.FullName,
                        String.Format(CultureInfo.InvariantCulture, "Cannot extrapolate from this type of location using rule '{0}'.", new object[] { FullName }));
                    return null;
                }
            }

            return loc;
        }

        /// <summary>
        /// Moves the location along a base-frame axis, or turns it about one, by Distance.
        /// Rotations leave the position where it is because their translation is zero. An unknown
        /// axis name records a warning and returns false, which makes the caller drop the location.
        /// </summary>
        private bool ApplyCartesianStep(CartesianLocation cLoc, ExtrapolationStep step)
        {
            Transform t;
            // Axis names are compared after ToLowerInvariant, so "X" and "Around Z" are accepted.
            switch (step.Axis.ToLowerInvariant())
            {
                case "x":
                    t = new Transform(Vector3.XAxis * step.Distance, Quaternion.Identity);
                    break;
                case "y":
                    t = new Transform(Vector3.YAxis * step.Distance, Quaternion.Identity);
                    break;
                case "z":
                    t = new Transform(Vector3.ZAxis * step.Distance, Quaternion.Identity);
                    break;
                case "around x":
                    t = new Transform(Vector3.Zero, new Quaternion(Vector3.XAxis, step.Distance));
                    break;
                case "around y":
                    t = new Transform(Vector3.Zero, new Quaternion(Vector3.YAxis, step.Distance));
                    break;
                case "around z":
                    t = new Transform(Vector3.Zero, new Quaternion(Vector3.ZAxis, step.Distance));
                    break;

                default:
                    this.Section.Database.AddDatabaseDiagnostic(DiagnosticSeverity.Warning,
                        FullName,
                        String.Format(CultureInfo.InvariantCulture, "Bad axis '{0}' specified in Cartesian extrapolation step.", new object[] { step.Axis }));
                    return false;
            }

            // The translation is added directly to the position. For example, "x" with Distance 10
            // adds 10 to the X coordinate whatever the tool orientation is.
            cLoc.Position.Position += t.Position;
            // The step rotation is multiplied on the left of the existing orientation.
            cLoc.Position.Orientation = t.Orientation * cLoc.Position.Orientation;

            return true;
        }

        /// <summary>
        /// Same axis table as ApplyCartesianStep, except the rotations are named roll, pitch and
        /// yaw. The location is displaced through DisplaceRelative rather than by plain addition.
        /// </summary>
        private bool ApplyToolStep(CartesianLocation cLoc, ExtrapolationStep step)
        {
            Transform t;
            switch (step.Axis.ToLowerInvariant())
            {
                case "x":
                    t = new Transform(Vector3.XAxis * step.Distance, Quaternion.Identity);
                    break;
                case "y":
                    t = new Transform(Vector3.YAxis * step.Distance, Quaternion.Identity);
                    break;
                case "z":
                    t = new Transform(Vector3.ZAxis * step.Distance, Quaternion.Identity);
                    break;
                case "roll":
                    t = new Transform(Vector3.Zero, new Quaternion(Vector3.XAxis, step.Distance));
                    break;
                case "pitch":
                    t = new Transform(Vector3.Zero, new Quaternion(Vector3.YAxis, step.Distance));
                    break;
                case "yaw":
                    t = new Transform(Vector3.Zero, new Quaternion(Vector3.ZAxis, step.Distance));
                    break;

                default:
                    this.Section.Database.AddDatabaseDiagnostic(DiagnosticSeverity.Warning,
                        FullName,
                        String.Format(CultureInfo.InvariantCulture, "Bad axis '{0}' specified in Tool extrapolation step.", new object[] { step.Axis }));
                    return false;
            }

            cLoc.Position.DisplaceRelative(t.Position);
            // The step rotation is multiplied on the right, the reverse of the order used in
            // ApplyCartesianStep.
            cLoc.Position.Orientation = cLoc.Position.Orientation * t.Orientation;

            return true;
        }

        private bool ApplyJointStep(JointLocation jLoc, ExtrapolationStep step)
        {
            int axisNumber;
            // The axis must be an integer from 0 to AxisLocation.NumberOfAxes minus one. Anything
            // else records a warning and fails the step.
            if (!Int32.TryParse(step.Axis,
                System.Globalization.NumberStyles.Integer,
                CultureInfo.InvariantCulture,
                out axisNumber) ||
                axisNumber < 0 || axisNumber >= AxisLocation.NumberOfAxes)
            {
                this.Section.Database.AddDatabaseDiagnostic(DiagnosticSeverity.Warning,
                    FullName,
                    String.Format(CultureInfo.InvariantCulture, "Bad axis number '{0}' specified in Joint extrapolation step.", new object[] { step.Axis }));
                return false;
            }

            // Toward mode moves the joint toward TowardValue, and a non-negative Distance stops it
            // there. For example, at 10 with target 15 and Distance 8: d is 5, s is 8 and gets
            // clamped to 5, giving 15. At 10 with target 4 and Distance 3: d is -6 and s is -3,
            // giving 7.
            if (step.TowardMode)
            {
                double d = step.TowardValue - jLoc[axisNumber];
                bool positive = step.Distance >= 0;
                double s = step.Distance;
                if (d < 0)
                {
                    s = -s;
                }
                // A negative Distance skips the clamp and moves away from the target. For example,
                // at 10 with target 15 and Distance -2 the result is 8. When d is 0 and Distance
                // is positive, s is clamped to 0, so a joint already at the target stays there.
                if (positive)
                {
                    if (s > 0 && s > d)
                    {
                        s = d;
                    }
                    else if (s < 0 && s < d)
                    {
                        s = d;
                    }
                }
                jLoc[axisNumber] = jLoc[axisNumber] + s;
            }
            else
            {
                // Without toward mode the step is a plain relative move of Distance on that axis.
                jLoc[axisNumber] = jLoc[axisNumber] + step.Distance;    
            }

            return true;
        }

        #endregion
        #region Cloning

        /// <summary>
        /// Copies all of the properties and fields of <i>this</i> instance of
        ///  <see cref="ExtrapolationItem"/> into the given <paramref name="clone"/>.
        /// </summary>
        /// <param name="clone">The destination <see cref="ExtrapolationItem">ExtrapolationItem
        /// </see> to be initialized.</param>
        protected internal void CopyIntoClone(ExtrapolationItem clone)
        {
            // The base fields are copied first. The copies below give the clone its own match list
            // and its own step objects, so editing one rule leaves the other unchanged.
            base.CopyIntoClone(clone);

            clone.inputPattern = this.inputPattern;
            clone.matches = new MatchList(this.matches);
            clone.outputPattern = this.outputPattern;
            clone.outputInvariant = this.outputInvariant;
            // Clear needs clone.steps to exist already. Both constructors create it, including the
            // blank one that DeepClone uses.
            clone.steps.Clear();

            foreach (ExtrapolationStep step in steps)
            {
                clone.Steps.Add(new ExtrapolationStep(step));
            }
        }

        /// <summary>
        /// Returns a deep clone of <i>this</i> ExtrapolationItem.
        /// </summary>
        /// <returns>The cloned ExtrapolationItem.</returns>
        public override Item DeepClone()
        {
            // The blank constructor supplies an empty step list and a match list, and
            // CopyIntoClone then overwrites every field from this instance.
            ExtrapolationItem result = new ExtrapolationItem();
            this.CopyIntoClone(result);

            return result;
        }
        #endregion
    }
}
