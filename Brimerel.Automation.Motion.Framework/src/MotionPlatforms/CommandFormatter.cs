using System;
using Brimerel.Automation.Motion.Framework.QueuedCommands;
using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionData;

namespace Brimerel.Automation.Motion.Framework.MotionPlatforms
{
/// <summary>
/// The CommandFormatter class is a repository of factory methods for producing frequently used commands.
/// </summary>
/// <threadsafety static="true" instance="false"/>
  [Serializable]
  public class CommandFormatter
  {
    /// <summary>
    /// This command tells the MotionPlatform to wait the given number of milliseconds before beginning
    /// the next action.
    /// </summary>
    /// <param name="milliseconds"> the desired time delay in milliseconds.</param>
    /// <returns> a PlatformCommand that will execute the "Delay" command specified by the hardware controller.</returns>
    public virtual QueuedCommand Delay(UInt32 milliseconds)
    {
      // Delay takes an unsigned count, so a negative delay cannot be passed. Zero is passed
      // through unchanged.
      return new QueuedCommands.Delay(milliseconds);
    }

    /// <summary>
    /// This command tells the MotionPlatform to open the gripper.
    /// </summary>
    /// <returns> a PlatformCommand that will execute the "GripOpen" command specified by the hardware controller.</returns>
    public virtual QueuedCommand GripOpen(GripperSettings settings)
    {
      return new QueuedCommands.GripOpen(settings);
    }

    /// <summary>
    /// This command tells the MotionPlatform to open the gripper.
    /// </summary>
    /// <returns> a PlatformCommand that will execute the "GripOpen" command specified by the hardware controller.</returns>
    public virtual QueuedCommand GripOpen()
    {
      // Every parameterless grip overload forwards GripperSettings.Default.
      return GripOpen(GripperSettings.Default);
    }

    /// <summary>
    /// This command tells the MotionPlatform to close the gripper.
    /// </summary>
    /// <returns> a PlatformCommand that will execute the "GripClose" command specified by the hardware controller.</returns>
    public virtual QueuedCommand GripClose(GripperSettings settings)
    {
      return new QueuedCommands.GripClose(settings);
    }

    /// <summary>
    /// This command tells the MotionPlatform to close the gripper.
    /// </summary>
    /// <returns> a PlatformCommand that will execute the "GripClose" command specified by the hardware controller.</returns>
    public virtual QueuedCommand GripClose()
    {
      return GripClose(GripperSettings.Default);
    }

    /// <summary>
    /// This command tells the MotionPlatform to check if the grip sensor is active.
    /// </summary>
    /// <param name="expectPlate"> a boolean describing whether or not the gripper is expected to be gripping something.</param>
    /// <returns>
    /// a PlatformCommand that will execute the "GripCheck" command specified by the hardware controller.
    /// </returns>
    /// <remarks>
    /// If the expectPlate argument is true, and the gripper isn't gripping something, this will 
    /// throw a PlateNotGrippedException.  If the argument is false, and a plate is in the gripper, 
    /// this will throw a PlateInGripperException.
    /// </remarks>
    public virtual QueuedCommand GripCheck(bool expectPlate, GripperSettings settings)
    {
      return new QueuedCommands.GripCheck(expectPlate, settings);
    }

    /// <summary>
    /// This command tells the MotionPlatform to check if the grip sensor is active.
    /// </summary>
    /// <param name="expectPlate"> a boolean describing whether or not the gripper is expected to be gripping something.</param>
    /// <returns>
    /// a PlatformCommand that will execute the "GripCheck" command specified by the hardware controller.
    /// </returns>
    /// <remarks>
    /// If the expectPlate argument is true, and the gripper isn't gripping something, this will 
    /// throw a PlateNotGrippedException.  If the argument is false, and a plate is in the gripper, 
    /// this will throw a PlateInGripperException.
    /// </remarks>
    public virtual QueuedCommand GripCheck(bool expectPlate)
    {
      return GripCheck(expectPlate, GripperSettings.Default);
    }

    /// <summary>
    /// This command tells the MotionPlatform to move the gripper to the given spacing.
    /// </summary>
    /// <param name="distance"> a number from 0 for fully open to 1 for fully closed</param>
    /// <returns> a PlatformCommand that will execute the "GripTo" command specified by the hardware controller.</returns>
    public virtual QueuedCommand GripTo(double distance, GripperSettings settings)
    {
      // The distance is passed on without a range check, so values outside 0 to 1 reach the
      // command unchanged.
      return new QueuedCommands.GripTo(distance, settings);
    }

    /// <summary>
    /// This command tells the MotionPlatform to move the gripper to the given spacing.
    /// </summary>
    /// <param name="distance"> a number from 0 for fully open to 1 for fully closed</param>
    /// <returns> a PlatformCommand that will execute the "GripTo" command specified by the hardware controller.</returns>
    public virtual QueuedCommand GripTo(double distance)
    {
      return GripTo(distance, GripperSettings.Default);
    }

    /// <summary>
    /// Moves the gripper to a given destination location.  That location is identified by its name in the
    /// attribute description.
    /// </summary>
    /// <param name="destinationName"> the name of the Location as represented in the platform's LocationFile.</param>
    /// <returns> a PlatformCommand which will perform the desired move.</returns>
    /// <remarks>
    /// For instance, in the Academic Item Handler, there will be a location called "IncubatorHotel.rpm1".
    /// You would then use "source=\"IncubatorHotel.rpm1\"" as the attribute definition when you call this method.
    /// 
    /// The available Location names can be found in the Locations.xml file of a given MotionPlatform's subdirectory
    /// within the INSTRUMENT_DATA\HardwareControllers directory.
    /// </remarks>
    public virtual QueuedCommand MoveTo(string destinationName, MotionSettings settings, Transform offsetTransform)
    {
      return new QueuedCommands.MoveTo(destinationName, settings, offsetTransform);
    }

    /// <summary>
    /// Moves the gripper to a given destination location.  That location is identified by its name in the
    /// attribute description.
    /// </summary>
    /// <param name="destinationLocation">a Location that defines the destination to which the robot should move</param>
    /// <returns> a PlatformCommand which will perform the desired move.</returns>
    public virtual QueuedCommand MoveTo(GenericLocation destinationLocation, MotionSettings settings, Transform offsetTransform)
    {
      return new QueuedCommands.MoveTo(destinationLocation, settings, offsetTransform);
    }

    /// <summary>
    /// Moves the gripper to a given destination location using default MotionSettings
    /// </summary>
    /// <param name="destinationLocation">a Location that defines the destination to which the robot should move</param>
    /// <returns> a PlatformCommand which will perform the desired move.</returns>
    public virtual QueuedCommand MoveTo(GenericLocation destinationLocation)
    {
      // No null or empty check is made on the location here.
      return MoveTo(destinationLocation, MotionSettings.Default, Transform.Default);
    }

    /// <summary>
    /// Moves the gripper to a given destination location.  That location is identified by its name in the
    /// attribute description using default MotionSettings
    /// </summary>
    /// <param name="destinationName"> the name of the Location as represented in the platform's LocationFile.</param>
    /// <returns> a PlatformCommand which will perform the desired move.</returns>
    /// <remarks>
    /// For instance, in the Academic Item Handler, there will be a location called "IncubatorHotel.rpm1".
    /// You would then use "source=\"IncubatorHotel.rpm1\"" as the attribute definition when you call this method.
    /// 
    /// The available Location names can be found in the Locations.xml file of a given MotionPlatform's subdirectory
    /// within the INSTRUMENT_DATA\HardwareControllers directory.
    /// </remarks>
    public virtual QueuedCommand MoveTo(string destinationName)
    {
      // A null or empty name is rejected here, but the three-argument overload forwards the name
      // unchecked.
      if (String.IsNullOrEmpty(destinationName))
        throw new System.ArgumentNullException("destinationName");
      return MoveTo(destinationName, MotionSettings.Default, Transform.Default);
    }

    /// <summary>
    /// This command tells the MotionPlatform to move in a straight line to the given destination.
    /// </summary>
    /// <param name="destinationName">
    /// the name of the Location as defined in the platform's LocationFile.
    /// Example: "Nest1.safe"
    /// </param>
    /// <returns>a PlatformCommand which will perform the desired move.</returns>
    /// <remarks>
    /// Because this is only used by the robots, the Motion Framework throws a SystemMessageException
    /// when called for other platforms.
    /// </remarks>
    public virtual QueuedCommand MoveStraightTo(string destinationName, MotionSettings settings,
                                                     Transform offsetTransform)
    {
      return new QueuedCommands.MoveStraightTo(destinationName, settings, offsetTransform);
    }

    /// <summary>
    /// This command tells the MotionPlatform to move in a straight line to the given destination.
    /// </summary>
    /// <param name="destinationName">
    /// the name of the Location as defined in the platform's LocationFile.
    /// Example: "Nest1.safe"
    /// </param>
    /// <returns>a PlatformCommand which will perform the desired move.</returns>
    /// <remarks>
    /// Because this is only used by the robots, the Motion Framework throws a SystemMessageException
    /// when called for other platforms.
    /// </remarks>
    public virtual QueuedCommand MoveStraightTo(string destinationName)
    {
      // A null or empty name throws here, while the full overload does no check of its own.
      if (String.IsNullOrEmpty(destinationName))
        throw new System.ArgumentNullException("destinationName");
      return MoveStraightTo(destinationName, MotionSettings.Default, Transform.Default);
    }

    /// <summary>
    /// Moves a device along a set of joint axes to a desired position.  Soft limits are always in effect,
    /// so the command will be sent to the device using the closest position within its range of motion.
    /// This is meant to be used for jogging individual motors forward and backward.
    /// </summary>
    /// <param name="positionDelta">
    /// a JointLocation which represents the change in joint space position to be applied.
    /// Only axes in the positionDelta are adjusted, all others remain as-is.
    /// </param>
    /// <param name="settings">a MotionSettings structure defining the motion profile to be used.</param>
    /// <param name="manualStop">a bool defining whether the motion should be halted by the caller.</param>
    /// <remarks>
    /// If manualStop is true, it means that the user plans to halt the motion with an explicit call to 
    /// MotionPlatform.StopMotion() or MotionPlatform.CancelAndResume(bool,SequenceExpression) at some time in the future; this
    /// prevents the DriverLib from sending an automatic Stop() command after 5 seconds.
    /// </remarks>
    public virtual QueuedCommand MoveRelativeJoint(JointLocation positionDelta, MotionSettings settings, bool manualStop )
    {
      // A manual-stop jog gets an Unrecoverable rule for both of its recovery cases, so a failure
      // is not retried by the recovery logic. Without a manual stop the command keeps whatever
      // RecoveryDirector MoveRelative gives it.
      MoveRelative command = new MoveRelative(positionDelta, false, false, settings );
      command.ManualStop = manualStop;
      if (manualStop == true)
        command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Unrecoverable(), RecoveryAction.Unrecoverable());
      return command;
    }

    /// <summary>
    /// Moves a device along a set of joint axes to a desired position.  Soft limits are always in effect,
    /// so the command will be sent to the device using the closest position within its range of motion.
    /// This is meant to be used for jogging individual motors forward and backward.
    /// </summary>
    /// <param name="positionDelta">
    /// a JointLocation which represents the change in joint space position to be applied.
    /// Only axes in the positionDelta are adjusted, all others remain as-is.
    /// </param>
    /// <param name="settings">a MotionSettings structure defining the motion profile to be used.</param>
    public virtual QueuedCommand MoveRelativeJoint(JointLocation positionDelta, MotionSettings settings)
    {
      return new MoveRelative(positionDelta, false, false, settings);
    }

    /// <summary>
    /// Moves a device along a set of joint axes to a desired position.  Soft limits are always in effect,
    /// so the command will be sent to the device using the closest position within its range of motion.
    /// This is meant to be used for jogging individual motors forward and backward.
    /// </summary>
    /// <param name="positionDelta">
    /// a JointLocation which represents the change in joint space position to be applied.
    /// Only axes in the positionDelta are adjusted, all others remain as-is.
    /// </param>
    /// <returns>a PlatformCommand that will move the specified joints in the specified directions.</returns>
    public virtual QueuedCommand MoveRelativeJoint(JointLocation positionDelta)
    {
      return new QueuedCommands.MoveRelative(positionDelta, false, false, MotionSettings.Default);
    }

    /// <summary>
    /// Moves the device along a Cartesian axis to a desired position.  Soft limits are always in effect,
    /// so the command will be sent to the device using the closest position within its range of motion.
    /// This is meant for the jogging of a robot or other mobile device, not for gauging or grip-jogging.
    /// </summary>
    /// <param name="positionDelta">
    /// a CartesianLocation representing the change in position to be applied.
    /// </param>
    /// <param name="straightLine"> a boolean describing whether the motion in as a straight line in Cartesian space.</param>
    /// <param name="settings">a MotionSettings structure defining the motion profile to be used.</param>
    /// <param name="manualStop">a bool defining whether the motion should be halted by the caller.</param>
    /// <remarks>
    /// If manualStop is true, it means that the user plans to halt the motion with an explicit call to 
    /// MotionPlatform.StopMotion() or MotionPlatform.CancelAndResume(bool,SequenceExpression) at some time in the future; this
    /// prevents the DriverLib from sending an automatic Stop() command after 5 seconds.
    /// </remarks>
    public virtual QueuedCommand MoveRelativeCartesian(CartesianLocation positionDelta, bool straightLine, 
                                                            MotionSettings settings, bool manualStop)
    {
      // The manual-stop rule here is the same as in MoveRelativeJoint: both recovery cases are set
      // to Unrecoverable only when manualStop is true.
      MoveRelative command = new MoveRelative(positionDelta, false, straightLine, settings );
      command.ManualStop = manualStop;
      if (manualStop == true)
        command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Unrecoverable(), RecoveryAction.Unrecoverable());
      return command;
    }

    /// <summary>
    /// Moves the device along a Cartesian axis to a desired position.  Soft limits are always in effect,
    /// so the command will be sent to the device using the closest position within its range of motion.
    /// This is meant for the jogging of a robot or other mobile device, not for gauging or grip-jogging.
    /// </summary>
    /// <param name="positionDelta">
    /// a CartesianLocation representing the change in position to be applied.
    /// </param>
    /// <param name="straightLine"> a boolean describing whether the motion in as a straight line in Cartesian space.</param>
    /// <param name="settings">a MotionSettings structure defining the motion profile to be used.</param>
    public virtual QueuedCommand MoveRelativeCartesian(CartesianLocation positionDelta, bool straightLine, MotionSettings settings)
    {
      return new MoveRelative(positionDelta, false, straightLine, settings );
    }

    /// <summary>
    /// Moves the device along a straight-line Cartesian axis to a desired position.  Soft limits are always in effect,
    /// so the command will be sent to the device using the closest position within its range of motion.
    /// This is meant for the jogging of a robot or other mobile device, not for gauging or grip-jogging.
    /// </summary>
    /// <param name="positionDelta">
    /// a CartesianLocation representing the change in position to be applied.
    /// </param>
    /// <param name="straightLine"> a boolean describing whether the motion in as a straight line in Cartesian space.</param>
    public virtual QueuedCommand MoveRelativeCartesian(CartesianLocation positionDelta, bool straightLine)
    {
      return new MoveRelative(positionDelta, false, straightLine, MotionSettings.Default );
    }

    /// <summary>
    /// Moves the device along a Cartesian axis to a desired offset from a taught location.  Soft limits are always in effect,
    /// so the command will be sent to the device using the closest position within its range of motion.
    /// This is meant for Grip-jogging a movable gripper with a plate.
    /// </summary>
    /// <param name="positionDelta">
    /// a CartesianLocation representing the change in position to be applied.
    /// </param>
    /// <param name="straightLine"> a boolean describing whether the motion in as a straight line in Cartesian space.</param>
    /// <param name="settings">a MotionSettings structure defining the motion profile to be used.</param>
    /// <param name="manualStop">a bool defining whether the motion should be halted by the caller.</param>
    /// <remarks>
    /// If manualStop is true, it means that the user plans to halt the motion with an explicit call to 
    /// MotionPlatform.StopMotion() or MotionPlatform.CancelAndResume(bool,SequenceExpression) at some time in the future; this
    /// prevents the DriverLib from sending an automatic Stop() command after 5 seconds.
    /// </remarks>
    public virtual QueuedCommand MoveRelativeTool(CartesianLocation positionDelta, bool straightLine, MotionSettings settings, bool manualStop)
    {
      // Unlike the joint and Cartesian jogs, this tool-frame jog sets ManualStop but leaves the
      // RecoveryDirector as MoveRelative builds it, even when manualStop is true.
      return new MoveRelative(positionDelta, true, straightLine, settings ){ManualStop = manualStop};
    }


    /// <summary>
    /// Moves the device along a Cartesian axis to a desired offset from a taught location.  Soft limits are always in effect,
    /// so the command will be sent to the device using the closest position within its range of motion.
    /// This is meant for Grip-jogging a movable gripper with a plate.
    /// </summary>
    /// <param name="positionDelta">
    /// a CartesianLocation representing the change in position to be applied.
    /// </param>
    /// <param name="straightLine"> a boolean describing whether the motion in as a straight line in Cartesian space.</param>
    /// <param name="settings">a MotionSettings structure defining the motion profile to be used.</param>
    /// <returns>a PlatformCommand which will perform the desired move.</returns>
    public virtual QueuedCommand MoveRelativeTool(CartesianLocation positionDelta, bool straightLine, MotionSettings settings)
    {
      return new MoveRelative(positionDelta, true, straightLine, settings );
    }

    /// <summary>
    /// Moves the device along a Cartesian axis to a desired offset from a taught location.  Soft limits are always in effect,
    /// so the command will be sent to the device using the closest position within its range of motion.
    /// This is meant for Grip-jogging a movable gripper with a plate.
    /// </summary>
    /// <param name="positionDelta">
    /// a CartesianLocation representing the change in position to be applied.
    /// </param>
    /// <param name="straightLine"> a boolean describing whether the motion in as a straight line in Cartesian space.</param>
	/// <returns>a PlatformCommand which will perform the desired move.</returns>
    public virtual QueuedCommand MoveRelativeTool(CartesianLocation positionDelta, bool straightLine)
    {
      return new MoveRelative(positionDelta, true, straightLine, MotionSettings.Default );
    }

    /// <summary>
    /// Transports a plate stack 
    /// </summary>
    /// <param name="stepDelta">
    /// an integer representing the number of steps to move the plate stack
    /// </param>
    /// <param name="enableSensors"> a boolean describing whether to use sensors (if any) in the transport motion</param>
    /// <param name="settings">a MotionSettings structure defining the motion profile to be used.</param>
    public virtual QueuedCommand Transport(int stepDelta, bool enableSensors, MotionSettings settings)
    {
        return new QueuedCommands.Transport(stepDelta, enableSensors, settings);
    }

    /// <summary>
    /// Transports a plate stack 
    /// </summary>
    /// <param name="stepDelta">
    /// an integer representing the number of steps to move the plate stack
    /// </param>
    /// <param name="enableSensors"> a boolean describing whether to use sensors (if any) in the transport motion</param>
    public virtual QueuedCommand Transport(int stepDelta, bool enableSensors)
    {
        return new QueuedCommands.Transport(stepDelta, enableSensors, MotionSettings.Default);
    }

    /// <summary>
    /// This command tells the MotionPlatform to move to the adjusted destination nearest a safe position.
    /// </summary>
    /// <param name="destination">the name of the destination at which the gripper should arrive.</param>
    /// <param name="offsetTransform">
    /// a TransformLocation describing the xyz offset from the actual moveTo destination.
    /// </param>
    /// <remarks>
    /// The smartMoveTo variants compute an intermediate motion waypoint based on the current position and the safe
    /// positions.  The target has four sets of three values - current x,y,z, safe destination x,y,z, target destination x,y,z, 
    /// and the resultant destination x,y,z.  
    /// 
    /// The resultant destination is 20mm above the safe height plane of the target,
    /// and placed horizontally between the current horizontal position (current x,y),
    /// and the target horizontal destination (target x,y),
    /// such that no horizontal surface of the current position enters the torus between the safe height plane
    /// and the safe height plane plus 30 mm.  
    /// 
    /// The safe height of the resultant destination is chosen between 20 mm from the lower safe height of 
    /// steps 1 and 2, and 20 mm from the safe height of the target.  If the target safe height is >50 mm above
    /// the higher safe height of tasks 1 and 2, use the safe height of the target.  If not, add 30 mm to the
    /// higher safe height of tasks 1 and 2, and that is the optimal height.
    /// 
    /// If the resultant optimal height is >50 mm from the current or the target safe height, move first to the 
    /// safe height, then compute assuming that ig the optimal height were at the safe height of the target.
    /// 
    /// If the height is too low, move to the resultant destination, and then to safe height.
    /// </remarks>
    public virtual QueuedCommand SmartMoveTo(string destination, MotionSettings settings, Transform offsetTransform)
    {
      // The name and the offset are both checked, so Get, Put and Transfer fail here, while the
      // sequence is being built, if given a null or empty location or a null transform.
      if( String.IsNullOrEmpty( destination ) )
        throw new System.ArgumentNullException( "destination" );
      if (offsetTransform == null)
        throw new System.ArgumentNullException("offsetTransform");
      return new QueuedCommands.SmartMoveTo(destination, settings, offsetTransform);
    }

    /// <summary>
    /// This command tells the MotionPlatform to move to the adjusted destination nearest a safe position
    /// using default MotionSettings
    /// </summary>
    /// <param name="destination">the name of the destination at which the gripper should arrive.</param>
    /// <remarks>
    /// The smartMoveTo variants compute an intermediate motion waypoint based on the current position and the safe
    /// positions.  The target has four sets of three values - current x,y,z, safe destination x,y,z, target destination x,y,z, 
    /// and the resultant destination x,y,z.  
    /// 
    /// The resultant destination is 20mm above the safe height plane of the target,
    /// and placed horizontally between the current horizontal position (current x,y),
    /// and the target horizontal destination (target x,y),
    /// such that no horizontal surface of the current position enters the torus between the safe height plane
    /// and the safe height plane plus 30 mm.  
    /// 
    /// The safe height of the resultant destination is chosen between 20 mm from the lower safe height of 
    /// steps 1 and 2, and 20 mm from the safe height of the target.  If the target safe height is >50 mm above
    /// the higher safe height of tasks 1 and 2, use the safe height of the target.  If not, add 30 mm to the
    /// higher safe height of tasks 1 and 2, and that is the optimal height.
    /// 
    /// If the resultant optimal height is >50 mm from the current or the target safe height, move first to the 
    /// safe height, then compute assuming that ig the optimal height were at the safe height of the target.
    /// 
    /// If the height is too low, move to the resultant destination, and then to safe height.
    /// </remarks>
    public virtual QueuedCommand SmartMoveTo(string destination)
    {
      return this.SmartMoveTo(destination, MotionSettings.Default, Transform.Default);
    }

    /// <summary>
    /// Moves the gripper to a (nearly safe) position above the current destination.
    /// </summary>
    /// <remarks>
    /// The resultant destination is 20mm above the safe height plane of the target,
    /// and placed horizontally between the current horizontal position (current x,y),
    /// and the target horizontal destination (target x,y),
    /// such that no horizontal surface of the current position enters the torus between the safe height plane
    /// and the safe height plane plus 30 mm.  
    /// 
    /// The safe height of the resultant destination is chosen between 20 mm from the lower safe height of 
    /// steps 1 and 2, and 20 mm from the safe height of the target.  If the target safe height is >50 mm above
    /// the higher safe height of tasks 1 and 2, use the safe height of the target.  If not, add 30 mm to the
    /// higher safe height of tasks 1 and 2, and that is the optimal height.
    /// 
    /// If the resultant optimal height is >50 mm from the current or the target safe height, move first to the 
    /// safe height, then compute assuming that ig the optimal height were at the safe height of the target.
    /// 
    /// If the height is too low, move to the resultant destination, and then to safe height.
    /// </remarks>
    public virtual QueuedCommand SmartMoveSafe(MotionSettings settings, Transform offsetTransform)
    {
      // A null offset is rejected before the command is built.
      if (offsetTransform == null)
        throw new System.ArgumentNullException("offsetTransform");
      return new QueuedCommands.SmartMoveSafe(settings, offsetTransform);
    }

    /// <summary>
    /// Moves the gripper to a (nearly safe) position above the current destination.
    /// </summary>
    /// <remarks>
    /// The resultant destination is 20mm above the safe height plane of the target,
    /// and placed horizontally between the current horizontal position (current x,y),
    /// and the target horizontal destination (target x,y),
    /// such that no horizontal surface of the current position enters the torus between the safe height plane
    /// and the safe height plane plus 30 mm.  
    /// 
    /// The safe height of the resultant destination is chosen between 20 mm from the lower safe height of 
    /// steps 1 and 2, and 20 mm from the safe height of the target.  If the target safe height is >50 mm above
    /// the higher safe height of tasks 1 and 2, use the safe height of the target.  If not, add 30 mm to the
    /// higher safe height of tasks 1 and 2, and that is the optimal height.
    /// 
    /// If the resultant optimal height is >50 mm from the current or the target safe height, move first to the 
    /// safe height, then compute assuming that ig the optimal height were at the safe height of the target.
    /// 
    /// If the height is too low, move to the resultant destination, and then to safe height.
    /// </remarks>
    public virtual QueuedCommand SmartMoveSafe()
    {
      return this.SmartMoveSafe(MotionSettings.Default, Transform.Default);
    }

    /// <summary>
    /// This command directs the hardware controller to home a given motor.
    /// </summary>
    /// <param name="motorNumber"> the motor address on the device bus (device dependent)</param>
    public virtual QueuedCommand HomeMotor(int motorNumber)
    {
      return new QueuedCommands.HomeMotor(motorNumber);
    }

    /// <summary>
    /// This command directs the scale to run its calibration routine.
    /// </summary>
    /// <param name="motorNumber"> the motor address on the device bus (device dependent)</param>
    public virtual QueuedCommand CalibrateMotor(int motorNumber)
    {
      return new QueuedCommands.CalibrateMotor(motorNumber);
    }

    /// <summary>
    /// This command directs a motor to release its current torque so it can slowly fall to its resting
    /// position, or re-engage motor torque.
    /// </summary>
    /// <param name="motorNumber"> the motor address on the device bus (device dependent)</param>
    /// <param name="value"> a boolean selecting between releasing and re-engaging the motor torque.</param>
    /// <remarks>
    /// A user should discretion when calling this method; the motor will immediately release its torque.  
    /// If the motor is still running, it will use its break to stop the motion, and may damage the positional accuracy of the motor.
    /// If the motor is holding anything against gravity, it will immediately drop it.
    /// </remarks>
    public virtual QueuedCommand LimpMotor(int motorNumber, bool value)
    {
      return new QueuedCommands.LimpMotor(motorNumber, value);
    }

    /// <summary>
    /// This command directs an axis to update its memory about its current position to a given state without changing its physical position.
    /// </summary>
    /// <param name="motorNumber"> the motor address on the device bus (device dependent)</param>
    /// <param name="value"> a number representing the desired position of the indicated motor.</param>
    public virtual QueuedCommand SetMotorPosition(int motorNumber, double value)
    {
      return new QueuedCommands.SetMotorPosition(motorNumber, value);
    }

    /// <summary>
    /// This command directs a motion device to power its motors on or off.
    /// </summary>
    /// <param name="on"> true turns on the power to the motion device's motors.</param>
    /// <returns>a PlatformCommand that will execute the specified command in the appropriate driver library.</returns>
    public virtual QueuedCommand SetPowerState(bool on)
    {
      return new QueuedCommands.SetPowerState(on);
    }

    /// <summary>
    /// This command creates the final item in a GetItem sequence.
    /// </summary>
    /// <param name="source">the name of the plate location involved in the operation.</param>
    public virtual QueuedCommand GetComplete(string source)
    {
      // The "Get" and "Put" strings are the only difference between the two completion markers.
      return new QueuedCommands.Complete("Get", source);
    }

    /// <summary>
    /// This command creates the final item in a PutItem sequence.
    /// </summary>
    /// <param name="destination">the name of the plate location involved in the operation.</param>
    public virtual QueuedCommand PutComplete(string destination)
    {
      return new QueuedCommands.Complete("Put", destination);
    }

    /// <summary>
    /// This command directs the hardware controller to home all motors.
    /// </summary>
    /// <param name="onlyIfNecessary">
    /// This bool controls whether the hardware controller will sequence through one home command per 
    /// motor (false, or default) or whether it will exclude all axes that have already homed once since
    /// power-on (true).
    /// </param>
    public virtual QueuedCommand HomeAll(bool onlyIfNecessary)
    {
        // Even this single command is wrapped in a Composite, so it carries the "HomeAll" tag and
        // a description like the multi-step sequences. For example, true gives "HomeAll(True)".
        return new QueuedCommands.Composite() { Description = "HomeAll(" + onlyIfNecessary.ToString() + ")", Tag = "HomeAll", Members = { new QueuedCommands.HomeAll(onlyIfNecessary) } };
    }

    /// <summary>
    /// This command directs the hardware controller to home all motors.
    /// </summary>
    public virtual QueuedCommand HomeAll()
    {
      return this.HomeAll(false);
    }

    /// <summary>
    /// Moves a plate from one location to another. 
    /// </summary>
    /// <param name="source"> the Source object containing the location information. This parameter cannot be null.</param>
    /// <param name="sourceGripperSettings">the GripperSettings for the transfer from the Source location.</param>
    /// <param name="sourceOffsetTransform">
    /// the offset used for transfer from the Source location.
    /// </param>
    /// <param name="destination"> the target location. This parameter cannot be null.</param>
    /// <param name="destinationGripperSettings">the GripperSettings for the transfer from the target location.</param>
    /// <param name="destinationOffsetTransform">
    /// the offset used for transfer from the Destination location.
    /// </param>
    /// <param name="motionSettings">
    /// a MotionSettings structure defining the motion profile to be used for the motion.
    /// </param>
    public virtual QueuedCommand Transfer(String source, GripperSettings sourceGripperSettings,Transform sourceOffsetTransform, String destination,
      GripperSettings destinationGripperSettings,Transform destinationOffsetTransform, MotionSettings motionSettings)
    {
      // The steps below run in list order, and each one's recovery rule is written for its
      // position in the list. From GripClose onward, the number passed to the second Goto grows by
      // one per step (-3, -4 ... -8). Inserting, removing or reordering a step therefore calls for
      // rechecking every later Goto number.
      QueuedCommands.Composite transfer = new QueuedCommands.Composite();
      transfer.Description = "Transfer(" + source + "," + destination + ")";
      transfer.Tag = "Transfer";
      QueuedCommands.QueuedCommand command = this.GripCheck(false, sourceGripperSettings);
      command.Description = "Initial GripCheck(false)";
      // The sequence opens by requiring an empty gripper. If a plate is already held, the first
      // recovery case is Unrecoverable rather than a retry.
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Unrecoverable(),RecoveryAction.Goto(0));
      command.SequenceComplete = false;
      transfer.Members.Add(command);
      command = this.GripOpen(sourceGripperSettings);
      command.Description = "GripOpen()";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.CantHappen(),RecoveryAction.Goto(-1));
      command.SequenceComplete = false;
      transfer.Members.Add(command);
      command = this.SmartMoveTo(source + ".safe", motionSettings, sourceOffsetTransform);
      command.Description = "Initial SmartMoveTo(" + source + ".safe)";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.CantHappen(),RecoveryAction.Goto(0) );
      // SkipOnFirstEncounter is set on the approach and departure moves to the ".safe" points, but
      // never on the moves to the plate location itself, which always run.
      command.SkipOnFirstEncounter = true;
      command.SequenceComplete = false;
      transfer.Members.Add(command);
      command = this.SmartMoveTo(source, motionSettings, sourceOffsetTransform);
      command.Description = "SmartMoveTo(" + source + ")";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.CantHappen(),RecoveryAction.Goto(-1) );
      command.SequenceComplete = false;
      transfer.Members.Add(command);
      command = this.GripClose(sourceGripperSettings);
      command.Description = "GripClose()";
      // From GripClose onward a plate may be in the gripper, so the first recovery case changes
      // from CantHappen to Goto(0).
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Goto( 0 ),RecoveryAction.Goto(-3));
      command.SequenceComplete = false;
      transfer.Members.Add(command);
      command = this.GripCheck(true, sourceGripperSettings);
      command.Description = "GripCheck(true)";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Goto( 0 ),RecoveryAction.Goto(-4));
      command.SequenceComplete = false;
      transfer.Members.Add(command);
      command = this.SmartMoveTo(source + ".safe", motionSettings, sourceOffsetTransform);
      command.Description = "Final SmartMoveTo(" + source + ".safe)";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Goto( 0 ),RecoveryAction.Goto(-5));
      command.SkipOnFirstEncounter = true;
      command.SequenceComplete = false;
      transfer.Members.Add(command);
      command = this.SmartMoveTo(destination + ".safe", motionSettings, destinationOffsetTransform);
      command.Description = "SmartMoveTo(" + destination + ".safe)";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Goto( 0 ),RecoveryAction.Goto(-6));
      command.SkipOnFirstEncounter = true;
      command.SequenceComplete = false;
      transfer.Members.Add(command);
      command = this.SmartMoveTo(destination, motionSettings, destinationOffsetTransform);
      command.Description = "SmartMoveTo(" + destination + ")";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Goto(-1),RecoveryAction.Goto(-7));
      command.SequenceComplete = false;
      transfer.Members.Add(command);
      // The destination check uses the destination's gripper settings, while every step before it
      // uses the source's settings.
      command = this.GripCheck(true, destinationGripperSettings);
      command.Description = "GripCheck(true) at " + destination;
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Goto(-2),RecoveryAction.Goto(-8));
      command.SequenceComplete = false;
      transfer.Members.Add(command);
      command = this.GripOpen(destinationGripperSettings);
      command.Description = "GripOpen() at " + destination;
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Goto(-3),RecoveryAction.Goto(0));
      command.SequenceComplete = false;
      transfer.Members.Add(command);
      // Both completion markers come after the plate has been released at the destination, so the
      // Get is reported only once the whole transfer has succeeded. Their first recovery case is
      // Unrecoverable.
      command = this.GetComplete(source);
      command.Description = "GetComplete()";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Unrecoverable(),RecoveryAction.Goto(0) );
      command.SequenceComplete = false;
      transfer.Members.Add(command);
      command = this.PutComplete(destination);
      command.Description = "PutComplete()";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Unrecoverable(),RecoveryAction.Goto(0) );
      command.SequenceComplete = false;
      transfer.Members.Add(command);
      command = this.SmartMoveTo(destination + ".safe", motionSettings, destinationOffsetTransform);
      command.Description = "final SmartMoveTo(" + destination + ".safe)";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Unrecoverable(),RecoveryAction.Goto(0) );
      // Only the last member sets SequenceComplete to true, and every earlier member sets it to
      // false.
      command.SequenceComplete = true;
      transfer.Members.Add(command);
      return transfer;
    }

    /// <summary>
    /// Moves a plate from one location to another. 
    /// </summary>
    /// <param name="source">the start location for the transfer.</param>
    /// <param name="sourceGripperSettings">the GripperSettings for the transfer from the Source location.</param>
    /// <param name="sourceOffsetTransform">
    /// the offset used for transfer from the Source location.
    /// </param>
    /// <param name="destination">the end location for the transfer.</param>
    /// <param name="destinationGripperSettings">the GripperSettings for the transfer from the target location.</param>
    /// <param name="destinationOffsetTransform">
    /// the offset used for transfer from the Destination location.
    /// </param>

    public virtual QueuedCommand Transfer(String source, GripperSettings sourceGripperSettings,Transform sourceOffsetTransform, String destination,
      GripperSettings destinationGripperSettings,Transform destinationOffsetTransform)
    {
      return this.Transfer(source, sourceGripperSettings, sourceOffsetTransform, destination, destinationGripperSettings, destinationOffsetTransform, MotionSettings.Default );
    }

    /// <summary>
    /// Moves a plate from one location to another
	/// (using default Transform.Default as the sourceOffset & destinationOffset and default MotionSettings).
    /// </summary>
    /// <param name="source">the start location for the transfer.</param>
    /// <param name="sourceGripperSettings">the GripperSettings for the transfer from the Source location.</param>
    /// <param name="destination">the end location for the transfer.</param>
    /// <param name="destinationGripperSettings">the GripperSettings for the transfer from the target location.</param>
    public virtual QueuedCommand Transfer(String source, GripperSettings sourceGripperSettings, String destination,
      GripperSettings destinationGripperSettings)
    {
      return this.Transfer(source, sourceGripperSettings, Transform.Default, destination, destinationGripperSettings, Transform.Default , MotionSettings.Default );
    }

    /// <summary>
    /// Moves a plate from one location to another with default GripperSettings, 
    /// default Transform.Default as the offsets and with default MotionSettings.
    /// </summary>
    /// <param name="source">the start location for the transfer.</param>
    /// <param name="destination">the end location for the transfer.</param>

    public virtual QueuedCommand Transfer(String source, String destination)
    {
      return this.Transfer(source, GripperSettings.Default, Transform.Default, destination, GripperSettings.Default, Transform.Default , MotionSettings.Default );
    }

    /// <summary>
    /// Removes a plate from a given source location.  That location is identified by its name in the
    /// attribute description.
    /// </summary>
    /// <param name="source"> the name of the Location as represented in the platform's LocationFile.</param>
    /// <param name="gripperSettings">the gripper settings for GripOpen/GripClose/GripCheck</param>
    /// <param name="motionSettings">the motion profile to be used for SmartMoveTo</param>
    /// <param name="offsetTransform">The offset transform to use for SmartMoveTo</param>
    public virtual QueuedCommand Get(String source, GripperSettings gripperSettings, MotionSettings motionSettings, Transform offsetTransform)
    {
      QueuedCommands.Composite get = new QueuedCommands.Composite();
      get.Description = "Get(" + source + ")";
      get.Tag = "Get";
      // This sequence mirrors Transfer up to the point the plate is held at "source.safe". It then
      // adds a second grip check at the safe point, so a plate dropped while lifting is caught
      // before GetComplete.
      QueuedCommands.QueuedCommand command = this.GripCheck(false, gripperSettings);
      command.Description = "Initial GripCheck(false)";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Unrecoverable(),RecoveryAction.Goto(0));
      command.SequenceComplete = false;
      get.Members.Add(command);
      command = this.GripOpen(gripperSettings);
      command.Description = "GripOpen()";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.CantHappen(),RecoveryAction.Goto(-1));
      command.SequenceComplete = false;
      get.Members.Add(command);
      command = this.SmartMoveTo(source + ".safe", motionSettings, offsetTransform);
      command.Description = "Initial SmartMoveTo(" + source + ".safe)";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.CantHappen(),RecoveryAction.Goto(0) );
      command.SkipOnFirstEncounter = true;
      command.SequenceComplete = false;
      get.Members.Add(command);
      command = this.SmartMoveTo(source, motionSettings, offsetTransform);
      command.Description = "SmartMoveTo(" + source + ")";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.CantHappen(),RecoveryAction.Goto(-1) );
      command.SequenceComplete = false;
      get.Members.Add(command);
      command = this.GripClose(gripperSettings);
      command.Description = "GripClose()";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Goto( 0 ),RecoveryAction.Goto(-3));
      command.SequenceComplete = false;
      get.Members.Add(command);
      command = this.GripCheck(true, gripperSettings);
      command.Description = "GripCheck(true) at " + source;
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Goto( 0 ),RecoveryAction.Goto(-4));
      command.SequenceComplete = false;
      get.Members.Add(command);
      command = this.SmartMoveTo(source + ".safe", motionSettings, offsetTransform);
      command.Description = "Final SmartMoveTo(" + source + ".safe)";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Goto( 0 ),RecoveryAction.Goto(-5));
      // Unlike the matching step in Transfer, this final move to ".safe" is not marked
      // SkipOnFirstEncounter.
      command.SequenceComplete = false;
      get.Members.Add(command);
      command = this.GripCheck(true, gripperSettings);
      command.Description = "GripCheck(true) at " + source + ".safe";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Goto( 0 ),RecoveryAction.Goto(-6));
      command.SequenceComplete = false;
      get.Members.Add(command);
      command = this.GetComplete(source);
      command.Description = "GetComplete()";
      // GetComplete closes the sequence and is its only member with SequenceComplete true.
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Goto( 0 ),RecoveryAction.Goto(0));
      command.SequenceComplete = true;
      get.Members.Add(command);
      return get;
    }

    /// <summary>
    /// Removes a plate from a given source location.  That location is identified by its name in the
    /// attribute description, and default GripperSettings, MotionSettings, and Transform.Default as
    /// the offset transform will be used.
    /// </summary>
    /// <param name="source"> the name of the Location as represented in the platform's LocationFile.</param>
    public virtual QueuedCommand Get(String source)
    {
      return this.Get(source, GripperSettings.Default, MotionSettings.Default, Transform.Default);
    }

    /// <summary>
    /// Moves a plate to a given destination location.  That location is identified by its name in the
    /// attribute description.
    /// </summary>
    /// <param name="destination"> the name of the Location as represented in the platform's LocationFile.</param>
    /// <param name="gripperSettings">the gripper settings for GripOpen/GripClose/GripCheck</param>
    /// <param name="motionSettings">the motion profile to be used for SmartMoveTo</param>
    /// <param name="offsetTransform">The offset transform to use for SmartMoveTo</param>
    public virtual QueuedCommand Put(String destination, GripperSettings gripperSettings, MotionSettings motionSettings, Transform offsetTransform)
    {
      QueuedCommands.Composite put = new QueuedCommands.Composite();
      put.Description = "Put(" + destination + ")";
      put.Tag = "Put";
      // Put assumes a plate is already held, so it begins with GripCheck(true) and has no GripOpen
      // before the approach. Until the plate is released, the second recovery case of every step
      // is Unrecoverable.
      QueuedCommands.QueuedCommand command = this.GripCheck(true, gripperSettings);
      command.Description = "Initial GripCheck(true)";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Goto( 0 ),RecoveryAction.Unrecoverable());
      command.SequenceComplete = false;
      put.Members.Add(command);
      command = this.SmartMoveTo(destination + ".safe", motionSettings, offsetTransform);
      command.Description = "SmartMoveTo(" + destination+ ".safe)";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Goto( 0 ),RecoveryAction.Unrecoverable());
      command.SkipOnFirstEncounter = true;
      command.SequenceComplete = false;
      put.Members.Add(command);
      command = this.SmartMoveTo(destination, motionSettings, offsetTransform);
      command.Description = "SmartMoveTo(" + destination + ")";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Goto(-1),RecoveryAction.Unrecoverable());
      command.SequenceComplete = false;
      put.Members.Add(command);
      command = this.GripCheck(true, gripperSettings);
      command.Description = "GripCheck(true) at " + destination;
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Goto(-2),RecoveryAction.Unrecoverable());
      command.SequenceComplete = false;
      put.Members.Add(command);
      command = this.GripOpen(gripperSettings);
      command.Description = "GripOpen() at " + destination;
      // Once GripOpen runs, the gripper is expected to be empty, so the second recovery case
      // returns to Goto(0).
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Goto(-3),RecoveryAction.Goto(0));
      command.SequenceComplete = false;
      put.Members.Add(command);
      command = this.PutComplete(destination);
      command.Description = "PutComplete() at " + destination;
      // Unlike in Transfer, PutComplete here comes before the final move to safe height, and both
      // of its recovery cases are Goto(0).
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Goto(0),RecoveryAction.Goto(0));
      command.SequenceComplete = false;
      put.Members.Add(command);
      command = this.SmartMoveTo(destination + ".safe", motionSettings, offsetTransform);
      command.Description = "final SmartMoveTo(" + destination + ".safe)";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Unrecoverable(),RecoveryAction.Goto( 0 ));
      command.SequenceComplete = true;
      put.Members.Add(command);
      return put;
    }

    /// <summary>
    /// Moves a plate to a given destination location.  That location is identified by its name in the
    /// attribute description with default GripperSettings, MotionSettings and Transform.
    /// </summary>
    /// <param name="destination"> the name of the Location as represented in the platform's LocationFile.</param>
    public virtual QueuedCommand Put(String destination)
    {
      return this.Put(destination, GripperSettings.Default, MotionSettings.Default, Transform.Default);
    }

	/// <summary>
	/// Inventory a stackSection.
	/// </summary>
	/// <param name="stackSectionName">
	/// The name of the stackSection.
	/// </param>
	/// <param name="gripperSettings">
	/// The gripper settings for GripOpen/GripClose/GripCheck.
	/// </param>
	/// <param name="motionSettings">
	/// The motion profile to be used for SmartMoveTo.
	/// </param>
	/// <param name="offsetTransform">
	/// The offset transform to use for SmartMoveTo.
	/// </param>
    public virtual QueuedCommand Inventory(String stackSectionName, GripperSettings gripperSettings, MotionSettings motionSettings, Transform offsetTransform)
    {
      QueuedCommands.Composite inventory = new QueuedCommands.Composite();
      inventory.Description = "Inventory(" + stackSectionName + ")";
      inventory.Tag = "Inventory";
      QueuedCommands.QueuedCommand command = this.GripCheck(false, gripperSettings);
      command.Description = "Initial GripCheck(false)";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Unrecoverable(),RecoveryAction.Goto(0));
      command.SequenceComplete = false;
      inventory.Members.Add(command);
      command = this.GripOpen(gripperSettings);
      command.Description = "Initial GripOpen()";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.CantHappen(),RecoveryAction.Goto(-1));
      command.SequenceComplete = false;
      inventory.Members.Add(command);
      // Location names are built through DBConfiguration.CanonicalItemName from the stack section
      // name, not by appending ".safe" as Get and Put do.
      string source = DBConfiguration.CanonicalItemName("source.safe", stackSectionName);
      command = this.SmartMoveTo(source, motionSettings, offsetTransform);
      command.Description = "Initial SmartMoveTo(" + source + ")";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.CantHappen(), RecoveryAction.Goto(0));
      command.SkipOnFirstEncounter = true;
      command.SequenceComplete = false;
      inventory.Members.Add(command);
      string safepos = DBConfiguration.CanonicalItemName("above", stackSectionName);
      command = this.SmartMoveTo(safepos, motionSettings, offsetTransform);
      command.Description = "Initial SmartMoveTo(" + safepos + ")";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.CantHappen(),RecoveryAction.Goto(-1) );
      command.SequenceComplete = false;
      inventory.Members.Add(command);
      // Both recovery cases of CountStack are non-retrying: CantHappen for the first and
      // Unrecoverable for the second.
      command = new QueuedCommands.CountStack( stackSectionName, motionSettings, offsetTransform, false);	// false means do not automatically align the gripper.
      command.Description = "StackInventory(" + stackSectionName + ")";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.CantHappen(),RecoveryAction.Unrecoverable() );
      command.SequenceComplete = false;
      inventory.Members.Add(command);
      // The retreat runs in reverse order: first to the "above" point, then to "source.safe". Only
      // the last step marks the sequence complete.
      command = this.SmartMoveTo(safepos, motionSettings, offsetTransform);
      command.Description = "Final SmartMoveTo(" + safepos + ")";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.CantHappen(),RecoveryAction.Goto( 0 ) );
      command.SkipOnFirstEncounter = true;
      command.SequenceComplete = false;
      inventory.Members.Add(command);
      command = this.SmartMoveTo(source, motionSettings, offsetTransform);
      command.Description = "Final SmartMoveTo(" + source + ")";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.CantHappen(),RecoveryAction.Goto(0));
      command.SequenceComplete = true;
      inventory.Members.Add(command);
      return inventory;
    }

  /// <summary>
  /// Moves the helper axis to the named stack section, moves down from the top of the stack, following the stack,
  /// until the sensor is active.
  /// </summary>
  /// <param name="stackSectionName">The name of the stackSection.</param>
  public virtual QueuedCommand Inventory(String stackSectionName)
  {
    return this.Inventory(stackSectionName, GripperSettings.Default, MotionSettings.Default, Transform.Default);
  }

    /// <summary>
    /// Inventory a stackSection and get the top item.
    /// </summary>
    /// <param name="stackSectionName">The name of the stackSection.</param>
    /// <param name="gripperSettings">The gripper settings for GripOpen/GripClose/GripCheck.</param>
    /// <param name="motionSettings">The motion profile to be used for SmartMoveTo.</param>
    /// <param name="offsetTransform">The offset transform to use for SmartMoveTo.</param>
    public virtual QueuedCommand InventoryAndGet(String stackSectionName, GripperSettings gripperSettings,
      MotionSettings motionSettings, Transform offsetTransform)
    {
      QueuedCommands.Composite inventory = new QueuedCommands.Composite();
      inventory.Description = "InventoryAndGet(" + stackSectionName + ")";
      inventory.Tag = "InventoryAndGet";
      QueuedCommands.QueuedCommand command = this.GripCheck(false, gripperSettings);
      command.Description = "Initial GripCheck(false)";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Unrecoverable(),RecoveryAction.Goto(0));
      command.SequenceComplete = false;
      inventory.Members.Add(command);
      command = this.GripOpen(gripperSettings);
      command.Description = "Initial GripOpen()";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.CantHappen(),RecoveryAction.Goto(-1));
      command.SequenceComplete = false;
      inventory.Members.Add(command);
      string source = DBConfiguration.CanonicalItemName("source.safe", stackSectionName);
      command = this.SmartMoveTo(source, motionSettings, offsetTransform);
      command.Description = "Initial SmartMoveTo(" + source + ")";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.CantHappen(), RecoveryAction.Goto(0));
      command.SkipOnFirstEncounter = true;
      command.SequenceComplete = false;
      inventory.Members.Add(command);
      string safepos = DBConfiguration.CanonicalItemName("above", stackSectionName);
      command = this.SmartMoveTo(safepos, motionSettings, offsetTransform);
      command.Description = "Initial SmartMoveTo(" + safepos + ")";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.CantHappen(),RecoveryAction.Goto(-1) );
      command.SequenceComplete = false;
      inventory.Members.Add(command);
      // Passing true aligns the gripper during the count, so the plate is expected to be held
      // afterwards. The grip checks that follow verify this.
      command = new QueuedCommands.CountStack(stackSectionName, motionSettings, offsetTransform, true);	// true means automatically align the gripper.
      command.Description = "StackInventory(" + stackSectionName + ")";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.CantHappen(),RecoveryAction.Unrecoverable() );
      command.SequenceComplete = false;
      inventory.Members.Add(command);
      // From here on, the recovery numbers follow the same pattern as Get (-4, -5, -6), because
      // this check sits where Get's post-close check does.
      command = this.GripCheck(true, gripperSettings);
      command.Description = "GripCheck(true) at source";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Goto( 0 ),RecoveryAction.Goto(-4));
      command.SequenceComplete = false;
      inventory.Members.Add(command);
      command = this.SmartMoveTo(source, motionSettings, offsetTransform);
      command.Description = "Final SmartMoveTo(" + source + ")";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Goto( 0 ),RecoveryAction.Goto(-5));
      command.SequenceComplete = false;
      inventory.Members.Add(command);
      command = this.GripCheck(true, gripperSettings);
      command.Description = "GripCheck(true) at " + source;
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Goto( 0 ), RecoveryAction.Goto(-6));
      command.SequenceComplete = false;
      inventory.Members.Add(command);
      // The completion marker uses the "source" item name, while the moves use "source.safe".
      string sourceSlot = DBConfiguration.CanonicalItemName("source", stackSectionName);
      command = this.GetComplete(sourceSlot);
      command.Description = "GetComplete()";
      command.RecoveryDirector = new RecoveryDirector(RecoveryAction.Goto( 0 ),RecoveryAction.Goto(0) );
      // This sequence ends holding the plate. No GripOpen follows GetComplete.
      command.SequenceComplete = true;
      inventory.Members.Add(command);
      return inventory;
    }

    /// <summary>
    /// Inventory a stackSection and get the top item.
    /// </summary>
    /// <param name="stackSectionName">The name of the stackSection.</param>
    /// <remarks>
    /// Combines the inventory and get operations.  Does not release the top plate from the gripper.
    /// </remarks>
    public virtual QueuedCommand InventoryAndGet(String stackSectionName)
    {
      return this.InventoryAndGet(stackSectionName, GripperSettings.Default, MotionSettings.Default, Transform.Default);
    }
  }
}
