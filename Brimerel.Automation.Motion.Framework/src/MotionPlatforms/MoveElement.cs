using System;
using System.Xml.Serialization;

using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.QueuedCommands;

namespace Brimerel.Automation.Motion.Framework.MotionPlatforms
{
  /// <summary>
  /// A "MoveElement" object represents a location and motion setting for a particular motor.
  /// </summary>
  public class MoveElement
  {
    #region Public Properties

    /// <summary>
    /// The name of the location for which we are moving.
    /// </summary>
    public string Name
    {
      // Name is also the text used in Description when no originating command is set.
      get { return name; }
      set { name = value; }
    }

    /// <summary>
    /// A brief description of this move.
    /// </summary>
    public string Description
    {
      get
      {
        // Without an originating command the description is built from Name, so a null Name gives
        // "MoveTo()".
        if (OriginatingCommand == null)
        {
          return "MoveTo(" + Name + ")";
        }
        else
        {
          return OriginatingCommand.Description;
        }
      }
    }

    /// <summary>
    /// The location is information specific to the physical characteristics of the robot configuration.
    /// In a five-axis configuration, the location would consist of 5 joints values and an extension value.
    /// </summary>
    public GenericLocation Location
    {
      get { return location; }
      set { location = value; }
    }

    /// <summary>
    /// A set of motion profile options for this <seealso cref="MoveElement"/>.
    /// </summary>
    public MotionSettings Settings
    {
      get { return settings; }
      set { settings = value; }
    }

    /// <summary>
    /// A transform that is applied to the specified location.
    /// This is typically used to support Move-Relative functionality.
    /// </summary>
    public Transform OffsetTransform
    {
      get { return offsetTransform; }
      set { offsetTransform = value; }
    }

    /// <summary>
    /// The command object from the command queue is saved so
    /// that we can come back and log status on the original
    /// command when this motor pattern is complete.
    /// </summary>
    public QueuedCommand OriginatingCommand
    {
      get { return originatingCommand; }
      set { originatingCommand = value; }
    }

    /// <summary>
    /// These are motion-type options that apply to the
    /// entire move specified by this MoveElement.
    /// </summary>
    public MoveElementOptions Options
    {
      get { return options; }
      set { options = value; }
    }

    /// <summary>
    /// This applies to decomposition of this move element into joint space.
    /// When true, the "StraightLine" option decomposes the move into intermediate
    /// location waypoints.
    /// </summary>
    [XmlIgnore]
    public bool StraightLine
    {
      // This is derived from the Options bit flag and is XmlIgnore'd, so it is serialized only
      // through Options. Setting other flags in Options does not change it.
      get { return (options & MoveElementOptions.StraightLine) != 0; }
    }

    #endregion Public Properties

    #region Public Methods

    /// <summary>
    /// Apply maximum velocity, acceleration, and jerk safety constraints to this particular move.
    /// </summary>
    /// <param name="s"></param>
    public void LimitSettings(MotionSettings s)
    {
      // Each limit is applied on its own axis of the profile. For example, current (100, 50, 10)
      // limited by (80, 60, 5) becomes (80, 50, 5). A new MotionSettings replaces the reference,
      // so any instance shared with other moves is left unchanged. Settings and s must both be
      // non-null.
      Settings = new MotionSettings(Math.Min(Settings.Velocity, s.Velocity),
                                    Math.Min(Settings.Acceleration, s.Acceleration),
                                    Math.Min(Settings.Jerk, s.Jerk));
    }

    #endregion Public Methods

    #region "==" support

    /// <inheritdoc/>
    public override bool Equals(object obj)
    {
      // Equality is delegated to the == operator, so both use the same fields. Options is not
      // among them: two elements that differ only in StraightLine compare equal.
      return (obj is MoveElement) && (this == (MoveElement)obj);
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
      // This XORs the same five fields that == compares, so elements that are equal get equal hash
      // codes.
      return HashOf(name) ^ HashOf(location) ^ HashOf(settings) ^ HashOf(offsetTransform)
             ^ HashOf(originatingCommand);
    }

    private static int HashOf(object o)
    {
      return o == null ? 0 : o.GetHashCode();
    }

    /// <inheritdoc/>
    /// <param name="u"></param>
    /// <param name="v"></param>
    public static bool operator ==(MoveElement u, MoveElement v)
    {
      // This covers the same instance and the case where both are null.
      if (ReferenceEquals(u, v)) return true;
      // The casts to object keep this null test from calling this operator again.
      if (((object)u == null) || ((object)v == null)) return false;
      // Each field is compared with its own type's == operator, which is reference equality unless
      // that type overloads it.
      return (u.name == v.name && u.location == v.location && u.settings == v.settings
              && u.offsetTransform == v.offsetTransform && u.originatingCommand == v.originatingCommand);
    }

    /// <inheritdoc/>
    /// <param name="u"></param>
    /// <param name="v"></param>
    public static bool operator !=(MoveElement u, MoveElement v)
    {
      return !(u == v);
    }

    /// <inheritdoc/>
    /// <param name="u"></param>
    /// <param name="v"></param>
    public static bool Equals(MoveElement u, MoveElement v)
    {
      // The casts to object keep the null test from calling the overloaded == operator.
      if (((object)u == null) || ((object)v == null)) return false;
      return (u.name == v.name && u.location == v.location && u.settings == v.settings
              && u.offsetTransform == v.offsetTransform && u.originatingCommand == v.originatingCommand);
    }

    #endregion "==" support

    #region Overloaded Constructors

    /// <summary>
    /// Initializes a new instance of the MoveElement class.
    /// </summary>
    /// <param name="name">the name of the location for this <see cref="MoveElement"/></param>
    /// <param name="location">the actual <see cref="Location"/> representation</param>
    /// <param name="settings">the motion profile settings for this <see cref="MoveElement"/></param>
    /// <param name="offsetTransform"></param>
    /// <param name="originatingCommand"></param>
    public MoveElement(string name,
                       GenericLocation location,
                       MotionSettings settings,
                       Transform offsetTransform,
                       QueuedCommand originatingCommand)
    {
      this.name = name;
      this.location = location;
      this.settings = settings;
      this.offsetTransform = offsetTransform;
      this.originatingCommand = originatingCommand;
      // Options is cleared, so a move built here is never a straight-line move.
      this.options = 0;
    }

    /// <summary>
    /// Initializes a new instance of the MoveElement class.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="location"></param>
    /// <param name="settings"></param>
    /// <param name="offsetTransform"></param>
    /// <param name="originatingCommand"></param>
    /// <param name="straightLine">
    /// If true, then decompose this move into intermediate location waypoints
    /// to keep the end-effector path as linear as possible.
    /// Do not do intermediate waypoints if this is false.
    /// </param>
    public MoveElement(string name,
                       GenericLocation location,
                       MotionSettings settings,
                       Transform offsetTransform,
                       QueuedCommand originatingCommand,
                       bool straightLine)
    {
      this.name = name;
      this.location = location;
      this.settings = settings;
      this.offsetTransform = offsetTransform;
      this.originatingCommand = originatingCommand;
      // Only the StraightLine flag is set, and only when requested. No other option can be given
      // through this constructor.
      this.options = straightLine ? MoveElementOptions.StraightLine : 0;
    }

    /// <summary>
    /// Initializes a new instance of the MoveElement class.
    /// </summary>
    public MoveElement()
    {
    }

    #endregion Overloaded Constructors

    #region Private Fields

    /// <summary>
    /// The name of the location for which we are moving.
    /// </summary>
    private string name;

    /// <summary>
    /// The location is information specific to the physical characteristics
    /// of the robot configuration. In a five-axis configuration, the location
    /// would consist of 5 joints values and an extension value.
    /// </summary>
    private GenericLocation location;

    /// <summary>
    /// Motion profile settings for a particular motor.
    /// Things such as: velocity, acceleration, and jerk (how
    /// smoothly we accelerate).
    /// </summary>
    private MotionSettings settings;

    /// <summary>
    /// A transform that is applied to the specified location.
    /// This is typically used to support Move-Relative functionality.
    /// </summary>
    private Transform offsetTransform;

    /// <summary>
    /// The command object from the command queue is saved so
    /// that we can come back and log status on the original
    /// command when this motor pattern is complete.
    /// </summary>
    private QueuedCommand originatingCommand;

    /// <summary>
    /// These are motion-type options that apply to the entire move specified by this MoveElement.
    /// </summary>
    private MoveElementOptions options;

    #endregion Private Fields
  }
}
