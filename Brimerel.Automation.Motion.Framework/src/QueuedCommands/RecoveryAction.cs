using System;
using System.Xml.Serialization;

namespace Brimerel.Automation.Motion.Framework.QueuedCommands {

    // A compound data-type holding the kind of recovery action and, for a "goto" action,
    // the number of queue steps to jump.
    [Serializable]
    public struct RecoveryAction {
        private RecoveryActionType action;        
        private int gotoDisplacement;

        public RecoveryActionType Action { get { return action; } set { action = value; } }
        [XmlElement("Disp")]
        public int GotoDisplacement { get { return gotoDisplacement; } set { gotoDisplacement = value; } }

        // Constructors (all private) are used by the factory methods below for initialization.
        // Because of this, we can keep this package in a more "consistent" state.
        private RecoveryAction(RecoveryActionType action) {
            this.action = action;
            // Displacement is only meaningful for Goto, so other actions store 0.
            gotoDisplacement = 0;
        }
        private RecoveryAction(int gotoStepDisplacement) {
            this.action = RecoveryActionType.Goto;
            gotoDisplacement = gotoStepDisplacement;
        }

        // High-level constructors for an Unrecoverable action.
        public static RecoveryAction Unrecoverable() {
            return new RecoveryAction(RecoveryActionType.Unrecoverable);
        }

        // High-level constructors for a CantHappen action.
        public static RecoveryAction CantHappen() {
            return new RecoveryAction(RecoveryActionType.CantHappen);
        }

        // High-level constructors for a Goto action.
        public static RecoveryAction Goto(int stepDisplacement) {
            // Displacement is relative to the current step: 0 retries it, and negative values jump
            // back.
            return new RecoveryAction(stepDisplacement);
        }

    }

}
