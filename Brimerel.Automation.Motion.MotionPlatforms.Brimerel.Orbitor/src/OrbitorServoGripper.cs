using Brimerel.Automation.Motion.Devices.Common;
using Brimerel.Automation.Motion.Devices.ZenvaRen;
using Brimerel.Automation.Motion.Framework;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;
using System;
using System.Globalization;

namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor
{
    /// <summary>
    /// Orbitor gripper connected by serial digital link.
    /// </summary>
    public class OrbitorServoGripper : OrbitorGripper
    {
        // Gripper firmware version expected.
        private const int RequiredGripperVersion = 3;

        // Reference to Thermotor driver
        private ThermotorGripper gripper;

        // Configuration settings
        private OrbitorServoGripperConfiguration config;

        // caches the readback from the gripper
        private bool finished;

        /// <summary>
        /// Access to the gripper driver.
        /// </summary>
        public ThermotorGripper Gripper { get { return gripper; } }

        /// <summary>
        /// The Gripper's configuration
        /// </summary>
        public OrbitorServoGripperConfiguration Config
        {
            get
            {
                return config;
            }
        }

        /// <summary>
        /// Read the drive controller status and return the finished flag
        /// </summary>
        public override bool Finished
        {
            // This returns the value cached by the last PollStatus call, and does no hardware read
            // of its own.
            get
            {
                return finished;
            }
        }

        /// <summary>
        /// Determines whether an object is in the gripper, during operation.
        /// </summary>
        /// <param name="settings">Gripper settings (force, width)</param>
        /// <returns>True if object is present (based on the Distance property)</returns>
        public override bool ObjectInGripper(GripperSettings settings)
        {
            // Presence is only reported while gripping. A finger distance at or above the
            // detection width means the fingers stopped on an object.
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
            // The base check runs first, so its own failures are raised before the plate test.
            base.Check(description, expectPlate, settings);
            bool platePresent = false;
            if (CommandState == GripCommandState.Closed)
            {
                // When the gripper is Opened or AtDistance, no plate is ever reported, whatever the
                // distance.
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
            gripper.GripClose((float)settings.Force);
            // CommandState changes only after the wait returns. If the close or the wait throws,
            // the previous state is kept.
            Platform.WaitForGripper();
            CommandState = GripCommandState.Closed;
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
            // OpenDistance equal to 1000000 selects a full open at the given force. Any other
            // value is treated as a target width, and the state is set to AtDistance rather than
            // Opened.
            if (settings.OpenDistance == 1000000)
            {
                gripper.GripOpen((float)settings.Force);
                Platform.WaitForGripper();
                CommandState = GripCommandState.Opened;
            }
            else // open to given width, less than full open
            {
                gripper.GripTo((float)settings.OpenDistance);
                Platform.WaitForGripper();
                CommandState = GripCommandState.AtDistance;
            }
        }

        /// <summary>
        /// Move to the given width.
        /// </summary>
        /// <param name="description">
        /// Description of operation that may be affected by the check
        /// </param>
        /// <param name="distance">Target distance between fingers (mm).</param>
        /// <param name="settings">Gripper settings (force, width)</param>
        /// <exception cref="HardwareException"> Error in gripper.</exception>
        public override void GripTo(string description, double distance, GripperSettings settings)
        {
            base.GripTo(description, distance, settings);
            // Moving to a width leaves the state as AtDistance, so ObjectInGripper and Check report
            // no plate afterwards.
            gripper.GripTo((float)distance);
            Platform.WaitForGripper();
            CommandState = GripCommandState.AtDistance;
        }

        /// <summary>
        /// Convert Thermotor exceptions into a MotionPlatform compatible MoverException and returns it 
        /// </summary>
        /// <param name="ex">The Thermotor Exception being converted</param>
        /// <returns>The MoverException being returned</returns>
        public static MoverException GripperExceptionToMoverException(ThermotorGripperException ex)
        {
            return new HardwareException(string.Format(CultureInfo.InvariantCulture, "Gripper error: {0}", ex.Message), ex);
        }

        /// <summary>
        /// Read back gripper values to invalidate cached information
        /// </summary>
        public override void PollStatus()
        {
            try
            {
                bool finished;
                bool homed;
                float distance;
                ushort inputBits;
                // The homed flag and the input bits are read but never stored. Only the distance,
                // the finished flag and the temperature update the cached state.
                Gripper.Status(out finished, out homed, out distance, out inputBits);
                float moduleTemperature;
                float supplyvoltage;
                // not really a module, but is reported alongside the grip status
                Gripper.ModuleState(out moduleTemperature, out supplyvoltage);
                // Cached fields are assigned only after both reads succeed. If either read fails,
                // the earlier values stay in place.
                this.Distance = distance;
                this.finished = finished;
                this.Temperature = moduleTemperature;
            }
            catch (TransportLayerException tex)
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
            catch (ThermotorGripperException tex2)
            {
                Platform.ErrorList.Add(GripperExceptionToMoverException(tex2));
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
        /// Determine gripper hardware configuration strings and set hardware parameters.
        /// </summary>
        /// <exception cref="HardwareException"> If version does not match.</exception>
        public override void Initialise()
        {
            base.Initialise();

            try
            {
                ushort motorVersion;
                ushort springVersion;
                string switchState;
                gripper.Version(out motorVersion, out springVersion, out switchState);

                // A version mismatch throws HardwareException, which is not the type caught below,
                // so it leaves Initialise.
                if (motorVersion != RequiredGripperVersion)
                {
                    throw new HardwareException(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            Resources.IncompatibleGripperFirmware,
                            RequiredGripperVersion,
                            motorVersion));
                }
                float distanceMinimum, distanceMaximum;

                // Use the low level commands, rather than auto-initialise
                gripper.GetLimits(
                    out distanceMinimum, out distanceMaximum, out springVersion, out motorVersion);
            }
            catch (ThermotorGripperException tex)
            {
                // Only driver exceptions are logged. Initialisation goes on to apply settings even
                // when the version could not be read.
                Platform.Log(string.Format(
                    CultureInfo.InvariantCulture,
                    "Could not get gripper version: {0}",
                    tex.Message));
            }

            foreach (var str in Config.SettingStrings)
            {
                if (string.IsNullOrEmpty(str))
                {
                    continue;
                }
                // Each entry must be exactly "name=value", with a float value parsed in invariant
                // culture. Malformed entries are logged and skipped, without stopping the loop.
                var paramSplit = str.Split('=');
                float value;
                if (paramSplit.Length != 2 || string.IsNullOrEmpty(paramSplit[0]) || string.IsNullOrEmpty(paramSplit[1])
                    || !float.TryParse(paramSplit[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    Platform.Log(string.Format(CultureInfo.InvariantCulture, "Invalid gripper configuration string '{0}'", str));
                    continue;
                }
                try
                {
                    // A failure of one setting is logged and does not stop the settings that
                    // follow.
                    Gripper.SettingSet(paramSplit[0], value);
                }
                catch (ThermotorGripperException tex)
                {
                    Platform.Log(string.Format(CultureInfo.InvariantCulture, "Gripper configuration setting '{0}' failed: {1}", str, tex.Message));
                }
            }

            // close the gripper using the default force
            try
            {
                // There is no WaitForGripper here, so the state is marked as Closed as soon as
                // the command is accepted.
                Gripper.GripClose((float)Config.DefaultGripperSettings.Force);
                CommandState = GripCommandState.Closed;
            }
            catch (ThermotorGripperException tex)
            {
                Platform.Log(string.Format(CultureInfo.InvariantCulture, "Initialisation GripClose() failed: {0}", tex.Message));
            }
        }

        /// <summary>
        /// Abruptly stop the gripper - cut force and motion
        /// </summary>
        public override void StopGripper()
        {
            Gripper.Stop();
        }

        /// <summary>
        /// Creates a new instance of <see cref="OrbitorServoGripper"/> class.
        /// </summary>
        /// <param name="platform">used as a source of errors and as the shared transport layer.</param>
        /// <param name="transport">transport layer shared with robot and other devices.</param>
        /// <param name="config">The devices configuration</param>
        public OrbitorServoGripper(OrbitorMotionPlatform platform, ITransportLayer transport, OrbitorServoGripperConfiguration config)
            : base(platform)
        {
            this.config = config;
            // The driver shares the transport with other devices and is addressed through the
            // configured address.
            gripper = new ThermotorGripper(transport);
            gripper.Address = (ulong)Config.Address;
        }

    }
}
