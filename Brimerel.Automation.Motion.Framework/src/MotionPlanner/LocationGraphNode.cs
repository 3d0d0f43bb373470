using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework.MotionPlanner
{
    /// <summary>
    /// A node of the location graph used to plan paths between named locations.
    /// </summary>
    public class LocationGraphNode
    {
        /// <summary>
        /// Tolerance used when comparing path costs.
        /// </summary>
        private const double EPSILON = 1e-05;

        /// <summary>
        /// Whether a move to the current location is done in a straight line.
        /// </summary>
        private static bool identityStraightLineMotion = false;

        /// <summary>
        /// Whether a move to the current cartesian location is done in a straight line.
        /// </summary>
        private static bool straightLineMotion = false;

        /// <summary>
        /// The motion settings of the last planned path.
        /// </summary>
        private static MotionSettings lastMotionSettings;

        /// <summary>
        /// The number of nodes visited during the last planning.
        /// </summary>
        private static int visitCount;

        /// <summary>
        /// The location of this node.
        /// </summary>
        private NamedLocation location;

        /// <summary>
        /// The neighbors of this node.
        /// </summary>
        private List<LocationGraphNode> neighbors;

        /// <summary>
        /// The motion settings to each neighbor.
        /// </summary>
        private List<MotionSettings> settings;

        /// <summary>
        /// Whether the move to each neighbor is a straight line.
        /// </summary>
        private List<bool> lines;

        /// <summary>
        /// The cost to each neighbor.
        /// </summary>
        private List<double> costs;

        /// <summary>
        /// The radius to each neighbor.
        /// </summary>
        private List<double> radius;

        /// <summary>
        /// The gripper state required to move to each neighbor.
        /// </summary>
        private List<RequiredGripCommandState> requiredGripperState;

        /// <summary>
        /// The cost of the path from the source to this node.
        /// </summary>
        private double currentCost;

        /// <summary>
        /// The previous node on the path from the source.
        /// </summary>
        private LocationGraphNode currentParent;

        /// <summary>
        /// Whether this node has been visited.
        /// </summary>
        private bool visited;

        /// <summary>
        /// The motion database holding all nodes.
        /// </summary>
        private Database database;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocationGraphNode"/> class.
        /// </summary>
        /// <param name="nl">The named location.</param>
        /// <param name="db">The motion database.</param>
        public LocationGraphNode(NamedLocation nl, Database db)
        {
            // The neighbour-related lists are parallel. Index i of settings, costs, lines, radius
            // and required gripper state all describe the link to neighbors[i].
            this.location = nl;
            this.database = db;
            this.neighbors = new List<LocationGraphNode>();
            this.settings = new List<MotionSettings>();
            this.costs = new List<double>();
            this.lines = new List<bool>();
            this.radius = new List<double>();
            this.requiredGripperState = new List<RequiredGripCommandState>();
            // An infinite cost marks the node as not yet reached by the current search.
            this.currentCost = double.PositiveInfinity;
        }

        /// <summary>
        /// Gets or sets the motion settings of the last planned path.
        /// </summary>
        internal static MotionSettings LastMotionSettings
        {
            get { return lastMotionSettings; }
            set { lastMotionSettings = value; }
        }

        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        public NamedLocation Location
        {
            get { return this.location; }
            set { this.location = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a move to the current location is a straight line.
        /// </summary>
        public bool IdentityStraightLineMotion
        {
            get { return identityStraightLineMotion; }
            set { identityStraightLineMotion = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a move to the current cartesian location is a straight line.
        /// </summary>
        public bool StraightLineMotion
        {
            get { return straightLineMotion; }
            set { straightLineMotion = value; }
        }

        /// <summary>
        /// Gets or sets the previous node on the path.
        /// </summary>
        public LocationGraphNode Parent
        {
            get { return this.currentParent; }
            set { this.currentParent = value; }
        }

        /// <summary>
        /// Gets or sets the cost of the path to this node.
        /// </summary>
        public double CurrentCost
        {
            get { return this.currentCost; }
            set { this.currentCost = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this node has been visited.
        /// </summary>
        public bool Visited
        {
            get { return this.visited; }
            set { this.visited = value; }
        }

        /// <summary>
        /// Gets all nodes of the database.
        /// </summary>
        public IEnumerable<LocationGraphNode> NodeList
        {
            get
            {
                foreach (KeyValuePair<string, LocationGraphNode> entry in this.database.NodeList)
                {
                    yield return entry.Value;
                }
            }
        }

        /// <summary>
        /// Gets the neighbors.
        /// </summary>
        internal List<LocationGraphNode> Neighbors
        {
            get { return this.neighbors; }
        }

        /// <summary>
        /// Gets the motion settings to each neighbor.
        /// </summary>
        internal List<MotionSettings> Settings
        {
            get { return this.settings; }
        }

        /// <summary>
        /// Gets the cost to each neighbor.
        /// </summary>
        internal List<double> Costs
        {
            get { return this.costs; }
        }

        /// <summary>
        /// Gets the radius to each neighbor.
        /// </summary>
        internal List<double> Radius
        {
            get { return this.radius; }
        }

        /// <summary>
        /// Gets whether the move to each neighbor is a straight line.
        /// </summary>
        internal List<bool> StraightLines
        {
            get { return this.lines; }
        }

        /// <summary>
        /// Adds a neighbor, unless it is already one.
        /// </summary>
        /// <param name="nbor">The neighbor.</param>
        /// <param name="setting">The motion settings.</param>
        /// <param name="sLine">if set to <c>true</c> the move is a straight line.</param>
        /// <param name="cost">The cost.</param>
        /// <param name="rad">The radius.</param>
        /// <param name="gripperRequirement">The required gripper state.</param>
        public void AddNeighbor(LocationGraphNode nbor, MotionSettings setting, bool sLine, double cost, double rad, RequiredGripCommandState gripperRequirement)
        {
            // Each target node is allowed only once, so the first link added wins. A later call
            // with different cost or settings is ignored silently, which keeps the parallel lists
            // aligned.
            if (!this.neighbors.Contains(nbor))
            {
                this.neighbors.Add(nbor);
                this.settings.Add(setting);
                this.costs.Add(cost);
                this.lines.Add(sLine);
                this.radius.Add(rad);
                this.requiredGripperState.Add(gripperRequirement);
            }
        }

        /// <summary>
        /// Plans the path between two named locations.
        /// </summary>
        /// <param name="src">The source.</param>
        /// <param name="dst">The destination.</param>
        /// <param name="intermediatePoints">The points of the path.</param>
        /// <param name="motionSettings">The motion settings of the path.</param>
        /// <param name="straightLines">Whether each move is a straight line.</param>
        /// <param name="gripperState">State of the gripper.</param>
        public void Plan(string src, string dst, Collection<LocationGraphNode> intermediatePoints, Collection<MotionSettings> motionSettings, Collection<bool> straightLines, GripCommandState gripperState)
        {
            if (string.IsNullOrEmpty(src))
            {
                throw new PlannerException(Resources.unknownStartLocation);
            }

            if (string.IsNullOrEmpty(dst))
            {
                throw new ArgumentNullException("dst");
            }

            // A move to the current location gets a single point. It reuses the settings of the
            // last planned path, and its straight-line flag comes from the static settings.
            if (src == dst)
            {
                LocationGraphNode node = this.database.RootLGN.GetLocationGraphNode(src);
                intermediatePoints.Add(node);
                // Before any multi-point plan has run, LastMotionSettings is null, and that null
                // is what gets added here.
                motionSettings.Add(LastMotionSettings);
                CartesianLocation cartesian = node.Location.Location as CartesianLocation;
                if (this.IdentityStraightLineMotion || (cartesian != null && this.StraightLineMotion))
                {
                    straightLines.Add(true);
                }
                else
                {
                    straightLines.Add(false);
                }
            }
            else
            {
                LocationGraphNode srcNode = this.database.RootLGN.GetLocationGraphNode(src);
                LocationGraphNode dstNode = this.database.RootLGN.GetLocationGraphNode(dst);
                List<LocationGraphNode> points = new List<LocationGraphNode>();
                List<MotionSettings> settingsList = new List<MotionSettings>();
                List<bool> linesList = new List<bool>();
                // All nodes are reset before each search, because the visited, parent and cost
                // values from a previous plan would otherwise steer this one.
                this.ClearPathInformation();
                PlanPath(srcNode, dstNode, points, settingsList, linesList, gripperState);
                // An empty result means the search emptied its frontier without reaching the
                // destination.
                if (points.Count == 0)
                {
                    throw new PlannerException(string.Format(CultureInfo.InvariantCulture, Resources.noPathExists, src, dst));
                }

                foreach (LocationGraphNode point in points)
                {
                    intermediatePoints.Add(point);
                }

                foreach (MotionSettings setting in settingsList)
                {
                    motionSettings.Add(setting);
                }

                // The settings of the final link are remembered so that a later move to the same
                // location reuses them.
                LastMotionSettings = motionSettings[motionSettings.Count - 1];
                foreach (bool line in linesList)
                {
                    straightLines.Add(line);
                }
            }
        }

        /// <summary>
        /// Clears the path information of all nodes.
        /// </summary>
        public void ClearPathInformation()
        {
            visitCount = 0;
            this.visited = false;
            foreach (KeyValuePair<string, LocationGraphNode> entry in this.database.NodeList)
            {
                entry.Value.Visited = false;
                entry.Value.Parent = null;
                entry.Value.CurrentCost = double.PositiveInfinity;
            }
        }

        /// <summary>
        /// Gets the node with the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>The node, or null if there is none.</returns>
        public LocationGraphNode GetLocationGraphNode(string name)
        {
            LocationGraphNode node;
            try
            {
                // A null name makes TryGetValue throw ArgumentNullException. That is turned into a
                // null return, and PlanPath then reports it as an unknown location.
                this.database.NodeList.TryGetValue(name, out node);
            }
            catch (ArgumentNullException)
            {
                return null;
            }

            return node;
        }

        /// <summary>
        /// Plans the path between two nodes.
        /// </summary>
        /// <param name="src">The source.</param>
        /// <param name="dst">The destination.</param>
        /// <param name="points">The points of the path.</param>
        /// <param name="motionsettings">The motion settings of the path.</param>
        /// <param name="lines">Whether each move is a straight line.</param>
        /// <param name="gripperState">State of the gripper.</param>
        internal static void PlanPath(LocationGraphNode src, LocationGraphNode dst, List<LocationGraphNode> points, List<MotionSettings> motionsettings, List<bool> lines, GripCommandState gripperState)
        {
            if (src == null)
            {
                throw new PlannerException(Resources.unknownStartLocation);
            }

            if (dst == null)
            {
                throw new PlannerException(Resources.unknownDestinationLocation);
            }

            List<LocationGraphNode> currentPoints = new List<LocationGraphNode>();
            LocationGraphNode found = null;
            bool reached = false;
            currentPoints.Add(src);
            src.Parent = null;
            src.currentCost = 0d;
            // The search expands the graph one level at a time. Every node in the current level is
            // expanded before the next level starts, and the search stops at the level where the
            // destination is first reached.
            while (currentPoints.Count > 0 && !reached)
            {
                List<LocationGraphNode> nextPoints = new List<LocationGraphNode>();
                foreach (LocationGraphNode point in currentPoints)
                {
                    // The short-circuit stops expanding further nodes of this level once the
                    // destination has been reached.
                    reached = reached || point.GetNextPathPoints(dst, nextPoints, currentPoints, gripperState);
                }

                if (reached)
                {
                    found = dst;
                    break;
                }

                currentPoints.Clear();
                currentPoints = nextPoints;
            }

            if (found != null)
            {
                LocationGraphNode current = found;
                // The path is walked back from the destination through the parent links. Each step
                // records the settings of the link between the node and its parent, looked up in
                // the parent's neighbour list.
                while (current != src)
                {
                    try
                    {
                        points.Add(current);
                        // The lookup uses the forward link from the parent to this node. If this
                        // node is not among the parent's neighbours, IndexOf returns -1, the indexer
                        // throws, and this is reported as a path-generation error.
                        motionsettings.Add(current.Parent.Settings[current.Parent.Neighbors.IndexOf(current)]);
                        lines.Add(current.Parent.StraightLines[current.Parent.Neighbors.IndexOf(current)]);
                        current = current.Parent;
                    }
                    catch
                    {
                        throw new PlannerException("Error in path generation from " + src.Location.FullName + " to " + dst.Location.FullName);
                    }
                }

                // The points were collected from destination to source, so all three lists are
                // reversed to run from source to destination. The source itself is not included.
                points.Reverse();
                motionsettings.Reverse();
                lines.Reverse();
            }
        }

        /// <summary>
        /// Adds the reachable neighbors of this node to the next points of the search.
        /// </summary>
        /// <param name="dst">The destination.</param>
        /// <param name="nextpoints">The next points.</param>
        /// <param name="peerPoints">The points of the current step.</param>
        /// <param name="gripperState">State of the gripper.</param>
        /// <returns><c>true</c> if the destination was reached.</returns>
        private bool GetNextPathPoints(LocationGraphNode dst, List<LocationGraphNode> nextpoints, List<LocationGraphNode> peerPoints, GripCommandState gripperState)
        {
            // Each node is expanded at most once per search, even when it appears in several
            // frontier lists.
            if (!this.visited)
            {
                this.visited = true;
                // A direct link to the destination ends the search only if the link's gripper
                // requirement matches the current gripper state and the link improves on the
                // destination's current cost.
                if (this.neighbors.Contains(dst)
                    && Planner.GripperStateMatches(this.requiredGripperState[this.neighbors.IndexOf(dst)], gripperState)
                    && dst.CurrentCost > this.CurrentCost + this.costs[this.neighbors.IndexOf(dst)] + EPSILON)
                {
                    if (!nextpoints.Contains(dst))
                    {
                        nextpoints.Add(dst);
                    }

                    dst.Parent = this;
                    dst.CurrentCost = this.CurrentCost + this.costs[this.neighbors.IndexOf(dst)];
                    return true;
                }

                foreach (LocationGraphNode neighbor in this.neighbors)
                {
                    if (!neighbor.Visited)
                    {
                        int index = this.neighbors.IndexOf(neighbor);
                        // Nodes already queued for the next level or present in this level are not
                        // added again. Instead they may only have their parent and cost lowered
                        // below.
                        if (!nextpoints.Contains(neighbor) && !peerPoints.Contains(neighbor) && Planner.GripperStateMatches(this.requiredGripperState[index], gripperState))
                        {
                            visitCount++;
                            nextpoints.Add(neighbor);
                            neighbor.Parent = this;
                            neighbor.CurrentCost = this.CurrentCost + this.costs[index];
                        }
                        else if (neighbor.CurrentCost > this.CurrentCost + this.costs[index] + EPSILON && Planner.GripperStateMatches(this.requiredGripperState[index], gripperState))
                        {
                            neighbor.Parent = this;
                            neighbor.CurrentCost = this.CurrentCost + this.costs[index];
                        }
                    }
                }
            }

            return false;
        }
    }
}
