namespace Brimerel.Automation.Motion.Framework.MotionPlatforms
{

	/// <summary>
	/// The configuration of a platform joint.
	/// </summary>
	public interface IJointConfiguration
	{
		/// <summary>
		/// The joint cycle distance.  If this is nonzero, the value represents
		/// the distance travelled for one cycle.  Normally, cycles are either 0
		/// or 360 degrees, or 1 unit.  Joints with non-unit cycles are used
		/// for joints that control continuous axes such as rotary indexers and
		/// conveyors.  In terms of the database, the joint cycle length is
		/// synchronized with the Cycle field of the joint.
		/// </summary>
		double CycleLength { get; set;}

		/// <summary>
		/// The joint acceleration limit for this axis, in units/sec/sec.
		/// </summary>
		double MaxAcceleration { get; set;}

		/// <summary>
		/// The jerk limit, in units/sec/sec/sec.
		/// </summary>
		double MaxJerk { get; set;}

		/// <summary>
		/// The joint speed limit for this axis, in units/second.
		/// </summary>
		double MaxVelocity { get; set;}

		/// <summary>
		/// The name of this joint.
		/// </summary>
		string Name { get; set;}

		/// <summary>
		/// Maximum distance tolerated from last target when motion has completed.
		/// </summary>
		double SearchRadius { get; set;}

		/// <summary>
		/// Describes the type of joint.
		/// </summary>
		JointType Type { get; set;}

		/// <summary>
		/// The "shorthand" name for distance units for this joint, such as 
		/// "mm" or "deg".
		/// </summary>
		string Units { get; set;}
	}

}
