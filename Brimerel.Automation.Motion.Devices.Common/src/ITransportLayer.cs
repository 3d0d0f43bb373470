using System;

namespace Brimerel.Automation.Motion.Devices.Common
{
    /// <summary>
    /// This interface allows sending messages to a specific controller, and exposes methods and properties that are relevant
    /// to most (if not all) transport layer implementations.
    /// </summary>
    public interface ITransportLayer
    {
        /// <summary>
        /// Gets or sets the transaction count.
        /// </summary>
        /// <remarks>This counter keeps track of the number of transactions that were sent to the controller.</remarks>
        UInt64 TransactionCount { get; set; }

        /// <summary>
        /// Gets or sets error counters.
        /// </summary>
        /// <remarks>This counter keeps track of the errors that were encountered during transactions.</remarks>
        TransportLayerErrorCounters ErrorCounters { get; set; }

        /// <summary>
        /// Resynchronizes with the controller.
        /// </summary>
        /// <remarks>
        /// If you encounter any sort of error, particularly synchronization or checksum errors, you can use this method to
        /// resynchronize with the controller.
        /// </remarks>
        void Resynchronize();

        /// <summary>
        /// Sends a message to a specific controller.
        /// </summary>
        /// <param name="address">The controller to which the message will be sent.</param>
        /// <param name="message">The message that will be sent.</param>
        /// <param name="reply">The controller reply.</param>
        void Transaction(UInt64 address, byte[] message, out byte[] reply);
    }
}
