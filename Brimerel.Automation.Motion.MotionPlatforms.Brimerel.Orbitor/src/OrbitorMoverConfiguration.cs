/*
 * Holds the platform-level settings for an Orbitor mover: serial port, drive voltage, brake
 * timing, blended-motion switches and safety flags. The XmlInclude attributes let the XML
 * serializer read and write the Orbitor motor, servo gripper, I/O gripper and joint configuration
 * types wherever their base types are declared. ConnectionString is overridden only to add
 * Browsable(false) and XmlIgnore and leaves its value to the base class, so it shows in neither
 * the property grid nor the saved file.
 */
using Brimerel.Automation.Motion.Framework.MotionPlatforms;
using System.ComponentModel;
using System.Drawing.Design;
using Brimerel.Automation.Motion.Framework;
using System.Xml.Serialization;

namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor
{
  [XmlInclude(typeof(OrbitorMotorConfiguration))]
  [XmlInclude(typeof(OrbitorServoGripperConfiguration))]
  [XmlInclude(typeof(OrbitorIOGripperConfiguration))]
  [XmlInclude(typeof(OrbitorJointConfiguration))]
  public class OrbitorMoverConfiguration : PlatformConfiguration
  {
    private double driveVoltage;

    private int brakeEngagementDelay;

    private string serialPort;

    private bool blendMotion;

    /// <summary>
    /// Nothing here stops this from being zero or negative.
    /// </summary>
    private int maximumBlendedSequenceLength;

    private bool requirePowerControl;

    private bool haltHomingOnObjectDetection;

    [Browsable(false)]
    [XmlIgnore]
    public override string ConnectionString
    {
      get
      {
        return base.ConnectionString;
      }
      set
      {
        base.ConnectionString = value;
      }
    }

    /// <summary>
    /// The editor is named by an assembly-qualified string, so that type is resolved only when the
    /// property grid opens the editor.
    /// </summary>
    [Description("The serial port to use for communicating with the Orbitor hardware.")]
    [Category("Connection")]
    [Editor("Brimerel.Automation.Motion.Framework.Forms.Controls.SerialPortNameEditor, Brimerel.Automation.Motion.Framework.Forms.Controls", typeof(UITypeEditor))]
    [ExpertSetting]
    [BasicSetting]
    [AdvancedSetting]
    public virtual string SerialPort
    {
      get { return this.serialPort; }
      set { this.serialPort = value; }
    }

    [Category("Axis Configuration")]
    [Description("This indicates the drive voltage provided by the power supply for the Orbitor motors.")]
    [ExpertSetting]
    [DefaultValue(24.0)]
    public double DriveVoltage
    {
      get { return driveVoltage; }
      set { driveVoltage = value; }
    }

    [Category("Axis Configuration")]
    [Description("This specifies the amount of time, in milliseconds, that should be allowed for the brakes to fully engage or disengage.")]
    [AdvancedSetting]
    [ExpertSetting]
    [DefaultValue(50)]
    public int BrakeEngagementDelay
    {
      get { return brakeEngagementDelay; }
      set { brakeEngagementDelay = value; }
    }

    [Category("Advanced Motion")]
    [Description("This indicates whether blended motion is enabled or not.")]
    [AdvancedSetting]
    [ExpertSetting]
    [DefaultValue(true)]
    public bool BlendMotion
    {
      get { return blendMotion; }
      set { blendMotion = value; }
    }

    [Category("Advanced Motion")]
    [Description("This sets the maximum length of a blended motion sequence.")]
    [ExpertSetting]
    [DefaultValue(8)]
    public int MaximumBlendedSequenceLength
    {
      get { return maximumBlendedSequenceLength; }
      set { maximumBlendedSequenceLength = value; }
    }

    [Category("Safety")]
    [Description("This indicates that this mover requires a power control module in order to function safely.")]
    [ExpertSetting]
    [DefaultValue(false)]
    public bool RequirePowerControl
    {
      get { return requirePowerControl; }
      set { requirePowerControl = value; }
    }

    [Category("Safety")]
    [Description("This determines if homing should be halted when object detection sensors trigger.")]
    [AdvancedSetting]
    [ExpertSetting]
    [DefaultValue(false)]
    public bool HaltHomingOnObjectDetection
    {
      get { return haltHomingOnObjectDetection; }
      set { haltHomingOnObjectDetection = value; }
    }

    public OrbitorMoverConfiguration()
      : base()
    {
      // These values must stay equal to the DefaultValue attributes. XmlSerializer leaves out a
      // property whose value equals its DefaultValue, so a reloaded file gets that value back only
      // from this constructor. SerialPort has no DefaultValue, so COM1 is written out.
      // requirePowerControl and haltHomingOnObjectDetection stay false, which matches their
      // attributes.
      this.serialPort = "COM1";
      this.driveVoltage = 24.0;
      this.brakeEngagementDelay = 50;
      this.blendMotion = true;
      this.maximumBlendedSequenceLength = 8;
    }
  }
}
