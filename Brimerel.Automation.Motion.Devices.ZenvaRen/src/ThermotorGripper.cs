/*
 * Wraps a byte-level request and reply protocol for a device module reached through a
 * Common.ITransportLayer. Each public command builds a request whose first byte is a CommandCode
 * value, followed by fixed-size arguments. It passes the request with Address to
 * MessageTransport.Transaction, then reads the reply, whose first byte is a status code that
 * HandleResultCode checks before any payload is decoded. Numbers travel in BitConverter's host
 * byte order, and text travels as fixed 20-byte NUL-padded fields through StringToBytes and
 * BytesToString. MessageTransport must be set, by the constructor or the property, before any
 * command runs.
 */
using System;
using System.Text;

namespace Brimerel.Automation.Motion.Devices.ZenvaRen
{
	/// <summary>
	/// Holds only the transport and the address; each command method performs one complete exchange
	/// and keeps nothing between calls.
	/// </summary>
	public class ThermotorGripper
	{	
		/// <summary>
		/// Each value is cast to byte and sent as the first byte of a request, so every code must
		/// stay within 0 to 255; the listing order does not matter, only the assigned numbers.
		/// </summary>
		private enum CommandCode
		{
			TM_ID				= 0,
			TM_OPTIONS			= 3,
			TM_PROTO			= 1,
			TM_VERSION			= 2, 
			TG_CALIBRATE		= 72, 
			TG_GRIPCLOSE		= 73, 
			TG_GRIPOPEN			= 74, 
			TG_GRIPTO			= 75, 
			TM_OUTPUTS_SET		= 60, 
			TG_STOP				= 76, 
			TG_GETLIMITS		= 45, 
			TG_MODULE_STATE		= 46,
			TM_OUTPUTS_GET		= 37, 
			TM_SERVO_STATE		= 38,
			TG_STATUS			= 44, 
			TM_CONFIGDEFAULT	= 80, 
			TM_CONFIGLOAD		= 81, 
			TM_CONFIGSAVE		= 82, 
			TM_RESET			= 83, 
			TG_BOOTLOADER		= 127,
			TM_KEYREWIND		= 88, 
			TM_KEYGETNEXT		= 89, 
			TM_SERIAL_GET		= 93, 
			TM_SERIAL_SET		= 94, 
			TM_SETTING_INFO		= 90, 
			TM_SETTING_GET		= 91, 
			TM_SETTING_SET		= 92
		};

		/// <summary>
		/// Meanings of the status byte that starts every reply; only 0 lets a command go on to
		/// decode its payload.
		/// </summary>
		public enum ModuleErrorCodes
		{
			Success					= 0,
			TransportIO				= 1,
			TransportTxIO			= 2,
			TransportRxIO			= 3,
			TimedOut				= 4,
			Checksum				= 5,
			Sequence				= 6,
			UnknownCommand			= 16,
			ShortCommandPacket		= 17,
			ShortResultPacket		= 18,
			Unimplemented			= 32,
			InvalidArg				= 33,
			NoKey					= 34,
			CalFeedbackRange		= 35,
			CalFeedbackError		= 36,
			NoEEPROM				= 112,
			NoConfigData			= 113,
			EEPROMEndOfMedia		= 114,
			ResetByWatchdog			= 125,
			Fatal					= 126,
			Frinked			        = 127
		}

		/// <summary>
		/// Fixed width in bytes of every text field in both directions, used for ids, option lists,
		/// build dates, key names, serial numbers and setting keys.
		/// </summary>
		public const int  IdentifierLength		= 20;
		/// <summary>
		/// A value callers can pass to BootLoader, which sends it as the four bytes after the
		/// opcode.
		/// </summary>
		public const uint BootLoaderMagic		= 0xc90fdaa2;
		public const ulong DefaultModuleAddress	= 112;

		/// <summary>
		/// Null after the parameterless constructor; any command issued while it is still null
		/// throws NullReferenceException at the Transaction call.
		/// </summary>
		private Common.ITransportLayer messageTransport = null;
		/// <summary>
		/// Passed with every request to Transaction; it stays 0 unless the caller assigns it.
		/// </summary>
		private ulong address = 0;

		public Common.ITransportLayer MessageTransport 
		{
			get { return this.messageTransport; }
			set { this.messageTransport = value; }
		}

		public ulong Address 
		{
			get { return this.address; }
			set { this.address = value; }
		}

		// Private functions

		private static string BytesToString(byte[] buffer, int offset, int maxLength)
		{
			// Decodes a NUL-terminated text field by mapping each byte to the char with the same
			// code. Callers check the reply length first so that reading up to maxLength bytes
			// after offset stays inside the array.
			StringBuilder sb = new StringBuilder();

			// Stops at the first zero byte or after maxLength chars, whichever comes first: bytes
			// 'O','K',0 give "OK", and a field filled with 20 nonzero bytes gives all 20 chars
			// with no terminator needed.
			while (sb.Length < maxLength &&
				   buffer[offset] != '\0')
			{
				sb.Append((char)buffer[offset]);
				offset++;
			}

			return sb.ToString();
		}

		/// <summary>
		/// Writes s into exactly maxLength bytes starting at offset, narrowing each char to one
		/// byte; a null s throws NullReferenceException at s.Length.
		/// </summary>
		private static void StringToBytes(string s, byte[] buffer, int offset, int maxLength)
		{
			int length = s.Length;

			// Longer strings are cut, so a 25-char key sends only its first 20 chars.
			if (length > maxLength)
				length = maxLength;

			int i;
			for (i = 0; i < length; i++)
				buffer[offset + i] = (byte)s[i];

			// Zero-fills the rest of the field. For "abc" with maxLength 20, bytes 0 to 2 hold the
			// letters and bytes 3 to 19 are 0; a string of exactly 20 chars leaves no terminating
			// zero.
			for (i = length; i < maxLength; i++)
				buffer[offset + i] = 0;
		}

		/// <summary>
		/// Turns a nonzero status byte into a ThermotorGripperException and returns normally only
		/// on 0, so callers can read the payload straight after this call.
		/// </summary>
		private static void HandleResultCode(
			byte result)
		{
			// Enum casts do not validate, so a byte such as 200 still passes through and gets the
			// default message from ModuleErrorCodesToString.
			ModuleErrorCodes resultCode = (ModuleErrorCodes)result;

			if (resultCode != ModuleErrorCodes.Success)
			{
				ThermotorGripperException e = new ThermotorGripperException(ModuleErrorCodesToString(resultCode));
				// Keeps the raw byte rather than the enum, so codes with no named member are still
				// reported exactly.
				e.ModuleErrorCode = result;
				throw e;
			}
		}	

		// Public functions

		public ThermotorGripper()
		{
		}

		/// <summary>
		/// The transport may be null here, in which case it must be assigned through
		/// MessageTransport before any command.
		/// </summary>
		public ThermotorGripper(Common.ITransportLayer messageTransport)
		{
			this.messageTransport = messageTransport;
		}

		/// <summary>
		/// Maps each named code to a fixed sentence; the result is never null because every path
		/// assigns a string.
		/// </summary>
		public static string ModuleErrorCodesToString(ModuleErrorCodes errorCode)
		{
			string errorString = null;

			switch (errorCode)
			{		
				case ModuleErrorCodes.Success:					errorString = "Command succeeded."; break;
				case ModuleErrorCodes.TransportIO:				errorString = "Transport layer I/O error."; break; 
				case ModuleErrorCodes.TransportTxIO:			errorString = "Transport layer I/O error during command transmission."; break; 
				case ModuleErrorCodes.TransportRxIO:			errorString = "Transport layer I/O error during reply reception."; break;
				case ModuleErrorCodes.TimedOut:					errorString = "Timed out waiting for a response."; break; 
				case ModuleErrorCodes.Checksum:					errorString = "The received packet had a checksum error."; break; 
				case ModuleErrorCodes.Sequence:					errorString = "The received packet had was out of sequence."; break; 
				case ModuleErrorCodes.UnknownCommand:			errorString = "Unknown command received."; break;
				case ModuleErrorCodes.ShortCommandPacket:		errorString = "The command packet was too short to be valid."; break;
				case ModuleErrorCodes.ShortResultPacket:		errorString = "The result packet was too short to be valid."; break;
				case ModuleErrorCodes.Unimplemented:			errorString = "The command is presently unimplemented."; break;
				case ModuleErrorCodes.InvalidArg:				errorString = "An argument had an invalid value."; break;
				case ModuleErrorCodes.NoKey:					errorString = "The specified configuration key does not exist."; break;
				case ModuleErrorCodes.CalFeedbackRange:			errorString = "Insufficient detected feedback range for calibration."; break;
				case ModuleErrorCodes.CalFeedbackError:			errorString = "Invalid feedback values found during calibration."; break;
				case ModuleErrorCodes.NoEEPROM:					errorString = "The configuration EEPROM is not responding."; break;
				case ModuleErrorCodes.NoConfigData:				errorString = "The configuration EEPROM does not contain a valid configuration."; break;
				case ModuleErrorCodes.EEPROMEndOfMedia:			errorString = "Attempted to read or write past the end of the data EEPROM."; break;
				case ModuleErrorCodes.ResetByWatchdog:			errorString = "Module reset by hardware watchdog timer."; break;					
				case ModuleErrorCodes.Fatal:					errorString = "Fatal internal consistency error."; break;
				case ModuleErrorCodes.Frinked:					errorString = "The device has been commandeered by lemurs."; break;
				// Any value without a named member, such as 7 or 200, ends up here.
				default:										errorString = "Unknown ModuleErrorCode."; break;
			}

			return errorString;
		}

		// Basic Commands //////////////////////////

		public void Id(out string id)
		{
			// Sends the one-byte TM_ID request and reads a reply of the status byte followed by a
			// 20-byte text field.
			try
			{
				byte[] tx = new byte[1];
				int offset = 0;

				// Writes the opcode and advances offset, following the same pattern as the
				// multi-argument commands even though nothing follows it here.
				tx[offset++] = (byte)CommandCode.TM_ID;

				byte[] rx;
				// The reply array comes back through rx; every later read indexes into it.
				MessageTransport.Transaction(Address, tx, out rx);

				// 21 is 1 status byte plus IdentifierLength. A shorter reply throws with code 17
				// before rx[0] is read, so an empty reply never reaches the index.
				if (rx.Length < 21) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				// The status check comes before decoding, so a failed command never produces a
				// partial id.
				HandleResultCode(rx[offset++]);

				// Reads bytes 1 to 20 and stops early at the first zero byte.
				id = BytesToString(rx,offset,IdentifierLength);

				offset += IdentifierLength;
			}
			catch (Common.TransportLayerException)
			{
				// The bare throw rethrows with the original stack trace, so transport and device
				// errors both reach the caller unchanged.
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		/// <summary>
		/// Same exchange shape as Id: a one-byte request and a reply of status plus a 20-byte text
		/// field.
		/// </summary>
		public void Options(out string list)
		{
			try
			{
				byte[] tx = new byte[1];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TM_OPTIONS;

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				// 21 bytes are needed: 1 status byte plus the 20-byte field.
				if (rx.Length < 21) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);

				list = BytesToString(rx,offset,IdentifierLength);

				offset += IdentifierLength;
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		public void Protocol(out ushort protocol, out ushort minProtocol)
		{
			try
			{
				byte[] tx = new byte[1];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TM_PROTO;

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				// 5 bytes are needed: status, then two 2-byte values at offsets 1 and 3.
				if (rx.Length < 5) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);

				// BitConverter reads in host byte order, so on a little-endian host the bytes
				// 0x02,0x00 at offset 1 give 2.
				protocol = BitConverter.ToUInt16(rx,offset);
				offset += sizeof(ushort);

				minProtocol = BitConverter.ToUInt16(rx,offset);
				offset += sizeof(ushort);
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		public void Version(out ushort major, out ushort minor, out string buildDate)
		{
			try
			{
				byte[] tx = new byte[1];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TM_VERSION;

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				// 25 bytes are needed: 1 status byte + 2 for major + 2 for minor + 20 for the
				// build-date text starting at offset 5.
				if (rx.Length < 25) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);

				major = BitConverter.ToUInt16(rx,offset);
				offset += sizeof(ushort);

				minor = BitConverter.ToUInt16(rx,offset);
				offset += sizeof(ushort);

				buildDate = BytesToString(rx,offset,IdentifierLength);

				offset += IdentifierLength;
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		// Gripper-Specific Commands ////////////////////////////////////

		public void Calibrate(
			float minDistance,
			float maxDistance)
		{
			try
			{
				// 9 bytes: the opcode, then minDistance at bytes 1 to 4 and maxDistance at bytes 5
				// to 8.
				byte[] tx = new byte[9];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TG_CALIBRATE;

				// GetBytes of a float gives four bytes, so the copy length matches the offset
				// step.
				Array.Copy(BitConverter.GetBytes(minDistance),0,tx,offset,sizeof(float));
				offset += sizeof(float);
				Array.Copy(BitConverter.GetBytes(maxDistance),0,tx,offset,sizeof(float));
				offset += sizeof(float);

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				// Commands that return no payload only need the status byte, so just an empty
				// reply is rejected.
				if (rx.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		public void GripClose(
			float force)
		{
			try
			{
				// 5 bytes: the opcode followed by the four-byte force value.
				byte[] tx = new byte[5];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TG_GRIPCLOSE;

				Array.Copy(BitConverter.GetBytes(force),0,tx,offset,sizeof(float));
				offset += sizeof(float);

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				if (rx.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		public void GripOpen(
			float force)
		{
			try
			{
				// 5 bytes: the opcode followed by the four-byte force value, laid out as in
				// GripClose.
				byte[] tx = new byte[5];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TG_GRIPOPEN;

				Array.Copy(BitConverter.GetBytes(force),0,tx,offset,sizeof(float));
				offset += sizeof(float);

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				if (rx.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		public void GripTo(
			float distance)
		{
			try
			{
				// 5 bytes: the opcode followed by the four-byte target distance.
				byte[] tx = new byte[5];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TG_GRIPTO;

				Array.Copy(BitConverter.GetBytes(distance),0,tx,offset,sizeof(float));
				offset += sizeof(float);

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				if (rx.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		public void OutputsSet(
			ushort outMask,
			ushort outBits	)
		{
			try
			{
				// 5 bytes: the opcode, outMask at bytes 1 to 2, then outBits at bytes 3 to 4, in
				// that order.
				byte[] tx = new byte[5];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TM_OUTPUTS_SET;

				Array.Copy(BitConverter.GetBytes(outMask),0,tx,offset,sizeof(ushort));
				offset += sizeof(ushort);

				Array.Copy(BitConverter.GetBytes(outBits),0,tx,offset,sizeof(ushort));
				offset += sizeof(ushort);

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				if (rx.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		public void Stop()
		{
			try
			{
				// Stop carries no arguments, so the request is the opcode alone.
				byte[] tx = new byte[1];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TG_STOP;

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				if (rx.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		public void GetLimits(
			out float minDistance,
			out float maxDistance,
			out ushort inputBits,
			out ushort outputBits	)
		{
			try
			{
				byte[] tx = new byte[1];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TG_GETLIMITS;

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				// 13 bytes are needed: 1 status byte + two 4-byte floats + two 2-byte bit fields,
				// read at offsets 1, 5, 9 and 11.
				if (rx.Length < 13) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);

				minDistance = BitConverter.ToSingle(rx,offset);
				offset += sizeof(Single);

				maxDistance = BitConverter.ToSingle(rx,offset);
				offset += sizeof(Single);

				inputBits = BitConverter.ToUInt16(rx,offset);
				offset += sizeof(ushort);

				outputBits = BitConverter.ToUInt16(rx,offset);
				offset += sizeof(ushort);
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		public void ModuleState(
			out float boardTemperature,
			out float voltage   )
		{
			try
			{
				byte[] tx = new byte[1];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TG_MODULE_STATE;

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				// 9 bytes are needed: status, then boardTemperature at offset 1 and voltage at
				// offset 5.
				if (rx.Length < 9) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);

				boardTemperature = BitConverter.ToSingle(rx,offset);
				offset += sizeof(Single);

				voltage = BitConverter.ToSingle(rx,offset);
				offset += sizeof(Single);
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		public void OutputsGet(
			out ushort outState	)
		{
			try
			{
				byte[] tx = new byte[1];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TM_OUTPUTS_GET;

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				// 3 bytes are needed: status plus one 2-byte output word at offset 1.
				if (rx.Length < 3) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);

				outState = BitConverter.ToUInt16(rx,offset);
				offset += sizeof(ushort);
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		public void ServoState(
			out uint tickCount,
			out int actualPos,
			out int commandedPos,
			out bool forceMode )
		{
			try
			{
				byte[] tx = new byte[1];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TM_SERVO_STATE;

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				// 14 bytes are needed: 1 status byte + 4 for tickCount + 4 for actualPos + 4 for
				// commandedPos + 1 for the flag at offset 13.
				if (rx.Length < 14) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);

				tickCount = BitConverter.ToUInt32(rx,offset);
				offset += sizeof(UInt32);

				actualPos = BitConverter.ToInt32(rx,offset);
				offset += sizeof(Int32);

				commandedPos = BitConverter.ToInt32(rx,offset);
				offset += sizeof(Int32);

				// ToBoolean treats any nonzero byte as true, so only a zero byte gives false.
				forceMode = BitConverter.ToBoolean(rx,offset++);
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		public void Status(
			out bool doneFlag,
			out bool homedFlag,
			out float distance,
			out ushort inputBits	)
		{
			try
			{
				byte[] tx = new byte[1];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TG_STATUS;

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				// 9 bytes are needed: status, two one-byte flags at offsets 1 and 2, a float at
				// offset 3, and a 2-byte input word at offset 7.
				if (rx.Length < 9) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);

				// Each flag takes one byte; a nonzero byte reads as true.
				doneFlag = BitConverter.ToBoolean(rx,offset++);
				homedFlag = BitConverter.ToBoolean(rx,offset++);

				distance = BitConverter.ToSingle(rx,offset);
				offset += sizeof(Single);

				inputBits = BitConverter.ToUInt16(rx,offset);
				offset += sizeof(ushort);
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		// Configuration-Related Commands ///////////////////////////////

		public void ConfigDefault()
		{
			try
			{
				// ConfigDefault, ConfigLoad and ConfigSave share this shape: the opcode alone goes
				// out, and only the status byte is checked.
				byte[] tx = new byte[1];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TM_CONFIGDEFAULT;

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				if (rx.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		public void ConfigLoad()
		{
			try
			{
				byte[] tx = new byte[1];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TM_CONFIGLOAD;

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				if (rx.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		public void ConfigSave()
		{
			try
			{
				byte[] tx = new byte[1];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TM_CONFIGSAVE;

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				if (rx.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		// System Management Commands ///////////////////////////////////

		public void Reset()
		{
			try
			{
				// The status byte is read from the reply to this request like any other command,
				// so a reply must still arrive for Reset to return normally.
				byte[] tx = new byte[1];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TM_RESET;

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				if (rx.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		public void BootLoader(
			uint magic)
		{
			try
			{
				// 5 bytes: the opcode followed by the four magic bytes in host byte order.
				byte[] tx = new byte[5];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TG_BOOTLOADER;

				Array.Copy(BitConverter.GetBytes(magic),0,tx,offset,sizeof(UInt32));
				offset += sizeof(UInt32);

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				if (rx.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		// EEPROM Query/Modification Commands ///////////////////////////

		public void KeyRewind()
		{
			try
			{
				// Sends the opcode alone and checks only the status byte.
				byte[] tx = new byte[1];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TM_KEYREWIND;

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				if (rx.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		public void KeyGetNext(
			out string name)
		{
			try
			{
				byte[] tx = new byte[1];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TM_KEYGETNEXT;

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				// 21 bytes are needed: status plus the 20-byte key name starting at offset 1.
				if (rx.Length < 21) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);

				name = BytesToString(rx,offset,IdentifierLength);

				offset += IdentifierLength;
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		public void SerialNumberGet(out string serialNumber)
		{
			try
			{
				byte[] tx = new byte[1];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TM_SERIAL_GET;

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				// 21 bytes are needed: status plus the 20-byte serial-number text.
				if (rx.Length < 21) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);

				serialNumber = BytesToString(rx,offset,IdentifierLength);

				offset += IdentifierLength;
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		public void SerialNumberSet(
			string serialNumber)
		{
			try
			{
				// 21 bytes: the opcode plus the serial number padded or cut to 20 bytes.
				byte[] tx = new byte[1 + IdentifierLength];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TM_SERIAL_SET;

				// A null serialNumber throws NullReferenceException here, before anything is sent.
				StringToBytes(serialNumber,tx,offset,IdentifierLength);

				offset += IdentifierLength;

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				if (rx.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		public void SettingInfo(
			string key,
			out bool isInt,
			out float minValue,
			out float maxValue	)
		{
			try
			{
				// The key takes the same 20-byte padded field used for serial numbers.
				byte[] tx = new byte[1 + IdentifierLength];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TM_SETTING_INFO;

				StringToBytes(key,tx,offset,IdentifierLength);

				offset += IdentifierLength;

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				// 10 bytes are needed: status, a one-byte flag at offset 1, then two floats at
				// offsets 2 and 6.
				if (rx.Length < 2+2*sizeof(float)) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);

				// The flag byte reads as true for any nonzero value.
				isInt = BitConverter.ToBoolean(rx,offset++);

				minValue = BitConverter.ToSingle(rx,offset);
				offset += sizeof(Single);

				maxValue = BitConverter.ToSingle(rx,offset);
				offset += sizeof(Single);
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		public void SettingGet(
			string key,
			out float value	)
		{
			try
			{
				byte[] tx = new byte[1 + IdentifierLength];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TM_SETTING_GET;

				StringToBytes(key,tx,offset,IdentifierLength);

				offset += IdentifierLength;

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				// 5 bytes are needed: status plus one float at offset 1.
				if (rx.Length < 1+sizeof(float)) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);

				value = BitConverter.ToSingle(rx,offset);
				offset += sizeof(Single);
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}

		public void SettingSet(
			string key,
			float value	)
		{
			try
			{
				// 25 bytes: opcode, the 20-byte key at bytes 1 to 20, then the float value at
				// bytes 21 to 24.
				byte[] tx = new byte[1 + IdentifierLength + sizeof(float)];
				int offset = 0;

				tx[offset++] = (byte)CommandCode.TM_SETTING_SET;

				StringToBytes(key,tx,offset,IdentifierLength);

				offset += IdentifierLength;

				// The value goes after the full key field, so its position is fixed whatever the
				// length of the key text.
				Array.Copy(BitConverter.GetBytes(value),0,tx,offset,sizeof(float));
				offset += sizeof(float);

				byte[] rx;
				MessageTransport.Transaction(Address, tx, out rx);

				if (rx.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);

				offset = 0;

				HandleResultCode(rx[offset++]);
			}
			catch (Common.TransportLayerException)
			{
				throw;
			}
			catch (ThermotorGripperException)
			{
				throw;
			}
		}
	}
}
