/*
 * Stores one double per axis, with the axis count taken from AxisLocation when the class is first
 * used. Vectors can be built as zero, copied from an AxisLocation or copied from another vector,
 * then scaled in place. A static helper returns the largest per-axis gap between two locations.
 * ToString prints the values in a culture-independent form.
 */
using System;
using System.Text;
using System.Globalization;
using Brimerel.Automation.Motion.Framework.Locations;

namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor.Motion
{
    ///<summary>A vector holding one double-precision value per axis.</summary>
    internal class AxisVector
    {
        public double this[int n]
        {
            get { return v[n]; }
            set { v[n] = value; }
        }

        public static int NumberOfAxes
        {
            get
            {
                return numberOfAxes;
            }
        }

        public static AxisVector Zero
        {
            get
            {
                return new AxisVector();
            }
        }

        /// <summary>
        /// The array is sized once per instance, so valid indexes run from 0 to NumberOfAxes-1.
        /// </summary>
        private double[] v = new double[NumberOfAxes];
        private static readonly int numberOfAxes = AxisLocation.NumberOfAxes;

        public AxisVector()
        {
        }

        public AxisVector(AxisLocation location) : this()
        {
            for (int i = 0; i < AxisLocation.NumberOfAxes; i++)
            {
                this[i] = location[i];
            }
        }

        /// <summary>
        /// Copies element by element into this instance's own array, so later changes to one vector
        /// do not affect the other.
        /// </summary>
        public AxisVector(AxisVector v) : this()
        {
            for (int i = 0; i < NumberOfAxes; i++)
            {
                this[i] = v[i];
            }
        }

        public void ScaleBy(double r)
        {
            for (int i = 0; i < AxisLocation.NumberOfAxes; i++)
            {
                v[i] *= r;
            }
        }

        /// <summary>
        /// Example: a=(1,5), b=(4,2) gives deltas 3 and 3, so the result is 3. It is never
        /// negative.
        /// </summary>
        public static double MaxAxisDelta(AxisLocation a, AxisLocation b)
        {
            double result = 0.0;
            for (int i = 0; i < AxisLocation.NumberOfAxes; i++)
            {
                double delta = Math.Abs(a[i] - b[i]);
                if (delta > result) result = delta;
            }

            return result;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("{ ");
            for (int i = 0; i < AxisLocation.NumberOfAxes; i++)
            {
                if (i != 0) sb.Append(", ");
                // Invariant culture keeps the decimal point fixed, for example "{ 1.5, 0 }".
                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0}", v[i]));
            }
            sb.Append(" }");

            return sb.ToString();
        }
    }
}
