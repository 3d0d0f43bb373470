/*
 * Gives the null platform an Orbitor mover configuration. Configuration casts the base
 * configuration, so it relies on the base keeping the OrbitorMoverConfiguration that the
 * constructor passes in.
 */
using Brimerel.Automation.Motion.MotionPlatforms.Null;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.MotionPlatforms.Brimerel.Orbitor
{
  public class OrbitorNullMotionPlatform : NullMotionPlatform
  {
    public new OrbitorMoverConfiguration Configuration
    {
      get { return (OrbitorMoverConfiguration)base.Configuration; }
    }

    public OrbitorNullMotionPlatform(string configFileName)
      : base(configFileName, new CommandFormatter(), new OrbitorMoverConfiguration())
    {

    }
  }

}
