using System.ComponentModel;


namespace Brimerel.Automation.Motion.Framework.MotionPlatforms {
	/// <summary>
	/// This is the standard mover motor configuration base for motors
	/// </summary>
	public class MotorConfiguration
	  : IMotorConfiguration {

		/// <summary>
		/// The descriptive name given to this motor.
		/// </summary>
		[Category("Identification"), ReadOnly(true)]
		[Description("This is the descriptive name used to refer to this motor.")]
		[AdvancedSetting]
		[BasicSetting]
		[ExpertSetting]
		public virtual string Name {
			// ReadOnly(true) only stops editing in the property grid; code and serialization can
			// still set the name.
			get { return name; }
			set { name = value; }
		}
		private string name;

		
		/// <summary>
		/// If not discrete, this defines the number of encoder counts per revolution.
		/// </summary>
		/// <remarks>	This property defines the encoder counts per motor shaft revolution.   For a rigid axis, this property should equal the EncoderCountsPerRevolution attributes of the TMCLMotorPathConfiguration structure.  For an axis with reductions, this counts are per motor shaft (pre-reduction), so the value will generally be larger that EncoderCountsPerRevolution.   If the axis is capable of indexing, then this property defines the number of motor shaft encoder counts, while EncoderCountsPerRevolution defines the count per final output.   </remarks>
		[Category("Configuration")]
		[Description("This is the number of encoder counts per motor shaft revolution.  Does not apply to discrete axes.")]
		[ExpertSetting]
		public virtual long CountsPerRevolution {
			// Counts and engineering units both refer to one motor shaft revolution, so their
			// ratio gives counts per unit. For example, 4000 counts with 5.0 units per turn is 800
			// counts per unit. Neither value is checked for zero here.
			get { return countsPerRevolution; }
			set { countsPerRevolution = value; }
		}
		private long countsPerRevolution;

		/// <summary>
		/// This indicates the number of engineeering units per motor shaft revolution.
		/// </summary>
		/// <remarks>	This property describes the reduction ratio and/or extra factors applied between the motor shaft and the final output.   For a rigid, unreduced axis with no indexing, this property should be equal to the EngineeringUnitsPerRevolution attribute of the MotionPathConfigurations element. </remarks>
		[Category("Configuration")]
		[Description("This is the number of engineering units per motor shaft revolution.  Does not apply to discrete axes.")]
		[ExpertSetting]
		public virtual double EngineeringUnitsPerTurn {
			get { return engineeringUnitsPerTurn; }
			set { engineeringUnitsPerTurn = value; }
		}
		private double engineeringUnitsPerTurn;


		/// <summary>
		/// This enumerates the capabilities of this axis.
		/// </summary>
		[Category("Configuration"), ReadOnly(true)]
		[Description("This set of flag enumerates special capabilities of this axis.")]
		[AdvancedSetting]
		[ExpertSetting]
		public virtual MotionCapabilities Capabilities {
			// As with Name, ReadOnly(true) affects only the property grid; the setter stays usable
			// from code.
			get {
				return capabilities;
			}
			set {
				capabilities = value;
			}
		}
		private MotionCapabilities capabilities;
	}
}
