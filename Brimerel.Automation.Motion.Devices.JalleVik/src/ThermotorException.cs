using System;

namespace Brimerel.Automation.Motion.Devices.JalleVik
{
	/// <summary>
	/// Reports a non-success result that a Thermotor module returned for a command.
	/// </summary>
	[Serializable()]
	public class ThermotorException : Exception
	{
		/// <summary>
		/// Initializes a new instance of ThermotorException.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public ThermotorException(string message) : base(message)
		{
		}

		/// <summary>
		/// Gets or sets the raw result code that the module returned.
		/// </summary>
		public int ModuleErrorCode { get; set; }
	}
}
