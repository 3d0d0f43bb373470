namespace Brimerel.Automation.Motion.Framework.MotionPlatforms
{

	/// <summary>
	/// Provides configuration information for a single motor axis.
	/// </summary>
	public interface IMotorConfiguration
	{
		/// <summary>
		/// Specifies the number of encoder counts per motor revolution.
		/// </summary>
		long CountsPerRevolution { get; set;}

		/// <summary>
		/// The name of this motor.
		/// </summary>
		string Name { get; set;}

		/// <summary>
		/// Number of distance numbers (typically mm) per revolution of the 
		/// motor shaft.
		/// </summary>
		double EngineeringUnitsPerTurn { get; set;}

		/// <summary>
		/// Identifies whether the motor is capable of various operations 
		/// such as calibration.
		/// </summary>
		MotionCapabilities Capabilities { get; set;}
	
	}
}
