using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml.Serialization;
#pragma warning disable 1591
namespace Brimerel.Automation.Motion.Framework.Locations
{
    /// <summary>
    /// Value type: Multiply, Add, Transpose and Normalize change only the copy they are called on,
    /// so calling them on a copy returned by a property leaves the source unchanged. X, Y and Z are
    /// the imaginary part and W is the real part, so Identity is (0,0,0,1).
    /// </summary>
    [Serializable,TypeConverter(typeof(QuaternionConverter))]
    public struct Quaternion
    {
        [BasicSetting]
        [AdvancedSetting]
        [ExpertSetting]
        [Description("The first imaginary component of the quaternion.")]
        public double X { get { return this.x; } set { this.x = value; } }
        [BasicSetting]
        [AdvancedSetting]
        [ExpertSetting]
        [Description("The second imaginary component of the quaternion.")]
        public double Y {    get { return this.y; }      set { this.y = value; } }
        [BasicSetting]
        [AdvancedSetting]
        [ExpertSetting]
        [Description("The third imaginary component of the quaternion.")]
        public double Z { get { return this.z; } set { this.z = value; } }
        [BasicSetting]
        [AdvancedSetting]
        [ExpertSetting]
        [Description("The real component of the quaternion.")]
        public double W { get { return this.w; } set { this.w = value; } }
 
        /// <summary>
        /// Tolerance in radians that ToEuler uses to detect pitch at ±90 degrees, where yaw and
        /// roll can no longer be separated. 0.001 rad is about 0.057 degrees.
        /// </summary>
        private const double EulerEpsilon = 0.001;
        private double x;
        private double y;
        private double z;
        private double w;

        
        /// <summary>
        /// Gets or sets the axis that is the basis of this quaterion's transformation
        /// </summary>
        [Browsable(false), XmlIgnore]
        public Vector3 Axis
        {
            // Returns the raw imaginary part, not a unit axis. For a unit rotation it is axis *
            // sin(angle/2).
            get
            {
                return new Vector3(this.x, this.y, this.z);
            }
            // Only x, y and z are replaced and w keeps its value, so the result is generally not
            // unit length.
            set
            {
                this.x = value.X;
                this.y = value.Y;
                this.z = value.Z;
            }
        }

        /// <summary>
        /// Gets the identity quaternion
        /// </summary>
        [XmlIgnore]
        public static Quaternion Identity
        {
            get
            {
                return new Quaternion(0,0,0,1);
            }
        }

        /// <summary>
        /// Gets the quaternion of all zeros.
        /// </summary>
        [XmlIgnore]
        public static Quaternion Zero
        {
            get
            {
                return new Quaternion(0,0,0,0);
            }
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Quaternion"/> struct.
        /// </summary>
        /// <param name="x">The x comoponent of the q vector.</param>
        /// <param name="y">The y comoponent of the q vector.</param>
        /// <param name="z">The z comoponent of the q vector.</param>
        /// <param name="w">The s component of the quaternion.</param>
        public Quaternion(double x, double y, double z, double w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Quaternion"/> struct.
        /// </summary>
        /// <param name="axisOfRotation">The axis of rotation.</param>
        /// <param name="angleInDegrees">The amount to rotate about the specified axis.</param>
        public Quaternion(Vector3 axisOfRotation, double angleInDegrees)
        {
            // convert to radians
            double theta = angleInDegrees * (Math.PI / 180.0);
            //convert to quaternion
            double scale = Math.Sin(theta / 2.0);
            // Gives a unit quaternion only if the axis is unit length. Example: axis (0,0,1) and
            // 90 degrees give (0, 0, 0.7071, 0.7071).
            this.w = Math.Cos(theta / 2.0);
            this.x = axisOfRotation.X * scale;
            this.y = axisOfRotation.Y * scale;
            this.z = axisOfRotation.Z * scale;
        }

        /// <summary>
        /// Builds an image quaternion from a Vector3
        /// </summary>
        /// <param name="v">The vector.</param>
        public Quaternion(Vector3 v)
        {
            // Pure quaternion with w = 0. This is the form a vector must have to be rotated as q v
            // q*.
            this.w = 0;
            this.x = v.X;
            this.y = v.Y;
            this.z = v.Z;
        }

        /// <summary>
        /// Determine if two quaternions are equal.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns>True / false</returns>
        public override bool Equals(object obj)
        {
            // Exact component equality with no tolerance. q and -q describe the same rotation but
            // compare unequal, and a quaternion with a NaN component is never equal to itself.
            return obj is Quaternion && this == (Quaternion)obj;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Equal components give equal hashes, which keeps this consistent with ==.
            return this.x.GetHashCode() ^ this.y.GetHashCode() ^ this.z.GetHashCode() ^ this.w.GetHashCode();
        }
        /// <summary>
        /// Determines whether the specified u is equal.
        /// </summary>
        /// <param name="u">The u.</param>
        /// <param name="v">The v.</param>
        /// <returns>
        /// 	<c>true</c> if the specified u is equal; otherwise, <c>false</c>.
        /// </returns>
        public static bool operator ==(Quaternion u, Quaternion v)
        {
            return u.w == v.w && u.x == v.x && u.y == v.y && u.z == v.z; 
        }

        /// <summary>
        /// Determines whether the specified u is not equal.
        /// </summary>
        /// <param name="u">The u.</param>
        /// <param name="v">The v.</param>
        /// <returns>
        /// 	<c>true</c> if [is not a matrix valid argument for comparison] [the specified u]; otherwise, <c>false</c>.
        /// </returns>
        public static bool operator !=(Quaternion u, Quaternion v)
        {
            return !(u==v);
        }

        /// <summary>
        /// Determines whether the specified u is equal.
        /// </summary>
        /// <param name="u">The u.</param>
        /// <param name="v">The v.</param>
        /// <returns>
        /// 	<c>true</c> if the specified u is equal; otherwise, <c>false</c>.
        /// </returns>
        public static bool Equals(Quaternion u, Quaternion v)
        {
            if ((object)u == null || (object)v == null)
            {
                return false;
            }
            return u.w == v.w && u.x == v.x && u.y == v.y && u.z == v.z;     
        }

        /// <summary>
        /// Represents the multiplication of one quaternions by another.
        /// </summary>
        /// <param name="u">The u.</param>
        /// <param name="v">The v.</param>
        /// <returns>the new quaternion.</returns>
        public static Quaternion operator *(Quaternion u, Quaternion v)
        {
            // Hamilton product, which is not commutative. When rotating vectors, u * v applies v
            // first and then u.
            return new Quaternion(
                    u.w * v.x + u.x * v.w + u.y * v.z - u.z * v.y,
                    u.w * v.y - u.x * v.z + u.y * v.w + u.z * v.x,
                    u.w * v.z + u.x * v.y - u.y * v.x + u.z * v.w,
                    u.w * v.w - u.x * v.x - u.y * v.y - u.z * v.z);
        }

        /// <summary>
        /// Multiplies the in place (this = this*v )
        /// </summary>
        /// <param name="v">The v.</param>
        public void Multiply(Quaternion v)
        {
            // Right-multiplication: this becomes this * v, not v * this.
            this = this*v;
        }

        /// <summary>
        /// Add One Quaternion to another.
        /// </summary>
        /// <param name="u">The u.</param>
        /// <param name="v">The v.</param>
        /// <returns>The sum.</returns>
        public static Quaternion operator +(Quaternion u, Quaternion v)
        {
            return new Quaternion(u.x + v.x, u.y + v.y, u.z + v.z, u.w + v.w);
        }

        /// <summary>
        /// Adds to quaternions together 
        /// </summary>
        /// <param name="v">The quaternion to be added.</param>
        public void Add(Quaternion v)
        {
            this.x += v.x;
            this.y += v.y;
            this.z += v.z;
            this.w += v.w;
        }

        /// <summary>
        /// Gets the transpose of quaternion. 
        /// </summary>
        /// <param name="u">The u.</param>
        /// <returns>The tranpose</returns>
        public static Quaternion operator ~(Quaternion u)
        {
            // Conjugate. It equals the inverse only for unit quaternions, which Rotate,
            // AngleOfChange and Slerp rely on.
            return new Quaternion(-u.x, -u.y, -u.z, u.w);
        }

        /// <summary>
        /// Transposes this instance.
        /// </summary>
        public void Transpose()
        {
            // w is left unchanged, matching the ~ operator.
            x = -x;
            y = -y;
            z = -z;
        }

        /// <summary>
        /// Gets the magnitude of this quaternion.
        /// </summary>
        /// <returns>The magnitude.</returns>
        public double Magnitude()
        {
            return Math.Sqrt(x*x + y*y + z*z + w*w);
        }

        /// <summary>
        /// Normalizes the specified quaternion.
        /// </summary>
        /// <param name="u">The u.</param>
        /// <returns>the normalized quaternion</returns>
        public static Quaternion Normalize(Quaternion u)
        {
            // A zero-magnitude input gives scale = infinity, and every component becomes NaN (0 *
            // infinity).
            double scale = 1.0/u.Magnitude();
            return new Quaternion(u.x*scale, u.y*scale, u.z*scale, u.w*scale);
        }

        /// <summary>
        /// Normalizes this instance.
        /// </summary>
        public void Normalize()
        {
            // As with the static overload, Zero turns every component into NaN.
            double scale = 1.0 / Magnitude();
            x *= scale;
            y *= scale;
            z *= scale;
            w *= scale;
        }

        /// <summary>
        /// Gets the dot product.
        /// </summary>
        /// <param name="u">The u.</param>
        /// <param name="v">The v.</param>
        /// <returns>The sum of the products.</returns>
        public static double Dot(Quaternion u, Quaternion v)
        {
            return u.x*v.x + u.y*v.y + u.z*v.z + u.w*v.w;
        }

        /// <summary>
        /// Gets the cross product.
        /// </summary>
        /// <param name="u">The u.</param>
        /// <param name="v">The v.</param>
        /// <returns>the cross product.</returns>
        public static Quaternion Cross(Quaternion u, Quaternion v)
        {
            // Uses only the vector parts; the w of both inputs is ignored and the result has w =
            // 0.
            return new Quaternion(
                    u.y*v.z - u.z*v.y,
                    u.z*v.x - u.x*v.z,
                    u.x*v.y - u.y*v.x,
                    0);
        }

        /// <summary>
        /// Converts the euler angles into a quaternion. The angles must be specified in degrees in ZYX order.  This is equivalent to yaw, picth and roll for Z,Y and X. 
        /// </summary>
        /// <param name="zRotationInDegrees">The z rotation in degrees.</param>
        /// <param name="yRotationInDegrees">The y rotation in degrees.</param>
        /// <param name="xRotationInDegrees">The x rotation in degrees.</param>
        /// <returns>The quaternion transform</returns>
        public static Quaternion FromEuler(double zRotationInDegrees, double yRotationInDegrees, double xRotationInDegrees)
        {
             // Rz * Ry * Rx: applied to a vector, X rotates first, then Y, then Z. Example:
             // FromEuler(90,0,0) gives (0, 0, 0.7071, 0.7071).
             return new Quaternion(
                 new Vector3(0, 0, 1), zRotationInDegrees)*
                  new Quaternion(new Vector3(0, 1, 0), yRotationInDegrees)*
                  new Quaternion(new Vector3(1, 0, 0), xRotationInDegrees);
        }

        /// <summary>
        /// Converts euler angles into a quaternion.
        /// </summary>
        /// <param name="angles">The angles.</param>
        /// <returns>The new quaternion</returns>
        public static Quaternion FromEuler(Vector3 angles)
        {
            // The vector holds X = roll, Y = pitch and Z = yaw. Its components are passed in
            // reverse to fit the ZYX parameter order.
            return FromEuler(angles.Z, angles.Y, angles.X);
        }

        /// <summary>
        /// Converts quaternion to euler angles.
        /// From: http://www.euclideanspace.com
        /// </summary>
        /// <returns>The Euler angles.</returns>
        public Vector3 ToEuler()
        {
            // These are rotation-matrix elements, valid only for a unit quaternion.
            double m00 = 1 - 2*(z*z + y*y);
            double m10 = 2 * (w * z + x * y);
            double m20 = 2 * (x * z - w * y);
            double m01 = 2 * (x * y - w * z);
            double m11 = 1 - 2 * (z * z + x * x);

            double m21  = 2 * (y * z + w * x);

            Vector3 result = new Vector3();
            // Pitch = atan2(-m20, sqrt(m00² + m10²)) always lies in [-90, 90] degrees. Unlike
            // asin, it cannot leave its domain when rounding pushes |m20| slightly above 1.
            result.Y = Math.Atan2(-m20, Math.Sqrt(m00*m00 + m10*m10));
            // Near ±90 degrees of pitch only a combination of yaw and roll is defined. Yaw is
            // fixed at 0 and all of it goes into roll, taken from m01 and m11.
            if (Math.Abs(Math.Abs(result.Y) - Math.PI / 2.0) < EulerEpsilon)
            {
                result.Z = 0;
                if (result.Y > 0)
                {
                    result.X = Math.Atan2(m01, m11);
                }
                else
                {
                    // Mirror of the branch above for pitch near -90 degrees.
                    result.X = -Math.Atan2(m01, m11);
                }
            }
            else
            {
                result.Z = Math.Atan2(m10 , m00);
                // 1 - 2(y² + x²) is m22, so roll = atan2(m21, m22).
                result.X = Math.Atan2(m21, 1 - 2*(y*y + x*x));
            }

            // Results are in degrees, the same unit FromEuler takes, with X = roll, Y = pitch and
            // Z = yaw.
            const double radiansToDegrees = 180.0 / Math.PI;
            result.X *= radiansToDegrees;
            result.Y *= radiansToDegrees;
            result.Z *= radiansToDegrees;
            return result;
        }

        /// <summary>
        /// Rotates v by the specified rotation quaternion.
        /// </summary>
        /// <param name="v">The v.</param>
        /// <param name="rotation">The quaternion.</param>
        /// <returns>the modified vector.</returns>
        public static Vector3 Rotate(Vector3 v, Quaternion rotation)
        {
            Quaternion byThis = new Quaternion(v.X, v.Y, v.Z, 0);
            // q v q*: the rotation must be unit length, otherwise the result is scaled by |q|².
            // Only the vector part is returned.
            Quaternion result = rotation * byThis * ~rotation;
            return result.Axis;
        }

        /// <summary>
        /// Gets the angle of change needed to transform from q0 to q1.
        /// </summary>
        /// <param name="q0">The q0.</param>
        /// <param name="q1">The q1.</param>
        /// <returns>The angle (in radians).</returns>
        public static double AngleOfChange(Quaternion q0, Quaternion q1)
        {
            // The rotation that takes q0 to q1, expressed in q0's frame.
            Quaternion qr = ~q0 * q1;   // the relative rotation between the two quaternions

            // check accuracy:
            if(Math.Abs(qr.w) >= 1.0 || qr.Axis.LengthSquared == 0.0)
            {
                return 0;
            }
            double clampedW;
            // q and -q are the same rotation. Using |w| picks the shorter path, so the result lies
            // in [0, π].
            if(qr.w < 0)
            {
                clampedW = -qr.w;
            }
            else
            {
                clampedW = qr.w;
            }
            // Radians, unlike the degrees used elsewhere in this type. Example: w = 0.7071 gives
            // π/2.
            return 2.0 * Math.Acos(clampedW); // convert to angle
        }

        /// <summary>
        /// Spherical linear interpolation between two transformations by the specified amount
        /// </summary>
        /// <param name="q0">The starting transformation.</param>
        /// <param name="q1">The ending transformation.</param>
        /// <param name="t">the T.</param>
        /// <returns>The interpolated value.</returns>
        public static Quaternion Slerp(Quaternion q0, Quaternion q1, double t)
        {
            // handle extremes
            if(t == 0.0)
            {
                // Exact endpoints are returned unchanged, without rounding drift.
                return q0;
            }
            if( t == 1.0 )
            {
                return q1;
            }
            Quaternion qr = ~q0 * q1;
            Vector3 axis;
            double cosHalf;
            // Flipping the sign so that w >= 0 makes the interpolation take the shorter arc.
            if(qr.w < 0)
            {
                axis = -qr.Axis;
                cosHalf = -qr.w;
            }
            else
            {
                axis = qr.Axis;
                cosHalf = qr.w;
            }
            // No rotation separates the two, so every t yields q0.
            if(cosHalf >= 1.0 || axis.LengthSquared == 0.0)
            {
                return q0;
            }
            axis.Normalize(); // needed to encure w will be cos(angle/2)
            double angle = 2.0 * Math.Acos(cosHalf);
            double cosScaledHalfAngle = Math.Cos(t * angle / 2);
            double sinScaledHalfAngle = Math.Sin( t * angle / 2);
            // q0 times a rotation of t * angle about the same axis. t outside [0,1] extrapolates.
            // Example: identity to 90 degrees about Z at t = 0.5 gives (0, 0, 0.3827, 0.9239).
            return q0 * new Quaternion(sinScaledHalfAngle * axis.X, sinScaledHalfAngle * axis.Y, sinScaledHalfAngle * axis.Z, cosScaledHalfAngle);
        }

        /// <summary>
        /// Converts this quaternion to a string
        /// </summary>
        /// <returns>the string value</returns>
        public override string ToString()
        {
            //format is ([x,y,z],w)
            return "([" + this.x.ToString(CultureInfo.InvariantCulture) + ", " + this.y.ToString(CultureInfo.InvariantCulture) + ", " + this.z.ToString(CultureInfo.InvariantCulture) + "], " + this.w.ToString(CultureInfo.InvariantCulture) + ")";
        }

        /// <summary>
        /// Tries to parse the specified string to a quaternion
        /// </summary>
        /// <param name="s">The string to parse</param>
        /// <param name="q">receives the new quaternion, or the default value if this fails</param>
        /// <returns>true if the operation succeeds</returns>
        public static bool TryParse(string s, out Quaternion q)
        {   
            if (string.IsNullOrEmpty(s))
            {
                // On failure q is all zeros (Zero), not Identity.
                q = new Quaternion();
                return false;
            }
            // The expected text is "([x, y, z], w)", the form ToString writes with the invariant
            // culture.
            string trimmedInput = s.Trim();
            if (!trimmedInput.StartsWith("(", System.StringComparison.Ordinal) || !trimmedInput.EndsWith(")", System.StringComparison.Ordinal) )
            {
                q = new Quaternion();
                return false;
            }

            // "([1, 2, 3], 4)" splits into "[1", " 2", " 3]" and " 4". The square brackets stay in
            // the first and third parts, so the text rejoined for Vector3.TryParse is "[1, 2, 3]".
            // Decimal commas would add parts and fail the count.
            string[] parts = trimmedInput.Substring( 1, trimmedInput.Length-2 ).Split( ',' );
            Vector3 axis;
            double s_component;
            // Invariant culture means "." is the decimal point whatever the machine locale is.
            // Float style accepts surrounding whitespace, a sign and an exponent.
            if (parts.Length != 4 || !Vector3.TryParse(parts[0] + "," + parts[1] + "," + parts[2], out axis) || !double.TryParse(parts[3], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out s_component) )
            {
                q = new Quaternion();
                return false;
            }
            q = new Quaternion( axis.X, axis.Y, axis.Z, s_component );
            return true;
        }

        /// <summary>
        /// Parses the specified s.
        /// </summary>
        /// <param name="s">The string to parse.</param>
        /// <returns>The Quaternion.</returns>
        /// <exception cref="FormatException">if the parse cannot be completed</exception>
        public static Quaternion Parse(string s)
        {
            Quaternion result;
            if (!TryParse(s, out result))
            {
                // Null and empty input also land here, giving FormatException rather than
                // ArgumentNullException.
                throw new FormatException();
            }
            return result;
        }   
    }
    #pragma warning restore 1591
}
