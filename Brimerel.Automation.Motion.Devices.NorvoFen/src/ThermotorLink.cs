/*
 * A command-response client for one module on a shared message transport, offering identification,
 * status, configuration and settings commands. Each public method builds a request whose first
 * byte is a command code and passes it, with the module address, to the transport's Transaction
 * call. It then checks the reply's length and its first byte, which is a result code, and decodes
 * the remaining fields at fixed offsets. A bad result or a reply that is too short becomes a
 * ThermotorLinkException. The transport and address are the only state, and every command uses
 * both, so they must be set before any call.
 */
using System;
using System.Text;
using Brimerel.Automation.Motion.Devices.Common;

namespace Brimerel.Automation.Motion.Devices.NorvoFen
{
    /// <summary>
    /// Holds no per-command state between calls, so commands can be issued in any order. Any
    /// ordering the module needs, such as rewinding before walking keys, lives on the module side.
    /// </summary>
    public class ThermotorLink
    {
        /// <summary>
        /// Fixed width of every string field on the wire. This covers the key and serial fields in
        /// requests and the id, options, build date, key name and serial fields in replies.
        /// </summary>
        public const int IdentifierLength = 20;
        public const uint BootLoaderMagic = 0xc92a5f62;
        /// <summary>
        /// Values of the first byte of every reply. HandleResultCode casts any byte to this type,
        /// so a byte with no named member still becomes a value and falls through to the generic
        /// text in ModuleErrorCodesToString.
        /// </summary>
        public enum ModuleErrorCodes
        {
            Success             = 0,    // No error occurred.

            TransportIO         = 1,    // Generic transport layer error.
            TransportTxIO       = 2,    // I/O error during transmit.
            TransportRxIO       = 3,    // I/O error receiving response.
            TimedOut            = 4,    // Communication timed out.

            Checksum            = 5,    // The packet had a bad checksum.
            Sequence            = 6,    // The packet sequence number was incorrect.

            UnknownCommand      = 16,   // The command code was not recognized.
            ShortCommandPacket  = 17,   // Command did not contain enough data to be recognized.
            ShortResultPacket   = 18,   // The result packet was too short to be valid.

            Unimplemented       = 32,   // The command is defined but not implemented.

            InvalidArg          = 33,   // An argument value was not valid.

            NoKey               = 34,   // The specified configuration key does not exist.

            NoHub               = 35,   // No EStop hub is attached to the MoverLink.
            HubError            = 36,   // An error ocurred while accessing the EStop hub.

            NoEEPROM            = 112,  // The configuration EEPROM is not responding.
            NoConfigData        = 113,  // There is no valid configuration in the EEPROM.
            EEPROMEndOfMedia    = 114,  // Attempted to access past the end of the EEPROM.

            ResetByWatchdog     = 125,  // The module reset via hardware watchdog timer.

            Fatal               = 126,  // A fatal internal error occurred.
            Frinked             = 127,  // It was done by a lemur.
        }



        /// <summary>
        /// The command byte that each method writes at the start of its request.
        /// </summary>
        enum CommandCode
        {
            // Generic Thermotor VU commands.
            TM_ID           = 0,
            TM_OPTIONS      = 3,
            TM_PROTO        = 1,
            TM_VERSION      = 2,

            // MoverLink commands.
            ML_SET_POWER_RELAY  = 16,
            ML_MODULE_STATE     = 46,
            ML_STATUS           = 44,


            // Configuration commands.
            TM_CONFIGDEFAULT    = 80,
            TM_CONFIGLOAD       = 81,
            TM_CONFIGSAVE       = 82,
            TM_RESET            = 83,

            // Thermotor Generic commands
            TG_BOOTLOADER       = 127,

            // Iterating key-value pairs.
            TM_KEYREWIND     = 88,
            TM_KEYGETNEXT    = 89,

            // Identification.
            TM_SERIAL_GET    = 93,
            TM_SERIAL_SET    = 94,

            // Individual key methods.
            TM_SETTING_INFO  = 90,
            TM_SETTING_GET   = 91,
            TM_SETTING_SET   = 92
        };

        /// <summary>
        /// Shared by every command. If it is still null when a command runs, the Transaction call
        /// throws NullReferenceException before anything is sent.
        /// </summary>
        private ITransportLayer messageTransport;

        public ITransportLayer MessageTransport
        {
            get{ return messageTransport; }
            set{ messageTransport = value; }
        }

        public const ulong DefaultModuleAddress = 32;
        /// <summary>
        /// Passed to every Transaction call. Neither constructor assigns it, so it is zero until
        /// the Address setter is used.
        /// </summary>
        private ulong address;

        public ulong Address
        {
            get{ return address; }
            set{ address = value; }
        }


        /// <summary>
        /// Reads a NUL-terminated string of at most maxLength bytes, mapping each byte straight to
        /// the char with the same code. For example, bytes 'O','K',0 give "OK", and 20 nonzero
        /// bytes give a 20-char string with no terminator needed.
        /// </summary>
        static private string BytesToString(byte[] buffer, int offset, int maxLength)
        {
            StringBuilder sb = new StringBuilder();

            // The length test comes first, so a full-width field with no NUL stops at maxLength
            // without reading past it. Callers size-check the reply so that offset + maxLength
            // stays inside the buffer.
            while(sb.Length < maxLength && buffer[offset] != 0)
            {
                sb.Append((char)buffer[offset]);
                ++offset;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes s into a fixed-width field of exactly maxLength bytes, truncating longer strings
        /// and zero-filling the rest. For example, "AB" with maxLength 20 writes 'A','B' and then
        /// 18 zero bytes. A null s throws on s.Length.
        /// </summary>
        static private void StringToBytes(string s, byte[] buffer, int offset, int maxLength)
        {
            int length = s.Length;

            // A string longer than the field is cut, so with 25 chars only the first 20 are sent
            // and no terminating zero remains in the field.
            if(length > maxLength)
                length = maxLength;

            int i = 0;

            for( ; i < length; ++i)
            {
                // The cast keeps only the low 8 bits of each char, so a char above 255 is sent as
                // a different byte.
                buffer[offset + i] = (byte)s[i];
            }

            // Zero-fills the rest of the field, so a shorter string is always NUL-terminated on
            // the wire.
            for( ; i < maxLength; ++i)
            {
                buffer[offset + i] = (byte)'\0';
            }
        }

        /// <summary>
        /// Central error path for every command. Zero returns normally, and any other byte throws a
        /// ThermotorLinkException. The exception carries the text from ModuleErrorCodesToString and
        /// the raw byte in ModuleErrorCode.
        /// </summary>
        static private void HandleResultCode(byte result)
        {
            ModuleErrorCodes errCode = (ModuleErrorCodes)result;

            if(errCode != ModuleErrorCodes.Success)
            {
                // The message comes from the enum text, while the raw byte is kept separately. A
                // caller therefore still sees an unnamed code, such as 200, exactly.
                ThermotorLinkException ex = new ThermotorLinkException(ModuleErrorCodesToString(errCode));
                ex.ModuleErrorCode = result;
                throw ex;
            }
        }

        /// <summary>
        /// Leaves MessageTransport null, so it must be assigned before any command is called.
        /// </summary>
        public ThermotorLink()
        {
        }

        /// <summary>
        /// Stores the given transport. The address stays zero until Address is set.
        /// </summary>
        public ThermotorLink(ITransportLayer messageTransport)
        {
            this.messageTransport = messageTransport;
        }

        /// <summary>
        /// Maps each named code to a fixed English sentence, used as the exception message by
        /// HandleResultCode.
        /// </summary>
        static public string ModuleErrorCodesToString(ModuleErrorCodes errorCode)
        {
            switch(errorCode)
            {
            case ModuleErrorCodes.Success:
                return "Command succeeded.";
            case ModuleErrorCodes.TransportIO:
                return "Transport layer I/O error.";
            case ModuleErrorCodes.TransportTxIO:
                return "Transport layer I/O error during command transmission.";
            case ModuleErrorCodes.TransportRxIO:
                return "Transport layer I/O error during reply reception.";
            case ModuleErrorCodes.TimedOut:
                return "Timed out waiting for a response.";
            case ModuleErrorCodes.Checksum:
                return "The received packet had a checksum error.";
            case ModuleErrorCodes.Sequence:
                return "The received packet had was out of sequence.";
            case ModuleErrorCodes.UnknownCommand:
                return "Unknown command received.";
            case ModuleErrorCodes.ShortCommandPacket:
                return "The command packet was too short to be valid.";
            case ModuleErrorCodes.ShortResultPacket:
                return "The result packet was too short to be valid.";
            case ModuleErrorCodes.Unimplemented:
                return "The command is presently unimplemented.";
            case ModuleErrorCodes.InvalidArg:
                return "An argument had an invalid value.";
            case ModuleErrorCodes.NoKey:
                return "The specified configuration key does not exist.";
            case ModuleErrorCodes.NoHub:
                return "No EStop hub is attached to the MoverLink..";
            case ModuleErrorCodes.HubError:
                return "An error was returned when accessing the EStop hub.";
            case ModuleErrorCodes.NoEEPROM:
                return "The configuration EEPROM is not responding.";
            case ModuleErrorCodes.NoConfigData:
                return "The configuration EEPROM does not contain a valid configuration.";
            case ModuleErrorCodes.EEPROMEndOfMedia:
                return "Attempted to read or write past the end of the data EEPROM.";
            case ModuleErrorCodes.ResetByWatchdog:
                return "Module reset by hardware watchdog timer.";
            case ModuleErrorCodes.Fatal:
                return "Fatal internal consistency error.";
            case ModuleErrorCodes.Frinked:
                return "The device has been commandeered by lemurs.";
            }

            // Reached for any byte that has no case above, since the cast in HandleResultCode
            // accepts every value from 0 to 255.
            return "Unknown ModuleErrorCode.";
        }

        /// <summary>
        /// The request is the single command byte. The reply layout is [result][20-byte id], so it
        /// must be at least 21 bytes long.
        /// </summary>
        public void Id(out string id)
        {
            try
            {
                byte[] request = new byte[1];    // Command code
                int offset = 0;

                request[offset++] = (byte)CommandCode.TM_ID;

                byte[] response;

                messageTransport.Transaction(address, request, out response);

                // The length is tested before the result byte is read. A reply shorter than 21
                // bytes therefore raises ShortCommandPacket even when its first byte holds a
                // different error code from the module.
                if(response.Length < 1 + IdentifierLength)
                {
                    HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
                }

                offset = 0;
                // Consumes the result byte, so the id field starts at offset 1.
                HandleResultCode(response[offset++]);

                id = BytesToString(response, offset, IdentifierLength);
                offset += IdentifierLength;
            }
            catch(TransportLayerException)
            {
                // Both catch blocks rethrow the same exception object, so callers receive
                // transport failures and module errors unchanged.
                throw;
            }
            catch(ThermotorLinkException)
            {
                throw;
            }
        }

        /// <summary>
        /// Same exchange as Id but with TM_OPTIONS. The returned list is therefore limited to
        /// IdentifierLength (20) characters.
        /// </summary>
        public void Options(out string list)
        {
            try
            {
                byte[] request = new byte[1];    // Command code
                int offset = 0;

                request[offset++] = (byte)CommandCode.TM_OPTIONS;

                byte[] response;

                messageTransport.Transaction(address, request, out response);

                if(response.Length < 1 + IdentifierLength)
                {
                    HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
                }

                offset = 0;
                HandleResultCode(response[offset++]);

                list = BytesToString(response, offset, IdentifierLength);
                offset += IdentifierLength;
            }
            catch(TransportLayerException)
            {
                throw;
            }
            catch(ThermotorLinkException)
            {
                throw;
            }
        }

        /// <summary>
        /// The reply layout is [result][ushort protocol][ushort minProtocol], so it is at least 5
        /// bytes long.
        /// </summary>
        public void Protocol(out ushort protocol, out ushort minProtocol)
        {
            try
            {
                byte[] request = new byte[1];    // Command code
                int offset = 0;

                request[offset++] = (byte)CommandCode.TM_PROTO;

                byte[] response;

                messageTransport.Transaction(address, request, out response);

                if(response.Length < 5)
                {
                    HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
                }

                offset = 0;
                HandleResultCode(response[offset++]);

                // BitConverter reads in the host's byte order, so on a little-endian host bytes
                // 0x02,0x00 at offset 1 give 2.
                protocol = BitConverter.ToUInt16(response, offset);
                offset += 2;

                minProtocol = BitConverter.ToUInt16(response, offset);
                offset += 2;
            }
            catch(TransportLayerException)
            {
                throw;
            }
            catch(ThermotorLinkException)
            {
                throw;
            }
        }

        /// <summary>
        /// The reply layout is [result][ushort major][ushort minor][20-byte build date]. The
        /// required minimum is 1 + 2 + 2 + 20 = 25 bytes, and the date starts at offset 5.
        /// </summary>
        public void Version(out ushort major, out ushort minor, out string buildDate)
        {
            try
            {
                byte[] request = new byte[1];    // Command code
                int offset = 0;

                request[offset++] = (byte)CommandCode.TM_VERSION;

                byte[] response;

                messageTransport.Transaction(address, request, out response);

                if(response.Length < 1 + 2 + 2 + IdentifierLength)
                {
                    HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
                }

                offset = 0;
                HandleResultCode(response[offset++]);

                major = BitConverter.ToUInt16(response, offset);
                offset += 2;

                minor = BitConverter.ToUInt16(response, offset);
                offset += 2;

                buildDate = BytesToString(response, offset, IdentifierLength);
                offset += IdentifierLength;
            }
            catch(TransportLayerException)
            {
                throw;
            }
            catch(ThermotorLinkException)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends a 2-byte request, the command code followed by one byte for the on/off state. Only
        /// the result byte of the reply is checked.
        /// </summary>
        public void SetPowerRelay(bool on)
        {
            try
            {
                byte[] request = new byte[2];    // Command code + on/off
                int offset = 0;

                request[offset++] = (byte)CommandCode.ML_SET_POWER_RELAY;

                // GetBytes(bool) returns a single byte, 1 for true and 0 for false, copied into
                // request[1].
                Array.Copy(BitConverter.GetBytes(on), 0, request, offset++, 1);

                byte[] response;

                messageTransport.Transaction(address, request, out response);

                if(response.Length < 1)
                {
                    HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
                }

                offset = 0;
                HandleResultCode(response[offset++]);
            }
            catch(TransportLayerException)
            {
                throw;
            }
            catch(ThermotorLinkException)
            {
                throw;
            }
        }

        /// <summary>
        /// The reply layout is [result][float temp][float voltage][float motorVoltage][fuse
        /// byte][hub byte]. That totals 15 bytes, with the floats at offsets 1, 5 and 9 and the two
        /// flags at 13 and 14.
        /// </summary>
        public void ModuleState(out float boardTemperature, out float voltage, out float motorVoltage, out bool fuseOK, out bool hubAttached)
        {
            try
            {
                byte[] request = new byte[1]; // Command code

                int offset = 0;

                request[offset++] = (byte)CommandCode.ML_MODULE_STATE;

                byte[] response;

                messageTransport.Transaction(address, request, out response);

                if(response.Length < 1 + 4 + 4 + 4 + 1 + 1)
                {
                    HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
                }

                offset = 0;
                HandleResultCode(response[offset++]);

                boardTemperature = BitConverter.ToSingle(response, offset);
                offset += 4;

                voltage = BitConverter.ToSingle(response, offset);
                offset += 4;

                motorVoltage = BitConverter.ToSingle(response, offset);
                offset += 4;

                // ToBoolean treats any nonzero byte as true. The post-increment moves offset from
                // 13 to 14 for the hub flag.
                fuseOK = BitConverter.ToBoolean(response, offset++);
                hubAttached = BitConverter.ToBoolean(response, offset++);
            }
            catch(TransportLayerException)
            {
                throw;
            }
            catch(ThermotorLinkException)
            {
                throw;
            }
        }

        /// <summary>
        /// The reply layout is four one-byte flags after the result byte, then a float. That totals
        /// 9 bytes, with the flags at offsets 1 to 4 and motorVoltage at offset 5.
        /// </summary>
        public void Status(out bool isEStopReady, out bool isMasterMotorPowerOn, out bool isLivemanInUse, out bool isMPRelayOn, out float motorVoltage)
        {
            try
            {
                byte[] request = new byte[1]; // Command code

                int offset = 0;

                request[offset++] = (byte)CommandCode.ML_STATUS;

                byte[] response;

                messageTransport.Transaction(address, request, out response);

                if(response.Length < 1 + 1 + 1 + 1 + 1 + 4)
                {
                    HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
                }

                offset = 0;
                HandleResultCode(response[offset++]);

                // Each flag uses offset++ so the four reads walk offsets 1, 2, 3 and 4 in order.
                // Reordering these lines would swap the returned values.
                isEStopReady = BitConverter.ToBoolean(response, offset++);
                isMasterMotorPowerOn = BitConverter.ToBoolean(response, offset++);
                isLivemanInUse = BitConverter.ToBoolean(response, offset++);
                isMPRelayOn = BitConverter.ToBoolean(response, offset++);

                motorVoltage = BitConverter.ToSingle(response, offset);
                offset += 4;
            }
            catch(TransportLayerException)
            {
                throw;
            }
            catch(ThermotorLinkException)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends only the command code and expects a reply of at least one byte. It returns nothing
        /// beyond success or a thrown error.
        /// </summary>
        public void ConfigDefault()
        {
            try
            {
                byte[] request = new byte[1];    // Command code
                int offset = 0;

                request[offset++] = (byte)CommandCode.TM_CONFIGDEFAULT;

                byte[] response;

                messageTransport.Transaction(address, request, out response);

                if(response.Length < 1)
                {
                    HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
                }

                offset = 0;
                HandleResultCode(response[offset++]);
            }
            catch(TransportLayerException)
            {
                throw;
            }
            catch(ThermotorLinkException)
            {
                throw;
            }
        }

        /// <summary>
        /// A command-only exchange like ConfigDefault, using TM_CONFIGLOAD. Only the result byte of
        /// the reply is examined.
        /// </summary>
        public void ConfigLoad()
        {
            try
            {
                byte[] request = new byte[1];    // Command code
                int offset = 0;

                request[offset++] = (byte)CommandCode.TM_CONFIGLOAD;

                byte[] response;

                messageTransport.Transaction(address, request, out response);

                if(response.Length < 1)
                {
                    HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
                }

                offset = 0;
                HandleResultCode(response[offset++]);
            }
            catch(TransportLayerException)
            {
                throw;
            }
            catch(ThermotorLinkException)
            {
                throw;
            }
        }

        /// <summary>
        /// A command-only exchange using TM_CONFIGSAVE. A failure reported by the module, such as
        /// an EEPROM code, surfaces as a ThermotorLinkException.
        /// </summary>
        public void ConfigSave()
        {
            try
            {
                byte[] request = new byte[1];    // Command code
                int offset = 0;

                request[offset++] = (byte)CommandCode.TM_CONFIGSAVE;

                byte[] response;

                messageTransport.Transaction(address, request, out response);

                if(response.Length < 1)
                {
                    HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
                }

                offset = 0;
                HandleResultCode(response[offset++]);
            }
            catch(TransportLayerException)
            {
                throw;
            }
            catch(ThermotorLinkException)
            {
                throw;
            }
        }

        /// <summary>
        /// A command-only exchange using TM_RESET. Success depends on the module sending a result
        /// byte back before this call returns.
        /// </summary>
        public void Reset()
        {
            try
            {
                byte[] request = new byte[1];    // Command code
                int offset = 0;

                request[offset++] = (byte)CommandCode.TM_RESET;

                byte[] response;

                messageTransport.Transaction(address, request, out response);

                if(response.Length < 1)
                {
                    HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
                }

                offset = 0;
                HandleResultCode(response[offset++]);
            }
            catch(TransportLayerException)
            {
                throw;
            }
            catch(ThermotorLinkException)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends a 5-byte request, the command code followed by magic at offsets 1 to 4 in the
        /// host's byte order. The module checks the value, and the reply is only tested for a zero
        /// result byte.
        /// </summary>
        public void BootLoader(uint magic)
        {
            try
            {
                byte[] request = new byte[5];    // command + 4 byte value
                int offset = 0;

                request[offset++] = (byte)CommandCode.TG_BOOTLOADER;

                // GetBytes(uint) yields exactly 4 bytes, which fill the rest of the 5-byte request
                // with no gap.
                Array.Copy(BitConverter.GetBytes(magic), 0, request, offset, 4);
                offset += 4;

                byte[] response;

                messageTransport.Transaction(address, request, out response);

                if(response.Length < 1)
                {
                    HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
                }

                offset = 0;
                HandleResultCode(response[offset++]);
            }
            catch(TransportLayerException)
            {
                throw;
            }
            catch(ThermotorLinkException)
            {
                throw;
            }
        }

        /// <summary>
        /// A command-only exchange using TM_KEYREWIND. Any key position it affects is held on the
        /// module, not in this object.
        /// </summary>
        public void KeyRewind()
        {
            try
            {
                byte[] request = new byte[1];    // Command code
                int offset = 0;

                request[offset++] = (byte)CommandCode.TM_KEYREWIND;

                byte[] response;

                messageTransport.Transaction(address, request, out response);

                if(response.Length < 1)
                {
                    HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
                }

                offset = 0;
                HandleResultCode(response[offset++]);
            }
            catch(TransportLayerException)
            {
                throw;
            }
            catch(ThermotorLinkException)
            {
                throw;
            }
        }

        /// <summary>
        /// Each call sends only the command byte. The module decides which key name comes back,
        /// returned in a 20-byte field after the result byte.
        /// </summary>
        public void KeyGetNext(out string name)
        {
            try
            {
                byte[] request = new byte[1];    // Command code
                int offset = 0;

                request[offset++] = (byte)CommandCode.TM_KEYGETNEXT;

                byte[] response;

                messageTransport.Transaction(address, request, out response);

                if(response.Length < 1 + IdentifierLength)
                {
                    HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
                }

                offset = 0;
                HandleResultCode(response[offset++]);

                // Key names longer than IdentifierLength cannot come back, since the field is read
                // at a fixed width of 20.
                name = BytesToString(response, offset, IdentifierLength);
                offset += IdentifierLength;
            }
            catch(TransportLayerException)
            {
                throw;
            }
            catch(ThermotorLinkException)
            {
                throw;
            }
        }

        /// <summary>
        /// Same reply layout as Id, [result][20-byte serial], with a minimum reply length of 21
        /// bytes.
        /// </summary>
        public void SerialNumberGet(out string serialNumber)
        {
            try
            {
                byte[] request = new byte[1];    // Command code
                int offset = 0;
                request[offset++] = (byte)CommandCode.TM_SERIAL_GET;

                byte[] response;

                messageTransport.Transaction(address, request, out response);

                if(response.Length < 1 + IdentifierLength)
                {
                    HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
                }

                offset = 0;
                HandleResultCode(response[offset++]);

                serialNumber = BytesToString(response, offset, IdentifierLength);
                offset += IdentifierLength;
            }
            catch(TransportLayerException)
            {
                throw;
            }
            catch(ThermotorLinkException)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends a 21-byte request, the command code followed by the serial in a 20-byte
        /// zero-padded field. Longer serials are cut to 20 characters before sending.
        /// </summary>
        public void SerialNumberSet(string serialNumber)
        {
            try
            {
                byte[] request = new byte[1 + IdentifierLength];
                int offset = 0;
                request[offset++] = (byte)CommandCode.TM_SERIAL_SET;
                StringToBytes(serialNumber, request, offset, IdentifierLength);
                offset += IdentifierLength;

                byte[] response;

                messageTransport.Transaction(address, request, out response);

                if(response.Length < 1)
                {
                    HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
                }

                offset = 0;
                HandleResultCode(response[offset++]);
            }
            catch(TransportLayerException)
            {
                throw;
            }
            catch(ThermotorLinkException)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends the key in a 20-byte field, giving a 21-byte request. The reply layout is
        /// [result][isInt byte][float min][float max], 10 bytes, with the floats at offsets 2 and
        /// 6.
        /// </summary>
        public void SettingInfo(string key, out bool isInt, out float minValue, out float maxValue)
        {
            try
            {
                byte[] request = new byte[1 + IdentifierLength];
                int offset = 0;
                request[offset++] = (byte)CommandCode.TM_SETTING_INFO;
                StringToBytes(key, request, offset, IdentifierLength);
                offset += IdentifierLength;

                byte[] response;

                messageTransport.Transaction(address, request, out response);

                if(response.Length < 1 + 1 + 4 + 4)
                {
                    HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
                }

                offset = 0;
                HandleResultCode(response[offset++]);

                // Reads a single byte, where any nonzero value means true. Offset is then advanced
                // by 1 so minValue starts at 2.
                isInt = BitConverter.ToBoolean(response, offset);
                offset += 1;

                minValue = BitConverter.ToSingle(response, offset);
                offset += 4;

                maxValue = BitConverter.ToSingle(response, offset);
                offset += 4;
            }
            catch(TransportLayerException)
            {
                throw;
            }
            catch(ThermotorLinkException)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends a 21-byte request carrying the key, and reads a 4-byte float from offset 1 of a
        /// reply of at least 5 bytes.
        /// </summary>
        public void SettingGet(string key, out float value)
        {
            try
            {
                byte[] request = new byte[1 + IdentifierLength];
                int offset = 0;
                request[offset++] = (byte)CommandCode.TM_SETTING_GET;
                StringToBytes(key, request, offset, IdentifierLength);
                offset += IdentifierLength;

                byte[] response;

                messageTransport.Transaction(address, request, out response);

                if(response.Length < 1 + 4)
                {
                    HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
                }

                offset = 0;
                HandleResultCode(response[offset++]);

                value = BitConverter.ToSingle(response, offset);
                offset += 4;
            }
            catch(TransportLayerException)
            {
                throw;
            }
            catch(ThermotorLinkException)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends a 25-byte request laid out as [command][20-byte key][float value], with the float
        /// in the host's byte order at offsets 21 to 24. Only the result byte of the reply is
        /// checked.
        /// </summary>
        public void SettingSet(string key, float value)
        {
            try
            {
                byte[] request = new byte[1 + IdentifierLength + 4];
                int offset = 0;
                request[offset++] = (byte)CommandCode.TM_SETTING_SET;
                StringToBytes(key, request, offset, IdentifierLength);
                offset += IdentifierLength;

                // The value is copied after the key field, so the key width must stay
                // IdentifierLength for the module to find the float at offset 21.
                Array.Copy(BitConverter.GetBytes(value), 0, request, offset, 4);
                offset += 4;

                byte[] response;

                messageTransport.Transaction(address, request, out response);

                if(response.Length < 1)
                {
                    HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
                }

                offset = 0;
                HandleResultCode(response[offset++]);
            }
            catch(TransportLayerException)
            {
                throw;
            }
            catch(ThermotorLinkException)
            {
                throw;
            }
        }


    }
}
