/*
 * Simulated motor for one axis. Its operations log through the owning platform, tagged with the
 * motor's index. Calls that change position write ActualPosition and CommandedPosition to the same
 * value at once, so no travel time is modelled. Home blocks the caller briefly, then marks the
 * motor homed; motors also start out homed. NullMotionPlatform writes both position members
 * directly while it steps through an interpolated move.
 */
using System.Globalization;
using System.Threading; 
using Brimerel.Automation.Motion.Framework; 
using Brimerel.Automation.Motion.Framework.MotionPlatforms;


namespace Brimerel.Automation.Motion.MotionPlatforms.Null 
{
   public class NullMotor : MotorState, IMotor 
   {
      #region Constructors

      /// <summary>
      /// motorNumber is only used to tag log lines; NullMotionPlatform creates one motor per axis
      /// with indexes 0 through NumberOfAxes - 1.
      /// </summary>
      public NullMotor(MotionPlatform platform, int motorNumber) 
      {
         this.platform = platform;
         this.motorNumber = motorNumber;

         //let's just assume a motor is homed 
         IsHomed = true;
      }

      #endregion

      #region Properties
      private MotionPlatform platform;
      internal MotionPlatform Platform => this.platform;
      /// <summary>
      /// Milliseconds, passed to Thread.Sleep in Home.
      /// </summary>
      private const int HomingTimeDelay = 500;

      private int motorNumber; 
      internal int MotorNumber => this.motorNumber; 



      #endregion

      #region public methods 

      #region IMotorOperations

      public void Home(string description) 
      {
          Platform.Log(string.Format(CultureInfo.InvariantCulture, "{0} MotionPlatform Motor[{1}].Home(\"{2}\") called.",
              Platform.PlatformName, MotorNumber, description));
         // Blocks the calling thread for the full delay; the platform's abort and manual-stop
         // flags are not checked here.
         Thread.Sleep(HomingTimeDelay);
         IsHomed = true;
      }

      /// <summary>
      /// Logs only; no motor state changes.
      /// </summary>
      public void Calibrate(string description) 
      {
          Platform.Log(string.Format(CultureInfo.InvariantCulture, "{0} MotionPlatform Motor[{1}].Calibrate(\"{2}\") called.",
              Platform.PlatformName, MotorNumber, description));
      }

      public void SetLimp(string description, bool limp) 
      {
          Platform.Log(string.Format(CultureInfo.InvariantCulture, "{0} MotionPlatform Motor[{1}].SetLimp(\"{2}\", {3}) called.",
              Platform.PlatformName, MotorNumber, description, limp));
          IsLimp = limp;
      }

      /// <summary>
      /// Logs only; IsHomed is left as it was, whatever homed is passed.
      /// </summary>
      public void SetHomed(string description, bool homed) 
      {
          Platform.Log(string.Format(CultureInfo.InvariantCulture, "{0} MotionPlatform Motor[{1}].SetHomed(\"{2}\", {3}) called.",
              Platform.PlatformName, MotorNumber, description, homed));
      }

      /// <summary>
      /// Setting both positions together makes the motor read as at rest at the new position.
      /// </summary>
      public void SetActualPosition(string description, double position) 
      {
          Platform.Log(string.Format(CultureInfo.InvariantCulture, "{0} MotionPlatform Motor[{1}].SetActualPosition(\"{2}\", {3}) called.",
              Platform.PlatformName, MotorNumber, description, position));
          ActualPosition = position;
          CommandedPosition = position;
      }

      /// <summary>
      /// Takes effect at once, unlike the platform's MoveTo, which sleeps and interpolates in 50 ms
      /// steps and checks the abort flag.
      /// </summary>
      public void MoveAbsolute(string description, double position) 
      {
          Platform.Log(string.Format(CultureInfo.InvariantCulture, "{0} MotionPlatform Motor[{1}].MoveAbsolute(\"{2}\", {3}) called.",
              Platform.PlatformName, MotorNumber, description, position));
         ActualPosition = position;
         CommandedPosition = position;
      }

      #endregion // IMotorOperations



      #endregion // public methods
   } // NullMotor
}
