using System;

namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor.Motion
{
    /// <summary>
    /// Holds only static helpers; the private constructor prevents instances.
    /// </summary>
    internal class ThermotorMath
    {
        /// <summary>
        /// Given a start position (p0) and velocity (v0), end position
        /// (p1) and velocity (v1), and distance to blend over (tau),
        /// calculates the peak acceleration which will be found along
        /// the corners of the resulting path.
        ///
        /// This is mainly used to calculate if a given combination of
        /// settings will result in a move which will exceed the maximum
        /// acceleration the motor can do.
        /// </summary>
        /// <param name="p0">Start position for this move segment.</param>
        /// <param name="v0">Velocity at the start of the point the move is to blend over.</param>
        /// <param name="p1">End point for this move segment.</param>
        /// <param name="v1">Velocity at the end of the point this move is to blend over.</param>
        /// <param name="tau">Distance between end point of this move segment and the point this move is to blend over.</param>
        public static double ComputeBlendAccel(double p0, double v0, double p1, double v1, double tau)
        {
            double aMax = 0.0;
            // float.Epsilon is the smallest positive float, so this skips only near-identical
            // velocities, where db below would be zero.
            if (Math.Abs(v1 - v0) > 4 * float.Epsilon)
            {
                double b = tau * v1 + 3 * tau * v0 - 4 * p1 + 4 * p0;
                double db = 2 * (v1 - v0);
                double x = -b / db;
                // The interior peak counts only when it falls inside the blend span, from 0 to
                // tau.
                if (x >= 0 && x <= tau)
                {
                    // Can exceed maximum acceleration toward the end of the intermediate segment.
                    double c = 3 * tau * v1 + tau * v0 - 4 * p1 + 4 * p0;
                    double a = 7.5 * b * b * c * c / (tau * tau * tau * tau * tau * db * db * db);
                    aMax = Math.Abs(a);
                }
            }
            // The result is the largest of the three candidates and is never negative. A tau of
            // zero gives infinity or NaN.
            double aMaxAtStart = (-1.63675135 * tau * v1 - 4.13675134 * tau * v0 + 5.7735927 * (p1 - p0)) / (tau * tau);
            if (Math.Abs(aMaxAtStart) > aMax)
            {
                aMax = Math.Abs(aMaxAtStart);
            }
            double aMaxAtEnd = (4.13675134 * tau * v1 + 1.63675135 * tau * v0 + 5.7735927 * (p0 - p1)) / (tau * tau);
            if (Math.Abs(aMaxAtEnd) > aMax)
            {
                aMax = Math.Abs(aMaxAtEnd);
            }
            return aMax;
        }

        private ThermotorMath()
        {
        }
    }
}
