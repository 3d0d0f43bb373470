#define DEBUG
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Brimerel.Automation.Motion.Framework.QueuedCommands;

namespace Brimerel.Automation.Motion.Framework
{
	/// <summary>
	/// Command queue support for stacked queue recovery. One level represents one stack level.
	/// </summary>
	class CommandQueueLevel
	{
		/// <summary>
		/// Commands stay in this list after execution until their sequence completes, so a failed
		/// sequence can be retried from its first command.
		/// </summary>
		private List<QueuedCommand> queue;
		/// <summary>
		/// One past the last added command; always equals queue.Count, because Add and Next change
		/// both together.
		/// </summary>
		private int cmdQHead;
		/// <summary>
		/// Index of the next command to execute; commands before it have run but are kept for
		/// retry.
		/// </summary>
		private int cmdQTail;
		private CommandQueueLevel previousQueueLevel;
		private bool startingRetry;

		/// <summary>
		/// Number of commands in this queue level.
		/// </summary>
		public int Count { get { return cmdQHead - cmdQTail; } }

		/// <summary>
		/// True if the next command to retry is the first in the queue level.
		/// </summary>
		public bool StartingRetry { get { return startingRetry; } set { startingRetry = value; } }

		/// <summary>
		/// Get the specified commands from the queue.
		/// 
		/// This is used to look at pending commands.
		/// </summary>
		/// <param name="index">Index of the command in the queue, with 0 being the next command yet to be executed.</param>
		/// <returns>The specified command, or null if none found.</returns>
		public QueuedCommand this[int index] { get { if (index >= Count) return null; else return queue[cmdQTail + index]; } }

		/// <summary>
		/// Link to previous queue level in the stack.
		/// </summary>
		public CommandQueueLevel PreviousQueueLevel { get { return previousQueueLevel; } set { previousQueueLevel = value; } }

		/// <summary>
		/// Returns a new collection on every call, so changes to it never reach the queue.
		/// </summary>
		public Collection<QueuedCommand> Unexecuted
		{
			get
			{
				Collection<QueuedCommand> unexecuted = new Collection<QueuedCommand>();
				for (int i = cmdQTail; i < cmdQHead; ++i)
				{
					unexecuted.Add(queue[i]);
				}
				return unexecuted;
			}
		}

		/// <summary>
		/// Initializes a new, empty queue level.
		/// </summary>
		public CommandQueueLevel()
		{
			queue = new List<QueuedCommand>();
		}

		/// <summary>
		/// Clear the queue.
		/// </summary>
		public void Clear()
		{
			cmdQHead = 0;
			cmdQTail = 0;
			queue.Clear();
		}

		/// <summary>
		/// Add new item to the end of the queue.
		/// </summary>
		/// <param name="c">Command to add to the queue.</param>
		public void Add(QueuedCommand c)
		{
			queue.Add(c);
			++cmdQHead;
		}

		/// <summary>
		/// Advance to next queue command.
		/// 
		/// This also delete whole sequences that have completed, if needed.
		/// </summary>
		public void Next()
		{
			// When the command just executed closes a sequence, it and every earlier command are
			// dropped, so a retry can only reach back to the start of the current sequence.
			// Example: tail 2, head 5 leaves head 2, tail 0. Calling this on an empty level
			// throws, since queue[0] does not exist.
			if (queue[cmdQTail].SequenceComplete)
			{
				// Delete all of the commands in the sequence.
				queue.RemoveRange(0, cmdQTail + 1);
				cmdQHead -= cmdQTail + 1;
				cmdQTail = 0;
			}
			else
			{
				// Guards against moving the tail past the head, which would make Count negative.
				if (cmdQTail != cmdQHead)
				{
					++cmdQTail;
				}
			}
		}

		/// <summary>
		/// Adjust queue tail (next command to be executed) by specified amount.
		/// </summary>
		/// <remarks>
		/// This asserts if you try to move the tail off the front or back of the list.
		/// </remarks>
		/// <param name="offset">Amount to adjust tail by.</param>
		public void AdjustPosition(int offset)
		{
			// These checks run only in debug builds; this file defines DEBUG at the top, so they
			// stay active here.
			Debug.Assert(cmdQTail + offset >= 0);
			Debug.Assert(cmdQTail + offset < queue.Count);
			cmdQTail += offset;
		}
	}
}
