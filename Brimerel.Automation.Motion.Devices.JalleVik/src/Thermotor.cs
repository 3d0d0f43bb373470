using System;

namespace Brimerel.Automation.Motion.Devices.JalleVik
{
    /// <summary>
    /// the Thermotor class
    /// </summary>
    public class Thermotor
    {
        /// <summary>
        /// Identifier Length
        /// </summary>
        public const int IdentifierLength = 20;

        /// <summary>
        /// ByteArrayLength
        /// </summary>
        public const int ByteArrayLength = 32;

        /// <summary>
        /// Drive Mode type enumeration
        /// Values are used in getting and setting the DriveMode
        /// </summary>
        /// <remarks>   
        /// <code> 
        /// Off                  // Drive off; motor free
        /// PWM                   // Open loop, sinewave commutation at fixed angle
        ///                       //   and fixed level
        /// OpenLoop             // Open loop commutateion, differing levels for
        ///                       //   moving and holding (hold may be 0)
        /// DCMotor              // Drive level is raw PWM for DC motor
        /// ClosedLoop           // Closed loop commutation, differing levels for
        ///                       //   moving and holding (hold may be 0)
        /// </code>
        /// </remarks>
        public enum DriveModeType
        {
            /// <summary>
            /// Sent as a 16-bit field by DriveModeSet() and read back the same way by
            /// DriveModeGet(); a value outside 0 to 4 from the module still casts to this type
            /// without error.
            /// </summary>
            Off = 0,         ///< Drive off; motor free
            PWM = 1,         ///< Open loop, sinewave commutation at fixed angle
                             ///<   and fixed level
            OpenLoop = 2,    ///< Open loop commutateion, differing levels for
                             ///<   moving and holding (hold may be 0)
            DCMotor = 3,     ///< Drive level is raw PWM for DC motor
            ClosedLoop = 4   ///< Closed loop commutation, differing levels for
                             ///<   moving and holding (hold may be 0)
        }

        /// <summary>
        /// Alignment type to use in Align() command
        /// </summary>
        /// <remarks>   
        /// <code> 
        /// Simple
        /// Symmetric
        /// Projective
        /// </code>
        /// </remarks>
        public enum AlignMethodType
        {
            /// <summary>
            /// Members take implicit values 0, 1 and 2, and Align() sends the value as a 16-bit
            /// number, so inserting or reordering members here changes what goes out to the module.
            /// </summary>
            Simple,         
            Symmetric,      
            Projective      
        }

        /// <summary>
        /// Current alignment state
        /// Run time status that is queried by TM_ALIGNMENT_STATE_GET
        /// </summary>
        /// <remarks>   
        /// <code> 
        /// NotAligned
        /// CoarseAligned
        /// Aligned
        /// </code>
        /// </remarks>
        public enum AlignmentType
        {
            /// <summary>
            /// Read as a 16-bit value by AlignmentStateGet(); an unlisted value from the module is
            /// kept as a plain number, not rejected.
            /// </summary>
            NotAligned = 0,   
            CoarseAligned = 1,  
            Aligned = 2      
        }


        /// <summary>
        /// Error code values as defined in ModuleErrorCodes enumeration.
        /// The codes are the values in the result field of all commands
        /// </summary>
        /// <remarks>   
        /// These error codes are not the property error codes associtaed with exceptions thrown 
        /// by the driver. This is the value contained in the result of a command set to the thermotor
        /// To obtain the property error codes, at the detector level use a try -catch mechanism to check 
        /// if the command was sucuesfful, the thrown exception contains the property error code
        /// <code> 
        /// // The following errors are typically asynchronous; they occur within the
        /// // context of an ongoing operation and are reported via the status and/or error
        /// // commands.  A server module MAY return these as synchronous errors on
        /// // commands which are illegal to use while an error is in progress.
        /// TM_ERROR_MOVING             49          // Device failed to follow commanded trajectory
        /// TM_ERROR_HOLDING            50          // Position error while attempting to hold position
        /// TM_ERROR_DRV_OVERTEMP       51          // Mtor driver temperature exceeded
        /// TM_ERROR_MTR_OVERTEMP       52          // Motor winding temperature exceeded
        /// TM_ERROR_ENC_PSU            53          // Failure of encoder power supply
        /// TM_ERROR_DRV_UVOLT          54          // Driver power supply dropped below safe level
        /// TM_ERR_DRV_OVOLT            55          // Driver power supply exceeded safe level
        /// TM_ERR_MTR_TEMP             56          // Failed to read sensible motor temperature
        /// TM_ERR_COM_WATCHDOG         57          // Communications watchdog tripped
        /// 
        /// // The following are related to the align command; in particular, they indicate
        /// // problems encountered while attempting coarse calibration of the motor.
        /// TM_ERR_BAD_ALIGN_MOTION     64          // Shaft did not move as expected
        /// TM_ERR_BAD_ALIGN_MEAS       65          // Inconsistent measurements made
        ///
        /// 
        /// // The following error codes denote parameters or constraints specific to the
        /// // stopON() command.
        /// TM_ERR_ILLEGAL_STOP_ON      66          // Cannot use stopON to stop this cmd
        /// TM_ERR_REQUIRES_STOP_ON     67          // This command must be preceeded by stopON
        /// TM_ERR_STOP_CONDITION_NOTMEET 68        // Expected stop condition did not occur
        /// TM_ERR_STOP_CONDITION_MET   69          // The sought after stop condition happened
        /// 
        /// // The following errors occur on the module boot-up; if present at that time,
        /// // they indicate on-board problems that must be repaired before normal operation
        /// // is possible.
        /// TM_ERR_NO_EEPROM            112         // Cannot access the EEPROM
        /// TM_ERR_NO_CONFIG_DATA       113         // No config data company the config EEPROM
        /// TM_ERR_EE_EOM               114         // EEPROM end of media condition encountered
        /// TM_ERR_RESET_BY_WATCHDOG    125         // The hardware watchdog timer has reset the module
        /// TM_ERR_FATAL                126         // An internal mulfunction has been detected
        /// TM_ERR_FRINKED              127         // The device has been taken over by emissaries
        /// </code>
        /// </remarks>
        public enum ModuleErrorCodes
        {
            /// <summary>
            /// Each value is the raw result byte at offset 0 of a reply, so values must stay within
            /// 0 to 255. HandleResultCode treats anything but 0 as failure. ShortResultPacket (18)
            /// is also raised by this class when a reply is shorter than its command expects, so
            /// that code can come from either the module or the local length checks.
            /// </summary>
            Success               =   0,
            TransportIO           =   1,
            TransportTxIO         =   2,
            TransportRxIO         =   3,
            TimedOut              =   4,
            Checksum              =   5,
            Sequence              =   6,
            UnknownCommand        =  16,
            ShortCommandPacket    =  17,
            ShortResultPacket     =  18,
            Unimplemented         =  32,
            InvalidArg            =  33,
            NoKey                 =  34,
            NotAligned            =  35,
            WrongDriveMode        =  36,
            QueueFull             =  37,
            ErrorInProgress       =  38,
            InMotion              =  39,
            NoIndexCapture        =  40,
            NotPossible           =  41,
            AlreadyCalibrated     =  42,
            ModelNumberNotPersonalityNumber = 43,
            Command               =  44,
            AddressGroupSpam      =  45,
            InvalidAlignmentGroup =  46,
            MovingError = 49,         ///< Device failed to follow commanded trajectory
            HoldingError = 50,         ///< Position error while attempting to hold position
            DriverOvertemperature = 51,         ///< Motor driver temperature exceeded
            MotorOvertemperature = 52,         ///< Motor winding temperature exceeded
            EncoderPSUfailure = 53,         ///< Failure of encoder power supply
            DriveUndervoltage = 54,         ///< Driver power supply dropped below safe level
            DriveOvervoltage = 55,         ///< Driver power supply exceeded safe level
            MotorTempSensorFail = 56,         ///< Failed to read sensible motor temperature
            CommWatchdogTrip = 57,         ///< Communications watchdog tripped
            FaultShutdown = 58,         ///< Drive shut down by a fault
            PositionFaultShutdown = 59,         ///< Drive shut down by a position fault
            CurrentFaultShutdown = 60,         ///< Drive shut down by a current fault
            PowerDown = 61,         ///< Module powered down
            MotorPowerDown = 62,         ///< Motor power removed
            BadAlignMotion = 64,         ///< Shaft did not move as expected
            BadAlignMeasurement = 65,         ///< Inconsistent measurements made
            IllegalStopOn = 66,         ///< Cannot use stopON to stop this cmd
            RequiresStopOn = 67,         ///< This command must be preceeded by stopON
            StopConditionNotMet = 68,         ///< Expected stop condition did not occur
            StopConditionMet = 69,         ///< The sought after stop condition happened
            NoEEPROM = 112,        ///< Cannot access the EEPROM
            NoConfigData = 113,        ///< No config data company the config EEPROM
            EEPROMEndOfMedia = 114,        ///< EEPROM end of media condition encountered
            ResetByWatchdog = 125,        ///< The hardware watchdog timer has reset the module
            Fatal = 126,        ///< An internal mulfunction has been detected
            Frinked = 127,        ///< The device has been taken over by emissaries
            MDL_ERROR_MotionErrorBase = 128        ///< Base of the motion errors; add a ModuleError_Motion value
        }

        /// <summary>
        /// Motion error offsets, added to ModuleErrorCodes.MDL_ERROR_MotionErrorBase to give the
        /// module error code. Constants rather than an enum, so the sum stays a ModuleErrorCodes.
        /// </summary>
        public static class ModuleError_Motion
        {
            public const int PositiveLimit = 1;
            public const int NegativeLimit = 2;
            public const int SoftPositiveLimit = 3;
            public const int SoftNegativeLimit = 4;
            public const int LowerMargin = 5;
            public const int UpperMargin = 6;
            public const int SpeedFollowingError = 7;
            public const int HWPositiveLimit = 8;
            public const int HWNegativeLimit = 9;
            public const int PowerDisable = 10;
            public const int ControlError = 11;
        }

        /// <summary>
        /// Command codes sent as the first byte of every command packet
        /// </summary>
        private enum CommandCode
        {
            /// <summary>
            /// Each value is the first byte of a command packet; members are not listed in numeric
            /// order, which is harmless, but the numbers themselves must not change. Every value
            /// fits in one byte, the highest being 127.
            /// </summary>
            TM_ID = 0,
            TM_OPTIONS = 3,
            TM_PROTO = 1,
            TM_VERSION = 2,
            TM_GO = 8,
            TM_HALT = 9,
            TM_USER_FLAGS_GET = 10,
            TM_USER_FLAGS_SET = 11,
            TM_WATCHDOG_SET = 12,
            TM_ERROR_CLEAR = 16,
            TM_ERROR_GET = 17,
            TM_PLANP = 28,
            TM_ALIGNMENT_STATE_GET = 41,
            TM_BRAKE_RELEASE_GET = 32,
            TM_DRIVE_MODE_GET = 33,
            TM_FORCE_GET = 34,
            TM_INDEX_POSITION_GET = 35,
            TM_MOTOR_STATE = 36,
            TM_OUTPUTS_GET = 37,
            TM_SERVO_STATE = 38,
            TM_STATUS = 39,
            TM_STOP_REASON_GET = 40,
            TM_ALIGN = 48,
            TM_BRAKE_RELEASE_SET = 49,
            TM_BLEND = 66,
            TM_COMPLETION_RESET = 50,
            TM_DELAY = 51,
            TM_DRIVE_MODE_SET = 52,
            TM_FORCE_RAMP = 53,
            TM_MOTOR_POSITION_ADJUST = 54,
            TM_MOTOR_POSITION_SET = 55,
            TM_MOVE_ABSV = 64,
            TM_MOVE_RELV = 65,
            TM_OUTPUTS_SET = 60,
            TM_STOP_ON = 61,
            TM_WAIT = 62,
            TM_CONFIGDEFAULT = 80,
            TM_CONFIGLOAD = 81,
            TM_CONFIGSAVE = 82,
            TM_RESET = 83,
            TM_ENUMERATE_MODE = 85,
            TM_PRID_PROBE = 86,
            TM_PRID_ADDRESS = 87,
            TG_BOOTLOADER = 127,
            TM_KEYREWIND = 88,
            TM_KEYGETNEXT = 89,
            TM_SERIAL_GET = 93,
            TM_SERIAL_SET = 94,
            TM_SETTING_INFO = 90,
            TM_SETTING_GET = 91,
            TM_SETTING_SET = 92,
            TM_EE_FLUSH = 96,
            TM_EE_INFO = 97,
            TM_EE_READ = 98,
            TM_EE_SEEK = 99,
            TM_EE_WRITE = 100,
            TM_FIRMWARE_BURN = 101,
            TM_ALIGN_CAPTURE_START = 118,
            TM_BUMP = 112,
            TM_DC_MOTOR_LEVEL_SET = 113,
            TM_DIAG = 114,
            TM_PWM_LP_SET = 117
        }

        ///
        /// Used by Boot Loader
        ///
        public const uint FirmwareBurnMagic = 0xC90FDAA2;
        /// <summary>
        /// Not applied by this class; Address changes only through its setter.
        /// </summary>
        public const ulong DefaultModuleAddress = 0x7E;

        /// <summary>
        /// Converts a byte array to a ASCII string
        /// </summary>
        /// <param name="buffer"> array of bytes</param>
        /// <param name="offset">byte buffer offset</param>
        /// <param name="maxLength">maximum string length</param>
        /// <returns>The ASCII string</returns>
        private static string BytesToString(byte[] buffer, int offset, int maxLength)
        {
            // Each byte maps straight to char 0 to 255 with no encoding step. The loop stops at
            // the first zero byte or after maxLength chars, whichever comes first, so a field with
            // no zero byte yields exactly maxLength chars. buffer[offset] is read before the loop
            // knows the length, so buffer must hold maxLength bytes from offset or a zero byte
            // earlier. Example: bytes 'M','1',0 with maxLength 20 give "M1".
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            while (s.Length < maxLength && buffer[offset] != 0)
            {
                s.Append((char)buffer[offset]);
                ++offset;
            }
            return s.ToString();
        }

        /// <summary>
        /// Converts a ASCII string to a byte array
        /// </summary>
        /// <param name="s"> String to be converted </param>
        /// <param name="buffer">Array of bytes</param>
        /// <param name="offset">Offset within the byte buffer</param>
        /// <param name="maxLength">maximum string length</param>
        private static void StringToBytes(string s, byte[] buffer, int offset, int maxLength)
        {
            // Longer strings are cut to maxLength with no error; a null s throws before anything
            // is written.
            int actualLength = s.Length;
            if (actualLength > maxLength)
                actualLength = maxLength;
            for (int i = 0; i < actualLength; ++i)
                buffer[offset + i] = (byte)s[i];
            // fill the remaining space with zeroes
            for (int i = actualLength; i < maxLength; ++i)
                buffer[offset + i] = 0;
        }

        /// <summary>
        /// Checks that the result argument of a command indicates
        /// success.  Throws a ThermotorException if not.
        /// </summary>
        /// <param name="result"> the result code from the command </param> 
        private static void HandleResultCode(byte result)
        {
            // Any byte casts to the enum whether it names a member or not; an unnamed non-zero
            // value still throws, with the text "Unknown ModuleErrorCode.".
            ModuleErrorCodes code = (ModuleErrorCodes)result;
            if (code != ModuleErrorCodes.Success)
            {
                var exception = new ThermotorException(ModuleErrorCodesToString(code));
                // The raw byte goes on the exception so callers can test the exact code, including
                // values the enum does not name.
                exception.ModuleErrorCode = result;
                throw exception;
            }
        }

        /// <summary>
        /// Initializes a new instance of the Thermotor class.
        /// </summary>
        public Thermotor()
        {

        }

        /// <summary>
        /// Initializes a new instance of the Thermotor class using the specified 
        /// transport layer.
        /// </summary>
        /// <param name="messageTransport">the transport layer to be used</param>
        public Thermotor(Common.ITransportLayer messageTransport)
        {
            // Stored as given with no null check; a null transport fails on the first command.
            this.messageTransport = messageTransport;
        }

        // =================================================================
        //
        //   MARK: client class accessor functions
        //
        // =================================================================


        Common.ITransportLayer messageTransport;
        /// <summary>
        /// With the parameterless constructor this must be set before any command. Every command
        /// calls Transaction on it without a null check, so an unset transport surfaces as
        /// NullReferenceException.
        /// </summary>
        public Common.ITransportLayer MessageTransport
        {
            get
            {
                return (messageTransport);
            }
            set
            {
                messageTransport = value;
            }
        }


        ulong address;
        /// <summary>
        /// Read on every command as the destination passed to Transaction, so changing it redirects
        /// all later commands. It starts at 0; DefaultModuleAddress is never assigned to it here.
        /// </summary>
        public ulong Address
        {
            get
            {
                return address;
            }
            set
            {
                address = value;
            }
        }

        // ============================================================================
        //
        //
        // MARK:   OPERATIONS
        //
        //
        // ============================================================================

        //
        // MARK:   ErrorCodesToString
        //
        // Returns a string describing the meaning of an error code.
        //
        // // The following errors are typically asynchronous; they occur within the
        // // context of an ongoing operation and are reported via the status and/or error
        // // commands.  A server module MAY return these as synchronous errors on
        // // commands which are illegal to use while an error is in progress.
        // TM_ERROR_MOVING             49          // Device failed to follow commanded trajectory
        // TM_ERROR_HOLDING            50          // Position error while attempting to hold position
        // TM_ERROR_DRV_OVERTEMP       51          // Mtor driver temperature exceeded
        // TM_ERROR_MTR_OVERTEMP       52          // Motor winding temperature exceeded
        // TM_ERROR_ENC_PSU            53          // Failure of encoder power supply
        // TM_ERROR_DRV_UVOLT          54          // Driver power supply dropped below safe level
        // TM_ERR_DRV_OVOLT            55          // Driver power supply exceeded safe level
        // TM_ERR_MTR_TEMP             56          // Failed to read sensible motor temperature
        // TM_ERR_COM_WATCHDOG         57          // Communications watchdog tripped
        //
        // // The following are related to the align command; in particular, they indicate
        // // problems encountered while attempting coarse calibration of the motor.
        // TM_ERR_BAD_ALIGN_MOTION     64          // Shaft did not move as expected
        // TM_ERR_BAD_ALIGN_MEASUREMENT 65         // Inconsistent measurements made
        //
        //    
        // // The following error codes denote parameters or constraints specific to the
        // // stopON() command.
        // TM_ERR_ILLEGAL_STOP_ON       66         // Cannot use stopON to stop this cmd
        // TM_ERR_REQUIRES_STOP_ON      67         // This command must be preceeded by stopON
        // TM_ERR_STOP_CONDITION_NOTMEET 68        // Expected stop condition did not occur
        // TM_ERR_STOP_CONDITION_MET    69         // The sought after stop condition happened
        //
        // // The following errors occur on the module boot-up; if present at that time,
        // // they indicate on-board problems that must be repaired before normal operation
        // // is possible.
        // TM_ERR_NO_EEPROM            112         // Cannot access the EEPROM
        // TM_ERR_NO_CONFIG_DATA       113         // No config data company the config EEPROM
        // TM_ERR_EE_EOM               114         // EEPROM end of media condition encountered
        // 
        // // These errors occur from time to time, but are not guaranteed to be caught.
        // TM_ERR_RESET_BY_WATCHDOG    125         // The hardware watchdog timer has reset the module
        // TM_ERR_FATAL                126         // An internal mulfunction has been detected
        // TM_ERR_FRINKED              127         // The device has been taken over by emissaries
        //
        public static string ModuleErrorCodesToString(ModuleErrorCodes errorCode)
        {
            // Every named ModuleErrorCodes member has its own text and any other value falls to
            // the default case. Success has text too, although HandleResultCode never passes it.
            switch (errorCode)
            {
                case ModuleErrorCodes.Success:              return "Command succeeded.";
                case ModuleErrorCodes.TransportIO:          return "Transport layer I/O error.";
                case ModuleErrorCodes.TransportTxIO:        return "Transport layer I/O error during command transmission.";
                case ModuleErrorCodes.TransportRxIO:        return "Transport layer I/O error during reply reception.";
                case ModuleErrorCodes.TimedOut:             return "Timed out waiting for a response.";
                case ModuleErrorCodes.Checksum:             return "The received packet had a checksum error.";
                case ModuleErrorCodes.Sequence:             return "The received packet was out of sequence.";
                case ModuleErrorCodes.UnknownCommand:       return "Unknown command received.";
                case ModuleErrorCodes.ShortCommandPacket:   return "The command packet was too short to be valid.";
                case ModuleErrorCodes.ShortResultPacket:    return "The result packet was too short to be valid.";
                case ModuleErrorCodes.Unimplemented:        return "The command is presently unimplemented.";
                case ModuleErrorCodes.InvalidArg:           return "An argument had an invalid value.";
                case ModuleErrorCodes.NoKey:                return "The specified configuration key does not exist.";
                case ModuleErrorCodes.NotAligned:           return "Motor is not phase aligned.";
                case ModuleErrorCodes.WrongDriveMode:       return "Wrong drive mode for command.";
                case ModuleErrorCodes.QueueFull:            return "The command queue is full.";
                case ModuleErrorCodes.ErrorInProgress:      return "Asynchronous error in progress.";
                case ModuleErrorCodes.InMotion:             return "The operation cannot be done while the drive is in motion.";
                case ModuleErrorCodes.NoIndexCapture:       return "The index pulse position has not yet been captured.";
                case ModuleErrorCodes.NotPossible:          return "The proposed motion cannot be constructed.";
                case ModuleErrorCodes.AlreadyCalibrated:    return "The motor already has calibration data.";
                case ModuleErrorCodes.ModelNumberNotPersonalityNumber: return "The module model number does not match its personality number.";
                case ModuleErrorCodes.Command:              return "The command could not be carried out.";
                case ModuleErrorCodes.AddressGroupSpam:     return "Conflicting commands sent to an address group.";
                case ModuleErrorCodes.InvalidAlignmentGroup: return "Invalid alignment group.";
                case ModuleErrorCodes.MovingError:          return "Moving error.";
                case ModuleErrorCodes.HoldingError: return "Holding error.";
                case ModuleErrorCodes.DriverOvertemperature: return "Driver circuit overtemperature.";
                case ModuleErrorCodes.MotorOvertemperature: return "Motor overtemperature.";
                case ModuleErrorCodes.EncoderPSUfailure: return "Encoder power supply failure.";
                case ModuleErrorCodes.DriveUndervoltage: return "Drive power undervoltage.";
                case ModuleErrorCodes.DriveOvervoltage: return "Drive power overvoltage.";
                case ModuleErrorCodes.MotorTempSensorFail: return "Motor temperature sensor failure.";
                case ModuleErrorCodes.CommWatchdogTrip: return "Communications watchdog timeout.";
                case ModuleErrorCodes.FaultShutdown: return "Drive shut down by a fault.";
                case ModuleErrorCodes.PositionFaultShutdown: return "Drive shut down by a position fault.";
                case ModuleErrorCodes.CurrentFaultShutdown: return "Drive shut down by a current fault.";
                case ModuleErrorCodes.PowerDown: return "Module powered down.";
                case ModuleErrorCodes.MotorPowerDown: return "Motor power removed.";
                case ModuleErrorCodes.BadAlignMotion: return "The motor failed to move properly during alignment.";
                case ModuleErrorCodes.BadAlignMeasurement: return "Inconsistent alignment measurements.";
                case ModuleErrorCodes.IllegalStopOn: return "Command may not be used with StopOn().";
                case ModuleErrorCodes.RequiresStopOn: return "Command must be preceeded by StopOn().";
                case ModuleErrorCodes.StopConditionNotMet: return "StopOn() condition not met.";
                case ModuleErrorCodes.StopConditionMet: return "StopOn() condition was met.";
                case ModuleErrorCodes.NoEEPROM: return "The configuration EEPROM is not responding.";
                case ModuleErrorCodes.NoConfigData: return "The configuration EEPROM does not contain a valid configuration.";
                case ModuleErrorCodes.EEPROMEndOfMedia: return "Attempted to read or write past the end of the data EEPROM.";
                case ModuleErrorCodes.ResetByWatchdog: return "Module reset by hardware watchdog timer.";
                case ModuleErrorCodes.Fatal: return "Fatal internal consistency error.";
                case ModuleErrorCodes.Frinked: return "The device has been commandeered by lemurs.";
                case ModuleErrorCodes.MDL_ERROR_MotionErrorBase + ModuleError_Motion.PositiveLimit: return "Positive limit reached.";
                case ModuleErrorCodes.MDL_ERROR_MotionErrorBase + ModuleError_Motion.NegativeLimit: return "Negative limit reached.";
                case ModuleErrorCodes.MDL_ERROR_MotionErrorBase + ModuleError_Motion.SoftPositiveLimit: return "Soft positive limit reached.";
                case ModuleErrorCodes.MDL_ERROR_MotionErrorBase + ModuleError_Motion.SoftNegativeLimit: return "Soft negative limit reached.";
                case ModuleErrorCodes.MDL_ERROR_MotionErrorBase + ModuleError_Motion.LowerMargin: return "Position below the lower margin.";
                case ModuleErrorCodes.MDL_ERROR_MotionErrorBase + ModuleError_Motion.UpperMargin: return "Position above the upper margin.";
                case ModuleErrorCodes.MDL_ERROR_MotionErrorBase + ModuleError_Motion.SpeedFollowingError: return "Speed following error.";
                case ModuleErrorCodes.MDL_ERROR_MotionErrorBase + ModuleError_Motion.HWPositiveLimit: return "Hardware positive limit switch tripped.";
                case ModuleErrorCodes.MDL_ERROR_MotionErrorBase + ModuleError_Motion.HWNegativeLimit: return "Hardware negative limit switch tripped.";
                case ModuleErrorCodes.MDL_ERROR_MotionErrorBase + ModuleError_Motion.PowerDisable: return "Drive power disabled.";
                case ModuleErrorCodes.MDL_ERROR_MotionErrorBase + ModuleError_Motion.ControlError: return "Control error.";
                default:                    return "Unknown ModuleErrorCode.";
            }
        }



        // ------------------------------------------------------------------------------
        //
        // SECTION: MISCELLANEOUS REQUESTS (ID, PROTOCOL, VERSION COMMANDS)
        // 
        // Basic server module identification requests.
        // The jallevik queries the module for its name, options, and protocol version for
        // compatablity with the client
        //
        // ------------------------------------------------------------------------------

        // ---
        // 
        // MARK: * Id()
        //
        // Returns the module identification like "Thermotor V1.0, Calling All Devices".
        // At most IdentifierLength (20) characters are returned.
        //
        // ---
        public void Id(out string id)
        {
            // Every command follows the same steps: build the packet with the command code at byte
            // 0, exchange it through the transport, then check the reply. The checks run in a
            // fixed order: an empty reply becomes ShortResultPacket, then the result byte at
            // offset 0 is checked, and only on success is the payload length checked. Swapping the
            // last two would report a short packet for an error reply that carries only its result
            // byte.
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];

                { // --- Build the command packet ---
                    // The braces scope p, so the reply parser below can declare its own p starting
                    // at 0; packet writing and reply reading keep separate offsets.
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_ID);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                // replyBuf.Length is read right after this call, so the transport has to hand back
                // an array on a normal return.
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                // HandleResultCode always throws for a non-zero code, so this stops the method on
                // an empty reply instead of letting replyBuf[0] throw IndexOutOfRangeException.
                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    // Checked before the payload length so an error reply raises the module's own
                    // code rather than ShortResultPacket.
                    HandleResultCode(replyBuf[p++]);
                    // 1 result byte + IdentifierLength (20) chars = 21 bytes minimum; bytes beyond
                    // that are ignored.
                    if (replyBuf.Length < 1 + IdentifierLength) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    // p moves past the whole 20-byte field, not just the chars read before a zero
                    // byte.
                    id = BytesToString(replyBuf, p, IdentifierLength); p += IdentifierLength;
                }
            }
            catch (Common.TransportLayerException)
            {
                // Rethrowing with throw; keeps the original stack trace, so transport errors and
                // ThermotorException reach the caller exactly as first thrown.
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }


        // ---
        // 
        // MARK: * Options()
        //
        // Returns the module option list as a string.
        // At most IdentifierLength (20) characters are returned.
        //
        // ---
        public void Options(out string list)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_OPTIONS);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    // Same 21-byte layout as Id(): result byte, then a 20-byte zero-padded text
                    // field.
                    if (replyBuf.Length < 1 + IdentifierLength) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    list = BytesToString(replyBuf, p, IdentifierLength); p += IdentifierLength;
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        // MARK: * Protocol()
        //
        //  Returns the module's protocol version range: the version of the
        // thermotor protocol used by the module firmware and the minimum
        // version it supports.
        public void Protocol(out ushort protocol, out ushort minProtocol)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_PROTO);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    // 1 result byte + two 2-byte fields = 5 bytes; protocol sits at offset 1 and
                    // minProtocol at offset 3.
                    if (replyBuf.Length < 5) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    // Read in host byte order, matching how fields are written; on a little-endian
                    // host bytes 02 00 at offset 1 read as 2.
                    protocol = BitConverter.ToUInt16(replyBuf, p); p += 2;
                    minProtocol = BitConverter.ToUInt16(replyBuf, p); p += 2;
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }


        // MARK: * Version()
        //
        //  Returns the version identification of the module firmware as major
        // and minor numbers. It depends on the calling driver to convert these numbers
        // sensibly.  note that the build date field may be 20 chars in length
        //
        public void Version(out ushort major, out ushort minor, out string buildDate)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_VERSION);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    // 1 + 2 + 2 + 20 = 25 bytes: major at offset 1, minor at 3, build date text at
                    // 5 to 24.
                    if (replyBuf.Length < 1 + 2 + 2 + IdentifierLength) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    major = BitConverter.ToUInt16(replyBuf, p); p += 2;
                    minor = BitConverter.ToUInt16(replyBuf, p); p += 2;
                    buildDate = BytesToString(replyBuf, p, IdentifierLength); p += IdentifierLength;
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }


        // ------------------------------------------------------------------------------
        //
        // SECTION: MOTION COMMANDS (GO, HALT)
        // 
        // The Go() and Halt() or ErrorClear() commands are the normal means of starting and
        // stopping motion on the server module.  Upon receipt of Go(), the server will begin
        // processing the pending move, if possible.  Halt() may be used to cease any in progress
        // motion.
        //
        // ------------------------------------------------------------------------------

        // ---
        // 
        // MARK: * Go()
        //
        // Instructs the server to commence execution of any pending move that has
        // previously been presented via one of the move commands.
        //
        // ---
        public void Go(uint flagVector)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[5];
                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_GO);
                    // BitConverter follows host byte order (BitConverter.IsLittleEndian). On a
                    // little-endian host flagVector 0x00000001 goes out as 01 00 00 00 at offsets
                    // 1 to 4, making a 5-byte packet. Every multi-byte field in this class is
                    // written and read the same way.
                    Array.Copy(BitConverter.GetBytes(flagVector), 0, cmdBuf, p, 4); p += 4;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    // No payload is read for this command; any reply bytes after the result byte
                    // are ignored.
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }



        // MARK: * Halt()
        //
        // halts all current motion on the server.  The quickly parameter
        // requests that the motion be stopped as quickly as possible.
        //
        public void Halt(bool quickly)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 1];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_HALT);
                    // BitConverter.GetBytes(bool) gives one byte, 1 for true and 0 for false.
                    // Passing p++ as the destination index writes at offset 1 and then moves p
                    // past it.
                    Array.Copy(BitConverter.GetBytes(quickly), 0, cmdBuf, p++, 1);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }


        // ------------------------------------------------------------------------------
        //
        //  SECTION: MISCELLANEOUS SERVER CONTROL (USER_FLAGS, WATCHDOG_SET, ERROR_CLEAR, ERROR_GET)
        //
        // ------------------------------------------------------------------------------

        // ---
        // 
        // MARK: * UserFlagsGet()
        //        
        // Returns a 16-bit field of user settable flags.  These may be used by
        //  the calling driver in a variety of ways.
        //
        public void UserFlagsGet(out ushort value)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_USER_FLAGS_GET);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    // 3 bytes minimum; the flags are a 16-bit value at offset 1.
                    if (replyBuf.Length < 1 + 2) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    value = BitConverter.ToUInt16(replyBuf, p); p += 2;
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        // ---
        // 
        // MARK: * UserFlagsSet()
        //
        // Sets the user flags, but ignores any attempt to modify bits with a zero
        // bit in the mask.
        //
        public void UserFlagsSet(ushort mask, ushort value)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 2 + 2];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_USER_FLAGS_SET);
                    // Mask at offsets 1 and 2, value at 3 and 4. With mask 0x0003 and value
                    // 0x0001, bit 0 is set, bit 1 cleared, and the other 14 bits left as they are.
                    // Swapping the two fields would change which bits the module touches.
                    Array.Copy(BitConverter.GetBytes(mask), 0, cmdBuf, p, 2); p += 2;
                    Array.Copy(BitConverter.GetBytes(value), 0, cmdBuf, p, 2); p += 2;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        // ---
        // 
        // MARK: * WatchdogSet()
        //
        //  Sets the watchdog timeout of the server to the given number of
        // seconds.  Setting the value to 0.0 effectively turns it off.
        //
        public void WatchdogSet(float seconds)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 4];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_WATCHDOG_SET);
                    // seconds goes out as a 4-byte IEEE 754 single in host byte order; 0.0f is
                    // four zero bytes.
                    Array.Copy(BitConverter.GetBytes(seconds), 0, cmdBuf, p, 4); p += 4;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        // ---
        // 
        // MARK: * ErrorClear()
        //
        // Clears any asynchronous error state of the module.
        //
        public void ErrorClear()
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_ERROR_CLEAR);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        // ---
        // MARK: * ErrorGet()
        //
        // Returns the error code of the last asynchronous error that happened on
        // the module.
        //
        public void ErrorGet(out ushort errorCode)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_ERROR_GET);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    // The asynchronous error is a payload value, separate from the result byte: a
                    // reply with result 0 can still carry a non-zero error here, and it is
                    // returned rather than thrown.
                    if (replyBuf.Length < 1 + 2) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    // Not passed through HandleResultCode; cast it to ModuleErrorCodes to name it,
                    // for example 49 is MovingError.
                    errorCode = BitConverter.ToUInt16(replyBuf, p); p += 2;
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        // ------------------------------------------------------------------------------
        //
        // SECTION: PARAMETRIC MOTION QUERIES (PLANP)
        // 
        // ------------------------------------------------------------------------------

        // MARK: * PlanParametric()
        //
        // The plan parametric routine provides a way to compute a motion profile
        // without actually moving the thermotor motor.  Given the requested start, end and
        // maximum velocities, maximum acceleration and maximum jerk, it returns the duration
        // of the motion and the actual start, end and maximum velocities and maximum
        // acceleration.
        //
        public void PlanParametric(float startPV, float endPV, float maxPV, float maxPA, float maxPJ, out float t, out float actualStartPV, out float actualEndPV, out float actualMaxPV, out float actualMaxPA)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 4 + 4 + 4 + 4 + 4];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_PLANP);
                    // Payload order is start velocity, end velocity, maximum velocity, maximum
                    // acceleration, maximum jerk, each a 4-byte float: 1 + 5 × 4 = 21 bytes.
                    Array.Copy(BitConverter.GetBytes(startPV), 0, cmdBuf, p, 4); p += 4;
                    Array.Copy(BitConverter.GetBytes(endPV), 0, cmdBuf, p, 4); p += 4;
                    Array.Copy(BitConverter.GetBytes(maxPV), 0, cmdBuf, p, 4); p += 4;
                    Array.Copy(BitConverter.GetBytes(maxPA), 0, cmdBuf, p, 4); p += 4;
                    Array.Copy(BitConverter.GetBytes(maxPJ), 0, cmdBuf, p, 4); p += 4;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    // 21-byte reply: result byte, then t at offset 1, actual start velocity at 5,
                    // end velocity at 9, maximum velocity at 13 and maximum acceleration at 17.
                    if (replyBuf.Length < 1 + 4 + 4 + 4 + 4 + 4) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    t = BitConverter.ToSingle(replyBuf, p); p += 4;
                    actualStartPV = BitConverter.ToSingle(replyBuf, p); p += 4;
                    actualEndPV = BitConverter.ToSingle(replyBuf, p); p += 4;
                    actualMaxPV = BitConverter.ToSingle(replyBuf, p); p += 4;
                    actualMaxPA = BitConverter.ToSingle(replyBuf, p); p += 4;
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        // ------------------------------------------------------------------------------
        //
        // SECTION: CURRENT MOTION STATUS (AlignmentStateGet, DriveModeGet, ForceGet, INDEX_POSITION,
        //          MOTOR_STATE, SERVO_STATE, OUTPUTS_GET, STATUS, STOP_REASON)
        //
        // Methods to see what the status of the motors with respect to motion
        // ------------------------------------------------------------------------------

        // ---
        //
        // MARK: * AlignmentStateGet()
        //
        // Returns the current state of phase alignment of the motor.
        //
        public void AlignmentStateGet(out AlignmentType state)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_ALIGNMENT_STATE_GET);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    if (replyBuf.Length < 1 + 2) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    // Cast straight to AlignmentType without range checks, like the drive mode.
                    state = (AlignmentType)BitConverter.ToUInt16(replyBuf, p); p += 2;
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        // ---
        // 
        // MARK: * BrakeReleaseGet()
        //
        // returns the current brake release state
        //
        public void BrakeReleaseGet(out bool on)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_BRAKE_RELEASE_GET);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    if (replyBuf.Length < 1 + 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    // ToBoolean treats any non-zero byte as true, so 0x01 and 0xFF both give true.
                    on = BitConverter.ToBoolean(replyBuf, p++);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }






        // ---
        // 
        // MARK: * DriveModeGet()
        //
        // Returns the present drive mode as set by an earlier DriveModeSet() command.
        //
        public void DriveModeGet(out DriveModeType mode)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_DRIVE_MODE_GET);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    if (replyBuf.Length < 1 + 2) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    // No range check: a value of 7 from the module yields (DriveModeType)7, which
                    // matches no named member.
                    mode = (DriveModeType)BitConverter.ToUInt16(replyBuf, p); p += 2;
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }




        // ---
        // 
        // MARK: * ForceGet()
        //
        // Returns the hold and move force levels for the open loop or closed loop
        // drive mode, as selected by closedLoop.
        //
        public void ForceGet(bool closedLoop, out float holdForce, out float moveForce)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 1];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_FORCE_GET);
                    // closedLoop selects which pair of levels the module reports; it goes out as
                    // one byte, 1 or 0, at offset 1.
                    Array.Copy(BitConverter.GetBytes(closedLoop), 0, cmdBuf, p++, 1);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    // 9 bytes: hold force at offset 1 and move force at 5, both 4-byte floats.
                    if (replyBuf.Length < 1 + 4 + 4) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    holdForce = BitConverter.ToSingle(replyBuf, p); p += 4;
                    moveForce = BitConverter.ToSingle(replyBuf, p); p += 4;
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }



        // MARK: * IndexPositionGet()
        //
        // Returns the last capured index pulse position.
        //
        public void IndexPositionGet(out int pos)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];
                {
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_INDEX_POSITION_GET);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // Check the error code and parse the reply packet 
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    // 5 bytes minimum; the index position is a signed 32-bit value at offset 1.
                    if (replyBuf.Length < 1 + 4) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    pos = BitConverter.ToInt32(replyBuf, p); p += 4;
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }



        // ---
        // 
        // MARK: * MotorState()
        //
        // Returns 17 bytes;  the result code, 4 bytes for counts per second, 4 bytes for current 
        //  4 bytes for voltage and 4 bytes for temperature 
        //
        public void MotorState(out int countsPerSecond, out float I, out float V, out float T)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];
                {
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_MOTOR_STATE);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // Check the error code and parse the reply packet 
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    // Counts per second is a signed 32-bit integer at offset 1, then current,
                    // voltage and temperature are floats at 5, 9 and 13.
                    if (replyBuf.Length < 1 + 4 + 4 + 4 + 4) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    countsPerSecond = BitConverter.ToInt32(replyBuf, p); p += 4;
                    I = BitConverter.ToSingle(replyBuf, p); p += 4;
                    V = BitConverter.ToSingle(replyBuf, p); p += 4;
                    T = BitConverter.ToSingle(replyBuf, p); p += 4;
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        // ---
        // 
        // MARK: * OutputsGet()
        //
        // Returns the current output port values.

        public void OutputsGet(out ushort outState)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];
                {
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_OUTPUTS_GET);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // Check the error code and parse the reply packet 
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    // 3 bytes; the output bits are a 16-bit value at offset 1.
                    if (replyBuf.Length < 1 + 2) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    outState = BitConverter.ToUInt16(replyBuf, p); p += 2;
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }



        // ---
        // 
        // MARK: * ServoState()
        //
        // Returns the state of the servo: the tick count, the actual and commanded
        // positions and the error flag.
        //
        public void ServoState(out uint tickCount, out int actualPos, out int commandedPos, out bool errorFlag)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];
                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_SERVO_STATE);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                { // --- Check the error code and parse the reply packet --- 
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    // 1 + 4 + 4 + 4 + 1 = 14 bytes: tick count (unsigned) at offset 1, actual
                    // position at 5, commanded position at 9, error flag byte at 13.
                    if (replyBuf.Length < 1 + 4 + 4 + 4 + 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    tickCount = BitConverter.ToUInt32(replyBuf, p); p += 4;
                    actualPos = BitConverter.ToInt32(replyBuf, p); p += 4;
                    commandedPos = BitConverter.ToInt32(replyBuf, p); p += 4;
                    errorFlag = BitConverter.ToBoolean(replyBuf, p++);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

       // ---
        // 
        // MARK: * Status()
        //
        // Returns the Status of the thermotor server:
        //  (1) The done flag.
        //  (2) The error flag.
        //  (3) The completion count.
        //  (4) The actual position.
        //  (5) The commanded position.
        //  (6) The input bits.
        //
        public void Status(out bool doneFlag, out bool errorFlag, out ushort completionCount, out int actualPos, out int commandedPos, out ushort inputBits)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];
                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_STATUS);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                { // --- Check the error code and parse the reply packet --- 
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    // 1 + 1 + 1 + 2 + 4 + 4 + 2 = 15 bytes. Offsets: done flag 1, error flag 2,
                    // completion count 3, actual position 5, commanded position 9, input bits 13.
                    // The fields must be read in this order because p advances by each field's
                    // width.
                    if (replyBuf.Length < 1 + 1 + 1 + 2 + 4 + 4 + 2) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    // Both flags read any non-zero byte as true.
                    doneFlag = BitConverter.ToBoolean(replyBuf, p++);
                    errorFlag = BitConverter.ToBoolean(replyBuf, p++);
                    completionCount = BitConverter.ToUInt16(replyBuf, p); p += 2;
                    actualPos = BitConverter.ToInt32(replyBuf, p); p += 4;
                    commandedPos = BitConverter.ToInt32(replyBuf, p); p += 4;
                    inputBits = BitConverter.ToUInt16(replyBuf, p); p += 2;
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        // ---
        // 
        // MARK: * StopReasonGet()
        //
        // Returns the stop condition and position as recorded by the StopOn mechanism.
        //
        public void StopReasonGet(out uint conditionV, out int position)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];
                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_STOP_REASON_GET);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet --- 
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    // 9 bytes: condition vector as unsigned 32-bit at offset 1, position as signed
                    // 32-bit at 5.
                    if (replyBuf.Length < 1 + 4 + 4) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    conditionV = BitConverter.ToUInt32(replyBuf, p); p += 4;
                    position = BitConverter.ToInt32(replyBuf, p); p += 4;
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        // ------------------------------------------------------------------------------
        //
        // SECTION: MOTION CONTROL COMMANDS (ALIGN, BRAKE_RELEASE, BLEND,
        //                  COMPLETION_RESET, DELAY, DRIVE_MODE, FORCE_RAMP,
        //                  MOVE_ABS, MOVE_REL, MOTOR_POSITION, OUTPUTS, STOP_ON,
        //                  WAIT)
        //
        // Commands that relate to the control of motion
        // ------------------------------------------------------------------------------

        // ---
        //
        // MARK: * Align()
        //
        // Invokes the phase alignment algorithm of the chosen method
        // (Simple, Symmetric or Projective).
        //
        public void Align(AlignMethodType method)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 2];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_ALIGN);
                    // The method goes out as a 16-bit value (Simple 0, Symmetric 1, Projective 2),
                    // making a 3-byte packet.
                    Array.Copy(BitConverter.GetBytes((ushort)method), 0, cmdBuf, p, 2); p += 2;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    // No payload is read; a non-zero result such as 64 (BadAlignMotion) throws
                    // here.
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }



        // ---
        // 
        // MARK: * BrakeReleaseSet()
        //
        // Sets the brake release state.
        //
        public void BrakeReleaseSet(bool on)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 1];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_BRAKE_RELEASE_SET);
                    // One byte at offset 1, 1 for true and 0 for false.
                    Array.Copy(BitConverter.GetBytes(on), 0, cmdBuf, p++, 1);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }



        // ---
        // 
        // MARK: * Blend()
        //
        // Queues a blended move to targetPosition with the given start and end
        // velocities over the given duration.
        //
        public void Blend(int targetPosition, float startVelocity, float endVelocity, float duration)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 4 + 4 + 4 + 4];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_BLEND);
                    // 17-byte packet: target position as signed 32-bit at offset 1, then start
                    // velocity, end velocity and duration as floats at 5, 9 and 13. Its code, 66,
                    // sits numerically just after MOVE_RELV although it is listed earlier in
                    // CommandCode.
                    Array.Copy(BitConverter.GetBytes(targetPosition), 0, cmdBuf, p, 4); p += 4;
                    Array.Copy(BitConverter.GetBytes(startVelocity), 0, cmdBuf, p, 4); p += 4;
                    Array.Copy(BitConverter.GetBytes(endVelocity), 0, cmdBuf, p, 4); p += 4;
                    Array.Copy(BitConverter.GetBytes(duration), 0, cmdBuf, p, 4); p += 4;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }



        // MARK: * CompletionReset()
        //
        // resets the completion count.
        // 
        public void CompletionReset()
        {
            try {
            // Build the command
            byte[] cmdBuf = new byte[1];

            { // --- Build the command packet ---
                int p = 0;
                cmdBuf[p++] = (byte)(CommandCode.TM_COMPLETION_RESET);
            }

            // Send the command and get the reply
            byte[] replyBuf;
            messageTransport.Transaction(Address, cmdBuf, out replyBuf);

            if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

            {   // --- Check the error code and parse the reply packet ---
                int p = 0;
                HandleResultCode(replyBuf[p++]);
                // No return parameters
            }
            } catch (Common.TransportLayerException) {
                throw;
            } catch (System.Exception) {
                throw;
            }
        }


        // ---
        // 
        // MARK: * Delay()
        //
        // Adds a time delay of the given number of seconds to the queue.
        //
        public void Delay(float seconds)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 4];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_DELAY);
                    // seconds is a 4-byte float at offset 1, making a 5-byte packet.
                    Array.Copy(BitConverter.GetBytes(seconds), 0, cmdBuf, p, 4); p += 4;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }




        // ---
        // 
        // MARK: * DriveModeSet()
        //
        // Switches to the specified drive mode.  
        // Drives may return an error if a given drive cannot use the specified mode.
        //
        public void DriveModeSet(DriveModeType mode)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 2];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_DRIVE_MODE_SET);
                    // The mode is cast to ushort and sent as 16 bits at offsets 1 and 2, from 0
                    // for Off to 4 for ClosedLoop.
                    Array.Copy(BitConverter.GetBytes((ushort)mode), 0, cmdBuf, p, 2); p += 2;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }



        // ---
        // 
        // MARK: * ForceRamp()
        //
        // Ramps the hold and move forces over the given duration, in open loop or
        // closed loop as selected by closedLoop.

        public void ForceRamp(bool closedLoop, float holdForce, float moveForce, float duration)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 1 + 4 + 4 + 4];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_FORCE_RAMP);
                    Array.Copy(BitConverter.GetBytes(closedLoop), 0, cmdBuf, p++, 1);
                    // 14-byte packet: closedLoop flag at offset 1, hold force at 2, move force at
                    // 6, duration at 10. The one-byte flag puts the floats at even offsets after
                    // it, so changing the flag's width shifts every later field.
                    Array.Copy(BitConverter.GetBytes(holdForce), 0, cmdBuf, p, 4); p += 4;
                    Array.Copy(BitConverter.GetBytes(moveForce), 0, cmdBuf, p, 4); p += 4;
                    Array.Copy(BitConverter.GetBytes(duration), 0, cmdBuf, p, 4); p += 4;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }




        // ---
        // 
        // MARK: * MotorPositionAdjust()
        //
        // Adjusts the logical shaft position by deltaPosition counts.

        public void MotorPositionAdjust(int deltaPosition)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 4];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_MOTOR_POSITION_ADJUST);
                    // Signed delta in two's complement; -1 goes out as FF FF FF FF on any host.
                    Array.Copy(BitConverter.GetBytes(deltaPosition), 0, cmdBuf, p, 4); p += 4;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }




        // MARK: * MotorPositionSet()
        //
        // Sets the drive motor position to the specified position.
        // The logical shaft position is then set to this same position.
        //
        public void MotorPositionSet(int position)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 4];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_MOTOR_POSITION_SET);
                    // Absolute signed 32-bit position at offset 1; 5-byte packet.
                    Array.Copy(BitConverter.GetBytes(position), 0, cmdBuf, p, 4); p += 4;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }



        // ---
        // 
        // MARK: * MoveAbsolute()
        //
        // Specifies a destination drive shaft position targetPosition in absolute coordinates,
        // together with the start, end and maximum velocities and the maximum acceleration
        // of the motion.
        public void MoveAbsolute(int targetPosition, float startVelocity, float endVelocity, float maxVelocity, float maxAcceleration)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 4 + 4 + 4 + 4 + 4];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_MOVE_ABSV);
                    // 21-byte packet: target position as signed 32-bit at offset 1, then start,
                    // end and maximum velocity and maximum acceleration as floats at 5, 9, 13 and
                    // 17. MoveRelative uses the same layout, differing only in the command code
                    // and the meaning of the first field.
                    Array.Copy(BitConverter.GetBytes(targetPosition), 0, cmdBuf, p, 4); p += 4;
                    Array.Copy(BitConverter.GetBytes(startVelocity), 0, cmdBuf, p, 4); p += 4;
                    Array.Copy(BitConverter.GetBytes(endVelocity), 0, cmdBuf, p, 4); p += 4;
                    Array.Copy(BitConverter.GetBytes(maxVelocity), 0, cmdBuf, p, 4); p += 4;
                    Array.Copy(BitConverter.GetBytes(maxAcceleration), 0, cmdBuf, p, 4); p += 4;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }




        // ---
        // 
        // MARK: * MoveRelative()
        //
        // The MOVE_RELV command causes a move of deltaPosition relative to the
        // target position, together with the start, end and maximum velocities and
        // the maximum acceleration of the motion.

        public void MoveRelative(int deltaPosition, float startVelocity, float endVelocity, float maxVelocity, float maxAcceleration)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 4 + 4 + 4 + 4 + 4];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_MOVE_RELV);
                    // Same 21-byte layout as MoveAbsolute; the first field is a signed delta, so
                    // negative values are sent in two's complement.
                    Array.Copy(BitConverter.GetBytes(deltaPosition), 0, cmdBuf, p, 4); p += 4;
                    Array.Copy(BitConverter.GetBytes(startVelocity), 0, cmdBuf, p, 4); p += 4;
                    Array.Copy(BitConverter.GetBytes(endVelocity), 0, cmdBuf, p, 4); p += 4;
                    Array.Copy(BitConverter.GetBytes(maxVelocity), 0, cmdBuf, p, 4); p += 4;
                    Array.Copy(BitConverter.GetBytes(maxAcceleration), 0, cmdBuf, p, 4); p += 4;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }



        // ---
        // 
        // MARK: * OutputsSet()
        // 
        // Specify the output state.  The output bits selected by outMask are set
        // to the values given in outBits.
        //
        public void OutputsSet(ushort outMask, ushort outBits)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 2 + 2];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_OUTPUTS_SET);
                    // Mask at offsets 1 and 2, bits at 3 and 4. Mask 0x0004 with bits 0x0000
                    // selects only bit 2 and sets it to 0.
                    Array.Copy(BitConverter.GetBytes(outMask), 0, cmdBuf, p, 2); p += 2;
                    Array.Copy(BitConverter.GetBytes(outBits), 0, cmdBuf, p, 2); p += 2;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }




        // ---
        // 
        // MARK: * StopOn()
        //
        // Specifies a set of conditions for which the module is required to stop the motion,
        // with the errorOnFinish and errorOnNotFinish flags selecting whether meeting or
        // not meeting the condition is reported as an error.
        //
        public void StopOn(uint conditionMask, uint conditionMatch, bool errorOnFinish, bool errorOnNotFinish)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 4 + 4 + 1 + 1];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_STOP_ON);
                    // 11-byte packet: condition mask at offset 1 and match at 5, both unsigned
                    // 32-bit, then errorOnFinish at 9 and errorOnNotFinish at 10 as single bytes.
                    // The two flags are positional; swapping them swaps which outcome is reported
                    // as an error.
                    Array.Copy(BitConverter.GetBytes(conditionMask), 0, cmdBuf, p, 4); p += 4;
                    Array.Copy(BitConverter.GetBytes(conditionMatch), 0, cmdBuf, p, 4); p += 4;
                    Array.Copy(BitConverter.GetBytes(errorOnFinish), 0, cmdBuf, p++, 1);
                    Array.Copy(BitConverter.GetBytes(errorOnNotFinish), 0, cmdBuf, p++, 1);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }




        // ---
        // 
        // MARK: * Wait()
        //
        // Indicates a wait in the
        // queue for a given status to be obtained.
        //
        public void Wait(uint conditionMask, uint conditionMatch)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 4 + 4];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_WAIT);
                    // 9-byte packet: mask at offset 1 and match at 5, encoded like the first two
                    // fields of StopOn().
                    Array.Copy(BitConverter.GetBytes(conditionMask), 0, cmdBuf, p, 4); p += 4;
                    Array.Copy(BitConverter.GetBytes(conditionMatch), 0, cmdBuf, p, 4); p += 4;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }





        // ---
        // 
        // MARK: * ConfigDefault()
        //
        // Restores the default configuration of the module.
        //
        public void ConfigDefault()
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_CONFIGDEFAULT);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                {   // --- Check the error code and parse the reply packet  
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }



        // ---
        // 
        // MARK: * ConfigLoad()
        //
        // Returns the module to the configuration stored in the non-volatile
        // memory of the module.
        //
        public void ConfigLoad()
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_CONFIGLOAD);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    // No return parameters
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }


        // ---
        // 
        // MARK: * ConfigSave()
        //
        // Saves the present server module configuration to non-volatile memory.
        //
        public void ConfigSave()
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_CONFIGSAVE);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    // No return parameters
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        // ---
        // 
        // MARK: * Reset()
        //
        // Resets the module as though the power had been cycled.
        //
        public void Reset()
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_RESET);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    // No return parameters
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }


        // ---
        // 
        // MARK: * EnumerateMode()
        //
        // Turns the bus enumeration mode on or off.
        public void EnumerateMode(bool on)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[2];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_ENUMERATE_MODE);
                    // One flag byte at offset 1; new byte[2] matches the 1 + 1 size used by the
                    // other single-flag commands.
                    Array.Copy(BitConverter.GetBytes(on), 0, cmdBuf, p++, 1);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }



        // ---
        // 
        // MARK: * PRIDProbe()
        //
        // Probes the bus for modules whose PRID matches pridValue in the bits
        // selected by pridMask.
        //
        public void PRIDProbe(uint pridMask, uint pridValue)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 4 + 4];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_PRID_PROBE);
                    // Mask at offsets 1 to 4, value at 5 to 8. With mask 0x000000FF and value
                    // 0x00000012, only the low byte of each PRID is compared.
                    Array.Copy(BitConverter.GetBytes(pridMask), 0, cmdBuf, p, 4); p += 4;
                    Array.Copy(BitConverter.GetBytes(pridValue), 0, cmdBuf, p, 4); p += 4;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }



        // ---
        // 
        // MARK: * PRIDAddress()
        //
        // Assigns the given bus address to the module with the given PRID.
        //

        public void PRIDAddress(uint prid, ushort address)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 4 + 2];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_PRID_ADDRESS);
                    Array.Copy(BitConverter.GetBytes(prid), 0, cmdBuf, p, 4); p += 4;
                    // The parameter address shadows the field of the same name, so this copies the
                    // caller's new bus address into the payload, while the Transaction call below
                    // still sends to the Address property. Only 2 bytes are sent, so the new
                    // address must fit a ushort (0 to 65535) even though Address itself is a
                    // ulong.
                    Array.Copy(BitConverter.GetBytes(address), 0, cmdBuf, p, 2); p += 2;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                // Address is not changed by this method; after the call it still holds the
                // destination used for this packet, not the value just assigned to the module.
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }


        // ---
        // 
        // MARK: * BootLoader()
        //
        // Stops the module and forces the boot loader to start.
        // The magic value is passed to the module; see FirmwareBurnMagic.
        //
        public void BootLoader(uint magic)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 4];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TG_BOOTLOADER);
                    // magic goes out as given at offsets 1 to 4; the class does not substitute
                    // FirmwareBurnMagic, so the caller passes it explicitly.
                    Array.Copy(BitConverter.GetBytes(magic), 0, cmdBuf, p, 4); p += 4;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }


        // ------------------------------------------------------------------------------
        //
        // SECTION: CONFIGURATION OPERATIONS
        // 
        // ------------------------------------------------------------------------------

        // ---
        // 
        // MARK: * KeyRewind()
        //
        // Rewinds the configuration key enumeration to the first key.
        //
        public void KeyRewind()
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_KEYREWIND);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    // No return parameters
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }



        // ---
        // 
        // MARK: * KeyGetNext()
        //
        // Returns the name of the next configuration key.
        //
        public void KeyGetNext(out string name)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_KEYGETNEXT);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    // 21 bytes: a 20-byte zero-padded key name at offset 1. The name is the same
                    // width as the key field SettingInfo, SettingGet and SettingSet send, so a
                    // name read here passes back unchanged, even at the full 20 chars.
                    if (replyBuf.Length < 1 + IdentifierLength) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    name = BytesToString(replyBuf, p, IdentifierLength); p += IdentifierLength;
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        // ---
        // 
        // MARK: * SerialNumberGet()
        //
        // Returns the serial number of the module.
        //
        public void SerialNumberGet(out string serialNumber)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_SERIAL_GET);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    if (replyBuf.Length < 1 + IdentifierLength) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    serialNumber = BytesToString(replyBuf, p, IdentifierLength); p += IdentifierLength;
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        // ---
        // 
        // MARK: * SerialNumberSet()
        //
        // Sets the serial number of the module.
        //
        public void SerialNumberSet(string serialNumber)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + IdentifierLength];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_SERIAL_SET);
                    // Serial numbers longer than 20 chars are cut and shorter ones padded with
                    // zero bytes, so the packet is always 21 bytes. A null serialNumber throws
                    // inside StringToBytes.
                    StringToBytes(serialNumber, cmdBuf, p, IdentifierLength); p += IdentifierLength;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }



        // ---
        // 
        // MARK: * SettingInfo()
        //
        // Returns the type and limiting values for the setting.
        //
        public void SettingInfo(string key, out bool isInt, out float minValue, out float maxValue)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + IdentifierLength];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_SETTING_INFO);
                    // The key uses the same fixed 20-byte field as SettingGet and SettingSet; a
                    // longer key is truncated without error, so the module sees only its first 20
                    // chars.
                    StringToBytes(key, cmdBuf, p, IdentifierLength); p += IdentifierLength;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    // 10 bytes: integer flag at offset 1, minimum at 2, maximum at 6. The limits
                    // are floats even when the setting is an integer.
                    if (replyBuf.Length < 1 + 1 + 4 + 4) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    isInt = BitConverter.ToBoolean(replyBuf, p++);
                    minValue = BitConverter.ToSingle(replyBuf, p); p += 4;
                    maxValue = BitConverter.ToSingle(replyBuf, p); p += 4;
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }




        // ---
        // 
        // MARK: * SettingGet()
        //
        // Returns the specific configuration setting, returned
        // as 4 bytes of floating point.  The client MUST know type information for stored settings, or use SETTING_INFO to
        // get type information.
        //
        public void SettingGet(string key, out float value)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + IdentifierLength];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_SETTING_GET);
                    StringToBytes(key, cmdBuf, p, IdentifierLength); p += IdentifierLength;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    // 5 bytes; the value is a 4-byte float at offset 1. A float holds every
                    // integer exactly only up to 16,777,216 (2^24), so larger integer settings do
                    // not come back exactly.
                    if (replyBuf.Length < 1 + 4) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    value = BitConverter.ToSingle(replyBuf, p); p += 4;
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }




        /// <summary>
        /// Sets the value of the specified configuration setting.
        /// </summary>
        /// <param name="key">name of the setting </param>
        /// <param name="value">value to be set </param>
        public void SettingSet(string key, float value)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + IdentifierLength + 4];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_SETTING_SET);
                    // 25-byte packet: key at offsets 1 to 20, value as a 4-byte float at 21 to 24.
                    StringToBytes(key, cmdBuf, p, IdentifierLength); p += IdentifierLength;
                    Array.Copy(BitConverter.GetBytes(value), 0, cmdBuf, p, 4); p += 4;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        // ---
        // 
        // MARK: * EEFlush()
        //
        // Causes the cached contents of the data EEPROM to be written
        // to the device.
        //
        public void EEFlush()
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_EE_FLUSH);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    // No return parameters
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }




        // ---
        // 
        // MARK: * EEInfo()
        //
        // Returns the total length and current pointer position in the data EEPROM.
        //
        public void EEInfo(out int length, out int pos)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_EE_INFO);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    if (replyBuf.Length < 1 + 4 + 4) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    // 9 bytes: total length at offset 1 and pointer position at 5, both signed
                    // 32-bit.
                    length = BitConverter.ToInt32(replyBuf, p); p += 4;
                    pos = BitConverter.ToInt32(replyBuf, p); p += 4;
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        // ---
        // 
        // MARK: * EERead()
        //
        // Returns up to 32 bytes of data from the EEPROM starting at the EEPROM
        // position pointer
        //
        public void EERead(ushort len, out byte[] data)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 2];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_EE_READ);
                    // len goes out as 16 bits at offsets 1 and 2, making a 3-byte packet.
                    Array.Copy(BitConverter.GetBytes(len), 0, cmdBuf, p, 2); p += 2;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    // The reply is read as a fixed 32-byte block whatever len asks for, so any
                    // reply under 33 bytes throws ShortResultPacket even when len is small.
                    if (replyBuf.Length < 1 + ByteArrayLength) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    // data.Length is always 32 and does not reflect len; with len 8, data still
                    // has 32 entries.
                    data = new byte[ByteArrayLength];
                    Array.Copy(replyBuf, p, data, 0, ByteArrayLength); p += ByteArrayLength;
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }




        // ---
        // 
        // MARK: * EESeek()
        //
        // Sets the data EEPROM pointer position to the specified value.
        //
        public void EESeek(int pos)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 4];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_EE_SEEK);
                    // Signed 32-bit position at offset 1; 5-byte packet.
                    Array.Copy(BitConverter.GetBytes(pos), 0, cmdBuf, p, 4); p += 4;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }




        // ---
        // 
        // MARK: * EEWrite()
        //
        // Writes the specified data starting at the current pointer
        //
        //
        public void EEWrite(ushort len, byte[] data)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 2 + ByteArrayLength];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_EE_WRITE);
                    Array.Copy(BitConverter.GetBytes(len), 0, cmdBuf, p, 2); p += 2;
                    // Exactly ByteArrayLength (32) bytes are copied from data whatever len says,
                    // so data must be at least 32 bytes long; Array.Copy throws ArgumentException
                    // for a shorter array and ArgumentNullException for null. The packet is always
                    // 1 + 2 + 32 = 35 bytes.
                    Array.Copy(data, 0, cmdBuf, p, ByteArrayLength); p += ByteArrayLength;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }



        // ---
        // 
        // MARK: * FirmwareBurn()
        //
        // Starts burning a new firmware image on the module; the magic value is
        // passed to the module (see FirmwareBurnMagic).  Use with care: an
        // interrupted burn may leave the module without working firmware.
        //
        public void FirmwareBurn(uint magic)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 4];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_FIRMWARE_BURN);
                    // As in BootLoader(), magic is sent exactly as the caller supplies it;
                    // FirmwareBurnMagic is not inserted automatically.
                    Array.Copy(BitConverter.GetBytes(magic), 0, cmdBuf, p, 4); p += 4;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }






        // ------------------------------------------------------------------------------
        //
        // SECTION: EXPERIMENTAL ("UNOFFICIAL") COMMANDS
        // 
        // These commands should not be used in production code because the
        // commands or their results are or will soon change without notice.
        //
        // ------------------------------------------------------------------------------

        // ---
        // 
        // MARK: * AlignmentCaptureStart()
        //
        // Starts a commutation index capture.
        //
        public void AlignmentCaptureStart()
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_ALIGN_CAPTURE_START);
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                {   // --- Check the error code .. 
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }



        // MARK: * Bump()
        //
        //  Bumps the motor by deltaPosition counts.
        //
        public void Bump(int deltaPosition)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 4];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_BUMP);
                    // Signed 32-bit delta at offset 1; negative values go out in two's complement.
                    Array.Copy(BitConverter.GetBytes(deltaPosition), 0, cmdBuf, p, 4); p += 4;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }



        // ---
        // 
        // MARK: * DCMotorLevelSet()
        //
        // Sets the drive level for DC motor control.
        //
        public void DCMotorLevelSet(short driveLevel)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 2];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_DC_MOTOR_LEVEL_SET);
                    // Signed 16-bit level, so -32768 to 32767, sent as 2 bytes at offset 1.
                    Array.Copy(BitConverter.GetBytes(driveLevel), 0, cmdBuf, p, 2); p += 2;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }




        // ---
        // 
        // MARK: * Diag()
        //
        // Runs a diagnostic command with four arguments and returns four results.
        //
        public void Diag(short a1, short a2, short a3, short a4, out short r1, out short r2, out short r3, out short r4)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 2 + 2 + 2 + 2];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_DIAG);
                    // 9-byte packet: a1 to a4 as signed 16-bit values at offsets 1, 3, 5 and 7.
                    Array.Copy(BitConverter.GetBytes(a1), 0, cmdBuf, p, 2); p += 2;
                    Array.Copy(BitConverter.GetBytes(a2), 0, cmdBuf, p, 2); p += 2;
                    Array.Copy(BitConverter.GetBytes(a3), 0, cmdBuf, p, 2); p += 2;
                    Array.Copy(BitConverter.GetBytes(a4), 0, cmdBuf, p, 2); p += 2;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                    // The reply mirrors the request: result byte, then r1 to r4 as signed 16-bit
                    // values at offsets 1, 3, 5 and 7.
                    if (replyBuf.Length < 1 + 2 + 2 + 2 + 2) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);
                    r1 = BitConverter.ToInt16(replyBuf, p); p += 2;
                    r2 = BitConverter.ToInt16(replyBuf, p); p += 2;
                    r3 = BitConverter.ToInt16(replyBuf, p); p += 2;
                    r4 = BitConverter.ToInt16(replyBuf, p); p += 2;
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }




        // ---
        // 
        // MARK: * PWMLevelPhaseSet()
        //
        // Sets the PWM drive level and phase.
        //
        public void PWMLevelPhaseSet(ushort driveLevel, ushort phase)
        {
            try
            {
                // Build the command
                byte[] cmdBuf = new byte[1 + 2 + 2];

                { // --- Build the command packet ---
                    int p = 0;
                    cmdBuf[p++] = (byte)(CommandCode.TM_PWM_LP_SET);
                    // Level at offsets 1 and 2, phase at 3 and 4, both unsigned 16-bit; 5-byte
                    // packet.
                    Array.Copy(BitConverter.GetBytes(driveLevel), 0, cmdBuf, p, 2); p += 2;
                    Array.Copy(BitConverter.GetBytes(phase), 0, cmdBuf, p, 2); p += 2;
                }

                // Send the command and get the reply
                byte[] replyBuf;
                messageTransport.Transaction(Address, cmdBuf, out replyBuf);

                if (replyBuf.Length < 1) HandleResultCode((byte)ModuleErrorCodes.ShortResultPacket);

                {   // --- Check the error code and parse the reply packet ---
                    int p = 0;
                    HandleResultCode(replyBuf[p++]);
                }
            }
            catch (Common.TransportLayerException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }



    }
}
