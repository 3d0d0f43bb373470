/*
 * Stores the settings for a gripper worked through digital I/O on a separate module: the module's
 * unit address, the output that drives the air valve, the input that reads the object sensor, and
 * the time the jaws take to move. The attributes feed a property grid, where Address shows as
 * read-only. The values are plain fields with no range checks, so an output or input outside 0..3
 * is stored as given.
 */
using Brimerel.Automation.Motion.Framework;
using System.Xml.Serialization;
using System.ComponentModel;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor
{
  public class OrbitorIOGripperConfiguration : GripperConfiguration
  {
    private byte address;

    private byte gripperActuatorOutput;

    /// <summary>
    /// This has no initializer, so a new configuration starts at 0 ms until it is set.
    /// </summary>
    private int gripperActuateDelay;

    private byte objectSensorInput;

    [ReadOnly(true)]
    [Category("Configuration")]
    [Description("This is the unit address of the Thermotor module handling the gripper's I/O.")]
    [ExpertSetting]
    public byte Address
    {
      get { return address; }
      set { address = value; }
    }

    [Category("Configuration")]
    [Description("This is the number (0..3) of the output connected to the gripper's air valve.")]
    [ExpertSetting]
    public byte GripperActuatorOutput
    {
      get { return gripperActuatorOutput; }
      set { gripperActuatorOutput = value; }
    }

    [Category("Configuration")]
    [Description("This is the time, in milliseconds, that the gripper jaws take to open or close.")]
    [ExpertSetting]
    public int GripperActuateDelay
    {
      get { return gripperActuateDelay; }
      set { gripperActuateDelay = value; }
    }

    [Category("Configuration")]
    [Description("This is the number (0..3) of the input connected to the gripper's object sensor.")]
    [ExpertSetting]
    public byte ObjectSensorInput
    {
      get { return objectSensorInput; }
      set { objectSensorInput = value; }
    }
  }
}
