/*
 * Holds per-motor calibration entries in one collection that the constructor creates. The property
 * has no setter, so callers fill that collection in place.
 */
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor
{
  public class OrbitorCalibration
  {
    private Collection<OrbitorMotorCalibration> motor;

    public Collection<OrbitorMotorCalibration> Motor
    {
      get { return motor; }
    }

    public OrbitorCalibration()
    {
      motor = new Collection<OrbitorMotorCalibration>();
    }
  }
}
