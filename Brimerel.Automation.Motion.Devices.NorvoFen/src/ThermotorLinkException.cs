using System;

namespace Brimerel.Automation.Motion.Devices.NorvoFen
{
	/// <summary>
	/// Reports a non-success result that a Thermotor link module returned for a command.
	/// </summary>
	[Serializable()]
	public class ThermotorLinkException : Exception
	{
		/// <summary>
		/// Initializes a new instance of ThermotorLinkException.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public ThermotorLinkException(string message) : base(message)
		{
		}

		/// <summary>
		/// Gets or sets the raw result code that the module returned.
		/// </summary>
		public int ModuleErrorCode { get; set; }
	}
}
