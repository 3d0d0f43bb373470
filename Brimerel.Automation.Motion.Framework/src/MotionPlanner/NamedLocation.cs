using System.Xml.Serialization;
using Brimerel.Automation.Motion.Framework.Locations;

namespace Brimerel.Automation.Motion.Framework.MotionPlanner
{
	/// <summary>
	/// Associates locations with a name structure. The name is flattened, but looses no information.
	/// </summary>
	public class NamedLocation
	{

		string fullName;
		GenericLocation location;
		Transform offsetTransform;

		/// <summary>
		/// Gets or sets the name of the use.
		/// </summary>
		/// <value>The name of the use.</value>
		public string FullName
		{
			get
			{
				return fullName;
			}
			set
			{ 
				fullName = value;
			}
		}

		/// <summary>
		/// Gets or sets the location.
		/// </summary>
		public GenericLocation Location
		{
			get
			{
				return location;
			}
			set
			{
				location = value;
			}
		}

		/// <summary>
		/// Gets or sets the offset transform.
		/// </summary>
		/// <value>The offset transform.</value>
		public Transform OffsetTransform
		{
			get
			{
				return offsetTransform;
			}
			set
			{
				offsetTransform = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is valid.
		/// </summary>
		/// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
		public bool IsValid
		{
			get
			{
				// Both parts must hold: the location marked valid and a name set; a null location
				// throws here instead of returning false.
				return location.Valid && fullName != null;
			}
		}

		/// <summary>
		/// Invalidates this instance.
		/// </summary>
		public void Invalidate()
		{
			// Clearing the name and the location flag together keeps IsValid false until both are
			// set again.
			fullName = null;
			// The location object is shared with whoever passed it in, so this also marks the
			// caller's location invalid.
			location.Valid = false;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NamedLocation"/> class.
		/// </summary>
		public NamedLocation()
		{
			location = new GenericLocation();
			// The identity offset means a name created without an offset points at the stored
			// location unchanged.
			offsetTransform = Transform.Identity;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NamedLocation"/> class.
		/// </summary>
		/// <param name="fullName">The full name.</param>
		/// <param name="location">The location.</param>
		/// <param name="offsetTransform">The offset transform.</param>
		public NamedLocation(string fullName, GenericLocation location, Transform offsetTransform)
		{
			this.fullName = fullName;
			// The location is stored by reference, not cloned, so later changes by the caller show
			// through here.
			this.location = location;
			this.offsetTransform = offsetTransform;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NamedLocation"/> class.
		/// </summary>
		/// <param name="fullName">The full name.</param>
		/// <param name="location">The location.</param>
		public NamedLocation(string fullName, GenericLocation location)
		{
			this.fullName = fullName;
			this.location = location;
			this.offsetTransform = Transform.Identity;
		}
	}
}
