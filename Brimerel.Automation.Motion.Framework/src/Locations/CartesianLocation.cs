using System;
using System.Xml.Serialization;

namespace Brimerel.Automation.Motion.Framework.Locations
{
    /// <summary>
    /// Store Cartesian space motor positions.
    /// </summary>
    [Serializable()]
    public class CartesianLocation : GenericLocation
    {
        /// <summary>
        /// Position of the system.
        /// </summary>
        private Transform position;

        /// <summary>
        /// Extra axis motor position.
        /// 
        /// This does not participate in the Cartesian solution.
        /// </summary>
        private double extraAxis;

        /// <summary>
        /// Pose of the element.
        /// </summary>
        private string pose;

        /// <summary>
        /// Angular radius of uncertainty between actual position and this location.
        /// </summary>
        private double angularRadius;

        /// <summary>
        /// Linear radius of uncertainty between actual position and this location.
        /// </summary>
        private double linearRadius;

        /// <summary>
        /// Access position.
        /// </summary>
        /// <value>The position.</value>
        public virtual Transform Position
        {
            get
            {
                return this.position;
            }
            set
            {
                this.position = value;
            }
        }

        /// <summary>
        /// Gets or sets the extra axis.
        /// </summary>
        /// <value>The extra axis.</value>
        public double ExtraAxis
        {
            get
            {
                return this.extraAxis;
            }
            set
            {
                this.extraAxis = value;
            }
        }

        /// <summary>
        /// Access pose.
        /// </summary>
        /// <value>The pose.</value>
        public virtual string Pose
        {
            get
            {
                return this.pose;
            }
            set
            {
                this.pose = value;
            }
        }

        /// <summary>
        /// Gets or sets the angular radius.
        /// </summary>
        /// <value>The angular radius.</value>
        public virtual double AngularRadius
        {
            get 
            { 
                return this.angularRadius; 
            }

            set 
            { 
                this.angularRadius = value; 
            }
        }

        /// <summary>
        /// Gets or sets the linear radius.
        /// </summary>
        /// <value>The linear radius.</value>
        public virtual double LinearRadius
        {
            get 
            { 
                return this.linearRadius; 
            }

            set 
            { 
                this.linearRadius = value; 
            }
        }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CartesianLocation"/> class.
        /// This contructor exists only for the benefit of the serialization mechanism.
        /// Don't use it directly unless you intend to fill in all of the instance
        /// variables.
        /// </summary>
        public CartesianLocation()
        {
            // Identity transform: origin with a unit quaternion whose first component is 1, so an
            // unfilled location does no rotation.
            this.position = new Transform(new Vector3(0, 0, 0), new Quaternion(1, 0, 0, 0));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CartesianLocation"/> class.
        /// </summary>
        /// <remarks>
        /// Use with caution:  The Valid flag is not copied.
        /// </remarks>
        /// <param name="oldLocation">Old location.</param>
        public CartesianLocation(CartesianLocation oldLocation)
            : base(oldLocation)
        {
            // The transform is deep-cloned so the copy can be displaced without moving the
            // original's position; the other fields are values or immutable strings.
            this.position = oldLocation.position.DeepClone();
            this.pose = oldLocation.pose;
            this.extraAxis = oldLocation.extraAxis;
            this.angularRadius = oldLocation.angularRadius;
            this.linearRadius = oldLocation.linearRadius;
        }

        #endregion

        #region Interpolation

        /// <summary>
        /// Interpolate between two locations.
        /// </summary>
        /// <remarks>
        /// It is technically correct to interpolate any two locations.
        /// However, doing so only has geometric significance if the two locations
        /// map into a straight line in a multi-dimensional motor space.
        /// 
        /// This function will only attempt interpolation on points that are "compatible"
        /// with each other.
        /// 
        /// If the locations cannot be interpolated, this function returns null.
        /// </remarks>
        /// <param name="start">Start location.</param>
        /// <param name="end">End location.</param>
        /// <param name="t">Interpolation fraction.  Start location has weighting of 1-t, and end 
        /// location has weighting of t.</param>
        /// <returns>Interpolated location.</returns>
        public static CartesianLocation Interpolate(CartesianLocation start, CartesianLocation end, double t)
        {
            if (start == null)
            {
                throw new ArgumentNullException("start");
            }

            if (end == null)
            {
                throw new ArgumentNullException("end");
            }

            // Both locations must be valid, with the same pose and offset invariance, if interpolation is to be possible.
            if (!start.Valid || !end.Valid || start.Pose != end.Pose || start.OffsetInvariant != end.OffsetInvariant)
            {
                return null;
            }

            // Copying start carries over its pose and offset invariance, which the check above
            // guarantees match end.
            CartesianLocation answer = new CartesianLocation(start);
            Vector3 position = Vector3.Lerp(start.Position.Position, end.Position.Position, t);
            Quaternion orientation = Quaternion.Slerp(start.Position.Orientation, end.Position.Orientation, t);
            answer.Position = new Transform(position, orientation);
            // Example: t = 0.25 with start 10 and end 30 gives 0.75*10 + 0.25*30 = 15.
            answer.ExtraAxis = (1.0 - t) * start.ExtraAxis + t * end.ExtraAxis;
            answer.LinearRadius = (1.0 - t) * start.LinearRadius + t * end.LinearRadius;
            answer.AngularRadius = (1.0 - t) * start.AngularRadius + t * end.AngularRadius;
            // Set explicitly because the copy constructor does not copy the Valid flag.
            answer.Valid = true;
            return answer;
        }

        #endregion

        #region Cloning

        /// <summary>
        /// Deep clone.
        /// </summary>
        /// <returns>Newly created location.</returns>
        public override GenericLocation DeepClone()
        {
            return new CartesianLocation(this);
        }

        #endregion
    }
}
