/*
 * Records one motion segment between two endpoints, each held both as a named location and as a
 * joint location, together with whether the move is straight, a metric and a nearest location. The
 * constructor sets every value, and only InterchangeEndpoints changes them afterwards, by swapping
 * the two ends.
 */
using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionData;

namespace Brimerel.Automation.Motion.Framework.MotionPlanner
{
    internal class Segment
    {
        private NamedLocation a;
        public NamedLocation A { get { return a; } }

        private JointLocation aJoint;
        public JointLocation AJoint { get { return aJoint; } }

        private NamedLocation b;
        public NamedLocation B { get { return b; } }

        private JointLocation bJoint;
        public JointLocation BJoint { get { return bJoint; } }

        private bool straight;
        public bool Straight { get { return straight; } }

        private double metric;
        public double Metric { get { return metric; } }

        /// <summary>
        /// The boundary counts as acceptable: a metric of 1.0 gives true, 1.0001 gives false.
        /// </summary>
        public bool Acceptable { get { return metric <= 1.0; } }

        public void InterchangeEndpoints()
        {
            // Each named location is swapped together with its joint location so the pairs stay
            // matched; straight, metric and nearest are left as they were.
            NamedLocation tempLoc;
            JointLocation tempJL;
            tempLoc = a;
            a = b;
            b = tempLoc;
            tempJL = aJoint;
            aJoint = bJoint;
            bJoint = tempJL;
        }

        private GenericLocation nearest;
        public GenericLocation Nearest { get { return nearest; } }

        public Segment(NamedLocation a, JointLocation aJoint,
            NamedLocation b, JointLocation bJoint,
            bool straight, double metric, GenericLocation nearest)
        {
            this.a = a;
            this.aJoint = aJoint;
            this.b = b;
            this.bJoint = bJoint;
            this.straight = straight;
            this.metric = metric;
            this.nearest = nearest;
        }
    }
}
