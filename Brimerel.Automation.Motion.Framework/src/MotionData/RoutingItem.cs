using System;
using System.Xml.XPath;
using System.Globalization;

namespace Brimerel.Automation.Motion.Framework.MotionData {

    /// <summary>
    /// A Database entry describing an item used when doing motion planning.
    /// </summary>
    /// <remarks>
    /// <para>Important point: all data must be available via public properties on this class
    /// since contents will be written into the application configuration
    /// to be available to the local Variable teach UI assembly with its reference
    /// to the OLD Motion.Framework.dll.</para>
    /// </remarks>
    [System.Xml.Serialization.XmlInclude(typeof(RegionItem))]
    [System.Xml.Serialization.XmlInclude(typeof(PathItem))]
    public abstract class RoutingItem : Item {
        MatchList matches;
        double capsuleRadius;
        bool straightLine;
        RequiredGripCommandState requiredGripperState;

        /// <summary>
        /// Construct part of a motion planning database from this object
        /// </summary>
        /// <param name="database">
        /// The <see cref="MotionData.Database"/>
        /// that owns this
        /// <see cref="MotionData.RoutingItem"/>
        /// </param>
        public abstract void ConstructPlannerEdges(Database database);

        /// <summary>
        /// List of indices of LocationGraphNode's that this item should be applied to.
        /// </summary>
        public MatchList Matches {
            get { return matches; }
            set { matches = value; }
        }

        /// <summary>
        /// Capsule radius to be used when planning a path involving this item.
        /// </summary>
        public double CapsuleRadius {
            get { return capsuleRadius; }
            set { capsuleRadius = value; }
        }

        /// <summary>
        /// Indicates whether a path involving this item will try to have a straight
        /// line in Cartesian space.
        /// </summary>
        public bool StraightLine {
            get { return straightLine; }
            set { straightLine = value; }
        }

        /// <summary>
        /// Indicates the permissible state of the gripper for this item
        /// to be included in a path.
        /// </summary>
        /// <remarks>
        /// <para>This value will never be 'Ambiguous'.</para>
        /// </remarks>
        public RequiredGripCommandState RequiredGripperState {
            get { return requiredGripperState; }
            set { requiredGripperState = value; }
        }

        /// <summary>
        /// Return true if the properties in the specific class at all levels of inheritance
        /// are sufficient to conclude that this configuration item is valid.
        /// </summary>
        public override bool IsValid {
            // A capsule radius below 1 or a null match list makes the item invalid; 1 is also the
            // default radius.
            get {
                return base.IsValid &&
                    this.CapsuleRadius >= 1 &&
                    this.Matches != null;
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
            // Default values are not written, so a file round trip restores them through the
            // constructor defaults: all indices, radius 1.0, no straight line, gripper state Any.
            if (!this.matches.MatchesAny)
                navigator.CreateAttribute(null, "matchRange", string.Empty, this.matches.ToString());
            if (this.capsuleRadius != 1.0)
                navigator.CreateAttribute(null, "capsuleRadius", string.Empty, this.capsuleRadius.ToString(CultureInfo.InvariantCulture));
            if (this.StraightLine)
                navigator.CreateAttribute(null, "straightLine", string.Empty, "1");
            if (this.RequiredGripperState != RequiredGripCommandState.Any)
                navigator.CreateAttribute(null, "requiredGripperState", string.Empty, this.RequiredGripperState.ToString());
        }

        /// <summary>
        /// Construct a <see cref="MotionData.RoutingItem"/> from supplied data.
        /// </summary>
        /// <param name="xmlSource">
        /// Should be a
        /// <see cref="MotionData.SectionBuilder"/>
        /// or an
        /// <see cref="MotionData.Item"/>
        /// or an
        /// <see cref="MotionData.Section"/>.
        /// </param>
        /// <param name="fileName">Name of file being parsed</param>
        /// <exception cref="MotionData.InvalidSectionFileFormatException"></exception>
        protected RoutingItem(IXPathNavigable xmlSource, string fileName)
            : base(xmlSource, fileName) {
            if (xmlSource == null) {
                throw new ArgumentNullException("xmlSource");
            }
            XPathNavigator navigator = xmlSource.CreateNavigator();

            string matchesAttribute = navigator.GetAttribute("matchRange", string.Empty);
            // An absent matchRange must also pass RangeIsValid, because the empty string is passed
            // to it unchanged.
            if (!DBConfiguration.RangeIsValid(matchesAttribute)) {
                throw new InvalidSectionFileFormatException(
                    string.Format(CultureInfo.InvariantCulture,
                        "Invalid matchList attribute on {0} '{1}' in section file '{2}'.",
                        navigator.Name, this.Name, fileName));
            }
            this.matches = new MatchList(matchesAttribute);
            string capsuleRadiusAttribute = navigator.GetAttribute("capsuleRadius", string.Empty);
            if (!string.IsNullOrEmpty(capsuleRadiusAttribute)) {
                // Parsed with the invariant culture, matching how AddXmlAttributes writes it, so
                // "1.5" reads the same on any locale.
                this.capsuleRadius = double.Parse(capsuleRadiusAttribute, CultureInfo.InvariantCulture);
            } else {
                this.capsuleRadius = 1.0;
            }
            string straightLineAttribute = navigator.GetAttribute("straightLine", string.Empty);
            if (!string.IsNullOrEmpty(straightLineAttribute)) {
                // XmlConvert accepts only "true", "false", "1" or "0"; any other value throws
                // FormatException.
                this.straightLine = System.Xml.XmlConvert.ToBoolean(straightLineAttribute);
            }
            string requiredGripperStateAttribute = navigator.GetAttribute("requiredGripperState", string.Empty);
            if (!string.IsNullOrEmpty(requiredGripperStateAttribute)) {
                // An unrecognised gripper state is ignored and leaves the field at its default
                // enum value.
                switch (requiredGripperStateAttribute) {
                    case "Any":
                        this.RequiredGripperState = RequiredGripCommandState.Any;
                        break;
                    case "Opened":
                        this.RequiredGripperState = RequiredGripCommandState.Opened;
                        break;
                    case "Closed":
                        this.RequiredGripperState = RequiredGripCommandState.Closed;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Construct a <see cref="MotionData.RoutingItem"/> from defaults
        /// </summary>
        protected RoutingItem() {
            this.matches = new MatchList();
            this.capsuleRadius = 1.0;
        }

        /// <summary>
        /// Copy everything in this object into the supplied clone.
        /// </summary>
        /// <param name="clone"></param>
        protected internal void CopyIntoClone(RoutingItem clone) {
            base.CopyIntoClone(clone);
            // A new MatchList is built from the source so the clone's list is not shared.
            clone.matches = new MatchList(this.matches);
            clone.capsuleRadius = this.capsuleRadius;
            clone.straightLine = this.straightLine;
            clone.requiredGripperState = this.requiredGripperState;
        }

        /// <summary>
        /// Implementation of <see cref="MotionData.Item.DeepClone"/>
        /// </summary>
        /// <exception cref="System.NotImplementedException">Since this class is abstract.</exception>
        public override Item DeepClone() {
            // Every concrete subclass has to override DeepClone, because this base version always
            // throws.
            throw new NotImplementedException(Resources.unimplemented);
        }
    }
}
