using System;
using System.Runtime.Serialization;

namespace Brimerel.Automation.Motion.Devices.Common
{
	/// <summary>
	/// This type is used to report errors that were encountered by the transport layer.
	/// </summary>
	[Serializable()]
	public class TransportLayerException : Exception
	{
		/// <summary>
		/// Initializes a new instance of TransportLayerException.
		/// </summary>
		public TransportLayerException()
		{
		}

		/// <summary>
		/// Initializes a new instance of TransportLayerException.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public TransportLayerException(string message) : base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of TransportLayerException.</summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="inner">The exception that is the cause of the current exception.</param>
		public TransportLayerException(string message, Exception inner) : base(message, inner)
		{
		}

		/// <summary>
		/// Initializes a new instance of TransportLayerException.
		/// </summary>
		/// <param name="info">Contains information about thrown exception.</param>
		/// <param name="context">Contains contextual information about the source of destination.</param>
		protected TransportLayerException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
