using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml.Serialization;

namespace Brimerel.Automation.Motion.Framework.Locations
{
    /// <summary>
    /// A three-component vector. Value type: Normalize changes only the copy it is called on.
    /// Its text form is "[x, y, z]" in the invariant culture, as Transform and Quaternion write it.
    /// </summary>
    [Serializable, TypeConverter(typeof(Vector3Converter))]
    public struct Vector3
    {
        private double x;
        private double y;
        private double z;

        /// <summary>
        /// Initializes a new instance of the <see cref="Vector3"/> struct.
        /// </summary>
        public Vector3(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        [BasicSetting]
        [AdvancedSetting]
        [ExpertSetting]
        [Description("The X component of the vector.")]
        public double X { get { return this.x; } set { this.x = value; } }

        [BasicSetting]
        [AdvancedSetting]
        [ExpertSetting]
        [Description("The Y component of the vector.")]
        public double Y { get { return this.y; } set { this.y = value; } }

        [BasicSetting]
        [AdvancedSetting]
        [ExpertSetting]
        [Description("The Z component of the vector.")]
        public double Z { get { return this.z; } set { this.z = value; } }

        /// <summary>Gets the zero vector.</summary>
        public static Vector3 Zero { get { return new Vector3(0, 0, 0); } }

        /// <summary>Gets the unit vector along X.</summary>
        public static Vector3 XAxis { get { return new Vector3(1, 0, 0); } }

        /// <summary>Gets the unit vector along Y.</summary>
        public static Vector3 YAxis { get { return new Vector3(0, 1, 0); } }

        /// <summary>Gets the unit vector along Z.</summary>
        public static Vector3 ZAxis { get { return new Vector3(0, 0, 1); } }

        /// <summary>Gets the length of the vector.</summary>
        [Browsable(false), XmlIgnore]
        public double Length { get { return Math.Sqrt(this.LengthSquared); } }

        /// <summary>Gets the square of the length of the vector.</summary>
        [Browsable(false), XmlIgnore]
        public double LengthSquared { get { return this.x * this.x + this.y * this.y + this.z * this.z; } }

        /// <summary>
        /// Scales this vector to unit length; the zero vector stays as it is.
        /// </summary>
        public void Normalize()
        {
            double length = this.Length;
            if (length != 0)
            {
                this.x /= length;
                this.y /= length;
                this.z /= length;
            }
        }

        /// <summary>
        /// Interpolates linearly: a + (b - a) * t.
        /// </summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, double t)
        {
            return a + (b - a) * t;
        }

        public static Vector3 operator +(Vector3 u, Vector3 v)
        {
            return new Vector3(u.x + v.x, u.y + v.y, u.z + v.z);
        }

        public static Vector3 operator -(Vector3 u, Vector3 v)
        {
            return new Vector3(u.x - v.x, u.y - v.y, u.z - v.z);
        }

        public static Vector3 operator -(Vector3 u)
        {
            return new Vector3(-u.x, -u.y, -u.z);
        }

        public static Vector3 operator *(Vector3 u, double s)
        {
            return new Vector3(u.x * s, u.y * s, u.z * s);
        }

        public static bool operator ==(Vector3 u, Vector3 v)
        {
            return u.x == v.x && u.y == v.y && u.z == v.z;
        }

        public static bool operator !=(Vector3 u, Vector3 v)
        {
            return !(u == v);
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3 && this == (Vector3)obj;
        }

        public override int GetHashCode()
        {
            return this.x.GetHashCode() ^ this.y.GetHashCode() ^ this.z.GetHashCode();
        }

        /// <summary>
        /// Converts this vector to a string of the form "[x, y, z]".
        /// </summary>
        public override string ToString()
        {
            return "[" + this.x.ToString(CultureInfo.InvariantCulture) + ", " + this.y.ToString(CultureInfo.InvariantCulture) + ", " + this.z.ToString(CultureInfo.InvariantCulture) + "]";
        }

        /// <summary>
        /// Tries to parse "[x, y, z]", with or without the brackets.
        /// </summary>
        /// <param name="s">The string to parse</param>
        /// <param name="v">receives the new vector, or the zero vector if this fails</param>
        /// <returns>true if the operation succeeds</returns>
        public static bool TryParse(string s, out Vector3 v)
        {
            v = new Vector3();
            if (string.IsNullOrEmpty(s))
            {
                return false;
            }
            string content = s.Trim();
            if (content.StartsWith("[", StringComparison.Ordinal) && content.EndsWith("]", StringComparison.Ordinal))
            {
                content = content.Substring(1, content.Length - 2);
            }
            string[] parts = content.Split(',');
            double[] values = new double[3];
            if (parts.Length != 3)
            {
                return false;
            }
            for (int i = 0; i < 3; i++)
            {
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
                {
                    return false;
                }
            }
            v = new Vector3(values[0], values[1], values[2]);
            return true;
        }

        /// <summary>
        /// Parses "[x, y, z]".
        /// </summary>
        /// <exception cref="FormatException">if the parse cannot be completed</exception>
        public static Vector3 Parse(string s)
        {
            Vector3 result;
            if (!TryParse(s, out result))
            {
                throw new FormatException();
            }
            return result;
        }
    }
}
