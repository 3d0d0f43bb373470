using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;

using Brimerel.Automation.Motion.Devices.Common;

namespace Brimerel.Automation.Motion.Devices.ZenteNix
{
    // ----------------------------------------------------------------
    /// <summary>
    /// The thermotor product uses the Thermotor protocol for
    /// communicating device commands and replies.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This transport layer implements version 1.1 of the Thermotor
    /// protocol.
    /// </para>
    /// </remarks>
    // ----------------------------------------------------------------
    public class Transport : ITransportLayer, IDisposable
    // ----------------------------------------------------------------
    {
        #region Public Package Members

        // ----------------------------------------------------------------
        /// <summary>
        /// The number of totally successful transactions (not counting
        /// retries).
        /// </summary>
        // ----------------------------------------------------------------
        public UInt64 TransactionCount
        {
            get
            {
                return transactionCount;
            }
            set
            {
                transactionCount = value;
            }
        }

        // ----------------------------------------------------------------
        /// <summary>
        /// The error counters.
        /// </summary>
        // ----------------------------------------------------------------
        public TransportLayerErrorCounters ErrorCounters
        {
            get
            {
                return errorCounters;
            }
            set
            {
                errorCounters = value;
            }
        }

        // ----------------------------------------------------------------
        /// <summary>
        /// Baud rate for the serial port.
        /// </summary>
        // ----------------------------------------------------------------
        public int BaudRate
        {
            get
            {
                return baudRate;
            }
            set
            {
                baudRate = value;
            }
        }

        // ----------------------------------------------------------------
        /// <summary>
        /// The SerialPort to use for communication.
        /// </summary>
        // ----------------------------------------------------------------
        public SerialPort Port
        {
            get
            {
                return port;
            }

            set
            {
                lock (transportLock)
                {
                    port = value;
                }
            }
        }

        // ----------------------------------------------------------------
        /// <summary>
        /// If true, the smart switch mode will be used when sending
        /// messages.
        /// </summary>
        // ----------------------------------------------------------------
        public bool UseSmartSwitch
        {
            get
            {
                return useSmartSwitch;
            }
            set
            {
                lock (transportLock)
                {
                    useSmartSwitch = value;
                }
            }
        }

        // ----------------------------------------------------------------
        /// <summary>
        /// If true, "smart switch" data will be terminated.
        /// </summary>
        // ----------------------------------------------------------------
        public bool SmartSwitchTerminator
        {
            get
            {
                return smartSwitchTerminator;
            }
            set
            {
                lock (transportLock)
                {
                    smartSwitchTerminator = value;
                }
            }
        }

        // ----------------------------------------------------------------
        /// <summary>
        /// The number of times a broadcast message will be sent.
        /// </summary>
        // ----------------------------------------------------------------
        public int BroadcastTransmissions
        {
            get
            {
                return broadcastTransmissions;
            }
            set
            {
                // At least one transmission is required; 1 means no repeats.
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                broadcastTransmissions = value;
            }
        }

        // ----------------------------------------------------------------
        /// <summary>
        /// Opens the serial port.
        /// </summary>
        // ----------------------------------------------------------------
        public void Open()
        // ----------------------------------------------------------------
        {
            // lock an object that won't be borrowed by any background
            // threads.
            lock (transportLock)
            {
                try
                {
                    // Reopening closes first, so Open can be called again on an open port.
                    if (Port.IsOpen)
                    {
                        Port.Close();
                    }

                    // The settings below are applied to the port after it is open.
                    Port.Open();
                    Port.BaudRate = BaudRate;
                    Port.DataBits = 8;
                    Port.Parity = Parity.None;
                    Port.StopBits = StopBits.Two;
                    Port.Handshake = Handshake.None;
                    Port.ReadTimeout = ReadTimeout;
                    Port.WriteTimeout = WriteTimeout;

                    // send a "smart switch" command
                    if (UseSmartSwitch)
                    {
                        // 128 bytes of all nulls
                        byte[] dataRelay = new byte[128];
                        // The 128 zero bytes are sent before the relay commands.
                        this.Port.Write(dataRelay, 0, dataRelay.Length);

                        // Turn on the ability to enter smart switch mode with the device protocol 
                        dataRelay = new byte[] { 0x50, 0x01, 0x00 };
                        dataRelay[1] = 0x00;
                        // The second byte is always sent as zero, so the trailer is -(0x50) =
                        // 0xB0.
                        dataRelay[2] = (byte)(-(dataRelay[0] + dataRelay[1]));
                        this.Port.Write(dataRelay, 0, dataRelay.Length);
                        this.DrainPortWrite();

                        // Turn smart switch mode on 
                        dataRelay = new byte[] { 0x54, 0x00, 0x00 };
                        if (this.smartSwitchTerminator)
                            dataRelay[1] = 0x01;

                        // 0x54 + 0x01 = 0x55 gives a trailer of 0xAB; without the terminator it is
                        // 0xAC.
                        dataRelay[2] = (byte)(-(dataRelay[0] + dataRelay[1]));
                        this.Port.Write(dataRelay, 0, dataRelay.Length);
                        this.DrainPortWrite();
                    }
                }
                catch (Exception error)
                {
                    // Every failure while opening or switching is wrapped in the same exception.
                    throw new TransportLayerException(
                        Resources.SerialPortOpenError, error);
                }

                // Runs outside the try, so its own TxIOError is not rewrapped as an open error. It
                // leaves the sequence at 0.
                Resynchronize();
            }
        }

        // ----------------------------------------------------------------
        /// <summary>
        /// Closes the serial port.
        /// </summary>
        // ----------------------------------------------------------------
        public void Close()
        // ----------------------------------------------------------------
        {
            lock (transportLock)
            {
                if (Port.IsOpen)
                {
                    Port.Close();
                }
            }
        }

        // ----------------------------------------------------------------
        /// <summary>
        /// Sends a "Resync" packet to the device.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This packet causes the device to expect that the next packet
        /// will have sequence number 0.
        /// </para>
        /// </remarks>
        // ----------------------------------------------------------------
        public void Resynchronize()
        // ----------------------------------------------------------------
        {
            // The thermotor syncPacket
            // 0xf8, 0xad, 0xf0, 0x00, 0x00, 0xc8, 0x03

            // lock an object that won't be borrowed by any background
            // threads.
            lock (transportLock)
            {
                // Use the new smart switch command?
                byte[] dataRelay = new byte[(this.useSmartSwitch ? SmartSwitchNullPrefixLength + 3 : 0) + syncPacket.Length];
                int dataLength = 0;
                if (this.useSmartSwitch)
                {
                    // The 30 prefix bytes are skipped, not written; they stay zero from the array
                    // allocation.
                    dataLength += SmartSwitchNullPrefixLength;
                    dataRelay[dataLength++] = 0x53;
                    // The sync packet is 7 bytes, so this is 0x07.
                    dataRelay[dataLength++] = (byte)(syncPacket.Length);
                    dataRelay[dataLength] = (byte)(-(dataRelay[dataLength - 2] + dataRelay[dataLength - 1]));
                    dataLength++;
                }

                Array.Copy(syncPacket, 0, dataRelay, dataLength, syncPacket.Length);
                dataLength += syncPacket.Length;

                try
                {
                    Port.Write(dataRelay, 0, dataLength);
                    DrainPortWrite();
                }
                catch (Exception error)
                {
                    // The I/O error is counted before it is rethrown.
                    ++errorCounters.IOErrorCount;
                    throw new TransportLayerException(Resources.TxIOError, error);
                }

                // The sequence is reset only after the sync was written and drained.
                sequenceNumber = 0;
            }
        }

        // ----------------------------------------------------------------
        /// <summary>
        /// Dispose
        /// </summary>
        // ----------------------------------------------------------------
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // ----------------------------------------------------------------
        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        // ----------------------------------------------------------------
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (port != null)
                {
                    // After disposal Port is null, so later Open or Transaction calls fail.
                    port.Dispose();
                    port = null;
                }
            }
        }

        // ----------------------------------------------------------------
        /// <summary>
        /// Sends a message to the device.
        /// </summary>
        /// <param name="address">
        /// the address of the device (0-255)
        /// </param>
        /// <param name="message">
        /// the bytes of the message, not counting address or sequence
        /// number (at least 1)
        /// </param>
        /// <param name="reply">
        /// the bytes of the reply, not counting sequence number
        /// </param>
        // ----------------------------------------------------------------
        public void Transaction(
            UInt64 address,
            byte[] message,
            out byte[] reply)
        // ----------------------------------------------------------------
        {
            // check parameter validity
            if (address > MaxReplyLength)
            {
                throw new ArgumentOutOfRangeException("address");
            }
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            if (message.Length < 1)
            {
                throw new ArgumentOutOfRangeException("message");
            }

            // lock an object that won't be borrowed by any background
            // threads.
            lock (transportLock)
            {
                // Use the new smart switch command?
                byte[] dataRelay = new byte[(this.useSmartSwitch ? SmartSwitchNullPrefixLength + 3 : 0) + PacketOverhead + message.Length];
                int dataLength = 0;
                if (this.useSmartSwitch)
                {
                    dataLength += SmartSwitchNullPrefixLength;
                    dataRelay[dataLength++] = 0x53;
                    // The length counts the whole framed packet including its 7 overhead bytes,
                    // not only the message.
                    dataRelay[dataLength++] = (byte)(message.Length + PacketOverhead);
                    // The third relay byte makes the three bytes sum to zero mod 256. Example:
                    // 0x53 + 0x0C (a 5-byte message) = 0x5F, so 0xA1 is sent.
                    dataRelay[dataLength] = (byte)(-(dataRelay[dataLength - 2] + dataRelay[dataLength - 1]));
                    dataLength++;
                }

                // Construct the packet
                dataRelay[dataLength++] = magicLow;
                dataRelay[dataLength++] = magicHigh;
                int checksumStart = dataLength;
                // The high nibble stays 0 (PacketType.Command); only 0..15 fit in the low nibble.
                dataRelay[dataLength++] = (byte)(sequenceNumber & 0x0f);
                dataRelay[dataLength++] = (byte)address;
                dataRelay[dataLength++] = (byte)message.Length;
                Array.Copy(message, 0, dataRelay, dataLength, message.Length);
                dataLength += message.Length;
                // The end index is inclusive. The checksum covers sequence, address, length and
                // message, but not the two magic bytes.
                UInt16 checksum = ComputeChecksum(dataRelay, checksumStart, dataLength - 1);
                // Little-endian, matching how the reply checksum is read back.
                dataRelay[dataLength++] = (byte)(checksum & 0xff);
                dataRelay[dataLength++] = (byte)((checksum >> 8) & 0xff);

                // entire transaction, including retries, are blind to external
                // exceptions.
                // exceptions that are remembered but not thrown unless
                // we run out of retries are SystemException and TransportLayerException.
                Exception exception = null;
                Exception retry = null;
                // 255 is the largest body the length byte can state, plus 7 overhead bytes, for
                // 262 in all.
                byte[] replyPacket = new byte[MaxReplyLength + PacketOverhead];
                int replyLength = 0;

                // Each pass counts as one attempt, including passes that only fail the buffer
                // flush. The first error is copied into exception only at the top of the following
                // pass.
                for (int retryIndex = 0; retryIndex < MaxRetries; retryIndex++)
                {
                    replyLength = 0;

                    if (retry != null)
                    {
                        // if this is a retry, remember the first error and
                        // clear the port's buffers

                        if (exception == null)
                        {
                            exception = retry;
                        }

                        try
                        {
                            Port.DiscardOutBuffer();
                            // The pause lets late bytes of an earlier reply arrive, so the
                            // following discard removes them.
                            Thread.Sleep(FlushTime);
                            Port.DiscardInBuffer();
                        }
                        catch (SystemException error)
                        {
                            if (Port.BytesToWrite != 0)
                            {
                                Debug.WriteLineIf(Switches.Startup.TraceVerbose,
                                    "Port.BytesToWrite = " + Port.BytesToWrite);
                            }

                            // A failed flush counts as an I/O error and uses up one attempt.
                            ++errorCounters.IOErrorCount;
                            retry = new TransportLayerException(
                                Resources.TxIOError, error);
                            continue;
                        }

                        // A cleared retry means the loop ends with retry null once a pass reaches
                        // break.
                        retry = null;
                    }

                    // send the message
                    try
                    {

                        Port.Write(dataRelay, 0, dataLength);

                        // broadcast operations go multiple times to handle the
                        // situation where the first packet is mangled due to the
                        // unknown baud rate of targets.
                        if ((address >= MultipleAddressThreshold) && (BroadcastTransmissions > 1))
                        {
                            for (int i = 1; i < BroadcastTransmissions; i++)
                            {
                                DrainPortWrite();
                                Port.Write(dataRelay, 0, dataLength);
                            } // for
                        }
                    }
                    catch (SystemException error)
                    {
                        if (Port.BytesToWrite != 0)
                        {
                            Debug.WriteLineIf(Switches.Startup.TraceVerbose,
                                "Port.BytesToWrite = " + Port.BytesToWrite);
                        }

                        ++errorCounters.IOErrorCount;
                        retry = new TransportLayerException(
                            Resources.TxIOError, error);
                        continue;
                    }

                    // Broadcast address messages (128-255) do not need to parse
                    // return messages from the device.
                    if (address >= MultipleAddressThreshold)
                    {
                        // This is to make sure that all the data actually got pushed out the serialport
                        DrainPortWrite();

                        // Wait to give other devices a chance to react.
                        Thread.Sleep(BroadcastDelay);
                        
                        // A broadcast still uses up a sequence number, so the device and host stay
                        // in step, wrapping 15 to 0.
                        sequenceNumber = (byte)((sequenceNumber + 1) & 0x0f);
                        TransactionCount++;

                        // return a single zero byte.
                        reply = new byte[1];
                        // No reply is read for a broadcast; callers get one zero byte.
                        return;
                    }

                    // read and parse the reply
                    try
                    {
                        // read reply packet header
                        int length = ReadPort(replyPacket, 0, PacketHeaderLength + 2);
                        if (length < PacketHeaderLength + 2)
                        {
                            ++errorCounters.TimeoutErrorCount;
                            retry = new TransportLayerException(
                                Resources.TimedOut,
                                new TimeoutException(Resources.TimedOut));
                            continue;
                        }

                        // The high nibble of byte 2 must be PacketType.Reply (1); the low nibble
                        // carries the sequence.
                        if ((replyPacket[0] != magicLow) || (replyPacket[1] != magicHigh) || (((replyPacket[2] & 0xf0) >> 4) != (int)PacketType.Reply))
                        {
                            ++errorCounters.HeaderErrorCount;
                            retry = new TransportLayerException(Resources.InvalidPacketHeader);
                            continue;
                        }

                        // Address is below 128 here, so the byte compare is exact.
                        if (replyPacket[3] != address)
                        {
                            ++errorCounters.HeaderErrorCount;
                            retry = new TransportLayerException(Resources.WrongPacketAddress);
                            continue;
                        }

                        // The reply must echo the sequence number of the packet just sent; a stale
                        // reply from an earlier attempt fails here.
                        if (((replyPacket[2] & 0xf) != sequenceNumber))
                        {
                            ++errorCounters.SequenceErrorCount;
                            retry = new TransportLayerException(Resources.SequenceError);
                            continue;
                        }

                        // packet header looks ok, read the message body
                        replyLength = replyPacket[4];
                        if (replyLength > 0)
                        {
                            // The body continues at offset 7, because the header read already took
                            // two body or checksum bytes. Together both reads fill replyLength+7
                            // bytes.
                            length = ReadPort(replyPacket, PacketHeaderLength + 2, replyLength);
                            if (length < replyLength)
                            {
                                ++errorCounters.TimeoutErrorCount;
                                retry = new TransportLayerException(Resources.TimedOut);
                                continue;
                            }
                        }

                        // check the checksum
                        UInt16 computedChecksum = ComputeChecksum(replyPacket, 2, replyLength + PacketOverhead - 3);
                        // Layout is 5 header bytes, then replyLength body bytes, then the checksum
                        // low byte first. The checksum covers bytes 2 through replyLength+4
                        // inclusive.
                        UInt16 receivedChecksum = (UInt16)(replyPacket[replyLength + PacketHeaderLength] + (replyPacket[replyLength + PacketHeaderLength + 1] << 8));
                        if (computedChecksum != receivedChecksum)
                        {
                            ++errorCounters.ChecksumErrorCount;
                            retry = new TransportLayerException(Resources.ChecksumError);
                            continue;
                        }

                        // everything looks ok
                        break;
                    }
                    catch (TransportLayerException error)
                    {
                        retry = error;
                    }
                    catch (TimeoutException error)
                    {
                        ++errorCounters.TimeoutErrorCount;
                        retry = new TransportLayerException(
                            Resources.TimedOut, error);
                    }
                    catch (SystemException error)
                    {
                        ++errorCounters.IOErrorCount;
                        retry = new TransportLayerException(Resources.RxIOError,
                            error);
                    }
                }

                // Retry is still set only when every attempt failed.
                if (retry != null)
                {
                    // out of retries -- attempt to resync in case we can
                    // recover on the next transaction
                    try
                    {
                        // Resynchronize takes transportLock again. This works because Monitor
                        // locks are reentrant for the same thread. It also resets the sequence
                        // number to 0.
                        Resynchronize();
                    }
                    catch (SystemException)
                    {
                        // give up resyncing
                    }

                    // throw the first error we encountered in the series,
                    // because that's the most useful -- the rest are retry
                    // errors that happened likely because of the first
                    throw exception;
                }

                // The sequence number advances only after a verified reply.
                sequenceNumber = (byte)((sequenceNumber + 1) & 0x0f);
                TransactionCount++;

                // grab the reply
                reply = new byte[replyLength];
                // The body starts right after the 5-byte header; the checksum bytes after it are
                // left out.
                Array.Copy(replyPacket, PacketHeaderLength, reply, 0,
                    replyLength);
            }
        }

        #endregion

        #region Private Package Members

        // ----------------------------------------------------------------
        /// <summary>
        /// Computes the Thermotor checksum of an array contents.
        /// </summary>
        /// <param name="bytes">
        /// array containing the bytes to be checksummed
        /// </param>
        /// <param name="start">
        /// start of bytes to be checksummed
        /// </param>
        /// <param name="end">
        /// end of bytes to be checksummed
        /// </param>
        /// <returns name="checksum">
        /// the computed checksum as defined by Thermotor spec
        /// </returns>
        // ----------------------------------------------------------------
        private static UInt16 ComputeChecksum(byte[] bytes, int start, int end)
        // ----------------------------------------------------------------
        {
            // Starts at 1. For each byte, the 16-bit value is rotated left by one (the top bit
            // wraps into bit 0) and then XORed with the byte. Example: the sync bytes 0xF0, 0x00,
            // 0x00 give 0x00F2, then 0x01E4, then 0x03C8. Sent low byte first, that is 0xc8, 0x03,
            // the tail of syncPacket.
            UInt16 checksum = 1;
            for (int i = start; i <= end; i++)
            {
                if ((checksum & 0x8000) != 0)
                {
                    checksum = (UInt16)((checksum << 1) | 1);
                }
                else
                {
                    checksum = (UInt16)(checksum << 1);
                }

                checksum ^= bytes[i];
            } // for

            return checksum;
        }

        // ----------------------------------------------------------------
        /// <summary>
        /// Reads from Port, but tolerant of Port.BytesToRead reporting the
        /// wrong values.
        /// </summary>
        /// <param name="buffer">
        /// destination of bytes read
        /// </param>
        /// <param name="offset">
        /// first location to fill in buffer
        /// </param>
        /// <param name="length">
        /// maximum number of bytes to read
        /// </param>
        /// <returns name="bytesRead">
        /// the number of bytes read, which might be less if a timeout occurs
        /// </returns>
        // ----------------------------------------------------------------
        private int ReadPort(byte[] buffer, int offset, int length)
        // ----------------------------------------------------------------
        {
            int totalBytesRead = 0;
            int ioExceptions = 0;

            while (length > 0)
            {
                int bytesRead;

                // Port.Read(...) can throw exceptions even when bytes
                // are waiting.
                try
                {
                    // A timeout ends the read and returns the partial count. The caller treats a
                    // short count as a timeout.
                    bytesRead = Port.Read(buffer, offset, length);
                }
                catch (TimeoutException)
                {
                    return totalBytesRead;
                }
                catch (SystemException)
                {
                    // we got an exception even though (at least supposedly) there
                    // are bytes waiting.
                    if ((Port.BytesToRead == 0) || (ioExceptions > 0))
                    {
                        // I/O failure, or no bytes waiting but we asked to read some
                        throw;
                    }

                    // pretend this never happened and do another read
                    bytesRead = 0;
                    ioExceptions++;
                }

                offset += bytesRead;
                length -= bytesRead;
                totalBytesRead += bytesRead;
            }

            return totalBytesRead;
        }

        // ----------------------------------------------------------------
        /// <summary>
        /// Waits until the SerialPort has completed all transmissions.  
        /// </summary>
        // ----------------------------------------------------------------
        private void DrainPortWrite()
        // ----------------------------------------------------------------
        {
            // There is no upper bound; this returns only once the output buffer reports empty.
            while (Port.BytesToWrite > 0)
            {
                Thread.Sleep(DrainInterval);
            }
        }

        // ----------------------------------------------------------------
        // ALL THESE VALUES ARE IN MILLISECONDS!!!

        // WARNING! These are dangerous.  The serial port drivers don't
        // enforce these timeouts correctly because SerialPort.Read(...)
        // only accumulates time spend process serial characters, which
        // has no direct relation to real-world elapsed time.  We could
        // easily send a message and wait over an hour to get a response
        // since these are only used in the serial port object.

        private const Int32 ReadTimeout    = 100;   // maximum time between bytes of a reply
        private const Int32 WriteTimeout   =  50;   // maximum time to write a byte to the serial port

        private const Int32 DrainInterval  =   5;   // interval between checks for write completion

        // retries deal with garbled messages from the host, contention
        // for the serial port by other users, and
        // timeouts.  This means that the total time used by this transport
        // layer (assuming the serial port doesn't add its own retries)
        // is at least:
        // MaxRetries * (ReadTimeout + WriteTimeout + FlushTime)
        // = 5 * (100 + 50 + 50) = 1000 milliseconds worst case
        private const Int32 MaxRetries     =   5;

        private const Int32 FlushTime      =  50;   // to flush the serial port

        private const Int32 DefaultBaudRate = 115200;

        // after a broadcast operation no one is going to respond, so we
        // wait this long to give the device a chance to react
        private const Int32 BroadcastDelay = 10;
        
        // by default we send a broadcast message N times.
        // user can adjust this number using the BroadcastTransmissions property.
        private const Int32 DefaultBroadcastTransmissions = 2;

        // Number of preceding null characters w/ the new "smart switch" enabled
        private const Int32 SmartSwitchNullPrefixLength = 30;

        // ----------------------------------------------------------------

        // length of packet header (2 magic, type/sequence number, device
        // address, length)
        private const int PacketHeaderLength = 5;

        // total overhead in packets (adds checksum to header)
        private const int PacketOverhead = 7;

        // maximum length of a reply packet
        // maximum length of a message packet
        private const int MaxReplyLength = 0xff;

        /// <summary>
        /// The third byte is PacketType.Sync in the high nibble with sequence 0 (0xF0). The last
        /// two bytes are ComputeChecksum over bytes 2..4, low byte first.
        /// </summary>
        private byte[] syncPacket = new byte[] 
        {
            magicLow, magicHigh, (byte)((int)PacketType.Sync << 4), 0x00, 0x00, 0xc8, 0x03
        };

        // expected value of the first two bytes of all packets
        private const byte magicHigh = 0xad;
        private const byte magicLow = 0xf8;

        // used to transmit syncPacket and parse reply packets
        private enum PacketType
        {
            Command,
            Reply,
            Sync = 0xf,
        };

        // anything with address >= this is not a "terminal" but a broadcast
        private const byte MultipleAddressThreshold = 128;
 
        // ----------------------------------------------------------------

        private ulong transactionCount = 0;
        private TransportLayerErrorCounters errorCounters = new TransportLayerErrorCounters();

        private byte sequenceNumber = 0;

        private int baudRate = DefaultBaudRate;
        private SerialPort port;

        private bool useSmartSwitch = true;
        private bool smartSwitchTerminator = true;

        private int broadcastTransmissions = DefaultBroadcastTransmissions;

        /// <summary>
        /// Private, so no outside code can hold this lock.
        /// </summary>
        private object transportLock = new object();

        #endregion

        /// <summary>
        /// Port must be assigned before Open is called.
        /// </summary>
        public Transport()        
        {
        }

        public Transport(SerialPort port)
        {
            this.port = port;
        }
    }
}
