/*
 * Wraps one installed mover behind a COM-visible handler. Callers name the mover, call
 * PrepareMover to connect, power up, home and reach a safe spot, then issue move, grip and stack
 * operations, and end with Shutdown. Each move, grip and inventory operation is built as a
 * QueuedCommand by the formatter obtained in PrepareMover, enqueued on the mover and polled to
 * completion by the Finish overloads. After a failure, MoverExecute asks the operator what to do
 * through RecoveryActionDialog, while MoverExecuteJustRetry and TransferWithOffsetNew retry on
 * their own up to three times; all of them bring the mover back to Ready through
 * RestoreToNormalOperation. Speed and acceleration changes are held in fields and pushed to the
 * mover before the next command, and progress goes through Log to COM listeners and an optional
 * TextWriter.
 */
using System;
using System.Collections.Generic;
using Brimerel.Automation.Motion.Framework;
using Brimerel.Automation.Motion.Framework.QueuedCommands;
using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;
using Brimerel.Automation.Motion.Framework.Locations;
using System.IO;
using System.Runtime.InteropServices;
namespace Brimerel.Automation.Motion.Apps.Support_AG
{

    /// <summary>
    /// These attributes expose the class to COM. No class interface is generated, so clients reach
    /// it through IMoverHandler_AG, and ICOMLoggerEvents_AG is declared as its outgoing event
    /// interface. The fixed Guid keeps the class identifier stable across builds.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IMoverHandler_AG))]
    [ComVisible(true), ComSourceInterfaces(typeof(ICOMLoggerEvents_AG))]
    [Guid("4EB58507-841F-47C6-BE26-21F844138918")]
    public class MoverHandler :  IMoverHandler_AG
    {
        /// <summary>
        /// Builds a fresh command on demand, so the retry loops can make a new QueuedCommand when a
        /// retry must start from the beginning rather than resume the old one.
        /// </summary>
        delegate QueuedCommand CommandGenerator();
        /// <summary>
        /// Poll interval in milliseconds, shared by every waiting loop in this class, including
        /// Finish, ClearAllErrors, RestoreToNormalOperation and the initialisation wait.
        /// </summary>
        const int ShortDelay = 100;

        /// <summary>
        /// Held only in this handler until UpdateSettings sends them to the mover. PrepareMover
        /// replaces both with the mover's own values unless a setter ran first.
        /// </summary>
        double masterVelocity=1;
        double masterAcceleration=1;

        TextWriter logWriter;
        string moverName;
        SmartMoverInfo moverInfo;
        ISmartMover mover;
        IDatabase moverData;
        CommandFormatter formatter;
        /// <summary>
        /// Reported through OperationInProgress. It holds the current command description while
        /// work runs and "Idle" after a command loop finishes normally; on an exception it keeps
        /// whatever step was last set.
        /// </summary>
        string operationInProgress;
        /// <summary>
        /// Updated only by the mover's StateChanged event, so it holds the enum's default value
        /// until the first event arrives after PrepareMover subscribes.
        /// </summary>
        MoverStateSummary lastMoverState;
        /// <summary>
        /// Set by the velocity and acceleration setters and cleared by UpdateSettings. It tells
        /// PrepareMover whether to push the handler's values to the mover or to adopt the mover's
        /// values.
        /// </summary>
        bool settingsChanged=false;

        // COM Interop
        List<ICOMLoggerEvents_AG> logListeners = new List<ICOMLoggerEvents_AG>();

        #region IMoverHandler_AG

          /// <summary>
          /// A public parameterless constructor is what COM needs to create the object. All setup
          /// happens later through MoverName and PrepareMover.
          /// </summary>
          public MoverHandler()
          {
          }

        public string MoverName
        {
            get
            {
                return moverName;
            }
            set
            {
                // An empty string is rejected with ArgumentNullException, the same as null.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value");
                }
                // The installed-mover list is loaded again on every set, so a mover installed
                // since the last lookup is found.
                LocalSmartMoverList moverList = new LocalSmartMoverList();
                moverList.Load();
                // MoverInfo is assigned before the check. When the name is not found, MoverInfo is
                // left null while moverName keeps its previous value, and PrepareMover then
                // refuses to run.
                MoverInfo = moverList.GetSmartMoverInfoByName(value);
                if (MoverInfo == null)
                {
                    throw new ArgumentException("There is no installed mover called '" + value + "'.", "value");
                }
                moverName = value;
            }
        }
        
        public double MasterVelocity
        {
            get
            {
                return masterVelocity;
            }
            set
            {
                // Both bounds are inclusive, so exactly MinimumVelocity or MaximumVelocity is
                // accepted.
                if (value < MotionSettings.MinimumVelocity || value > MotionSettings.MaximumVelocity)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                masterVelocity = value;
                // Marks the settings for UpdateSettings, which sends them before the next command.
                // Setting the same value again still marks them.
                settingsChanged = true;
            }
        }

        public double MasterAcceleration
        {
            get
            {
                return masterAcceleration;
            }
            set
            {
                // Same inclusive range check as MasterVelocity, against the acceleration limits.
                if (value < MotionSettings.MinimumAcceleration || value > MotionSettings.MaximumAcceleration)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                masterAcceleration = value;
                settingsChanged = true;
            }
        }

        /// <summary>
        /// Optional. Log skips it when it is null, so messages then go only to COM listeners.
        /// </summary>
        public TextWriter LogWriter
        {
            get
            {
                return logWriter;
            }
            set
            {
                logWriter = value;
            }
        }

        /// <summary>
        /// Duplicates are not checked, so a sink added twice receives each message twice.
        /// </summary>
        public void AddLogListener(ICOMLoggerEvents_AG eventSink)
        {
            logListeners.Add(eventSink);
        }

        public void RemoveLogListener(ICOMLoggerEvents_AG eventSink)
        {
            // List.Remove drops only the first match, so a sink added twice needs two removals.
            // Removing a sink that is not registered does nothing.
            if (logListeners.Contains(eventSink))
            {
                logListeners.Remove(eventSink);
            }
        }

        

        #endregion  // IMoverHandler_AG



        /// <summary>
        /// Listeners are called first, in the order they were added, then LogWriter. An exception
        /// thrown by one listener propagates, so the later listeners and the writer miss that
        /// message.
        /// </summary>
        private void Log(string message)
        {
            // COM Interop
            foreach (ICOMLoggerEvents_AG eventSink in logListeners)
            {
                eventSink.Log(message);
            }
            if (LogWriter != null)
            {
                LogWriter.WriteLine(message);
            }
        }

        /// <summary>
        /// Set only through the MoverName setter. PrepareMover reads it to create the mover.
        /// </summary>
        public SmartMoverInfo MoverInfo
        {
            get
            {
                return moverInfo;
            }
            private set
            {
                moverInfo = value;
            }
        }

        /// <summary>
        /// Null until PrepareMover succeeds and again after Shutdown or a failed initialisation.
        /// Every command method dereferences it without a check.
        /// </summary>
        public ISmartMover Mover
        {
            get
            {
                return mover;
            }
            private set
            {
                mover = value;
            }
        }

        public IDatabase MoverData
        {
            get
            {
                return moverData;
            }
            private set
            {
                moverData = value;
            }
        }
        
        /// <summary>
        /// Obtained from the mover in PrepareMover. Every command generator calls it, so commands
        /// fail until PrepareMover has succeeded.
        /// </summary>
        public CommandFormatter Formatter
        {
            get
            {
                return formatter;
            }
            private set
            {
                formatter = value;
            }
        }

        public string OperationInProgress
        {
            get
            {
                return operationInProgress;
            }
            private set
            {
                operationInProgress = value;
            }
        }

        public bool IsObjectInGripper
        {
            get
            {
                // Reads the field directly and judges the gripper state against the mover's
                // current gripper settings, so a change made through ChangeGripperSettings affects
                // the answer.
                return mover.GetGripperState().ObjectInGripper(mover.GetGripperSettings());

            }
        }

        /// <summary>
        /// Returns the last summary pushed by the StateChanged event rather than querying the
        /// mover, so it can lag the live state.
        /// </summary>
        public MoverStateSummary MoverState
        {
            get
            {
                return lastMoverState;
            }
        }

        public string MoverStateString
        {
            get
            {
                // Calls ToString on the cached summary enum, so it gives the name of the last
                // state reported by an event.
                return lastMoverState.ToString();
            }
        }

        #region Utility Methods

        /// <summary>
        /// Polls every ShortDelay ms until the command reaches Success or Error. There is no
        /// timeout, so a command stuck in any other state blocks the caller forever. On Error it
        /// rethrows the mover's recorded exception. If none is recorded it returns as though the
        /// command had succeeded.
        /// </summary>
        static private void Finish(ISmartMover theMover, QueuedCommand command)
        {
            while (command.State != CommandState.Success && command.State != CommandState.Error)
            {
                System.Threading.Thread.Sleep(ShortDelay);
            }
            if (command.State == CommandState.Error)
            {
                MoverErrorState errorState = theMover.GetErrorState();
                if (errorState.ErrorException != null)
                {
                    throw errorState.ErrorException;
                }
            }
        }

        /// <summary>
        /// Waits with exceptions enabled and without waiting through power loss, so an Off mover
        /// ends the wait quietly and a Fault with an attached exception throws it.
        /// </summary>
        static private void Finish(ISmartMover theMover)
        {
            Finish(theMover, true, false);
        }

        /// <summary>
        /// Polls the mover until it is Ready or in Fault with an exception attached. With
        /// waitForPower false, it also stops once the mover is Off. With waitForPower true, it
        /// keeps waiting through Off, for example until power is restored. It sleeps before
        /// the first check, so it always waits at least ShortDelay ms.
        /// </summary>
        static private void Finish(ISmartMover theMover, bool throwExceptions, bool waitForPower)
        {
            MoverState moverState;
            do
            {
                System.Threading.Thread.Sleep(ShortDelay);
                moverState = theMover.GetMoverState();
                MoverErrorState errorState = theMover.GetErrorState();
                // A Fault without an attached exception does not end the wait. The loop keeps
                // polling until the exception appears, the mover becomes Ready, or it goes Off
                // while waitForPower is false.
                if (moverState.StateSummary == MoverStateSummary.Ready || (moverState.StateSummary == MoverStateSummary.Fault && errorState.ErrorException != null))
                {
                    break;
                }
            } while (waitForPower || moverState.StateSummary != MoverStateSummary.Off);
            // Throws only if the final summary is Fault. An Off exit returns quietly even when
            // throwExceptions is true.
            if (throwExceptions && moverState.StateSummary == MoverStateSummary.Fault)
            {
                throw theMover.GetErrorState().ErrorException;
            }
        }

        /// <summary>
        /// Event handler subscribed in PrepareMover. It only caches the state for the MoverState
        /// and MoverStateString properties.
        /// </summary>
        private void Mover_StateChanged(object sender, StateChangedEventArgs e)
        {
            lastMoverState = e.State;
        }

        #endregion

        #region Error Recovery

        /// <summary>
        /// Makes up to 10 passes. Each pass either clears one pending error or, when none are
        /// pending but the summary still reads Fault, waits ShortDelay ms for the state to catch
        /// up. It returns as soon as there are no pending errors and the summary is not Fault. If
        /// the 10 passes run out it only logs, without throwing, so callers must check the state
        /// themselves.
        /// </summary>
        private void ClearAllErrors(ISmartMover theMover)
        {
            // Worked case: if each ClearError removes one entry, two pending errors are cleared on
            // passes 0 and 1, and pass 2 sees none pending and a non-Fault summary and returns. A
            // summary that stays Fault for all 10 passes costs at most about one second of sleeps.
            for (int i = 0; i < 10; i++ )
            {
                MoverErrorState errorState = theMover.GetErrorState();
                if (errorState.ErrorsInProgress == 0)
                {
                    if (theMover.GetMoverState().StateSummary == MoverStateSummary.Fault)
                    {
                        System.Threading.Thread.Sleep(ShortDelay);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    if (errorState.ErrorException != null)
                    {
                        // The message is read before ClearError so that the log names the error
                        // being cleared.
                        Log("Clearing Error: " + errorState.ErrorException.Message);
                    }
                    else
                    {
                        Log("Clearing Error");
                    }
                    theMover.ClearError();
                }
            }
            // Reached only when all passes ran without the exit condition holding. Callers
            // continue regardless, and RestoreToNormalOperation then loops until the state is
            // Ready.
            Log("Errors couldn't be cleared even after 10 retries.");
        }

        /// <summary>
        /// Cancels the failed sequence. A command that Enqueue refused never reached the queue, so
        /// the mover is not in recovery and there is nothing to cancel.
        /// </summary>
        static private void CancelIfInRecovery(ISmartMover theMover)
        {
            // A RecoveryLevel above zero means the mover holds a failed sequence that can still be
            // resumed. Cancel discards it so a fresh command can be enqueued.
            if (theMover.GetErrorState().RecoveryLevel > 0)
            {
                theMover.Recover(RecoveryMethod.Cancel);
            }
        }

        /// <summary>
        /// Blocks until the mover reports Ready, with no limit on how long. Errors are cleared on
        /// each pass, the operator is asked to restore power whenever the mover is Off, and any
        /// other state just sleeps and tries again. The only exit other than Ready is the operator
        /// choosing Abort, which throws UserAbortException.
        /// </summary>
        private void RestoreToNormalOperation(ISmartMover theMover)
        {
            while (true)
            {
                ClearAllErrors(theMover);
                MoverState moverState = theMover.GetMoverState();
                if (moverState.StateSummary == MoverStateSummary.Ready)
                {
                    return;
                }
                else if (moverState.StateSummary == MoverStateSummary.Off)
                {
                    // Only Proceed and Abort are offered. Proceed does nothing by itself; the loop
                    // simply clears errors and checks the state again after the sleep.
                    RecoveryAction recoveryAction = RecoveryActionDialog.ShowDialog(
                        "Power is off",
                        "Motor power is off, and needs to be turned back on for execution to continue. " + Environment.NewLine +
                        "Please make sure the Motor Power button is lit before continuing.",

                        "The motor power button is now lit.  Proceed", RecoveryAction.Recover,
                        "Abort the run.", RecoveryAction.Abort,
                        string.Empty, RecoveryAction.NoOption,
                        string.Empty, RecoveryAction.NoOption,
                        string.Empty, RecoveryAction.NoOption,
                        0);
                    if (recoveryAction == RecoveryAction.Abort)
                    {
                        Log("Aborted by user request.");
                        throw new UserAbortException("Aborted by user request.");
                    }
                }
                
                // Also reached after Proceed, so the operator can be asked again on the next pass
                // if power is still off.
                System.Threading.Thread.Sleep(ShortDelay);
            }
        }

        #endregion // Error Recovery

        #region MoverExecute
        /// <summary>
        /// Called at the start of each command method. It pushes velocity and acceleration only
        /// when a setter changed them since the last push, so unchanged settings cost no mover
        /// call.
        /// </summary>
        private void UpdateSettings()
        {
            if (settingsChanged)
            {
                // Example: after MasterVelocity = 0.5 with acceleration left at 1, this builds
                // MotionSettings(0.5, 1, 1.0) and sends it to the mover.
                MotionSettings settings = new MotionSettings(MasterVelocity, MasterAcceleration, 1.0);
                Log("Changing settings to " + settings.ToString());
                Mover.SetMotionSettings(settings);
            }
            // Cleared on both paths, so a failure inside SetMotionSettings leaves the flag set and
            // the next call tries again.
            settingsChanged = false;
        }

        /// <summary>
        /// Interactive execution loop used by the stack commands. Each pass runs the command either
        /// fresh or as a resume, and on one of the four mover exception types asks the operator how
        /// to continue. Abort throws UserAbortException. The other choices restore the mover to
        /// Ready and then retry from the start, move to STDloc:safe first, or resume. Exceptions of
        /// any other type leave the method uncaught, with OperationInProgress still showing the
        /// command.
        /// </summary>
        private void MoverExecute(CommandGenerator commandGenerator)
        {
            QueuedCommand command = null;
            bool doRecover = false;
            CommandGenerator recoverFromStartGenerator = null;
            CommandGenerator recoverAutomaticallyGenerator = null;
            while (true)
            {
                // Command is null on the first pass and after any retry-from-start, so the
                // generator builds a new command; a resume keeps the existing object.
                if (command == null)
                {
                    command = commandGenerator();
                }
                OperationInProgress = command.Description;
                if (!doRecover)
                {
                    Log("Executing " + command.Description + "...");
                }
                else
                {
                    Log("Attempting recovery of " + command.Description + "...");
                }
                // NoOption stays in place if no dialog runs. A dialog result that matches no
                // branch below also loops again, enqueueing the same command object.
                RecoveryAction recoveryAction = RecoveryAction.NoOption;
                try
                {
                    if (!doRecover)
                    {
                        // Finish rethrows the mover's recorded exception on Error, which is what
                        // routes a failed command into the catch clauses below.
                        Mover.Enqueue(command);
                        Finish(Mover, command);
                    }
                    else
                    {
                        // A recovered command is reset to Pending before resuming, so Finish waits
                        // for this new attempt instead of returning at once on the Error state
                        // left from the last try.
                        command.State = CommandState.Pending;
                        Mover.Recover(RecoveryMethod.Retry);
                        // Cleared before Finish, so a second failure comes back to the dialog as a
                        // normal failure rather than as another resume.
                        doRecover = false;
                        Finish(Mover, command);
                    }
                    // Reached only when the command finished without throwing. It is the normal
                    // exit to the "...done" log.
                    break;
                }
                catch (TooFarAwayException tooFarAwayException)
                {
                    // The error state is read here so that the automatic Recover option is offered
                    // only when the mover still holds a resumable sequence (RecoveryLevel > 0);
                    // otherwise that slot is NoOption.
                    MoverErrorState errorState = Mover.GetErrorState();
                    string title = command.Description + " failed.";
                    string message = command.Description + " failed:" + Environment.NewLine +
                        "   " + tooFarAwayException.Message + Environment.NewLine +
                        Environment.NewLine + "The mover is in a position that is too far away from any known position, path or region for it to attempt the operation." + Environment.NewLine +
                        "You may wish to use the Power Off button so that you can manually position the mover closer to a known position.  Remember to turn power back on after you reposition the mover.";
                    // This dialog is the only one in the method offering a direct move to
                    // STDloc:safe, because this failure means the mover is too far from any known
                    // position.
                    recoveryAction = RecoveryActionDialog.ShowDialog(
                        title,
                        message,
                        "Recover from the error automatically.   The mover will attempt to continue the " + command.Description + " from where it left off.", (errorState.RecoveryLevel > 0 ) ? RecoveryAction.Recover : RecoveryAction.NoOption ,
                        "Retry the operation from the beginning.  The mover will execute the " + command.Description + " again.", RecoveryAction.RetryFromStart,
                        "DIRECTLY move to STDloc:safe, and then execute the " + command.Description + " again.  Do not select this option unless the mover is clear of obstructions and it is safe for it to move directly.", RecoveryAction.DirectMoveToSafeThenRetryFromStart,
                        "Abort the run.", RecoveryAction.Abort,
                        string.Empty, RecoveryAction.NoOption,
                        0);
                }
                catch (MotionException motionException)
                {
                    // Catch clauses are tried in order, so the first listed type that matches
                    // handles the exception and MoverException only sees what the earlier clauses
                    // did not take.
                    MoverErrorState errorState = Mover.GetErrorState();
                    string title = command.Description + " failed.";
                    string message = command.Description + " failed:" + Environment.NewLine +
                        "   " + motionException.Message + Environment.NewLine +
                        Environment.NewLine + "This operation has probably failed because of a collision.   Remember to check that the mover is free to move before attempting to retry the operation.";
                    recoveryAction = RecoveryActionDialog.ShowDialog(
                        title,
                        message,
                        "Recover from the error automatically.   The mover will attempt to continue the " + command.Description + " from where it left off.", (errorState.RecoveryLevel > 0 ) ? RecoveryAction.Recover : RecoveryAction.NoOption,
                        "Retry the operation from the beginning.  The mover will execute the " + command.Description + " again.", RecoveryAction.RetryFromStart,
                        "Abort the run.", RecoveryAction.Abort,
                        string.Empty, RecoveryAction.NoOption,
                        string.Empty, RecoveryAction.NoOption,
                        0);
                }
                catch (NotReadyException notReadyException)
                {
                    MoverErrorState errorState = Mover.GetErrorState();
                    string title = command.Description + " failed.";
                    string message = command.Description + " failed:" + Environment.NewLine +
                        "   " + notReadyException.Message + Environment.NewLine +
                        Environment.NewLine + "This operation has probably failed because the Motor Off button was pressed.  Make sure that motor power is on (and the Motor On button is lit) before retrying the operation.";
                    recoveryAction = RecoveryActionDialog.ShowDialog(
                        title,
                        message,
                        "Recover from the error automatically.   The mover will attempt to continue the " + command.Description + " from where it left off.", (errorState.RecoveryLevel > 0) ? RecoveryAction.Recover : RecoveryAction.NoOption,
                        "Retry the operation from the beginning.  The mover will attempt the " + command.Description + " again.", RecoveryAction.RetryFromStart,
                        "Abort the run.", RecoveryAction.Abort,
                        string.Empty, RecoveryAction.NoOption,
                        string.Empty, RecoveryAction.NoOption,
                        0);
                }
                catch (MoverException moverException)
                {
                    MoverErrorState errorState = Mover.GetErrorState();
                    string title = command.Description + " failed.";
                    // The general case adds no advice text after the mover's message, only a blank
                    // line.
                    string message = command.Description + " failed:" + Environment.NewLine +
                        "   " + moverException.Message + Environment.NewLine +
                        Environment.NewLine;
                    recoveryAction = RecoveryActionDialog.ShowDialog(
                        title,
                        message,
                        "Recover from the error automatically.   The mover will attempt to continue the " + command.Description + " from where it left off.", (errorState.RecoveryLevel > 0 ) ? RecoveryAction.Recover : RecoveryAction.NoOption,
                        "Retry the operation from the beginning.  The mover will attempt the " + command.Description + " again.", RecoveryAction.RetryFromStart,
                        "Abort the run.", RecoveryAction.Abort,
                        string.Empty, RecoveryAction.NoOption,
                        string.Empty, RecoveryAction.NoOption,
                        0);
                }
                // Abort is checked before any restoration, so the mover is left in whatever error
                // state it reached.
                if (recoveryAction == RecoveryAction.Abort)
                {
                    Log("Aborted by user request.");
                    throw new UserAbortException("Aborted by user request.");
                }
                // The mover must be Ready before any of the choices below enqueues, cancels or
                // resumes. This call may itself ask about power or throw UserAbortException.
                RestoreToNormalOperation(Mover);
                if (recoveryAction == RecoveryAction.RetryFromStart)
                {
                    Log("User chose to retry from start.");
                    // Cancelling is skipped when nothing is recoverable, such as when Enqueue
                    // itself refused the command.
                    CancelIfInRecovery(Mover);
                    // Waits for the mover to settle after the failed sequence is cancelled before
                    // the command is regenerated.
                    Finish(Mover);
                    // Null makes the next pass call the generator for a fresh command, which is
                    // then enqueued because doRecover is false.
                    command = null;
                    continue;
                }
                else if (recoveryAction == RecoveryAction.DirectMoveToSafeThenRetryFromStart)
                {
                    Log("User chose to execute MoveSafe(STDloc:safe), then retry from start.");
                    CancelIfInRecovery(Mover);
                    Finish(Mover);
                    // Built once per call and reused if the operator picks this option again. It
                    // always targets the location named STDloc:safe.
                    if (recoverFromStartGenerator == null)
                    {
                        recoverFromStartGenerator = delegate()
                        {
                            return Formatter.MoveTo("STDloc:safe");
                        };
                    }
                    // The move to safety runs through this same method, so a failure on the way
                    // gets its own dialog and can itself be aborted, retried or recovered.
                    MoverExecute(recoverFromStartGenerator);
                    command = null;
                    continue;
                }
                else if (recoveryAction == RecoveryAction.Recover)
                {
                    Log("User chose to recovery automatically.");
                    // The next pass resets the command to Pending and calls Recover(Retry) instead
                    // of enqueueing.
                    doRecover = true;
                    continue;
                }
                else if (recoveryAction == RecoveryAction.DirectMoveToSafeThenRecover)
                {
                    Log("User chose to execute MoveSafe(STDloc:safe), then recover automatically.");
                    // Unlike the retry-from-start branch, this cancels without checking
                    // RecoveryLevel, then moves to STDloc:safe and marks the original command for
                    // a resume attempt.
                    Mover.Recover(RecoveryMethod.Cancel);
                    Finish(Mover);
                    if (recoverAutomaticallyGenerator == null)
                    {
                        recoverAutomaticallyGenerator = delegate()
                        {
                            return Formatter.MoveTo("STDloc:safe");
                        };
                    }
                    MoverExecute(recoverAutomaticallyGenerator);
                    doRecover = true;
                    continue;
                }
                else if (recoveryAction == RecoveryAction.SkipOperation)
                {
                    Log("User chose to skip the operation.");
                    // The command is abandoned and the method returns normally, logging "...done"
                    // even though the operation did not complete.
                    Mover.Recover(RecoveryMethod.Cancel);
                    Finish(Mover);
                    break;
                }
            }
            Log("   ...done.");
            OperationInProgress = "Idle";
        }


        /// <summary>
        /// Runs a command without asking the operator. Attempt 0 enqueues it. Attempts 1 and 2
        /// resume it with RecoveryMethod.Retry. On the fourth pass (numRetries == 3) it gives up
        /// with UserAbortException. So a command gets at most three tries, and the generator is
        /// called again only when Enqueue refused the previous attempt.
        /// </summary>
        private void MoverExecuteJustRetry(CommandGenerator commandGenerator)
        {
            // Command is null only at the start. Afterwards it is replaced only when the mover had
            // nothing to resume, so most retries resume the same object.
            QueuedCommand command = null;
            int numRetries = 0;
            while (true)
            {
                if (command == null)
                {
                    command = commandGenerator();
                }
                OperationInProgress = command.Description;
                // numRetries counts completed failures: 0 means first attempt, 1 and 2 mean
                // recovery attempts, and 3 means give up.
                if (numRetries == 0)
                {
                    Log("Executing " + command.Description + "...");
                }
                else
                {
                    Log("Attempting recovery of " + command.Description + "...");
                }
                try
                {
                    // Trace: the first run fails and numRetries becomes 1, so the next pass
                    // resumes with Recover(Retry). If that also fails numRetries becomes 2 and one
                    // more resume is tried; a third failure makes it 3 and the next pass throws.
                    if (numRetries == 0)
                    {
                        Mover.Enqueue(command);
                        Finish(Mover, command);
                    }
                    else if (numRetries < 3)
                    {
                        if (Mover.GetErrorState().RecoveryLevel > 0)
                        {
                            // Reset to Pending so that Finish waits for the recovered run and does
                            // not see the earlier Error state.
                            command.State = CommandState.Pending;
                            Mover.Recover(RecoveryMethod.Retry);
                        }
                        else
                        {
                            // Enqueue refused the last attempt, so it never reached the queue and
                            // there is nothing to recover: a new command is enqueued instead.
                            command = commandGenerator();
                            Mover.Enqueue(command);
                        }
                        Finish(Mover, command);
                    }
                    else
                    {
                        // OperationInProgress is reset here because the throw skips the normal
                        // reset at the end of the method.
                        Log("   ...given up after three attempts.");
                        OperationInProgress = "Idle";
                        throw new UserAbortException("Aborted after third try.");
                    }
                    break;
                }
                catch (TooFarAwayException tooFarAwayException)
                {
                    Log("Exception is raised:");
                    Log("  Type:       TooFarAwayException");
                    Log("  Message:    " + tooFarAwayException.Message);
                }
                catch (MotionException motionException)
                {
                    Log("Exception is raised:");
                    Log("  Type:       MotionException");
                    Log("  Message:    " + motionException.Message);
                }
                catch (NotReadyException notReadyException)
                {
                    Log("Exception is raised:");
                    Log("  Type:       NotReadyException");
                    Log("  Message:    " + notReadyException.Message);
                }
                catch (MoverException moverException)
                {
                    Log("Exception is raised:");
                    Log("  Type:       MoverException");
                    Log("  Message:    " + moverException.Message);
                }
                // Reached only after a caught exception. The error state is logged before
                // RestoreToNormalOperation clears it, so the log shows the state at the moment of
                // failure.
                MoverErrorState errorState = Mover.GetErrorState();
                Log("  MoverState: " + errorState.ToString());
                // The mover must be Ready before the next attempt enqueues or resumes. This may
                // prompt the operator about power or throw UserAbortException on Abort.
                RestoreToNormalOperation(Mover);

                // Incremented only after a failure, so success on any attempt leaves the loop
                // through the break above.
                ++numRetries;
            }
            Log("   ...done.");
            OperationInProgress = "Idle";
        }
        #endregion // MoverExecute


        #region ISmartMover methods


        #region Connection and Power

        /// <summary>
        /// Runs the whole startup in a fixed order: create the mover and take its formatter and
        /// database, subscribe to state changes, wait out initialisation, settle the motion
        /// settings, power on, home, and finally move safe. The power and home steps repeat until
        /// the mover reports powered and homed, asking the operator after each failure. Any step
        /// can end the call with UserAbortException or with an exception from the mover.
        /// </summary>
        public void PrepareMover()
        {
            #region Assertions / Preconditions
            // Writes to the Windows event log under the source name "Application Error". This
            // needs that source to be registered, and the call happens before any precondition is
            // checked.
            System.Diagnostics.EventLog.WriteEntry("Application Error", "Starting PrepareMover");
            if (string.IsNullOrEmpty(MoverName))
            {
                throw new InvalidOperationException("MoverName must be set to a valid name before calling." );
            }
            if (MoverInfo == null)
            {
                throw new InvalidOperationException("Could not find '" + MoverName + "' in the list of installed movers." );
            }
            #endregion // Assertions / Preconditions

            // Reads the field directly. The check above already guaranteed it is not null.
            Log("Creating the ISmartMover for '" + moverInfo.Name + "'.");
            OperationInProgress = "Connecting";

            Mover = SmartMoverFactory.CreateMover(moverInfo);
            Formatter = Mover.GetCommandFormatter();
            MoverData = Mover.GetMotionDatabase();
            // Subscribing before the initialisation wait lets the cached state follow the mover
            // from its first reported change.
            Mover.StateChanged += Mover_StateChanged;

            Log("Waiting for the mover to initialise...");
            OperationInProgress = "Initialising";
            // The mover reports Initialising until the factory-created instance has finished
            // starting. There is no timeout here.
            while (Mover.GetMoverState().StateSummary == MoverStateSummary.Initialising)
            {
                System.Threading.Thread.Sleep(ShortDelay);
            }
            // Any state other than Fault, or a Fault without an attached exception, lets startup
            // continue to the settings step.
            if (Mover.GetMoverState().StateSummary == MoverStateSummary.Fault)
            {
                MoverErrorState errorState = Mover.GetErrorState();
                if (errorState.ErrorException != null)
                {
                    Exception exception = errorState.ErrorException;
                    // Everything created above is released before the exception is rethrown, so a
                    // later PrepareMover starts from scratch. The StateChanged subscription is not
                    // removed here.
                    Formatter = null;
                    Mover.Shutdown();
                    Mover = null;
                    MoverData = null;
                    throw exception;
                }
            }
            Log("   ...done.");

            // Set the motion settings
            if (settingsChanged)
            {
                // Settings chosen before PrepareMover are pushed to the new mover instead of being
                // replaced by its values.
                UpdateSettings();
            }
            else
            {
                // The handler adopts the mover's current values. Going through the setters
                // validates them, so a mover value outside the MotionSettings limits throws
                // ArgumentOutOfRangeException here.
                MotionSettings motionSettings = Mover.GetMotionSettings();
                MasterVelocity = motionSettings.Velocity;
                MasterAcceleration = motionSettings.Acceleration;
                // The setters above marked the settings as changed; resetting the flag avoids
                // sending the same values back on the next command.
                settingsChanged = false;
            }

            // Power on
            OperationInProgress = "Powering up";
            // The state is re-read after every attempt, so the loop ends as soon as the mover
            // reports power on, however that came about, and only the operator's Abort can end it
            // otherwise.
            for (MoverState moverState = Mover.GetMoverState(); !moverState.IsPowered; moverState = Mover.GetMoverState())
            {
                Log("Turning on motor power...");
                try
                {
                    // A new power-on command is built for each attempt, because a failed command
                    // is not reused.
                    QueuedCommand command = Formatter.SetPowerState(true);
                    Mover.Enqueue(command);
                    Finish(Mover, command);
                }
                catch (NotReadyException notReadyException)
                {
                    // This catch must come before the general one, since the general clause would
                    // also match NotReadyException and show the wrong advice.
                    Log("Got NotReadyException: " + notReadyException);
                    RecoveryAction recoveryAction = RecoveryActionDialog.ShowDialog(
                        "Could not turn on arm power",
                        "Could not turn on arm power:" + Environment.NewLine +
                        "   " + notReadyException.Message + Environment.NewLine +
                        Environment.NewLine + "A problem has prevented turning on arm power on the Orbitor. Typically, this happens because the Motor Power Off button is still depressed, or the Motor On button has not been pressed.   The Motor On button should be lit.",

                        "The motor power button is now lit.  Retry the operation", RecoveryAction.RetryFromStart,
                        "Abort the run.", RecoveryAction.Abort,
                        string.Empty, RecoveryAction.NoOption,
                        string.Empty, RecoveryAction.NoOption,
                        string.Empty, RecoveryAction.NoOption,
                        0);
                    if (recoveryAction == RecoveryAction.Abort)
                    {
                        Log("Aborted by user request.");
                        throw new UserAbortException("Aborted by user request.");
                    }
                    // The error must be cleared before the failed sequence is cancelled. The
                    // enclosing for loop then re-reads IsPowered and tries again.
                    ClearAllErrors(Mover);
                    CancelIfInRecovery(Mover);
                    Finish(Mover);
                }
                catch (Exception exception)
                {
                    // Any other failure gets the same two choices. Abort wraps the original
                    // exception as the inner exception of UserAbortException so its details are
                    // not lost.
                    Log("Could not turn on motor power: " + exception.Message);
                    RecoveryAction recoveryAction = RecoveryActionDialog.ShowDialog(
                        "Could not turn on arm power",
                        "Could not turn on arm power:" + Environment.NewLine +
                        "   " + exception.Message + Environment.NewLine +
                        Environment.NewLine + "An unexpected problem has prevented turning on arm power on the Orbitor. This could be because arm power is off, or because one of the axes is at its end of travel against a hard stop.   Make sure that the axes are not at their end of travel, and that motor power is on.", 
                        
                        "Retry the operation", RecoveryAction.RetryFromStart,
                        "Abort the run.", RecoveryAction.Abort,
                        string.Empty, RecoveryAction.NoOption,
                        string.Empty, RecoveryAction.NoOption,
                        string.Empty, RecoveryAction.NoOption,
                        0);
                    if (recoveryAction == RecoveryAction.Abort)
                    {
                        Log("Aborted by user request.");
                        throw new UserAbortException("Aborted by user request.", exception);
                    }
                    // Same clean-up as the NotReadyException branch: clear errors, cancel any
                    // resumable sequence, then wait for the mover to settle before the loop checks
                    // power again.
                    ClearAllErrors(Mover);
                    CancelIfInRecovery(Mover);
                    Finish(Mover);
                }
            }
            Log("   ...done.");

            // Home
            OperationInProgress = "Homing";
            // Same shape as the power loop: repeat until the mover reports homed, with a fresh
            // HomeAll command each time and the operator choosing retry or abort after a failure.
            for (MoverState moverState = Mover.GetMoverState(); !moverState.IsHomed; moverState = Mover.GetMoverState())
            {
                Log("Homing the mover...");
                try
                {
                    QueuedCommand command = Formatter.HomeAll(true);
                    Mover.Enqueue(command);
                    Finish(Mover, command);
                }
                catch (Exception exception)
                {
                    Log("Homing failed: " + exception.Message);
                    RecoveryAction recoveryAction = RecoveryActionDialog.ShowDialog(
                        "Homing failed",
                        "Homing failed:" + Environment.NewLine +
                        "   " + exception.Message + Environment.NewLine +
                        Environment.NewLine + "An unexpected problem has caused homing to fail.  Make sure that nothing is blocking the mover's motion before retrying.",
                        "Retry the operation.  The mover will attempt to home again.", RecoveryAction.RetryFromStart,
                        "Abort the run.", RecoveryAction.Abort,
                        string.Empty, RecoveryAction.NoOption,
                        string.Empty, RecoveryAction.NoOption,
                        string.Empty, RecoveryAction.NoOption,
                        0);
                    if ( recoveryAction == RecoveryAction.Abort)
                    {
                        Log("Aborted by user request.");
                        throw new UserAbortException("Aborted by user request.");
                    }
                    // Unlike the power loop, homing uses RestoreToNormalOperation, so the mover
                    // must be back to Ready, with power restored if needed, before the failed
                    // sequence is cancelled.
                    RestoreToNormalOperation(Mover);
                    CancelIfInRecovery(Mover);
                    Finish(Mover);
                }
            }
            Log("The mover is now homed.");

            // Startup ends with a safe move. A failure there gets up to three automatic tries and
            // then throws UserAbortException, so PrepareMover can fail after power-on and homing
            // have succeeded.
            SmartMoveSafe();
        }

        /// <summary>
        /// Needs a successful PrepareMover. With Mover null, the first call throws
        /// NullReferenceException. The mover is shut down before its references are cleared and
        /// before it is disposed, and the handler can be prepared again afterwards.
        /// </summary>
        public void Shutdown()
        {
            OperationInProgress = "Shutting Down";
            Mover.Shutdown();
            OperationInProgress = "Shutdown";
            Formatter = null;
            MoverData = null;
            // Disposal is done only when the mover type supports it. The reference is cleared last
            // so that both calls still reach the object.
            if (Mover is IDisposable)
            {
                ((IDisposable)(Mover)).Dispose();
            }
            Mover = null;
        }

        #endregion

        #region Mover Commands

        /// <summary>
        /// The move and grip commands all follow this pattern: push pending settings, then run the
        /// formatter's command through the automatic three-try loop. The lambda is called again
        /// only when a retry has to start over.
        /// </summary>
        public void SmartMoveSafe()
        {
            UpdateSettings();
            MoverExecuteJustRetry(delegate()
            {
                return Formatter.SmartMoveSafe();
            });
        }

        public void HomeAll()
        {
            UpdateSettings();
            MoverExecuteJustRetry(delegate()
            {
                return Formatter.HomeAll();
            });
        }

        /// <summary>
        /// The offset only moves the target along the Z axis; the rotation is identity, so
        /// orientation is unchanged.
        /// </summary>
        public void SmartMoveSafeWithOffset(double verticalOffset)
        {
            UpdateSettings();
            // The transform is built once, outside the generator, so every regenerated command
            // uses the same offset.
            Transform zOffset = new Transform(Vector3.ZAxis * verticalOffset, Quaternion.Identity);
            MoverExecuteJustRetry(delegate()
            {
                // MotionSettings.Default is passed here instead of a value built from
                // MasterVelocity, and settings pushed by UpdateSettings still apply through the
                // mover.
                return Formatter.SmartMoveSafe(MotionSettings.Default, zOffset);
            });
        }

        public void SmartMoveTo(string destination)
        {
            UpdateSettings();
            MoverExecuteJustRetry(delegate()
            {
                return Formatter.SmartMoveTo(destination);
            });
        }

        public void SmartMoveToWithOffset(string destination, double destinationVerticalOffset)
        {
            UpdateSettings();
            Transform zOffset = new Transform(Vector3.ZAxis * destinationVerticalOffset, Quaternion.Identity);
            MoverExecuteJustRetry(delegate()
            {
                return Formatter.SmartMoveTo(destination, MotionSettings.Default, zOffset);
            });
        }

        /// <summary>
        /// Pick-up from a named location. It uses the same automatic three-try loop, so a failure
        /// mid-pick is resumed rather than restarted while the mover still holds a resumable
        /// sequence.
        /// </summary>
        public void Get(string source)
        {
            UpdateSettings();
            MoverExecuteJustRetry(delegate()
            {
                return Formatter.Get(source);
            });
        }

        public void GetWithOffset(string source, double sourceVerticalOffset)
        {
            UpdateSettings();
            Transform zOffset = new Transform(Vector3.ZAxis * sourceVerticalOffset, Quaternion.Identity);
            MoverExecuteJustRetry(delegate()
            {
                // The pick uses GripperSettings.Default for this command rather than any settings
                // set through ChangeGripperSettings.
                return Formatter.Get(source, GripperSettings.Default, MotionSettings.Default, zOffset);
            });
        }

        public void Put( string destination)
        {
            UpdateSettings();
            MoverExecuteJustRetry(delegate()
            {
                return Formatter.Put(destination);
            });
        }

        public void PutWithOffset( string destination, double destinationVerticalOffset)
        {
            UpdateSettings();
            Transform zOffset = new Transform(Vector3.ZAxis * destinationVerticalOffset, Quaternion.Identity);
            MoverExecuteJustRetry(delegate()
            {
                return Formatter.Put(destination, GripperSettings.Default, MotionSettings.Default, zOffset);
            });
        }

        /// <summary>
        /// The two-ended operation is one command, so a resumed retry continues wherever the
        /// transfer stopped, which may be after the pick.
        /// </summary>
        public void Transfer( string source,  string destination)
        {
            UpdateSettings();
            MoverExecuteJustRetry(delegate()
            {
                return Formatter.Transfer(source, destination);
            });
        }

        public void TransferWithOffset( string source, double sourceVerticalOffset, string destination, double destinationVerticalOffset)
        {
            UpdateSettings();
            // Separate transforms let the pick and the place use different vertical offsets. Each
            // is a pure Z translation.
            Transform sourceZOffset = new Transform(Vector3.ZAxis * sourceVerticalOffset, Quaternion.Identity);
            Transform destinationZOffset = new Transform(Vector3.ZAxis * destinationVerticalOffset, Quaternion.Identity);
            MoverExecuteJustRetry(delegate()
            {
                return Formatter.Transfer(source, GripperSettings.Default, sourceZOffset, destination, GripperSettings.Default, destinationZOffset);
            });
        }

        /// <summary>
        /// Single attempt that never prompts. It returns true on success and false after logging
        /// one of the four mover exception types; any other exception propagates. It does no
        /// clean-up and leaves OperationInProgress set to the command, so the caller must restore
        /// the mover before trying again.
        /// </summary>
        public bool TryWithExceptionHandling(QueuedCommand cmd)
        {
            OperationInProgress = cmd.Description;
            Log("Executing " + cmd.Description + "...");
            try
            {
                Mover.Enqueue(cmd);
                Finish(Mover, cmd);
                Log("   ...succeeded.");
                return true;
            }
            catch (TooFarAwayException tooFarAwayException)
            {
                Log("Exception is raised:");
                Log("  Type:       TooFarAwayException");
                Log("  Message:    " + tooFarAwayException.Message);
            }
            catch (MotionException motionException)
            {
                Log("Exception is raised:");
                Log("  Type:       MotionException");
                Log("  Message:    " + motionException.Message);
            }
            catch (NotReadyException notReadyException)
            {
                Log("Exception is raised:");
                Log("  Type:       NotReadyException");
                Log("  Message:    " + notReadyException.Message);
            }
            catch (MoverException moverException)
            {
                Log("Exception is raised:");
                Log("  Type:       MoverException");
                Log("  Message:    " + moverException.Message);
            }
            // Logged before any clearing, so the caller sees the error state as the failure left
            // it.
            MoverErrorState errorState = Mover.GetErrorState();
            Log("  MoverState: " + errorState.ToString());
            return false;
        }
        /// <summary>
        /// Makes up to three transfer attempts. After a failure the mover is restored and reset. If
        /// the gripper still holds the object, the remaining attempts become a put to the
        /// destination instead of the whole transfer. When all three fail the method throws
        /// UserAbortException.
        /// </summary>
        public void TransferWithOffsetNew(string source, double sourceVerticalOffset, string destination, double destinationVerticalOffset)
        {
            UpdateSettings();
            Transform sourceZOffset = new Transform(Vector3.ZAxis * sourceVerticalOffset, Quaternion.Identity);
            Transform destinationZOffset = new Transform(Vector3.ZAxis * destinationVerticalOffset, Quaternion.Identity);
            // The command is built once. While the gripper stays empty, the same object is passed
            // again on the next attempt, and it is replaced only when a put becomes needed.
            QueuedCommand command =
                   Formatter.Transfer(source, GripperSettings.Default, sourceZOffset, destination, GripperSettings.Default, destinationZOffset);
            // Trace: attempt 0 fails after the pick, the gripper reports an object, and the
            // command becomes a put to the destination; attempt 1 succeeds and the method returns
            // without any further transfer.
            for (int i = 0; i < 3; i++)
            {
                if (TryWithExceptionHandling(command))
                {

                    return;
                }
                else
                {
                    // The mover must be Ready and any failed sequence cancelled before the gripper
                    // is checked, so the next attempt starts from a clean queue.
                    RestoreToNormalOperation(Mover);
                    CancelIfInRecovery(Mover);
                    Finish(Mover);

                    // Put back the object if we have it.
                    if (IsObjectInGripper)
                    {
                        command =
                            Formatter.Put(destination, GripperSettings.Default, MotionSettings.Default, destinationZOffset);
                    }

                }
            }
            Log("   ...given up after three attempts.");
            OperationInProgress = "Idle";
            throw new UserAbortException("Aborted after third try.");
        }

        #endregion // Mover Commands

        #region Stack Commands

        /// <summary>
        /// The stack commands use the interactive MoverExecute loop, so a failure here shows an
        /// operator dialog instead of the silent three-try retry used by the move commands.
        /// </summary>
        public void Inventory(string stackSectionName)
        {
            UpdateSettings();
            MoverExecute(delegate()
            {
                return Formatter.Inventory(stackSectionName);
            });
        }

        public void InventoryWithOffset(string stackSectionName, double verticalOffset)
        {
            UpdateSettings();
            Transform zOffset = new Transform(Vector3.ZAxis * verticalOffset, Quaternion.Identity);
            MoverExecute(delegate()
            {
                // Default gripper and motion settings are passed with the offset, matching the
                // other offset variants.
                return Formatter.Inventory(stackSectionName, GripperSettings.Default, MotionSettings.Default, zOffset);
            });
        }

        public void InventoryAndGet(string stackSectionName)
        {
            UpdateSettings();
            // Inventory followed by a pick is issued as one formatter command, so a retry from
            // start repeats both parts.
            MoverExecute(delegate()
            {
                return Formatter.InventoryAndGet(stackSectionName);
            });
        }

        public void InventoryAndGetWithOffset(string stackSectionName, double verticalOffset)
        {
            UpdateSettings();
            Transform zOffset = new Transform(Vector3.ZAxis * verticalOffset, Quaternion.Identity);
            MoverExecute(delegate()
            {
                return Formatter.InventoryAndGet(stackSectionName, GripperSettings.Default, MotionSettings.Default, zOffset);
            });
        }

        /// <summary>
        /// Looks the stack up in the mover's database and asks a freshly created section handler.
        /// Returns -1.0 both when no section has that name and when the section does not handle
        /// stack configuration, so callers cannot tell these cases apart.
        /// </summary>
        public double GetStackSpacing(string stackName)
        {
            SectionInfo sectionInfo;
            if (MoverData.TryGetSectionInfo(stackName, out sectionInfo))
            {
                ISectionHandler sectionHandler = DBConfiguration.CreateSectionHandler(MoverData, sectionInfo);
                if (sectionHandler is IStackConfiguration)
                {
                    return ((IStackConfiguration)sectionHandler).GetSpacing();
                }
            }
            return -1.0;
        }

        /// <summary>
        /// Silently does nothing for an unknown name or a section that is not a stack. The spacing
        /// value is passed on without a check.
        /// </summary>
        public void SetStackSpacing(string stackName, double spacing)
        {
            SectionInfo sectionInfo;
            if (MoverData.TryGetSectionInfo(stackName, out sectionInfo))
            {
                ISectionHandler sectionHandler = DBConfiguration.CreateSectionHandler(MoverData, sectionInfo);
                if (sectionHandler is IStackConfiguration)
                {
                    ((IStackConfiguration)sectionHandler).SetSpacing(spacing);
                }
            }
        }

        /// <summary>
        /// Same lookup as GetStackSpacing, with -1 as the sentinel for an unknown name or a
        /// non-stack section.
        /// </summary>
        public int GetStackCount(string stackName)
        {
            SectionInfo sectionInfo;
            if (MoverData.TryGetSectionInfo(stackName, out sectionInfo))
            {
                ISectionHandler sectionHandler = DBConfiguration.CreateSectionHandler(MoverData, sectionInfo);
                if (sectionHandler is IStackConfiguration)
                {
                    return ((IStackConfiguration)sectionHandler).GetCount();
                }
            }
            return -1;
        }

        /// <summary>
        /// Like SetStackSpacing, an unknown name or a non-stack section is ignored without error,
        /// and the count is not checked against capacity.
        /// </summary>
        public void SetStackCount(string stackName, int count)
        {
            SectionInfo sectionInfo;
            if (MoverData.TryGetSectionInfo(stackName, out sectionInfo))
            {
                ISectionHandler sectionHandler = DBConfiguration.CreateSectionHandler(MoverData, sectionInfo);
                if (sectionHandler is IStackConfiguration)
                {
                    ((IStackConfiguration)sectionHandler).SetCount(count);
                }
            }
        }

        /// <summary>
        /// Returns -1 under the same conditions as the other getters.
        /// </summary>
        public int GetStackCapacity(string stackName)
        {
            SectionInfo sectionInfo;
            if (MoverData.TryGetSectionInfo(stackName, out sectionInfo))
            {
                ISectionHandler sectionHandler = DBConfiguration.CreateSectionHandler(MoverData, sectionInfo);
                if (sectionHandler is IStackConfiguration)
                {
                    return ((IStackConfiguration)sectionHandler).GetCapacity();
                }
            }
            return -1;
        }

        /// <summary>
        /// Example: count 10 with capacity 10 gives true, and so does a count above capacity. An
        /// unknown name or a non-stack section gives false.
        /// </summary>
        public bool IsStackFull(string stackName)
        {
            SectionInfo sectionInfo;
            if (MoverData.TryGetSectionInfo(stackName, out sectionInfo))
            {
                ISectionHandler sectionHandler = DBConfiguration.CreateSectionHandler(MoverData, sectionInfo);
                if (sectionHandler is IStackConfiguration)
                {
                    IStackConfiguration StackHandler = (IStackConfiguration)sectionHandler;
                    return StackHandler.GetCount() >= StackHandler.GetCapacity();
                }
            }
            return false;
        }

        /// <summary>
        /// True only at a count of exactly zero. It also returns true for an unknown name or a
        /// non-stack section, so a missing stack reads as empty.
        /// </summary>
        public bool IsStackEmpty(string stackName)
        {
            SectionInfo sectionInfo;
            if (MoverData.TryGetSectionInfo(stackName, out sectionInfo))
            {
                ISectionHandler sectionHandler = DBConfiguration.CreateSectionHandler(MoverData, sectionInfo);
                if (sectionHandler is IStackConfiguration)
                {
                    IStackConfiguration StackHandler = (IStackConfiguration)sectionHandler;
                    return StackHandler.GetCount() == 0;
                }
            }
            return true;
        }

        #endregion // Stack Commands

        #region Gripper Commands

        /// <summary>
        /// Only force is range-checked, to 0 through 1 inclusive. Open distance and detection width
        /// go to GripperSettings unchecked, and the call goes straight to the mover without queuing
        /// a command.
        /// </summary>
        public void ChangeGripperSettings(double force, double openDistance, double objectDetectionWidth)
        {
            if ( force < 0 || force > 1 )
            {
                throw new ArgumentOutOfRangeException("force");
            }
            Mover.SetGripperSettings(new GripperSettings(force, openDistance, objectDetectionWidth));
        }

        /// <summary>
        /// Grip commands use the same settings push and automatic three-try loop as the move
        /// commands.
        /// </summary>
        public void GripOpen()
        {
            UpdateSettings();
            MoverExecuteJustRetry(delegate()
            {
                return Formatter.GripOpen();
            });
        }

        public void GripClose()
        {
            UpdateSettings();
            MoverExecuteJustRetry(delegate()
            {
                return Formatter.GripClose();
            });
        }

        public void GripTo(double distance)
        {
            UpdateSettings();
            MoverExecuteJustRetry(delegate()
            {
                return Formatter.GripTo(distance);
            });
        }

        /// <summary>
        /// Reads the live gripper state directly from the mover, with no queued command.
        /// </summary>
        public double GetGripperDistance()
        {
            return Mover.GetGripperState().Distance;
        }

        /// <summary>
        /// Maps the gripper state to a fixed word. A closed gripper reads "Gripped" when an object
        /// is detected under the current gripper settings and "Closed" otherwise.
        /// </summary>
        public string GetGripperState()
        {
            string stateString = "";
            IGripperState state = Mover.GetGripperState();
            GripperSettings settings = Mover.GetGripperSettings();
            // Any command state not listed here leaves the result as the empty string.
            switch (state.CommandState)
            {
                case GripCommandState.Closed:
                    if (state.ObjectInGripper(settings))
                    {
                        stateString = "Gripped";
                    }
                    else
                    {
                        stateString = "Closed";
                    }
                    break;
                case GripCommandState.Opened:
                    stateString = "Opened";
                    break;
                case GripCommandState.AtDistance:
                    stateString = "AtDistance";
                    break;
            }
            return stateString;
        }


        #endregion // Gripper Commands
        #endregion
    }

}
