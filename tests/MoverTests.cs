/*
 * Drives the NullArm mover end to end. NullArm copies example/Movers into a fresh temporary mover
 * root and points MOVER_DATABASE_PATH and MOVER_LOG_PATH at it. It then creates the mover through
 * SmartMoverFactory, polls its state, and reads back joint positions and the waypoints the
 * platform logs. Each MoverTests case starts its own mover and queues commands through its
 * CommandFormatter. It checks state, position, gripper, stack count or logged waypoints, then
 * shuts the mover down in a finally block so the next test can create it again. KinematicsTests
 * loads the copied Mover.cfg directly and checks the Orbitor kinematics without a running mover.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Brimerel.Automation.Motion.Framework;
using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;
using Brimerel.Automation.Motion.Framework.QueuedCommands;
using Xunit;

namespace Brimerel.Tests
{
    /// <summary>
    /// The NullArm mover of example/Movers, created through SmartMoverFactory from a copy of that
    /// mover root (MOVER_DATABASE_PATH) with its log in a temporary folder (MOVER_LOG_PATH).
    /// </summary>
    internal static class NullArm
    {
        /// <summary>
        /// Guards PrepareRoot so that simultaneous first callers copy the root and set the
        /// environment only once.
        /// </summary>
        private static readonly object rootLock = new object();
        /// <summary>
        /// Holds the resolved log folder and doubles as the flag that PrepareRoot has finished,
        /// since it is assigned only after the copy succeeds; Waypoints reads it, so PrepareRoot
        /// (directly or through Info or Start) must run first.
        /// </summary>
        private static string logDirectory;

        /// <summary>
        /// Copies example/Movers into the test process's mover root, a temporary folder, once
        /// (the framework caches the first root it reads), with the logs beside it.
        /// </summary>
        public static void PrepareRoot()
        {
            lock (rootLock)
            {
                if (logDirectory != null)
                    return;
                // A new GUID-named folder per test process, so File.Copy in Copy never meets a
                // file that is already there.
                string temp = Path.Combine(Path.GetTempPath(), "brimerel-movers-" + Guid.NewGuid().ToString("N"));
                // Both variables are set before Paths is first read below, because the framework
                // keeps the first root it reads; touching Paths earlier would fix the root
                // somewhere else.
                Environment.SetEnvironmentVariable("MOVER_DATABASE_PATH", Path.Combine(temp, "Movers"));
                Environment.SetEnvironmentVariable("MOVER_LOG_PATH", Path.Combine(temp, "Log"));
                // Copies into the root as Paths reports it, so the files land where the framework
                // will look for them.
                Copy(Path.Combine(TestTree.Root, "example", "Movers"), Paths.LocalMoverRootDirectory);
                logDirectory = Paths.LocalMoverLogDirectory;
            }
        }

        /// <summary>
        /// Copies a directory tree depth first: the files of each level, then each subfolder
        /// recursively. File.Copy is called without overwrite, so an existing target file would
        /// throw.
        /// </summary>
        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from))
                File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string d in Directory.GetDirectories(from))
                Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }

        /// <summary>
        /// Loads a fresh mover list from the prepared root on every call and returns NullArm's
        /// entry.
        /// </summary>
        public static SmartMoverInfo Info()
        {
            PrepareRoot();
            LocalSmartMoverList list = new LocalSmartMoverList();
            list.Load();
            return list.GetSmartMoverInfoByName("NullArm");
        }

        /// <summary>Creates the mover from the mover list and waits until it is Ready.</summary>
        public static ISmartMover Start()
        {
            ISmartMover mover = SmartMoverFactory.CreateMover(Info());
            // Start returns only once the mover is Ready, so every test begins with a mover that
            // accepts commands; a mover that never gets there fails the test after 20 seconds.
            WaitFor(mover, MoverStateSummary.Ready);
            return mover;
        }

        /// <summary>
        /// Polls the state summary every 10 ms until it equals state; the assertion fails the test
        /// once 20 seconds pass without a match.
        /// </summary>
        public static void WaitFor(ISmartMover mover, MoverStateSummary state)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (mover.GetMoverState().StateSummary != state)
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "mover never reached " + state);
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// The opposite of WaitFor: it returns as soon as the summary differs from state, whatever
        /// the new summary is, with the same 20 second limit.
        /// </summary>
        public static void WaitWhile(ISmartMover mover, MoverStateSummary state)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (mover.GetMoverState().StateSummary == state)
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "mover stayed " + state);
                Thread.Sleep(10);
            }
        }

        /// <summary>Waits until the command has succeeded, failed or been cancelled.</summary>
        public static CommandState Wait(QueuedCommand command)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Pending and Executing are the only states treated as unfinished; any other state
            // ends the loop and is returned. The limit here is 30 seconds.
            while (command.State == CommandState.Pending || command.State == CommandState.Executing)
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), command.Description + " never finished");
                Thread.Sleep(10);
            }
            return command.State;
        }

        /// <summary>Queues the command, waits for it and expects success.</summary>
        public static void Run(ISmartMover mover, QueuedCommand command)
        {
            mover.Enqueue(command);
            // Comparing with Wait's result makes a failure report the state the command really
            // ended in, such as Error or Cancelled.
            Assert.Equal(CommandState.Success, Wait(command));
        }

        /// <summary>The present position in joint coordinates.</summary>
        public static JointLocation Joints(ISmartMover mover)
        {
            // Converts the actual Cartesian position through the mover's own kinematics, so
            // positions are checked in joint terms.
            return mover.GetConfiguration().Kinematics.ToJoint(mover.GetMoverState().ActualPosition);
        }

        /// <summary>
        /// Compares only as many joints as are given, each to 6 decimal places; AssertAt(mover, 90,
        /// 0) ignores joint 2.
        /// </summary>
        public static void AssertAt(ISmartMover mover, params double[] joints)
        {
            JointLocation j = Joints(mover);
            for (int i = 0; i < joints.Length; i++)
                Assert.Equal(joints[i], j[i], 6);
        }

        /// <summary>The waypoints the platform has moved through, in order, from its log.</summary>
        public static string[] Waypoints()
        {
            // FileShare.ReadWrite lets the log be read while the running mover still holds it open
            // for writing.
            using (FileStream fs = new FileStream(Path.Combine(logDirectory, "log_NullArm.txt"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(fs))
            {
                const string marker = ": MoveTo ";
                // Keeps lines containing "MoveSequence item #" and takes the text after ": MoveTo
                // ". Trim drops the carriage return that Split('\n') leaves on CRLF lines, so a
                // line ending ": MoveTo STDloc:plate1" yields "STDloc:plate1".
                return reader.ReadToEnd().Split('\n')
                    .Where(l => l.Contains("MoveSequence item #"))
                    .Select(l => l.Substring(l.IndexOf(marker, StringComparison.Ordinal) + marker.Length).Trim())
                    .ToArray();
            }
        }
    }

    /// <summary>
    /// The NullArm mover: each test creates the mover from the mover list and
    /// shuts it down again (one mover at a time, as its named lock allows).
    /// </summary>
    [Collection("MoverRoot")]
    public class MoverTests
    {
        /// <summary>
        /// Connection is checked on the SmartMoverInfo, so it can be asked before the mover exists
        /// and after Shutdown. With power off the mover is Off, and Enqueue refuses a command at
        /// once with NotReadyException instead of queueing it.
        /// </summary>
        [Fact]
        public void MoverFromTheListReachesReadyOncePoweredAndIsConnected()
        {
            SmartMoverInfo info = NullArm.Info();
            Assert.False(SmartMoverFactory.IsMoverConnected(info));
            ISmartMover mover = NullArm.Start();
            try
            {
                Assert.True(SmartMoverFactory.IsMoverConnected(info));
                CommandFormatter f = mover.GetCommandFormatter();
                NullArm.Run(mover, f.SetPowerState(false));
                NullArm.WaitFor(mover, MoverStateSummary.Off);
                Assert.Throws<NotReadyException>(() => mover.Enqueue(f.GripOpen()));
                NullArm.Run(mover, f.SetPowerState(true));
                NullArm.WaitFor(mover, MoverStateSummary.Ready);
                Assert.True(mover.GetMoverState().IsPowered);
            }
            finally
            {
                // Shutdown in finally releases the mover even when an assertion fails, so the next
                // test can create NullArm again.
                mover.Shutdown();
            }
            Assert.False(SmartMoverFactory.IsMoverConnected(info));
        }

        /// <summary>
        /// Each SmartMoveTo is planned through the .safe locations. Going to plate2 passes
        /// plate2.safe; going from plate2 to plate1 backs out through plate2.safe and enters
        /// through plate1.safe, so the two moves log five waypoints.
        /// </summary>
        [Fact]
        public void PlannerFindsAPathBetweenNamedLocationsAndSmartMoveToFollowsIt()
        {
            ISmartMover mover = NullArm.Start();
            try
            {
                CommandFormatter f = mover.GetCommandFormatter();
                NullArm.Run(mover, f.SmartMoveTo("plate2"));
                NullArm.AssertAt(mover, -90, -150, 200);
                NullArm.Run(mover, f.SmartMoveTo("plate1"));
                NullArm.AssertAt(mover, 90, -150, 200);
                Assert.Equal(new[] { "STDloc:plate2.safe", "STDloc:plate2", "STDloc:plate2.safe", "STDloc:plate1.safe", "STDloc:plate1" },
                    NullArm.Waypoints());
            }
            finally
            {
                mover.Shutdown();
            }
        }

        /// <summary>
        /// Relative moves traced in Orbitor joints (turn in degrees, height, reach, as
        /// KinematicsTests checks). From reader at (0, -100, 250), the joint offset (9, -20, 30)
        /// gives (9, -120, 280). A Cartesian offset of 50 along Z raises joint 1 to -70, and a tool
        /// offset of -80 along X shortens the reach to 200.
        /// </summary>
        [Fact]
        public void MovesEndWhereTheyWereSent()
        {
            ISmartMover mover = NullArm.Start();
            try
            {
                CommandFormatter f = mover.GetCommandFormatter();
                NullArm.Run(mover, f.MoveTo("plate1.safe"));
                NullArm.AssertAt(mover, 90, 0, 200);
                NullArm.Run(mover, f.MoveTo("reader"));
                NullArm.AssertAt(mover, 0, -100, 250);
                NullArm.Run(mover, f.MoveRelativeJoint(Joint(9, -20, 30)));
                NullArm.AssertAt(mover, 9, -120, 280);
                NullArm.Run(mover, f.MoveRelativeCartesian(Offset(0, 0, 50), false));
                NullArm.AssertAt(mover, 9, -70, 280);
                NullArm.Run(mover, f.MoveRelativeTool(Offset(-80, 0, 0), false));
                NullArm.AssertAt(mover, 9, -70, 200);
                // The Orbitor kinematics has no straight-line moves, so the mover refuses them.
                Assert.Throws<NotSupportedException>(() => mover.Enqueue(f.MoveStraightTo("reader")));
            }
            finally
            {
                mover.Shutdown();
            }
        }

        /// <summary>
        /// HomeAll brings every joint back to 0 from plate2. SetMotorPosition on motor 0 is then
        /// expected to read 1000 on the motor and 90 on joint 0, with the other joints still at 0.
        /// </summary>
        [Fact]
        public void MotorCommandsChangeTheMotorState()
        {
            ISmartMover mover = NullArm.Start();
            try
            {
                CommandFormatter f = mover.GetCommandFormatter();
                NullArm.Run(mover, f.MoveTo("plate2"));
                NullArm.Run(mover, f.HomeAll());
                NullArm.AssertAt(mover, 0, 0, 0);
                NullArm.Run(mover, f.HomeMotor(2));
                Assert.True(mover.GetMotorState(2).IsHomed);
                NullArm.Run(mover, f.LimpMotor(2, true));
                Assert.True(mover.GetMoverState().IsMotorLimp(2));
                Assert.True(mover.GetMotorState(2).IsLimp);
                NullArm.Run(mover, f.LimpMotor(2, false));
                // Expects 0 once motor 2 is released, since it was the only motor made limp.
                Assert.Equal(0u, mover.GetMoverState().MotorLimpVector);
                // NumberOfAxes is one past the last valid motor index, so IsMotorLimp rejects it.
                Assert.Throws<ArgumentOutOfRangeException>(() => mover.GetMoverState().IsMotorLimp(AxisLocation.NumberOfAxes));
                NullArm.Run(mover, f.SetMotorPosition(0, 1000));
                Assert.Equal(1000, mover.GetMotorState(0).ActualPosition);
                NullArm.AssertAt(mover, 90, 0, 0);
            }
            finally
            {
                mover.Shutdown();
            }
        }

        /// <summary>
        /// Checks the edge of the motor numbering for each command: number 3 is refused when
        /// enqueued, while number 2 is accepted and runs to success.
        /// </summary>
        [Theory]
        [InlineData("HomeMotor")]
        [InlineData("LimpMotor")]
        [InlineData("CalibrateMotor")]
        public void MotorCommandsRefuseTheNumberPastTheLastMotor(string command)
        {
            ISmartMover mover = NullArm.Start();
            try
            {
                CommandFormatter f = mover.GetCommandFormatter();
                // Picks the formatter method named by the theory data; LimpMotor has its second
                // argument fixed to true so it fits Func<int, QueuedCommand>.
                Func<int, QueuedCommand> make = command == "HomeMotor" ? (Func<int, QueuedCommand>)f.HomeMotor
                    : command == "LimpMotor" ? (n => f.LimpMotor(n, true)) : (Func<int, QueuedCommand>)f.CalibrateMotor;
                Assert.Throws<ArgumentOutOfRangeException>(() => mover.Enqueue(make(3)));
                NullArm.Run(mover, make(2));
            }
            finally
            {
                mover.Shutdown();
            }
        }

        /// <summary>
        /// Each gripper command is expected to set its own GripCommandState and distance: 90 when
        /// open, the requested 40 for GripTo, 0 when closed.
        /// </summary>
        [Fact]
        public void GripCommandsChangeTheGripperState()
        {
            ISmartMover mover = NullArm.Start();
            try
            {
                CommandFormatter f = mover.GetCommandFormatter();
                NullArm.Run(mover, f.GripOpen());
                Assert.Equal(GripCommandState.Opened, mover.GetGripperState().CommandState);
                Assert.Equal(90, mover.GetGripperState().Distance);
                NullArm.Run(mover, f.GripTo(40));
                Assert.Equal(GripCommandState.AtDistance, mover.GetGripperState().CommandState);
                Assert.Equal(40, mover.GetGripperState().Distance);
                NullArm.Run(mover, f.GripClose());
                Assert.Equal(GripCommandState.Closed, mover.GetGripperState().CommandState);
                Assert.Equal(0, mover.GetGripperState().Distance);
            }
            finally
            {
                mover.Shutdown();
            }
        }

        /// <summary>
        /// Stack1:n tracks the stack count. Get from Stack1:source visits nest[n] and lowers n by
        /// one; Put leaves the part at plate1; Transfer to Stack1:destination visits nest[n] again
        /// at the restored count. With n = 5, Get visits nest[5] and leaves 4, and Transfer visits
        /// nest[5] and restores 5.
        /// </summary>
        [Fact]
        public void GetPutAndTransferMoveBetweenLocationsAndTheStackCountFollows()
        {
            ISmartMover mover = NullArm.Start();
            try
            {
                CommandFormatter f = mover.GetCommandFormatter();
                IDatabase db = mover.GetMotionDatabase();
                // Read before any command, so the assertions are relative to whatever count the
                // example data starts with.
                int count = (int)db.GetStateElement("Stack1:n").Value;

                NullArm.Run(mover, f.Get("Stack1:source"));
                Assert.Equal(count - 1, (int)db.GetStateElement("Stack1:n").Value);
                Assert.Contains("Stack1:nest[" + count + "]", NullArm.Waypoints());
                Assert.Equal(GripCommandState.Closed, mover.GetGripperState().CommandState);

                NullArm.Run(mover, f.Put("plate1"));
                NullArm.AssertAt(mover, 90, 0, 200);
                Assert.Equal(GripCommandState.Opened, mover.GetGripperState().CommandState);

                NullArm.Run(mover, f.Transfer("plate1", "Stack1:destination"));
                Assert.Equal(count, (int)db.GetStateElement("Stack1:n").Value);
                // The last nest waypoint is taken because the log also holds the earlier nest
                // visit made by Get.
                Assert.Equal("Stack1:nest[" + count + "]", NullArm.Waypoints().Last(w => w.StartsWith("Stack1:nest", StringComparison.Ordinal)));
                NullArm.AssertAt(mover, 135, 0, 220);
            }
            finally
            {
                mover.Shutdown();
            }
        }

        /// <summary>
        /// A move to a location that no path reaches fails and faults the mover; once a path is
        /// taught, each recovery method carries on with the queue as its name says.
        /// </summary>
        [Theory]
        [InlineData(RecoveryMethod.Cancel, CommandState.Cancelled, CommandState.Cancelled, 0, 0, 0)]
        [InlineData(RecoveryMethod.Retry, CommandState.Success, CommandState.Success, 90, -150, 200)]
        [InlineData(RecoveryMethod.Skip, CommandState.Cancelled, CommandState.Success, 90, -150, 200)]
        public void FailedCommandFaultsTheMoverAndRecoverContinues(RecoveryMethod method, CommandState failedEnds, CommandState nextEnds, double j0, double j1, double j2)
        {
            // The island location is valid but no path reaches it, so planning fails and the
            // queued next command stays Pending while the mover is faulted. After a path to island
            // is taught and the errors are cleared, Recover settles both commands. Cancel cancels
            // both and leaves the arm at 0, 0, 0. Retry runs the island move and then plate1. Skip
            // cancels the failed move and runs plate1.
            ISmartMover mover = NullArm.Start();
            try
            {
                CommandFormatter f = mover.GetCommandFormatter();
                IDatabase db = mover.GetMotionDatabase();
                JointLocation island = Joint(45, -50, 100);
                // Joint does not set Valid, so it is set here to store the location as usable.
                island.Valid = true;
                db.CreateItem(new LocationItem(island) { Name = "island", SectionName = "STDloc" });

                QueuedCommand failing = f.SmartMoveTo("island");
                QueuedCommand next = f.SmartMoveTo("plate1");
                mover.Enqueue(failing);
                mover.Enqueue(next);
                Assert.Equal(CommandState.Error, NullArm.Wait(failing));
                NullArm.WaitFor(mover, MoverStateSummary.Fault);
                Assert.IsAssignableFrom<PlannerException>(mover.GetErrorState().ErrorException);
                Assert.Equal(CommandState.Pending, next.State);

                // The path links the location named safe to island with the fast settings, giving
                // the planner a route so a retried move can succeed.
                PathItem path = new PathItem { Name = "toIsland", SectionName = "STDloc" };
                path.LocationPatterns.Add("safe");
                path.LocationPatterns.Add("island");
                path.SettingsNames.Add("fast");
                db.CreateItem(path);
                // Loops until ErrorsInProgress reaches 0, so every pending error is cleared before
                // the mover is expected back at Ready.
                while (mover.GetErrorState().ErrorsInProgress > 0)
                    mover.ClearError();
                NullArm.WaitFor(mover, MoverStateSummary.Ready);

                mover.Recover(method);
                Assert.Equal(nextEnds, NullArm.Wait(next));
                Assert.Equal(failedEnds, failing.State);
                NullArm.AssertAt(mover, j0, j1, j2);
                // Only Retry actually moves through island, so its waypoint appears in the log
                // just for that case.
                Assert.Equal(method == RecoveryMethod.Retry, NullArm.Waypoints().Contains("STDloc:island"));
            }
            finally
            {
                mover.Shutdown();
            }
        }

        /// <summary>
        /// With no taught location the planner has no graph to search: the move fails and faults
        /// the mover instead of building the graph again without end.
        /// </summary>
        [Fact]
        public void SmartMoveSafeWithNoTaughtLocationFaultsTheMover()
        {
            // Deleting the Stack1 section and every Location item in STDloc leaves no taught
            // location. SmartMoveSafe must then end in Error and the mover in Fault within the
            // Wait and WaitFor time limits.
            ISmartMover mover = NullArm.Start();
            try
            {
                IDatabase db = mover.GetMotionDatabase();
                db.DeleteSection("Stack1");
                foreach (ItemIdentification item in db.GetItemNames("STDloc"))
                    if (item.ItemType == ItemType.Location)
                        db.DeleteItem("STDloc:" + item.ItemName);
                QueuedCommand safe = mover.GetCommandFormatter().SmartMoveSafe();
                mover.Enqueue(safe);
                Assert.Equal(CommandState.Error, NullArm.Wait(safe));
                NullArm.WaitFor(mover, MoverStateSummary.Fault);
            }
            finally
            {
                mover.Shutdown();
            }
        }

        /// <summary>
        /// Sets only the first three joints; Valid is left as the constructor leaves it.
        /// </summary>
        private static JointLocation Joint(double j0, double j1, double j2)
        {
            JointLocation j = new JointLocation();
            j[0] = j0;
            j[1] = j1;
            j[2] = j2;
            return j;
        }

        /// <summary>
        /// A valid Cartesian offset with identity rotation, used for relative Cartesian and tool
        /// moves.
        /// </summary>
        private static CartesianLocation Offset(double x, double y, double z)
        {
            return new CartesianLocation { Position = new Transform(new Vector3(x, y, z), Quaternion.Identity), Valid = true };
        }
    }

    /// <summary>The Orbitor kinematics, loaded by name as NullArm's Mover.cfg names it.</summary>
    [Collection("MoverRoot")]
    public class KinematicsTests
    {
        /// <summary>
        /// Joint to Cartesian and back gives the joints again, with a base both turned and moved.
        /// </summary>
        [Theory]
        [InlineData(30, 100, -50, 20)]
        public void JointToCartesianAndBack(double baseTurn, double baseX, double baseY, double baseZ)
        {
            // Only the copied Mover.cfg is needed; no mover is created. The base is replaced after
            // loading and before the kinematics is taken from the configuration.
            NullArm.PrepareRoot();
            PlatformConfiguration configuration;
            using (FileStream fs = File.OpenRead(Path.Combine(Paths.LocalMoverRootDirectory, "NullArm", "Mover.cfg")))
                configuration = (PlatformConfiguration)new XmlSerializer(typeof(PlatformConfiguration)).Deserialize(fs);
            configuration.BaseTransform = new Transform(new Vector3(baseX, baseY, baseZ), new Quaternion(Vector3.ZAxis, baseTurn));
            IKinematics kinematics = configuration.Kinematics;
            Transform tool = Transform.Identity;

            JointLocation j = new JointLocation();
            j[0] = 60;
            j[1] = -100;
            j[2] = 250;
            j.Valid = true;
            CartesianLocation c = kinematics.ToCartesian(j, tool);
            // With baseTurn 30 and joint 0 at 60, the total turn is 90 degrees. That gives X = 100
            // + 250 cos 90 = 100, Y = -50 + 250 = 200 and Z = 20 - 100 = -80, and ToJoint must
            // give back 60, -100 and 250.
            double turn = (60 + baseTurn) * Math.PI / 180;
            Assert.Equal(baseX + 250 * Math.Cos(turn), c.Position.Position.X, 6);
            Assert.Equal(baseY + 250 * Math.Sin(turn), c.Position.Position.Y, 6);
            Assert.Equal(baseZ - 100, c.Position.Position.Z, 6);

            JointLocation back = kinematics.ToJoint(c, tool, "");
            Assert.Equal(60, back[0], 6);
            Assert.Equal(-100, back[1], 6);
            Assert.Equal(250, back[2], 6);
            Assert.True(back.Valid);
        }
    }
}
