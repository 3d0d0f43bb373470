using System;
using System.ComponentModel;

namespace Brimerel.Automation.Motion.Framework.MotionPlatforms
{
    /// <summary>
    /// The Configuration of a Joint, the Joint configuration describes the geometry of the joint.
    /// </summary>
    public class JointConfiguration : IJointConfiguration
    {
        /// <summary>
        /// This describes the general type of this joint.
        /// </summary>
        [Category("Configuration")]
        [Description("This describes the general type of this joint.")]
        [BasicSetting]
        [AdvancedSetting]
        [ExpertSetting]
        [ReadOnly(true)]
        public virtual JointType Type
        {
            // ReadOnly(true) only blocks editing in a property grid; the setter stays public, so
            // code can still change the type.
            get { return type; }
            set { type = value; }
        }
        private JointType type;

        /// <summary>
        /// This is the descriptive name used to refer to this joint.
        /// </summary>
        [Category("Identification")]
        [Description("This is the descriptive name used to refer to this joint.")]
        [BasicSetting]
        [AdvancedSetting]
        [ExpertSetting]
        [ReadOnly(true)]
        public virtual string Name
        {
            // This is shown read-only in a property grid, but code may still assign it. The value
            // is stored as given, including null.
            get { return name; }
            set { name = value; }
        }
        private string name;

        /// <summary>
        /// This is the name of the engineering units in which this joint's position is measured.
        /// </summary>
        [Category("Identification")]
        [Description("This is the name of the engineering units in which this joint's position is measured.")]
        [BasicSetting]
        [AdvancedSetting]
        [ExpertSetting]
        [ReadOnly(true)]
        public virtual string Units
        {
            get { return units; }
            set { units = value; }
        }
        private string units;

        /// <summary>
        /// The minimum legal joint position, in engineering units.
        /// </summary>
        [Category("Configuration")]
        [Description("The minimum legal joint position, in engineering units.")]
        [AdvancedSetting]
        [ExpertSetting]

        public double MinPosition
        {
            // Unlike most properties here, MinPosition is not virtual, so derived joint types
            // cannot override how it is stored.
            get { return minPosition; }
            set { minPosition = value; }
        }
        private double minPosition;

        /// <summary>
        /// The maximum legal joint position, in engineering units.
        /// </summary>
        [Category("Configuration")]
        [Description("The maximum legal joint position, in engineering units.")]
        [AdvancedSetting]
        [ExpertSetting]
        public double MaxPosition
        {
            // This is also non-virtual, like MinPosition and CycleLength.
            get { return maxPosition; }
            set { maxPosition = value; }
        }
        private double maxPosition;

        /// <summary>
        /// The maximum permitted joint velocity, in engineering units / second.
        /// </summary>
        [Category("Configuration")]
        [Description("The maximum permitted joint velocity, in engineering units / second.")]
        [ExpertSetting]
        public virtual double MaxVelocity
        {
            // Rates are per second in the joint's Units. With Units of mm and a value of 50, the
            // joint may move up to 50 mm each second.
            get { return maxVelocity; }
            set { maxVelocity = value; }
        }
        private double maxVelocity;

        /// <summary>
        /// The maximum permitted joint acceleration, in engineering units / second^2.
        /// </summary>
        [Category("Configuration")]
        [Description("The maximum permitted joint acceleration, in engineering units / second^2.")]
        [ExpertSetting]
        public virtual double MaxAcceleration
        {
            // This uses the same Units basis per second squared. For example, 200 means velocity
            // may change by up to 200 Units/s each second.
            get { return maxAcceleration; }
            set { maxAcceleration = value; }
        }
        private double maxAcceleration;

        /// <summary>
        /// The maximum permitted joint jerk, in engineering units / second^3.
        /// </summary>
        [Category("Configuration")]
        [Description("The maximum permitted joint jerk, in engineering units / second^3.")]
        [ExpertSetting]
        public virtual double MaxJerk
        {
            // Jerk is the rate of change of acceleration, in Units per second cubed.
            get { return maxJerk; }
            set { maxJerk = value; }
        }
        private double maxJerk;

        /// <summary>
        /// By default, measurements on this joint must match with within this tolerance for us to consider two joint locations to be the same. 
        /// </summary>
        [Category("Recovery")]
        [Description("By default, measurements on this joint must match with within this tolerance for us to consider two joint locations to be the same.")]
        [AdvancedSetting]
        [ExpertSetting]
        public virtual double SearchRadius
        {
            get { return searchRadius; }
            set { searchRadius = value; }
        }
        private double searchRadius;

        /// <summary>
        /// This is the length of one cycle for axes that have coordinate optimisation or wrapping.
        /// </summary>
        [Category("Optimization")]
        [Description("This is the length of one cycle for axes that have coordinate optimisation or wrapping.")]
        [DefaultValue(0.0)]
        [AdvancedSetting]
        [ExpertSetting]

        public double CycleLength
        {
            // DefaultValue(0.0) matches the field's zero default, so a property grid treats an
            // unset cycle length as the default rather than as modified.
            get
            {
                return cycleLength;
            }
            set
            {
                cycleLength = value;
            }
        }
        private double cycleLength;
    }
}
