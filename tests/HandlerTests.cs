/*
 * Exercises MoverHandler against the simulated NullArm mover, through the same calls its client
 * makes. Each test instance prepares the mover root in its constructor. Prepare then sets the
 * mover name, registers the test as a log listener, prepares the mover and records Stack1's
 * spacing and count. Logged messages collect in a list that the tests search, and motion is
 * checked through NullArm's joint assertions and waypoints. Dispose writes the recorded stack data
 * back and shuts the handler down, so changes to Stack1 do not carry into later tests on the same
 * mover root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Brimerel.Automation.Motion.Apps.Support_AG;
using Brimerel.Automation.Motion.Framework;
using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;
using Xunit;

namespace Brimerel.Tests
{
    /// <summary>
    /// MoverHandler on the NullArm mover, called as its client calls it: MoverName,
    /// PrepareMover, the IMoverHandler_AG calls, Shutdown. Each test prepares the mover afresh.
    /// </summary>
    [Collection("MoverRoot")]
    public class HandlerTests : IDisposable, ICOMLoggerEvents_AG
    {
        /// <summary>
        /// xUnit creates one instance per test, so each test gets its own handler.
        /// </summary>
        private readonly MoverHandler handler = new MoverHandler();
        /// <summary>
        /// Every message the handler sent to this listener, in order.
        /// </summary>
        private readonly List<string> log = new List<string>();

        public HandlerTests()
        {
            // The root is prepared for each test before any mover name is given.
            NullArm.PrepareRoot();
        }

        /// <summary>
        /// The listener callback, called by the handler while this object is registered.
        /// </summary>
        public void Log(string message)
        {
            log.Add(message);
        }

        /// <summary>Puts the stack data back for the other tests on this mover root.</summary>
        public void Dispose()
        {
            // A test that never reached PrepareMover has no mover and nothing to restore.
            if (handler.Mover == null)
                return;
            // Puts back the values Prepare read, then shuts the mover down.
            handler.SetStackSpacing("Stack1", stackSpacing);
            handler.SetStackCount("Stack1", stackCount);
            handler.Shutdown();
        }

        /// <summary>
        /// Stack1's spacing and count as Prepare found them, for Dispose to restore.
        /// </summary>
        private double stackSpacing;
        private int stackCount;

        private void Prepare()
        {
            // The name comes first, and the listener is added before PrepareMover so that the
            // creation messages are logged.
            handler.MoverName = "NullArm";
            handler.AddLogListener(this);
            handler.PrepareMover();
            stackSpacing = handler.GetStackSpacing("Stack1");
            stackCount = Count();
        }

        private int Count()
        {
            return handler.GetStackCount("Stack1");
        }

        [Fact]
        public void PrepareMoverBringsTheMoverUpAtSafeAndTheListenerHearsUntilRemoved()
        {
            Prepare();
            // A freshly prepared mover reports Ready and Idle and stands at joints 0, 0, 0.
            Assert.Equal("Ready", handler.MoverStateString);
            Assert.Equal("Idle", handler.OperationInProgress);
            NullArm.AssertAt(handler.Mover, 0, 0, 0);
            Assert.Contains("Creating the ISmartMover for 'NullArm'.", log);
            // The mover was asked for nothing before it had started.
            Assert.DoesNotContain("Exception is raised:", log);

            handler.HomeAll();
            Assert.Contains("Executing HomeAll(False)...", log);
            Assert.True(handler.Mover.GetMoverState().IsHomed);
            // After removal, later calls such as GripOpen no longer reach this listener.
            handler.RemoveLogListener(this);
            handler.GripOpen();
            Assert.DoesNotContain("Executing GripOpen()...", log);
        }

        [Fact]
        public void UnknownMoverAndUnknownLocationsAreRefusedWithTheirMessages()
        {
            // The MoverName setter checks the name as soon as it is set, before PrepareMover.
            ArgumentException e = Assert.Throws<ArgumentException>(() => handler.MoverName = "NoSuchArm");
            Assert.StartsWith("There is no installed mover called 'NoSuchArm'.", e.Message);
            Prepare();
            // An unknown location raises ItemNotFoundException, while an unknown section raises
            // DBException.
            Assert.Equal("The location 'STDloc:nowhere' is not in the motion database.",
                Assert.Throws<ItemNotFoundException>(() => handler.SmartMoveTo("STDloc:nowhere")).Message);
            Assert.Equal("The section 'Nowhere' is not in the motion database.",
                Assert.Throws<DBException>(() => handler.Get("Nowhere:plate")).Message);
        }

        [Fact]
        public void SmartMovesReachTheirTargetRaisedByTheOffset()
        {
            Prepare();
            handler.SmartMoveTo("STDloc:plate1");
            NullArm.AssertAt(handler.Mover, 90, -150, 200);
            // SmartMoveSafe keeps joints 0 and 2 and brings joint 1 to 0. With an offset it stops
            // that far above, at 5 further down.
            handler.SmartMoveSafe();
            NullArm.AssertAt(handler.Mover, 90, 0, 200);
            // plate2 is reached with joint 1 at -140, the offset of 10 included.
            handler.SmartMoveToWithOffset("STDloc:plate2", 10);
            NullArm.AssertAt(handler.Mover, -90, -140, 200);
            handler.SmartMoveSafeWithOffset(5);
            NullArm.AssertAt(handler.Mover, -90, 5, 200);
        }

        [Fact]
        public void GetPutAndTransferMoveTheObjectAndTheStackCountFollows()
        {
            Prepare();
            int count = Count();
            // Taking from Stack1:source lowers the count by one and leaves the gripper closed. The
            // transfer into Stack1:destination adds it back.
            handler.Get("Stack1:source");
            Assert.Equal(count - 1, Count());
            Assert.Equal("Closed", handler.GetGripperState());
            handler.Put("STDloc:plate1");
            // After placing, the mover is left above plate1 with joint 1 at 0 and the gripper
            // open.
            NullArm.AssertAt(handler.Mover, 90, 0, 200);
            Assert.Equal("Opened", handler.GetGripperState());
            handler.Transfer("STDloc:plate1", "Stack1:destination");
            Assert.Equal(count, Count());
            NullArm.AssertAt(handler.Mover, 135, 0, 220);
        }

        [Fact]
        public void GetPutAndTransferWithOffsetsApproachRaisedByTheOffset()
        {
            Prepare();
            // With an offset, each operation ends with joint 1 at that offset: 5, then 7, then 4,
            // which is the put's offset in the transfer.
            handler.GetWithOffset("STDloc:plate1", 5);
            NullArm.AssertAt(handler.Mover, 90, 5, 200);
            handler.PutWithOffset("STDloc:plate2", 7);
            NullArm.AssertAt(handler.Mover, -90, 7, 200);
            handler.TransferWithOffset("STDloc:plate2", 3, "STDloc:plate1", 4);
            NullArm.AssertAt(handler.Mover, 90, 4, 200);
        }

        [Fact]
        public void InventorySearchesTheStackFromTheTopAndInventoryAndGetEndsGripping()
        {
            Prepare();
            handler.SetStackCount("Stack1", 3);
            // The simulated gripper closes on nothing in every nest, down to nest[1].
            handler.Inventory("Stack1");
            // With three counted but nothing found, the inventory sets the count to 0 and ends
            // with the gripper open at 135, 0, 220.
            Assert.Equal(0, Count());
            NullArm.AssertAt(handler.Mover, 135, 0, 220);
            Assert.Equal("Opened", handler.GetGripperState());
            // Of the matching waypoints, the first three are above, nest[5] and nest[1], so the
            // search starts at the top nest and ends at the bottom one.
            Assert.Equal(new[] { "Stack1:above", "Stack1:nest[5]", "Stack1:nest[1]" },
                NullArm.Waypoints().Where(w => w == "Stack1:above" || w == "Stack1:nest[5]" || w == "Stack1:nest[1]").Take(3));
            // InventoryAndGet ends holding the gripper closed, unlike Inventory.
            handler.InventoryAndGet("Stack1");
            NullArm.AssertAt(handler.Mover, 135, 0, 220);
            Assert.Equal("Closed", handler.GetGripperState());
        }

        [Fact]
        public void StackDataIsReadAndKept()
        {
            Prepare();
            handler.SetStackSpacing("Stack1", 25);
            Assert.Equal(25, handler.GetStackSpacing("Stack1"));
            // The capacity is 6, so a count of 6 reads as full and 0 as empty.
            Assert.Equal(6, handler.GetStackCapacity("Stack1"));
            handler.SetStackCount("Stack1", 6);
            Assert.Equal(6, handler.GetStackCount("Stack1"));
            Assert.True(handler.IsStackFull("Stack1"));
            Assert.False(handler.IsStackEmpty("Stack1"));
            handler.SetStackCount("Stack1", 0);
            Assert.False(handler.IsStackFull("Stack1"));
            Assert.True(handler.IsStackEmpty("Stack1"));
            // STDloc is not a stack section, and its count reads as -1.
            Assert.Equal(-1, handler.GetStackCount("STDloc"));
        }

        [Fact]
        public void GripperCallsReachTheGripperAndItsStateReadsBack()
        {
            Prepare();
            // The first argument has a bounded range: 0.8 is accepted and 1.5 throws.
            handler.ChangeGripperSettings(0.8, 80, 5);
            handler.GripOpen();
            // GripOpen opens to the 80 given in the settings.
            Assert.Equal(80, handler.GetGripperDistance());
            Assert.Equal("Opened", handler.GetGripperState());
            handler.GripTo(40);
            Assert.Equal(40, handler.GetGripperDistance());
            Assert.Equal("AtDistance", handler.GetGripperState());
            handler.GripClose();
            Assert.Equal("Closed", handler.GetGripperState());
            Assert.False(handler.IsObjectInGripper);
            // Jaws closed at or beyond the detection width hold an object.
            handler.ChangeGripperSettings(0.8, 80, 0);
            // Setting the detection width to 0 makes the already closed gripper report an object.
            Assert.True(handler.IsObjectInGripper);
            Assert.Equal("Gripped", handler.GetGripperState());
            Assert.Throws<ArgumentOutOfRangeException>(() => handler.ChangeGripperSettings(1.5, 80, 5));
        }

        [Fact]
        public void MasterSpeedsReachTheMoverWithTheNextCommand()
        {
            Prepare();
            // The master values are held until the next command, SmartMoveTo here, and are then
            // read back from the mover's motion settings. A value of 2 is out of range.
            handler.MasterVelocity = 0.5;
            handler.MasterAcceleration = 0.25;
            handler.SmartMoveTo("STDloc:plate1");
            MotionSettings settings = handler.Mover.GetMotionSettings();
            Assert.Equal(0.5, settings.Velocity);
            Assert.Equal(0.25, settings.Acceleration);
            Assert.Throws<ArgumentOutOfRangeException>(() => handler.MasterVelocity = 2);
        }

        [Fact]
        public void ACommandTheMoverRefusesIsTriedThreeTimesThenAborted()
        {
            Prepare();
            // With the stack emptied, the handler tries the Get three times and logs the refusal
            // once per try, then throws UserAbortException.
            handler.SetStackCount("Stack1", 0);
            Assert.Equal("Aborted after third try.", Assert.Throws<UserAbortException>(() => handler.Get("Stack1:source")).Message);
            Assert.Equal(3, log.Count(l => l == "  Message:    The stack 'Stack1' is empty."));
        }

        /// <summary>
        /// With motor power off the mover refuses the inventory: the dialog asks the operator, and
        /// the choice decides. Retrying asks for power, which the operator turns on, and the
        /// inventory then runs; aborting stops the run with the stack untouched.
        /// </summary>
        [Theory]
        [InlineData("Retry the operation from the beginning.", 2, 0)]
        [InlineData("Abort the run.", 1, 2)]
        public void RecoveryDialogChoiceDecidesAfterAFailure(string choice, int dialogsShown, int countAfter)
        {
            Prepare();
            handler.SetStackCount("Stack1", 2);
            // Power is switched off and awaited first, so the inventory's first command is
            // refused.
            NullArm.Run(handler.Mover, handler.Formatter.SetPowerState(false));
            NullArm.WaitFor(handler.Mover, MoverStateSummary.Off);
            List<string> dialogs = new List<string>();
            // The operator: a timer that finds the open dialog and clicks a button on its thread.
            using (new System.Threading.Timer(delegate
            {
                // This System.Threading.Timer callback runs on a thread-pool thread every 100 ms
                // and looks for an open recovery dialog.
                Form dialog = Application.OpenForms.OfType<RecoveryActionDialog>().FirstOrDefault();
                // Tag marks a dialog that has been answered, so later ticks skip it while it
                // closes.
                if (dialog == null || dialog.Tag != null)
                    return;
                dialog.Tag = choice;
                dialogs.Add(dialog.Text);
                string button = choice;
                // The Power is off dialog follows a retry: power is turned on before its
                // confirming button is clicked.
                if (dialog.Text == "Power is off")
                {
                    NullArm.Run(handler.Mover, handler.Formatter.SetPowerState(true));
                    button = "The motor power button is now lit.";
                }
                // BeginInvoke runs the click on the dialog's own thread. The button is the visible
                // one whose text starts with the chosen answer.
                dialog.BeginInvoke((Action)dialog.Controls.OfType<Button>().Single(b => b.Visible && b.Text.StartsWith(button, StringComparison.Ordinal)).PerformClick);
            }, null, 100, 100))
            {
                // Abort makes Inventory throw UserAbortException, while retry lets it finish.
                // Disposing the timer afterwards stops further ticks.
                if (choice.StartsWith("Abort", StringComparison.Ordinal))
                    Assert.Throws<UserAbortException>(() => handler.Inventory("Stack1"));
                else
                    handler.Inventory("Stack1");
            }
            // Take keeps only the dialogs expected for the choice: both for retry, and the first
            // alone for abort. The count is 0 after a retried inventory and stays 2 after an
            // abort.
            Assert.Equal(new[] { "Inventory(Stack1) failed.", "Power is off" }.Take(dialogsShown), dialogs);
            Assert.Equal(countAfter, Count());
        }
    }
}
