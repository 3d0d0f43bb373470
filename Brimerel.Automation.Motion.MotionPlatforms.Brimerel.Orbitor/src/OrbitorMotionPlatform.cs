using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Diagnostics;
using System.Globalization;
using System.ComponentModel;
using System.Xml.Serialization;
using Brimerel.Automation.Motion.Devices.Common;
using Brimerel.Automation.Motion.Devices.JalleVik;
using Brimerel.Automation.Motion.Devices.ZenteNix;
using Brimerel.Automation.Motion.Framework;
using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;
using Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor.Motion;

namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor
{
    #region OrbitorMotionPlatform

    public class OrbitorMotionPlatform : MotionPlatform
    {
        #region Private members.

        // How often to report transport layer status.

        private const int CommunicationsLogInterval = 10000;

        // MoveTo() will poll Finish() at this interval (in milliseconds).

        private const int FinishPollingInterval = 25;

        // How long to wait for our power-down commands to be executed, at worst.

        private const int PowerDownMotorsTimeout = 20000;

        // Flag value to pass to Motor.Go() and Motor.Wait() to start the specified motors.

        public const uint MotorGoFlag = 1 << 24;

        // Flag value to pass to MotorObject.StopOn(), GoHome() and where the description includes "ManualStop", to 
        // initiate a manual-stop by pressing the Start/Stop button.

        public const uint MotorManualStopFlag = 1 << 25;

        // File from which to load the motor calibration data.

        private string calibrationFileName;

        // Motor calibration data.

        private OrbitorCalibration calibration;

        // The error list (asynchronous errors).

        private readonly List<Exception> errorList = new List<Exception>();

        // Blend planner indicating what our G-codes can handle.
        
        private BlendPlanner planner;

        // Has Finish() been called after the last move and gripper operation ended?

        private bool finished;

        // Are the motor brakes off and the servomotor enabled?

        private bool powered;

        // Used to prevent spamming drive voltage problems.

        private bool noDriveVoltageReported;

        // True if we're in an asynchronous error state.

        private bool inErrorState;

        // The transport layer.

        private global::Brimerel.Automation.Motion.Devices.ZenteNix.Transport transport;

        // Used to report errors from the transport layer.

        private TransportLayerErrorCounters lastErrorCounts;

        private ulong lastTransactionCount;

        // The broadcast thermotor device object.

        private Thermotor broadcast;

        // The power control module, if one is connected.

        private IPowerControl powerControl;


        // Collection of motors.

        private OrbitorMotor[] motor;

        // A special motor instance used for blend move planning.

        private OrbitorMotor planningMotor;

        // The same motor collection but as an IMotor implementor for the mandatory base class property Motors.

        private Collection<IMotor> motorCollection;

        // The gripper.

        private OrbitorGripper gripper;

        // Number of times realtime sequences have been started.

        private int RealtimeNesting;

        // Requested motor-power state.

        private bool poweredGoalState = true;

        #endregion

        #region Properties

        /// <summary>
        /// For the static interface this is the assigned name for the instance of the motion
        /// platform
        /// </summary>
        public override string PlatformName
        {
            get
            {
                return "Orbitor";
            }
        }

        /// <summary>
        /// Get/set the calibration file name.
        /// </summary>
        public string CalibrationFileName
        {
            get
            {
                return this.calibrationFileName;
            }
            set
            {
                this.calibrationFileName = value;
            }
        }

        /// <summary>
        /// Motor calibration.
        /// </summary>
        internal OrbitorCalibration Calibration
        {
            get
            {
                return this.calibration;
            }
            set
            {
                this.calibration = value;
            }
        }

        /// <summary>
        /// The error list (exposed so that our derived OrbitorMover class can process Move() and TimeTo() calls).
        /// </summary>
        internal List<Exception> ErrorList
        {
            get
            {
                return this.errorList;
            }
        }

        /// <summary>
        /// Our blend planner (exposed so that our derived OrbitorMover class can pass on certain calls to it).
        /// </summary>
        internal BlendPlanner Planner
        {
            get
            {
                return this.planner;
            }
        }

        #endregion

        #region Overridable properties

        /// <summary>
        /// If true, we should enable manual reprogramming of the Operator Control Box (that is, use the SmartSwitch
        /// V2.0 protocol)
        /// 
        /// If false, just use the Thermotor V1.0/2.0 protocol.
        /// 
        /// The default is true.
        /// 
        /// </summary>
        protected virtual bool UseSmartSwitch
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// If true, identify J1 as the SmartSwitch protocol terminator rather than the host.
        /// 
        /// This is for firmware v3.16 or later.
        /// 
        /// </summary>
        protected virtual bool SmartSwitchTerminator
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The power control module (can only be changed by a derived class).
        /// </summary>
        protected virtual IPowerControl PowerControl
        {
            get
            {
                return this.powerControl;
            }
            set
            {
                this.powerControl = value;
            }
        }

        #endregion

        #region Internal methods.

        #region Calibration serialisation

        /// <summary>
        /// Load the calibration file.
        /// </summary>
        internal void CalibrationLoad()
        {
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(new OrbitorCalibration().GetType());
                using (FileStream readStream = new FileStream(this.CalibrationFileName, FileMode.Open, FileAccess.Read))
                {
                    this.Calibration = xmlSerializer.Deserialize(readStream) as OrbitorCalibration;
                }

                // In case we fail to load a completely valid calibration file, construct the rest of it here.

                if (this.Calibration == null)
                {
                    // Something went really wrong.
                    this.Calibration = new OrbitorCalibration();
                    this.Log(string.Format(CultureInfo.InvariantCulture, "Calibration file '{0}' did not load correctly.", this.CalibrationFileName));
                }
            }
            catch (FileNotFoundException)
            {
                // It's not a problem.
                this.Log(string.Format(CultureInfo.InvariantCulture, "Calibration file '{0}' not found.", this.CalibrationFileName));
                this.Calibration = new OrbitorCalibration();
            }
            catch (System.Xml.XmlException xmlException)
            {
                // It's not a problem.
                this.Log(string.Format(CultureInfo.InvariantCulture, "Unable to load calibration file {0}: {1}.", this.CalibrationFileName, xmlException.Message));
                this.Calibration = new OrbitorCalibration();
            }
            catch (Exception e)
            {
                throw new MotionPlatformException(string.Format(CultureInfo.InvariantCulture, "Unable to load calibration file {0}: {1}.", this.CalibrationFileName, e.Message));
            }

            // Resize it if needed.

            while (this.Calibration.Motor.Count < Configuration.NumberOfAxes)
            {
                this.Calibration.Motor.Add(new OrbitorMotorCalibration());
            }
        }

        /// <summary>
        /// Save the calibration file.
        /// </summary>
        internal void CalibrationSave()
        {
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(this.Calibration.GetType());
                using (TextWriter textWriter = new StreamWriter(this.CalibrationFileName))
                {
                    xmlSerializer.Serialize(textWriter, this.Calibration);
                }
            }
            catch (FileNotFoundException)
            {
                this.Log(string.Format(CultureInfo.InvariantCulture, "Calibration file '{0}' not found.", this.CalibrationFileName));
            }
            catch (System.Xml.XmlException xmlException)
            {
                this.Log(string.Format(CultureInfo.InvariantCulture, "Unable to save calibration file {0}: {1}.", this.CalibrationFileName, xmlException.Message));
            }
            catch (Exception e)
            {
                throw new MotionPlatformException(string.Format(CultureInfo.InvariantCulture, "Unable to save calibration file {0}: {1}.", this.CalibrationFileName, e.Message));
            }
        }

        /// <summary>
        /// Retrieve the factory calibration file from the mover.
        /// </summary>
        private void RetrieveCalFileFromMover()
        {
            Thermotor broadcast = new Thermotor(this.transport);
            Collection<DataFile> files;

            try
            {
                files = EEUtility.GetDataFiles(broadcast);
            }
            catch (Exception e)
            {
                this.Log("Unable to retrieve factory calibration file: " + e.Message);
                return;
            }

            foreach (DataFile file in files)
            {
                if (file.Name == "Mover.cal")
                {
                    try
                    {
                        using (BinaryWriter writer = new BinaryWriter(File.Open(this.CalibrationFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite)))
                        {
                            writer.Write(file.Data);
                            writer.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        this.Log(string.Format(CultureInfo.InvariantCulture, "Unable to save factory calibration file {0}: {1}.", this.CalibrationFileName, e.Message));
                        return;
                    }

                    this.Log("Retrieved factory calibration file from the mover.");

                    return;
                }
            }

            this.Log("The mover has no factory calibration file stored on it!");
        }

        #endregion

        /// <summary>
        /// Call BeginRealtimeSequence() to start a block of commands that must be executed without any possibility of
        /// SmartSwitch being used to interrupt the addressing sequence of motors on the telegram chain.
        /// 
        /// Used always for motion command blocks and gripper commands, and also used for motor-power ON sequences.
        /// 
        /// Allowed to be nested as the simplest way of allowing MoveTo(JointLocation) and MoveTo(Location) to reuse 
        /// MoveTo(MotorLocation).
        /// 
        /// </summary>
        internal void BeginRealtimeSequence()
        {
            // Only the outermost Begin switches the watchdogs on, so nested MoveTo calls reuse one
            // sequence. This must stay paired with EndRealtimeSequence, or the watchdogs stay on.
            if (this.RealtimeNesting == 0)
            {
                // This banishes the SmartSwitch spewage:

                foreach (OrbitorMotor m in this.motor)
                {
                    if (m.Config.Enabled)
                    {
                        m.EnableWatchdogTimer(true);
                    }
                }

                Log("[Begin realtime sequence]");
            }
            this.RealtimeNesting += 1;
        }

        /// <summary>
        /// Call EndRealtimeSequence() to end a block of commands that must be executed without any possibility of
        /// SmartSwitch being used to interrupt the addressing sequence of motors on the telegram chain.
        /// 
        /// Used always for motion command blocks and gripper commands, and also used for motor-power ON sequences.
        /// 
        /// </summary>
        internal void EndRealtimeSequence()
        {
            // Only the matching outermost End switches the watchdogs off. The guard below stops
            // the count going negative when End is called after a Terminate.
            if (this.RealtimeNesting == 1)
            {
                foreach (OrbitorMotor m in this.motor)
                {
                    if (m.Config.Enabled)
                    {
                        m.EnableWatchdogTimer(false);
                    }
                }

                Log("[End realtime sequence]");
            }
            if (this.RealtimeNesting > 0)
            {
                this.RealtimeNesting -= 1;
            }
        }

        /// <summary>
        /// Call TerminateRealtimeSequence() to possibly terminate a realtime sequence mid way.
        /// 
        /// Usually used in association with MoveTo/MoveSequence exceptions. 
        /// 
        /// </summary>
        internal void TerminateRealtimeSequence()
        {
            // Forces the nesting count to zero whatever the depth, so that later End calls in
            // unwound callers do nothing.
            if (this.RealtimeNesting != 0)
            {
                foreach (OrbitorMotor m in this.motor)
                {
                    if (m.Config.Enabled)
                    {
                        m.EnableWatchdogTimer(false);
                    }
                }

                Log("[Terminate realtime sequence]");
                this.RealtimeNesting = 0;
            }
        }

        /// <summary>
        /// Throws an exception if the robot is not powered and has a drive voltage.  
        /// </summary>
        internal void EnsurePowered()
        {
            if (!this.powered || !HaveDriveVoltage())
            {
                throw new NotReadyException(Resources.NotPowered);
            }
        }

        /// <summary>
        /// Return true if the drive voltage is adequate.  
        /// </summary>
        internal bool HaveDriveVoltage()
        {
            bool result = true;
            foreach (OrbitorMotor m in this.motor)
            {
                if (m.Config.Enabled)
                {
                    // A motor counts as unpowered below 90% of the configured drive voltage. For
                    // example, with 48 V the threshold is 43.2 V. Disabled motors are ignored.
                    if (m.Voltage < Configuration.DriveVoltage * 0.9)
                    {
                        result = false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Return true if all motors are magnetically aligned.
        /// </summary>
        internal bool AllMotorsAligned()
        {
            bool aligned = true;

            foreach (OrbitorMotor m in this.motor)
            {
                if (!m.Config.Enabled)
                {
                    // Ignore it.
                }
                else if (m.IsPassive)
                {
                    // Ignore it when deciding.
                }
                else
                {
                    // Passive and disabled motors never block alignment.
                    aligned &= m.IsAligned;
                }
            }

            return aligned;
        }

        /// <summary>
        /// PowerDownMotors() is the counterpart of PowerUpMotors():  It executes the instructions 
        /// necessary to turn off the robot servomotors and then it waits for them to finish.
        /// 
        /// When the brakes have fully engaged, it's safest to remove power by passing the appropriate 
        /// argument.  If a controlled stop command is being executed, however, do not wait for the 
        /// brakes to engage.
        /// 
        /// </summary>
        /// <param name="waitForBrakesToEngageFully"></param>
        private void PowerDownMotors(bool waitForBrakesToEngageFully)
        {
            // Set the flag immediately.

            this.powered = false;

            // Turn off the flags according to our brake engagement behaviour. 

            try
            {
                // The broadcast commands go out first, then each active motor is addressed
                // individually below. This is done in case a broadcast is missed.
                this.broadcast.BrakeReleaseSet(false);

                if (waitForBrakesToEngageFully)
                {
                    // Drive power is removed only after the brakes have had time to engage.
                    // Callers that are reacting to a fault pass false and skip this wait.
                    Thread.Sleep(Configuration.BrakeEngagementDelay);
                }

                this.broadcast.DriveModeSet(Thermotor.DriveModeType.Off);

            }
            catch
            {
                // Because this might fail depending on what state we died under.
            }

            // Turn off our flags and wait until the controllers say they're finished (for at most 20 seconds).

            int powerChangesMade = 0;

            foreach (OrbitorMotor m in this.motor)
            {
                if (m.Config.Enabled && !m.IsPassive)
                {
                    try
                    {
                        m.Motor.BrakeReleaseSet(false);
                        m.Motor.DriveModeSet(Thermotor.DriveModeType.Off);
                        ++powerChangesMade;
                    }
                    catch
                    {
                        // Because this might fail depending on what state we died under.
                    }
                }
            }

            // The wait is bounded at PowerDownMotorsTimeout. On timeout it returns silently,
            // without raising an error.
            if (powerChangesMade != 0)
            {
                Stopwatch timer = new Stopwatch();
                timer.Start();
                while (true)
                {
                    // The loop waits through PollStatus rather than Finish, so queued errors are
                    // never thrown from inside a power-down.
                    this.PollStatus();
                    if (this.finished)
                    {
                        break;
                    }
                    if (timer.Elapsed.TotalMilliseconds > PowerDownMotorsTimeout)
                    {
                        break;
                    }
                    Thread.Sleep(FinishPollingInterval);
                }
                timer.Stop();

            }
        }

        /// <summary>
        /// Turns the power on, releases the brakes.
        /// </summary>
        private void PowerUpMotors()
        {
            // Set the flag right away.

            this.powered = false;

            //  Check that we can do it first.  Status polling will not happen until
            //  after we've returned to the user.

            if (!HaveDriveVoltage())
            {
                throw new NotReadyException(Resources.NoDriveVoltage);
            }

            // Turn on our flags and wait until the controllers say they're finished.

            try
            {
                foreach (OrbitorMotor m in this.motor)
                {
                    if (m.Config.Enabled && !m.IsPassive)
                    {
                        m.Motor.BrakeReleaseSet(true);
                        // Limp motors get power but keep the drive Off; the others go ClosedLoop.
                        m.Motor.DriveModeSet(m.IsLimp ? Thermotor.DriveModeType.Off : Thermotor.DriveModeType.ClosedLoop);
                    }
                }

                // Finish may throw asynchronous errors. The handler below then powers down and
                // clears the goal, so Activity will not keep retrying.
                this.Finish();

                this.powered = true;
                this.noDriveVoltageReported = false;
            }
            catch
            {
                // Set this to false to indicate that we are not powered.

                this.PowerDownMotors(true);

                // Prevents Activity from automatically re-powering after a failed power-up.
                this.poweredGoalState = false;

                throw;
            }
        }

        /// <summary>
        /// HaltAllMotors() tries to halt all motors immediately without any regard for what might go
        /// wrong as a result.  It's used during emergency stops when an exception has already been
        /// thrown and we don't intend to resume operations without conscious user action.
        /// 
        /// </summary>
        internal void HaltAllMotors()
        {
            try
            {
                // Because I don't trust the behaviour of the broadcast address:

                this.broadcast.Halt(true);
                // Each enabled motor is halted individually as well as by the broadcast. Transport
                // and Thermotor failures are swallowed, because this runs on error paths.
                this.gripper.StopGripper();

                for (int i = 0; i < Configuration.NumberOfAxes; i++)
                {
                    if (this.motor[i].Config.Enabled)
                    {
                        this.motor[i].Motor.Halt(true);
                    }
                }
            }
            catch (TransportLayerException)
            {
                // Nothing you can do at this point.
            }
            catch (ThermotorException)
            {
                // Nothing you can do at this point.
            }
        }

        internal void ManualStopAllMotors()
        {
            try
            {
                this.broadcast.Go(OrbitorMotionPlatform.MotorManualStopFlag);
            }
            catch ( TransportLayerException )
            {
                // Nothing you can do at this point.
            }
            catch ( ThermotorException )
            {
                // Nothing you can do at this point.
            }
        }

        /// <summary>
        /// Polls the power control module, the motors and the gripper, halts or manually stops the motors
        /// when requested, and reports the communications statistics.
        /// </summary>
        protected void PollStatus()
        {
            // The previous overall finished state is passed on before it is recomputed below.
            this.PowerControl.PollStatus(this.finished);

            bool finished = true;
            bool hardwarebusy = false;
            bool manualstopped = false;

            for (int i = 0; i < Configuration.NumberOfAxes; i++)
            {
                OrbitorMotor m = this.motor[i];

                m.PollStatus();
                finished &= m.Finished;
            }

            this.gripper.PollStatus();

            // Check for a quick stop.

            hardwarebusy = (this.ErrorList.Count != 0 || this.AbortFlag) && !finished;

            if (hardwarebusy)
            {
                this.HaltAllMotors();
            }

            // 'manualstopped' is only for I/O-controlled grippers during move transition modifiers.
            // We don't want to halt the motors for that one because we're coordinated with the gripper.

            manualstopped = this.ManualStopFlag && !finished;

            if (manualstopped)
            {
                // The flag is consumed so that only one manual-stop Go is broadcast per request.
                this.ManualStopFlag = false;
                this.ManualStopAllMotors();
            }

            // Check for motor power shutdown due to error or by user command.

            this.finished = finished && this.gripper.Finished;

            // Voltage loss is checked only while idle and powered. It queues a single
            // drive-voltage error, unless one is already pending, and powers down without waiting
            // for the brakes.
            if (this.finished && this.powered && !HaveDriveVoltage())
            {
                if (this.ErrorList.Count == 0)
                {
                    ThermotorException driveVoltageException = new ThermotorException(Thermotor.ModuleErrorCodesToString(Thermotor.ModuleErrorCodes.DriveUndervoltage));
                    driveVoltageException.ModuleErrorCode = (int)Thermotor.ModuleErrorCodes.DriveUndervoltage;

                    this.ErrorList.Add(new NotReadyException(Resources.NoDriveVoltage, driveVoltageException));
                }

                this.PowerDownMotors(false);
            }

            // Report communications.

            if ((this.transport.TransactionCount >= (this.lastTransactionCount + CommunicationsLogInterval))
             || (this.transport.ErrorCounters != this.lastErrorCounts))
            {
                this.lastTransactionCount = this.transport.TransactionCount;
                this.lastErrorCounts = this.transport.ErrorCounters;
                this.Log(string.Format(CultureInfo.InvariantCulture, "Communications: {0} transactions, {1} timeout, {2} sequence, {3} i/o, {4} checksum, {5} header",
                    this.lastTransactionCount,
                    this.lastErrorCounts.TimeoutErrorCount,
                    this.lastErrorCounts.SequenceErrorCount,
                    this.lastErrorCounts.IOErrorCount,
                    this.lastErrorCounts.ChecksumErrorCount,
                    this.lastErrorCounts.HeaderErrorCount));
            }
        }

        /// <summary>
        /// Discard the subsequent errors if there is more than one area in error.
        /// </summary>
        private void DiscardSubsequentErrors()
        {
            while (this.errorList.Count > 1)
            {
                this.errorList.RemoveAt(1);
            }
        }

        /// <summary>
        /// PollStatus() caches asynchronous error codes in ErrorList rather than throwing them.  This method
        /// analyses the first cached error and, depending on its kind, powers down the motors and/or discards
        /// the subsequent errors.  The error itself stays in the list so that it can be thrown or reported.
        /// 
        /// </summary>
        internal void AnalyseErrorsAndTakeAction()
        {
            if (this.ErrorList.Count == 0)
            {
                return;
            }

            // Stays set until ClearErrors. Activity will not re-power while it is set.
            this.inErrorState = true;

            while (this.ErrorList.Count != 0)
            {
                Exception pendingException = this.ErrorList[0];

                // If a transport layer error happened, report only the first error.

                TransportLayerException TLException = pendingException.InnerException as TransportLayerException;

                if (TLException != null)
                {
                    // We shouldn't report all the subsequent errors.

                    this.DiscardSubsequentErrors();

                    return;
                }

                // If a thermotor error happened, act according to its module error code.

                ThermotorException thermotorException = pendingException.InnerException as ThermotorException;

                if (thermotorException != null)
                {
                    // A personality mismatch is dropped when other errors are queued, so the real
                    // fault behind it is handled instead.
                    if (thermotorException.ModuleErrorCode == (int)Thermotor.ModuleErrorCodes.ModelNumberNotPersonalityNumber)
                    {
                        // This error is cancelled if other motors suffer faults.

                        if (this.ErrorList.Count > 1)
                        {
                            this.ErrorList.RemoveAt(0);
                            continue;
                        }
                    }

                    Thermotor.ModuleErrorCodes code = (Thermotor.ModuleErrorCodes)thermotorException.ModuleErrorCode;

                    switch (code)
                    {
                        case Thermotor.ModuleErrorCodes.FaultShutdown:
                        case Thermotor.ModuleErrorCodes.PositionFaultShutdown:
                        case Thermotor.ModuleErrorCodes.DriveUndervoltage:
                        case Thermotor.ModuleErrorCodes.CurrentFaultShutdown:
                            PowerDownMotors(false);
                            DiscardSubsequentErrors();
                            break;

                        case Thermotor.ModuleErrorCodes.PowerDown:
                        case Thermotor.ModuleErrorCodes.MotorPowerDown:
                            PowerDownMotors(false);
                            DiscardSubsequentErrors();
                            break;

                        case Thermotor.ModuleErrorCodes.AddressGroupSpam:
                        case Thermotor.ModuleErrorCodes.InvalidAlignmentGroup:
                            this.DiscardSubsequentErrors();
                            break;

                        case Thermotor.ModuleErrorCodes.Command:
                        case Thermotor.ModuleErrorCodes.HoldingError:
                            PowerDownMotors(false);
                            break;

                        default:
                            PowerDownMotors(false);
                            break;
                    }

                    // Only the first error is acted on. The loop repeats only after dropping a
                    // personality mismatch.
                    return;
                }
                else
                {
                    PowerDownMotors(false);
                    return;
                }
            }
            return;
        }

        internal void ThrowAsynchErrorException()
        {
            if (ErrorList.Count != 0)
            {
                // Removes and throws only the first error. Later ones stay queued for the next
                // call.
                Exception pendingException = this.errorList[0];

                this.errorList.RemoveAt(0);

                throw pendingException;
            }
        }

        /// <summary>
        /// Waits until all in-flight commands complete.
        /// 
        /// Will PollStatus() and AnalyseErrorsAndTakeAction() and ThrowAsynchErrorException() successfully, which
        /// means that it's important to call TerminateRealtimeSequence() when any MoveTo() and MoveSequence() are
        /// completing.
        /// 
        /// </summary>
        internal void Finish()
        {
            while (true)
            {
                // Poll the platform and check the error list.

                this.PollStatus();
                this.AnalyseErrorsAndTakeAction();

                // Errors terminate any realtime sequence.

                if (this.errorList.Count != 0)
                {
                    // The sequence is terminated before throwing, so the watchdogs are not left
                    // enabled when the exception unwinds past EndRealtimeSequence.
                    TerminateRealtimeSequence();
                }

                this.ThrowAsynchErrorException();

                if (this.AbortFlag)
                {
                    this.HaltAllMotors();
                    TerminateRealtimeSequence();

                    // The abort request is consumed, so a single abort raises a single
                    // HaltException.
                    this.AbortFlag = false;

                    throw new HaltException(Resources.HaltCommandReceived);
                }

                // Exit loop when finished.

                if (this.finished)
                {
                    break;
                }

                // Otherwise don't spam the hardware continually.

                Thread.Sleep(FinishPollingInterval);
            }
        }

        internal void WaitForGripper(long timeout)
        {
            Stopwatch timer = new Stopwatch();
            timer.Start();
            while (true)
            {
                // A timeout of -1 waits forever. Asynchronous errors are still thrown on each
                // pass.
                if (timeout != -1 && (timer.Elapsed.TotalMilliseconds > timeout))
                {
                    throw new MotionException("Timeout waiting on gripper");
                }
                this.PollStatus();
                this.AnalyseErrorsAndTakeAction();
                this.ThrowAsynchErrorException();
                if ( ! gripper.Finished ) {
                    Thread.Sleep(FinishPollingInterval);
                } else {
                    break;
                }
            }
            timer.Stop();
        }

        /// <summary>
        /// Wait up to 5 seconds for the gripper state to change.
        /// </summary>
        internal void WaitForGripper()
        {
            // 5000 ms is the default gripper timeout.
            this.WaitForGripper(5000);
        }

        /// <summary>
        /// Wrap the commanded motor location into the range specified for each motor in the platform setup.
        /// </summary>
        private bool WrapCoordinates()
        {
            // Check the recovery level, bail out if it's nonzero.

            if (this.Mover.RecoveryLevel != 0)
            {
                return false;
            }

            MotorLocation commandedLocation = this.CommandedMotorLocation;
            JointLocation commandedJointLocation = this.Configuration.Kinematics.ToJoint(commandedLocation);

            JointLocation wrappedLocation = new JointLocation(commandedJointLocation);

            for (int i = 0; i < this.Configuration.NumberOfAxes; i++)
            {
                OrbitorJointConfiguration joint = this.Configuration.Joints[i] as OrbitorJointConfiguration;

                if (joint.CoordinateWrapEnable && joint.CycleLength != 0)
                {
                    // Brings the joint into the half-open window [offset, offset + cycle). For
                    // example, with cycle 360 and offset -180, 190 becomes -170. A zero cycle
                    // length is skipped, because these loops would never end.
                    while (wrappedLocation[i] < joint.CoordinateWrapOffset)
                    {
                        wrappedLocation[i] += joint.CycleLength;
                    }

                    while (wrappedLocation[i] >= (joint.CycleLength + joint.CoordinateWrapOffset))
                    {
                        wrappedLocation[i] -= joint.CycleLength;
                    }
                }
            }

            MotorLocation wrappedMotorLocation = this.Configuration.Kinematics.ToMotor(wrappedLocation);

            // Commit the changes only on motors that have changed, since we'd rather not issue commands if we don't have to.

            bool commandsIssued = false;

            for (int i = 0; i < this.Configuration.NumberOfAxes; i++)
            {
                OrbitorMotor motor = this.motor[i];

                if (motor == null || !motor.Config.Enabled)
                {
                    continue;
                }

                else if (commandedLocation[i] != wrappedMotorLocation[i])
                {
                    // Only the controller's position register is shifted, by the wrapped
                    // difference. No motion is commanded.
                    motor.Motor.MotorPositionAdjust((int)(wrappedMotorLocation[i] - commandedLocation[i]));
                    commandsIssued = true;
                }
            }

            return commandsIssued;
        }

        /// <summary>
        /// Performs the part of one move that involves moving the axes to the destination (or as close
        /// to it as possible without entering a detection zone) and optionally doing nothing else
        /// However no other system operations are included.
        /// 
        /// </summary>
        /// <param name="location">The location the individual axes are supposed to go to should.</param>
        /// <param name="vector">Which of the axes need to move.</param>
        private void DoCoordinatedMove(MotorLocation location, uint vector, MotionSettings settings, MoveElementOptions options)
        {
            // Get the distances the motors have to move

            MotorLocation commandedLocation = this.CommandedMotorLocation;

            // Create a set of parameters that force all axes to complete their moves simultaneously.

            int mostDominantMotor = -1;
            double mostDominantMotorDistance = 0;
            float minimumBaselineVelocity = float.MaxValue;
            float minimumBaselineAcceleration = float.MaxValue;
            float minimumBaselineJerk = float.MaxValue;

            for (int i = 0; i < Configuration.NumberOfAxes; i++)
            {
                OrbitorMotor m = this.Motors[i] as OrbitorMotor;

                // A motor is dropped if it is disabled, not in the vector, or within 0.1 counts of
                // its target. This keeps the distance divisions below away from zero.
                if (!m.Config.Enabled || ((vector & (1 << i)) == 0) || Math.Abs(location[i] - commandedLocation[i]) <= 0.1)
                {
                    // Case 1: The motor is no longer included in the move.

                    vector &= ~((uint)1 << i);

                }

                else if (m.IsPassive)
                {
                    // Case 2: It's passive, so stay out of its way and don't let it affect other motor's profiles.

                    vector &= ~((uint)1 << i);
                }

                else if (m.IsLimp)
                {
                    // Case 3: It's not passive and it shouldn't be limp.

                    throw new NotReadyException(string.Format(CultureInfo.InvariantCulture, Resources.MotorIsLimp, i));
                }

                else
                {
                    // Case 4: It might be doing something interesting.

                    double distanceToEndpoint = location[i] - commandedLocation[i];

                    // Each limit is divided by this motor's distance, so it is a rate in "move
                    // fractions" per second rather than counts. Taking the minimum across motors
                    // gives a profile every motor can follow, and all axes finish together.
                    // Example: 1000 counts at 5000 counts/s scales to 5/s, 4000 counts at 8000
                    // counts/s to 2/s, so 2/s is used. distanceToEndpoint is never zero here
                    // because moves of 0.1 counts or less were dropped in case 1.
                    float distanceScaledMaximumVelocity = (float)Math.Abs(m.MaxVelocity * settings.Velocity / distanceToEndpoint);
                    float distanceScaledMaximumAcceleration = (float)Math.Abs(m.MaxAcceleration * settings.Acceleration / distanceToEndpoint);
                    float distanceScaledMaximumJerk = (float)Math.Abs(m.MaxJerk * settings.Jerk / distanceToEndpoint);

                    if (minimumBaselineVelocity > distanceScaledMaximumVelocity)
                    {
                        minimumBaselineVelocity = distanceScaledMaximumVelocity;
                    }

                    if (minimumBaselineAcceleration > distanceScaledMaximumAcceleration)
                    {
                        minimumBaselineAcceleration = distanceScaledMaximumAcceleration;
                    }

                    if (minimumBaselineJerk > distanceScaledMaximumJerk)
                    {
                        minimumBaselineJerk = distanceScaledMaximumJerk;
                    }

                    if (Math.Abs(distanceToEndpoint) > mostDominantMotorDistance)
                    {
                        mostDominantMotorDistance = Math.Abs(distanceToEndpoint);
                        mostDominantMotor = i;
                    }
                }
            }

            // No enabled motor needs to move more than 0.1 counts, so nothing is sent and no Go is
            // broadcast.
            if (mostDominantMotorDistance == 0)
            {
                return;
            }

            // To guarantee shape ananogy and adequate control, run the motors at a velocity and other
            // kinematics achievable by all motors.  Do not let accelerations approach any motor's
            // rampup limit, either.

            Debug.Assert(mostDominantMotor != -1);

            float plannedDuration, plannedStartVelocity, plannedEndVelocity, plannedMaxVelocity, plannedMaxAcceleration;

            // Plans a normalised move over the unit path with the shared limits, starting and ending
            // at rest: the first two arguments are its start and end velocities. Only the maximum
            // velocity and maximum acceleration outputs are used below, where each motor rescales
            // them to its own distance.
            this.planningMotor.Motor.PlanParametric(0, 0, minimumBaselineVelocity, minimumBaselineAcceleration, minimumBaselineJerk, 
                                    out plannedDuration, out plannedStartVelocity, out plannedEndVelocity, out plannedMaxVelocity, out plannedMaxAcceleration);

            // Dispatch the move.

            uint motorsWithDetectionZonesInvolved = 0;

            for (int i = 0; i < Configuration.NumberOfAxes; i++)
            {
                OrbitorMotor m = this.Motors[i] as OrbitorMotor;

                // Ignore it if it's off.

                if (!m.Config.Enabled)
                {
                    continue;
                }

                // Ignore it if it doesn't go.

                if ((vector & (1 << i)) == 0)
                {
                    continue;
                }

                // Ignore it if it's not going to move.

                if (commandedLocation[i] == location[i])
                {
                    continue;
                }

                // Get how far the motor has to go.

                double distance = Math.Abs(location[i] - commandedLocation[i]);

                // Makes the motor hold this move until the broadcast Go with the same flag, so
                // every axis starts on one telegram.
                m.Motor.Wait(MotorGoFlag, MotorGoFlag);

                if (m.Config.ObjectDetectionBits != 0  && ((options & (MoveElementOptions.StopOnObjectDetected | MoveElementOptions.ErrorOnObjectDetected)) != 0))
                {
                    // Makes the motor stop when its object-detection bits are raised. Object
                    // detection takes precedence over manual stop for a motor with detection bits,
                    // because this is an else-if chain.
                    m.Motor.StopOn(m.Config.ObjectDetectionBits, m.Config.ObjectDetectionBits, false, false);
                    motorsWithDetectionZonesInvolved |= (uint)1 << i;
                }

                else if (((options & MoveElementOptions.ManualStopAllowed) != 0))
                {
                    m.Motor.StopOn(MotorManualStopFlag, MotorManualStopFlag, false, false);
                    motorsWithDetectionZonesInvolved |= (uint)1 << i;
                }

                // Each motor rescales the shared durations by its own distance, which keeps the
                // axes in proportion.
                m.Motor.MoveAbsolute((int)location[i], 0, 0, (float)(plannedMaxVelocity * distance / m.MaxVelocity), (float)(plannedMaxAcceleration * distance / m.MaxAcceleration));
            }

            // Releases every motor that was armed with Wait(MotorGoFlag) at once.
            broadcast.Go(MotorGoFlag);

            this.Finish();

            for (int i = 0; i < Configuration.NumberOfAxes; i++)
            {
                OrbitorMotor m = this.Motors[i] as OrbitorMotor;

                if ((motorsWithDetectionZonesInvolved & ((uint)1 << i)) != 0)
                {
                    uint stopFlags;
                    int commandAborts;

                    // Only motors that had a stop condition armed are asked why they stopped. Only
                    // object detection raises an error, and only when OptionAbortOnOD is set.
                    m.Motor.StopReasonGet(out stopFlags, out commandAborts);

                    bool objectDetected = ((stopFlags & m.Config.ObjectDetectionBits) != 0);

                    if (objectDetected)
                    {
                        if ((options & MoveElementOptions.ErrorOnObjectDetected) != 0)
                        {
                            // This is thrown after Finish(), so the realtime sequence opened by
                            // the caller is still open here.
                            throw new MotionException(Resources.ObjectSensorTripped);
                        }

                        if ((options & MoveElementOptions.StopOnObjectDetected) != 0)
                        {
                            // No op - we'd be out of the detection zone already since it caused a stop.
                        }

                        if ((options & MoveElementOptions.ManualStopAllowed) != 0)
                        {
                            // No op - we'd be out of the detection zone already since it caused a stop.
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Configuration.
        /// </summary>
        public new OrbitorMoverConfiguration Configuration
        {
            get
            {
                return (OrbitorMoverConfiguration)base.Configuration;
            }
        }

        /// <summary>
        /// A readonly property to get the collection of motors. 
        /// </summary>
        public override Collection<IMotor> Motors
        {
            get
            {
                return motorCollection;
            }
        }

        /// <summary>
        /// A read only property to set the gripper object within a motion platform
        /// </summary>
        public override IGripper Gripper
        {
            get
            {
                return gripper;
            }
        }

        /// <summary>
        /// A read only property to determine if the motors are powered.true if the motors are
        /// powered
        /// </summary>
        public override bool Powered
        {
            get
            {
                return powered;
            }
        }

        /// <summary>
        /// A read only property to determine if the mover is in an asynchronous error state.
        /// </summary>
        public override bool InErrorState
        {
            get
            {
                return this.inErrorState;
            }
        }

        /// <summary>
        /// Connect opens the serial port and builds the communications structures.
        /// </summary>
        public override void Connect()
        {
            base.Connect();

            bool connected = false;

            try
            {
                Log("Opening connections to the mover hardware...");

                // Resources built here are released in the catch block if any later step fails.
                SerialPort sp = new SerialPort(Configuration.SerialPort);

                this.transport = new Transport(sp);
                this.transport.SmartSwitchTerminator = this.SmartSwitchTerminator;
                this.transport.UseSmartSwitch = this.UseSmartSwitch;
                this.transport.Open();

                lastTransactionCount = 0;

                this.broadcast = new Thermotor(this.transport);
                // 255 is used as the broadcast address for the chain.
                this.broadcast.Address = 255;

                // Capture the factory calibration from the mover.

                if (!File.Exists(CalibrationFileName))
                {
                    RetrieveCalFileFromMover();
                }

                // Load the factory motor calibration file.

                this.CalibrationLoad();

                // CalibrationLoad pads the motor list, so every axis index below has an entry.
                Debug.Assert(this.Calibration != null && this.Calibration.Motor.Count >= Configuration.NumberOfAxes);

                // Build variable-membered, or extended, motor objects.

                this.motor = new OrbitorMotor[Configuration.NumberOfAxes];

                for (int i = 0; i < Configuration.NumberOfAxes; i++)
                {
                    this.motor[i] = new OrbitorMotor(this, i, this.transport, Configuration.Motors[i] as OrbitorMotorConfiguration);
                    this.motor[i].MotorCalibrationData = this.Calibration.Motor[i];
                }

                //  Build the motor interface collection.

                this.motorCollection = new Collection<IMotor>(this.motor);

                //  Set the gripper up based on what kind of gripper is being used

                switch (Configuration.Gripper.GripperType)
                {
                    case GripperType.None:
                        this.gripper = new OrbitorGripper(this);
                        break;
                    case GripperType.Servo:
                        this.gripper = new OrbitorServoGripper(this, this.transport, this.Configuration.Gripper as OrbitorServoGripperConfiguration);
                        break;
                    case GripperType.Air:
                    case GripperType.TruBalance:
                        this.gripper = new OrbitorIOGripper(this, this.transport, this.Configuration.Gripper as OrbitorIOGripperConfiguration);
                        break;
                    default:
                        gripper = new OrbitorGripper(this);
                        throw new MotionPlatformException(Resources.UnsupportedGripperType);
                }

                if (this.PowerControl == null)
                {
                    this.PowerControl = new OrbitorPowerControl();
                }
                // A missing power module is fatal only when RequirePowerControl is set. Otherwise
                // a NullPowerControl stands in, so PollStatus can always call it.
                if ( this.PowerControl.TryConnect(this, this.transport)) {
                    Log(String.Format( CultureInfo.InvariantCulture, "Found power control module: {0}", this.PowerControl.Id));
                }  else {
                    if ( this.Configuration.RequirePowerControl ) {
                        Log("No power control module found, but we require one for safe operation.");
                        throw new HardwareException(Resources.NoMoverLinkModuleFound);
                    } else {
                        Log("No power control module found.");
                        this.PowerControl = new NullPowerControl();
                        this.PowerControl.TryConnect(this, this.transport);
                    }
                }

                // Send startup commands which are good for all motors.

                planningMotor = null;

                foreach (OrbitorMotor m in motor)
                {
                    if (m.Config.Enabled)
                    {
                        // Initialise the motor record, and note it for blend planning if necessary.

                        m.Initialise();

                        // The first enabled motor is used for blend planning. If none is enabled,
                        // it stays null and DoCoordinatedMove cannot plan.
                        if (planningMotor == null)
                        {
                            this.planningMotor = m;
                        }
                    }
                }

                this.gripper.Initialise();

                // Turn on the PIC power control module to supply 48VDC to the motor.

                this.PowerControl.PowerOn();

                this.PollStatus();

                connected = true;
            }

            catch (Exception e)
            {
                if (this.transport != null)
                {
                    this.transport.Close();
                    this.transport.Dispose();
                    this.transport = null;
                }

                // Turn off the power control module.

                if (this.PowerControl != null)
                {
                    this.PowerControl.Disconnect();
                    if (this.PowerControl is IDisposable)
                    {
                        (this.PowerControl as IDisposable).Dispose();
                    }
                    this.PowerControl = null;
                }

                this.Log(string.Format(CultureInfo.InvariantCulture, "Connect() failed: {0}", e.Message));

                throw;
            }
            finally
            {
                if (!connected)
                {
                    // Undo the base connection on abnormal exits.

                    base.Disconnect();
                }
            }

            this.Log("Connected.");
        }

        /// <summary>
        /// Disconnect closes the serial port and any user files that it may hold open.
        /// </summary>
        public override void Disconnect()
        {
            this.Log("Disconnecting...");

            // Turn off the power control module.

            if (this.PowerControl != null)
            {
                this.PowerControl.Disconnect();
                if (this.PowerControl is IDisposable)
                {
                    (this.PowerControl as IDisposable).Dispose();
                }
                this.PowerControl = null;
            }

            if (this.transport != null)
            {
                this.transport.Close();
                this.transport = null;
            }

            base.Disconnect();
        }

        /// <summary>
        /// Immediately stops all axes, gripper and power.
        /// </summary>
        /// <param name="description">A description that will give the user and/or technical
        /// support a clue why it happened.</param>
        public override void Shutdown(string description)
        {
            this.Log("Shutting down...");

            try
            {
                // Wait for the brakes to engage fully before the power goes.

                if (this.transport != null)
                {
                    // Skipped when never connected, because the broadcast and motors do not exist
                    // yet.
                    this.PowerDownMotors(true);
                }
            }
            catch (TransportLayerException)
            {
                /* do nothing */
            }
            catch (ThermotorException)
            {
                /* do nothing */
            }
            catch (HaltException)
            {
                /* do nothing */
            }

            base.Shutdown(description);
        }

        /// <summary>
        /// Activity() looks for asynchronous errors.  Executes methods needed for polling.
        /// </summary>
        public override void Activity()
        {
            this.PollStatus();
            this.AnalyseErrorsAndTakeAction();

            while (this.ErrorList.Count != 0)
            {
                // MoverException errors are reported as asynchronous errors. Any other type is
                // removed and rethrown, leaving the rest queued.
                if (this.ErrorList[0] as MoverException != null)
                {
                    this.AsynchError(this.ErrorList[0] as MoverException);
                    this.ErrorList.RemoveAt(0);
                }
                else
                {
                    Exception e = this.ErrorList[0];
                    this.ErrorList.RemoveAt(0);
                    throw e;
                }
            }

            // Check for error state and restart motors when it's gone.

            if (this.inErrorState || this.ErrorList.Count != 0)
            {
                return;
            }

            // Restart motor power if it should be on.

            if (this.poweredGoalState && !this.Powered && this.HaveDriveVoltage() && this.AllMotorsAligned())
            {
                try
                {
                    this.PowerUpMotors();
                }
                catch (ThermotorException)
                {
                    // Not a problem, may not be ready.
                }
                catch (MoverException)
                {
                    // Not a problem, may not be ready.
                }
            }
        }

        /// <summary>
        /// Clear motors and recover from asynchronous errors.
        /// </summary>
        public override void ClearErrors()
        {
            // Iteratively tell them all to clear errors with a synchronous command.

            foreach (OrbitorMotor m in this.motor)
            {
                if (m.Config.Enabled)
                {
                    try
                    {
                        m.Motor.ErrorClear();
                    }
                    catch (ThermotorException e)
                    {
                        throw OrbitorMotor.ThermotorExceptionToMoverException(m.MotorNumber, e);
                    }
                    catch (TransportLayerException e)
                    {
                        throw new HardwareException(string.Format(CultureInfo.InvariantCulture, Resources.MotorTransportExceptionMessage, m.MotorNumber, e.Message), e);
                    }
                    catch (Exception e)
                    {
                        throw new MotionPlatformException(string.Format(CultureInfo.InvariantCulture, Resources.MotorUnexpectedException, m.MotorNumber, e.Message), e);
                    }
                }
            }

            // Clear the recovery condition that ClearErrors() exists to clear before recovering below.

            this.inErrorState = false;

            // Wait for these motor-status changes to stabilise.

            this.Finish();

            // Try to power back up if that's the state we want.

            if (!this.poweredGoalState)
            {
                // Because we don't want to do anything else.

                return;
            }

            if (!this.HaveDriveVoltage())
            {
                // Missing voltage is reported once. Later calls return quietly until a successful
                // power-up resets the flag.
                if (!noDriveVoltageReported)
                {
                    this.inErrorState = true;
                    this.noDriveVoltageReported = true;

                    throw new NotReadyException(Resources.NoDriveVoltage);
                }
            }
            else
            {
                if (this.AllMotorsAligned())
                {
                    this.PowerUpMotors();
                }

                this.Finish();
            }
        }

        /// <summary>
        /// Turn the power on and off.
        /// </summary>
        /// <param name="description">A description of why the power state is changing.</param>
        /// <param name="on">if set to <c>true</c> [on].</param>
        public override void SetPowerState(string description, bool on)
        {
            Log("OrbitorMotionPlatform SetPowerState(\"" + description + "\") called.");

            if (on)
            {
                this.PowerControl.PowerOn();
                this.PollStatus();
            }

            // The goal is cleared on low voltage, so Activity will not keep retrying.
            if (on && !HaveDriveVoltage())
            {
                this.poweredGoalState = false;
                throw new NotReadyException(Resources.NoDriveVoltage);
            }

            this.poweredGoalState = on;

            if (on)
            {

                try
                {
                    bool passesMade = false;
                    
                    //  Align magnetic motors.
                    for (int i = 0; i < this.Configuration.NumberOfAxes; i++)
                    {
                        OrbitorMotor m = this.motor[i];

                        if (m.Config.Enabled && !m.IsAligned)
                        {
                            if (!m.IsPassive)
                            {
                                passesMade = true;

                                Log(string.Format(CultureInfo.InvariantCulture, "Performing initial magnetic aligment of motor {0}", m.MotorNumber));
                    
                                        float startForce, minimumNonzeroVelocityForce;

                                        this.motor[i].Motor.ForceGet(false, out startForce, out minimumNonzeroVelocityForce);
                                        // Force is zeroed before entering force mode, then ramped
                                        // to the motor's own start force over 0.5, so alignment
                                        // starts without a jolt.
                                        this.motor[i].Motor.ForceRamp(false, 0, 0, 0);
                                        this.motor[i].Motor.DriveModeSet(Thermotor.DriveModeType.OpenLoop);
                                        this.motor[i].Motor.ForceRamp(false, startForce, minimumNonzeroVelocityForce, 0.5f);
                                        this.motor[i].Motor.BrakeReleaseSet(true);
                                        this.motor[i].Motor.Align((Thermotor.AlignMethodType)m.Config.AlignmentMethod);
                            }
                        }
                    }

                    // Alignment is waited out before the normal power-up below.
                    if (passesMade)
                    {
                        this.Finish();
                        Log("Magnetic alignment complete.");
                    }
                }
                catch
                {
                    PowerDownMotors(true);
                    this.poweredGoalState = false;
                    throw;
                }
            }

            if (on)
            {
                try
                {
                    PowerUpMotors();
                }
                catch
                {
                    PowerDownMotors(true);
                    this.poweredGoalState = false;
                    throw;
                }
            }
            else
            {
                PowerDownMotors(true);
            }

            if (!on)
            {
                this.PowerControl.PowerOff();
                this.PollStatus();
            }
        }

        /// <summary>
        /// Move to a motor location.
        /// </summary>
        /// <param name="description">Where to?</param>
        /// <param name="motorVector">The motor vector.</param>
        /// <param name="location">The location the individual axes are supposed to go.</param>
        private void MoveTo(string description, uint motorVector, MotorLocation location, MotionSettings settings, MoveElementOptions options)
        {
            this.Log(string.Format(CultureInfo.InvariantCulture, "MoveTo({0}) called.", description));

            if (location == null)
            {
                throw new ArgumentNullException("location");
            }

            this.EnsurePowered();
            // Must be called only after EnsurePowered, because a throw there would leave the
            // nesting count raised.
            this.BeginRealtimeSequence();

            this.DoCoordinatedMove(location, motorVector, settings, options);

            this.EndRealtimeSequence();
        }

        private void MoveTo(string description, uint jointVector, JointLocation location, MotionSettings settings, MoveElementOptions options)
        {
            this.Log(string.Format(CultureInfo.InvariantCulture, "MoveTo({0}) called.", description));

            if (location == null)
            {
                throw new ArgumentNullException("location");
            }

            this.EnsurePowered();

            // Get the joint location and see what we should do about it.

            if (!this.Configuration.Kinematics.InLimits(location))
            {
                throw new MoverException("Joint out of range.");
            }

            // This takes the joint vector into account and has the effect of
            // eliminating the computation of nonmoving but undesirable extrema.

            JointLocation adjustedJointLocation = CircularOptimisation.APriori(Configuration, this.Configuration.Kinematics.ToJoint(this.CommandedMotorLocation), location, jointVector);

            if (!this.Configuration.Kinematics.InLimits(adjustedJointLocation))
            {
                throw new MoverException("Joint out of range.");
            }

            // Joint space and motor space vectors are different.

            uint motorVector = this.Configuration.Kinematics.ToMotorVector(jointVector);

            // Get the motor values and do the move.

            MotorLocation motorLocation = this.Configuration.Kinematics.ToMotor(adjustedJointLocation);

            this.BeginRealtimeSequence();
            this.DoCoordinatedMove(motorLocation, motorVector, settings, options);

            // Optional measure to fix undesirable computations due only to floating point error
            // associated with non-fundamental coefficients (circular references).

            if (CircularOptimisation.Posteriori(Configuration, location, adjustedJointLocation, jointVector, this.Motors))
            {
                this.Finish();
            }

            this.EndRealtimeSequence();

            // Wrapping runs after the realtime sequence closes, so its register adjustments are
            // not inside a move block.
            if (this.WrapCoordinates())
            {
                this.Finish();
            }
        }

        /// <summary>
        /// Move robot through a sequence of elements.
        /// </summary>
        /// <param name="elementList">The element list.</param>
        public override void MoveSequence(Collection<MoveElement> elementList)
        {
            // Check that we have no stop options, in which case we've gotta microstep:

            bool stoppyOptions = false;

            this.Log("Executing MoveSequence():");

            if (elementList == null)
            {
                throw new ArgumentNullException("elementList");
            }

            foreach (MoveElement element in elementList)
            {
                // Limit manual motion.

                if (this.OperatorSafetyModeInEffect)
                {
                    element.LimitSettings(Configuration.MaximumManualMotionSettings);
                }

                // Light sanity check before we just take off.

                if (element.StraightLine && !Configuration.Kinematics.SupportsStraightLineMoves)
                {
                    throw new NotSupportedException(Resources.NoStraightLine);
                }

                if ((element.Options & (MoveElementOptions.ErrorOnObjectDetected | MoveElementOptions.StopOnObjectDetected | MoveElementOptions.ManualStopAllowed)) != 0)
                {
                    // Any stop option forces element-by-element moves, because the blend path arms
                    // no stop conditions.
                    stoppyOptions = true;
                }

                if (!(element.Location is MotorLocation || element.Location is JointLocation || element.Location is CartesianLocation))
                {
                    throw new MoverException(Resources.UnknownLocationType);
                }
            }

            // Check this again in case the sequence is empty.

            this.EnsurePowered();

            // Fallback to incremental behaviour here if we can't handle stoppy stuff in the elementList.

            if (stoppyOptions || !Configuration.BlendMotion)
            {
                this.BeginRealtimeSequence();

                int sequenceCounter = 1;

                // Move all elements in the sequence individually.

                foreach (MoveElement element in elementList)
                {
                    // The abort is checked between elements. The realtime sequence is terminated
                    // before throwing.
                    if (AbortFlag)
                    {
                        AbortFlag = false;
                        TerminateRealtimeSequence();

                        throw new HaltException(Resources.HaltCommandReceived);
                    }

                    this.Log("  MoveSequence #" + sequenceCounter.ToString(CultureInfo.InvariantCulture) + ": MoveTo " + element.Name);

                    sequenceCounter++;

                    if (element.Location is JointLocation)
                    {
                        this.MoveTo(element.Description + "{from J}", this.Configuration.AllAxesMask, element.Location as JointLocation, element.Settings, element.Options);
                    }
                    else if (element.Location is MotorLocation)
                    {
                        this.MoveTo(element.Description + "{from M}", this.Configuration.AllAxesMask, element.Location as MotorLocation, element.Settings, element.Options);
                    }
                    else if (element.Location is CartesianLocation)
                    {
                        JointLocation translatedLocation = this.Configuration.Kinematics.ToJoint(element.Location as CartesianLocation, this.ToolTransform, this.Configuration.Kinematics.ToJoint(CommandedMotorLocation), false, false);

                        this.MoveTo(element.Description + "{from C}", this.Configuration.AllAxesMask, translatedLocation, element.Settings, element.Options);
                    }
                    else
                    {
                        throw new MoverException(Resources.UnknownLocationType);
                    }
                }

                this.EndRealtimeSequence();

                return;
            }

            // The alternative, and preferred, pathway through this function is the blend planner.  This matches
            // the loop commands and their no-wrap transition status to the limited resources of the platform's
            // G-codes.

            int index = 0;

            while (index < elementList.Count)
            {
                // Blocks of at most MaximumBlendedSequenceLength elements. For example, 7 elements
                // with a length of 3 run as 0–2, 3–5 and 6.
                int finishLoop = Math.Min(elementList.Count - 1, index + Configuration.MaximumBlendedSequenceLength - 1);
                JointLocation unoptimizedEndpoint, optimizedEndpoint;

                Collection<MotionSegment> segments = Planner.PlanSequence(this.CommandedMotorLocation, elementList, index, finishLoop, out unoptimizedEndpoint, out optimizedEndpoint);

                if (segments.Count == 0)
                {
                    // Nothing to move in this block.

                    index = finishLoop + 1;
                    continue;
                }

                // Interact with the motors.

                this.BeginRealtimeSequence();

                Planner.EnqueueBlendedMoveSequence(segments);

                // The planner queues the segments, and this single broadcast Go starts them all
                // together.
                this.broadcast.Go(MotorGoFlag);
                this.Finish();

                // This is optional just like the other one in MoveTo.  Checks for minor Wrap() concerns associated with 
                // the last element in the sequence.

                if (CircularOptimisation.Posteriori(Configuration, unoptimizedEndpoint, optimizedEndpoint, this.Configuration.AllAxesMask, Motors))
                {
                    this.Finish();
                }

                this.EndRealtimeSequence();

                // Reduce the error in the motor coordinates when we're inactive.

                if (this.WrapCoordinates())
                {
                    this.Finish();
                }

                index = finishLoop + 1;
            }
        }

        #region /// Construction and disposal ///

        /// <summary>
        /// Construct with using the built in command formatter and standard mover configuration.
        /// </summary>
        public OrbitorMotionPlatform(string configFileName)
            : this(configFileName, new CommandFormatter(), new OrbitorMoverConfiguration())
        { }

        public OrbitorMotionPlatform(string configFileName, CommandFormatter formatterObject, PlatformConfiguration configurationObject)
            : base(configFileName, formatterObject, configurationObject)
        {
            // The calibration file sits beside the configuration file.
            this.CalibrationFileName = Path.Combine(Path.GetDirectoryName(configFileName), "Mover.cal");
            this.planner = new BlendPlanner(Configuration, this);
        }

        /// <summary>
        /// Override dispose so that we can close the port if it's open.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected override void Dispose(bool disposing)
        {
            if (transport != null)
            {
                transport.Dispose();
                transport = null;
            }

            if (PowerControl != null)
            {
                if (PowerControl is IDisposable)
                {
                    (PowerControl as IDisposable).Dispose();
                }
                PowerControl = null;
            }

            base.Dispose(disposing);
        }

        #endregion
    }

    #endregion
}
