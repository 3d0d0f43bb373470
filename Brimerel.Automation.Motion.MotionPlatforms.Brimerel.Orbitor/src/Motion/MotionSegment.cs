/*
 * Base class for one planned piece of motion between two axis vectors, owned by a BlendPlanner
 * that also receives its log messages. Plan and Enqueue do nothing here, so subclasses supply the
 * planning. StraightSegment's Enqueue needs Duration, which Plan sets, so Plan must run first.
 */
namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor.Motion
{
  internal abstract class MotionSegment
  {
    BlendPlanner planner;

    AxisVector start;

    AxisVector end;

    double duration;

    public BlendPlanner Planner
    {
      get { return planner; }
    }

    public virtual AxisVector Start
    {
      get { return start; }
      set { start = value; }
    }

    public virtual AxisVector StartVelocity
    {
      // Base segments have no boundary velocity: the getter gives null and any value set is
      // dropped.
      get { return null; }
      set { }
    }

    public virtual AxisVector End
    {
      get { return end; }
      set { end = value; }
    }

    public virtual AxisVector EndVelocity
    {
      get { return null; }
      set { }
    }

    public virtual double Duration
    {
      get { return duration; }
      set { duration = value; }
    }

    public void Log(string logMessage)
    {
      Planner.Log(logMessage);
    }

    public virtual void Plan()
    {
    }

    public virtual void Enqueue(OrbitorMotor m, int axis)
    {
    }

    protected MotionSegment(BlendPlanner planner, AxisVector start, AxisVector end)
    {
      this.planner = planner;
      this.start = start;
      this.end = end;
    }
  }
}
