/*
 * Implements the gripper interface for the Orbitor platform without driving any hardware. Open,
 * Close, Check, GripTo and Initialise only write a message to the owning platform's log, while
 * PollStatus and StopGripper do nothing. Finished always reports true and ObjectInGripper always
 * reports false. CommandState, Distance and Temperature change only through their internal
 * setters. Every member is virtual, so derived grippers can override any of them.
 */
using Brimerel.Automation.Motion.Framework.MotionPlatforms;
using Brimerel.Automation.Motion.Framework;
using System.Resources;
using System.Globalization;

namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor
{
  public class OrbitorGripper : IGripper
  {
    private OrbitorMotionPlatform platform;

    private GripCommandState commandState;

    private double distance;

    private double temperature;

    /// <summary>
    /// Every logging method goes through this, so a null platform passed to the constructor fails
    /// only when one of those methods runs.
    /// </summary>
    internal OrbitorMotionPlatform Platform
    {
      get { return platform; }
    }

    public virtual bool Finished
    {
      get { return true; }
    }

    public virtual GripCommandState CommandState
    {
      get { return commandState; }
      internal set { commandState = value; }
    }

    public virtual double Distance
    {
      get { return distance; }
      internal set { distance = value; }
    }

    public virtual double Temperature
    {
      get { return temperature; }
      internal set { temperature = value; }
    }

    public virtual bool ObjectInGripper(GripperSettings settings)
    {
      return false;
    }

    public virtual void Check(string description, bool expectPlate, GripperSettings settings)
    {
      // The logged text puts expectPlate before description.
      Platform.Log(string.Format(CultureInfo.InvariantCulture, "OrbitorMotionPlatform GripCheck({0}, {1}) called.", expectPlate, description));
    }

    public virtual void Close(string description, GripperSettings settings)
    {
      Platform.Log(string.Format(CultureInfo.InvariantCulture, "OrbitorMotionPlatform GripClose({0}) called.", description));
    }

    public virtual void Open(string description, GripperSettings settings)
    {
      Platform.Log(string.Format(CultureInfo.InvariantCulture, "OrbitorMotionPlatform GripOpen({0}) called.", description));
    }

    public virtual void GripTo(string description, double distance, GripperSettings settings)
    {
      // The invariant culture keeps the logged number the same whatever the machine's regional
      // settings are.
      Platform.Log(string.Format(CultureInfo.InvariantCulture, "OrbitorMotionPlatform GripTo({0}, {1}) called.", distance.ToString(CultureInfo.InvariantCulture), description));
    }

    public virtual void Initialise()
    {
      Platform.Log("Initialising gripper.");
    }

    public virtual void PollStatus()
    {
    }

    public virtual void StopGripper()
    {
    }

    /// <summary>
    /// Starts as Opened; no method here changes it, so it stays that way unless an internal
    /// caller sets it.
    /// </summary>
    public OrbitorGripper(OrbitorMotionPlatform platform)
    {
      this.platform = platform;
      this.commandState = GripCommandState.Opened;
    }
  }
}
