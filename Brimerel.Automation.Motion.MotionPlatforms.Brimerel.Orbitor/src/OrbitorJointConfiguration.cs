/*
 * Adds homing and wrap-around settings for one joint to the framework joint configuration. Homing
 * uses two pairs of speed and acceleration: the startup pair while it seeks the travel proximity
 * switch, and the homing pair while it seeks the encoder index pulse. Their defaults are 20 and 10
 * for the speeds and 500 for both accelerations. CoordinateWrapEnable and CoordinateWrapOffset
 * describe an interval into which coordinates are wrapped.
 */
using Brimerel.Automation.Motion.Framework;
using System.ComponentModel;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;
namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor
{
  public class OrbitorJointConfiguration : JointConfiguration
  {
    /// <summary>
    /// These homing defaults come only from the field initializers, because the properties carry no
    /// DefaultValue attribute.
    /// </summary>
    private float homingSpeed = 10.0f;

    private float homingAcceleration = 500.0f;

    private float startupSpeed = 20.0f;

    private float startupAcceleration = 500.0f;

    /// <summary>
    /// Read by CircularOptimisation.APriori, which only applies it to Rotational joints
    /// with a nonzero CycleLength.
    /// </summary>
    private bool circularShortcutEnable;

    private bool coordinateWrapEnable;

    private double coordinateWrapOffset;

    [Category("Homing")]
    [Description("This is the speed at which the motor seeks the encoder index pulse during homing.")]
    [AdvancedSetting]
    [ExpertSetting]
    public float HomingSpeed
    {
      get { return homingSpeed; }
      set { homingSpeed = value; }
    }

    [Category("Homing")]
    [Description("This is the acceleration at which the motor seeks the encoder index pulse during homing.")]
    [AdvancedSetting]
    [ExpertSetting]
    public float HomingAcceleration
    {
      get { return homingAcceleration; }
      set { homingAcceleration = value; }
    }

    [Category("Homing")]
    [Description("This is the speed at which the motor seeks the travel proximity switch during homing.")]
    [AdvancedSetting]
    [ExpertSetting]
    public float StartupSpeed
    {
      get { return startupSpeed; }
      set { startupSpeed = value; }
    }

    [Category("Homing")]
    [Description("This is the acceleration at which the motor seeks the travel proximity switch during homing.")]
    [AdvancedSetting]
    [ExpertSetting]
    public float StartupAcceleration
    {
      get { return startupAcceleration; }
      set { startupAcceleration = value; }
    }

    /// <summary>
    /// DefaultValue(false) matches the field's own default, so XML serialization leaves the element
    /// out and the property grid shows it as unchanged while it is false.
    /// </summary>
    [Category("Optimization")]
    [Description("This enables a rotational axis to optimize moves and adjust position data by +/- CycleLength.")]
    [AdvancedSetting]
    [ExpertSetting]
    [DefaultValue(false)]
    public bool CircularShortcutEnable
    {
      get { return circularShortcutEnable; }
      set { circularShortcutEnable = value; }
    }

    [Category("Optimization")]
    [Description("This enables wrapping this axis' coordinates to the range [0 + CoordinateWrapOffset .. CycleLength + CoordinateWrapOffset).")]
    [AdvancedSetting]
    [ExpertSetting]
    [DefaultValue(false)]
    public bool CoordinateWrapEnable
    {
      get { return coordinateWrapEnable; }
      set { coordinateWrapEnable = value; }
    }

    /// <summary>
    /// For example, with CycleLength 360 and an offset of -180, the interval given in the
    /// description is [-180 .. 180).
    /// </summary>
    [Category("Optimization")]
    [Description("This value allows us to shift the point at which coordinate wrapping occurs.  Wrapping will be done for any value outside of the interval [0 + v .. CycleLength + v).")]
    [AdvancedSetting]
    [ExpertSetting]
    [DefaultValue((double)0)]
    public double CoordinateWrapOffset
    {
      get { return coordinateWrapOffset; }
      set { coordinateWrapOffset = value; }
    }
  }
}
