using System.Collections.ObjectModel;
using System.ComponentModel;
using Brimerel.Automation.Motion.Framework;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor
{
    public class OrbitorMotorConfiguration:MotorConfiguration
    {
        /// <summary>
        /// Readonly with a getter only, so the list is never null and the property grid edits this
        /// same instance in place.
        /// </summary>
        private readonly Collection<string> settingStrings =
            new Collection<string>();
        /// <summary>
        /// Starts enabled. The property is hidden from the grid, so it can only be changed from
        /// code.
        /// </summary>
        private bool enabled = true;
        private byte address;
        private float watchdogTimeout;
        /// <summary>
        /// Defaults to 1. Any int is stored without a range check.
        /// </summary>
        private int alignmentMethod = 1;
        private HomingMethod homeMethod = HomingMethod.Sensor;
        private int homeInput;
        /// <summary>
        /// Both direction values default to 1 and are stored as given, with no check that they are
        /// 1 or -1.
        /// </summary>
        private int homeDirection = 1;
        private int indexDirection = 1;
        private uint objectDetectionBits;


        [Description("This is the list of configuration data to send to the motor module on startup.")]
        [Category("Configuration")]
        [ExpertSetting]
        public Collection<string> SettingStrings
        {
            get { return settingStrings; }
        }

        /// <summary>
        /// ReadOnly only blocks editing in the property grid. Code can still assign the address
        /// through the setter.
        /// </summary>
        [Category("Configuration")]
        [Description("This is the unit address of this motor.")]
        [ReadOnly(true)]
        [ExpertSetting]
        public byte Address
        {
            get { return address; }
            set { address = value; }
        }

        /// <summary>
        /// Stored as given, in seconds. Zero or negative values are not rejected here.
        /// </summary>
        [Category("Configuration")]
        [Description("This is the communications watchdog timeout, in seconds.  During safety-critical sequences, communications must not fail for longer than this time, or the motor modules will shut down.")]
        [ExpertSetting]
        public float WatchdogTimeout
        {
            get { return watchdogTimeout; }
            set { watchdogTimeout = value; }
        }

        /// <summary>
        /// Hidden from the grid by Browsable(false), so the Description and Category have no effect
        /// there.
        /// </summary>
        [Category("Configuration")]
        [Description("This enables communications with this motor.")]
        [Browsable(false)]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// Gets the homeMethod.
        /// </summary>
        [ExpertSetting]
        [Category("Homing")]
        [Description("This identifies the method used to home the axis.")]
        public HomingMethod HomeMethod
        {
            get { return homeMethod; }
            set { homeMethod = value; }
        }

        /// <summary>
        /// Gets the input to be used to detect arrival at home for
        /// the HomeMethod.Sensor mode.
        /// </summary>
        [ExpertSetting]
        [Description("This identifies the input used to detect axis travel during homing.")]
        [Category("Homing")]
        public int HomeInput
        {
            get { return homeInput; }
            set { homeInput = value; }
        }

        /// <summary>
        /// Gets the direction to move from encoder missing travel limit during <see cref="HomingMethod.Sensor"/>
        /// or the direction to move when travel sensor tripped towards encoder index pulse
        /// during <see cref="HomingMethod.SensorAndIndex"/>. This value is a multiplier of
        /// the motor direction.
        /// </summary>
        [Description("This sets the direction in which the axis moves when seeking the travel sensor.")]
        [Category("Homing")]
        [ExpertSetting]
        public int HomeDirection
        {
            get { return homeDirection; }
            set { homeDirection = value; }
        }

        /// <summary>
        /// Gets the direction relative to home sensor after finding travel sensor that the motor must
        /// move to reach the index pulse. This value is a multiplier of the
        /// motor direction. 
        /// </summary>
        [Description("This sets the direction in which the axis moves when seeking the encoder index pulse.")]
        [ExpertSetting]
        [Category("Homing")]
        public int IndexDirection
        {
            get { return indexDirection; }
            set { indexDirection = value; }
        }

        [Category("Configuration")]
        [Description("This is the Thermotor magnetic alignment method to use during startup.")]
        [ExpertSetting]
        public int AlignmentMethod
        {
            get { return alignmentMethod; }
            set { alignmentMethod = value; }
        }

        /// <summary>
        /// A mask of input bits, for example 0x5 selects bits 0 and 2. The default of 0 selects no
        /// inputs.
        /// </summary>
        [Category("Configuration")]
        [Description("This indicates which input bits indicate object detection, for motors so equipped.")]
        [ExpertSetting]
        public uint ObjectDetectionBits
        {
            get { return objectDetectionBits; }
            set { objectDetectionBits = value; }
        }
    }
}
