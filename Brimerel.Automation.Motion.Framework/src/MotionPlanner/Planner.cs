using System;
using System.Collections.Generic;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionData;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.Framework.MotionPlanner
{
	/// <summary>
	/// This class, given a desired ending location and knowledge of the present location, finds
	/// a set of intermediate paths there.
	/// </summary>
	public class Planner
	{
		#region Constants

		private const double VerySmall = 0.0001;
		private const double BadMatch = double.MaxValue;

		#endregion constants

		#region Instance Variables

		bool poseBasedInverseKinematicsSupported = true;
		IPlatformConfiguration moverConfiguration; // Static data about the mover.
		IMotionPlatform motionPlatform;
		IKinematics kinematics;
		IDatabase motionDB; // Static data about the task.
		NamedLocation endpoint;

		Transform cachedToolTransform; // Transform that corresponds to current tool.  (e.g. just an arm's length, or the whole tool).
		Mover cachedMover; // Mover that corresponds to current tool.  (e.g. just an arm's mover, or the whole tool).

		#endregion instance variables

		#region Constructors

		/// <summary>
		/// Creates a planner for the given motion database and mover configuration.
		/// </summary>
		/// <param name="motionDB">The motion database.</param>
		/// <param name="moverConfiguration">The mover configuration.</param>
		/// <param name="motionPlatform">The motion platform used for logging.</param>
		public Planner(Database motionDB, PlatformConfiguration moverConfiguration, IMotionPlatform motionPlatform)
		{
			if (motionDB == null)
			{
				throw new ArgumentNullException("motionDB");
			}

			if (moverConfiguration == null)
			{
				throw new ArgumentNullException("moverConfiguration");
			}

			this.motionDB = motionDB;
			this.moverConfiguration = moverConfiguration;
			this.motionPlatform = motionPlatform;
			this.kinematics = moverConfiguration.Kinematics;
			this.endpoint = new NamedLocation();
			motionDB.SetPlanner(this);
			this.CachedToolTransform = moverConfiguration.DefaultToolTransform;
		}

		#endregion constructors

		#region Properties

		public Transform CachedToolTransform
		{
			get
			{
				return this.cachedToolTransform;
			}
			set
			{
				this.cachedToolTransform = value;
			}
		}

		public Mover CachedMover
		{
			get
			{
				return this.cachedMover;
			}
			set
			{
				this.cachedMover = value;
			}
		}

		public NamedLocation Endpoint
		{
			get
			{
				return this.endpoint;
			}
			set
			{
				this.endpoint = value;
			}
		}

		#endregion properties

		#region Methods

		/// <summary>
		/// This method sets the assumed ending location of the mover when GetTrajectory is called.  For this location
		/// the Planner will prepend some paths or locations as necessary.
		/// </summary>
		/// <param name="name">The name of the endpoint.</param>
		/// <param name="location">The location of the endpoint.</param>
		/// <param name="offsetTransform">The transform used to offset the endpoint.</param>
		public void SetEndpoint(string name, JointLocation location, Transform offsetTransform)
		{
			this.Endpoint = new NamedLocation(name, location, offsetTransform);
		}

		/// <summary>
		/// This method is used to check if the grip command state is same as the required one.
		/// </summary>
		/// <param name="required">Required Grip Command State</param>
		/// <param name="value">Desired Grip Command State</param>
		/// <returns>True if desired state is the same as the required one.</returns>
		public static bool GripperStateMatches(RequiredGripCommandState required, GripCommandState value)
		{
			return (required == RequiredGripCommandState.Any || (required == RequiredGripCommandState.Closed && value == GripCommandState.Closed) || (required == RequiredGripCommandState.Opened && value != GripCommandState.Closed));
		}	

		/// <summary>
		/// This method logs information in the controller.
		/// </summary>
		/// <param name="message">Information to log.</param>
		private void Log(String message)
		{
			if (this.motionPlatform != null)
			{
				this.motionPlatform.Log(message);
			}
		}

		/// <summary>
		/// This method computes (offset) location of the passed in location.
		/// </summary>
		/// <param name="name">Location name</param>
		/// <param name="offsetTransform">The transform, which is used to offset the location.</param>
		/// <returns>Offset location.</returns>
		private GenericLocation GetOffsetLocation(String name, Transform offsetTransform)
		{
			LocationItem loc = this.motionDB.GetItem(name, ItemType.Location) as LocationItem;

			if (loc == null)
			{
				return null;
			}

			return this.OffsetLocation(loc.Location, offsetTransform);
		}

		/// <summary>
		/// This method computes (offset) location of the passed in location.
		/// </summary>
		/// <param name="loc">Generic location.</param>
		/// <param name="offsetTransform">The transform, which is used to offset the location.</param>
		/// <returns>Offset location.</returns>
		private GenericLocation OffsetLocation(GenericLocation loc, Transform offsetTransform)
		{
			Debug.Assert(loc.Valid);

			if (loc.OffsetInvariant || offsetTransform.IsIdentity)
			{
				return loc;
			}

			if (this.kinematics.SupportsJointOffset)
			{
				JointLocation jloc = loc as JointLocation;

				if (jloc != null)
				{
					loc = this.kinematics.JointOffset(jloc, offsetTransform);
					loc.OffsetInvariant = true;
					return loc;
				}
			}

			CartesianLocation cloc = loc as CartesianLocation;

			if (cloc != null)
			{
				CartesianLocation cartloc = new CartesianLocation(cloc);
				cartloc.Position.DisplaceRelative(offsetTransform.Position);
				cartloc.Position.Orientation = cartloc.Position.Orientation * offsetTransform.Orientation;
				loc = cartloc;
				loc.OffsetInvariant = true;
				return loc;
			}

			return loc;
		}

		/// <summary>
		/// This method converts a cartesian/joint location to a joint location, if it's valid.
		/// </summary>
		/// <param name="loc">The location to try to convert.</param>
		/// <param name="toolTransform">The tool transform</param>
		/// <param name="currentLocation">The location closest to "aim for" in the case of an unlimited joint.</param>
		/// <param name="force">True to force a solution if possible.</param>
		/// <returns>The converted location, or null if impossible.</returns>
		private JointLocation ToJoint(GenericLocation loc, Transform toolTransform, JointLocation currentLocation , bool force)
		{
			if (loc == null)
			{
				return null;
			}
			if (toolTransform == null)
			{
				throw new ArgumentNullException("toolTransform");
			}
			if (currentLocation == null)
			{
				throw new ArgumentNullException("currentLocation");
			}

			try
			{
				JointLocation jloc = loc as JointLocation;

				if (jloc != null)
				{
					return jloc;
				}

				CartesianLocation cloc = loc as CartesianLocation;

				if (cloc != null)
				{
					return this.kinematics.ToJoint(cloc, toolTransform, currentLocation, false, force);
				}

				MotorLocation mloc = loc as MotorLocation;

				if (mloc != null)
				{
					return this.kinematics.ToJoint(mloc);
				}

				// If we're here, we're all confused about what the location is.
				return null;
			}
			catch (KinematicsException)
			{
				return null;
			}
		}

		/// <summary>
		/// This method computes a "radius" in joint space, which must be achieved in order to
		/// make a path between two locations.  A radius of 1 means that the mover will have no trouble
		/// making the specified path, while a radius greater than 1 indicates a trouble with the path.
		/// </summary>
		/// <param name="locA">One location (a vertex of the graph).</param>
		/// <param name="locB">Another location (a presumably neighbouring vertex of the graph).</param>
		/// <returns>A metric intended to represent how difficult the path between the two points will be.</returns>
		private double ComputeRadius(JointLocation locA, JointLocation locB)
		{
			Debug.Assert(locA.Valid);
			Debug.Assert(locB.Valid);
			double maxDelta = 0.0;

			for (int axis = 0; axis < this.moverConfiguration.NumberOfAxes; axis++)
			{
				double delta = Math.Abs(locA[axis] - locB[axis]);

				if (delta == 0.0)
				{
					// There will never be a path issue with this axis.
					continue;
				}

				if (this.moverConfiguration.Joints[axis].SearchRadius < Planner.VerySmall)
				{
					delta = Planner.BadMatch;
				}
				else
				{
					delta /= this.moverConfiguration.Joints[axis].SearchRadius;
				}

				if (maxDelta < delta)
				{
					maxDelta = delta;
				}
			}

			return maxDelta;
		}

		/// <summary>
		/// This method computes a "radius" in space, which must be achieved in order to
		/// make a path between two locations.  A radius of 1 means that the mover will have no trouble
		/// making the specified path, while a radius greater than 1 indicates a trouble with the path.
		/// </summary>
		/// <param name="locA">One location (a vertex of the graph).</param>
		/// <param name="locB">Another location (a presumably neighbouring vertex of the graph).</param>
		/// <returns>A metric intended to represent how difficult the path between the two points will be.</returns>
		private double ComputeRadius(CartesianLocation locA, CartesianLocation locB)
		{
			Debug.Assert(locA.Valid);
			Debug.Assert(locB.Valid);

			double distance = Math.Sqrt( (locA.Position.Position - locB.Position.Position).LengthSquared + (locA.ExtraAxis - locB.ExtraAxis) * (locA.ExtraAxis - locB.ExtraAxis));
			double change = Math.Abs(Quaternion.AngleOfChange(locA.Position.Orientation, locB.Position.Orientation) * 180.0/Math.PI);
			return distance / this.moverConfiguration.LinearSearchRadius + change / this.moverConfiguration.AngularSearchRadius;
		}

		/// <summary>
		/// This method computes a "distance" in joint space, which has to be travelled in order to make a path between two locations.
		/// </summary>
		/// <param name="locA">One location (a vertex of the graph).</param>
		/// <param name="locB">Another location (a presumably neighbouring vertex of the graph).</param>
		/// <param name="straightLine">True if the path is a straight line.</param>
		/// <param name="toolTransform">The current tool transform.</param>
		/// <returns>The length in seconds that the mover takes to travel along the hypothetical path.</returns>
		private double ComputeDistance(JointLocation locA, JointLocation locB, bool straightLine, Transform toolTransform)
		{
			Debug.Assert(locA.Valid);
			Debug.Assert(locB.Valid);
			double maxDistance = 0.0;

			if (!straightLine)
			{
				// Joint-space movement.
				for (int axis = 0; axis < this.moverConfiguration.NumberOfAxes; axis++)
				{
					double distance = Math.Abs(locA[axis] - locB[axis]);

					if (distance == 0.0)
					{
						// Not even any instructions for this axis.
						continue;
					}

					distance /= this.moverConfiguration.Joints[axis].MaxVelocity;

					if (maxDistance < distance)
					{
						maxDistance = distance;
					}
				}
			}
			else
			{
				// Straight-line movement
				CartesianLocation cloca = this.kinematics.ToCartesian(locA, toolTransform);
				CartesianLocation clocb = this.kinematics.ToCartesian(locB, toolTransform);

				double posDistance = (cloca.Position.Position - clocb.Position.Position).Length;
				double extraDistance = Math.Abs(cloca.ExtraAxis - clocb.ExtraAxis);
				double orientationChange = Quaternion.AngleOfChange(cloca.Position.Orientation, clocb.Position.Orientation) * 180.0/Math.PI;
				maxDistance = Math.Max(posDistance / this.moverConfiguration.MaxLinearVelocity, orientationChange / this.moverConfiguration.MaxAngularVelocity);
				maxDistance = Math.Max(maxDistance, extraDistance / this.moverConfiguration.MaxLinearVelocity);
			}

			return maxDistance;
		}

		/// <summary>
		/// This method computes a "distance" in joint space, which has to be travelled in order to make a path between two locations.
		/// </summary>
		/// <param name="aLoc">One location (a goal of the command).</param>
		/// <param name="bLoc">The other location.</param>
		/// <param name="straightLine">True if the path is a straight line.</param>
		/// <param name="toolTransform">The current tool transform.</param>
		/// <param name="currentLocation">The present location of the mover.</param>
		/// <returns>The length in seconds that the mover takes to travel along the hypothetical path.</returns>
		private double ComputeDistance(GenericLocation aLoc, GenericLocation bLoc, bool straightLine, Transform toolTransform, JointLocation currentLocation)
		{
			Debug.Assert(aLoc.Valid);
			Debug.Assert(bLoc.Valid);

			JointLocation aJL = aLoc as JointLocation;
			JointLocation bJL = bLoc as JointLocation;
			CartesianLocation aCL = aLoc as CartesianLocation;
			CartesianLocation bCL = bLoc as CartesianLocation;
			double maxDistance = 0.0;

			if (!straightLine)
			{
				// Joint-space movement.

				// If we don't have a joint location, convert to one.
				if (aJL == null)
				{
					if (aCL == null)
					{
						throw new PlannerException("ComputeDistance exception: aLoc is neither Cartesian or Joint location.");
					}

					aJL = this.kinematics.ToJoint(aCL, toolTransform, currentLocation, false, false);
				}

				if (bJL == null)
				{
					if (bCL == null)
					{
						throw new PlannerException("ComputeDistance exception: bLoc is neither Cartesian or Joint location.");
					}

					bJL = this.kinematics.ToJoint(bCL, toolTransform, aJL, false, false);
				}

				// Now we have two joint locations, either specified or converted from Cartesian.
				for (int axis = 0; axis < this.moverConfiguration.NumberOfAxes; axis++)
				{
					double distance = Math.Abs(aJL[axis] - bJL[axis]);

					if (distance == 0.0)
					{
						// Not even any instructions for this axis.
						continue;
					}

					distance /= this.moverConfiguration.Joints[axis].MaxVelocity;

					if (maxDistance < distance)
					{
						maxDistance = distance;
					}
				}
			}
			else
			{
				// Straight-line movement
				
				// If we don't have a Cartesian location, convert to one.
				if (aCL == null)
				{
					if (aJL == null)
					{
						throw new PlannerException("ComputeDistance exception: aLoc is neither Cartesian or Joint location.");
					}

					aCL = this.kinematics.ToCartesian(aJL, toolTransform);
				}

				if (bCL == null)
				{
					if (bJL == null)
					{
						throw new PlannerException("ComputeDistance exception: bLoc is neither Cartesian or Joint location.");
					}

					bCL = this.kinematics.ToCartesian(bJL, toolTransform);
				}

				// Now we have two Cartesian locations, either specified or converted from joint.
				double posDistance = (aCL.Position.Position - bCL.Position.Position).Length;
				double extraDistance = Math.Abs(aCL.ExtraAxis - bCL.ExtraAxis);
				double orientationChange = Quaternion.AngleOfChange(aCL.Position.Orientation, bCL.Position.Orientation) * 180.0/Math.PI;
				maxDistance = Math.Max(posDistance / this.moverConfiguration.MaxLinearVelocity, orientationChange / this.moverConfiguration.MaxAngularVelocity);
				maxDistance = Math.Max(maxDistance, extraDistance / this.moverConfiguration.MaxLinearVelocity);
			}

			return maxDistance;
		}

		/// <summary>
		/// Computes the distance to a given line in joint space, and returns the point of nearest approach.
		/// </summary>
		/// <param name="locNearest">The point along the line that is nearest to the point specified.</param>
		/// <param name="locA">One endpoint of the line.</param>
		/// <param name="locB">Another endpoint of the line.</param>
		/// <param name="locP">The point to compute the radius from.</param>
		/// <returns>The radius from the point to the line.</returns>
		private double ComputeRadiusToJointLine(out JointLocation locNearest, JointLocation locA, JointLocation locB, JointLocation locP)
		{
			Debug.Assert(locA.Valid);
			Debug.Assert(locB.Valid);

			double t;   // The parameter in the equation A + t(B - A).
			double a1, a2;   // Intermediate values (the numerator and denominator of the ratio that is t, respectively).

			a1 = 0.0;
			a2 = 0.0;

			for (int i = 0; i < this.moverConfiguration.NumberOfAxes; i++)
			{
				double d;

				d = locB[i] - locA[i];
				a2 += d * d;
				a1 += (locP[i] - locA[i]) * (locB[i] - locA[i]);
			}

			if (a2 < Planner.VerySmall)
			{
				// locA and locB are the same point, so the difference is just between a point and locA/locB.
				locNearest = new JointLocation(locA);
				return ComputeRadius(locA, locP);
			}

			// Find the parameter corresponding to p.
			t = a1 / a2;

			if (t < 0.0)
			{
				// Closest point is on the other side of locA.
				locNearest = new JointLocation(locA);
				return ComputeRadius(locA, locP);
			}
			else if (t > 1.0)
			{
				// Closest point is on the other side of locB.
				locNearest = new JointLocation(locB);
				return ComputeRadius(locB, locP);
			}
			
			// Closest point is between A and B.
			// Evaluate the parameteric equation for the closest point.
			JointLocation near = new JointLocation(locA);

			for (int i = 0; i < this.moverConfiguration.NumberOfAxes; i++)
			{
				near[i] = ((locB[i] - locA[i]) * t + locA[i]);
			}

			locNearest = near;
			return ComputeRadius(near, locP);
		}

		/// <summary>
		/// Computes the distance to a given line in Cartesian space, and returns the point of nearest approach.
		/// </summary>
		/// <param name="locNearest">The point along the line that is nearest to the point specified.</param>
		/// <param name="locA">One endpoint of the line.</param>
		/// <param name="locB">Another endpoint of the line.</param>
		/// <param name="locP">The point to compute the radius from.</param>
		/// <returns>The radius from the point to the line.</returns>
		private double ComputeRadiusToStraightLine(out CartesianLocation locNearest, CartesianLocation locA, CartesianLocation locB, CartesianLocation locP)
		{
			Debug.Assert(locA.Valid);
			Debug.Assert(locB.Valid);

			double t;   // The parameter in the equation A + t(B - A).
			double a1, a2;   // Intermediate values (the numerator and denominator of the ratio that is t, respectively).

			a1 = 0.0;
			a2 = 0.0;

			Vector3 aPos = locA.Position.Position;
			Vector3 bPos = locB.Position.Position;
			Vector3 pPos = locP.Position.Position;

			double e1 = locA.ExtraAxis;
			double e2 = locB.ExtraAxis;
			double ep = locP.ExtraAxis;

			a2 = (aPos - bPos).LengthSquared + (e1 - e2) * (e1 - e2);
			a1 = (pPos.X - aPos.X) * (bPos.X - aPos.X) + (pPos.Y - aPos.Y) * (bPos.Y - aPos.Y) + (pPos.Z - aPos.Z) * (bPos.Z - aPos.Z) + (ep - e1) * (e2 - e1);

			// Merging the Cartesian distance of position and extra axis does not display the actual 
			// direction we are moving in any more. For the final solution to guide the dVar towards 
			// different potential solutions - it make no significant difference, as rotation can
			// always get in the way of a feasible linear translation.


			if (a2 < Planner.VerySmall)
			{
				// locA and locB are the same point, so the difference is just between a point and locA/locB.
				locNearest = new CartesianLocation(locA);
				return ComputeRadius(locA, locP);
			}

			// Find the parameter corresponding to p.
			t = a1 / a2;

			if (t < 0.0)
			{
				// Closest point is on the other side of locA.
				locNearest = new CartesianLocation(locA);
				return ComputeRadius(locA, locP);
			}
			else if (t > 1.0)
			{
				// Closest point is on the other side of locB.
				locNearest = new CartesianLocation(locB);
				return ComputeRadius(locB, locP);
			}
			
			// Closest point is between A and B.
			// Evaluate the parameteric equation for the closest point.
			CartesianLocation near = new CartesianLocation(locA);

			near.Position.Position = Vector3.Lerp(locA.Position.Position, locB.Position.Position, t);
			near.Position.Orientation = Quaternion.Slerp(locA.Position.Orientation, locB.Position.Orientation, t);
			near.ExtraAxis = (locB.ExtraAxis - locA.ExtraAxis) * t + locA.ExtraAxis;

			locNearest = near;
			return ComputeRadius(near, locP);
		}

		/// <summary>
		/// This method tries to find a location in the database that works for this kinematics, but is close to the one specified.
		/// </summary>
		/// <param name="closestLocation">The closest location that was able to be found.</param>
		/// <param name="targetLoc">The location to search for.</param>
		/// <param name="offsetTransform">Any amount to translate or rotate locations by.</param>
		/// <param name="toolTransform">The tool transform.</param>
		/// <returns>The radius (a metric used to characterize how close closestLocation is to the targetLoc).</returns>
		private double SearchForPoint(out LocationItem closestLocation, JointLocation targetLoc, Transform offsetTransform, Transform toolTransform)
		{
			LocationItem limitLoc = null; // A location that will allow for minimization of overall trajectory.
			double minDelta = Planner.BadMatch;

			foreach (SectionInfo si in this.motionDB.GetSectionInfoList())
			{
				if (!si.Enabled)
				{
					continue;
				}

				foreach (ItemIdentification ii in this.motionDB.GetItemNames(si.Name))
				{
					if (ii.ItemType != ItemType.Location)
					{
						continue;
					}

					LocationItem item = this.motionDB.GetItem(si.Name + ":" + ii.ItemName, ItemType.Location) as LocationItem;

					if (item == null)
					{
						// We do have a location named that, but don't throw an exception.
						continue;
					}

					if (item.Location == null || !this.LocationIsValid(item.Location))
					{
						continue;
					}

					// Convert the item to a joint location, if it's not one already.
					JointLocation checkLoc = this.ToJoint(this.OffsetLocation(item.Location, offsetTransform), toolTransform, targetLoc, false);

					if (checkLoc == null)
					{
						continue;
					}

					double delta = this.ComputeRadius(targetLoc, checkLoc);

					if (minDelta > delta)
					{
						minDelta = delta;
						limitLoc = item;
					}
				} // end foreach Location in Section
			} // end foreach Section

			closestLocation = limitLoc;
			return minDelta;
		}
		
		/// <summary>
		/// This method tries to find a path in the DB between locations that are closest to the present location.
		/// </summary>
		/// <param name="presentLocation">The present location of the mover.</param>
		/// <param name="offsetTransform">Any amount to translate or rotate locations sequenced to.</param>
		/// <param name="toolTransform">The tool transform.</param>
		private Segment SearchForPath(JointLocation presentLocation, Transform offsetTransform, Transform toolTransform)
		{
			bool hasCartesianLocations = this.kinematics.SupportsCartesianMoves;
			CartesianLocation cloc = null;

			if (hasCartesianLocations)
			{
				// Originally presentLocation is a joint location, which doesn't get refreshed as we move.
				// That's okay - in the event that the presentLocation is Cartesian, we should EXPECT that
				// it's no not in the database, since joint locations are supposed to be used for recovery.
				cloc = this.kinematics.ToCartesian(presentLocation, toolTransform);
			}

			// First search without straight-line motions.
			double limit = Planner.BadMatch;
			Segment limitSeg = null; // A path along which to minimize overall trajectory could be along.
			List<Segment> alternates = new List<Segment>();

			LocationGraphNode top = ((Database)this.motionDB).RootLGN;
			top.ClearPathInformation();

			// Search for locations closest to the present location.
			foreach (LocationGraphNode curLGN in top.NodeList)
			{
				curLGN.Visited = true; // Guarantee that we will never traverse a break in the graph!

				if (!curLGN.Location.Location.Valid)
				{
					continue;
				}

				// Convert the item to a joint location, if it's not one already.
				JointLocation curJNode = this.ToJoint(this.OffsetLocation(curLGN.Location.Location, offsetTransform), toolTransform, presentLocation, false);

				if (curJNode == null)
				{
					continue;
				}

				CartesianLocation curCNode = null;

				if (hasCartesianLocations)
				{
					curCNode = this.kinematics.ToCartesian(curJNode, toolTransform);
				}

				for (int i = 0; i < curLGN.Neighbors.Count; i++)
				{
					LocationGraphNode nextLGN = curLGN.Neighbors[i];
					bool straightLine = curLGN.StraightLines[i];

					if (nextLGN.Visited)
					{
						continue;
					}

					if (!nextLGN.Location.Location.Valid)
					{
						continue;
					}

					// Convert the item to a joint location, if it's not one already.
					JointLocation nextJNode = this.ToJoint(this.OffsetLocation(nextLGN.Location.Location, offsetTransform), toolTransform, presentLocation, false);

					if (nextJNode == null)
					{
						continue;
					}

					CartesianLocation nextCNode = null;

					if (hasCartesianLocations)
					{
						nextCNode = this.kinematics.ToCartesian(nextJNode, toolTransform);
					}

					double distance;
					GenericLocation nearest;

					if (straightLine && this.kinematics.SupportsStraightLineMoves && hasCartesianLocations)
					{
						CartesianLocation near;

						distance = this.ComputeRadiusToStraightLine(out near, curCNode, nextCNode, cloc);
						nearest = near;
					}
					else
					{
						JointLocation near;

						distance = this.ComputeRadiusToJointLine(out near, curJNode, nextJNode, presentLocation);
						nearest = near;
					}

					double metric = distance / curLGN.Radius[curLGN.Neighbors.IndexOf(nextLGN)];

					if (limit > 1.0 && metric < limit)
					{
						alternates.Clear();
					}

					if (metric < limit)
					{
						Segment newSeg = new Segment(curLGN.Location, curJNode, nextLGN.Location, nextJNode, straightLine, metric, nearest);
						alternates.Add(newSeg);

						if (metric < limit)
						{
							limit = metric;
							limitSeg = newSeg;
						}
					}
				} // end foreach neighbor
			} // end foreach location in sections

			if (limitSeg == null || !limitSeg.Acceptable)
			{
				return limitSeg;
			}

			// Search for SegmentPairs closest to the present location.
			Debug.Assert(alternates.Count > 0);

			List<Segment> alts = new List<Segment>();

			foreach (Segment alt in alternates)
			{
				if (alt.Metric <= limit * 1.2)
				{
					alts.Add(alt);
				}
			}

			double minimumTime = Planner.BadMatch;
			limitSeg = null;

			Debug.Assert(alts.Count > 0);

			foreach (Segment seg in alts)
			{
				double aTime = this.ComputeDistance(presentLocation, seg.AJoint, seg.Straight, toolTransform);
				double bTime = this.ComputeDistance(presentLocation, seg.BJoint, seg.Straight, toolTransform);

				double time = Math.Min(aTime, bTime);

				if (bTime < aTime)
				{
					seg.InterchangeEndpoints();
				}

				if (time < minimumTime)
				{
					minimumTime = time;
					limitSeg = seg;
				}
			}

			Debug.Assert(limitSeg != null);

			// Finally, that's all we need to know about:  we fail otherwise.
			return limitSeg;
		}

		/// <summary>
		/// This method searches for a recovery path from the present location to the location nearest 
		/// the endpoint that is specified.  Since the mover is in the middle of the trajectory, the endpoint
		/// is the destination of the mover present move element, not the final endpoint of the entire
		/// trajectory.
		/// </summary>
		/// <param name="mover">The mover to find the endpoint name for.</param>
		/// <param name="gripCommandState">The state of the gripper.</param>
		public void FindEndpointName(Mover mover, GripCommandState gripCommandState)
		{
			JointLocation present = mover.MotionPlatform.Configuration.Kinematics.ToJoint(mover.MotionPlatform.CommandedMotorLocation);

			Transform toolTransform = mover.GetToolTransform(); // cache transform so we don't have to keep computing it.

			// First look for the location specified.
			if (!String.IsNullOrEmpty(this.Endpoint.FullName))
			{
				GenericLocation endLoc = this.GetOffsetLocation(this.Endpoint.FullName, this.Endpoint.OffsetTransform);

				if (endLoc != null)
				{
					// Success!  we have a GenericLocation.  Now convert it to a JointLocation, if it's not one already.
					JointLocation checkLoc = this.ToJoint(endLoc, toolTransform, present, false);
					
					// Check if the location is valid.
					if (checkLoc != null)
					{
						if (this.ComputeRadius(checkLoc, present) <= 1.0)
						{
							return;
						}

						// If we're here, the location is close, but not close enough.
						checkLoc = this.ToJoint(endLoc, toolTransform, present, true);

						if (checkLoc != null)
						{
							if (this.ComputeRadius(checkLoc, present) <= 1.0)
							{
								return;
							}
						}

						// If we're here, the location is really far away.  Search for the closest available.

						this.Log("Endpoint '" + this.Endpoint.FullName + "' + " + this.Endpoint.OffsetTransform.ToString() + " too far away from present location.  Searching.");
						string jointString = "{";

						if (checkLoc != null)
						{
							for (int i = 0; i < AxisLocation.NumberOfAxes; i++)
							{
								jointString += (i == 0 ? "" : ", ") + checkLoc[i].ToString(NumberFormatInfo.InvariantInfo);
							}

							jointString += "}";
							this.Log("End point joint position is " + jointString + ".");
						}

						jointString = "{";
						for (int i = 0; i < AxisLocation.NumberOfAxes; i++)
						{
							jointString += (i == 0 ? "" : ", ") + present[i].ToString(NumberFormatInfo.InvariantInfo);
						}
						jointString += "}";
						this.Log("Current joint position is " + jointString + ".");
					}
					else
					{
						this.Log("Cannot convert endpoint to JointLocation.  Searching.");
					}
				}
				else
				{
					this.Log("Cannot construct endpoint location.  Searching.");
				}
			}
			else
			{
				this.Log("Nameless endpoint.  Searching.");
			}

			// First try to search for a single location nearby.
			this.Endpoint = new NamedLocation(null, present, this.Endpoint.OffsetTransform);

			LocationItem loc;
			double radius = this.SearchForPoint(out loc, present, this.Endpoint.OffsetTransform, toolTransform);

			if (radius <= 1.0)
			{
				this.Endpoint.FullName = loc.FullName;
				this.Log("Found closest location '" + loc.FullName + "'.");
			}
			else
			{
				// Since that was unsuccessful, search for a dvar pair from the present location to the nearest dvar that is close to
				// the specified endpoint.

				// Delete the existing Recovery section (if any).
				this.motionDB.DeleteSection(DBConfiguration.RecoverySectionName);

				// Search for a path that starts from present and ends close to the endpoint that we want.
				Segment seg = this.SearchForPath(present, this.Endpoint.OffsetTransform, toolTransform);

				if (seg == null)
				{
					this.Log("Unable to find any recovery paths at all!");
					throw new TooFarAwayException(Resources.cannotRecover);
				}

				if (!seg.Acceptable)
				{
					this.Log(String.Format(CultureInfo.InvariantCulture, "Closest path from '{0}' to '{1}' is too far for recovery (r = {2}).", seg.A.FullName, seg.B.FullName, seg.Metric));
					throw new TooFarAwayException(Resources.cannotRecover);
				}

				// The "Recovery" section is now free for us to fill up.
				this.motionDB.CreateSection(DBConfiguration.RecoverySectionName, true);

				// first, create a location for the present spot.
				LocationItem presentItem = new LocationItem();
				presentItem.Modified = true;
				presentItem.AutoGenerated = true;
				presentItem.Name = "presentLocation";
				presentItem.SectionName = DBConfiguration.RecoverySectionName;
				presentItem.Location = new JointLocation(present);
				presentItem.Location.OffsetInvariant = true;
				this.motionDB.CreateItem(presentItem);

				// Next, create a location at the end of that path.
				LocationItem destItem = new LocationItem();
				destItem.Modified = true;
				destItem.AutoGenerated = true;
				destItem.Name = "closestLocationOnPath";
				destItem.SectionName = DBConfiguration.RecoverySectionName;
				destItem.Location = seg.Nearest;
				destItem.Location.OffsetInvariant = true;
				this.motionDB.CreateItem(destItem);

				// Create a motion setting.
				MotionSettings settings = new MotionSettings(0.1, 0.1, 0.1);
				SettingsItem settingsItem = new SettingsItem();
				settingsItem.Name = "recoverySetting";
				settingsItem.Settings = settings;
				settingsItem.SectionName = DBConfiguration.RecoverySectionName;
				this.motionDB.CreateItem(settingsItem);
				
				// Finally, connect them with a path.
				PathItem pathItem = new PathItem();
				pathItem.AutoGenerated = true;
				pathItem.CapsuleRadius = 1.0;
				pathItem.SectionName = DBConfiguration.RecoverySectionName;
				pathItem.Name = "RecoveryPath";

				pathItem.StraightLine = seg.Straight;

				// First link from present spot to the "A" end of the target DVar.
				pathItem.LocationPatterns.Add(presentItem.Name);
				pathItem.LocationPatterns.Add(destItem.Name);
				pathItem.SettingsNames.Add(settingsItem.Name);

				this.Log("Found proximal path to recover to: '" + seg.A.FullName + "' to '" + seg.B.FullName + "'.");

				pathItem.LocationPatterns.Add(seg.A.FullName);

				pathItem.SettingsNames.Add(settingsItem.Name);
				this.motionDB.CreateItem(pathItem);

				// Now that we've created the recovery path, fill in the strings.
				this.SetEndpoint(presentItem.FullName, present, this.Endpoint.OffsetTransform);
			}
		}

		/// <summary>
		/// This method computes a sequence of paths from the start location to the destination.
		/// </summary>
		/// <param name="startName">The starting location (often taken to be the present location)</param>
		/// <param name="destinationName">The ending location.</param>
		/// <param name="settings">Maximum velocity, acceleration and jerk.</param>
		/// <param name="offsetTransform">An amount to translate or rotate locations sequenced to.</param>
		/// <param name="gripCommandState">The state of the gripper.</param>
		/// <returns>A collection of location/move element pairs (this is what actually goes in the trajectory).</returns>
		public Collection<MoveElement> Plan(String startName, String destinationName, MotionSettings settings, Transform offsetTransform, GripCommandState gripCommandState)
		{
			if (string.IsNullOrEmpty(startName))
			{
				throw new PlannerException(Resources.unknownStartLocation);
			}

			if (!DBConfiguration.FullNameIsValid(startName))
			{
				throw new ArgumentException(Resources.invalidDatabaseItemName, "startName");
			}

			startName = DBConfiguration.CanonicalItemName(startName);

			if (string.IsNullOrEmpty(destinationName))
			{
				throw new ArgumentNullException("destinationName");
			}

			if (!DBConfiguration.FullNameIsValid(destinationName))
			{
				throw new ArgumentException(Resources.invalidDatabaseItemName, "destinationName");
			}

			destinationName = DBConfiguration.CanonicalItemName(destinationName);

			if (offsetTransform == null)
			{
				throw new ArgumentNullException("offsetTransform");
			}

			Collection<LocationGraphNode> locs = new Collection<LocationGraphNode>();
			Collection<MotionSettings> moveSettings = new Collection<MotionSettings>();
			Collection<bool> straightFlags = new Collection<bool>();

			// Plan a path.
			((Database)this.motionDB).RootLGN.IdentityStraightLineMotion = this.moverConfiguration.Kinematics.SupportsStraightLineJointMoves;
			((Database)this.motionDB).RootLGN.StraightLineMotion = this.moverConfiguration.Kinematics.SupportsStraightLineMoves;
			((Database)this.motionDB).RootLGN.Plan(startName, destinationName, locs, moveSettings, straightFlags, gripCommandState);
			Collection<MoveElement> returnValue = new Collection<MoveElement>();

			// Create the move element tuple.
			foreach (LocationGraphNode loc in locs)
			{
				MoveElement me = new MoveElement();
				me.Name = loc.Location.FullName;
				MotionSettings setting = moveSettings[locs.IndexOf(loc)];
				me.Settings = new MotionSettings(Math.Max(setting.Velocity * settings.Velocity, MotionSettings.MinimumVelocity), Math.Max(setting.Acceleration * settings.Acceleration, MotionSettings.MinimumAcceleration), Math.Max(setting.Jerk * settings.Jerk, MotionSettings.MinimumJerk));

				if (straightFlags[locs.IndexOf(loc)])
				{
					me.Options |= MoveElementOptions.StraightLine;
				}

				me.Location = this.OffsetLocation(loc.Location.Location, offsetTransform);
				me.OffsetTransform = offsetTransform;
				returnValue.Add(me);
			}

			return returnValue;
		}

		/// <summary>
		/// Compute the estimated time taken to travel from one location to another.
		/// </summary>
		/// <param name="a">One of the locations.</param>
		/// <param name="b">The other one of the locations.</param>
		/// <param name="straightLine">True if the path is a straight line.</param>
		/// <returns>The time taken to travel directly between the two locations, using estimated velocity, acceleration and jerk constraints.</returns>
		public double Distance(string a, string b, bool straightLine)
		{
			LocationItem aLoc = this.motionDB.GetItem(a, ItemType.Location) as LocationItem;
			LocationItem bLoc = this.motionDB.GetItem(b, ItemType.Location) as LocationItem;

			if (!aLoc.Location.Valid || !bLoc.Location.Valid)
				return double.PositiveInfinity;

			JointLocation present = this.kinematics.ToJoint(this.CachedMover.MotionPlatform.ActualMotorLocation);
			return this.ComputeDistance(aLoc.Location, bLoc.Location, straightLine, this.CachedToolTransform, present);
		}

		/// <summary>
		/// Check for location validity.
		/// </summary>
		/// <param name="loc">The location to check.</param>
		/// <returns>True if the location is valid.</returns>
		public bool LocationIsValid(GenericLocation loc)
		{
			if (!loc.Valid)
			{
				return false;
			}

			CartesianLocation cartesian = loc as CartesianLocation;

			// If this is a Cartesian location, check the pose only if it is valid.
			// In this case - we will be calling IK anyway.
			if (cartesian != null && !kinematics.PoseIsValid(cartesian.Pose))
			{
				return false;
			}

			// Location valid
			return true;
		}

		/// <summary>
		/// Check to see if location can be reached without colliding with hardstops.
		/// </summary>
		/// <param name="loc">The location to check.</param>
		/// <returns>True if the location is within reach.</returns>
		public bool LocationInReach(GenericLocation loc)
		{
			if (loc == null)
			{
				throw new ArgumentNullException("loc");
			}

			// Location valid?
			if (!loc.Valid)
			{
				return false;
			}

			// Try to cast to JointLocation
			JointLocation joint = loc as JointLocation;

			// Does it cast?
			if (joint == null && !kinematics.HasRemoteKinematics && kinematics.SupportsCartesianMoves && poseBasedInverseKinematicsSupported)
			{
				CartesianLocation cartesian = loc as CartesianLocation;

				// Do we have a valid cartesian Pose?
				if (cartesian != null && kinematics.PoseIsValid(cartesian.Pose))
				{
					try
					{
						// Try to IK it - without any additional testing (pose validation above should be enough).
						joint = kinematics.ToJoint(cartesian, this.CachedToolTransform, cartesian.Pose);
					}
					catch (NotSupportedException)
					{
						// No support for IK from pose, so remember for next time 
						// and continue without target solution (not much we can do)
						poseBasedInverseKinematicsSupported = false;
					}
					catch (KinematicsException)
					{
						return false;
					}
				}
			}

			// If to cast to JointLocation - can check limits.
			if (joint != null)
			{
				if (!kinematics.InLimits(joint))
				{
					return false;
				}
			}

			return true;
		}

		#endregion methods
	}
}
