using System;
using System.Text;
using Brimerel.Automation.Motion.Devices.Common;
using System.Reflection;

namespace Brimerel.Automation.Motion.Devices.JalleVik
{
	/// <summary>
	/// Client for the Thermotor module
	/// </summary>
	public class Thermotor
	{
		#region Public enums

		/// <summary>
		/// Status byte values returned as the first byte of every reply. Codes from 1 to 6 are
		/// transport and framing errors, and codes from 0x10 up are reported by the module. The
		/// numbers are fixed by the module, so do not renumber them.
		/// </summary>
		public enum ModuleErrorCodes
		{
			Success = 0,				///< Command succeeded
			TransportIO = 1,			///< A transport layer I/O error
			TransportTxIO = 2,			///< A transport layer I/O error during transmission
			TransportRxIO = 3,			///< A transport layer I/O error during reception
			TimedOut = 4,				///< Timed out waiting for a response
			Checksum = 5,				///< The received packet had a checksum error
			Sequence = 6,				///< The received packet was out of sequence
			UnknownCommand = 0x10,		///< Unknown command received
			ShortCommandPacket = 0x11,	///< The command packet was too short to be valid
			ShortResultPacket = 0x12,	///< The result packet was too short to be valid
			Unimplemented = 0x20,		///< The command is presently unimplemented
			InvalidArg = 0x21,			///< An argument had an invalid value
			NoKey = 0x22,				///< The specified configuration key does not exist
			NotAligned = 0x23,			///< Motor is not phase aligned
			WrongDriveMode = 0x24,		///< Wrong drive mode for command e.g. Blend with closed loop
			QueueFull = 0x25,			///< The command queue is full
			ErrorInProgress = 0x26,		///< Asynchronous error in progress
			InMotion = 0x27,            ///< The operation cannot be done while the drive is in motion
			NoIndexCapture = 0x28,      ///< The index pulse position has not yet been captured
			NotPossible = 0x29,         ///< The proposed motion cannot be constructed
			AlreadyCalibrated = 0x2A,   ///< The motor already has calibration data
      MovingError = 0x31,					///< Moving error (following error too big)
			HoldingError = 0x32,				///< Holding error (stalled, encoder unplugged)
			DriverOvertemperature = 0x33,		///< Driver circuit overtemperature
			MotorOvertemperature = 0x34,   		///< Motor overtemperature
			EncoderPSUfailure = 0x35,    		///< Encoder power supply failure
			DriveUndervoltage = 0x36,     		///< Drive power undervoltage
			DriveOvervoltage = 0x37,          	///< Drive power overvoltage
			MotorTempSensorFail = 0x38,     	///< Motor temperature sensor failure
			CommWatchdogTrip = 0x39,			///< Communications watchdog timeout
			BadAlignMotion = 0x40,				///< The motor failed to move properly during alignment
			BadAlignMeasurement = 0x41,			///< Inconsistent alignment measurements
			IllegalStopOn = 0x42,				///< Command may not be used with StopOn()
			RequiresStopOn = 0x43,				///< Command must be preceeded by StopOn()
			StopConditionNotMet = 0x44,			///< StopOn() condition not met
			StopConditionMet = 0x45,			///< StopOn() condition was met
			NoEEPROM = 0x70,			///< The configuration EEPROM is not responding
			NoConfigData = 0x71,		///< The configuration EEPROM does not contain a valid configuration
			EEPROMEndOfMedia = 0x72,	///< Attempted to read or write past the end of the data EEPROM
			ResetByWatchdog = 0x7D,		///< Module reset by hardware watchdog timer.
			Fatal = 0x7E,				///< Fatal internal consistency error.
			Frinked = 0x7f				///< The device has been commandeered by lemurs
		};

    /// <summary>
    /// Decoded from the 16-bit payload of AlignmentStateGet, so these numbers must match the
    /// module.
    /// </summary>
    public enum AlignmentType
    {
      /// <summary>
      /// The motor is not phase aligned.
      /// </summary>
      NotAligned = 0,
      /// <summary>
      /// Some alignment data has been acquired, but the alignment is not complete.
      /// </summary>
      CoarseAligned = 1,
      /// <summary>
      /// The motor is phase aligned.
      /// </summary>
      Aligned = 2

    };


		/// <summary>
		/// Describes the drive stage control mode
		/// </summary>
		public enum DriveModeType
		{
			/// <summary>
			/// Values travel as 16-bit numbers in DriveModeSet and DriveModeGet, so they must stay
			/// aligned with the module.
			/// </summary>
			Off = 0,				///< Everything in the drive stage is disabled
			PWM = 1,				///< PWM duty cycle setting
			OpenLoop = 2,			///< Force open loop control
			DCMotor = 3,			///< Motor is being driven in DC motor mode
			ClosedLoop = 4,			///< Force closed loop control
		}

		#endregion
		//
		// Constructor/destructor
		//
		#region Constructor/destructor

		public Thermotor()
		{
		}

		/// <summary>
		/// The transport is shared by reference and is not disposed by this class.
		/// </summary>
		public Thermotor(ITransportLayer messageTransport)
		{
			this.messageTransport = messageTransport;
		}

		#endregion
		//
		// Properties
		//
		#region Properties

		/// <summary>
		///  The transport layer instance used by this class.
		/// </summary>
		/// <remarks>
		/// The transport layer instance must be created and set before making calls on this class.
		/// </remarks>
		public ITransportLayer MessageTransport
		{
			get { return messageTransport; }
			set { messageTransport = value; }
		}

		/// <summary>
		/// Address of the module
		/// </summary>
		public ulong Address
		{
			// Every command goes to this address. Changing it between calls redirects later
			// commands to another module on the same transport.
			set { address = value; }
			get { return address; }
		}
		#endregion

		//
		// Methods
		//
		#region Commands
		#region Internal methods

		/// <summary>
		/// Convert a numeric ModuleErrorCodes value to a text representation
		/// </summary>
		/// <param name="errorCode">The ModuleErrorCodes value to convert to text</param>
		/// <returns>A string with a descriptive message</returns>
		public static string ModuleErrorCodesToString(ModuleErrorCodes errorCode)
		{
			// Keep this switch in step with ModuleErrorCodes. A member added there without a case
			// here falls through to the generic message.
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
					return "The received packet was out of sequence.";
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
				case ModuleErrorCodes.NotAligned:
					return "Motor is not phase aligned.";
				case ModuleErrorCodes.WrongDriveMode:
					return "Wrong drive mode for command.";
				case ModuleErrorCodes.QueueFull:
					return "The command queue is full.";
				case ModuleErrorCodes.ErrorInProgress:
					return "Asynchronous error in progress.";
        case ModuleErrorCodes.InMotion:
          return "The operation cannot be done while the drive is in motion.";
        case ModuleErrorCodes.NoIndexCapture:
          return "The index pulse position has not yet been captured.";
        case ModuleErrorCodes.NotPossible:
          return "The proposed motion cannot be constructed.";
        case ModuleErrorCodes.AlreadyCalibrated:
          return "The motor already has calibration data.";
				case ModuleErrorCodes.MovingError:
					return "Moving error.";
				case ModuleErrorCodes.HoldingError:
					return "Holding error.";
				case ModuleErrorCodes.DriverOvertemperature:
					return "Driver circuit overtemperature.";
				case ModuleErrorCodes.MotorOvertemperature:
					return "Motor overtemperature.";
				case ModuleErrorCodes.EncoderPSUfailure:
					return "Encoder power supply failure.";
				case ModuleErrorCodes.DriveUndervoltage:
					return "Drive power undervoltage.";
				case ModuleErrorCodes.DriveOvervoltage:
					return "Drive power overvoltage.";
				case ModuleErrorCodes.MotorTempSensorFail:
					return "Motor temperature sensor failure.";
				case ModuleErrorCodes.CommWatchdogTrip:
					return "Communications watchdog timeout.";
				case ModuleErrorCodes.BadAlignMotion:
					return "The motor failed to move properly during alignment.";
				case ModuleErrorCodes.BadAlignMeasurement:
					return "Inconsistent alignment measurements.";
				case ModuleErrorCodes.IllegalStopOn:
					return "Command may not be used with StopOn().";
				case ModuleErrorCodes.RequiresStopOn:
					return "Command must be preceeded by StopOn().";
				case ModuleErrorCodes.StopConditionNotMet:
					return "StopOn() condition not met.";
				case ModuleErrorCodes.StopConditionMet:
					return "StopOn() condition was met.";
				case ModuleErrorCodes.NoEEPROM:
					return "The configuration EEPROM is not responding.";
				case ModuleErrorCodes.NoConfigData:
					return "The configuration EEPROM does not contain a valid configuration.";
				case ModuleErrorCodes.EEPROMEndOfMedia:
					return "Attempted to read or write past the end of the data EEPROM.";
				case ModuleErrorCodes.ResetByWatchdog:
					return "Module reset by hardware watchdog timer.";
				case ModuleErrorCodes.Fatal:
					return"Fatal internal consistency error.";
				case ModuleErrorCodes.Frinked:
					return "The device has been commandeered by lemurs.";
			}

			return "Unknown ModuleErrorCode.";
		}

		/// <summary>
		/// Reads at most maxLength bytes and stops early at the first zero byte. A field that fills
		/// all 20 bytes with no terminator comes back as 20 characters. Each byte maps straight to
		/// the char with the same code, so bytes above 0x7F become Latin-1 characters rather than
		/// decoded UTF-8.
		/// </summary>
		static string BytesToString(byte[] buffer, int offset, int maxLength)
		{
			StringBuilder strBuilder = new StringBuilder();
			while((strBuilder.Length < maxLength)&&(buffer[offset] != 0))
			{
				strBuilder.Append((char)buffer[offset]);
				offset++;
			}
			return strBuilder.ToString();
		}
    	/// <summary>
    	/// Writes the string into a fixed field: it cuts the string at maxLength and pads the rest
    	/// with zeros. For example, "AB" into a 20-byte field gives 'A', 'B' and then 18 zero
    	/// bytes. Each char is cast to a byte, so characters above U+00FF keep only their low 8
    	/// bits. A null string throws at s.Length.
    	/// </summary>
    	static void StringToBytes(string s, byte[] buffer, int offset, int maxLength)
		{
			int length = s.Length;
			if(length > maxLength)
			{
				length = maxLength;
			}
			int i;
			for(i = 0;(i < length);i++)
			{
				buffer[offset+i] = (byte)s[i];
			}
			// The zero padding also overwrites anything left in the buffer. It ensures a field is
			// terminated whenever the string is shorter than maxLength.
			for(i = length;(i < maxLength);i++)
			{
                buffer[offset+i] = 0;
			}
		}

		/// <summary>
		/// Every command reply starts with this status byte. Any nonzero value throws, including
		/// values with no ModuleErrorCodes member, which get the message "Unknown
		/// ModuleErrorCode.". The raw byte is kept in ModuleErrorCode so callers can still tell
		/// such values apart.
		/// </summary>
		static void HandleResultCode(byte result)
		{
			//  Throw an exception if the command failed
			ModuleErrorCodes errorCode = (ModuleErrorCodes)result;
			if(errorCode != ModuleErrorCodes.Success)
			{
				ThermotorException ex = new ThermotorException(ModuleErrorCodesToString(errorCode));
				ex.ModuleErrorCode = result;
				throw ex;
			}
		}

		#endregion
		#region Member functions, general

		/// <summary>
		/// Query module identifier, 20 chars max
		/// </summary>
		/// <param name="id">ASCII name for the Thermotor</param>
		public void Id(out String id)
		{
			try {
                byte[] cmdBytes = new byte[1];
				int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_ID; //0
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				// The reply must hold 1 status byte plus a 20-byte text field, at least 21 bytes.
				if(replyBytes.Length < (1+IdentifierLength))
				{
					// HandleResultCode always throws for a nonzero code. The parsing below is
					// therefore never reached with a reply that is too short, so indexing
					// replyBytes cannot run past its end.
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket); //0x11
				}
                cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
				id = BytesToString(replyBytes, cmdByteIndex, IdentifierLength);
				cmdByteIndex += IdentifierLength;
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Query module options
		/// </summary>
		/// <param name="list">ASCII list of optional firmware modules</param>
		public void Options(out String list)
		{
			try {
                byte[] cmdBytes = new byte[1];
				int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_OPTIONS; //3
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				if(replyBytes.Length < (1+IdentifierLength))
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
				list = BytesToString(replyBytes, cmdByteIndex, IdentifierLength);
				cmdByteIndex += IdentifierLength;
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Query module protocol revision
		/// </summary>
		/// <param name="protocol">Protocol revision of the module</param>
		/// <param name="minProtocol">Lowest revision protocol we support</param>
		public void Protocol(out UInt16 protocol, out UInt16 minProtocol)
		{
			try {
                byte[] cmdBytes = new byte[1];
				int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_PROTO; //1
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				// Reply layout is status(1), protocol UInt16(2) and minimum protocol UInt16(2), 5
				// bytes in all.
				if(replyBytes.Length < 5)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
                protocol = BitConverter.ToUInt16(replyBytes, cmdByteIndex);
                cmdByteIndex += 2;
                minProtocol = BitConverter.ToUInt16(replyBytes, cmdByteIndex);
                cmdByteIndex += 2;
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}
		/// <summary>
		/// Query module version number
		/// </summary>
		/// <param name="major">Major version number</param>
		/// <param name="minor">Minor version number</param>
		/// <param name="buildDate">Build datestamp of the module</param>
		public void Version(out UInt16 major, out UInt16 minor, out String buildDate)
		{
			try {
                byte[] cmdBytes = new byte[1];
				int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_VERSION; //2
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				// Reply layout is status(1), major(2), minor(2) and a 20-byte build stamp, 25
				// bytes in all.
				if(replyBytes.Length < (5+IdentifierLength))
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
                major = BitConverter.ToUInt16(replyBytes, cmdByteIndex);
                cmdByteIndex += 2;
                minor = BitConverter.ToUInt16(replyBytes, cmdByteIndex);
                cmdByteIndex += 2;
				buildDate = BytesToString(replyBytes, cmdByteIndex, IdentifierLength);
				cmdByteIndex += IdentifierLength;
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}


		/// <summary>
		/// Runs the previously configured motion or alignment.
		/// </summary>
		/// <param name="flagVector">Bit vector of option flags to alter execution</param>
		/// <remarks>
		/// This command does not wait for motion or alignment; only that the 
		/// operation was accepted. Use the Status call to determine when motion 
		/// has finished and if alignment was successful, and to determine if 
		/// stop conditions were met.
		/// The flagVector argument is not presently used
		/// </remarks>
		public void Go(UInt32 flagVector)
		{
			try {
                // Command layout is 1 command byte plus a 4-byte flag vector, 5 bytes in all.
                // BitConverter writes multi-byte values in the host's byte order, which on x86
                // .NET Framework is little-endian. The module must use the same order.
                byte[] cmdBytes = new byte[5];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_GO;
                Array.Copy(BitConverter.GetBytes(flagVector), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				// Commands with no data in the reply need only the status byte.
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
                cmdByteIndex = 0;

                HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

    /// <summary>
    /// Halts the motion. When quickly is False, blends the end of the motion to the stop.
    /// </summary>
    /// <remarks>
    /// When quickly is false, the motion end is blended down to a stop in the same always as if the end of the motion command had executed.
    /// When quickly is true, the module switches to PWM mode which has the effect of stopping the motor in whatever time the module can 
    /// complete the switch and the motor can stop. This method is more likely to result in the recording of a following error if there 
    /// is a large inertial load.
    /// </remarks>
    /// <param name="quickly">When true, the motor is stopped in PWM mode; otherwise, the motor is decelerated to a stop as quickly 
    /// as the deceleration limit will allow.</param>
		public void Halt(bool quickly)
		{
			try {
                byte[] cmdBytes = new byte[2];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_HALT;
                // BitConverter.GetBytes(bool) yields one byte, 1 for true and 0 for false, so the
                // flag takes a single byte. The post-increment moves the index past it.
                Array.Copy(BitConverter.GetBytes(quickly), 0, cmdBytes, cmdByteIndex++, 1);
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
                cmdByteIndex = 0;

                HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Reads the current user-defined flag values
		/// </summary>
		/// <param name="value">State of the user-defined flags</param>
		public void UserFlagsGet(out UInt16 value)
		{
			try {
                byte[] cmdBytes = new byte[1];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_USER_FLAGS_GET;
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				// Reply layout is status(1) plus a UInt16 flag word(2), 3 bytes in all.
				if(replyBytes.Length < 3)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
                value = BitConverter.ToUInt16(replyBytes, cmdByteIndex);
                cmdByteIndex += 2;
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Sets the current user-defined flag values
		/// </summary>
		/// <param name="mask">Flags to affect</param>
		/// <param name="value">Value to be placed into flags</param>
		public void UserFlagsSet(UInt16 mask, UInt16 value)
		{
			try {
                // Command layout is 1 command byte, mask(2) and value(2), 5 bytes in all. The mask
                // comes first; swapping the two changes which flags are touched.
                byte[] cmdBytes = new byte[5];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_USER_FLAGS_SET;
                Array.Copy(BitConverter.GetBytes(mask), 0, cmdBytes, cmdByteIndex, 2);
                cmdByteIndex += 2;
                Array.Copy(BitConverter.GetBytes(value), 0, cmdBytes, cmdByteIndex, 2);
                cmdByteIndex += 2;
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
                cmdByteIndex = 0;

                HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Enables or disables the drive stage communications watchdog
		/// </summary>
		/// <param name="seconds">Minimum timeout before disabling the drive; 0 to disable the watchdog</param>
		public void WatchdogSet(float seconds)
		{
			try {
                byte[] cmdBytes = new byte[5];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_WATCHDOG_SET;
                // Sent as a 4-byte IEEE single. Zero turns the watchdog off, according to the
                // param text.
                Array.Copy(BitConverter.GetBytes(seconds), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
                cmdByteIndex = 0;

                HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Clears the drive error flag
		/// 
		/// </summary>
		/// <remarks>
		/// The drive error flag must be cleared before another command may be issued.
		/// </remarks>
		public void ErrorClear()
		{
			try {
                byte[] cmdBytes = new byte[1];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_ERROR_CLEAR;
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
                cmdByteIndex = 0;

                HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Gets the last error code value
		/// </summary>
		/// <remarks>
		/// The last error is retained until cleared by the ErrorClear method.
		/// </remarks>
		public void ErrorGet(out UInt16 errorCode)
		{
			try {
                byte[] cmdBytes = new byte[1];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_ERROR_GET;
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				// Reply layout is status(1) plus a UInt16 error code(2). This code comes from the
				// payload and is returned, not thrown. Only the leading status byte can throw.
				if(replyBytes.Length < 3)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
                errorCode = BitConverter.ToUInt16(replyBytes, cmdByteIndex);
                cmdByteIndex += 2;
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}
		#endregion
		#region Diagnostic methods

		/// <summary>
		/// Plans a parametric motion position profile
		/// </summary>
		/// <param name="startPV">The starting position, velocity and acceleration.</param>
		/// <param name="endPV">The ending position, velocity and acceleration.</param>
		/// <param name="maxPV">Maximum velocity that the drive must pass through</param>
		/// <param name="maxPA">Maximum acceleration that the drive must pass through</param>
		/// <param name="maxPJ">Maximum jerk that the drive must pass through</param>
		/// <param name="t">T coordinate at the end of the motion</param>
		/// <param name="actualStartPV">Actual starting position following clipping</param>
		/// <param name="actualEndPV">Actual ending position following clipping</param>
		/// <param name="actualMaxPV">Actual maximum velocity following clipping</param>
		/// <param name="actualMaxPA">Actual maximum acceleration following clipping</param>
		/// <remarks>
		/// 
		/// For each value, use 0 in pos to allow the motion to be extended indefinitely. Use 0 in each
		/// other value to allow unlimited motion acceleration within a segment. The begin and end
		/// velocity and acceleration may not be limited. The planner will attempt to achieve an optimal
		/// result e.g. by attempting to construct a time optimal solution that satisfies all of the
		/// limits and constraints. Due to numerical problems, some motions may have to be clipped a tiny
		/// amount to be constructible. The details are made available in the actual output values.
		/// </remarks>
		public void PlanParametric(float startPV, float endPV, float maxPV, float maxPA, float maxPJ, out float t, out float actualStartPV, out float actualEndPV, out float actualMaxPV, out float actualMaxPA)
		{
			try {
                // Command layout is 1 command byte plus five 4-byte floats, 21 bytes in all.
                byte[] cmdBytes = new byte[21];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_PLANP;
                Array.Copy(BitConverter.GetBytes(startPV), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                Array.Copy(BitConverter.GetBytes(endPV), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                Array.Copy(BitConverter.GetBytes(maxPV), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                Array.Copy(BitConverter.GetBytes(maxPA), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                Array.Copy(BitConverter.GetBytes(maxPJ), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				// Reply layout is status(1) plus five 4-byte floats, in the order t, start, end,
				// maxV and maxA, 21 bytes in all.
				if(replyBytes.Length < 21)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
                cmdByteIndex = 0;

                HandleResultCode(replyBytes[cmdByteIndex++]);
                t = BitConverter.ToSingle(replyBytes, cmdByteIndex);
                cmdByteIndex += 4;
                actualStartPV = BitConverter.ToSingle(replyBytes, cmdByteIndex);
                cmdByteIndex += 4;
                actualEndPV = BitConverter.ToSingle(replyBytes, cmdByteIndex);
                cmdByteIndex += 4;
                actualMaxPV = BitConverter.ToSingle(replyBytes, cmdByteIndex);
                cmdByteIndex += 4;
                actualMaxPA = BitConverter.ToSingle(replyBytes, cmdByteIndex);
                cmdByteIndex += 4;
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}
		#endregion
		#region Member functions, coordinate space

    /// <summary>
    /// Gets the motor phase alignment state
    /// </summary>
    /// <param name="state">The current alignment state</param>
    public void AlignmentStateGet(out AlignmentType state)
	  {
			try {
          byte[] cmdBytes = new byte[1];
          int cmdByteIndex = 0;
          cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_ALIGNMENT_STATE_GET; //Note that the C++ firmware uses different value here
          byte[] replyBytes;
          messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				  // Reply layout is status(1) plus a UInt16 state(2).
				  if(replyBytes.Length < 3)
				  {
					  HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				  }
          cmdByteIndex = 0;

          HandleResultCode(replyBytes[cmdByteIndex++]);
          // A value outside AlignmentType still casts without error and gives an undefined enum
          // value. Callers should not assume it is one of the three named members.
          state = (AlignmentType)BitConverter.ToUInt16(replyBytes, cmdByteIndex);
          cmdByteIndex += 2;
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		#endregion
		#region Member functions, control
		/// <summary>
		/// Reads the drive stage brake release state
		/// </summary>
		/// <param name="on">True if the brake is released, False if it is engaged</param>
		/// <remarks>
		/// Some applications may benefit from an explicit test of the brake. Typically the state of the
		/// brake is managed implicitly.
		/// </remarks>
		public void BrakeReleaseGet(out Boolean on)
		{
			try {
                byte[] cmdBytes = new byte[1];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_BRAKE_RELEASE_GET;
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
                // Reply layout is status(1) plus a 1-byte boolean.
                if(replyBytes.Length < 2)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
				on = BitConverter.ToBoolean(replyBytes, cmdByteIndex++);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// The drive stage mode
		/// 
		/// </summary>
		/// <param name="mode">The current drive mode</param>
		/// <remarks>
		/// The drive mode may vary depending on the drive mode required for the motor and the 
		/// drive mode configured in the drive stage module.
		/// </remarks>
		public void DriveModeGet(out DriveModeType mode)
		{
			try {
                byte[] cmdBytes = new byte[1];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_DRIVE_MODE_GET;
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				if(replyBytes.Length < 3)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
				// A value outside DriveModeType casts to an undefined member and does not throw.
				mode = (DriveModeType)BitConverter.ToUInt16(replyBytes, cmdByteIndex);
                cmdByteIndex += 2;
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Gets the approximate open and closed motor force for the current control mode
		/// </summary>
		/// <param name="closedLoop">Set to true for force in closed loop control, false for open loop</param>
		/// <param name="holdForce">The force produced by the motor while stopped</param>
		/// <param name="moveForce">The force produced by the motor while moving</param>
		public void ForceGet (Boolean closedLoop, out float holdForce, out float moveForce)
		{
			try {
                // Command layout is 1 command byte plus a 1-byte loop selector.
                byte[] cmdBytes = new byte[2];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_FORCE_GET;
                Array.Copy(BitConverter.GetBytes(closedLoop), 0, cmdBytes, cmdByteIndex++, 1);
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				// Reply layout is status(1), hold force float(4) and move force float(4), 9 bytes
				// in all.
				if(replyBytes.Length < 9)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
                cmdByteIndex = 0;

                HandleResultCode(replyBytes[cmdByteIndex++]);
                holdForce = BitConverter.ToSingle(replyBytes, cmdByteIndex);
                cmdByteIndex += 4;
                moveForce = BitConverter.ToSingle(replyBytes, cmdByteIndex);
                cmdByteIndex += 4;
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

    /// <summary>
    /// Gets the captured index pulse position
    /// </summary>
    /// <param name="pos">The position in counts</param>
    public void IndexPositionGet(out Int32 pos)
		{
			try {
                byte[] cmdBytes = new byte[1];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_INDEX_POSITION_GET;
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				// Reply layout is status(1) plus a signed 32-bit position(4). The position can be
				// negative.
				if(replyBytes.Length < 5)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
				pos = BitConverter.ToInt32(replyBytes, cmdByteIndex);
                cmdByteIndex += 4;
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

    /// <summary>
    /// Returns motor movement velocity, coil current feedback, coil RMS voltage, and heat
    /// </summary>
    /// <param name="countsPerSecond">Motor velocity in counts/s</param>
    /// <param name="I">RMS coil current in amperes</param>
    /// <param name="V">RMS coil voltage in volts</param>
    /// <param name="T">Motor temperature in degrees Celsius</param>
    public void MotorState(out Int32 countsPerSecond, out float I, out float V, out float T)
		{
			try {
                byte[] cmdBytes = new byte[1];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_MOTOR_STATE;
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				// Reply layout is status(1), velocity Int32(4), and then I, V and T as floats (4
				// each), 17 bytes in all.
				if(replyBytes.Length < 17)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
				countsPerSecond = BitConverter.ToInt32(replyBytes, cmdByteIndex);
				cmdByteIndex += 4;
                I = BitConverter.ToSingle(replyBytes, cmdByteIndex);
                cmdByteIndex += 4;
                V = BitConverter.ToSingle(replyBytes, cmdByteIndex);
                cmdByteIndex += 4;
                T = BitConverter.ToSingle(replyBytes, cmdByteIndex);
                cmdByteIndex += 4;
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

    /// <summary>
    /// Gets the state of the output bits set with the OutputsSet method
    /// </summary>
    /// <param name="outState">The state of the output bits. Bit 0 lsb.</param>
    public void OutputsGet(out UInt16 outState)
		{
			try {
                byte[] cmdBytes = new byte[1];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_OUTPUTS_GET;
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				if(replyBytes.Length < 3)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
				outState = BitConverter.ToUInt16(replyBytes, cmdByteIndex);
                cmdByteIndex += 2;
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

    /// <summary>
    /// Checks the state of the servo execution
    /// </summary>
    /// <param name="tickCount">The current value of the servo timing counter</param>
    /// <param name="actualPos">The current servo actual position in counts</param>
    /// <param name="commandedPos">The current commanded position in counts</param>
    /// <param name="errorFlag">True if the servo asserted an error flag, False otherwise</param>
    /// <remarks>
    /// Normally, if the drive is in an error state, the module has already responded to an 
    /// earlier command with an error result. A servo error flag can indicate an error in the 
    /// Go and Blend commands.
    /// The actual and commanded values are returned in counts according to the counting frame of the encoder.
    /// </remarks>
    public void ServoState(out UInt32 tickCount, out Int32 actualPos, out Int32 commandedPos, out Boolean errorFlag)
		{
			try {
                byte[] cmdBytes = new byte[1];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_SERVO_STATE;
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				// Reply layout is status(1), ticks UInt32(4), actual Int32(4), commanded Int32(4)
				// and error flag(1), 14 bytes in all.
				if(replyBytes.Length < 14)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
				tickCount = BitConverter.ToUInt32(replyBytes, cmdByteIndex);
                cmdByteIndex += 4;
                actualPos = BitConverter.ToInt32(replyBytes, cmdByteIndex);
                cmdByteIndex += 4;
                commandedPos = BitConverter.ToInt32(replyBytes, cmdByteIndex);
                cmdByteIndex += 4;
                errorFlag = BitConverter.ToBoolean(replyBytes, cmdByteIndex++);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// The current status of the drive
		/// </summary>
		/// <param name="doneFlag">Set True if the last motion command is completed</param>
		/// <param name="errorFlag">True if the last motion command ended in error or alignment was not successful</param>
		/// <param name="completionCount">Number of completed commands</param>
		/// <param name="actualPos">Current position in counts</param>
		/// <param name="commandedPos">Commanded position in counts</param>
		/// <param name="inputBits">Bits representing the current state of each input pin. Bit 0 lsb.</param>
		public void Status(out Boolean doneFlag, out Boolean errorFlag, out UInt16 completionCount, out Int32 actualPos, out Int32 commandedPos, out UInt16 inputBits)
		{
			try {
                byte[] cmdBytes = new byte[1];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_STATUS;
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
                // Reply layout is status(1), done(1), error(1), count UInt16(2), actual Int32(4),
                // commanded Int32(4) and inputs UInt16(2), 15 bytes in all. The field order here
                // must match the module exactly.
                if(replyBytes.Length < 15)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
				doneFlag = BitConverter.ToBoolean(replyBytes, cmdByteIndex++);
				errorFlag = BitConverter.ToBoolean(replyBytes, cmdByteIndex++);
                // The completion count is 16 bits, so it wraps from 65535 to 0. Compare counts
                // with that wrap in mind, or reset it with CompletionReset.
                completionCount = BitConverter.ToUInt16(replyBytes, cmdByteIndex);
                cmdByteIndex += 2;
                actualPos = BitConverter.ToInt32(replyBytes, cmdByteIndex);
                cmdByteIndex += 4;
                commandedPos = BitConverter.ToInt32(replyBytes, cmdByteIndex);
                cmdByteIndex += 4;
                inputBits = BitConverter.ToUInt16(replyBytes, cmdByteIndex);
                cmdByteIndex += 2;
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

    /// <summary>
    /// Gets the status of the configured stop condition after completion
    /// </summary>
    /// <param name="conditionV">Condition vector, if any, that incurred the stop</param>
    /// <param name="position">Position at the time of the stop</param>
    /// <remarks>
    /// The condition value combines multiple conditions sensed during Go execution including:
    ///    0x10000 = low speed input actuated
    ///    0x20000 = high speed input actuated
    /// Stop reasons for servo errors are 0. However, if the StopOn method was called first, then 
    /// the stop reasons for stop on conditions are valid.
    /// </remarks>
    public void StopReasonGet(out UInt32 conditionV, out Int32 position)
		{
			try {
                byte[] cmdBytes = new byte[1];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_STOP_REASON_GET;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				// Reply layout is status(1), condition UInt32(4) and position Int32(4), 9 bytes in
				// all.
				if(replyBytes.Length < 9)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
				conditionV = BitConverter.ToUInt32(replyBytes, cmdByteIndex);
                cmdByteIndex += 4;
                position = BitConverter.ToInt32(replyBytes, cmdByteIndex);
                cmdByteIndex += 4;
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Perform a coarse phase alignment of the motor
		/// </summary>
    /// <param name="method">The alignment method to use</param>
    /// <remarks>
    ///  Align Type
    ///   Normal alignment times, in order of least accurate to most:
    ///   SimpleAlign           ~.2s
    ///   SymmetricAlign        ~.2s
    ///   ProjectiveAlign       ~.3s
    /// </remarks>
		public void Align(AlignMethodType method)
		{
			try {
                byte[] cmdBytes = new byte[3];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_ALIGN;
                // The method is sent as a 2-byte value: Simple=0, Symmetric=1 and Projective=2.
                Array.Copy(BitConverter.GetBytes((UInt16)method), 0, cmdBytes, cmdByteIndex, 2);
                cmdByteIndex += 2;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

    /// <summary>
    /// Releases the drive stage brake, If you turn the brake off the for prolonged use (not recommended), 
    ///  it might be turned back on as necessary if motion commands are executed that require that the 
    ///  brake is off. To keep it off, Halt() the motion, then release the brake.
    /// </summary>
    /// <param name="on">Pass true to release the brake, false to engage it</param>
		public void BrakeReleaseSet(Boolean on)
		{
			try {
                byte[] cmdBytes = new byte[2];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_BRAKE_RELEASE_SET; //49
                Array.Copy(BitConverter.GetBytes(on), 0, cmdBytes, cmdByteIndex++, 1);
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

    /// <summary>
    /// Queues a blended parabolic motion that changes speed and ends at the specified position in the given amount of time
    /// </summary>
    /// <param name="targetPosition">Motor target position in counts</param>
    /// <param name="startVelocity">Motor velocity at start of movement</param>
    /// <param name="endVelocity">Motor velocity at end of movement</param>
    /// <param name="duration">Duration of motion in seconds</param>
    /// <remarks>
    ///  The movement duration is in seconds
    ///  Call the Go command to initiate movement
    ///  The command completion count increments upon completion of the move.
    /// </remarks>
		public void Blend(int targetPosition, float startVelocity, float endVelocity, float duration)
		{
			try {
                // Command layout is 1 command byte, target Int32(4) and three floats (4 each), 17
                // bytes in all.
                byte[] cmdBytes = new byte[17];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_BLEND;
                Array.Copy(BitConverter.GetBytes(targetPosition), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                Array.Copy(BitConverter.GetBytes(startVelocity), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                Array.Copy(BitConverter.GetBytes(endVelocity), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                Array.Copy(BitConverter.GetBytes(duration), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

    /// <summary>
    /// Sets the command completion count to 0.
    /// </summary>
    /// <remarks>
    /// When used with StopOn, this may be used to establish the baseline from which to measure 
    /// command execution completion for a non-blocking test routine.
    /// </remarks>
		public void CompletionReset()
		{
			try {
                byte[] cmdBytes = new byte[1];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_COMPLETION_RESET;
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

    /// <summary>
    /// Delays execution from the previous command until the specified time has elapsed
    /// </summary>
    /// <param name="seconds">Seconds to wait from end of last command</param>
    /// <remarks>
    /// If the delay is already satisified, the Delay() command has no effect.
    /// This method does not block in the module. Use StopOn() plus Status() to block 
    /// the controller until:
    ///  a) the motion completes (i.e. status encoder actual position has stabilized), OR
    ///  <br />             AND/OR
    ///  b) the stop condition is met OR
    ///  <br />             AND/OR
    ///  c) a stable stop has been detected or the motion has finished if no stop condition is chosen
    /// </remarks>
		public void Delay(float seconds)
		{
			try {
                byte[] cmdBytes = new byte[5];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_DELAY;
                Array.Copy(BitConverter.GetBytes(seconds), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Sets the drive stage mode
    /// </summary>
    /// <param name="mode">The mode to select</param>
    /// <remarks>
    /// Be aware that certain commands will override the drive mode set by this command. For example, calling the Go command with 
    /// a parametric blend motion from a PWM or DC motor mode will force the drive into open loop mode.
    /// </remarks>
		public void DriveModeSet(DriveModeType mode)
		{
			try {
                byte[] cmdBytes = new byte[3];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_DRIVE_MODE_SET;
                // The mode is sent as a 2-byte value matching the DriveModeType numbers.
                Array.Copy(BitConverter.GetBytes((UInt16)mode), 0, cmdBytes, cmdByteIndex, 2);
                cmdByteIndex += 2;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Commands open and closed loop force limits in new control mode
		/// </summary>
		/// <param name="closedLoop">Set to true for force in closed loop control, false for open loop</param>
		/// <param name="holdForce">The force produced by the motor while stopped</param>
		/// <param name="moveForce">The force produced by the motor while moving</param>
		/// <param name="duration">The duration over which to carry out the change</param>
    public void ForceRamp (Boolean closedLoop, float holdForce, float moveForce, float duration)
		{
			try {
                // Command layout is 1 command byte, loop flag(1) and three floats (4 each), 14
                // bytes in all.
                byte[] cmdBytes = new byte[14];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_FORCE_RAMP;
                // The loop flag takes a single byte, so the floats start at offset 2, not 5.
                Array.Copy(BitConverter.GetBytes(closedLoop), 0, cmdBytes, cmdByteIndex++, 1);
                Array.Copy(BitConverter.GetBytes(holdForce), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                Array.Copy(BitConverter.GetBytes(moveForce), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                Array.Copy(BitConverter.GetBytes(duration), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

    /// <summary>
    /// Changes the current encoder provisional zero position by subtracting the specified amount
    /// </summary>
    /// <param name="deltaPosition">Counts to subtract from the motor counting frame</param>
    /// <remarks>
    /// Can cause a discontinuity in servo following for a time. If used during motion, reference 
    /// points in the motion plan may be affected.
    /// Use the MotorPositionSet method when an absolute zero position adjustment is required.
    /// </remarks>
		public void MotorPositionAdjust(Int32 deltaPosition)
		{
			try {
                byte[] cmdBytes = new byte[5];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_MOTOR_POSITION_ADJUST;
                // A signed delta: negative values shift the frame the other way.
                Array.Copy(BitConverter.GetBytes(deltaPosition), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

    /// <summary>
    /// Changes the current encoder coordinate system by setting the value of the current encoder position
    /// </summary>
    /// <param name="position">Desired new motor position in counts</param>
    /// <remarks>
    /// Can cause a discontinuity in servo following for a time. If used during motion, reference 
    /// points in the motion plan may be affected.
    /// Use the MotorPositionAdjust method when a relative zero position adjustment is required.
    /// </remarks>
		public void MotorPositionSet(Int32 position)
		{
			try {
                byte[] cmdBytes = new byte[5];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_MOTOR_POSITION_SET;
                Array.Copy(BitConverter.GetBytes(position), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

    /// <summary>
    /// Queues an absolute parabolic motion to the specified position
    /// </summary>
    /// <param name="targetPosition">Motor target position in counts</param>
    /// <param name="startVelocity">Motor velocity at start of movement</param>
    /// <param name="endVelocity">Motor velocity at end of movement</param>
    /// <param name="maxVelocity">Maximum motor velocity during movement</param>
    /// <param name="maxAcceleration">Maximum acceleration/deceleration during movement</param>
    /// <remarks>
    /// The time it takes to turn on the motor is not compensated.
    /// Set any of the limits to 0 to specify that no limit is needed for the motion. 
    /// Set the end velocity to 0 to stop the motor at end of movement.
    /// Call the Go command to initiate movement. The command completion count increments upon 
    /// completion of the move or if the motion could not be completed.
    /// </remarks>
		public void MoveAbsolute(Int32 targetPosition, float startVelocity, float endVelocity, float maxVelocity, float maxAcceleration)
		{
			try {
                // Command layout is 1 command byte, target Int32(4) and four floats, 21 bytes in
                // all. A zero limit means no limit, according to the remarks.
                byte[] cmdBytes = new byte[21];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_MOVE_ABSV;
                Array.Copy(BitConverter.GetBytes(targetPosition), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                Array.Copy(BitConverter.GetBytes(startVelocity), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                Array.Copy(BitConverter.GetBytes(endVelocity), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                Array.Copy(BitConverter.GetBytes(maxVelocity), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                Array.Copy(BitConverter.GetBytes(maxAcceleration), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

    /// <summary>
    /// Queues a relative parabolic motion to the specified position
    /// </summary>
    /// <param name="deltaPosition">Distance relative to current position of next target</param>
    /// <param name="startVelocity">Motor velocity at start of movement</param>
    /// <param name="endVelocity">Motor velocity at end of movement</param>
    /// <param name="maxVelocity">Maximum motor velocity during movement</param>
    /// <param name="maxAcceleration">Maximum acceleration/deceleration during movement</param>
    /// <remarks>
    /// The time it takes to turn on the motor is not compensated.
    /// Set any of the limits to 0 to specify that no limit is needed for the motion. Set the end velocity 
    /// to 0 to stop the motor at end of movement.
    /// Call the Go command to initiate movement. The command completion count increments upon 
    /// completion of the move or if the motion could not be completed.
    /// </remarks>
		public void MoveRelative(Int32 deltaPosition, float startVelocity, float endVelocity, float maxVelocity, float maxAcceleration)
		{
			try {
                // Same 21-byte layout as MoveAbsolute, except the first field is a delta, not a
                // target.
                byte[] cmdBytes = new byte[21];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_MOVE_RELV;
                Array.Copy(BitConverter.GetBytes(deltaPosition), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                Array.Copy(BitConverter.GetBytes(startVelocity), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                Array.Copy(BitConverter.GetBytes(endVelocity), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                Array.Copy(BitConverter.GetBytes(maxVelocity), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                Array.Copy(BitConverter.GetBytes(maxAcceleration), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Sets the state of the output bits
		/// </summary>
		/// <param name="outMask">The bits to alter.</param>
		/// <param name="outBits">The new state of the output bits</param>
    /// <remarks>
    /// Only the bits indicated in the outMask are affected. To change the selected bits, the OutputsGet method may 
    /// be called first followed OutputsSet with the new state.
    /// </remarks>
		public void OutputsSet(UInt16 outMask, UInt16 outBits)
		{
			try {
                // Command layout is 1 command byte, mask(2) and bits(2). Only the masked bits
                // change on the module.
                byte[] cmdBytes = new byte[5];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_OUTPUTS_SET;
                Array.Copy(BitConverter.GetBytes(outMask), 0, cmdBytes, cmdByteIndex, 2);
                cmdByteIndex += 2;
                Array.Copy(BitConverter.GetBytes(outBits), 0, cmdBytes, cmdByteIndex, 2);
                cmdByteIndex += 2;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

    /// <summary>
    /// Sets the conditions for a stop in the coming motion command
    /// </summary>
    /// <param name="conditionMask">A bit mask of the conditions that are relevant for the stop</param>
    /// <param name="conditionMatch">The states that the masked state inputs must assume for the motion to stop</param>
    /// <param name="errorOnFinish">If true, the command ends in error if the motion completes without stopping</param>
    /// <param name="errorOnNotFinish">If true, the command ends in error if the motion does not complete</param>
    /// <remarks>
    /// The following values may be or'ed together in any combination. At least one condition should be selected before queueing a stop on motion command using 'Go'.
    /// 
    /// ConditionMask Flag:
    ///   HighSpeedHighInputMask   0x20000;   // Stop when high speed input enters position 1
    ///   LowSpeedLowInputMask     0x10000;   // Stop when low speed input enters position 1
    ///   LowSpeedHighInputMask    0x0000;    // Stop when low speed input enters position 0
    ///   
    ///   An Error Detected Mask (0x18000) (not an input!) is available to call 
    ///   attention to unacceptable following error conditions. Normally, a following error will 
    ///   cause a failure return to a motion command. However, if the StopOn method was called first, 
    ///   any following error or other problems with the move command will be masked until the 
    ///   next motion request. This may be used to wait for recognition of taking a mechanical 
    ///   stop with the motor.
    /// </remarks>
		public void StopOn(UInt32 conditionMask, UInt32 conditionMatch, Boolean errorOnFinish, Boolean errorOnNotFinish)
		{
			try {
                // Command layout is 1 command byte, mask(4), match(4) and two 1-byte flags, 11
                // bytes in all.
                byte[] cmdBytes = new byte[11];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_STOP_ON;
                Array.Copy(BitConverter.GetBytes(conditionMask), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                Array.Copy(BitConverter.GetBytes(conditionMatch), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                Array.Copy(BitConverter.GetBytes(errorOnFinish), 0, cmdBytes, cmdByteIndex++, 1);
                Array.Copy(BitConverter.GetBytes(errorOnNotFinish), 0, cmdBytes, cmdByteIndex++, 1);
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

    /// <summary>
    /// Delays execution until the motion has been initiated and stable and a command condition has been satisfied
    /// </summary>
    /// <param name="conditionMask">A bit mask of the conditions that are relevant for the stop</param>
    /// <param name="conditionMatch">The states that the masked state inputs must assume for the motion to stop</param>
    /// <remarks>
    /// The Wait command does not wait for motion or alignment to finish; only that the
    ///  1) configured command condition was met, or
    ///  2) the next Go, Align or Delay command occurs, or
    ///  3) if no stop on condition is set, until the motion has stabilized.
    /// </remarks>
		public void Wait(UInt32 conditionMask, UInt32 conditionMatch)
		{
			try {
                // Command layout is 1 command byte, mask(4) and match(4), 9 bytes in all.
                byte[] cmdBytes = new byte[9];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_WAIT;
                Array.Copy(BitConverter.GetBytes(conditionMask), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                Array.Copy(BitConverter.GetBytes(conditionMatch), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}
		#endregion
		#region Member functions, configuration

		/// <summary>
		/// Clears the configuration memory to default values
		/// </summary>
		public void ConfigDefault()
		{
			try {
             byte[] cmdBytes = new byte[1];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_CONFIGDEFAULT;
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Loads the EEPROM configuration memory to RAM memory
		/// </summary>
		public void ConfigLoad()
		{
			try {
                byte[] cmdBytes = new byte[1];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_CONFIGLOAD;
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Saves the configuration memory from RAM to the configuration EEPROM
		/// </summary>
		public void ConfigSave()
		{
			try {
                byte[] cmdBytes = new byte[1];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_CONFIGSAVE;
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

    /// <summary>
    /// Stop any current command, reset the command queue, clear errors and turn the drive off.
    /// </summary>
    /// <remarks>
    /// Reloads the configuration from flash.
    /// </remarks>
		public void Reset()
		{
			try {
                byte[] cmdBytes = new byte[1];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_RESET;
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Rewinds the configuration key iterator
		/// </summary>
		public void KeyRewind()
		{
			try {
                byte[] cmdBytes = new byte[1];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_KEYREWIND;
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Gets the currently active configuration key and advances the key iterator
		/// </summary>
		/// <param name="name">The active configuration key name. Blank if no keys remain.</param>
		///
    /// <remarks>
    /// Note that this method is a combined Get/Advance operation. This method takes the currently 
    /// pointed to key name and advances the iterator to the next key. If no keys remain, then a blank value is returned.
    /// 
    /// The firmware key iterator ignores reserved keys used for calibration constants. In addition, if an 
    /// optional firmware extension is configured, only keys relevant to the optional firmware are 
    /// reported and the count of keys is just the number of keys relevant to the optional firmware.
    /// </remarks>
    public void KeyGetNext(out String name)
		{
			try {
                byte[] cmdBytes = new byte[1];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_KEYGETNEXT;
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				// A blank name, meaning no key was returned, shows up as an empty string when the
				// first byte of the field is zero.
				if(replyBytes.Length < (1 + IdentifierLength))
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
				name = BytesToString(replyBytes, cmdByteIndex, IdentifierLength);
				cmdByteIndex += IdentifierLength;
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Get the configured consumer serial number
		/// </summary>
		/// <param name="serialNumber">A customer serial number</param>
		public void SerialNumberGet(out String serialNumber)
		{
			try {
                byte[] cmdBytes = new byte[1];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_SERIAL_GET;
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				if(replyBytes.Length < (1 + IdentifierLength))
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
				serialNumber = BytesToString(replyBytes, cmdByteIndex, IdentifierLength);
				cmdByteIndex += IdentifierLength;
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}

		}
		/// <summary>
		/// Set the configured consumer serial number
		/// 
		/// </summary>
		/// <param name="serialNumber">A customer serial number</param>
		/// <remarks>
		/// The serial number is saved in non-volatile memory. This method does not implicitly
		/// call the ConfigSave method to write the configuration memory to permanent storage.
		/// </remarks>
		public void SerialNumberSet(String serialNumber)
		{
			try {
                // Command layout is 1 command byte plus a 20-byte zero-padded serial field.
                byte[] cmdBytes = new byte[1 + IdentifierLength];
				int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_SERIAL_SET;
                // Serial numbers longer than 20 characters are cut to 20 with no error.
                StringToBytes(serialNumber, cmdBytes, cmdByteIndex, IdentifierLength);
				cmdByteIndex += IdentifierLength;
                byte[] replyBytes;
                messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Gets information about the current configuration setting
		/// 
		/// </summary>
		/// <param name="key">The name of the currently select configuration key to examine</param>
		/// <param name="isInt">True if the value associated with the key is an integer</param>
		/// <param name="minValue">The minimum value for this key</param>
		/// <param name="maxValue">The maximum value for this key</param>
		/// <remarks>
		/// Returns meta-information about configuration values
		/// </remarks>
		public void SettingInfo(String key, out Boolean isInt, out float minValue, out float maxValue)
		{
			try {
                byte[] cmdBytes = new byte[1 + IdentifierLength];
				int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_SETTING_INFO;
                // Keys are cut to 20 characters, so two keys that share their first 20 characters
                // reach the module as the same key.
                StringToBytes(key, cmdBytes, cmdByteIndex, IdentifierLength);
				cmdByteIndex += IdentifierLength;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				// Reply layout is status(1), isInt(1), min float(4) and max float(4), 10 bytes in
				// all.
				if(replyBytes.Length < 10)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
				// BitConverter.ToBoolean treats any nonzero byte as true.
				isInt = BitConverter.ToBoolean(replyBytes, cmdByteIndex++);
				minValue = BitConverter.ToSingle(replyBytes, cmdByteIndex);
                cmdByteIndex += 4;
                maxValue = BitConverter.ToSingle(replyBytes, cmdByteIndex);
                cmdByteIndex += 4;
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Gets the currently select configuration setting
		/// 
		/// </summary>
		/// <param name="key">The name of the currently select configuration key to examine</param>
		/// <param name="value">The current value of the configuration item</param>
		public void SettingGet(String key, out float  value)
		{
			try {
                // Command layout is 1 command byte plus a 20-byte key. The reply is status(1) plus
                // a float(4).
                byte[] cmdBytes = new byte[1 + IdentifierLength];
				int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_SETTING_GET;
                StringToBytes(key, cmdBytes, cmdByteIndex, IdentifierLength);
				cmdByteIndex += IdentifierLength;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				if(replyBytes.Length < 5)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
				value = BitConverter.ToSingle(replyBytes, cmdByteIndex);
                cmdByteIndex += 4;
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Sets the currently select configuration setting
		/// 
		/// </summary>
		/// <param name="key">The name of the currently select configuration key to examine</param>
		/// <param name="value">The new value for the configuration item</param>
		public void SettingSet(String key, float  value)
		{
			try {
                // Command layout is 1 command byte, a 20-byte key and a 4-byte float, 25 bytes in
                // all.
                byte[] cmdBytes = new byte[1 + IdentifierLength + 4];
				int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_SETTING_SET;
                StringToBytes(key, cmdBytes, cmdByteIndex, IdentifierLength);
				cmdByteIndex += IdentifierLength;
                Array.Copy(BitConverter.GetBytes(value), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}
		#endregion
		#region Member functions, EEPROM

		/// <summary>
		/// Flushes any queued operations to EEPROM memory
		/// 
		/// </summary>
		public void EEFlush()
		{
			try {
                byte[] cmdBytes = new byte[1];
				int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_EE_FLUSH;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Gets information about the configuration EEPROM memory
		/// 
		/// </summary>
		/// <param name="length">Length in bytes of the current configuration EEPROM</param>
		/// <param name="pos">Current position in the configuration EEPROM</param>
		public void EEInfo(out Int32 length, out Int32 pos)
		{
			try {
                byte[] cmdBytes = new byte[1];
				int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_EE_INFO;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				// Reply layout is status(1), length Int32(4) and position Int32(4), 9 bytes in
				// all.
				if(replyBytes.Length < 9)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
				length = BitConverter.ToInt32(replyBytes, cmdByteIndex);
                cmdByteIndex += 4;
                pos = BitConverter.ToInt32(replyBytes, cmdByteIndex);
                cmdByteIndex += 4;
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Reads configuration EEPROM data at EEINFO:pos
		/// 
		/// </summary>
		/// <param name="len">Number of bytes to read</param>
		/// <param name="data">Data read from the EEPROM</param>
    public void EERead(UInt16 len, out Byte[] data)
		{
			try {
                // Only the 2-byte length is sent. The module reads from its own current position,
                // set by EESeek.
                byte[] cmdBytes = new byte[3];
				int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_EE_READ;
                Array.Copy(BitConverter.GetBytes(len), 0, cmdBytes, cmdByteIndex, 2);
                cmdByteIndex += 2;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				// The reply must carry a full 32-byte block after the status byte, whatever len
				// requested.
				if(replyBytes.Length < (1 + ByteArrayLength))
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
				// The returned array is always 32 bytes long. Only the first len bytes are
				// meaningful as a result of the request.
				data = new byte [ByteArrayLength];
                Array.Copy(replyBytes, cmdByteIndex, data, 0, ByteArrayLength);
				cmdByteIndex += ByteArrayLength;
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Seeks to the indicated position in the data EEPROM
		/// 
		/// </summary>
		/// <param name="pos">Position to seek</param>
    public void EESeek(Int32 pos)
		{
			try {
                byte[] cmdBytes = new byte[5];
				int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_EE_SEEK;
                // Sets the position that later EERead and EEWrite calls use.
                Array.Copy(BitConverter.GetBytes(pos), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}
    /// <summary>
    /// Writes len bytes to data EEPROM at EEINFO:pos
    /// 
    /// </summary>
    /// <param name="len">Byte quantity to write</param>
    /// <param name="data">Data to be written to the EEPROM</param>
		public void EEWrite(UInt16 len, Byte[] data)
		{
			try {
                // Command layout is 1 command byte, a 2-byte len and then a full 32-byte block, 35
                // bytes in all.
                byte[] cmdBytes = new byte[3 + ByteArrayLength];
				int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_EE_WRITE;
                Array.Copy(BitConverter.GetBytes(len), 0, cmdBytes, cmdByteIndex, 2);
			    cmdByteIndex += 2;
                // data must have at least 32 elements, or Array.Copy throws ArgumentException
                // before anything is sent. Only 32 bytes are copied even when data is longer.
                Array.Copy(data, 0, cmdBytes, cmdByteIndex, ByteArrayLength);
                cmdByteIndex += ByteArrayLength;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Burn new firmware into EEPROM
		/// 
		/// </summary>
		/// <param name="magic">Cookie value for verifying the firmware image is intended for this module. A magic cookie value of 0xc90fdaa2 is required</param>
		public void FirmwareBurn(UInt32 magic)
		{
			try {
                byte[] cmdBytes = new byte[5];
				int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_FIRMWARE_BURN;
                // The module checks this value before it burns firmware; FirmwareBurnMagic holds
                // the expected constant.
                Array.Copy(BitConverter.GetBytes(magic), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

    #endregion
    #region Member functions, alignment

    /// <summary>
    /// Aligns the motor on a captured index pulse
    /// </summary>
		public void AlignmentCaptureStart ()
		{
			try {
        byte[] cmdBytes = new byte[1];
				int cmdByteIndex = 0;
        cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_ALIGN_CAPTURE_START;
        byte[] replyBytes;
        messageTransport.Transaction(Address, cmdBytes, out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}


    /// <summary>
    /// Starts a process which may optionally look for an index pulse, and then may start 
    /// an alignment process if the motor is not aligned already.
    /// </summary>
    /// <param name="deltaPosition">Amount in counts to move motor</param>
    /// <remarks>
    /// Applies the same motion profile as used in the Go method.
    /// </remarks>
    public void Bump (Int32 deltaPosition)
		{
			try {
                byte[] cmdBytes = new byte[5];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_BUMP;
                Array.Copy(BitConverter.GetBytes(deltaPosition), 0, cmdBytes, cmdByteIndex, 4);
                cmdByteIndex += 4;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}

    #endregion
    #region Member functions, special

    /// <summary>
    /// Holds the motor in DCMotor mode using the given 16-bit drive level
    /// </summary>
    /// <param name="driveLevel">Starting drive level</param>
    /// <remarks>
    /// The DC Motor Level Command (command 113) engages the DCMotor drive mode if needed and then 
    ///  establishes the given level as an initial value. The maximum value is 32 767, which provides 
    ///  a 15 bit unsigned magnitude. Requesting negative numbers has the effect of reversing the 
    ///  polarity of the drive if hardware supports it.
    /// </remarks>
		public void DCMotorLevelSet (short driveLevel)
		{
			try {
                byte[] cmdBytes = new byte[3];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_DC_MOTOR_LEVEL_SET;
                // A short is sent as 16-bit two's complement, so -1 goes out as 0xFFFF. Negative
                // values request reversed polarity, according to the remarks.
                Array.Copy(BitConverter.GetBytes(driveLevel), 0, cmdBytes, cmdByteIndex, 2);
                cmdByteIndex += 2;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}


    /// <summary>
    /// Execute a diagnostic routine
    /// </summary>
    /// <param name="a1">Argument 1</param>
    /// <param name="a2">Argument 2</param>
    /// <param name="a3">Argument 3</param>
    /// <param name="a4">Argument 4</param>
    /// <param name="r1">Result 1</param>
    /// <param name="r2">Result 2</param>
    /// <param name="r3">Result 3</param>
    /// <param name="r4">Result 4</param>
    /// <remarks>
    /// Reserved for module test
    /// </remarks>
    public void Diag (Int16 a1, Int16 a2, Int16 a3, Int16 a4, out Int16 r1, out Int16 r2, out Int16 r3, out Int16 r4)
		{
			try {
                // Command layout is 1 command byte plus four Int16 values, 9 bytes in all.
                byte[] cmdBytes = new byte[9];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_DIAG;
                Array.Copy(BitConverter.GetBytes(a1), 0, cmdBytes, cmdByteIndex, 2);
                cmdByteIndex += 2;
                Array.Copy(BitConverter.GetBytes(a2), 0, cmdBytes, cmdByteIndex, 2);
                cmdByteIndex += 2;
                Array.Copy(BitConverter.GetBytes(a3), 0, cmdBytes, cmdByteIndex, 2);
                cmdByteIndex += 2;
                Array.Copy(BitConverter.GetBytes(a4), 0, cmdBytes, cmdByteIndex, 2);
                cmdByteIndex += 2;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				// Reply layout is status(1) plus four Int16 values, 9 bytes in all.
				if(replyBytes.Length < 9)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
                r1 = BitConverter.ToInt16(replyBytes, cmdByteIndex);
                cmdByteIndex += 2;
                r2 = BitConverter.ToInt16(replyBytes, cmdByteIndex);
                cmdByteIndex += 2;
                r3 = BitConverter.ToInt16(replyBytes, cmdByteIndex);
                cmdByteIndex += 2;
                r4 = BitConverter.ToInt16(replyBytes, cmdByteIndex);
                cmdByteIndex += 2;
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}


    /// <summary>
    /// Select a low power PWM signal
    /// </summary>
    /// <param name="driveLevel">Drive voltage level, pulse width is proportional to ( driveLevel / 32768 )</param>
    /// <param name="phase">Phase offset for the low power PWM wave. Power = 0 if phase == PWM counter value.</param>
    /// <remarks>
    /// The low power PWM waveform may be used for low-cost functions such as implementing bulb 
    /// brightness controls.
    /// Valid on PWM capable Thermotor Modules only
    /// </remarks>
    public void PWMLevelPhaseSet(UInt16 driveLevel, UInt16 phase)
		{
			try {
                // Command layout is 1 command byte, level(2) and phase(2). The level is unsigned
                // here, unlike DCMotorLevelSet.
                byte[] cmdBytes = new byte[5];
                int cmdByteIndex = 0;
                cmdBytes[cmdByteIndex++] = (byte)CommandCode.TM_PWM_LP_SET;
                Array.Copy(BitConverter.GetBytes(driveLevel), 0, cmdBytes, cmdByteIndex, 2);
                cmdByteIndex += 2;
                Array.Copy(BitConverter.GetBytes(phase), 0, cmdBytes, cmdByteIndex, 2);
                cmdByteIndex += 2;
                byte[] replyBytes;
                messageTransport.Transaction(Address,cmdBytes,out replyBytes);
				if(replyBytes.Length < 1)
				{
					HandleResultCode((byte)ModuleErrorCodes.ShortCommandPacket);
				}
				cmdByteIndex = 0;

				HandleResultCode(replyBytes[cmdByteIndex++]);
			}
			catch(TransportLayerException)
			{
				// Only rethrow transport layer exceptions from here,
				// because the transport layer exception will have the error conditions
				// Otherwise we lose that info.
				throw;
			}
			catch(System.Exception)
			{
				throw;
			}
		}
    #endregion
    #endregion
    #region Attributes
    /// <summary>
    /// Align method types
    /// </summary>
    public enum AlignMethodType
    {
      /// <summary>
      /// use Simple() algorithm to prealign the motor, the quickest prealign
      /// </summary>
      Simple = 0,
      /// <summary>
      /// use Symmetric() to prealign the motor with somewhat better 
      /// accuracy, but doesn't check for impending overflows before aligning
      /// </summary>
      Symmetric = 1,
      /// <summary>
      /// use Projective() to prealign the motor, and then look for 
      /// overflow beyond index pulse Pos
      /// </summary>
      Projective = 2

    };

		#endregion

		#region Member data
		/// <summary>
		/// Fixed width of every text field on the wire: identifiers, option lists, build stamps,
		/// key names and serial numbers. Text is cut to this many bytes when sent, and reads stop
		/// at this many characters.
		/// </summary>
		public const int IdentifierLength = 20;
		/// <summary>
		/// Fixed size of every EEPROM data block. EERead always copies this many bytes and EEWrite
		/// always sends this many, whatever len says.
		/// </summary>
		public const int ByteArrayLength = 32;
		/// <summary>
		/// Value FirmwareBurn must pass; compare with the param text on that method.
		/// </summary>
		public const uint FirmwareBurnMagic = 0xc90fdaa2;
		/// <summary>
		/// Neither constructor applies this address. Address stays 0 until it is set.
		/// </summary>
		public const ulong DefaultModuleAddress = 126;

		private ITransportLayer messageTransport;
		private ulong address;

        /// <summary>
        /// These numbers are the command bytes the module expects on the wire. They are not in
        /// numeric order, so never renumber or sort them. Each value is cast to a single byte, so
        /// every code must stay within 0..255.
        /// </summary>
        private enum CommandCode
        {
            TM_ID = 0,				///<  identifier          --      id[MAX_ID_LEN]
            TM_OPTIONS = 3,			///<  optional firmware   --      opt[MAX_ID_LEN]
            TM_PROTO = 1,			///<  protocol revision   --      proto, min_proto
            TM_VERSION = 2,			///<  version information --      major, minor, build[MAX_ID_LEN]
            TM_GO = 8,				///<  initiate motion     --      flag_vector
            TM_HALT = 9,			///<  stop motion         --      quickly
            TM_USER_FLAGS_GET = 10,	///<  read control flags  --      flag_vector
            TM_USER_FLAGS_SET = 11,	///<  modify control flags -- bit_mask, new_flag_vedtor
            TM_WATCHDOG_SET = 12,	///<  setup watchdog      --      seconds
            
            TM_ERROR_CLEAR = 16,	///<  clear saved error   --      (void)
            TM_ERROR_GET = 17,		///<  fetch the last err  --      error_code
            
            /// <summary>
            /// Requests five float limits and replies with t and four clipped values, each 4 bytes.
            /// </summary>
            TM_PLANP = 28,			///<  compute a motion    --      start_value, end_value, limits...
                                    ///<                             t, start, end, max_value, max_acceleration
            
            TM_ALIGNMENT_STATE_GET = 41,///<  read alignment state --   alignment_state			//Note, this deviates from C++ version					
            
            TM_BRAKE_RELEASE_GET = 32,	///<  read brake state   --      state
            TM_DRIVE_MODE_GET = 33,	///<  read drive state    --      mode
            TM_FORCE_GET = 34,		///<  get motor force     --      closed_loop, hold_force, move_force
            TM_INDEX_POSITION_GET = 35,	///<  read index position --      index_position
            TM_MOTOR_STATE = 36,	///<  read motor state    --      cnt_per_sec, coil_I, coil_E, temperature
            TM_OUTPUTS_GET = 37,	///<  read outputs state	-- 	out_bits
            TM_SERVO_STATE = 38,	///<  read servo state    --      tick_count, actual_pos, commanded_pos, error_flag
            TM_STATUS = 39,			///<  motor drive status  --      cmpl_flag, error_flag, cmpl_count, input_bits
            TM_STOP_REASON_GET = 40,///<  last motion stopper --      condition_vector, position			//Note, this deviates from C++ version			
            
            TM_ALIGN = 48,			///<  align motor phase   --      motion_vector		
            TM_BRAKE_RELEASE_SET = 49,	///<  release brake    --      state	
            TM_BLEND = 66,			///<  parabolic blend     --      targetpos

            TM_COMPLETION_RESET = 50,///<  reset cmpl count    --      (void)
            TM_DELAY = 51,				///<  delayed start      --      factor
            TM_DRIVE_MODE_SET = 52,	///<  set drive mode      --      mode
            TM_FORCE_RAMP = 53,		///<  set force level     --      closed_loop, hold_force, move_force, duration
            TM_MOTOR_POSITION_ADJUST = 54,	///<  shift param pos	-- delta
            TM_MOTOR_POSITION_SET = 55,	///<  set param pos      --      POS
            TM_MOVE_ABSV = 64,		///<  planned abs move    --      targetpos...maxv, maxa
            TM_MOVE_RELV = 65,		///<  planned rel move    --      dpos...maxv, maxa
            TM_OUTPUTS_SET = 60,	///<  set outputs			-- 	out_mask, out_bits

            TM_STOP_ON = 61,		///<  configure stopper   --      condition_mask, condition_match
            TM_WAIT = 62,			///<  wait for stop       --      condition_mask, condition_match

            TM_CONFIGDEFAULT = 80,	///< set config to default values
            TM_CONFIGLOAD = 81,		///< load configuration from EEPROM
            TM_CONFIGSAVE = 82,		///< save configuration to EEPROM
            TM_RESET = 83,			///< reset the module

            TM_KEYREWIND = 88,		///<  reset config key getter --  void
            TM_KEYGETNEXT = 89,		///<  get next config key      --  key

            TM_SERIAL_GET = 93,		///<  read platform serial #   --  serial_number
            TM_SERIAL_SET = 94,		///<  set platform serial #    --  serial_number

            TM_SETTING_INFO = 90,	///< min and max values for this item
            TM_SETTING_GET = 91,	///< value for current item
            TM_SETTING_SET = 92,	///< value for a new configuration item

            TM_EE_FLUSH = 96,		///<  do all queued operations  --  void
            TM_EE_INFO = 97,		///<  read configuration info   --  length, pos
            TM_EE_READ = 98,		///<  read configuration data   --  length, pos, data[]
            TM_EE_SEEK = 99,		///<  seek in configuration     --  pos
            TM_EE_WRITE = 100,		///<  write configuration data  --  length, pos, data[]

            TM_FIRMWARE_BURN = 101,		///< firmware update

            TM_ALIGN_CAPTURE_START = 118,	///<  start alignment on index pulse
            TM_BUMP = 112,			///<  initiate position bump move
            TM_DC_MOTOR_LEVEL_SET = 113,	///< set drive level and mode

            TM_DIAG = 114,			///<  diagnostic          --      a1..a4
            TM_PWM_LP_SET = 117,	///<  set low power PWM   --      drive, phase
        };
		#endregion
    }
}
