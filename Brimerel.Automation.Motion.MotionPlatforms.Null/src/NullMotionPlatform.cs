using System; 
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization; 
using System.Threading; 
using Brimerel.Automation.Motion.Framework;
using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;


namespace Brimerel.Automation.Motion.MotionPlatforms.Null 
{
   /// <summary>
   /// Null or mock-up motion platform
   /// </summary>
   public class NullMotionPlatform : MotionPlatform 
   {
      #region constants

      /// <summary>
      /// Length of one simulated time step in milliseconds; a move sleeps this long per step, so
      /// the timing resolution of a move is 50 ms.
      /// </summary>
      private const int MoveGranularity = 50;

      /// <summary>
      /// True if we want the model to be somewhat realistic.
      /// </summary>
      internal const bool Realistic = false;

      #endregion // constants

      #region private fields

      private NullMotor[] motorState = null;
      private Collection<IMotor> motorStateCollection = null;
      private NullGripper gripper = null;

      private bool powerOn = true;

      #endregion // private fields

      #region constructors

      /// <summary>
      /// Creates the platform with a default formatter and configuration
      /// </summary>
      /// <param name="configFileName">Configuration file name</param>
      public NullMotionPlatform(string configFileName)
         : this(configFileName, new CommandFormatter(), new PlatformConfiguration())
      {
      }

      /// <summary>
      /// Creates the platform, its simulated motors and its gripper
      /// </summary>
      /// <param name="configFileName">Configuration file name</param>
      /// <param name="formatterObject">Command formatter</param>
      /// <param name="configurationObject">Platform configuration</param>
      public NullMotionPlatform(string configFileName, CommandFormatter formatterObject, PlatformConfiguration configurationObject)
         : base(configFileName, formatterObject, configurationObject)
      {
         // One simulated motor per configured axis, and the motor index is also its bit position
         // in a motor vector.
         motorState = new NullMotor[Configuration.NumberOfAxes];
         for (int motorIndex = 0; motorIndex < Configuration.NumberOfAxes; motorIndex++)
         {
            motorState[motorIndex] = new NullMotor(this, motorIndex);
         }

         // The collection wraps the same array, so Motors[i] and motorState[i] are the same
         // NullMotor.
         motorStateCollection = new Collection<IMotor>(motorState);
         gripper = new NullGripper(this);
      }

      #endregion // constructors

      #region public properties


      /// <summary>
      /// Returns the platform name, used for logging
      /// </summary>
      public override string PlatformName => "Null";

      /// <summary>
      /// Returns the Gripper object
      /// </summary>
      public override IGripper Gripper => gripper;

      /// <summary>
      /// Returns the Motors collection.
      /// </summary>
      public override Collection<IMotor> Motors => motorStateCollection;

      /// <summary>
      /// Returns the motion power state (true=on, false=off)
      /// </summary>
      public override bool Powered => powerOn;

      #endregion // public properties

      #region public methods and operators

      /// <summary>
      /// Housekeeping activity relating to the Motion Platform.
      /// </summary>
      public override void Activity() 
      {
         bool raiseAsynchError = false;
         lock (PlatformLock) 
         {
            if (AbortFlag) 
            {
               AbortFlag = false;
            }
         }

         // raiseAsynchError is never set to true, so AsynchError is never reached; Activity only
         // clears a pending abort under the lock.
         if (raiseAsynchError) 
         {
            AsynchError(new MotionPlatformException("arrgh!"));
         }
      }

      /// <summary>
      /// Method to power the motion on and off
      /// </summary>
      /// <param name="description">Operation label</param>
      /// <param name="on">If true, power the motion on, otherwise turn it off</param>
      public override void SetPowerState(string description, bool on)
      {
          Log(string.Format(CultureInfo.InvariantCulture, "{0} MotionPlatform SetPowerState({1}, {2}) called.",
              this.PlatformName, description, on));
          this.powerOn = on;
      }


      /// <summary>
      /// Method to move the robot arm to a given destination
      /// </summary>
      /// <param name="description">Operation label</param>
      /// <param name="motorVector">Vector of flags representing which motors are to participate in this move.
      ///  Obtainable from Kinematics.ToMotorVector() .</param> 
      /// <param name="location">Destination of the move in motor space</param> 
      /// <param name="settings">Operation-specific settings</param>
      /// <param name="manualStopAllowed">true for operations that are known to reach a stable position</param>
      private void MoveTo(string description, uint motorVector, MotorLocation location, MotionSettings settings, bool manualStopAllowed) 
      {
         Log(string.Format(CultureInfo.InvariantCulture, "{0} MotionPlatform MoveTo({1}) called.",
             this.PlatformName, description));
         // This is a snapshot of the start position. Each step blends from this snapshot, not from
         // the position the previous step left behind.
         MotorLocation actualMotorLocation = new MotorLocation(ActualMotorLocation);

         double estTimeToCompleteMove = 0.0;
         for (int motorIndex = 0; motorIndex < Configuration.NumberOfAxes; motorIndex++) 
         {
            if ((motorVector & (1u << motorIndex)) != 0) 
            {
               // This is the distance in engineering units: counts divided by counts per
               // revolution, then times units per turn. For example, 2000 counts at 4000 counts
               // per revolution and 10 units per turn gives 5 units.
               double distanceToMove = Math.Abs((location[motorIndex] - actualMotorLocation[motorIndex]) 
                  / Configuration.Motors[motorIndex].CountsPerRevolution * Configuration.Motors[motorIndex].EngineeringUnitsPerTurn);
                  
               // This is the cruise time limit at scaled velocity. The slowest participating axis
               // sets the duration for all axes, so they all finish together.
               double axisEstTimeToCompleteMove = distanceToMove / (Configuration.Joints[motorIndex].MaxVelocity * settings.Velocity);
               if (axisEstTimeToCompleteMove > estTimeToCompleteMove) {
                  estTimeToCompleteMove = axisEstTimeToCompleteMove;
               }

               // This is the acceleration limit for a symmetric accelerate/decelerate profile, t =
               // sqrt(4d/a). For example, d = 5 and a = 20 gives 1 s. The larger of this and the
               // velocity time is kept.
               axisEstTimeToCompleteMove = Math.Sqrt(4 * distanceToMove / (Configuration.Joints[motorIndex].MaxAcceleration * settings.Acceleration));
               if (axisEstTimeToCompleteMove > estTimeToCompleteMove) {
                  estTimeToCompleteMove = axisEstTimeToCompleteMove;
               }
            }
         }

         //MOTION PLATFORM: do all the work to start a movement to the desired location 
         //Complete movement from the previously commanded position to the new location, in seconds
         
         int totalGrains = Math.Max((int)Math.Ceiling(estTimeToCompleteMove * 1000.0 / MoveGranularity), 1);

         // The step count comes from ceiling(seconds * 1000 / 50), with at least 1. So 1.02 s
         // gives 21 steps, and a zero-distance move still sleeps once.
         for (int tick = 1; tick <= totalGrains; tick++) 
         {
            Thread.Sleep (MoveGranularity);
     
            //MOTION PLATFORM: get all the motor outputs and set their positions to an interpolation between where they started and where we want them to go, 
            //based on current time.
            double amountToMove = (double) tick / totalGrains;

            // A manual stop is always consumed, even when it is not allowed. A disallowed stop is
            // discarded and the move carries on; an allowed one leaves the motors at the last
            // completed step.
            if (ManualStopFlag) 
            {
               ManualStopFlag = false;
               if (manualStopAllowed) 
               {
                  return;
               }
            }

            // The abort is cleared before throwing, so a single abort request halts only one move.
            if (AbortFlag) 
            {
               AbortFlag = false;
               throw new HaltException(Resources.HaltCommandReceived);
            }

            // Motor positions are updated together under the platform lock, so readers never see
            // some axes at one step and others at the previous step.
            lock (PlatformLock) 
            {//to remain consistent 
               for (int motorIndex = 0; motorIndex < Configuration.NumberOfAxes; motorIndex++) 
               {
                  if ((motorVector & (1u << motorIndex)) != 0) 
                  {
                     NullMotor nullMotor = Motors[motorIndex] as NullMotor;
                     // This is linear interpolation: at step k of n, position = target*k/n +
                     // start*(1-k/n). The final step lands exactly on the target.
                     double position = location[motorIndex] * amountToMove
                        + actualMotorLocation[motorIndex] * (1 - amountToMove);
                     nullMotor.ActualPosition = position;
                     nullMotor.CommandedPosition = position;
                  }
               }
            }
         }
      }


       /// <summary>
       /// Method to perform a sequence of moves
       /// </summary>
       /// <param name="elementList">List of parameterized Move Elements</param>
       public override void MoveSequence(Collection<MoveElement> elementList) 
       {
           int seqNumber = 1;

           Log(string.Format(CultureInfo.InvariantCulture, "{0} MotionPlatform MoveSequence() executing:",
               this.PlatformName));
          // The flags are checked before each element as well as inside MoveTo, so a stop or abort
          // raised between moves is honoured before the next move starts.
          foreach (MoveElement element in elementList)
          {
             bool manStopAllowed = ((element.Options & MoveElementOptions.ManualStopAllowed) != 0);

             if (AbortFlag) 
             {
                 AbortFlag = false;
                 throw new HaltException(Resources.HaltCommandReceived);
             }

             if (ManualStopFlag) 
             {
                 ManualStopFlag = false;
                 if (manStopAllowed) 
                 {
                     return;
                 }
             }

             Log(string.Format(CultureInfo.InvariantCulture, "   MoveSequence item #{0}: MoveTo {1}",
                 seqNumber, element.Name));

             // The count goes up before the location is dispatched, so the log numbers keep
             // matching element order even if a move throws.
             seqNumber++;
             if (element.Location is JointLocation) 
             {
                MoveTo(element.Description + "{from J}", Configuration.Kinematics.ToMotorVector(Configuration.AllAxesMask), Configuration.Kinematics.ToMotor(element.Location as JointLocation), element.Settings, manStopAllowed);
             }
             else if (element.Location is MotorLocation) 
             {
                MoveTo(element.Description, Configuration.AllAxesMask, element.Location as MotorLocation, element.Settings, manStopAllowed);
             }
             else if (element.Location is CartesianLocation) 
             {
                JointLocation jointLocation;
                // The Cartesian target is solved relative to the current commanded joint position,
                // which is passed as the seed configuration.
                jointLocation = Configuration.Kinematics.ToJoint(element.Location as CartesianLocation, ToolTransform, 
                    Configuration.Kinematics.ToJoint(CommandedMotorLocation), false, false);
                MoveTo(element.Description + "{from C}", Configuration.Kinematics.ToMotorVector(Configuration.AllAxesMask), Configuration.Kinematics.ToMotor(jointLocation), element.Settings, manStopAllowed);
             }
             else 
             {
                 // Any location type other than joint, motor or Cartesian ends the whole sequence.
                 // Moves already made are not undone.
                 throw new MoverException(Resources.UnknownLocationType);
             }
          }
       }

      #endregion // public methods and operators 
   }
}
