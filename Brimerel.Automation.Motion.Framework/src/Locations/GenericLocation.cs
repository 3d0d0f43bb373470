using System;
using System.Xml.Serialization;

namespace Brimerel.Automation.Motion.Framework.Locations
{
  /// <summary>
  /// The "GenericLocation" class contains a value or set of values suitable for
  /// driving an XMCMover or an XMCOven into a position where an operator can load
  /// or unload something (sample vials etc.).
  /// <para />
  /// The physical constraints of the room in which the Mover or Oven is situated
  /// demands that any one particular GenericLocation must be defined to be "in a
  /// convenient position" for the site the GenericLocation points to.
  /// </summary>
  [Serializable]
  [XmlInclude(typeof(AxisLocation))]
  [XmlInclude(typeof(CartesianLocation))]
  public class GenericLocation
  {
    #region Public Properties

    /// <summary>
    /// Describes whether or not this location is valid.
    /// This is maintained by the Mover so that the next time a move command
    /// is issued, a comparison can be performed to determine if the
    /// destination is different from the current location.
    /// </summary>
    public virtual bool Valid
    {
      // This is a plain stored flag with no checks. A newly constructed location starts with
      // false, the default for bool. XmlInclude on the class lets XmlSerializer read and write
      // AxisLocation and CartesianLocation wherever a GenericLocation is declared.
      get { return valid; }
      set { valid = value; }
    }

    /// <summary>
    /// If true then then this way point is to not have any offset applied to it.
    /// <para />
    /// This can be important for preventing accumulated error from sliding the
    /// location along in space.  Consider the problem for example of placing a pallet
    /// on a convoyer and then tracking it by integrating the convoyer movement.
    /// <para />
    /// The waypoint fence that protects the robot arm needs to know where the dangers ahead are.
    /// If the conveyor were tracked inaccurately over time the robot would prematurely stop.
    /// Conversely, if the conveyor waypoints were tracked too far away than the robot would continue
    /// to move sooner than needed. This waypoint allows some PREPROGRAMED waypoints to always be
    /// the right distance from the beginning of the conveyor.
    /// </summary>
    public bool OffsetInvariant
    {
      get { return offsetInvariant; }
      set { offsetInvariant = value; }
    }

    #endregion Public Properties

    #region Public Default Constructor

    /// <summary>
    /// Initializes a new instance of the GenericLocation class.
    /// </summary>
    public GenericLocation()
    {
    }

    #endregion Public Default Constructor

    #region Shallow (Copy) Constructor

    /// <summary>
    /// Initializes a new instance of the GenericLocation class given an instance of one.
    /// <para />
    /// This constructor is useful for creating a copy of another
    /// <see cref="GenericLocation"/>.  Unlike a deep clone, complex member variables will
    /// continue to point to the same object as in the prototypical object.
    /// </summary>
    /// <param name="oldLocation">the <see cref="GenericLocation"/> instance to "copy"</param>
    public GenericLocation(GenericLocation oldLocation)
    {
      // Only the two base flags are copied here. Derived classes must copy their own fields in
      // their own copy constructors.
      this.valid = oldLocation.valid;                     // bool
      this.offsetInvariant = oldLocation.offsetInvariant; // bool
    }

    #endregion Shallow (Copy) Constructor

    #region Public Methods

    /// <summary>
    /// Provides an object that is a deep clone of this one.
    /// <para />
    /// A deep clone is one where new memory is allocated for
    /// all the members of the copied <see cref="GenericLocation"/>.
    /// This function is virtual to provide for new
    /// implementations to be built by derived classes.
    /// </summary>
    /// <returns>a copy of this <see cref="GenericLocation"/></returns>
    public virtual GenericLocation DeepClone()
    {
      // This always returns a plain GenericLocation. A derived class that does not override it
      // loses both its runtime type and its own values when cloned.
      return new GenericLocation(this);
    }

    #endregion Public Methods

    #region Private Fields

    /// <summary>
    /// Backs up the <see cref="Valid"/> property for location.
    /// </summary>
    private bool valid;

    /// <summary>
    /// Backs up the <see cref="OffsetInvariant"/> property.
    /// </summary>
    private bool offsetInvariant;

    #endregion Private Fields
  }
}
