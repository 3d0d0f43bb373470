using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;

using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionData;


namespace Brimerel.Automation.Motion.Framework.MotionPlatforms {
	/// <summary>
	/// This is the base Platform Configuration type.   It is the root of *all* configuration information for a given Platform instance.   The Platform type is usually named {configuration type name}Platform, with the word "Configuration" removed.
	/// </summary>
	public class PlatformConfiguration
	  : IPlatformConfiguration {

		/// <summary>
		/// Search radius starting values: 5.0 degrees for AngularSearchRadius and 10.0 mm for
		/// LinearSearchRadius.
		/// </summary>
		protected const double DefaultAngularSearchRadius = 5.0; //All movers should start with this, Units = Degrees
		protected const double DefaultLinearSearchRadius = 10.0; //All movers should start with this, Units in mm
		/// <summary>
		/// These are fractions of the maximum, so 0.2 means 20 percent. They are used only for the
		/// velocity and acceleration of MaximumManualMotionSettings.
		/// </summary>
		protected const double DefaultMaximumManualVelocity = 0.2;		//	Default fraction of max velocity
		protected const double DefaultMaximumManualAcceleration = 0.2;		//	Default fraction of max acceleration


		/// <summary>
		/// The descriptive name given to this mover.
		/// </summary>
		[Category("Identification")]
		[Description("The name of this mover.")]
		[AdvancedSetting]
		[BasicSetting]
		[ExpertSetting]
		public string Name {
			get { return name; }
			set {
				// The name changes only when DBConfiguration.SectionNameIsValid accepts the value.
				// Otherwise the old name is kept and ArgumentException is thrown. The constructor
				// never sets a name, so it stays null until assigned.
				if (DBConfiguration.SectionNameIsValid(value)) {
					name = value;
				}
				else {
					throw new ArgumentException(Resources.invalidMoverName, "value");
				}
			}
		}
		private string name;


		/// <summary>
		/// A brief text description of the mover kind for humans.
		/// </summary>
		[Category("Identification")]
		[Description("A brief description of the mover hardware.")]
		[ExpertSetting]
		public string Description {
			get { return description; }
			set { description = value; }
		}
		private string description;


		[Category("Identification")]
		[Description("The general category of mover that this device fits into.")]
		[ExpertSetting]
		public MoverCategory Category {
			set { this.category= value; }
			get { return this.category; }
		}
		private MoverCategory category;


		/// <summary>
		/// The root file name of the icons to use to reference this mover.
		/// </summary>
		[Category("Identification")]
		[Description("The icon name prefix for this mover.")]
		[AdvancedSetting]
		[ExpertSetting]
		public string IconName {
			get {
				// A null or empty icon name reads back as "Generic", while the field keeps what
				// was assigned.
				if (string.IsNullOrEmpty(iconName)) {
					return "Generic";
				}
				else {
					return iconName;
				}
			}
			set {
				iconName = value;
			}
		}
		private string iconName;

		/// <summary>
		/// This is the name of the assembly that provides the Mover maintenance implementation
		/// </summary>
		/// <remarks>	This is invoked by the .exe name, minus the trailing .exe, plus the traling .dll for the .dll module of the same name in the same directory</remarks>
		[Category("Identification")]
		[Description("The name of the maintenance utility associated with this mover.")]
		[ExpertSetting]
		public string MaintenanceUtilityName {
			get { return maintenanceUtilityName; }
			set { maintenanceUtilityName = value; }
		}
		private string maintenanceUtilityName;


		/// <summary>
		/// This is the name of the module (usually a DLL) implementing the mover's Database.
		/// </summary>
		/// <remarks>	This is not normally set manually by the user.   Mover installers set these properties. </remarks>
		/// <example>
		/// If the module name is "McuZeroDBDatabase", the module is expected to be at ..\Automation.BDK\Movers\McuZero\DB\McuZeroDBDatabase.dll
		/// </example>
		[BrowsableAttribute(false)]
		public string DatabaseModuleName {
			get { return databaseModuleName; }
			set { databaseModuleName = value; }
		}
		private string databaseModuleName;

		/// <summary>
		/// The fully qualified module type name that can be used to construct instances of this mover's database type.
		/// </summary>
		/// <remarks>	This is not normally set manually by the user.   Mover installers set these properties. </remarks>
		[BrowsableAttribute(false)]
		public string DatabaseTypeName {
			get { return databaseTypeName; }
			set { databaseTypeName = value; }
		}
		private string databaseTypeName;

		/// <summary>
		/// This is the name of the module (usually a DLL) implementing the mover's Mover component.
		/// </summary>
		/// <remarks>	This is not normally set manually by the user.   Mover installers set these properties. </remarks>
		[BrowsableAttribute(false)]
		public string MoverModuleName {
			get { return moverModuleName; }
			set { moverModuleName = value; }
		}
		private string moverModuleName;

		/// <summary>
		/// The fully qualified module type name that can be used to construct instances of this mover's mover type.
		/// </summary>
		/// <remarks>	This is not normally set manually by the user.   Mover installers set these properties. </remarks>
		[BrowsableAttribute(false)]
		public string MoverTypeName {
			get { return moverTypeName; }
			set { moverTypeName = value; }
		}
		private string moverTypeName;

		/// <summary>
		/// This is the name of the module (usually a DLL) implementing the mover's platform.
		/// </summary>
		/// <remarks>	This is not normally set manually by the user.   Mover installers set these properties. </remarks>
		[BrowsableAttribute(false)]
		public string PlatformModuleName {
			get { return platformModuleName; }
			set { platformModuleName = value; }
		}
		private string platformModuleName;

		/// <summary>
		/// The fully qualified module type name that can be used to construct instances of this mover's platform type.
		/// </summary>
		/// <remarks>	This is not normally set manually by the user.   Mover installers set these properties. </remarks>
		[BrowsableAttribute(false)]
		public string PlatformTypeName {
			get { return platformTypeName; }
			set { platformTypeName = value; }
		}
		private string platformTypeName;

		/// <summary>
		/// This is the name of the module (usually a DLL) implementing the mover's RobotModel component.
		/// </summary>
		/// <remarks>	This is not normally set manually by the user.   Mover installers set these properties. </remarks>
		[BrowsableAttribute(false)]
		public string RobotModelModuleName {
			get { return robotModelModuleName; }
			set { robotModelModuleName = value; }
		}
		private string robotModelModuleName;

		/// <summary>
		/// The fully qualified module type name that can be used to construct instances of this mover's platform type.
		/// </summary>
		/// <remarks>	This is not normally set manually by the user.   Mover installers set these properties. </remarks>
		[BrowsableAttribute(false)]
		public string RobotModelTypeName {
			get { return robotModelTypeName; }
			set { robotModelTypeName = value; }
		}
		private string robotModelTypeName;

		/// <summary>
		/// The connection string associated with this mover instance.
		/// </summary>
		/// <remarks>	Some movers may offer basic connection strings that make integration easier.   For instance, the MCU-XC has a few numbers here for axis counts.   If the mover object supports the ISmartPlatformConfiguration interface, PopulateValidConnectionStrings will be called to populate the ValidConnectionStrings collection with appropriate choices for this mover. <seealso cref="IsmartPlatformConfiguration.PopulateValidConnectionStrings"></seealso> </remarks>
		[Description("The connection string associated with this mover instance."), DefaultValue("")]
		[Category("Connection")]
		[BasicSetting]
		[ExpertSetting]
		[AdvancedSetting]
		public virtual string ConnectionString {
			get {
				return this.connectionString;
			}
			set {
				this.connectionString = value;
			}
		}
		private string connectionString;


		/// <summary>
		/// This is the collection of supported connection strings.
		/// </summary>
		/// <remarks>	Smart movers may provide basic connection strings that make integration easier.   For instance, the MCU-XC has a few numbers here for axis counts.   If the mover object supports the ISmartPlatformConfiguration interface, PopulateValidConnectionStrings will be called to populate the ValidConnectionStrings collection with appropriate choices for this mover. <seealso cref="IsmartPlatformConfiguration.PopulateValidConnectionStrings"></seealso> </remarks>
		[Browsable(false), XmlIgnore]
		public Collection<string> ValidConnectionStrings {
			get {
				return validConnectionStrings;
			}
		}
		private Collection<string> validConnectionStrings;





		/// <summary>
		/// This is the list of axis definitions supported by this mover.
		/// </summary>
		/// <remarks>	This list defines the standard motion/location order of axes for user-displayed locations.   It may not align with the motor order reported by the underlying motion platform.   When in doubt, refer to Axes by name.</remarks>
		[Category("Axis Configuration")]
		[AdvancedSetting]
		[ExpertSetting]
		public Collection<JointConfiguration> Joints {
			get {
				return this.joints;
			}
		}
		/// <summary>
		/// Joints and Motors have no setter. XmlSerializer fills such collections by adding to the
		/// existing instance, so they must exist before deserialization; hence the initializers.
		/// </summary>
		Collection<JointConfiguration> joints = new Collection<JointConfiguration>();

		/// <summary>
		/// The list of all motors supported by this mover, including removable/indexing axes.
		/// </summary>
		/// <remarks>	This list may contain more items than Axes if some of the axes are of the removable/index kind.   Motors that are indexed, shared with other movers, or iosolatable with a discrete output will be listed here but not in Axes.</remarks>
		[Category("Axis Configuration")]
		[ExpertSetting]
		public Collection<MotorConfiguration> Motors {
			get {
				return this.motors;
			}
		}
		Collection<MotorConfiguration> motors = new Collection<MotorConfiguration>();

		/// <summary>
		/// The sequence of axes to home.
		/// </summary>
		/// <remarks>	During the homing operation, the axes will be homed in the order they are listed here.  Axes not in this list will not be moved.   Generally all Joints should be listed here, in order to avoid collisions.   For example, a vertical axis typically should be homed first, and a rotation axis might be homed next to avoid collisions. </remarks>
		[Category("Axis Configuration")]
		[Description("This is the list of steps to be followed in homing this mover.")]
		[AdvancedSetting]
		[ExpertSetting]
		public Collection<string> HomeSequence {
			get {
				return this.homeSequence;
			}
		}
		private Collection<string> homeSequence;


		/// <summary>
		/// This bool lets us know whether this is a transporter or not
		/// </summary>
		[Category("Axis Configuration"), DefaultValue(false)]
		[Description("This indicates that this mover is a plate transporter.   Transporters differ from other movers in that they support the Tranport(N) operation, and generally do not use taught locations.")]
		[ExpertSetting]
		public bool IsTransporter {
			get {
				return isTransporter;
			}
			set {
				isTransporter = value;
			}
		}
		private bool isTransporter;

		/// <summary>
		/// Whether or not this mover supports ManualStop
		/// </summary>
		/// <remarks>	This property is set by the Motion Platform Framework at initialization time based on the platform object's SupportsManualStop property and the number of motors defined for this mover.  If the platform supports this but one or more motors that are part of this mover do not, then this property will be false.  Thus, it is safe to write code to test this property to determine whether or not ManualStop can be used safely. </remarks>
		[Category("Advanced Motion"), DefaultValue(false)]
		[Description("Indicates that this movers supports the ManualStop operation needed for velocity-mode jogging.   This is a safety-critical setting.  Note that the underlying MotionPlatform must also support this, and the mover itself should be intrinsically safe.")]
		[ExpertSetting]
		public bool SupportsManualStop {
			get { return supportsManualStop; }
			set {
				supportsManualStop = value;
			}
		}
		private bool supportsManualStop;





		/// <summary>
		/// Whether or not this mover supports object detection
		/// </summary>
		/// <remarks>	This property is set by the Motion Platform Framework at initialization time based on the platform object's supports property and the number of motors defined for this mover.  If the platform supports this but one or more motors that are part of this mover do not, then this property will be false.  Thus, it is safe to write code to test this property to determine whether or not deterministic stop can be used safely. </remarks>
		[Category("Advanced Motion"), DefaultValue(false)]
		[Description("Indicates that this movers supports the StopOnObjectDetected move option needed for efficient sensor-based stack inventory operations.  Note that the underlying MotionPlatform must also support this.")]
		[ExpertSetting]
		public bool SupportsObjectDetection {
			get { return supportsObjectDetection; }
			set {
				supportsObjectDetection = value;
			}
		}
		private bool supportsObjectDetection;







		/// <summary>
		/// This is the default radius to use when searching for a location, when the user does not provide a value.
		/// </summary>
		/// <remarks>	The search radius, which is in Cartesian space, specifies how close we need to be in ALL axes to a location, for it to count as a match. </remarks>
		[Category("Advanced Motion")]
		[Description("This is the basic number of orientation degrees that we must be within in order to consider ourselves to be at a given location, for recovery purposes.")]
		[AdvancedSetting]
		[ExpertSetting]
		public double AngularSearchRadius {
			get { return angularSearchRadius; }
			set {
				angularSearchRadius = value;
			}
		}
		private double angularSearchRadius;

		/// <summary>
		/// This is the default radius to use when searching for a location, when the user does not provide a value.
		/// </summary>
		/// <remarks>	The search radius, which is in Cartesian space, specifies how close we need to be in ALL axes to a location, for it to count as a match. </remarks>
		[Category("Advanced Motion")]
		[Description("This is the basic number of position mm that we must be within in order to consider ourselves to be at a given location, for recovery purposes.")]
		[AdvancedSetting]
		[ExpertSetting]
		public double LinearSearchRadius {
			get { return linearSearchRadius; }
			set {
				linearSearchRadius = value;
			}
		}
		private double linearSearchRadius;


		/// <summary>
		/// This is the maximum speed (and angular velocity) for straight-line moves, per the Cartesian range of all axes.
		/// </summary>
		/// <remarks>	By default, the MaxLinearSpeed limits set by the Motion Platform's Limits are used.   Consequently, this setting is usually not used.</remarks>
		[Category("Advanced Motion")]
		[Description("This is the maximum angular (orientation) speed for straight-line moves in degrees / second.")]
		[ExpertSetting]
		public double MaxAngularVelocity {
			get { return maxAngularVelocity; }
			set { maxAngularVelocity = value; }
		}
		private double maxAngularVelocity;

		/// <summary>
		/// This is the maximum speed (and angular velocity) for straight-line moves, per the Cartesian range of all axes.
		/// </summary>
		/// <remarks>	By default, the MaxLinearSpeed limits set by the Motion Platform's Limits are used.   Consequently, this setting is usually not used.</remarks>
		[Category("Advanced Motion")]
		[Description("This is the maximum linear speed for straight-line moves in mm / second.")]
		[ExpertSetting]
		public double MaxLinearVelocity {
			get { return maxLinearVelocity; }
			set { maxLinearVelocity = value; }
		}
		private double maxLinearVelocity;





		/// <summary>
		/// This has the configuration information for the type of gripper used on this mover.
		/// </summary>
		/// <remarks>	This also includes gripper default settings (including default open and close positions as well as an optional command used at startup to initialize the gripper state.)</remarks>
		[Category("Gripper Configuration")]
		[Description("This describes the type of attached gripper and the default settings for the gripper.")]
		[ExpertSetting]
		public GripperConfiguration Gripper {
			get {
				return gripper;
			}
			set {
				gripper = value;
			}
		}
		private GripperConfiguration gripper;

		/// <summary>
		/// This describes the default type of attached gripper and the default settings for the gripper.
		/// </summary>
		/// <remarks>	This also includes gripper default settings (including default open and close positions as well as an optional command used at startup to initialize the gripper state.)</remarks>
		[Category("Defaults")]
		[Description("This describes the default settings for the gripper.")]
		[BasicSetting]
		[AdvancedSetting]
		[ExpertSetting]
		public GripperSettings DefaultGripperSettings {
			get {
				// This forwards to Gripper, which the constructor leaves null. The getter reads
				// empty settings until Gripper is assigned; the setter needs Gripper assigned first.
				if (this.Gripper == null) {
					return new GripperSettings();
				}
				return this.Gripper.DefaultGripperSettings;
			}
			set {
				this.Gripper.DefaultGripperSettings= value;
			}
		}





		/// <summary>
		/// This defines the default angular radius to use for taught locations.
		/// </summary>
		[Category("Defaults")]
		[Description("When teaching, locations get this angular (orientation) radius (in degrees) by default.  On movers that support blended motion, this defines how close the mover must get to the location before bending the path toward the next location.")]
		[AdvancedSetting]
		[ExpertSetting]
		public double DefaultAngularRadius {
			get { return defaultAngularRadius; }
			set {
				defaultAngularRadius = value;
			}
		}
		private double defaultAngularRadius;

		/// <summary>
		/// This defines the default linear radius to use for taught locations.
		/// </summary>
		[Category("Defaults")]
		[Description("When teaching, locations get this linear radius (in mm) by default. On movers that support blended motion, this defines how close the mover must get to the location before bending the path toward the next location.")]
		[AdvancedSetting]
		[ExpertSetting]
		public double DefaultLinearRadius {
			get { return defaultLinearRadius; }
			set {
				defaultLinearRadius = value;
			}
		}
		private double defaultLinearRadius;




		/// <summary>
		/// Gets or sets the default settings that are used when a move is made without specification of velocity, acceleration, jerk, and current.
		/// </summary>
		/// <remarks>	You can only directly specify Velocity, Acceleration and Jerk here;  MPC limits automatically limit the Jerk and Current.   Defining higher values may be unsafe and inefficient.   These settings are generally not used by PCMC platform code, so place safe limits here and override them with more appropriate numbers in your workflow as needed.</remarks>
		[Category("Defaults"), DefaultValue(typeof(MotionSettings), "{1, 1, 1}")]
		[Description("This defines the default motion velocity and acceleration.")]
		[BasicSetting]
		[AdvancedSetting]
		[ExpertSetting]
		public MotionSettings DefaultMotionSettings {
			get { return defaultMotionSettings; }
			set { defaultMotionSettings= value; }
		}
		private MotionSettings defaultMotionSettings;


		/// <summary>
		/// Gets or sets the maximum settings that may be used by the teach interface for manual jogs and manual direct moves.
		/// </summary>
		/// <remarks>	These settings are safety-critical.  Do not set these too high;  only the velocity and acceleration values are used, and they should be set to no more than is safe when an operator is working in teach mode.  You can only directly specify Velocity, Acceleration and Jerk here;  MPC limits automatically limit the Jerk and Current.   Set the values here conservatively to be as safe as possible as well as allowing an operator to jog quickly when necessary.</remarks>
		[Category("Safety"), DefaultValue(typeof(MotionSettings), "{0.2, 0.2, 1}")]
		[Description("Gets or sets the maximum settings that may be used by the teach interface for manual jogs and manual direct moves.   NOTE: This is a safety-critical setting.  Setting these values too high will allow the user to perform dangerously fast moves with the teach interface, and may result in equipment damage, injury or death.")]
		[ExpertSetting]
		public MotionSettings MaximumManualMotionSettings {
			get { return maximumManualMotionSettings; }
			set { maximumManualMotionSettings= value; }
		}
		private MotionSettings maximumManualMotionSettings;

		/// <summary>
		/// Gets or sets the maximum settings that may be used by the teach interface for manual jogs and manual direct moves.
		/// </summary>
		/// <remarks>	You can only directly specify Velocity, Acceleration and Jerk here;  MPC limits automatically limit the Jerk and Current.   You should map this to values that work well with the MotionSensor module, and set the velocity appropriately slow (the acceleration and jerk are typically less important.).</remarks>
		[Category("Advanced Motion"), DefaultValue(typeof(MotionSettings), "{0.1, 1, 1}")]
		[Description("Gets or sets the settings that are used for sensor-based moves on operations like labware stack inventory.   NOTE: this should generaly have high acceleration and jerk values (to enable quick stopping), but low velocity.   Setting the velocity too high will cause collisions during sensor-based moves, which could damage the mover and other equipment.")]
		[AdvancedSetting]
		[ExpertSetting]
		public MotionSettings ObjectDetectionMotionSettings {
			get { return objectDetectionMotionSettings; }
			set { objectDetectionMotionSettings= value; }
		}
		private MotionSettings objectDetectionMotionSettings;





		/// <summary>
		/// This constitutes the final offset applied to a move.
		/// </summary>
		/// <remarks>	To apply offsets from various sources, at runtime, see classes like StorageOffsett, WayOffset, and ToolOffset. </remarks>
		[Category("Defaults")]
		[Description("This is the default offset applied to each location when moving.")]
		[AdvancedSetting]
		[DefaultValue(typeof(Transform), "{[0, 0, 0], ([0, 0, 0], 1)}")]
		[ExpertSetting]
		public Transform DefaultOffsetTransform {
			get {
				return this.defaultOffsetTransform;
			}
			set {
				this.defaultOffsetTransform= value;
			}
		}
		private Transform defaultOffsetTransform;

		/// <summary>
		/// This is the offset at the end of the MotionPlatformUI to correctly align the gripper with the flange of the robot
		/// </summary>
		[Category("Defaults"), DefaultValue(typeof(Transform), "{[0, 0, 0], ([0, 0, 0], 1)}")]
		[Description("This is the default tool transform, which defines the offset between the mover's gripper flange and the centre of the gripper fingers.")]
		[BasicSetting]
		[AdvancedSetting]
		[ExpertSetting]
		public Transform DefaultToolTransform {
			get {
				return defaultToolTransform;
			}
			set {
				defaultToolTransform = value;
			}
		}
		private Transform defaultToolTransform;

		/// <summary>
		/// This is the transform at the base of the MotionPlatform to correctly identify the base reference frame from the perspective of another mover
		/// </summary>
		[Category("Defaults"), DefaultValue(typeof(Transform), "{[0, 0, 0], ([0, 0, 0], 1)}")]
		[ExpertSetting]
		public Transform BaseTransform {
			get {
				return baseTransform;
			}
			set {
				baseTransform= value;
			}
		}
		private Transform baseTransform;

		/// <summary>
		/// This returns the number of axes supported by this mover.
		/// </summary>
		[Browsable(false)]
		public int NumberOfAxes {
			// This counts Motors, not Joints. Removable, indexing or shared motors that are listed
			// only in Motors are included in this number.
			get { return Motors.Count; }
		}

		/// <summary>
		/// This is the bit mask enumerating all axes.
		/// </summary>
		[Browsable(false)]
		public uint AllAxesMask {
			// Sets one bit per motor, bit i for motor i. For example, 4 motors give (1 << 4) - 1 =
			// 15, binary 1111, and 0 motors give 0. C# takes a uint shift count modulo 32, so the
			// mask only holds for up to 31 motors; 32 motors give 1 - 1 = 0.
			get { return (1U << this.Motors.Count) - 1; }
		}





		/// <summary>
		/// This is the name of the kinematics module token we use to load the Kinematics assembly.   Usually it matches the FW type name w/o the module suffix (Platform, Kinematics or Mover)
		/// </summary>
		[Browsable(false)]
		public string KinematicsModuleName {
			get { return kinematicsModuleName; }
			set {
				// Changing the module name does not drop a Kinematics object that is already
				// loaded; that object keeps being returned.
				kinematicsModuleName = value;
			}
		}

		/// <summary>
		/// This is the direction that the extra axis moves in, relative to the reference frame of the mounting base.
		/// </summary>
		[Category("Axis Configuration"), DefaultValue(typeof(Vector3), "[1, 0, 0]")]
		[Description("This vector points in the direction corresponding to the extra axis is Cartesian space.")]
		[ExpertSetting]
		[AdvancedSetting]
		public Vector3 ExtraAxisDirection {
			get {
				return extraAxisDirection;
			}
			set {
				extraAxisDirection = value;
			}
		}
		private Vector3 extraAxisDirection;


		/// <summary>
		/// This is a pointer to the Kinematics object default object for this mover
		/// </summary>
		[Browsable(false), XmlIgnore]
		public IKinematics Kinematics {
			get {

				// Kinematics is loaded on the first read only; later reads return the held object
				// without touching the assembly again. Assigning null through the setter makes the
				// next read load again.
				if (this.kinematics == null) {
					Assembly kinematicsAssembly;
					// The module name does two jobs. It locates the assembly, and with
					// ".Kinematics" appended it names the type to create, so module "Abc" must
					// contain type "Abc.Kinematics".
					kinematicsAssembly = Paths.LoadMoverRelatedAssembly(kinematicsModuleName);
					// The type lookup is case-sensitive because ignoreCase is false. No
					// constructor arguments are passed, so the type is built through a
					// parameterless constructor.
					kinematics = (IKinematics)kinematicsAssembly.CreateInstance(kinematicsModuleName + ".Kinematics", false, BindingFlags.ExactBinding, null, null, null, null);
					// This links the new object back to this configuration before it is held and
					// returned. Only a loaded instance gets this link; an object passed to the
					// setter keeps whatever Configuration it already has.
					kinematics.Configuration = this;
				}
				return kinematics;
			}
			set {
				kinematics = value;
			}


		}


		/// <summary>
		/// For operation on Json movers, the given file name is parsed to obtain the relevant mover info
		/// </summary>
		/// <param name="configFileName"></param>
		/// <param name="moverModuleName"></param>
		/// <param name="moverTypeName"></param>
		/// <param name="databaseModuleName"></param>
		/// <param name="databaseTypeName"></param>
		/// <param name="platformModuleName"></param>
		/// <param name="platformTypeName"></param>

		public static void ExtractTypeNames(string configFileName, out string moverModuleName, out string moverTypeName, out string databaseModuleName, out string databaseTypeName, out string platformModuleName, out string platformTypeName) {

			// Each output starts empty so that an element absent from the file is caught by the
			// check below. The compiler also requires every out parameter to be assigned.
			moverModuleName = string.Empty;
			moverTypeName = string.Empty;
			databaseModuleName = string.Empty;
			databaseTypeName = string.Empty;
			platformModuleName = string.Empty;
			platformTypeName = string.Empty;

			XmlDocument document = new XmlDocument();
			// With no resolver, Load does not fetch external DTDs or entities named in the file.
			document.XmlResolver = null;

			// This StreamReader constructor still detects a byte order mark. Without one, bytes
			// above 0x7F decode as '?', so module and type names are expected in plain ASCII.
			using (StreamReader stream = new StreamReader(configFileName, Encoding.ASCII)) {
				document.Load(stream);
			}

			// Only direct children of the root element are read; names nested deeper are never
			// found.
			XPathNavigator navigator = document.DocumentElement.CreateNavigator();

			if (navigator.MoveToFirstChild()) {
				do {
					// Names match case-sensitively. Unknown elements, text and comment nodes fall
					// through the switch. If a name appears twice, the last one wins. Value is the
					// joined text of the element and all its descendants.
					switch (navigator.Name) {
						case "MoverModuleName":
							moverModuleName = navigator.Value;
							break;
						case "MoverTypeName":
							moverTypeName = navigator.Value;
							break;
						case "DatabaseModuleName":
							databaseModuleName = navigator.Value;
							break;
						case "DatabaseTypeName":
							databaseTypeName = navigator.Value;
							break;
						case "PlatformModuleName":
							platformModuleName = navigator.Value;
							break;
						case "PlatformTypeName":
							platformTypeName = navigator.Value;
							break;
					}
				} while (navigator.MoveToNext());
			}

			// All six names are required, and an element that is present but empty counts as
			// missing. Errors from opening or parsing the file come from Load before this check.
			if (string.IsNullOrEmpty(moverModuleName) || string.IsNullOrEmpty(moverTypeName) ||
				string.IsNullOrEmpty(databaseModuleName) || string.IsNullOrEmpty(databaseTypeName) ||
				string.IsNullOrEmpty(platformModuleName) || string.IsNullOrEmpty(platformTypeName)) {
				throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, Resources.moverConfigurationFileIsLackingInstantiationInfo, configFileName));
			}

		}




		/// <summary>
		/// This method will populate the ValidConnectionStrings collection of mover instance configuration settings, which are presentable to the user for mover instantiation.
		/// </summary>
		/// <remarks>	Note: basic MovenConfiguration objects will just clear the ValidConnectionStrings collection. </remarks>
		/// <param name="moverList">current mover configuration information</param>
		/// <param name="system">system hardware configuration</param>
		public virtual void PopulateValidConnectionStrings(LocalSmartMoverList moverList, ControlSystemInfo system) {
			// The base only empties the list, and both arguments are unused here. Overrides that
			// offer choices fill the list themselves.
			this.ValidConnectionStrings.Clear();
		}




		/// <summary>
		/// This method will check the given configuration against anything it can think of to ensure that the given configuration makes sense and will be accepted by hardware.
		/// </summary>
		/// <remarks>	This method is invoked immediately before the mover configuration is commited to disk, or just before loading.   This is where you can send a warning about a "fib" in the configuration file.
		/// 
		/// Because this method can be invoked at load-time, it is important that it avoid potentially time consuming tasks such as communication with hardware.
		/// </remarks>
		public virtual void SanityCheck() {
			//	Default sanity check does nothing.
		}

		
		/// <summary>
		/// The defaults set here match the DefaultValue attributes on the same properties. The
		/// property grid compares against those attributes to mark values as changed and to reset
		/// them, so keep both in step. Name, Gripper, the velocity limits and the default radii are
		/// left null or zero.
		/// </summary>
		public PlatformConfiguration() {

			// ConnectionString starts empty rather than null, matching its DefaultValue("").
			this.connectionString= string.Empty;
			// ValidConnectionStrings is XmlIgnore and has no setter, so the instance created here
			// is the one PopulateValidConnectionStrings clears and fills.
			this.validConnectionStrings= new Collection<string>();

			// HomeSequence has no setter. This collection is created once here, and callers change
			// its contents.
			this.homeSequence= new Collection<string>();

			this.linearSearchRadius = DefaultLinearSearchRadius;
			this.angularSearchRadius = DefaultAngularSearchRadius;

			this.defaultMotionSettings= new MotionSettings(1.0, 1.0, 1.0);

			// This is 0.2 of the maximum velocity and acceleration, with jerk 1, matching "{0.2,
			// 0.2, 1}".
			this.maximumManualMotionSettings = new MotionSettings(DefaultMaximumManualVelocity, DefaultMaximumManualAcceleration, 1.0);

			// Velocity is low while acceleration and jerk are full, so sensor-based moves approach
			// slowly but can stop quickly; this matches "{0.1, 1, 1}".
			this.objectDetectionMotionSettings = new MotionSettings(0.1, 1.0, 1.0);

			// Identity transforms apply no offset, matching the "{[0, 0, 0], ([0, 0, 0], 1)}"
			// defaults.
			this.defaultOffsetTransform = Transform.Identity;
			this.defaultToolTransform = Transform.Identity;
			this.baseTransform = Transform.Identity;

			// Vector3.XAxis matches the DefaultValue "[1, 0, 0]".
			this.extraAxisDirection = Vector3.XAxis;
		}



		/// <summary>
		/// Nothing in the constructor sets this. It must be assigned before the first read of
		/// Kinematics.
		/// </summary>
		private string kinematicsModuleName;
		private IKinematics kinematics;
	}
}
