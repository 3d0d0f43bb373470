/*
 * Two helpers for rotational joints that repeat every CycleLength. APriori rewrites a requested
 * joint target so the move from the current position takes the shorter way round. Posteriori
 * converts two joint locations to motor space and gives each motor whose positions differ that
 * difference. Only joints or motors whose bit is set in the vector argument are touched, and bit i
 * selects index i.
 */
using System;
using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor.Motion
{
  static class CircularOptimisation
  {
    public static JointLocation APriori(IPlatformConfiguration configuration, JointLocation currentLocation, JointLocation location, uint jointVector)
    {
      // Optimize.
      JointLocation cl = currentLocation;
      JointLocation l = new JointLocation(location);

      for (int i = 0; i < configuration.NumberOfAxes; i++)
      {
        if (((jointVector >> i) & 1) == 0)
          continue;
        OrbitorJointConfiguration c = configuration.Joints[i] as OrbitorJointConfiguration;
        if (c.CircularShortcutEnable && c.Type == JointType.Rotational && c.CycleLength != 0)
        {
          // First push back into the canonical range before doing anything else.
          l[i] = cl[i] + ((l[i] - cl[i]) % c.CycleLength);

          double delta = (l[i] - cl[i]);

          // Moves the target by one cycle when that shortens the travel. For example, current 10,
          // target 350 and cycle 360 gives delta 340, which the second test changes to -10, a move
          // of -20.
          if (Math.Abs(delta) > Math.Abs(delta + c.CycleLength))
          {
            l[i] = l[i] + c.CycleLength;
          }
          else if (Math.Abs(delta) > Math.Abs(delta - c.CycleLength))
          {
            l[i] = l[i] - c.CycleLength;
          }
        }
      }

      return l;
    }

    public static bool Posteriori(IPlatformConfiguration configuration, JointLocation location, JointLocation target, uint jointVector, System.Collections.ObjectModel.Collection<IMotor> motor)
    {
      MotorLocation pTarget = configuration.Kinematics.ToMotor(target);
      MotorLocation pLocation = configuration.Kinematics.ToMotor(location);
      // The joint selection bits are mapped to motor bits, because one joint may drive other
      // motors.
      uint mVector = configuration.Kinematics.ToMotorVector(jointVector);

      bool optimised = false;
      for (int i = 0; i < configuration.NumberOfAxes; i++)
      {
        if (((mVector >> i) & 1) == 0)
          continue;
        OrbitorMotor om = motor[i] as OrbitorMotor;
        if (om == null || !om.Config.Enabled)
        {
          continue;
        }
        if (om.IsPassive)
        {
          continue;
        }

        if (pLocation[i] != pTarget[i])
        {
          // Passes the location minus the target in motor units, cut to an int. The return value
          // is true if any motor got an adjustment.
          om.Motor.MotorPositionAdjust((int)(pLocation[i] - pTarget[i]));
          optimised = true;
        }
      }
      return optimised;

    }
  }

}
