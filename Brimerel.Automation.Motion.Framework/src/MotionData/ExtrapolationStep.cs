namespace Brimerel.Automation.Motion.Framework.MotionData
{
  /// <summary>
  /// Describes a single step in an extrapolation.
  /// Options include coordinate system, axis or axes, distance
  /// and toward mode.
  /// </summary>
  public class ExtrapolationStep
  {
    /// <summary>
    /// An unset step uses the enum default, no axis, zero distance, and toward mode off with a
    /// setpoint of 0.0.
    /// </summary>
    private ExtrapolationCoordinateSystem coordinateSystem = default(ExtrapolationCoordinateSystem);

    /// <summary>Coordinate system to move in.</summary>
    public ExtrapolationCoordinateSystem CoordinateSystem
    { get { return coordinateSystem; } set { coordinateSystem = value; } }

    private string axis = null;
    /// <summary>Axis or axes to move along: a joint number or coordinate
    /// name.</summary>
    public string Axis { get { return axis; } set { axis = value; } }

    private double distance = 0.0;
    /// <summary>Magnitude of the movement</summary>
    /// <remarks>If you don't supply a distance, the default value is 0.0.</remarks>
    public double Distance { get { return distance; } set { distance = value; } }

    /// <summary>
    /// The mode is set explicitly on every step, so false switches toward mode off instead of
    /// leaving it as it was.
    /// </summary>
    bool towardMode = false;

    /// <summary>True iff toward mode should become active.
    /// If false, the mode becomes inactive.
    /// </summary>
    public bool TowardMode { get { return towardMode; } set { towardMode = value; } }

    double towardValue = 0.0;

    /// <summary>Setpoint value used in toward mode.
    /// </summary>
    public double TowardValue { get { return towardValue; } set { towardValue = value; } }

    #region Constructors

    /// <summary>C'tor
    /// </summary>
    public ExtrapolationStep()
    {
    }

    /// <summary>Copy constructor
    /// </summary>
    public ExtrapolationStep(ExtrapolationStep old)
    {
      this.coordinateSystem = old.coordinateSystem;
      this.axis = old.axis;
      this.distance = old.distance;
      this.towardMode = old.towardMode;
      this.towardValue = old.towardValue;
    }

    #endregion
  }
}
