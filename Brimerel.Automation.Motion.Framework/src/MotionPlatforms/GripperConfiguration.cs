using System.ComponentModel;
using Brimerel.Automation.Motion.Framework.Locations;

namespace Brimerel.Automation.Motion.Framework.MotionPlatforms
{
    /// <summary>
    /// Gripper configurationss.
    /// </summary>
    public class GripperConfiguration : IGripperConfiguration
    {
        /// <summary>
        /// Gets or sets the type of the gripper.
        /// </summary>
        /// <value>The type of the gripper.</value>
        [AdvancedSetting]
        [ExpertSetting]
        [Category("Configuration")]
        [Description("This sets the type of the gripper.")]
        [ReadOnly(true)]
        public GripperType GripperType{ get; set; }

        /// <summary>
        /// Gets or sets the default gripper settings.
        /// </summary>
        /// <value>The default gripper settings.</value>
        [Browsable(false)]
        [Description("This sets the default settings for the gripper.")]
        public GripperSettings DefaultGripperSettings { get; set; }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Shown in property grids and lists as the gripper type alone. The default settings
            // are not included.
            return this.GripperType.ToString();
        }
    }
}
