namespace Brimerel.Automation.Motion.Framework
{
	using System;
	using System.Threading;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Brimerel.Automation.Motion.Framework.MotionData;
	using Brimerel.Automation.Motion.Framework.MotionPlatforms;
	using Brimerel.Automation.Motion.Framework.QueuedCommands;
	using Brimerel.Automation.Motion.Framework.Locations;
	using Brimerel.Automation.Motion.Framework.MotionPlanner;


	/// <summary>
	/// A class that presents a high-level interface to a motion control platform (an implementation 
   /// of the <see cref="MotionPlatform"/> class) and a supporting database (an implementation of the
   /// <see cref="IDatabase"/> interface.
	/// </summary>
	public class Mover : ISmartMover, IMover
	{
      internal Planner Planner
      {
         get
         {
            return this.planner;
         }
      }

      internal MotionPlatform MotionPlatform
      {
         get
         {
            return this.motionPlatform;
         }
      }

      private const int MainTaskPollingDelay = 50;
      private const int ClientBlockPollingDelay = 100;

      private MotionPlatform motionPlatform;
      private IDatabase motionDatabase;
      private Planner planner;

      /// <summary>
      /// Every field here is read and written only under lock on this instance, shared between the
      /// main task thread and client threads.
      /// </summary>
      private class SharedState
      {
			public bool haltFlag;
			public bool pauseFlag;
			public bool errorsHaveAllCleared;
         public Queue<MoverException> errorQueue = new Queue<MoverException>();
         public CommandQueue commandQueue = new CommandQueue();
			// Initialising from the start, so a client sees it before the main task has run.
			public MoverStateSummary state = MoverStateSummary.Initialising;
         public Thread mainTaskThread;
         public bool shutdownFlag;
      }
		private SharedState shared = new SharedState();


/// <summary>
/// Returns the number of unresolved error conditions outstanding.
/// </summary>
      public int ErrorsInProgress
      {
			get
			{
				int ret;

				lock (this.shared)
				{
					ret = shared.errorQueue.Count;
				}

				return ret;
			}
      }

/// <summary>
/// Returns the recovery level of this Mover.
/// </summary>
      public int RecoveryLevel
      {
			get
			{
				int ret;

				lock (this.shared)
				{
               ret = this.shared.commandQueue.RecoveryLevel;
				}

				return ret;
			}
      }

		/// <summary>
		/// The log entry and StateChanged event fire only when the summary actually differs, and
		/// only after the lock is released, so handlers run without holding the shared lock.
		/// </summary>
		private void UpdateState(MoverStateSummary state)
		{
			bool stateChanged;
			lock (this.shared)
			{
				stateChanged = !(this.shared.state == state);
				this.shared.state = state;
			}

			if (stateChanged)
			{
				this.motionPlatform.Log("Mover state changed to " + state.ToString());
				this.OnStateChanged(state);
			}
		}

		/// <summary>
		/// OnStateChanged may leave the state as it was, so the log only records transitions that
		/// really happened.
		/// </summary>
		private void UpdateCommandState(QueuedCommand command, CommandState state)
		{
			CommandState oldState = command.State;
			command.OnStateChanged(state);

			// only show an event in the log if it's a once-only transition
			if (command.State != oldState)
				this.motionPlatform.Log("Command '" + command.Description + "' state changed from " + oldState.ToString() + " to " + state.ToString());
		}

      /// <summary>
      /// Signal an asynchronous error (this repetitive piece of code has been refactored
      /// out into a method called by all hardware status monitoring tasks, like the gripper
      /// and motor monitors).
      /// </summary>
      /// <param name="exception"></param>
      public void AsynchError(MoverException exception)
      {
			// Errors from the main task, commands and hardware monitors all arrive here. Any new
			// error cancels a pending "all cleared" signal.
			MoverException latestException;
			string typeName;

			lock (this.shared)
			{
				this.shared.errorsHaveAllCleared = false;

				latestException = null;
				// Walks the whole queue to find the most recently enqueued error; it stays null
				// when the queue is empty.
				foreach (MoverException me in this.shared.errorQueue)
					latestException = me;

				// Only a repeat of the newest entry is dropped. An error equal to an older entry
				// is still queued, and each queued entry needs its own ClearError.
				if (!exception.Equals(latestException))
				{
					// only enqueue if it's not equal to the top of the queue else the user may have
					// to issue more recovery commands than expected
					this.shared.errorQueue.Enqueue(exception);
				}
			}

         typeName = exception.GetType().ToString().Replace("Brimerel.Automation.Motion.", "");
         this.motionPlatform.Log(
            "Asynchronous error (" + typeName.Replace("Framework.", "") + "): " + exception.Message);
      }

      /// <summary>
      /// Runs in four phases. It connects, retrying until that succeeds, then calls Startup once.
      /// It then polls until shutdown and always shuts down and disconnects on exit.
      /// </summary>
      private void MainTask()
      {
         try
         {
            // After a failed connect the loop waits until the client has cleared every queued
            // error, then reports Initialising and tries again.
            while (true)
            {
               UpdateState(MoverStateSummary.Initialising);

               try
               {
                  this.motionPlatform.Connect();
                  break;
               }
               catch (Exception e)
               {
                  if (e is PlatformInUseException)
                  {
                     this.AsynchError(new PlatformInUseException(
                        "Unable to connect to motion platform: " + e.Message, e));
                  }
                  else
                  {
                     this.AsynchError(new MoverException("Unable to connect to motion platform: " + e.Message, e));
                  }
                  this.UpdateState(MoverStateSummary.Fault);
               }

               // wait untill all error conditions have cleared, then start over
               while (this.ErrorsInProgress > 0)
               {
                  // Shutdown is only noticed here while errors are outstanding. An immediate retry
                  // loop without errors never checks it.
                  if (this.shared.shutdownFlag)
                  {
                     this.UpdateState(MoverStateSummary.Shutdown);
                     return;
                  }
                  Thread.Sleep(MainTaskPollingDelay);
               }
            }

            this.motionPlatform.Startup("Initialising");

            bool previousPauseFlag = false;
            bool midSequence = false;
            while (true)
            {
               // the board may need time to stabilise between error state changes
               bool errorsHaveAllCleared;
               // Reading and resetting the flag under one lock makes ClearErrors run once per
               // transition of the error queue to empty.
               lock (this.shared)
               {
                  errorsHaveAllCleared = this.shared.errorsHaveAllCleared;
                  this.shared.errorsHaveAllCleared = false;
               }
               if (errorsHaveAllCleared)
               {
                  try
                  {
                     this.motionPlatform.ClearErrors();
                  }
                  catch (MoverException e)
                  {
                     this.AsynchError(e);
                  }
                  catch (Exception e)
                  {
                     this.AsynchError(new MoverException("Unexpected exception: [ClearErrors]:" + e.Message, e));
                  }
               }

               // check if we need to retry a failed operation
               Collection<QueuedCommand> unexecuted = null;
               lock (this.shared)
               {
                  // StartingRetry is consumed once. Every command due to be retried goes back to
                  // Pending before it can run again.
                  if (this.shared.commandQueue.StartingRetry)
                  {
                     unexecuted = this.shared.commandQueue.Unexecuted;
                     this.shared.commandQueue.StartingRetry = false;
                  }
               }

               if (unexecuted != null)
               {
                  foreach (QueuedCommand qc in unexecuted)
                     if (qc.State != CommandState.Pending)
                        this.UpdateCommandState(qc, CommandState.Pending);
               }

               // call MotionPlatform.Activity () and meanwhile check to make sure
               // no asyncrhonous errors were raised as a result
               int errorsBefore = this.shared.errorQueue.Count;
               try
               {
                  this.motionPlatform.Activity();
               }
               catch (MoverException e)
               {
                  this.AsynchError(e);
               }
               catch (Exception e)
               {
                  this.AsynchError(new MoverException("Unexpected exception: [Activity]: " + e.Message, e));
               }
               if (this.shared.errorQueue.Count > errorsBefore)
               {
                  QueuedCommand qc = null;
                  lock (this.shared)
                  {
                     if (this.shared.commandQueue.Count != 0)
                        qc = this.shared.commandQueue.Peek();
                  }

                  // The head command takes the blame even if it had not started. The queue enters
                  // recovery mode and the command stays at the head.
                  if (qc != null)
                  {
                     // This command has to fail - since an async error was raised. There may be
                     // more commands in the queue, but this one which is at the head of the queue
                     // is at fault.

                     lock (this.shared)
                     {
                        this.shared.commandQueue.EnterRecoveryMode();
                     }
                     this.UpdateState(MoverStateSummary.Fault);
                     this.UpdateCommandState(qc, CommandState.Error);
                  }
               }

               // check parent state and update motioncontroller-specific state too
               bool powered = this.motionPlatform.Powered;

               MoverStateSummary newState;
               lock (this.shared)
               {
                  // Any queued error or platform error state wins over the power state. With
                  // neither, the powered flag chooses Ready or Off.
                  if (this.shared.errorQueue.Count > 0 || this.motionPlatform.InErrorState)
                     newState = MoverStateSummary.Fault;
                  else if (powered)
                     newState = MoverStateSummary.Ready;
                  else
                     newState = MoverStateSummary.Off;
               }

               QueuedCommand errorCommand = null;
               bool pauseStateChange;
               lock (this.shared)
               {
                  // The halt flag is consumed once. It queues a HaltException and, if a command is
                  // queued, fails the head command. Its state update happens after the lock is
                  // released.
                  if (this.shared.haltFlag)
                  {
                     this.AsynchError(new HaltException(Resources.HaltCommandReceived));
                     newState = MoverStateSummary.Fault;
                     this.shared.haltFlag = false;
                     if (this.shared.commandQueue.Count != 0)
                     {
                        errorCommand = this.shared.commandQueue.Peek();
                        this.shared.commandQueue.EnterRecoveryMode();
                     }
                  }

                  // While a multi-step sequence is running, pause changes are held back. A pause
                  // requested mid-sequence takes effect only after the command marked
                  // SequenceComplete. previousPauseFlag holds the pause state actually applied.
                  if (midSequence==false)
                  {
                     pauseStateChange = this.shared.pauseFlag != previousPauseFlag;
                     previousPauseFlag = this.shared.pauseFlag;
                  }
                  else
                  {
                     pauseStateChange = false;
                  }
               }
               if (errorCommand != null)
               {
                  newState = MoverStateSummary.Fault;
                  this.UpdateState(newState);
                  this.UpdateCommandState(errorCommand, CommandState.Error);
               }

               // deal with changes of state
               if (pauseStateChange)
               {
                  // Entering pause powers off only if currently powered. Leaving pause always
                  // requests power on.
                  if (previousPauseFlag)
                  {
                     if (this.motionPlatform.Powered)
                     {
                        try
                        {
                           this.motionPlatform.SetPowerState("SetPowerState() on entering Pause state", false);
                        }
                        catch (MoverException e)
                        {
                           this.AsynchError(e);
                        }
                        catch (Exception e)
                        {
                           this.AsynchError(new MoverException("Unexpected exception: [SetPowerState off]: " + e.Message, e));
                        }
                     }
                  }
                  else
                  {
                     try
                     {
                        this.motionPlatform.SetPowerState("SetPowerState() on leaving Pause state", true);
                     }
                     catch (MoverException e)
                     {
                        this.AsynchError(e);
                     }
                     catch (Exception e)
                     {
                        this.AsynchError(new MoverException("Unexpected exception: [SetPowerState on]: " + e.Message, e));
                     }
                  }
               }
               // Fault takes precedence over Pause; otherwise a paused mover reports Pause
               // whatever the power state.
               if (previousPauseFlag)
               {
                  if (newState != MoverStateSummary.Fault)
                     newState = MoverStateSummary.Pause;
               }

               // When a command ran, the state update and sleep are skipped so the next queued
               // command starts on the very next pass.
               if (!ExecuteNextCommand(newState, out midSequence))
               {
                  this.UpdateState(newState);

                  this.motionPlatform.RotateLogsIfNecessary();

                  Thread.Sleep(MainTaskPollingDelay);
               }

               // Shutdown is checked once per pass, so a command already executing runs to
               // completion first.
               if (this.shared.shutdownFlag)
                  break;
            }
         }
         catch (Exception e)
         {
            // Any unhandled exception ends the task after being logged. The finally block still
            // shuts down and disconnects the platform and reports Shutdown.
            this.motionPlatform.Log("MainTask() killed by unhandled " + e.GetType().ToString() + ": " + e.Message);
         }
         finally
         {
            this.motionPlatform.Shutdown("Shutting down.");
            this.motionPlatform.Disconnect();
            this.UpdateState(MoverStateSummary.Shutdown);
         }
      }

      /// <summary>
      /// Runs at most one queued command and returns true if one ran, whether it succeeded or
      /// failed. midSequence is true only after a successful command that is not SequenceComplete.
      /// </summary>
      private bool ExecuteNextCommand(MoverStateSummary newState, out bool midSequence)
      {
			bool ret = false;
         CommandState state;
			QueuedCommand qc = null;
			midSequence = false;

         lock (this.shared)
         {
            // Do not start executing a SetPowerState command unless in the Ready state. It is conceivable that the 
            // Mover could start powered in Ready state, could enter the Initializing state, become unpowered, and 
            // then become Ready again but unpowered. In this case, without the following test the MotionController 
            // could attempt to execute a SetPowerState(false) command which would fail with an attempt to power 
            // down an already powered-down motor. Note that even if the Mover has previously been powered on 
            // this can happen because the motor is asynchronous - the MainTask thread has to call out to it to 
            // determine the true status of the motors (before which the Mover believes it is still powered up).
            if (newState == MoverStateSummary.Ready ||
               (newState == MoverStateSummary.Off &&
                this.shared.commandQueue.Count != 0 &&
                this.shared.commandQueue.Peek() is SetPowerState))
            {
               // A command flagged SkipOnFirstEncounter is marked Success and removed without
               // running the first time it reaches the head. Several such commands in a row are
               // all skipped in this one pass.
               while (this.shared.commandQueue.Count != 0 &&
                  (this.shared.commandQueue.Peek().SkipOnFirstEncounter &&
                   !this.shared.commandQueue.Peek().HasBeenEncountered))
               {
                  qc = this.shared.commandQueue.Peek();
                  qc.HasBeenEncountered = true;
                  this.UpdateCommandState(qc, CommandState.Success);
                  this.shared.commandQueue.Next();
               }
               // Commands are started only in Ready, or in Off when the head is a SetPowerState.
               // In Pause, Fault or any other state, qc stays null and nothing runs.
               qc = null;

               if (this.shared.commandQueue.Count != 0)
                  qc = this.shared.commandQueue.Peek();
            }
         }

			if (qc != null && qc.State != CommandState.Pending)
				this.UpdateCommandState(qc, CommandState.Pending);

         if (qc != null)
         {
				this.UpdateState(MoverStateSummary.Executing);
				this.UpdateCommandState(qc, CommandState.Executing);

				state = CommandState.Success;
            try
            {
					qc.Execute(this);
            }
            catch (MoverException me)
            {
					this.AsynchError(me);
					state = CommandState.Error;
            }
            catch (NotImplementedException ie)
            {
               MotionPlatformException me =
                  new MotionPlatformException(ie.Message, ie);
               this.AsynchError(me);
               state = CommandState.Error;
            }
				catch (Exception e)
				{
					this.AsynchError(new MoverException("Unexpected exception: " + e.Message, e));
					state = CommandState.Error;
				}

				// if we get here the command is complete one way or another so the main polling task must execute
				ret = true;

				// On success the command is dequeued. On failure it stays at the head and the
				// queue enters recovery mode, so Recover can act on it.
				if (state==CommandState.Success)
				{
					this.UpdateCommandState(qc, state);

					if (qc.SequenceComplete)
					{
						this.motionPlatform.Log("Sequence Completed: " + qc.Description);
					}
					else
					{
						this.motionPlatform.Log("Completed: " + qc.Description);
						midSequence = true;
					}

					lock (this.shared)
					{
						this.shared.commandQueue.Next();
					}
				}
				else
				{
					// the following action is assumed not to clear any asynchronous errors that
					// may have been queued but not yet dealt with
					lock (this.shared)
					{
						this.shared.commandQueue.EnterRecoveryMode();
					}

					this.UpdateState(MoverStateSummary.Fault);
					this.UpdateCommandState(qc, state);
				}
         }

         return ret;
      }

/// <summary>
/// Constructs the Mover.
/// </summary>
/// <param name="motionPlatform">A <see cref="MotionPlatform"/> object.</param>
/// <param name="motionDatabase">A <see cref="Database"/> object.</param>
      public Mover(MotionPlatform motionPlatform, Database motionDatabase)
      {
         // Both arguments are checked before the planner and thread are created.
         // motionPlatform.Mover is assigned before the database check.
         if (motionPlatform == null)
            throw new ArgumentNullException("motionPlatform");

         this.motionPlatform = motionPlatform;

			motionPlatform.Mover = this;

         if (motionDatabase == null)
            throw new ArgumentNullException("motionDatabase");

			this.motionDatabase = motionDatabase;

         // The planner keeps a back-reference to this Mover, and the platform keeps one too.
         this.planner = new Planner(motionDatabase, motionPlatform.Configuration, motionPlatform);
         this.planner.CachedMover = this;

         // The main task starts inside the constructor, so connecting begins before the
         // constructor returns. As a background thread it does not keep the process alive.
         this.shared.mainTaskThread = new Thread(new ThreadStart(this.MainTask));
         this.shared.mainTaskThread.Name = "SmartMover: " + motionPlatform.Configuration.Name;
			this.shared.mainTaskThread.IsBackground = true;
			this.shared.mainTaskThread.Priority = ThreadPriority.AboveNormal;
         this.shared.mainTaskThread.Start();
      }

/// <summary>
/// Returns the configuration as reported by the underlying <see cref="MotionPlatform"/>. 
/// </summary>
/// <returns>Configuration as reported by <see cref="MotionPlatform"/>.</returns>
      public IPlatformConfiguration GetConfiguration()
      {
         return this.MotionPlatform.Configuration;

      }

/// <summary>
/// Returns database object.
/// </summary>
/// <returns>Database object.</returns>
      public IDatabase GetMotionDatabase()
      {
         return this.motionDatabase;
      }

/// <summary>
/// Returns a <see cref="CommandFormatter"/> object appropriate for the current
/// configuration, which is returned by <see cref="MotionPlatform.Formatter"/>.
/// </summary>
/// <returns>The <see cref="CommandFormatter"/>.</returns>
      public CommandFormatter GetCommandFormatter()
      {
         return this.MotionPlatform.Formatter;
      }

/// <summary>
/// Gets the status of the <see cref="Mover"/>.
/// </summary>
/// <returns>Status of the Mover.</returns>
      public MoverState GetMoverState()
      {
         MoverState moverState = new MoverState();

         lock (this.shared)
         {
            // Platform readings are taken under the shared lock so they pair with a state summary
            // from the same moment.
            moverState.ActualPosition = this.MotionPlatform.ActualMotorLocation;
            moverState.CommandedPosition = this.MotionPlatform.CommandedMotorLocation;
            moverState.IsValid = moverState.ActualPosition.Valid & moverState.CommandedPosition.Valid;
            if (this.MotionPlatform.Motors != null)
            {
               // IsHomed is true only if every axis is homed. Bit n of MotorLimpVector is set when
               // motor n is limp, e.g. motors 0 and 2 limp gives 5.
               moverState.IsHomed = true;
               moverState.MotorLimpVector = 0;
               for (int n = 0; n < this.MotionPlatform.Configuration.NumberOfAxes; n++)
               {
                  moverState.IsHomed = moverState.IsHomed & this.MotionPlatform.Motors[n].IsHomed;
                  if (this.MotionPlatform.Motors[n].IsLimp)
                     moverState.MotorLimpVector |= (uint)(1 << n);
               }
            }

				moverState.IsPowered = this.MotionPlatform.Powered;
            moverState.StateSummary = this.shared.state;
         }

         return moverState;
      }

/// <summary>
/// Returns the status of the specified motor.
/// </summary>
/// <param name="motorNumber"></param>
/// <returns></returns>
      public IMotorState GetMotorState(int motorNumber)
      {
         // A null motor entry yields a default MotorState rather than null. Otherwise a MotorState
         // is built from the live entry.
         IMotorState ret = this.MotionPlatform.Motors[motorNumber];
         return (ret == null) ? new MotorState() : new MotorState(ret);
      }

/// <summary>
/// Returns the status of the gripper.
/// </summary>
/// <returns></returns>
      public IGripperState GetGripperState()
      {
         IGripperState ret = this.MotionPlatform.Gripper;
         return (ret == null) ? new GripperState() : new GripperState(ret);
      }

/// <summary>
/// Returns Error information summary.
/// </summary>
      public MoverErrorState GetErrorState()
      {
			MoverErrorState state = new MoverErrorState();

			lock (this.shared)
			{
				state.ErrorsInProgress = this.shared.errorQueue.Count;
            state.RecoveryLevel = this.shared.commandQueue.RecoveryLevel;
            // A recovery level of 0 means no failed command is held, so nothing is recoverable.
            // Otherwise the answer depends on whether the gripper holds an object under the failed
            // command's gripper settings.
            if (state.RecoveryLevel == 0)
            {
               state.IsRecoverable = false;
            }
            else
            {
               bool objectInGripper =
                  this.MotionPlatform.Gripper.ObjectInGripper(
                  this.shared.commandQueue.FailedCommand().GripperSettings);
               state.IsRecoverable = this.shared.commandQueue.IsRetryable(objectInGripper);
            }
				// ErrorException is the oldest outstanding error, the one ClearError removes next.
				if (state.ErrorsInProgress != 0)
					state.ErrorException = this.shared.errorQueue.Peek();
				else
					state.ErrorException = null;
			}

			return state;
      }

/// <summary>
/// Clears the current error condition.
/// </summary>
      public void ClearError()
      {
			lock (this.shared)
			{
				// Removes only the oldest error; it does nothing when the queue is empty. Emptying
				// the queue signals the main task to call ClearErrors on the platform.
				if (this.shared.errorQueue.Count != 0)
				{
					this.shared.errorQueue.Dequeue();

					if (this.shared.errorQueue.Count == 0)
					{
						this.shared.errorsHaveAllCleared = true;
					}
				}
			}
      }

/// <summary>
/// Appends the specified <see cref="QueuedCommand" /> to the command queue.
/// </summary>
/// <param name="command"></param>
      public void Enqueue(QueuedCommand command)
      {
         // A command instance may be enqueued only once. The mark is set before validation, so it
         // stays set even if a later check throws.
         if (command.HasBeenEnqueued)
            throw new ArgumentException(Resources.cannotEnqueue, "command");

         lock (this.shared)
         {
            List<QueuedCommand> expandedSequence = new List<QueuedCommand>();
            
            // Enqueuing is refused on a platform error, in Initialising, Shutdown or Fault, and in
            // Off unless the command is a SetPowerState.
            if (this.motionPlatform.InErrorState)
               throw new NotReadyException(Resources.inErrorState);

            if (this.shared.state == MoverStateSummary.Initialising ||
               this.shared.state == MoverStateSummary.Shutdown ||
               this.shared.state == MoverStateSummary.Fault)
            {
               throw new NotReadyException(Resources.wrongStateForEnqueue);
            }

            if (this.shared.state == MoverStateSummary.Off &&
               !(command is SetPowerState))
            {
               throw new NotReadyException(Resources.wrongStateForEnqueueNotPowered);
            }

            this.motionPlatform.Log("Sequence Enqueued: " + command.Description);

            // mark command as preventing direct dequeuing
            command.HasBeenEnqueued = true;

            // validate command and expand to primitive manoeuvres
            command.Validate(this.motionDatabase, this.motionPlatform);
            // The command is expanded into primitive commands. Nothing reaches the queue until
            // every one has passed the recovery consistency check, so a rejected command adds
            // nothing.
            command.FlattenIntoList(expandedSequence);

            // in the middle loop verify correctness of the user-supplied recover information
            for (int n = 0; n < expandedSequence.Count; n++)
            {
               QueuedCommand qc = expandedSequence[n];

               if (!qc.RecoveryDirector.IsConsistent(n, expandedSequence.Count))
                  throw new ArgumentException("Recovery information is not consistent.", "command");
            }

            // in the final loop enqueue all auto-generated commands at once
            if (this.motionPlatform.InErrorState)
               throw new NotReadyException(Resources.inErrorState);

            // The error state is checked again right before adding, since validation may have
            // taken time. All expanded commands are added under one lock so the main task never
            // sees a partial sequence.
            foreach (QueuedCommand qc in expandedSequence)
               this.shared.commandQueue.Add(qc);
         }

			// the main task thread will now run through and execute the queued items, returning 
			// error messages as appropriate
      }

      /// <summary>
      /// Recover is allowed only in recovery mode and while Ready, Off or Paused. The commands the
      /// queue returns are marked Cancelled after the lock is released.
      /// </summary>
      public void Recover(RecoveryMethod method)
      {
         Collection<QueuedCommand> recoveryResults;

         lock (this.shared)
         {
            if (this.shared.commandQueue.RecoveryLevel == 0)
               throw new InvalidOperationException(Resources.notInRecoveryState);

            if (this.shared.state != MoverStateSummary.Ready
              && this.shared.state != MoverStateSummary.Off
              && this.shared.state != MoverStateSummary.Pause)
            {
               throw new MoverException(Resources.cannotRecoverWhenBusy);
            }

            this.motionPlatform.Log("[Recover(" + method.ToString() + ") called by client.]");


            recoveryResults =
              this.shared.commandQueue.Recover(method,
               this.MotionPlatform.Gripper.ObjectInGripper(
               this.shared.commandQueue.FailedCommand().GripperSettings));
         }

         foreach (QueuedCommand command in recoveryResults)
            this.UpdateCommandState(command, CommandState.Cancelled);
      }

      /// <summary>
      /// Aborts any motion currently in progress.
      /// </summary>
      public void Halt()
      {
			// Abort stops motion at once. The fault and the failure of the head command are
			// applied by the main task on its next pass.
			lock (this.shared)
			{
				this.shared.haltFlag = true;
				this.motionPlatform.Abort();
			}
      }

      /// <summary>
      /// Suspends execution of the command queue.
      /// </summary>
      public void Pause()
      {
			lock (this.shared)
			{
				this.shared.pauseFlag = true;
			}
      }


      public void ManualStop()
      {
			lock (this.shared)
			{
				this.motionPlatform.ManualStop();
			}
      }

      /// <summary>
      /// Resumes execution of the command queue.
      /// </summary>
      public void Unpause()
      {
			lock (this.shared)
			{
				this.shared.pauseFlag = false;
			}
      }

      /// <summary>
      /// Shuts down the motion controller task.
      /// </summary>
      /// <remarks>
      /// After a call to this method, this object will become unusable, and you are advised to
      /// construct a new one when you are ready to use it again.
      /// </remarks>
      public void Shutdown()
      {
			// Blocks until the main task ends, including any command in progress. Afterwards this
			// object cannot run commands again.
			lock (this.shared)
			{
				this.shared.shutdownFlag = true;
			}

			this.shared.mainTaskThread.Join();
      }

		public Transform GetToolTransform()
		{
			// Clones are handed out and stored so callers cannot change the platform's transform
			// by mutating an object they hold.
			return this.MotionPlatform.ToolTransform.DeepClone();
		}

		public void SetToolTransform(Transform toolTransform)
		{
         this.MotionPlatform.ToolTransform = toolTransform.DeepClone();
         // The planner gets its own copy so it stays in step with the platform's tool transform.
         this.planner.CachedToolTransform = toolTransform.DeepClone();
      }

		public Transform GetOffsetTransform()
		{
			return this.MotionPlatform.OffsetTransform.DeepClone();
		}

		public void SetOffsetTransform(Transform offsetTransform)
		{
         this.MotionPlatform.OffsetTransform = offsetTransform.DeepClone();
		}

      public MotionSettings GetMotionSettings()
      {
         return this.MotionPlatform.MotionSettings;
      }

      public void SetMotionSettings(MotionSettings settings)
      {
         this.MotionPlatform.MotionSettings = settings;
      }

      public GripperSettings GetGripperSettings()
      {
         return this.MotionPlatform.GripperSettings;
      }

      public void SetGripperSettings(GripperSettings settings)
      {
         this.MotionPlatform.GripperSettings = settings;
      }



      /// <summary>
      /// documented in ISmartMover.cs
      /// </summary>
      public event EventHandler<StateChangedEventArgs> StateChanged;
      /// <summary>
      /// The delegate is copied to a local so an unsubscribe on another thread between the null
      /// check and the call cannot cause a null invocation.
      /// </summary>
      private void OnStateChanged(MoverStateSummary state)
      {
         EventHandler<StateChangedEventArgs> handlers = this.StateChanged;
         if (handlers != null)
            handlers(this, new StateChangedEventArgs(state));
      }
    }


}
