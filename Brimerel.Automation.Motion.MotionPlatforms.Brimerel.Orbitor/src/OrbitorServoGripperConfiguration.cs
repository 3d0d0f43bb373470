namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor
{
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Xml.Serialization;
	using System.Diagnostics.CodeAnalysis;
	using global::Brimerel.Automation.Motion.Framework;
	using global::Brimerel.Automation.Motion.Framework.MotionPlatforms;
	using global::Brimerel.Automation.Motion.Devices.Common;
	using global::Brimerel.Automation.Motion.Devices.ZenvaRen;

	/// <summary>
	/// this class encapsulates the configuration settings for a servo gripper
	/// </summary>
	[XmlType("OrbitorGripperConfiguration")]
    public class OrbitorServoGripperConfiguration : GripperConfiguration
    {
		/// <summary>
		/// Settable so XML serialization can round-trip it, even though the property grid shows it
		/// read-only.
		/// </summary>
		private byte address = 0;
		/// <summary>
		/// Getter-only collection: XmlSerializer fills it by adding items, so it must be created
		/// here and never replaced or left null.
		/// </summary>
		private Collection<string> settingStrings = new Collection<string>();

		/// <summary>
        /// The unit address of the gripper.
        /// </summary>
        [Description("This is the unit address of the gripper.")]
        [Category("Configuration")]
        [ExpertSetting]
		[ReadOnly(true)]
		public byte Address
		{
			get
			{
				return this.address;
			}
			set
			{
				this.address = value;
			}
		}

        /// <summary>
        /// The list of setting strings to be sent to the gripper module at initialization
        /// </summary>
        [Description("This is the list of configuration data to send to the gripper module on startup.")]
        [Category("Configuration")]
        [ExpertSetting]
        public Collection<string> SettingStrings
        {
            get { return this.settingStrings; }
        }
    }
}
