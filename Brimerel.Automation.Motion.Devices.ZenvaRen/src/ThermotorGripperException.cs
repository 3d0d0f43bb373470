using System;

namespace Brimerel.Automation.Motion.Devices.ZenvaRen
{
	/// <summary>
	/// Reports a non-success result that a Thermotor gripper module returned for a command.
	/// </summary>
	[Serializable()]
	public class ThermotorGripperException : Exception
	{
		/// <summary>
		/// Initializes a new instance of ThermotorGripperException.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public ThermotorGripperException(string message) : base(message)
		{
		}

		/// <summary>
		/// Gets or sets the raw result code that the module returned.
		/// </summary>
		public int ModuleErrorCode { get; set; }
	}
}
