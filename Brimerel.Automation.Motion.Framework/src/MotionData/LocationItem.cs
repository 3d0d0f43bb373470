/*
 * Holds a robot location together with a needs-verification flag as an Item, and converts it to
 * and from XML attributes on a section element. The XML constructor reads "space" to choose the
 * location type ("j" joint, "m" motor, "c" cartesian, "x" generic) and "data" for its
 * space-separated numbers. AddXmlAttributes writes the same attributes back in a form that
 * constructor reads again. Assigning either property sets Modified, and DeepClone builds a new
 * item and fills it through CopyIntoClone.
 */
using System;
using System.Xml.XPath;
using Brimerel.Automation.Motion.Framework.Locations;
using System.Globalization;
using System.Text;
using System.Xml;

namespace Brimerel.Automation.Motion.Framework.MotionData
{
    /// <summary>
    /// Item holding lcoations
    /// </summary>
    public class LocationItem : Item
    {
        #region Data Members

        /// <summary>
        /// Verification state
        /// </summary>
        private bool needsVerification;

        /// <summary>
        /// The location
        /// </summary>
        private GenericLocation location;

        /// <summary>
        /// The verification state
        /// </summary>
        public bool NeedsVerification
        {
            get { return this.needsVerification; }
            // Setting the flag always marks the item as changed, even when the value is the same
            // as before.
            set
            {
                this.needsVerification = value;
                Modified = true;
            }
        }

        /// <summary>
        /// The location
        /// </summary>
        public GenericLocation Location
        {
            get { return this.location; }

            // The location object is stored as given, so changes made later to that object are not
            // seen by this setter and do not set Modified.
            set
            {
                this.location = value;
                Modified = true;
            }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Default Constructor
        /// </summary>
        public LocationItem()
        {
            // An item built this way holds a generic location, which is saved with space "x" and
            // no data.
            location = new GenericLocation();
            Modified = true;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="location">location</param>
        public LocationItem(GenericLocation location)
        {
            // The caller's object is kept by reference, not copied.
            this.location = location;
            Modified = true;
        }

        /// <summary>
        /// FROM XML Constructor
        /// </summary>
        /// <param name="xmlSource">The XML Data to load from</param>
        /// <param name="fileName">Name of the data file from which the section is read (or null if data is not read from a file)</param>
        public LocationItem(IXPathNavigable xmlSource, string fileName)
            : base(xmlSource, fileName)
        {
            // null check
            if (xmlSource == null) throw new ArgumentNullException("xmlSource");

            // Every attribute below is read from the element this navigator is positioned on.
            XPathNavigator navigator = xmlSource.CreateNavigator();

            string tmp;

            // Defaults to false when "nooffset" is missing or empty.
            bool noOffset = false;
            tmp = navigator.GetAttribute("nooffset", string.Empty);
            if (!string.IsNullOrEmpty(tmp))
            {
                // XmlConvert.ToBoolean accepts "true", "false", "1" and "0", so it reads the
                // "1"/"0" that AddXmlAttributes writes; any other text throws FormatException.
                noOffset = XmlConvert.ToBoolean(tmp);
            }

            tmp = navigator.GetAttribute("needsVerification", string.Empty);
            if (!string.IsNullOrEmpty(tmp))
            {
                // bool.Parse accepts only "true" or "false", ignoring case, and throws
                // FormatException on "1".
                needsVerification = bool.Parse(tmp);
            }

            // With no "space" attribute the item gets an empty generic location, and "data", the
            // radii and "pose" are not read.
            string space = navigator.GetAttribute("space", string.Empty);
            if (!string.IsNullOrEmpty(space))
            {
                // Missing radii default to 0.0 for both joint and cartesian locations.
                tmp = navigator.GetAttribute("angularRadius", string.Empty);
                double angularRadius;
                if (!string.IsNullOrEmpty(tmp))
                {
                    angularRadius = XmlConvert.ToDouble(tmp);
                }
                else
                {
                    angularRadius = 0.0;
                }

                tmp = navigator.GetAttribute("linearRadius", string.Empty);
                double linearRadius;
                if (!string.IsNullOrEmpty(tmp))
                {
                    linearRadius = XmlConvert.ToDouble(tmp);
                }
                else
                {
                    linearRadius = 0.0;
                }

                string[] parts = null;
                tmp = navigator.GetAttribute("data", string.Empty);
                if (!string.IsNullOrEmpty(tmp))
                {
                    // Values are split on single spaces, the separator AddXmlAttributes uses.
                    parts = tmp.Split(' ');
                }

                string pose = null;
                tmp = navigator.GetAttribute("pose", string.Empty);
                if (!string.IsNullOrEmpty(tmp))
                {
                    pose = tmp;
                }

                switch (space)
                {
                    case "j":
                        JointLocation joint = new JointLocation();
                        // Values fill axes 0, 1, 2 and so on in the order they appear.
                        int i = 0;
                        foreach (string p in parts)
                        {
                            joint[i++] = XmlConvert.ToDouble(p);
                        }
                        // A location loaded from data is marked valid and takes both radii and the
                        // offset flag.
                        joint.Valid = true;
                        joint.AngularRadius = angularRadius;
                        joint.LinearRadius = linearRadius;
                        joint.OffsetInvariant = noOffset;

                        location = joint;
                        break;

                    case "m":
                        MotorLocation motor = new MotorLocation();
                        i = 0;
                        foreach (string p in parts)
                        {
                            motor[i++] = XmlConvert.ToDouble(p);
                        }
                        motor.Valid = true;
                        // Motor locations take OffsetInvariant from the nooffset attribute, and
                        // their radii are not read.
                        motor.OffsetInvariant = noOffset;

                        location = motor;
                        break;

                    case "c":
                        CartesianLocation cartesian = new CartesianLocation();
                        // Layout is position X Y Z, then the four orientation values in the order
                        // AddXmlAttributes writes them (X Y Z W). Fewer than seven values makes
                        // parts[index] throw IndexOutOfRangeException.
                        cartesian.Position = new Transform(
                            new Vector3(
                                XmlConvert.ToDouble(parts[0]),
                                XmlConvert.ToDouble(parts[1]),
                                XmlConvert.ToDouble(parts[2])),
                            new Quaternion(
                                XmlConvert.ToDouble(parts[3]),
                                XmlConvert.ToDouble(parts[4]),
                                XmlConvert.ToDouble(parts[5]),
                                XmlConvert.ToDouble(parts[6])));
                        // The eighth value is the extra axis and is optional, so data holding
                        // seven values gives ExtraAxis 0.0.
                        if (parts.Length > 7)
                        {
                            cartesian.ExtraAxis = XmlConvert.ToDouble(parts[7]);
                        }
                        else
                        {
                            cartesian.ExtraAxis = 0.0;
                        }
                        cartesian.AngularRadius = angularRadius;
                        cartesian.LinearRadius = linearRadius;
                        cartesian.Valid = true;
                        cartesian.OffsetInvariant = noOffset;
                        // A missing pose is stored as an empty string rather than null.
                        cartesian.Pose = string.IsNullOrEmpty(pose) ? "" : pose;

                        location = cartesian;
                        break;

                    case "x":
                        // Space "x" gives a new generic location, and the data, radii and nooffset
                        // attributes are not applied to it.
                        location = new GenericLocation();
                        break;

                    default:
                        // The message names the bad space value, the element, the item name and
                        // the file name, which is empty in the text when the data did not come
                        // from a file.
                        throw new InvalidSectionFileFormatException(
                            string.Format(
                                CultureInfo.InvariantCulture,
                                "Invalid space attribute '{0}' on {1} '{2}' in section file '{3}'.",
                                space,
                                navigator.Name,
                                Name,
                                fileName));
                }
            }
            else
            {
                location = new GenericLocation();
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Adds the XML attributes of this item
        /// </summary>
        /// <param name="xmlSink">The XML Data to save to</param>
        protected internal override void AddXmlAttributes(IXPathNavigable xmlSink)
        {
            // Throws an ArgumentNullException if xmlSink is null.
            if (xmlSink == null) throw new ArgumentNullException("xmlSink");
            
            // Attributes held by the base item are written before the location attributes.
            base.AddXmlAttributes(xmlSink);

            // A sink that is already a navigator is used directly, so attributes are added to the
            // element it is positioned on.
            XPathNavigator navigator = xmlSink as XPathNavigator;

            if (navigator == null)
            {
                navigator = xmlSink.CreateNavigator();
            }

            string space;              // the space of the location
            StringBuilder values = null;         // the data values of the location
            string angularRadius = null;
            string linearRadius = null;
            string pose = null;

            // A location that is none of the three types tested here is saved as "x".
            if (location is CartesianLocation)
            {
                CartesianLocation cartesian = location as CartesianLocation;
                space = "c";
                values = new StringBuilder();
                values.Append(cartesian.Position.Position.X.ToString(CultureInfo.InvariantCulture));
                values.Append(" ");
                values.Append(cartesian.Position.Position.Y.ToString(CultureInfo.InvariantCulture));
                values.Append(" ");
                values.Append(cartesian.Position.Position.Z.ToString(CultureInfo.InvariantCulture));
                values.Append(" ");
                values.Append(cartesian.Position.Orientation.X.ToString(CultureInfo.InvariantCulture));
                values.Append(" ");
                values.Append(cartesian.Position.Orientation.Y.ToString(CultureInfo.InvariantCulture));
                values.Append(" ");
                values.Append(cartesian.Position.Orientation.Z.ToString(CultureInfo.InvariantCulture));
                values.Append(" ");
                values.Append(cartesian.Position.Orientation.W.ToString(CultureInfo.InvariantCulture));
                values.Append(" ");
                // All eight values are always written, so reading the output back takes the
                // parts.Length > 7 branch and keeps ExtraAxis.
                values.Append(cartesian.ExtraAxis.ToString(CultureInfo.InvariantCulture));
                angularRadius = cartesian.AngularRadius.ToString(CultureInfo.InvariantCulture);
                linearRadius = cartesian.LinearRadius.ToString(CultureInfo.InvariantCulture);
                pose = cartesian.Pose;
            }
            else if (location is JointLocation)
            {
                JointLocation joint = location as JointLocation;
                space = "j";
                values = new StringBuilder();
                // Writes AxisLocation.NumberOfAxes values, in the same axis order the reader fills
                // them.
                for (int i = 0; i < AxisLocation.NumberOfAxes; i++)
                {
                    if (i != 0)
                    {
                        values.Append(" ");
                    }
                    values.Append(joint.GetAxis(i).ToString(CultureInfo.InvariantCulture));
                }
                angularRadius = joint.AngularRadius.ToString(CultureInfo.InvariantCulture);
                linearRadius = joint.LinearRadius.ToString(CultureInfo.InvariantCulture);
            }
            else if (location is MotorLocation)
            {
                MotorLocation motor = location as MotorLocation;
                space = "m";
                // Motor locations write no radii, and the reader does not read radii for them
                // either.
                values = new StringBuilder();
                for (int i = 0; i < AxisLocation.NumberOfAxes; i++)
                {
                    if (i != 0)
                    {
                        values.Append(" ");
                    }
                    values.Append(motor.GetAxis(i).ToString(CultureInfo.InvariantCulture));
                }
            }
            else // GenericLocation
            {
                space = "x";
            }

            // create attributes
            navigator.CreateAttribute(string.Empty, "space", string.Empty, space);
            // Written as "1"/"0", which the reader's XmlConvert.ToBoolean accepts.
            navigator.CreateAttribute(string.Empty, "nooffset", string.Empty, location.OffsetInvariant ? "1" : "0");
            // Written only when true; a missing attribute reads back as false.
            if (needsVerification)
            {
                navigator.CreateAttribute(string.Empty, "needsVerification", string.Empty, "true");
            }
            // Radius strings stay null for motor and generic locations and are skipped; a zero
            // radius is still written as "0".
            if (!string.IsNullOrEmpty(angularRadius))
            {
                navigator.CreateAttribute(string.Empty, "angularRadius", string.Empty, angularRadius);
            }
            if (!string.IsNullOrEmpty(linearRadius))
            {
                navigator.CreateAttribute(string.Empty, "linearRadius", string.Empty, linearRadius);
            }
            // Generic locations leave values null, so they get no "data" attribute.
            if (values != null)
            {
                navigator.CreateAttribute(string.Empty, "data", string.Empty, values.ToString());
            }
            // Only cartesian locations with a non-empty pose write "pose".
            if (!string.IsNullOrEmpty(pose))
            {
                navigator.CreateAttribute(string.Empty, "pose", string.Empty, pose);
            }
        }

        /// <summary>
        /// Copies all data to the clone
        /// </summary>
        /// <param name="clone">The clone to fill</param>
        protected internal void CopyIntoClone(LocationItem clone)
        {
            // Base item data is copied first, then the fields of this class.
            base.CopyIntoClone(clone);
            clone.needsVerification = needsVerification;
            // The location is copied too, so a change made through the clone's location leaves
            // this item untouched.
            clone.location = location == null ? null : location.DeepClone();
        }

        #endregion

        #region IDeepCloneable methods

        /// <summary>
        /// Makes a deep clone of the item
        /// </summary>
        /// <returns>The clone</returns>
        public override Item DeepClone()
        {
            // The generic location from the default constructor is replaced in CopyIntoClone by a
            // deep copy of this item's location.
            LocationItem clone = new LocationItem();
            CopyIntoClone(clone);
            return clone;
        }

        #endregion
    }
}
