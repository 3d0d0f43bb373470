using System;
using System.Diagnostics;


namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor.Motion
{
    /// <summary>
    /// Handles motion segments that blend between two other segments
    /// </summary>
    class BlendSegment : MotionSegment
    {
        AxisVector startVelocity, endVelocity;
        AxisVector mid;
        double maxVelocity;
        double maxAcceleration;

        /// <summary>
        /// Velocity at beginning of segment
        /// </summary>
        public override AxisVector StartVelocity { get { return startVelocity; } set { startVelocity = value; } }
        
        /// <summary>
        /// Velocity at end of segment
        /// </summary>
        public override AxisVector EndVelocity { get { return endVelocity; } set { endVelocity = value; } }

        /// <summary>
        /// Joint positions at midpoint
        /// </summary>
        public AxisVector Mid { get { return mid; } }

        /// <summary>
        /// Maximum velocity in any motor (additional), revolutions per second
        /// </summary>
        public double MaxVelocity { get { return maxVelocity; } }

        /// <summary>
        /// Maximum acceleration in any motor (additional), revolutions per second per second
        /// </summary>
        public double MaxAcceleration { get { return maxAcceleration; } }


        /// <summary>
        /// Plan trajectories for all active axes.
        /// </summary>
        /// <remarks>
        /// Preserves coordination of motors by scaling all velocities if necessary.
        /// </remarks>
        public override void Plan()
        {
            // Cap the enter and leave velocities for the blend. Then compute the time
            // that the constant segment must bridge this gap.
            double startScale = 1.0, endScale = 1.0;
            // Velocities are divided by this value later, so a zero limit would make those scales
            // infinite or NaN.
            Debug.Assert(MaxVelocity != 0.0);
            for (int i = 0; i < Planner.Motors.Count; ++i)
            {
                var m = Planner.Motors[i] as OrbitorMotor;
                // Motors with zero start and end velocity are skipped, so an axis that does not
                // move never limits the scale.
                if (m != null && (StartVelocity[i] != 0.0 || EndVelocity[i] != 0.0))
                {
                    double maxVel = m.MaxVelocity;
                    // The velocity is normalised to the motor's own limit, and then compared with
                    // the blend's fractional limit. For example, with start velocity 3, motor
                    // limit 2 and MaxVelocity 1, the ratio is 1.5 and startScale becomes 2/3.
                    if (Math.Abs(StartVelocity[i] * startScale / maxVel) > MaxVelocity)
                    {
                        // The scale only ever shrinks, because the test uses the already-reduced
                        // scale. The final value is set by the axis that exceeds its limit the
                        // most.
                        startScale = Math.Abs(MaxVelocity * maxVel / StartVelocity[i]);
                    }
                    if (Math.Abs(EndVelocity[i] * endScale / maxVel) > MaxVelocity)
                    {
                        endScale = Math.Abs(MaxVelocity * maxVel / EndVelocity[i]);
                    }
                }
            }
            // One factor is applied to every axis, which keeps the direction of the velocity
            // vector and so keeps the motors coordinated.
            StartVelocity.ScaleBy(startScale);
            EndVelocity.ScaleBy(endScale);

            // Adjust the start and end velocities to preserve the motor velocity direction.
            double startSum = 0.0, endSum = 0.0;
            // The factors are reset because the first pass has already been applied to the
            // vectors.
            startScale = 1.0; endScale = 1.0;
            for (int i = 0; i < Planner.Motors.Count; ++i)
            {
                var m = Planner.Motors[i] as OrbitorMotor;
                if (m != null && (StartVelocity[i] != 0.0 || EndVelocity[i] != 0.0))
                {
                    double desiredRevolutions = StartVelocity[i] / (m.MaxVelocity * MaxVelocity);
                    startSum += desiredRevolutions * desiredRevolutions;
                    desiredRevolutions = EndVelocity[i] / (m.MaxVelocity * MaxVelocity);
                    endSum += desiredRevolutions * desiredRevolutions;
                }
            }
            // This compares squared normalised speeds, so when both ends move the faster end is cut
            // to the slower one's magnitude. For example, startSum 4 and endSum 1 give startScale = sqrt(1/4) =
            // 0.5, which halves the start speed.
            if (endSum < startSum && endSum > 0.0)
            {
                // reduce start velocity to match end
                startScale = Math.Sqrt(endSum / startSum);
            }
            else if (endSum > startSum && startSum > 0.0)
            {
                // reduce end velocity to match start
                endScale = Math.Sqrt(startSum / endSum);
            }

            StartVelocity.ScaleBy(startScale);
            EndVelocity.ScaleBy(endScale);


            // Compute the maximum blend duration less than the maximum acceleration
            bool done = false;
            // The loop repeats until both the acceleration test and the duration test pass without
            // needing to scale. Each failed pass slows both velocities, which makes Duration
            // longer.
            while (!done)
            {
                done = true;
                double startSumOfSquares = 0.0, endSumOfSquares = 0.0, durationSumOfSquares = 0.0;
                for (int i = 0; i < Planner.Motors.Count; ++i)
                {
                    var m = Planner.Motors[i] as OrbitorMotor;
                    if (m != null && (StartVelocity[i] != 0.0 || EndVelocity[i] != 0.0))
                    {
                        double maxVel = m.MaxVelocity;
                        // This is the corner path length, start to mid plus mid to end, counted in
                        // units of the motor's speed limit.
                        double d = (Math.Abs(Mid[i] - Start[i]) + Math.Abs(End[i] - Mid[i])) / maxVel;
                        durationSumOfSquares += d * d;
                        double v = StartVelocity[i] / maxVel;
                        startSumOfSquares += v * v;
                        v = EndVelocity[i] / maxVel;
                        endSumOfSquares += v * v;
                    }
                }
                // The duration is path length over start speed, both as root sums of squares
                // across axes. If every active axis has zero start velocity, the end speed is used
                // instead.
                Duration = Math.Sqrt(durationSumOfSquares / (startSumOfSquares > 0.0 ? startSumOfSquares : endSumOfSquares));

                double accelScale = 1.0;
                for (int i = 0; i < Planner.Motors.Count; ++i)
                {
                    var m = Planner.Motors[i] as OrbitorMotor;
                    if (m != null && (StartVelocity[i] != 0.0 || EndVelocity[i] != 0.0))
                    {
                        double maxAccel = Math.Abs(m.MaxAcceleration * MaxAcceleration);
                        double accel = ThermotorMath.ComputeBlendAccel(Start[i], StartVelocity[i], End[i], EndVelocity[i], Duration) / maxAccel;
                        // Allow some over-drive.
                        if (accel * accelScale > BlendPlanner.BLEND_OVERACCEL_FACTOR)
                        {
                            // Up to 10% above the scaled acceleration limit is accepted. Above
                            // that, the scale is set so that the worst axis lands exactly at 1.1.
                            accelScale = BlendPlanner.BLEND_OVERACCEL_FACTOR / accel;
                        }
                    }
                }
                if (accelScale < 1.0)
                {
                    done = false;
                    // The square root is used because acceleration grows roughly with the square
                    // of velocity for a fixed path. For example, accelScale 0.25 scales the
                    // velocities by 0.5.
                    StartVelocity.ScaleBy(Math.Sqrt(accelScale));
                    EndVelocity.ScaleBy(Math.Sqrt(accelScale));
                }
                else
                {
                    accelScale = 1.0;
                    for (int i = 0; i < Planner.Motors.Count; ++i)
                    {
                        var m = Planner.Motors[i] as OrbitorMotor;
                        if (m != null && (StartVelocity[i] != 0.0 || EndVelocity[i] != 0.0))
                        {
                            double maxVel = m.MaxVelocity;
                            double length = Math.Abs(Mid[i] - Start[i]) + Math.Abs(End[i] - Mid[i]);
                            double absVelocity = Math.Abs(length / maxVel);
                            // This checks that the normalised path length fits in the blend
                            // duration. If it does not, the velocities are reduced linearly and
                            // the loop runs again.
                            if (absVelocity * accelScale > Duration)
                            {
                                accelScale = Duration / absVelocity;
                            }
                        }
                    }
                    if (accelScale < 1.0)
                    {
                        done = false;
                        StartVelocity.ScaleBy(accelScale);
                        EndVelocity.ScaleBy(accelScale);
                    }
                }
            }
        }

        /// <summary>
        /// Place the segment in the motor buffer
        /// </summary>
        /// <param name="m">The motor instance (including motor connection)</param>
        /// <param name="axis"></param>
        public override void Enqueue(OrbitorMotor m, int axis)
        {
            // The end position is rounded to whole motor units, with halves rounded away from
            // zero. The velocities are sent as fractions of the motor's speed limit.
            m.Motor.Blend((int)Math.Round(End[axis], MidpointRounding.AwayFromZero), (float)(StartVelocity[axis] / m.MaxVelocity), (float)(EndVelocity[axis] / m.MaxVelocity), (float)Duration);
        }

        /// <summary>
        /// Default constructor - initialise blend properties.
        /// </summary>
        /// <param name="planner">The Planner object to which the segment belongs</param>
        /// <param name="start">Initial point</param>
        /// <param name="mid">Mid (corner) point</param>
        /// <param name="end">Final point</param>
        /// <param name="maxVelocity">Maximum velocity along the ABC axes</param>
        /// <param name="maxAcceleration">Maximum acceleration along the ABC axes</param>
        public BlendSegment(BlendPlanner planner, AxisVector start, AxisVector mid, AxisVector end, double maxVelocity, double maxAcceleration)
            : base(planner, start, end)
        {
            // The velocities start at zero, and the owner must set them before calling Plan.
            startVelocity = AxisVector.Zero;
            this.mid = mid;
            endVelocity = AxisVector.Zero;
            this.maxVelocity = maxVelocity;
            this.maxAcceleration = maxAcceleration;
        }
    }
}
