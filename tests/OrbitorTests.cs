/*
 * Runs a copy of the example OrbitorArm mover end to end. OrbitorArm copies the example files into
 * a random temp folder and rewrites Mover.cfg with the serial port inside that folder, the
 * platform type and an optional gripper. It then writes, deletes or keeps Mover.cal, starts the
 * standIn process for the real platform type, builds the mover and waits until it has finished
 * initialising. Tests send commands through Run, which blocks until each command ends and rethrows
 * the mover's error. They then check mover state, rounded joint positions and the packet lines
 * logged since the last TakePackets. Dispose shuts the mover down if the test has not, stops the
 * process and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Brimerel.Automation.Motion.Framework;
using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;
using Brimerel.Automation.Motion.Framework.QueuedCommands;
using Xunit;

namespace Brimerel.Tests
{
    /// <summary>
    /// A copy of the example's OrbitorArm mover (example/Movers/OrbitorArm) in a temporary folder,
    /// its SerialPort pointed into that folder, with the device stand-in (stubs/thermotor_standin.py,
    /// -v) answering there, and the mover built from it by SmartMoverFactory as the handler does.
    /// The stand-in's packet log is kept so a test can tell what the modules were sent.
    /// </summary>
    internal sealed class OrbitorArm : IDisposable
    {
        public readonly ISmartMover Mover;
        public readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// The standIn process writes this log; the path is passed to it at start-up.
        /// </summary>
        private string PacketLog { get { return Path.Combine(Folder, "packets.log"); } }
        private readonly Process standIn;
        /// <summary>
        /// Byte offset into the log up to which TakePackets has already returned text.
        /// </summary>
        private int packetsTaken;
        /// <summary>
        /// Set by Shutdown so that Dispose does not shut the mover down a second time.
        /// </summary>
        private bool shutDown;

        /// <param name="calibration">Mover.cal to write; "" removes it, null keeps the example's.</param>
        /// <param name="gripper">A Gripper element to put in place of the example's, or null.</param>
        public OrbitorArm(string platformTypeName = "OrbitorMotionPlatform", string calibration = null, string gripper = null)
        {
            Directory.CreateDirectory(Folder);
            // GetFiles is not recursive, so only the top-level files of the example mover are
            // copied.
            foreach (string file in Directory.GetFiles(Path.Combine(TestTree.Root, "example", "Movers", "OrbitorArm")))
            {
                File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));
            }
            string config = Path.Combine(Folder, "Mover.cfg");
            XDocument cfg = XDocument.Load(config);
            // The config is saved before the standIn process and the factory read it, so both see
            // the port inside this folder.
            cfg.Root.Element("SerialPort").Value = Path.Combine(Folder, "port");
            cfg.Root.Element("PlatformTypeName").Value = platformTypeName;
            if (gripper != null)
            {
                cfg.Root.Element("Gripper").ReplaceWith(XElement.Parse(gripper));
            }
            cfg.Save(config);
            // "" deletes Mover.cal, any other non-null text replaces it, and null keeps the copied
            // file.
            if (calibration == "")
            {
                File.Delete(Path.Combine(Folder, "Mover.cal"));
            }
            else if (calibration != null)
            {
                File.WriteAllText(Path.Combine(Folder, "Mover.cal"), calibration);
            }
            NullArm.PrepareRoot();
            // Other platform types run without the process, so no packet log is written and
            // Dispose skips the kill.
            if (platformTypeName == "OrbitorMotionPlatform")
            {
                // The stand-in logs each packet to the file before it replies, so once a command
                // has finished the file holds every packet it caused.
                standIn = TestTree.StartStandIn(config, "-v", PacketLog);
            }
            Mover = SmartMoverFactory.CreateMover(new SmartMoverInfo
            {
                RelativeDatabasePath = Folder,
                // Not ControlSystemInfo.LocalSystem: that reads (and fixes) the mover root, which
                // a rooted database path does not need.
                SystemInfo = new ControlSystemInfo { Name = "Local", SystemType = ControlSystemType.Local },
            });
            // The constructor returns only once the state has left Initialising, so a test's first
            // command meets a ready mover.
            NullArm.WaitWhile(Mover, MoverStateSummary.Initialising);
        }

        public CommandFormatter Commands
        {
            get { return Mover.GetCommandFormatter(); }
        }

        /// <summary>
        /// Enqueues the command and waits for it; a failed command throws the mover's error.
        /// </summary>
        public void Run(QueuedCommand command)
        {
            Mover.Enqueue(command);
            // Wait returns the command's final state; on Error the mover's stored exception is
            // thrown, so tests can assert its type.
            if (NullArm.Wait(command) == CommandState.Error)
            {
                throw Mover.GetErrorState().ErrorException;
            }
        }

        public void PowerUpAndHome()
        {
            // Power comes first, then homing.
            Run(Commands.SetPowerState(true));
            Run(Commands.HomeAll());
        }

        /// <summary>
        /// Where the arm is, in joint coordinates, rounded to 0.1 (a count of the base is 0.09 deg).
        /// </summary>
        public double[] Joints
        {
            get
            {
                // Converts the actual motor position to joints through the configured kinematics.
                // Only three axes are returned, rounded so that tests can compare whole arrays
                // exactly.
                JointLocation j = Mover.GetConfiguration().Kinematics.ToJoint(Mover.GetMoverState().ActualPosition);
                return new[] { Math.Round(j[0], 1), Math.Round(j[1], 1), Math.Round(j[2], 1) };
            }
        }

        /// <summary>
        /// The stand-in's packet lines since the last call ("addr A cmd HEX -> HEX", "broadcast A HEX").
        /// </summary>
        public string TakePackets()
        {
            // The whole log is read each time, but only bytes after packetsTaken are decoded. This
            // relies on the log only growing: with 300 bytes taken and 420 now on disk, the 120
            // new bytes are returned.
            byte[] log = File.ReadAllBytes(PacketLog);
            string s = Encoding.ASCII.GetString(log, packetsTaken, log.Length - packetsTaken);
            packetsTaken = log.Length;
            return s;
        }

        public void Shutdown()
        {
            shutDown = true;
            Mover.Shutdown();
        }

        public void Dispose()
        {
            // The mover is shut down while the process is still running, and the process is killed
            // before the folder is deleted.
            if (!shutDown)
            {
                Shutdown();
            }
            if (standIn != null)
            {
                standIn.Kill();
                // WaitForExit makes sure the process has ended before the recursive delete of its
                // folder.
                standIn.WaitForExit();
                standIn.Dispose();
            }
            Directory.Delete(Folder, true);
        }
    }

    public class OrbitorTests
    {
        [Theory]
        [InlineData(null)]      // Mover.cal beside Mover.cfg
        [InlineData("")]        // none: Connect fetches the factory Mover.cal from the module at address 0
        public void ConnectPowersUpThroughTheMoverLinkAndHomesEveryAxis(string calibration)
        {
            // Whether Mover.cal is kept or removed beforehand, a Mover.cal must exist in the
            // folder afterwards.
            using (var arm = new OrbitorArm(calibration: calibration))
            {
                arm.PowerUpAndHome();

                MoverState state = arm.Mover.GetMoverState();
                Assert.True(state.IsPowered);
                Assert.True(state.IsHomed);
                // Homing leaves every joint at 0.
                Assert.Equal(new double[] { 0, 0, 0 }, arm.Joints);
                string sent = arm.TakePackets();
                Assert.Contains("addr 32 cmd 1001 ", sent);          // MoverLink relay on
                Assert.Contains("addr 1 cmd 300100 ", sent);        // Align(Symmetric), AlignmentMethod 1
                Assert.Contains("addr 3 cmd 340400 ", sent);         // DriveModeSet(ClosedLoop)
                Assert.True(File.Exists(Path.Combine(arm.Folder, "Mover.cal")));
            }
        }

        [Fact]
        public void MovesReachTheirTargetsBlendedAndOneAtATime()
        {
            using (var arm = new OrbitorArm())
            {
                arm.PowerUpAndHome();
                // Drains the set-up packets so that the next TakePackets shows only the move's
                // packets.
                arm.TakePackets();

                arm.Run(arm.Commands.SmartMoveTo("STDloc:plate1"));

                Assert.Equal(new double[] { 90, -150, 200 }, arm.Joints);
                Assert.Matches(new Regex("addr \\d cmd 42"), arm.TakePackets());   // blended past plate1.safe

                // Joint 0 goes 90-30=60 and joint 2 goes 200+50=250; joint 1 stays at -150.
                var delta = new JointLocation();
                delta[0] = -30;
                delta[2] = 50;
                arm.Run(arm.Commands.MoveRelativeJoint(delta, arm.Mover.GetMotionSettings(), true));

                Assert.Equal(new double[] { 60, -150, 250 }, arm.Joints);
                string sent = arm.TakePackets();
                Assert.DoesNotMatch(new Regex("addr \\d cmd 42"), sent);            // manual stop: element by element
                Assert.Contains("broadcast 255 0800000001", sent);                   // coordinated Go
            }
        }

        [Fact]
        public void ServoGripperTakesAPlateWhenClosingAndGripsToADistance()
        {
            using (var arm = new OrbitorArm())
            {
                // The gripper commands run with power on but without homing.
                arm.Run(arm.Commands.SetPowerState(true));

                arm.Run(arm.Commands.GripOpen());
                Assert.Equal(100, arm.Mover.GetGripperState().Distance);
                arm.Run(arm.Commands.GripClose());
                // Closing on a plate stops at 85.5, where a plate is detected; after GripTo(50),
                // closing reports no plate.
                Assert.Equal(85.5, arm.Mover.GetGripperState().Distance);
                Assert.True(arm.Mover.GetGripperState().ObjectInGripper(arm.Mover.GetGripperSettings()));
                arm.Run(arm.Commands.GripOpen());
                arm.Run(arm.Commands.GripTo(50));
                Assert.Equal(50, arm.Mover.GetGripperState().Distance);
                arm.Run(arm.Commands.GripClose());
                Assert.False(arm.Mover.GetGripperState().ObjectInGripper(arm.Mover.GetGripperSettings()));
            }
        }

        [Fact]
        public void IOGripperReportsThePlateItsSensorSees()
        {
            // The xsi:type swaps the example's gripper for an IO gripper configuration at address
            // 17, with actuator output 0 and sensor input 1.
            const string gripper = "<Gripper xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='OrbitorIOGripperConfiguration'>"
                + "<GripperType>Air</GripperType><DefaultGripperSettings><Force>0.5</Force><OpenDistance>100</OpenDistance>"
                + "<ObjectDetectionWidth>0.25</ObjectDetectionWidth></DefaultGripperSettings><Address>17</Address>"
                + "<GripperActuatorOutput>0</GripperActuatorOutput><GripperActuateDelay>100</GripperActuateDelay>"
                + "<ObjectSensorInput>1</ObjectSensorInput></Gripper>";
            using (var arm = new OrbitorArm(gripper: gripper))
            {
                arm.Run(arm.Commands.SetPowerState(true));

                arm.Run(arm.Commands.GripOpen());
                arm.Run(arm.Commands.GripClose());
                Assert.True(arm.Mover.GetGripperState().ObjectInGripper(arm.Mover.GetGripperSettings()));
            }
        }

        [Fact]
        public void CalibrateMeasuresTheIndexOffsetAndHomingThenUsesIt()
        {
            // Motor 0's OffsetToIndexPulse is 3001 while the other two are 1001; calibrating motor
            // 0 must write 1001 back to Mover.cal.
            const string wrong = "<OrbitorCalibration><Motor>" +
                "<OrbitorMotorCalibration><Valid>true</Valid><OffsetToIndexPulse>3001</OffsetToIndexPulse><PositionAtIndexPulse>1000</PositionAtIndexPulse></OrbitorMotorCalibration>" +
                "<OrbitorMotorCalibration><Valid>true</Valid><OffsetToIndexPulse>1001</OffsetToIndexPulse><PositionAtIndexPulse>1000</PositionAtIndexPulse></OrbitorMotorCalibration>" +
                "<OrbitorMotorCalibration><Valid>true</Valid><OffsetToIndexPulse>1001</OffsetToIndexPulse><PositionAtIndexPulse>1000</PositionAtIndexPulse></OrbitorMotorCalibration>" +
                "</Motor></OrbitorCalibration>";
            using (var arm = new OrbitorArm(calibration: wrong))
            {
                arm.Run(arm.Commands.SetPowerState(true));

                arm.Run(arm.Commands.CalibrateMotor(0));

                // Reads the first OrbitorMotorCalibration element, which is motor 0's entry.
                XElement motor0 = XDocument.Load(Path.Combine(arm.Folder, "Mover.cal")).Root.Element("Motor").Element("OrbitorMotorCalibration");
                Assert.Equal("1001", motor0.Element("OffsetToIndexPulse").Value);
                arm.Run(arm.Commands.HomeMotor(0));
                Assert.True(arm.Mover.GetMotorState(0).IsHomed);
            }
        }

        [Fact]
        public void LimpTurnsTheDriveOffAndUnlimpTurnsItBackOn()
        {
            using (var arm = new OrbitorArm())
            {
                arm.PowerUpAndHome();
                arm.TakePackets();

                // The packet asserts pair motor 1 with addr 2.
                arm.Run(arm.Commands.LimpMotor(1, true));

                Assert.True(arm.Mover.GetMoverState().IsMotorLimp(1));
                Assert.Contains("addr 2 cmd 340000 ", arm.TakePackets());           // DriveModeSet(Off)

                arm.Run(arm.Commands.LimpMotor(1, false));

                Assert.False(arm.Mover.GetMoverState().IsMotorLimp(1));
                Assert.Contains("addr 2 cmd 340400 ", arm.TakePackets());           // DriveModeSet(ClosedLoop)
            }
        }

        [Fact]
        public void HaltFaultsTheMoverAndHaltsEveryMotorBeforeItRecovers()
        {
            using (var arm = new OrbitorArm())
            {
                arm.PowerUpAndHome();
                arm.TakePackets();

                // Halt is called directly on the mover, not enqueued as a command.
                arm.Mover.Halt();
                NullArm.WaitFor(arm.Mover, MoverStateSummary.Fault);
                Assert.IsType<HaltException>(arm.Mover.GetErrorState().ErrorException);
                // Halting an idle mover takes two ClearErrors: the first one's Finish meets the halt.
                Stopwatch watch = Stopwatch.StartNew();
                // Clears errors every 100 ms until the state leaves Fault, and fails the test
                // after 20 s.
                while (arm.Mover.GetMoverState().StateSummary == MoverStateSummary.Fault)
                {
                    Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "mover stayed Fault");
                    arm.Mover.ClearError();
                    Thread.Sleep(100);
                }

                string sent = arm.TakePackets();
                Assert.Contains("broadcast 255 0901", sent);                          // Halt(true) to all
                Assert.Contains("addr 1 cmd 0901 ", sent);                            // and to each motor
                Assert.Contains("addr 3 cmd 0901 ", sent);
                // Moves work again after recovery and reach the same joints as an unhalted move.
                arm.Run(arm.Commands.SmartMoveTo("STDloc:plate1"));
                Assert.Equal(new double[] { 90, -150, 200 }, arm.Joints);
            }
        }

        [Fact]
        public void ShutdownPowersDownAndOpensTheMoverLinkRelay()
        {
            using (var arm = new OrbitorArm())
            {
                arm.PowerUpAndHome();
                arm.TakePackets();

                // Shutting down through the fixture sets shutDown, so Dispose does not repeat it.
                arm.Shutdown();

                string sent = arm.TakePackets();
                Assert.Contains("broadcast 255 3100", sent);                          // brakes on
                Assert.Contains("broadcast 255 340000", sent);                        // drives off
                Assert.Contains("addr 32 cmd 1000 ", sent);                           // relay off
            }
        }

        [Fact]
        public void OrbitorNullPlatformRunsTheSameConfiguration()
        {
            // No standIn process runs for this type; the same copied configuration drives the move
            // to the same joints.
            using (var arm = new OrbitorArm("OrbitorNullMotionPlatform"))
            {
                arm.PowerUpAndHome();

                arm.Run(arm.Commands.SmartMoveTo("STDloc:plate1"));

                Assert.Equal(new double[] { 90, -150, 200 }, arm.Joints);
            }
        }
    }
}
