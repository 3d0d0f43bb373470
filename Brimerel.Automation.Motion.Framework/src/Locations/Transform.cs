using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Brimerel.Automation.Motion.Framework.Locations 
{
    /// <summary>
    /// A single precision, right hand rotation, and translation transformation.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TransformConverter))]
    public class Transform
    {
        #region data
        /// <summary>
        /// Mutable reference type. Copy with DeepClone before changing a shared instance.
        /// </summary>
        private Vector3 position;
        private Quaternion orientation;
        #endregion
        #region accessors
        [BasicSetting, AdvancedSetting, ExpertSetting, Description("The position component."), TypeConverter(typeof(Vector3Converter))]
        public Vector3 Position { get { return this.position; } set { this.position = value; } }

        [BasicSetting, AdvancedSetting, ExpertSetting, Description("The orientation at the specified position."), TypeConverter(typeof(QuaternionConverter))]
        public Quaternion Orientation { get { return this.orientation; } set { this.orientation = value; } }

        /// <summary>
        /// Returns a new instance on every call, so changing the result leaves later callers
        /// unaffected.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public static Transform Identity { get { return new Transform(Vector3.Zero, Quaternion.Identity); } }

        /// <summary>
        /// Uses the zero quaternion, which differs from Identity. IsDefault tests for exactly this
        /// value.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public static Transform Default { get { return new Transform(Vector3.Zero, Quaternion.Zero); } }

        [Browsable(false)]
        [XmlIgnore]
        public bool IsIdentity { get { return this.Position == Vector3.Zero && this.Orientation == Quaternion.Identity; } }

        [Browsable(false)]
        [XmlIgnore]
        public bool IsDefault { get { return this.Position == Vector3.Zero && this.Orientation == Quaternion.Zero; } }
        #endregion
        #region constructors
        public Transform(Vector3 position, Quaternion orientation)
        {
            this.position = position;
            this.orientation = orientation;
        }

        /// <summary>
        /// Yields identity, not Default. A parameterless constructor is also what XmlSerializer
        /// needs.
        /// </summary>
        public Transform()
        {
            this.position = Vector3.Zero;
            this.orientation = Quaternion.Identity;
        }

        public Transform(Transform oldTransform)
        {
            this.position = oldTransform.position;
            this.orientation = oldTransform.orientation;
        }
        #endregion
        #region operators
        public Transform DeepClone()
        {
            return new Transform(this);
        }

        /// <summary>  Formats this object as a string.  </summary>
        public override string ToString()
        {
            // Identity is written as "Identity", which TryParse accepts in any letter case, so the
            // text round-trips.
            if (this.Position == Vector3.Zero && this.Orientation == Quaternion.Identity)
            {
                return "Identity";
            }
            else
            {
                return "{" + this.Position.ToString() + ", " + this.Orientation.ToString() + "}";
            }
        }

        /// <summary>  Tries to cast the string to the corresponding <see cref="Transform"/>.  </summary>
        /// <returns>True if cast was successful, false otherwise.</returns>
        /// <remarks>The string could either be simply "Identity", which represents a simple <see cref="Position"/>, and <see cref="Orientation"/>. or  have the format {X, Y, Z, W, V, U, S}</remarks>
        public static bool TryParse(string s, out Transform v)
        {
            Vector3 position = new Vector3();
            Quaternion orientation = new Quaternion();

            // Every failure path returns false with an identity transform in v, never null.
            if (string.IsNullOrEmpty(s))
            {
                v = new Transform();
                return false;
            }

            string content = s.Trim();
            if (content.Equals("Identity", StringComparison.OrdinalIgnoreCase))
            {
                v = Transform.Identity;
                return true;
            } 

            bool isValidContent =
                content.StartsWith("{", StringComparison.Ordinal) &&
                content.EndsWith("}", StringComparison.Ordinal);

            if (!isValidContent)
            {
                v = new Transform();
                return false;
            }


            // Removes the braces and splits on commas. For example, "{1, 2, 3, 1, 0, 0, 0}" gives
            // 7 parts: the first 3 are rejoined for the position and the last 4 for the
            // orientation.
            string[] splitContent = content.Substring(1, content.Length - 2)
                .Split(',');

            var isValid =
                    splitContent.Length == 7 &&
                    Vector3.TryParse(splitContent[0] + "," + splitContent[1] + "," + splitContent[2], out position) &&
                    Quaternion.TryParse(splitContent[3] + "," + splitContent[4] + "," + splitContent[5] + "," + splitContent[6], out orientation);

            if (!isValid)
            {
                v = new Transform();
                return false;
            }

            v = new Transform(position, orientation);
            return true;
        }

        /// <summary>  Casts the string to the corresponding <see cref="Transform"/>.  </summary>
        /// <exception cref="System.FormatException">If the string s is null or if it cannot be cast as a <see cref="Transform"/> </exception>
        /// <remarks>The string could either be simply "Identity", which represents a simple <see cref="Position"/>, and <see cref="Orientation"/>. or  have the format {X, Y, Z, W, V, U, S}</remarks>
        public static Transform Parse(string s)
        {
            Transform result;
            if (!TryParse(s, out result))
            {
                // Also thrown for null or empty input.
                throw new System.FormatException();
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// Apply a displacement in the coordinate system of a transformed object.
        /// </summary>
        /// <param name="a">The object to be transformed.</param>
        /// <param name="displacement">The displacement expresses in the coordinate system of the <see cref="Transform"/>.</param>
        /// <returns>A reference to the object <paramref name="a"/>.</returns>
        public static Transform DisplaceRelative(Transform a, Vector3 displacement)
        {
            if (a == null)
            {
                throw new ArgumentNullException("a");
            }

            // Rotates the displacement by the orientation as q·d·~q, then adds the vector part to
            // the position. Changes a in place and returns the same reference.
            a.Position = a.Position + (a.Orientation * new Quaternion(displacement) * ~a.Orientation).Axis;
            return a;
        }

        /// <summary>
        /// Apply a displacement in the coordinate system of a transformed object.
        /// </summary>
        /// <param name="displacement">The displacement expresses in the coordinate system of the <see cref="Transform"/>.</param>
        public void DisplaceRelative(Vector3 displacement)
        {
            // Changes this instance in place.
            this.Position = this.Position + (this.Orientation * new Quaternion(displacement) * ~this.Orientation).Axis;
        }
        #endregion
        #region standard methods
        /// <summary>  Indicates if two <see cref="Transform"/> objects are equal. </summary>
        /// <remarks>  Uses default value equality for the components of these two objects.</remarks>
        public static bool operator ==(Transform u, Transform v)
        {
            // Same reference, including both null, is equal. The casts to object keep the null
            // check from calling this operator again.
            if (object.ReferenceEquals(u, v))
                return true;
            else if (((object)u == null) || ((object)v == null))
                return false;

            return u.position == v.position && u.orientation == v.orientation;
        }

        /// <summary>  Indicates if two <see cref="Transform"/> objects are not equal. </summary>
        public static bool operator !=(Transform u, Transform v)
        {
            return !(u == v);
        }

        /// <summary>  Returns a value indicating if if the instance is equal to a specified object. </summary>
        public override bool Equals(object obj)
        {
            // Exact type match, so an instance of a derived type never equals a Transform.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            else
            {
                return this == (Transform)obj;
            }
        }

        /// <summary>  Returns the standard hash code for this object. </summary>
        public override int GetHashCode()
        {
            // Consistent with ==. The hash changes when Position or Orientation is set, so do not
            // change an instance while it is used as a hash key.
            return this.position.GetHashCode() ^ this.orientation.GetHashCode();
        }
        #endregion
    }
}
