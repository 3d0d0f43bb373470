using System;
using System.Xml.Serialization;

namespace Brimerel.Automation.Motion.Framework.QueuedCommands {

    /// <summary>
    /// <para> Recovery directors are how we inform the queuing infrastructure of the possible recovery
    /// options available to each queued command.  If an exception occurs while executing a command,
    /// the recovery director (given by the RecoveryDirector property of the queued command) is used
    /// to determine how the command might be rescheduled for another execution attempt.</para>
    /// </summary>
    /// <remarks>
    ///  Two separate recovery actions are specified - one used when the
    ///  gripper has an object, and another used when the gripper is empty.
    ///  
    ///  There are three "recovery actions" which a queued command can specify:
    /// 
    ///  (1) Unrecoverable - the operation that raised the exception is not useful if retried.
    /// 
    ///  (2) CantHappen - the situation is not expected to occur; it is not recoverable.
    /// 
    ///  (3) Goto(n) - the recovery infrastructure will "goto" another queued command,
    ///     jumping n steps ahead (positive) or behind (negative); Goto(0) retries the same command.
    /// 
    ///  Only a Goto action is considered recoverable.  IsConsistent() checks that both
    ///  displacements lead to a step that exists in the queue.
    ///</remarks>
    [Serializable]
    public class RecoveryDirector {
        private RecoveryAction objectInGripperAction;
        private RecoveryAction emptyGripperAction;
        [XmlElement("Full")]
        public RecoveryAction ObjectInGripperAction { get { return objectInGripperAction; } set { objectInGripperAction = value; } }
        [XmlElement("Empty")]
        public RecoveryAction EmptyGripperAction { get { return emptyGripperAction; } set { emptyGripperAction = value; } }

        /// <summary>
        /// Only Goto counts as recoverable; Unrecoverable and CantHappen do not.
        /// </summary>
        public bool IsRecoverable(bool objectInGripper) {
            RecoveryAction ra = objectInGripper ? objectInGripperAction : emptyGripperAction;
            return ra.Action == RecoveryActionType.Goto;
        }

        /// <summary>
        /// The displacement is returned for any action type; non-Goto actions give 0.
        /// </summary>
        public int QueueStepOffset(bool objectInGripper) {
            return objectInGripper ? objectInGripperAction.GotoDisplacement : emptyGripperAction.GotoDisplacement;
        }

        /// <summary>
        /// Both displacements are checked whatever the action type; non-Goto actions have 0 and so
        /// pass whenever the index itself is in range. Example: index 2 of 5 allows displacements
        /// -2 through 2.
        /// </summary>
        public bool IsConsistent(int thisOperationIndex, int numberOfOperations) {
            if (thisOperationIndex + objectInGripperAction.GotoDisplacement < 0
                || thisOperationIndex + objectInGripperAction.GotoDisplacement >= numberOfOperations
                || thisOperationIndex + emptyGripperAction.GotoDisplacement < 0
                || thisOperationIndex + emptyGripperAction.GotoDisplacement >= numberOfOperations)
            {
                return false;
            }
            return true;
        }

        // constructors
        public RecoveryDirector(RecoveryAction objectInGripperAction, RecoveryAction emptyGripperAction) {
            this.objectInGripperAction = objectInGripperAction;
            this.emptyGripperAction = emptyGripperAction;
        }
        // the default director retries the same command, whether or not the gripper holds an object...
        public RecoveryDirector() : this(RecoveryAction.Goto(0), RecoveryAction.Goto(0)) {}
    }
}
