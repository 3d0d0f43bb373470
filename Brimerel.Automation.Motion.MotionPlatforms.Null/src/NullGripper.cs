/*
 * Simulated gripper with no hardware behind it. Each operation writes a log line through the
 * owning platform. Close, GripTo and Open also record the commanded state and jaw distance in the
 * inherited GripperState members. A new gripper starts in the Closed state.
 */
using System.Globalization;
using Brimerel.Automation.Motion.Framework;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;

namespace Brimerel.Automation.Motion.MotionPlatforms.Null
{
   public class NullGripper : GripperState, IGripper 
   {
      #region Constructors

      public NullGripper(MotionPlatform platform) 
      {
         this.platform = platform;
         // Only the command state is initialised here; Distance is not set until Close, GripTo or
         // Open runs.
         CommandState = GripCommandState.Closed;
      }

      #endregion

      #region Properties
      private MotionPlatform platform;
      internal MotionPlatform Platform => this.platform;
      #endregion

      #region public methods 

      #region IGripperOperations

      /// <summary>
      /// Logs only: expectPlate and settings change no state, so the check has no outcome a caller
      /// can observe.
      /// </summary>
      public void Check(string description, bool expectPlate, GripperSettings settings) 
      {
          Platform.Log(string.Format(CultureInfo.InvariantCulture, "{0} MotionPlatform GripCheck({1}, {2}) called.",
              Platform.PlatformName, description, expectPlate));
      }

      public void Close(string description, GripperSettings settings) 
      {
          Platform.Log(string.Format(CultureInfo.InvariantCulture, "{0} MotionPlatform GripClose({1}) called.",
              Platform.PlatformName, description));
          CommandState = GripCommandState.Closed;
          // Closed is modelled as a jaw distance of zero, matching what GripTo(…, 0, …) would
          // record apart from the command state.
          Distance = 0;
      }

      public void GripTo(string description, double distance, GripperSettings settings) 
      {
          Platform.Log(string.Format(CultureInfo.InvariantCulture, "{0} MotionPlatform GripTo({1}, {2}) called.",
              Platform.PlatformName, distance, description));
          // The requested distance is stored without range checking against any open distance.
          CommandState = GripCommandState.AtDistance;
          Distance = distance;
      }

      public void Open(string description, GripperSettings settings) 
      {
          Platform.Log(string.Format(CultureInfo.InvariantCulture, "NullMotionPlatform GripOpen({1}) called.",
              Platform.PlatformName, description));
          CommandState = GripCommandState.Opened;
          // settings must be non-null because IsDefault is read; when it is true the platform-wide
          // OpenDistance is used, otherwise the per-call settings.OpenDistance.
          if (settings.IsDefault) 
          {
              Distance = Platform.GripperSettings.OpenDistance;
          }
          else 
          {
              Distance = settings.OpenDistance;
          }
    }

      #endregion // IGripperOperations

      #endregion // public methods

   } // NullGripper
}
