using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Brimerel.Automation.Motion.Devices.JalleVik;
using Brimerel.Automation.Motion.Devices.Common;
using Brimerel.Automation.Motion.Framework;
using System.Diagnostics;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor
{
    ///<summary>
    ///Provide an IMotor implementation (the Orbitor motor controller)
    ///for use with a Orbitor motion platform.
    ///</summary>
    public class OrbitorMotor : IMotor, IMotorState, IMotorOperations
    {        
        #region Construction

        /// <summary>
        /// Only builds the driver object and sets its bus address. Nothing is sent to the module
        /// until Initialise.
        /// </summary>
        public OrbitorMotor(OrbitorMotionPlatform platform, int n, ITransportLayer transport, OrbitorMotorConfiguration config)
        {
            this.platform = platform;
            this.config = config;
            this.motorNumber = n;

            motor = new Thermotor(transport);
            motor.Address = (ulong)config.Address;
        }

        #endregion

        #region Motor properties

        ///<summary>
        ///Index to identify a motor in calls to the platform.
        ///</summary>
        public int MotorNumber
        {
            get { return motorNumber; }
        }

        internal Thermotor Motor
        {
            get { return motor; }
        }

        internal OrbitorMotionPlatform Platform
        {
            get { return platform; }
        }

        internal OrbitorMotorConfiguration Config
        {
            get { return config; }
        }

        public string SerialNumber
        {
            get { return serialNumber; }
        }

		///<summary>
		///Some motors are passively homed. These motors are reported as always homed.
		///</summary>
        public bool IsPassive
        {
            get { return isPassive; }
        }

        internal OrbitorMotorCalibration MotorCalibrationData
        {
            get { return calibrationData; }
            set { calibrationData = value; }
        }

        public float MaxVelocity
        {
            get { return maxVelocity; }
            set { maxVelocity = value; }
        }

        public float MaxAcceleration
        {
            get { return maxAcceleration; }
            set { maxAcceleration = value; }
        }

        public float MaxJerk
        {
            get { return maxJerk; }
            set { maxJerk = value; }
        }

        /// <summary>
        /// Has the motor been aligned, i.e. does it know where it is?
        /// </summary>
        internal bool IsAligned
        {
            get { return isAligned; }
        }

        internal int PrecessionMultiplier
        {
            get { return precessionMultiplier; }
            set { precessionMultiplier = value; }
        }

        #endregion

        #region Motor state properties

        public bool Finished
        {
            get { return finished; }
            private set { finished = value; }
        }

        public double Voltage
        {
            get { return voltage; }
            private set { voltage = value; }
        }

        #endregion

        #region Exception translation
        /// <summary>
        /// Perform conversion from ThermotorExceptions to MoverExceptions.
        /// </summary>
        /// <param name="n">motor number to include in exception string, if needed.</param>
        /// <param name="e">thrown by the motor library on a failure.</param>
        /// <returns>The converted exception.</returns>
        internal static MoverException ThermotorExceptionToMoverException(int n, ThermotorException e)
        {
            object[] args;
            // Limit and margin errors become MotionException. Fatal, overheat, following,
            // hardware-limit, power and control errors become HardwareException. A position-align
            // error becomes NotReadyException. The exception is returned, not thrown, so callers
            // either throw it or queue it.
            switch ((Thermotor.ModuleErrorCodes)e.ModuleErrorCode)
            {
                case Thermotor.ModuleErrorCodes.MDL_ERROR_MotionErrorBase + Thermotor.ModuleError_Motion.PositiveLimit:
                case Thermotor.ModuleErrorCodes.MDL_ERROR_MotionErrorBase + Thermotor.ModuleError_Motion.NegativeLimit:
                case Thermotor.ModuleErrorCodes.MDL_ERROR_MotionErrorBase + Thermotor.ModuleError_Motion.SoftPositiveLimit:
                case Thermotor.ModuleErrorCodes.MDL_ERROR_MotionErrorBase + Thermotor.ModuleError_Motion.SoftNegativeLimit:
                case Thermotor.ModuleErrorCodes.MDL_ERROR_MotionErrorBase + Thermotor.ModuleError_Motion.LowerMargin:
                case Thermotor.ModuleErrorCodes.MDL_ERROR_MotionErrorBase + Thermotor.ModuleError_Motion.UpperMargin:
                    args = new object[] { n, e.Message };
                    return new MotionException(string.Format(CultureInfo.InvariantCulture, "Motion error on motor {0}: {1}", args), e);
                    
                case Thermotor.ModuleErrorCodes.Fatal:
                case Thermotor.ModuleErrorCodes.MotorOvertemperature:
                case Thermotor.ModuleErrorCodes.MovingError:
                case Thermotor.ModuleErrorCodes.MDL_ERROR_MotionErrorBase + Thermotor.ModuleError_Motion.SpeedFollowingError:
                case Thermotor.ModuleErrorCodes.MDL_ERROR_MotionErrorBase + Thermotor.ModuleError_Motion.HWPositiveLimit:
                case Thermotor.ModuleErrorCodes.MDL_ERROR_MotionErrorBase + Thermotor.ModuleError_Motion.HWNegativeLimit:
                case Thermotor.ModuleErrorCodes.MDL_ERROR_MotionErrorBase + Thermotor.ModuleError_Motion.PowerDisable:
                case Thermotor.ModuleErrorCodes.MDL_ERROR_MotionErrorBase + Thermotor.ModuleError_Motion.ControlError:
                    args = new object[] { n, e.Message };
                    return new HardwareException(string.Format(CultureInfo.InvariantCulture, "Hardware failure on motor {0}: {1}", args), e);
                    
                case Thermotor.ModuleErrorCodes.NotAligned:
                    args = new object[] { n, e.Message };
                    return new NotReadyException(string.Format(CultureInfo.InvariantCulture, "Error on motor {0}: {1}", args), e);
            }
            // Any code not listed above ends here, including values outside the enum.
            args = new object[] { n, e.Message };
            return new MotionPlatformException(string.Format(CultureInfo.InvariantCulture, "Error on motor {0}: {1}", args), e);
        }

        #endregion

        #region Calibration

        /// <summary>
        /// Home and Calibrate both call this, so both record the sensor edge and the index pulse
        /// with the same sequence of moves. Positions are in encoder counts. On a MoverException
        /// the motor is halted and the exception is rethrown; other exception types pass through
        /// without a halt.
        /// </summary>
        private void MeasureCalibrationMarkers(out int proxEdgePosition, out int indexPulsePosition)
        {
            try
            {
                // Object detection only stops the search when the platform is configured to halt on it.
                uint objectDetectionBits = Platform.Configuration.HaltHomingOnObjectDetection ? Config.ObjectDetectionBits : 0U;

                // Convert the move to counts.
                OrbitorJointConfiguration joint = Platform.Configuration.Joints[MotorNumber] as OrbitorJointConfiguration;

                // These are fractions of the joint maxima, not absolute values. For example, a
                // startup speed of 50 with a maximum of 200 gives 0.25. The homing fractions below
                // follow the same pattern.
                float n = (float)(joint.StartupAcceleration / joint.MaxAcceleration);
                float v = (float)(joint.StartupSpeed / joint.MaxVelocity);

                float sphh = (float)(joint.HomingAcceleration / joint.MaxAcceleration);
                float spdh = (float)(joint.HomingSpeed / joint.MaxVelocity);

                // Distance to go away from the home position before giving up
                // (this is our assumed worst-case distance from the home position plus a 5% tolerance).
                // Convert the cycle length (distance between zero on index and zero on proximity sensor)
                // into encoder counts as it will be at most the maximum distance we need to travel.
                // If there is no cycle length, we must use the range of the motor, this is for the
                // OvenRackEx motors, which don't use the index pulse.
                int move_to_prox_sensor;
                if (joint.CycleLength != 0)
                {
                    // Example: a cycle length of 10 units, 4000 counts per revolution and 5 units
                    // per turn give 1.05 * 10 * 4000 / 5 = 8400 counts. The int cast truncates
                    // toward zero.
                    move_to_prox_sensor = (int)(1.05 * joint.CycleLength * Config.CountsPerRevolution / Config.EngineeringUnitsPerTurn);
                }
                else
                {
                    move_to_prox_sensor = (int)(1.05 * (joint.MaxPosition - joint.MinPosition) * Config.CountsPerRevolution / Config.EngineeringUnitsPerTurn);
                }


                // Distance to overshoot by so we're definitely past index when we come back.
                int move_to_index_pulse = (int)(1.05 * Math.Sign(move_to_prox_sensor) * Config.CountsPerRevolution);
                
                // move_to_index_pulse takes its sign from move_to_prox_sensor and spans 1.05
                // revolutions, 4200 counts at 4000 per revolution. It is zero when
                // move_to_prox_sensor is zero. Both out values start at zero and are overwritten
                // by the reads at the end of the search.
                proxEdgePosition = 0;
                indexPulsePosition = 0;
                Platform.Finish();
                if (Config.HomeMethod == HomingMethod.Sensor)
                {
                    // inputBits is the value cached by the last PollStatus, not a fresh read. If
                    // the home input is already active, the motor first backs off the opposite way
                    // so the approach that follows can see the input change. The back-off and the
                    // approach give StopOn the same first argument and differ only in the home bit
                    // of the second.
                    if ((inputBits & (1U << Config.HomeInput)) != 0)
                    {

                        // Move away from the home switch so we don't miss it.
                        Motor.StopOn(objectDetectionBits | (1U << Config.HomeInput), objectDetectionBits, true, false);
                        Motor.MoveRelative(-Config.HomeDirection * move_to_prox_sensor,  0, 0.0F, v, n);
                        Platform.Finish();
                        UInt32 stopReason;
                        int stopPosition;
                        Motor.StopReasonGet(out stopReason, out stopPosition);
                        // objectDetectionBits is zero when halting on detection is off, so these
                        // checks can throw only when it is on.
                        if ((stopReason & objectDetectionBits) != 0)
                        {
                            throw new MotionException(Resources.ObjectSensorTripped);
                        }
                    }

                    // The object detection is used to auto halt a home on
                    // motors with a object sensor on them.
                    Motor.StopOn(objectDetectionBits | (1U << Config.HomeInput), objectDetectionBits | (1U << Config.HomeInput), true, false);

                    // Perform overshoot move.
                    Motor.MoveRelative(Config.HomeDirection * move_to_prox_sensor, 0, 0.0F, v, n);
                    Platform.Finish();
                    UInt32 stopReason2;
                    int stopPosition2;
                    Motor.StopReasonGet(out stopReason2, out stopPosition2);
                    if ((stopReason2 & objectDetectionBits) != 0)
                    {
                        throw new MotionException(Resources.ObjectSensorTripped);
                    }

                    // Stop on the edge of the home sensor, in the opposite direction this time.
                    Motor.StopOn(1U << Config.HomeInput, 0, true, false);

                    // Move onto the home again
                    Motor.MoveRelative(-Config.HomeDirection * move_to_index_pulse, 0, 0.0F, spdh, sphh);
                    // This last leg runs at the homing fractions, in reverse, and arms only the
                    // home input, so an object sensor does not stop it. Its stop position becomes
                    // proxEdgePosition.
                    Platform.Finish();
                }
                else if (Config.HomeMethod == HomingMethod.HardStop)
                {
                    // Stop on the hard stop error bit or an object sensor.
                    Motor.StopOn(objectDetectionBits | 0x40000U, objectDetectionBits | 0x40000U, true, false);

                    // Hard-stop homing has no back-off or slow leg. The single stop position is
                    // used directly as the edge.
                    Motor.MoveRelative(Config.HomeDirection * move_to_prox_sensor, 0, 0.0F, v, n);
                    Platform.Finish();
                    UInt32 stopReason;
                    int stopPosition;
                    Motor.StopReasonGet(out stopReason, out stopPosition);
                    if ((stopReason & objectDetectionBits) != 0)
                    {
                        throw new MotionException(Resources.ObjectSensorTripped);
                    }
                }
                else
                {
                    Debug.Assert(false);
                }

                // Extract the stop position.
                {
                    // Both branches leave the edge in the last stop record, so one read serves
                    // either homing method.
                    UInt32 stopReason;
                    Motor.StopReasonGet(out stopReason, out proxEdgePosition);
                }

                // Perform overshot move, stopping on the index input.
                Motor.StopOn(0x20000U, 0x20000U, true, false);

                // Example: an index direction of 1 and 4000 counts per revolution give a
                // 4800-count move, a full revolution plus margin. The direction comes from
                // IndexDirection, independently of HomeDirection.
                int overshootCounts = (int)(Config.IndexDirection * Config.CountsPerRevolution * 1.2); // How far to overshoot (arbitrarily
                                                                                                       // 20%).
                Motor.MoveRelative(overshootCounts, 0, 0.0F, spdh, sphh);
                Platform.Finish();
                
                // indexPulsePosition comes from the index position read, not from the stop record.
                Motor.IndexPositionGet(out indexPulsePosition);
            }
            catch (MoverException)
            {
                // Halting first means a failed search does not leave the motor moving. The
                // original exception is rethrown unchanged.
                Motor.Halt(false);
                throw;
            }
        }

        #endregion

        ///<summary>
        /// Enables or disables the watchdog timeout, if one is configured.
        ///</summary>
		public void EnableWatchdogTimer(bool on)
        {
            // A configured timeout of zero leaves the module watchdog untouched either way.
            // Initialise separately writes zero.
            if (Config.WatchdogTimeout != 0)
            {
                if (on)
                {
                    Motor.WatchdogSet(Config.WatchdogTimeout);
                }
                else
                {
                    Motor.WatchdogSet(0);
                }
            }
        }

        #region IMotor Implementation

        ///<summary>
        ///Initialise the motor configuration - check the motor is there, check the firmware
        ///version on the module is supported, set values up from the configuration file and
        ///clear any pending errors.
        ///</summary>
		public void Initialise()
        {
            Platform.Log(string.Format(CultureInfo.InvariantCulture, "Initialising motor {0}.", MotorNumber));
            OrbitorJointConfiguration joint = Platform.Configuration.Joints[MotorNumber] as OrbitorJointConfiguration;

            // The protocol is read here but checked only after the drive is disabled, errors are
            // cleared and the serial number is read. A rejected module is therefore still left
            // halted and disabled.
            Motor.Protocol(out supportedProtocol, out minSupportedProtocol);

            Motor.Halt(false);
            Motor.BrakeReleaseSet(false);
            Motor.DriveModeSet(Thermotor.DriveModeType.Off);

            IsLimp = false;

            Motor.ErrorClear();

            // Read motor information from the firmware ROM.
            Motor.SerialNumberGet(out serialNumber);

            if (supportedProtocol < requiredProtocol)
            {
                string s = string.Format(CultureInfo.InvariantCulture, "Motor {0} module does not support a high enough protocol version: we require {1}; found {2}",
                    this.MotorNumber, requiredProtocol, supportedProtocol);
                Platform.Log(s);
                throw new HardwareException(s);
            }

            // Initialise _specific_ motor settings which are the same for all joints.
            Motor.SettingSet("driveVoltage", (float)Platform.Configuration.DriveVoltage);

            // Initialise any generic motor settings.
            foreach (string set in Config.SettingStrings)
            {
                // Entries take the form "name=value", with the value parsed in invariant culture.
                // "maxJerk=1.5" works; "1,5" or "a=b=c" are logged and skipped. A setting the
                // module rejects with a ThermotorException is logged and the loop continues.
                if (string.IsNullOrEmpty(set))
                {
                    continue;
                }
                string[] setting = set.Split('=');
                if (setting.Length != 2 || string.IsNullOrEmpty(setting[0]) || string.IsNullOrEmpty(setting[1])
                        || !float.TryParse(setting[1], System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out float v))
                {
                    Platform.Log(string.Format(CultureInfo.InvariantCulture, "Invalid motor {0} configuration string '{1}'", this.MotorNumber, set));
                    continue;
                }
                try
                {
                    Motor.SettingSet(setting[0], v);
                }
                catch (ThermotorException e)
                {
                    Platform.Log(string.Format(CultureInfo.InvariantCulture, "Motor {0} configuration setting '{1}' failed: {2}", this.MotorNumber, set, e.Message));
                }
            }

            float cpr;
            Motor.SettingGet("encoderCountsPerRev", out cpr);
            // The float is truncated before the comparison. On a mismatch the configuration value
            // is written back, so it also overrides any encoderCountsPerRev entry in
            // SettingStrings.
            if ((long)cpr != Config.CountsPerRevolution)
            {
                Platform.Log(string.Format(CultureInfo.InvariantCulture, "Motor {0} encoderCountsPerRev does not match the configuration file.", this.MotorNumber));
                Motor.SettingSet("encoderCountsPerRev", Config.CountsPerRevolution);
            }

            // Use the magnitude of the CPR to ensure settings based on it are correct.
            // The sign of the CPR is based on the direction of homing and does not constitute the actual
            // direction of the encoder counts.
            double scale = Math.Abs(Config.CountsPerRevolution / Config.EngineeringUnitsPerTurn);

            // Compute settings based on config.
            MaxVelocity = (float)(joint.MaxVelocity * scale);
            // Example: -4000 counts per revolution and 5 units per turn give a scale of 800, so a
            // joint maximum velocity of 100 units becomes 80000 counts. Without Math.Abs, a
            // negative count would give negative limits.
            Motor.SettingSet("maxVelocity", MaxVelocity);
            MaxAcceleration = (float)(joint.MaxAcceleration * scale);
            Motor.SettingSet("maxAcceleration", MaxAcceleration);
            MaxJerk = (float)(joint.MaxJerk * scale);
            Motor.SettingSet("maxJerk", MaxJerk);

            // The homed state is restored from the HomedUserFlag bit, which Home and
            // SetActualPosition set. It therefore carries over when this object is rebuilt, as
            // long as the module keeps its flags.
            Motor.UserFlagsGet(out ushort userFlags);
            SetHomed("", ((userFlags & HomedUserFlag) != 0));

            // Always zero at start-up, whatever Config.WatchdogTimeout holds. EnableWatchdogTimer
            // turns it on later.
            Motor.WatchdogSet(0f);

            // Any alignment method outside these three marks the motor passive, which makes
            // IsHomed always true and IsLimp always false.
            switch ((Thermotor.AlignMethodType)Config.AlignmentMethod)
            {
                case Thermotor.AlignMethodType.Simple:
                case Thermotor.AlignMethodType.Symmetric:
                case Thermotor.AlignMethodType.Projective:
                    isPassive = false;
                    break;
                default:
                    isPassive = true;
                    break;
            }

            ushort error;
            // Repeats until the module reports no error. An error that keeps reasserting keeps
            // this loop running.
            do
            {
                Motor.ErrorClear();
                Motor.ErrorGet(out error);
            } while (error > 0);

            // Need to do the precession adjust.
            if (joint.CycleLength == 0)    // true for the oven rack motors.
            {
                PrecessionMultiplier = 1;
            }
            else
            {
                // Finds the smallest i from 1 to PrecessionLimit for which i cycles span a whole
                // number of turns within PrecessionEpsilon. Example: a cycle length of 7.5 with 5
                // units per turn gives 1.5 turns. i = 1 fails and i = 2 gives 3.0, so the
                // multiplier is 2.
                double ml = joint.CycleLength / Config.EngineeringUnitsPerTurn;
                for (int i = 1; i <= PrecessionLimit; ++i)
                {
                    double x1 = i * ml;
                    if (Math.Abs(Math.Round(x1) - x1) <= PrecessionEpsilon)
                    {
                        PrecessionMultiplier = i;
                        break;
                    }
                }
            }
            // Zero here means no i matched on a first initialise. Falling back to 1 keeps the
            // revolution check in Home active.
            if (PrecessionMultiplier == 0)
            {
                Platform.Log(string.Format(CultureInfo.InvariantCulture,
                    "Motor {0} unable to find a usable precession multiplier for homing!", MotorNumber));
                PrecessionMultiplier = 1;
            }
            else
            {
                Platform.Log(string.Format(CultureInfo.InvariantCulture, "Motor {0} precession multipler for homing is {1}.", MotorNumber, PrecessionMultiplier));
            }
        }

        ///<summary>
        ///Poll motor status. This is the one method that does not use realtime sequencing. We're only reading,
        ///so it shouldn't matter...
        ///</summary>
		public void PollStatus()
        {
            // Every failure is added to Platform.ErrorList rather than thrown, so a polling loop
            // keeps running after a bad read.
            try
            {
                if (Config.Enabled)
                {
                    ushort ie = 0;

                    // Alignment is latched: once the module reports anything but NotAligned, it is not
                    // queried again.
                    if (!IsAligned)
                    {
                        Motor.AlignmentStateGet(out var alignment);
                        if (alignment != Thermotor.AlignmentType.NotAligned)
                        {
                            isAligned = true;
                        }
                    }

                    Motor.Status(out bool b, out bool f, out ushort fe, out int ap, out int cp, out ushort ib);
                    ActualPosition = ap;
                    CommandedPosition = cp;
                    Finished = b;
                    inputBits = ib;

                    // When f is set, the module error code is wrapped in a ThermotorException so
                    // it goes through the same translation as thrown errors.
                    if (f)
                    {
                        Motor.ErrorGet(out ie);
                        if (ie != 0)
                        {
                            ThermotorException te = new ThermotorException(Thermotor.ModuleErrorCodesToString((Thermotor.ModuleErrorCodes)ie))
                            {
                                ModuleErrorCode = ie
                            };
                            Platform.ErrorList.Add(ThermotorExceptionToMoverException(MotorNumber, te));
                        }
                    }

                    Motor.MotorState(out int _, out float _, out float v, out float t);
                    Temperature = t;
                    Voltage = v;
                }
                else
                {
                    // A disabled motor only reports finished. Positions, temperature and voltage
                    // keep their last values.
                    finished = true;
                }
            }
            catch (TransportLayerException e)
            {
                // Not really got an index at this point to report, sadly.
                Platform.ErrorList.Add(new HardwareException(
                    string.Format(CultureInfo.InvariantCulture, Resources.MotorTransportExceptionMessage, MotorNumber, e.Message), e));
            }
            catch (ThermotorException e)
            {
                Platform.ErrorList.Add(ThermotorExceptionToMoverException(MotorNumber, e));
            }
            catch (Exception e)
            {
                Platform.ErrorList.Add(new MotionPlatformException(
                    string.Format(CultureInfo.InvariantCulture, Resources.MotorUnexpectedException, MotorNumber, e.Message), e));
            }
        }

        public bool IsLimp
        {
            get
            {
                // Passive motors are never reported limp.
                return !IsPassive && isLimp;
            }
            private set
            {
                isLimp = value;
            }
        }

        public double Temperature
        {
            get { return temperature; }
            private set { temperature = value; }
        }

        /// <summary>
        /// Passive homers are always homed.
        /// </summary>
        public bool IsHomed
        {
            get
            {
                return IsPassive || isHomed;
            }
            private set
            {
                isHomed = value;
            }
        }

        public double ActualPosition
        {
            get { return actualPosition; }
            private set { actualPosition = value; }
        }

        public double CommandedPosition
        {
            get
            {
                // When a motor is limp, set its commanded position to its actual position.
                // This prevents the platform from complaining about a following error the motor can't hold onto.
                return IsLimp ? actualPosition : commandedPosition;
            }
            private set
            {
                commandedPosition = value;
            }
        }

        public ReadOnlyCollection<double> CalibrationData
        {
            get
            {
                // The order is fixed: the offset to the index pulse first, then the position at
                // the index pulse.
                double[] v = { calibrationData.OffsetToIndexPulse, calibrationData.PositionAtIndexPulse };
                return new ReadOnlyCollection<double>(v);
            }
        }

        /// <summary>
        /// Complete a home.  Assumes the motor has been calibrated.
        /// </summary>
		public void Home(string description)
        {
            // Power is checked even for a disabled motor, which otherwise skips straight to being
            // marked homed.
            Platform.EnsurePowered();
            if (Config.Enabled)
            {
                if (!MotorCalibrationData.Valid)
                {
                    throw new CommandException(
                        string.Format(CultureInfo.InvariantCulture, Resources.MotorNotCalibrated, MotorNumber));
                }

                Platform.BeginRealtimeSequence();

                int proxEdgePosn, indexPulsePosn;
                MeasureCalibrationMarkers(out proxEdgePosn, out indexPulsePosn);

                Platform.EndRealtimeSequence();

                // Normalise the measured position by accounting for the distance
                // between the prox sensor edge and the index.
                long normalisedPosition = indexPulsePosn - proxEdgePosn;

                Platform.Log(string.Format(CultureInfo.InvariantCulture, 
                    "Homing motor {0}: Found index pulse at {1} (expected {2}).",
                    MotorNumber, normalisedPosition, MotorCalibrationData.OffsetToIndexPulse));

                // Now we have the normalised position, we can compare it to the one measured earlier when we verified
                // the joint configuration.
                double adjust = 0.0;
                // Example: 4000 counts per revolution, an expected offset of 1000 and a measured
                // 5010 give rev = 4010 / 4000 = 1.0025. With a multiplier of 2 this becomes 2.005
                // and r = 2. The error of 0.005 is within indexTolerance, so adjust = 1.0, one
                // full revolution.
                double rev = (double)(normalisedPosition - MotorCalibrationData.OffsetToIndexPulse) / Config.CountsPerRevolution;

                // If a precession multiplier needs to be applied then do so.
                if (PrecessionMultiplier >= 1)
                {
                    rev *= PrecessionMultiplier;
                    double r = Math.Round(rev);

                    // Too far from a whole number of revolutions, or too many revolutions off, is reason to give up.
                    if ((Math.Abs(r - rev) > indexTolerance) || Math.Abs(r) > PrecessionMultiplier)
                    {
                        throw new MotionException(string.Format(CultureInfo.InvariantCulture,
                            Resources.IndexNotFoundAtExpectedPosition, MotorNumber, rev / PrecessionMultiplier));
                    }
                    adjust = r / PrecessionMultiplier;
                }

                // Affect the position adjust.
                Motor.MotorPositionAdjust(MotorCalibrationData.PositionAtIndexPulse - indexPulsePosn + (int)Math.Round(adjust * Config.CountsPerRevolution));
                Platform.Finish();

                // Adjust has finished so write the flag to explain the motor has homed.
                Motor.UserFlagsSet(HomedUserFlag, HomedUserFlag);
            }

            SetHomed("", true);
        }

        /// <summary>
        /// Records where the index pulse sits and how far it is from the sensor edge. Home later
        /// compares its own measurement against this offset. Config.Enabled is not checked here.
        /// </summary>
        public void Calibrate(string description)
        {
            Platform.EnsurePowered();
            Platform.BeginRealtimeSequence();

            int proxEdgePosition, indexPulsePosition;
            MeasureCalibrationMarkers(out proxEdgePosition, out indexPulsePosition);

            Platform.EndRealtimeSequence();

            // Configure up the data on the motor object.
            MotorCalibrationData.PositionAtIndexPulse = indexPulsePosition;
            MotorCalibrationData.OffsetToIndexPulse = indexPulsePosition - proxEdgePosition;
            // Valid is set before saving, so the stored data is marked usable.
            MotorCalibrationData.Valid = true;

            // Write result to disk.
            Platform.CalibrationSave();
        }

        public void SetLimp(string description, bool limp)
        {
            if (Config.Enabled)
            {
                if (!limp)
                {
                    // Power is needed only to engage the drive; going limp works unpowered.
                    Platform.EnsurePowered();
                }
                Motor.DriveModeSet(limp ? Thermotor.DriveModeType.Off : Thermotor.DriveModeType.ClosedLoop);
                Platform.Finish();
            }

            // The flag changes even for a disabled motor, which sends nothing to the module.
            IsLimp = limp;
        }

        public void SetHomed(string description, bool homed)
        {
            IsHomed = homed;
        }

        public void SetActualPosition(string description, double position)
        {
            if (Config.Enabled)
            {
                // The position is truncated to whole counts, so 12.7 becomes 12.
                Motor.MotorPositionSet((int)position);
                Platform.Finish();

                // Directly set position flag means the motor won't lose it.
                Motor.UserFlagsSet(HomedUserFlag, HomedUserFlag);
            }

            // A disabled motor is marked homed here as well, without touching the module.
            IsHomed = true;
        }

        ///<summary>Moves to an absolute position, halting if an object sensor trips.</summary>
        public void MoveAbsolute(string description, double position)
        {
            if (Config.Enabled)
            {
                Platform.EnsurePowered();

                // Convert the move to counts.
                OrbitorJointConfiguration joint = Platform.Configuration.Joints[MotorNumber] as OrbitorJointConfiguration;

                // Write dynamics.
                float n = (float)(joint.StartupAcceleration / joint.MaxAcceleration);
                // These are the same startup fractions as the first homing leg.
                float v = (float)(joint.StartupSpeed / joint.MaxVelocity);

                Platform.BeginRealtimeSequence();

                // Halt the move if an object sensor trips.
                if (Platform.Configuration.HaltHomingOnObjectDetection && Config.ObjectDetectionBits != 0)
                {
                    Motor.StopOn(Config.ObjectDetectionBits, Config.ObjectDetectionBits, false, false);
                }

                // The position is already in counts and is truncated toward zero.
                Motor.MoveAbsolute((int)position, 0, 0.0F, v, n);
                Platform.Finish();

                Platform.EndRealtimeSequence();

                // This uses the same condition as the StopOn above, so the stop reason is read
                // only when the sensor stop was armed.
                if (Platform.Configuration.HaltHomingOnObjectDetection && Config.ObjectDetectionBits != 0)
                {
                    // Check whether an object sensor stopped the move.
                    Motor.StopReasonGet(out uint re, out int _);
                    if ((re & Config.ObjectDetectionBits) != 0)
                    {
                        throw new MotionException(Resources.ObjectSensorTripped);
                    }
                }
            }
        }

        #endregion

        #region Private properties

        /// <summary>
        /// The minimum module protocol that Initialise accepts.
        /// </summary>
        private const ushort requiredProtocol = 13;
        /// <summary>
        /// The allowed distance from a whole number in Home, measured after scaling by the
        /// precession multiplier.
        /// </summary>
        private const double indexTolerance = 0.2;

        /// <summary>
        /// The top bit of the 16-bit module user flags. It marks the motor as homed across
        /// reconnects.
        /// </summary>
        private const ushort HomedUserFlag = 0x8000;
        private const double PrecessionEpsilon = 0.000001;
        /// <summary>
        /// The upper bound on the precession multiplier searched in Initialise.
        /// </summary>
        private const int PrecessionLimit = 10;

        #endregion

        #region Private fields

        private int motorNumber;
        private Thermotor motor;
        private OrbitorMotionPlatform platform;
        private OrbitorMotorConfiguration config;
        private OrbitorMotorCalibration calibrationData;
        private ushort supportedProtocol, minSupportedProtocol;
        private string serialNumber;
        private bool isPassive;

        private float maxVelocity;
        private float maxAcceleration;
        private float maxJerk;

        private bool finished, isAligned;
        private int precessionMultiplier;

        private bool isHomed, isLimp;
        private double actualPosition, commandedPosition, temperature, voltage;
        private ushort inputBits;

        #endregion
    }
}
