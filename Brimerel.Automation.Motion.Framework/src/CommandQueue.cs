using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Brimerel.Automation.Motion.Framework.QueuedCommands;

namespace Brimerel.Automation.Motion.Framework
{
    /// <summary>
    /// List of commands collected by the Mover or a Scheduler client to instruct
    /// the Axis Server to act accordingly and in-order.
    /// </summary>
    public class CommandQueue {
        /// <summary>
        /// The bottom level is the main queue. Each recovery pushes one more level, and the level
        /// below keeps the failed command at position 0 until recovery pops it.
        /// </summary>
        private Stack<CommandQueueLevel> queueLevels;

        /// <summary>
        /// Response level when an exception due to a mechanical motion failing.
        /// </summary>
        public int RecoveryLevel
        {
            // Zero means normal operation. A value of 2, for example, means a failure happened
            // while an earlier failure was still being recovered.
            get { return queueLevels.Count - 1; }
        }

        /// <summary>
        /// Gets the command contained by the queue at the specified index.
        /// Reflects the queue pointed to by the current level.
        /// </summary>
        /// <param name="index">The zero-based index of the command to get.</param>
        /// <returns>A command contained by the queue at the specified index.</returns>
        public QueuedCommand this[int index]
        {
            get { return queueLevels.Peek()[index]; }
        }

        /// <summary>
        /// Access the next command to be retrieved from the queue.
        /// Reflects the queue pointed to by the current level.
        /// </summary>
        /// <returns>Returns the next command in queue.</returns>
        public QueuedCommand Peek()
        {
            return queueLevels.Peek()[0];
        }

        /// <summary>
        /// Gets the number of commands at the current level contained in the command queue.
        /// </summary>
        public Int32 Count
        {
            get
            {
                // Return zero at a starting generation until a command is added
                //  or the queue is flushed.  The queue position can start when
                //  handling an exception.
                if (StartingRetry)
                {
                    return 0;
                }
                else
                {
                    return queueLevels.Peek().Count;
                }
            }
        }

        /// <summary>
        /// Tells if a queue is at a starting state.
        /// </summary>
        /// <remarks>
        /// When a queue level is at the starting state of the queue is an indication that
        /// the retry recovery method was applied.  In that case on this generation the
        /// number of commands appears to be zero (0) until an addition is made or the
        /// queue is flushed.
        /// </remarks>
        public bool StartingRetry
        {
            get { return queueLevels.Peek().StartingRetry; }
            set { queueLevels.Peek().StartingRetry = value; }
        }

        /// <summary>
        /// Gets the whole list of QueuedCommand contained in the queue level but not yet executed.
        /// </summary>
        public Collection<QueuedCommand> Unexecuted
        {
            get { return queueLevels.Peek().Unexecuted; }
        }

        /// <summary>
        /// Enter a Recovery state by inserting a new queue level.
        /// </summary>
        public void EnterRecoveryMode()
        {
            // The new level is linked to the one below it so that the failed command at that
            // level's position 0 can be reached from IsRetryable and FailedCommand.
            CommandQueueLevel oldTop = queueLevels.Peek();
            queueLevels.Push(new CommandQueueLevel());
            queueLevels.Peek().PreviousQueueLevel = oldTop;
        }

        /// <summary>
        /// Check if a failed command can tolerate some retry recovery method.
        /// </summary>
        /// <param name="objectInGripper">
        /// Described stage of the gripper holding the object.
        /// </param>
        /// <returns>
        /// True if the queue level is a recovery level and if the failed command
        /// supports some level of retry.
        /// </returns>
        public bool IsRetryable(bool objectInGripper) {
            // The bottom level has no failed command to inspect, so retry is never possible there.
            if (0 == RecoveryLevel)
            {
                return false;
            }

            // Position 0 of the level below is the command that failed, because that level is not
            // advanced until recovery pops back to it.
            QueuedCommand failedCommand = queueLevels.Peek().PreviousQueueLevel[0];

            return failedCommand.RecoveryDirector.IsRecoverable(objectInGripper);
        }
        
         /// <summary>
        /// Pop one recovery level and take actions according to the specified method.
        /// </summary>
        /// <param name="method">Specified recovery method.</param>
        /// <param name="objectInGripper">
        /// Described stage of the gripper holding the object.
        /// </param>
        /// <returns>
        /// Returns copy of the unexecuted commands only required in Cancel method.
        /// </returns>
        /// <remarks>
        /// When a level is popped, the start mode state for next generation is at
        /// run state according to the StartingRetry member.
        /// </remarks>
        public Collection<QueuedCommand> Recover(RecoveryMethod method, bool objectInGripper)
        {
            if (0 == RecoveryLevel)
            {
                throw new InvalidOperationException(Resources.notInRecoveryState);
            }

            Collection<QueuedCommand> flushedCommands;
            switch (method) {
            case RecoveryMethod.Cancel:

                // Clear the queue level
                queueLevels.Pop();

                // Every unexecuted command, including the failed one, is handed back to the caller
                // before the level is emptied.
                flushedCommands = queueLevels.Peek().Unexecuted;
                queueLevels.Peek().Clear();
                break;

            case RecoveryMethod.Retry:

                // IsRetryable is also tried with the opposite gripper state, so the error says
                // whether the retry would have worked with or without an object held.
                if (!IsRetryable(objectInGripper))
                {
                    if (IsRetryable(!objectInGripper))
                    {
                        if (objectInGripper)
                        {
                            throw new InvalidOperationException(Resources.cannotRetryWithObjectInGripper);
                        }
                        else
                        {
                            throw new InvalidOperationException(Resources.cannotRetryWithGripperEmpty);
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException(Resources.cannotRetry);
                    }
                }

                // The level is popped only after the retry check has passed, so a refused retry
                // leaves the queue still in recovery.
                queueLevels.Pop();

                // We walk backwards in steps if commands that continue to be performed
                // are not possible to be restarted based on the physical conditions
                int stepOffset = queueLevels.Peek()[0].RecoveryDirector.QueueStepOffset(objectInGripper);
                queueLevels.Peek().AdjustPosition(stepOffset);

                // Signal the start of the queue that it is in a new generation and does
                // not require locking its contents.
                StartingRetry = true;

                flushedCommands = new Collection<QueuedCommand>();
                break;

            case RecoveryMethod.Skip:

                // After popping, the failed command is returned as the skipped one, and the
                // position moves past it.
                queueLevels.Pop();
                
                // Try next command in sequence
                flushedCommands = new Collection<QueuedCommand>();
                flushedCommands.Add(queueLevels.Peek()[0]);
                queueLevels.Peek().Next();
                break;
            default:
                // Any value outside the three defined methods is rejected after the recovery level
                // has already been checked, so the queue is left unchanged.
                throw new System.ArgumentOutOfRangeException("method");
            }

            return flushedCommands;
        }
        
        /// <summary>
        ///  Get and clear the whole unexecuted commands list of this queue level.
        /// </summary>
        /// <returns>A copy collection of the unexecuted commands.</returns>
        public Collection<QueuedCommand> FlushQueueLevel()
        {
            Collection<QueuedCommand> flushedCommands = queueLevels.Peek().Unexecuted;
            queueLevels.Peek().Clear();
            return flushedCommands;
            
        }
    
        /// <summary>
        /// Queue up a queued command to the command list.
        /// </summary>
        /// <param name="item">Command to be added.</param>
        public void Add(QueuedCommand item)
        {
            queueLevels.Peek().Add(item);            
        }
        
        /// <summary>
        /// Moves the current position reference to next command.
        /// </summary>
        public void Next()
        {
            queueLevels.Peek().Next();
        }
        
        /// <summary>
        /// Gets the failed command that caused the most immediate recovery level to be entered.
        /// </summary>
        /// <returns>
        /// Failed command that initiated the most immediate recovery level.
        /// </returns>
        public QueuedCommand FailedCommand()
        {
            if (RecoveryLevel == 0) {
                return null;
            }

            // This reads through the link stored by EnterRecoveryMode rather than the stack, so it
            // only needs the top level.
            return queueLevels.Peek().PreviousQueueLevel[0];
        }
        
        /// <summary>
        /// Ctor.
        /// </summary>
        public CommandQueue() {
            queueLevels = new Stack<CommandQueueLevel>();
            queueLevels.Push(new CommandQueueLevel());
        }
    }
}
