/*
 * Holds per-motor calibration values as a plain mutable record: a validity flag and two integers
 * tied to the index pulse, with no checks between them.
 */
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor
{
    public class OrbitorMotorCalibration
    {
        /// <summary>
        /// Defaults to false, so a new instance reads as not valid until a caller sets Valid.
        /// </summary>
        private bool valid;
        private int offsetToIndexPulse;
        private int positionAtIndexPulse;

        public bool Valid
        {
            get { return valid; }   
            set { valid = value; }
        }

        public int OffsetToIndexPulse
        {
            get { return offsetToIndexPulse; }
            set { offsetToIndexPulse = value; }
        }

        public int PositionAtIndexPulse
        {
            get { return positionAtIndexPulse; }
            set { positionAtIndexPulse = value; }
        }
    }
}
