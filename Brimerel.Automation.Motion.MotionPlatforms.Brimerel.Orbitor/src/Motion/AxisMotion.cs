/*
 * Holds the plain parameters of one one-dimensional move: its endpoints, its boundary velocities,
 * its limits on velocity, acceleration and jerk, and the acceleration actually planned.
 * StraightSegment uses one instance as a path parameter that runs from 0 to 1, so that each axis's
 * values are these numbers times the axis length.
 */
namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor.Motion
{
  internal class AxisMotion
  {
    double start;

    double startVelocity;

    double end;

    double endVelocity;

    double maxVelocity;

    double maxAcceleration;

    double maxJerk;

    /// <summary>
    /// StraightSegment sets this first from its limit on acceleration and then from the
    /// PlanParametric result, while MaxAcceleration keeps the limit.
    /// </summary>
    double actualAcceleration;

    public double Start
    {
      get { return start; }
      set { start = value; }
    }

    public double StartVelocity
    {
      get { return startVelocity; }
      set { startVelocity = value; }
    }

    public double End
    {
      get { return end; }
      set { end = value; }
    }

    public double EndVelocity
    {
      get { return endVelocity; }
      set { endVelocity = value; }
    }

    public double MaxVelocity
    {
      get { return maxVelocity; }
      set { maxVelocity = value; }
    }

    public double MaxAcceleration
    {
      get { return maxAcceleration; }
      set { maxAcceleration = value; }
    }

    public double MaxJerk
    {
      get { return maxJerk; }
      set { maxJerk = value; }
    }

    public double ActualAcceleration
    {
      get { return actualAcceleration; }
      set { actualAcceleration = value; }
    }
  }
}
