using Brimerel.Automation.Motion.Framework;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;
using Brimerel.Automation.Motion.Framework.Locations;
using System;

namespace Brimerel.Automation.Motion.Kinematics.Brimerel.Orbitor
{
    /// <summary>
    /// Implements IKinematics. Converts between motor, joint and cartesian locations
    /// </summary>
    public class Kinematics : IKinematics
    {
        private static double EPSILON = 1E-8;
        private static double ZeroPositionEpsilon = 10;

        private PlatformConfiguration configuration;
        /// <summary>
        /// Platform configuration
        /// </summary>
        public PlatformConfiguration Configuration
        {
            get { return this.configuration; }
            set { this.configuration = value; }
        }

        /// <summary>
        /// Does kinematic support Cartesian Moves
        /// </summary>
        public bool SupportsCartesianMoves
        {
            get { return true; }
        }

        /// <summary>
        /// Does kinematic support straight line Moves
        /// </summary>
        public bool SupportsStraightLineMoves
        {
            get { return false; }
        }

        /// <summary>
        /// Does kinematic support straight line joint Moves
        /// </summary>
        public bool SupportsStraightLineJointMoves
        {
            get { return false; }
        }

        /// <summary>
        /// Supports Joint Offset
        /// </summary>
        public bool SupportsJointOffset
        {
            get { return true; }
        }

        /// <summary>
        /// Convert Motor location to Joint location
        /// </summary>
        /// <param name="m"> Motor</param>
        /// <returns>Joint</returns>
        public JointLocation ToJoint(MotorLocation m)
        {
            if (m == null)
                throw new ArgumentNullException("m");
            JointLocation j = new JointLocation();
            j.Valid = m.Valid;
            for (int i = 0; i < Configuration.NumberOfAxes; i++)
            {
                // Counts become engineering units through revolutions. For example, 4000 counts at
                // 8000 counts per revolution and 360 units per turn gives 180.
                j[i] = m[i] / Configuration.Motors[i].CountsPerRevolution * Configuration.Motors[i].EngineeringUnitsPerTurn;
            }
            return j;
        }

        /// <summary>
        /// <seealso cref="IKinematics.ToJointVector" />
        /// </summary>
        public uint ToJointVector(uint motorVector)
        {
            // Motor and joint axes map one to one, so the axis bit mask passes through unchanged
            // in both directions.
            return motorVector;
        }

        /// <summary>
        /// Convert Joint location to Motor location
        /// </summary>
        /// <param name="j">Joint</param>
        /// <returns>Motor</returns>
        public MotorLocation ToMotor(JointLocation j)
        {
            if (j == null)
                throw new ArgumentNullException("j");
            MotorLocation m = new MotorLocation();
            m.Valid = j.Valid;
            for (int i = 0; i < Configuration.NumberOfAxes; i++)
            {
                // The inverse of ToJoint(MotorLocation), rounded half away from zero to whole
                // counts, so a joint to motor to joint round trip can differ by up to half a
                // count's worth of units.
                m[i] = Math.Round(j[i] / Configuration.Motors[i].EngineeringUnitsPerTurn * Configuration.Motors[i].CountsPerRevolution, MidpointRounding.AwayFromZero);
            }
            return m;
        }

        /// <summary>
        /// <seealso cref="IKinematics.ToMotorVector" />
        /// </summary>
        public uint ToMotorVector(uint jointVector)
        {
            return jointVector;
        }

        /// <summary>
        /// Convert Joint location to Cartesian location (X,Y,Z,Ang)
        /// </summary>
        /// <param name="j">Joint</param>
        /// <returns>Cartesian</returns>
        public CartesianLocation ToCartesian(JointLocation j, Transform toolTransform)
        {
            if (j == null)
                throw new ArgumentNullException("j");
            if (toolTransform == null)
                throw new ArgumentNullException("toolTransform");
            CartesianLocation c = new CartesianLocation();
            c.Pose = "";
            c.Position = Configuration.BaseTransform.DeepClone();
            // The base rotation is applied before any displacement so that the vertical and
            // extension moves follow the rotated arm axes; reversing the order would move the tool
            // along the unrotated base axes.
            c.Position.Orientation *= new Quaternion(Vector3.ZAxis, j[0]);  //rotate around the base joint (j[0])
            c.Position.DisplaceRelative(Vector3.ZAxis * j[1]);              //displace up and down along the vertical pillar (j[1])
            c.Position.DisplaceRelative(Vector3.XAxis * j[2]);              //displace in and out along the X axis of the arm (j[2])
            // The tool offset is applied in the arm frame after the joints; ToJoint removes it in
            // the reverse order.
            c.Position.DisplaceRelative(toolTransform.Position);            //displace by the tool offset
            c.Position.Orientation *= toolTransform.Orientation;            //apply the tool orientation
            c.ExtraAxis = 0;                                                // extra axis not currently supported
            c.Valid = j.Valid;                                              // preserve valid value of joint in cart location
            return c;
        }

        /// <summary>
        /// Pose changes are not supported - this method should never be called
        /// </summary>
        /// <param name="j">Joint location</param>
        ///<returns>The empty pose string ("")</returns>
        public string Pose(JointLocation j)
        {
            if (j == null)
            {
                throw new ArgumentNullException("j");
            }

            return "";
        }

        /// <summary>
        /// Pose changes are not supported - only the empty pose string is valid
        /// </summary>
        /// <param name="pose">pose</param>
        /// <returns>true if pose string is ""; pose changes not supported</returns>
        public bool PoseIsValid(string pose)
        {
            if (pose == null)
            {
                throw new ArgumentNullException("pose");
            }
            // A null pose is rejected above, so only the empty string passes.
            return String.IsNullOrEmpty(pose);
        }

        /// <summary>
        /// Convert Cartesian location (X,Y,Z,Ang)  to Joint location
        /// </summary>
        /// <param name="cIn">Cartesian</param>
        /// <param name="desiredPose">Desired arm pose</param>
        /// <returns>Joint</returns>
        public JointLocation ToJoint(CartesianLocation cIn, Transform toolTransform, string desiredPose)
        {
            if (cIn == null)
                throw new ArgumentNullException("cIn");
            if (toolTransform == null)
                throw new ArgumentNullException("toolTransform");
            if (desiredPose == null)
            {
                throw new ArgumentNullException("desiredPose");
            }

            if (!PoseIsValid(desiredPose))
            {
                throw new ArgumentException(Resources.invalidPoseString, "desiredPose");
            }

            // getting here means the desired arm pose is a valid arm pose

            Transform xform = cIn.Position.DeepClone();                     // get a modifiable copy of the arm position
            xform.Orientation = ~Configuration.BaseTransform.Orientation * xform.Orientation;        //remove base orientation

            // The base position is subtracted before the base rotation is undone, which reverses
            // ToCartesian (P = base position + base rotation applied to the arm displacement).
            xform.Position = Quaternion.Rotate(xform.Position - Configuration.BaseTransform.Position, ~Configuration.BaseTransform.Orientation);  //remove displacement to base coordinates, and then remove rotation about base axis
            xform.Orientation *= ~toolTransform.Orientation;                //remove orientation (angle of tool relative to arm)
            // The tool offset is removed in the arm frame after its orientation, which reverses
            // the order ToCartesian applies them in.
            xform.DisplaceRelative(-toolTransform.Position);                //remove position of tool along arm

            JointLocation j = new JointLocation();
            // Z is read before the base rotation is undone because rotation about Z leaves it
            // unchanged; it is then zeroed so reach and angle use only X and Y.
            j[1] = xform.Position.Z;                                        // Z displacement is independent of base rotation, so it can be reported directly back
            xform.Position = new Vector3(xform.Position.X, xform.Position.Y, 0); //project arm displacement to XY plane (known 0 after Z has been removed)
            
            double reach = Math.Sqrt(xform.Position.X * xform.Position.X + xform.Position.Y * xform.Position.Y); //get the distance from the xy origin on the XY plane
            // With X and Y rotation removed only a rotation about Z may remain; any tilt beyond
            // EPSILON cannot be produced by this arm and is reported as a kinematics error rather
            // than silently dropped.
            if(Math.Abs(xform.Orientation.X) > EPSILON ||  Math.Abs(xform.Orientation.Y) > EPSILON)  //either of these being significantly non-zero would indicate a bug
            {
                throw new KinematicsException(Resources.internalKinematicsError);
            }

            // The base joint is the rotation of the arm around the Z axis; the extension joint is the displacement along the arm's X axis

            // Calculate first joint
            double orientationAngle = Math.Atan2(xform.Orientation.Z, xform.Orientation.W) * 2; 
            double angle;
            // A reach below 10 gives no reliable direction from X and Y, so the base angle comes
            // from the orientation's rotation about Z instead; the threshold is in the same length
            // units as the positions.
            if (reach < ZeroPositionEpsilon)
            {
                // too close to the origin to compute the angle from the position, so use the rotation derived from the orientation
                angle = orientationAngle;
            }
            else
            {
                angle = Math.Atan2(xform.Position.Y, xform.Position.X); 

                // The cosine is negative when the position direction and the orientation angle
                // differ by more than 90 degrees, meaning the arm reaches backwards with a
                // negative extension. Turning the angle by 180 degrees keeps it within -180 to 180
                // and makes j[2] come out negative after the rotation is removed.
                double dot = Math.Cos(angle - orientationAngle);
                if(dot < 0)     // position and orientation are more than 90 degrees apart, so the angle has to be adjusted by 180 degrees
                {
                    if (angle >= 0)
                    {
                        angle -= Math.PI;
                    }
                    else
                    {
                        angle += Math.PI;
                    }
                }
            }

            // Joint 0 is kept in degrees, matching the degrees passed to the Quaternion
            // constructor in ToCartesian and the 180 and 360 steps in the continuity overload.
            j[0] = angle * (180 / Math.PI);                                     //convert to joint-angle units

            // After this rotation the position lies on the arm's X axis, so Y is near zero and X
            // is the extension, negative when the angle was flipped by 180 degrees.
            Quaternion rot = new Quaternion(Vector3.ZAxis, -j[0]);              //remove rotation about base axis (angle is directly controllable by robot)
            xform.Orientation *= rot;
            xform.Position = Quaternion.Rotate(xform.Position, rot);            //remove rotation about base axis
            j[2] = xform.Position.X;                                            //X displacement is independent of base rotation, so, is directly related to J2.

            j.Valid = cIn.Valid;                                                //copy valid value from the Cartesian location to the joint location
            return j;
        }


        /// <summary>
        /// Convert Cartesian location (X,Y,Z,Ang) to Joint location.
        /// This is a helper function which always takes the closest joint position
        /// </summary>
        /// <param name="c">Cartesian</param>
        /// <param name="oldJ">Old joint location (which may be used for continuity calculations)</param>
        /// <param name="preventPoseChange">Not supported</param>
        /// <param name="forceConversion">Not supported</param>
        /// <returns>Joint</returns>
        public JointLocation ToJoint(CartesianLocation c, Transform toolTransform, JointLocation oldJ, bool preventPoseChange, bool forceConversion)
        {
            // The pose and conversion flags are ignored; the empty pose is the only one this arm
            // supports. oldJ is not checked for null.
            JointLocation j = ToJoint(c, toolTransform, "");

            // always take the closest j[0]
            double oldPosition = oldJ[0];
            double closerPosition = j[0];
            // Moves j[0] by a whole turn so it lies within 180 degrees of oldJ[0]. For example, a
            // new angle of 170 with an old value of -170 becomes -190, a 20 degree step instead of
            // 340. Only one turn is added or removed, so an oldJ more than one turn away is not
            // fully matched.
            if (closerPosition - oldPosition > 180)
            {
                closerPosition -= 360;
            }
            else if (closerPosition - oldPosition < -180)
            {
                closerPosition += 360;
            }

            j[0] = closerPosition;

            return j;
        }

        /// <summary>
        /// <seealso cref="IKinematics.InLimits" />
        /// </summary>
        public bool InLimits(JointLocation j)
        {
            if (j == null)
                throw new ArgumentNullException("j");
            // The check covers Configuration.Joints.Count entries, which may differ from
            // NumberOfAxes used in the conversions. Values exactly on a limit are still in range.
            for (int i = 0; i < Configuration.Joints.Count; i++)
            {
                if ((j[i] > Configuration.Joints[i].MaxPosition) || (j[i] < Configuration.Joints[i].MinPosition))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// <seealso cref="IKinematics.JointOffset" />
        /// </summary>
        public JointLocation JointOffset(JointLocation j, Transform offsetTransform)
        {
            if (j == null)
                throw new ArgumentNullException("j");
            if (offsetTransform == null)
                throw new ArgumentNullException("offsetTransform");
            // Only a pure vertical offset can be expressed as a change to joint 1. Any X or Y
            // offset or rotation is rejected, since no single joint reproduces it.
            if (offsetTransform.Position.X != 0 || offsetTransform.Position.Y != 0 || offsetTransform.Orientation != Quaternion.Identity)
                throw new KinematicsException(Resources.invalidTransformOnJointLocation);

            JointLocation returnLocation = new JointLocation(j);
            // Works on a copy, so the caller's location is left unchanged; JointInverseOffset
            // subtracts the same Z to undo it.
            returnLocation[1] += offsetTransform.Position.Z;
            return returnLocation;

        }

        /// <summary>
        /// <seealso cref="IKinematics.JointInverseOffset" />
        /// </summary>
        public JointLocation JointInverseOffset(JointLocation j, Transform offsetTransform)
        {
            if (j == null)
                throw new ArgumentNullException("j");
            if (offsetTransform == null)
                throw new ArgumentNullException("offsetTransform");
            if (offsetTransform.Position.X != 0 || offsetTransform.Position.Y != 0 || offsetTransform.Orientation != Quaternion.Identity)
                throw new KinematicsException(Resources.invalidTransformOnJointLocation);

            JointLocation returnLocation = new JointLocation(j);
            returnLocation[1] -= offsetTransform.Position.Z;
            return returnLocation;
        }

        /// <summary>
        /// Does this kinematic have remote kinematic ability.
        /// </summary>
        public bool HasRemoteKinematics
        {
            get { return false; }
        }
    }
}
