using Brimerel.Automation.Motion.Devices.JalleVik;
using Brimerel.Automation.Motion.Framework;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;
using System;
using System.Globalization;


namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor
{
    /// <summary>
    /// Orbitor gripper connected by IO lines, using a JalleVik class to access the
    /// remote IO module instance.
    /// </summary>
    public class OrbitorIOGripper : OrbitorGripper
    {
        private OrbitorIOGripperConfiguration config;
        private Thermotor module;
        private double msBeforeFinished;
        private DateTime startTime = DateTime.Now;

        /// <summary>
        /// Read the drive controller status and return the finished flag
        /// </summary>
        public override bool Finished
        {
            get
            {
                // This gripper gives no completion feedback. It counts as finished once the
                // configured actuation delay has passed.
                return isDelayComplete();
            }
        }

        /// <summary>
        /// Records the start time and the delay value after which the gripper should be 
        /// considered finished executing the command.
        /// </summary>
        /// <param name="msDelay">delay in milliseconds after which the gripper will be considered finished executing the command.</param>
        private void StartCommandDelay(int msDelay)
        {
            // The start time is recorded only when nothing is pending. A command issued during a
            // pending delay adds its delay to the same timer, so the total wait is the sum of both
            // delays.
            if (msBeforeFinished == 0)
            {
                startTime = DateTime.Now;
            }
            msBeforeFinished += msDelay;
        }

        /// <summary>
        /// Determines whether the delay time associated with executing a command to the gripper has 
        /// elapsed.
        /// </summary>
        /// <returns>true if the delay corresponding to executing a command to the gripper has elapsed.</returns>
        private bool isDelayComplete()
        {
            if (msBeforeFinished == 0) // no command pending
            {
                return true;
            }
            // When the delay has passed, msBeforeFinished is cleared to 0, so the next command
            // starts a fresh timer.
            if ((DateTime.Now - startTime).TotalMilliseconds >= msBeforeFinished)
            {
                msBeforeFinished = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Determines whether an object is in the gripper, during operation.
        /// </summary>
        /// <param name="settings">Gripper settings (force, width)</param>
        /// <returns>True if object is present (based on the Distance property)</returns>
        public override bool ObjectInGripper(GripperSettings settings)
        {
            // Distance here is the synthetic value set in PollStatus: 1.0 while opening, 0.5 when
            // an object is sensed, and 0 otherwise.
            return (CommandState == GripCommandState.Closed && Distance >= settings.ObjectDetectionWidth);
        }

        /// <summary>
        /// Check that Gripper status matches expected state.
        /// </summary>
        /// <param name="description">
        /// Description of operation that may be affected by the check
        /// </param>
        /// <param name="expectPlate">
        /// True if a plate is expected in the gripper
        /// </param>
        /// <param name="settings">Gripper settings (force, width)</param>
        /// <exception cref="MissingObjectInGripperException">
        /// When a plate is expected but none is present in the gripper.
        /// </exception>
        /// <exception cref="UnexpectedObjectInGripperException">
        /// When no plate is expected but one is detected as present in the gripper.
        /// </exception>
        public override void Check(string description, bool expectPlate, GripperSettings settings)
        {
            base.Check(description, expectPlate, settings);
            bool platePresent = false;
            if (CommandState == GripCommandState.Closed)
            {
                platePresent = (Distance >= settings.ObjectDetectionWidth);
            }

            if (expectPlate && !platePresent)
            {
                throw new MissingObjectInGripperException(Resources.PlateNotInGripper);
            }
            if (!expectPlate && platePresent)
            {
                throw new UnexpectedObjectInGripperException(Resources.PlateInGripper);
            }
        }

        /// <summary>
        /// Close the gripper.
        /// </summary>
        /// <param name="description">
        /// Description of operation that may be affected by the check
        /// </param>
        /// <param name="settings">Gripper settings (force, width)</param>
        /// <exception cref="HardwareException"> Error in gripper.</exception>
        public override void Close(string description, GripperSettings settings)
        {
            base.Close(description, settings);
            // The output number is a bit index into a 16-bit output mask. For example, output 3
            // gives mask 0x0008.
            ushort actuatorBit = (ushort)(1 << config.GripperActuatorOutput);
            module.OutputsSet(
                actuatorBit,    // Mask of outputs to change.
                0               // Setting for those outputs. Gripper closed is 0
                );
            // The state and the delay are set before the wait, so Finished reflects this command
            // while WaitForGripper polls it.
            CommandState = GripCommandState.Closed;
            StartCommandDelay(config.GripperActuateDelay);
            Platform.WaitForGripper();
        }

        /// <summary>
        /// Open the gripper.
        /// </summary>
        /// <param name="description">
        /// Description of operation that may be affected by the check
        /// </param>
        /// <param name="settings">Gripper settings (force, openDistance)</param>
        /// <exception cref="HardwareException"> Error in gripper.</exception>
        public override void Open(string description, GripperSettings settings)
        {
            base.Open(description, settings);
            ushort actuatorBit = (ushort)(1 << config.GripperActuatorOutput);
            // Setting the actuator bit to 1 opens the gripper, and clearing it closes the gripper.
            module.OutputsSet(
                actuatorBit,    // Mask of outputs to change.
                actuatorBit     // Setting for those outputs. Gripper open is 1
                );
            CommandState = GripCommandState.Opened;
            StartCommandDelay(config.GripperActuateDelay);
            Platform.WaitForGripper();
        }

        /// <summary>
        /// Determine gripper hardware configuration
        /// </summary>
        public override void Initialise()
        {
            base.Initialise();
            ushort actuatorBit = (ushort)(1 << config.GripperActuatorOutput);
            ushort outputStatus;
            module.OutputsGet(out outputStatus);
            // The command state is recovered from the current output level, because no command has
            // been issued yet after start-up.
            if ((outputStatus & actuatorBit) != 0)
            {
                CommandState = GripCommandState.Opened;
            }
            else
            {
                CommandState = GripCommandState.Closed;
            }
        }

        /// <summary>
        /// Read back gripper values to invalidate cached information
        /// </summary>
        public override void PollStatus()
        {
            bool objectPresent;
            try
            {
                ushort objectSensorBit = (ushort)(1 << config.ObjectSensorInput);
                bool done;
                bool error;
                ushort completionCount;
                int actualPosition;
                int commandedPosition;
                ushort inputBits;
                module.Status(out done, out error, out completionCount, out actualPosition, out commandedPosition, out inputBits);
                // The sensor bit is tested against the module's input bits.
                objectPresent = ((inputBits & objectSensorBit) != 0);
                if (CommandState == GripCommandState.Opened)
                {
                    // While opening, Distance is 1.0, which keeps object detection independent of
                    // the sensor.
                    Distance = 1.0;
                }
                else if (objectPresent)
                {
                    // When an object is sensed, Distance is set to 0.5 and the empty case is set to
                    // 0. Detection still depends on the comparison with ObjectDetectionWidth.
                    Distance = 0.5;
                }
                else
                {
                    Distance = 0;
                }
            }
            catch (Devices.Common.TransportLayerException tex)
            {
                // Errors are collected in the platform error list instead of being thrown, so
                // polling never raises to the caller.
                Platform.ErrorList.Add(
                    new HardwareException(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            Resources.GripperTransportExceptionMessage,
                            tex.Message),
                        tex));
            }
            catch (ThermotorException mex)
            {
                Platform.ErrorList.Add(OrbitorMotor.ThermotorExceptionToMoverException(config.Address, mex));
            }
            catch (Exception ex)
            {
                Platform.ErrorList.Add(
                    new MotionPlatformException(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            Resources.GripperUnexpectedException,
                            ex.Message),
                        ex));
            }
        }

        /// <summary>
        /// Creates a new instance of <see cref="OrbitorIOGripper"/> class
        /// </summary>
        /// <param name="platform">used as a source of errors and as the shared transport layer.</param>
        /// <param name="transport">transport layer shared with robot and other devices.</param>
        /// <param name="config">The devices configuration</param>
        public OrbitorIOGripper(OrbitorMotionPlatform platform, Devices.Common.ITransportLayer transport, OrbitorIOGripperConfiguration config)
            : base(platform)
        {
            this.config = config;
            module = new Thermotor(transport);
            module.Address = (ulong)config.Address;
        }
    }
}
