/*
 * Plans a straight move as one AxisMotion parameter that goes from 0 to 1, so each axis moves by
 * its own length times that parameter. The constructor takes the tightest limit over all active
 * moving motors and picks the axis that travels farthest. The velocity setters limit the boundary
 * velocities through that axis. Plan gets a profile from the first motor. Enqueue gives each motor
 * either a delay or a scaled absolute move.
 */
using System;
using System.Diagnostics;

namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor.Motion
{
  internal class StraightSegment : MotionSegment
  {
    AxisMotion motion;

    int farthestAxis;

    public AxisMotion Motion
    {
      get { return motion; }
    }

    public int FarthestAxis
    {
      get { return farthestAxis; }
    }

    public override AxisVector StartVelocity
    {
      get {
        AxisVector startVelocity = new AxisVector();
        for (int i = 0; i < AxisVector.NumberOfAxes; i++)
        {
          // An axis velocity is the parameter velocity times the axis length. For example, 0.5 on
          // an axis that moves from 200 to 600 gives 200.
          startVelocity[i] = motion.StartVelocity * (End[i] - Start[i]);
        }
        return startVelocity;
      }
      set {
        double length = End[FarthestAxis] - Start[FarthestAxis];
        Debug.Assert(length != 0);
        double requestedVelocity = motion.StartVelocity * length;
        // This can only lower the velocity, and it checks on the farthest axis alone. For example,
        // with length 400 and parameter velocity 0.5 (200 on that axis), a value of 100 sets the
        // parameter to 0.25, while 300 leaves it unchanged.
        if (Math.Abs(requestedVelocity) > Math.Abs(value[FarthestAxis]))
        {
          Debug.Assert(requestedVelocity * value[FarthestAxis] >= 0);
          motion.StartVelocity = value[FarthestAxis] / length;
        }
      }
    }

    public override AxisVector EndVelocity
    {
      get
      {
        AxisVector endVelocity = new AxisVector();
        for (int i = 0; i < AxisVector.NumberOfAxes; i++)
        {
          endVelocity[i] = motion.EndVelocity * (End[i] - Start[i]);
        }
        return endVelocity;
      }
      set
      {
        double length = End[FarthestAxis] - Start[FarthestAxis];
        Debug.Assert(length != 0);
        double requestedVelocity = motion.EndVelocity * length;
        if (Math.Abs(requestedVelocity) > Math.Abs(value[FarthestAxis]))
        {
          Debug.Assert(requestedVelocity * value[FarthestAxis] >= 0);
          motion.EndVelocity = value[FarthestAxis] / length;
        }
      }
    }

    public override void Plan()
    {
      // Motor 0 plans in path-parameter units, and the values it returns overwrite the requested
      // ones. This way the velocity getters and Enqueue describe the same profile as Duration.
      OrbitorMotor om = Planner.Motors[0] as OrbitorMotor;

      float duration;
      float startVelocity;
      float endVelocity;
      float maxVelocity;
      float actualAcceleration;

      om.Motor.PlanParametric((float)motion.StartVelocity, (float)motion.EndVelocity, (float)motion.MaxVelocity, (float)motion.MaxAcceleration, (float)motion.MaxJerk, out duration, out startVelocity, out endVelocity, out maxVelocity, out actualAcceleration);
      motion.StartVelocity = startVelocity;
      motion.EndVelocity = endVelocity;
      motion.MaxVelocity = maxVelocity;
      motion.ActualAcceleration = actualAcceleration;
      Duration = duration;
    }

    public override void Enqueue(OrbitorMotor m, int axis)
    {
      // An axis that moves less than one unit counts as still and only waits out the segment's
      // Duration, so Plan must have run.
      if (Math.Abs(Start[axis] - End[axis]) < 1)
      {
        // Axes that aren't moving don't have a velocity.
        Debug.Assert(Duration > 0);
        m.Motor.Delay((float)Duration);
      }
      else
      {
        // Everything is scaled to the StraightSegment's motion path.
        double length = End[axis] - Start[axis];
        Debug.Assert(length != 0);
        // Scales the parameter profile by this axis's length, then divides by the motor's own
        // limits. For example, with length 400, a parameter max velocity of 0.5 and a motor
        // MaxVelocity of 400, it passes 0.5. The target is End, rounded half away from zero.
        m.Motor.MoveAbsolute(
          (int)Math.Round(End[axis], MidpointRounding.AwayFromZero),
          (float)(motion.StartVelocity * length / m.MaxVelocity),
          (float)(motion.EndVelocity * length / m.MaxVelocity),
          (float)Math.Abs(motion.MaxVelocity * length / m.MaxVelocity),
          (float)Math.Abs(motion.MaxAcceleration * length / m.MaxAcceleration)
          );
      }
    }

    public StraightSegment(BlendPlanner planner, AxisVector start, AxisVector end, double maxVelocity, double maxAcceleration, double maxJerk)
      : base(planner, start, end)
    {
      motion = new AxisMotion()
      {
        MaxVelocity = maxVelocity,
        MaxAcceleration = maxAcceleration,
        MaxJerk = maxJerk
      };
      motion.Start = 0;
      motion.End = 1;

      double minMaxVelocity = Double.MaxValue;
      double minMaxAcceleration = Double.MaxValue;
      double minMaxJerk = Double.MaxValue;

      double farthest = 0;
      int farthestAxis = -1;

      for (int i = 0; i < Planner.Motors.Count; i++)
      {
        // We do not have access to whether was moving in advance. but we need
        // to decide this 'farthest' axis which is common for all moves.  
        // Currently, we take passive motors not to be moving, but active 
        // motors are allowed to move.
        OrbitorMotor om = Planner.Motors[i] as OrbitorMotor;
        if (om == null || om.IsPassive)
        {
          // Passive motors quite rightly cannot take part in the speed determination.
          continue;
        }

        // Find the limiting factors in parameterizing this motion in terms of the motors.
        if (start[i] != end[i])
        {
          double length = end[i] - start[i];
          // Turns the motor limit into a limit on the path parameter. For example, MaxVelocity
          // 1000, maxVelocity 0.5 and length 250 allow 2.
          double maxV = Math.Abs(om.MaxVelocity * maxVelocity / length);
          double maxA = Math.Abs(om.MaxAcceleration * maxAcceleration / length);
          double maxJ = Math.Abs(om.MaxJerk * maxJerk / length);

          if (minMaxVelocity > maxV) minMaxVelocity = maxV;
          if (minMaxAcceleration > maxA) minMaxAcceleration = maxA;
          if (minMaxJerk > maxJ) minMaxJerk = maxJ;

          // On a tie the lower index is kept.
          if (Math.Abs(length) > farthest)
          {
            farthest = Math.Abs(length);
            farthestAxis = i;
          }
        }
      }

      motion.MaxVelocity = minMaxVelocity;
      motion.StartVelocity = minMaxVelocity;
      motion.EndVelocity = minMaxVelocity;
      motion.MaxAcceleration = minMaxAcceleration;
      motion.ActualAcceleration = minMaxAcceleration;
      motion.MaxJerk = minMaxJerk;

      Debug.Assert(farthestAxis != -1);
      this.farthestAxis = farthestAxis;
    }
  }
}
