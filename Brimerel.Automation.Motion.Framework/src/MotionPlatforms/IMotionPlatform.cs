using System;
using System.Collections.ObjectModel;
using Brimerel.Automation.Motion.Framework.MotionPlatforms;
using Brimerel.Automation.Motion.Framework.Locations;
using Brimerel.Automation.Motion.Framework.MotionData;

namespace Brimerel.Automation.Motion.Framework.MotionPlatforms
{
	/// <summary>
	/// Describes configurability of the Motion Platform portion of the MoverEx
	/// code.
	/// </summary>
	public interface IMotionPlatform
	{
		/// <summary>
		/// The Mover object that is using this Motion Platform.
		/// </summary>
		IMover Mover { get; set;}

		/// <summary>
		/// The static configuration of the platform.
		/// </summary>
		PlatformConfiguration Configuration { get; }

		/// <summary>
		/// The CommandFormatter object which handles hardware-specific
		/// command formatting.
		/// </summary>
		CommandFormatter Formatter { get; }

		/// <summary>
		/// The current tool transform in effect.
		/// </summary>
		Transform ToolTransform { get; set;}

		/// <summary>
		/// The current offset transform in effect.
		/// </summary>
		Transform OffsetTransform { get; set;}

		/// <summary>
		/// Contains all motion-related settings.  These provide additional
		/// choices about how to control the mover.
		/// </summary>
		MotionSettings MotionSettings { get; set;}

		/// <summary>
		/// Settings for the gripper.  If the platform has no gripper, or lacks 
		/// the settings needed to control the gripper, use the default ones.
		/// </summary>
		GripperSettings GripperSettings { get; set;}

		/// <summary>
		/// The collection of motors.
		/// </summary>
		Collection<IMotor> Motors { get; }

		/// <summary>
		/// The gripper, if any.
		/// </summary>
		IGripper Gripper { get; }

		/// <summary>
		/// The actual location of all motors.
		/// </summary>
		MotorLocation ActualMotorLocation { get;}

		/// <summary>
		/// The commanded location of all motors.
		/// </summary>
		MotorLocation CommandedMotorLocation { get;}

		/// <summary>
		/// The current state of the platform power.  True if on.
		/// </summary>
		bool Powered { get; }

		/// <summary>
		/// True if the operator has put safety equipment into action which may
		/// have disabled some functions.
		/// </summary>
		bool OperatorSafetyModeInEffect { get; }

		/// <summary>
		/// True if the mover is in an error state.
		/// </summary>
		bool InErrorState { get; }

		/// <summary>
		/// Opens the communications link to the platform.
		/// </summary>
		void Connect();
		
		/// <summary>
		/// Closes the communications link to the platform.
		/// </summary>
		void Disconnect();

		/// <summary>
		/// Tells the platform communications layer to start up the platform
		/// and home all unhomed axes, in the appropriate order.
		/// </summary>
		/// <param name="description">A description used for logging.</param>
		void Startup(string description);

		/// <summary>
		/// Tells the platform communications layer to shut down the platform.
		/// </summary>
		/// <param name="description">A description used for logging.</param>
		void Shutdown(string description);

		/// <summary>
		/// Logs a message to the sequence file.
		/// </summary>
		/// <param name="logMessage">String to log.</param>
		void Log(string logMessage);

		/// <summary>
		/// Sends the abort command to the motion hardware.  No response comes 
		/// back from the hardware.  Does not have to stop all motion right away.
		/// </summary>
		void Abort();

		/// <summary>
		/// Asks the platform communications layer to do whatever is needed to
		/// prevent a timeout.
		/// </summary>
		void Activity();

		/// <summary>
		/// Asks the platform communications layer to clear any errors in the
		/// platform hardware.
		/// </summary>
		void ClearErrors();

		/// <summary>
		/// Sets the power state of the platform.
		/// </summary>
		/// <param name="description">Descriptive tag for logging.</param>
		/// <param name="on">True to turn power on, false to turn off.
		/// </param>
		void SetPowerState(string description, bool on);

		/// <summary>
		/// Reads inputs, masks off bits which are to be ignored, and compares
		/// the result to an expected value.  If the value does not match, by 
		/// default this method throws a recoverable exception.
		/// </summary>
		/// <param name="description">A description of this move, used when
		/// logging and when an error occurs.
		/// </param>
		/// <param name="mask">Describes which inputs do not matter.  Set the
		/// bits for any inputs which should not contribute to the comparison
		/// operation to ON in this value.</param>
		/// <param name="valueToMatch">Expected value for inputs that are not 
		/// masked off.</param>
		/// <param name="mismatchIsRecoverable">If this parameter is true, an 
		/// incorrect value causes a recoverable exception.  Otherwise, the 
		/// exception is unrecoverable.</param>
		void CheckInputs(
			string description, 
			uint mask, 
			uint valueToMatch, 
			bool mismatchIsRecoverable);

		/// <summary>
		/// Tells the platform software to wait for a certain amount of time
		/// before continuing with the next command.
		/// </summary>
		/// <param name="milliseconds">Time to wait.</param>
		void Delay(uint milliseconds);

		/// <summary>
		/// Performs a sequence of guided moves.  All moves in this sequence 
		/// target the same motor positions.  If more than one target is 
		/// guided, the guide paths must converge at the final location and 
		/// there is no guaranteed order in which the paths will arrive, since
		/// all motors may run at a different speed.  By default, this method 
		/// will throw a recoverable error if an object is detected during a 
		/// sequence of guided moves, which causes the command to abort.
		/// </summary>
		/// <param name="elementList">List of elements describing the move 
		/// sequence.</param>
		/// <remarks>While the platform provides the ability to do these guided
		/// moves, the behavior is actually under control of the commands that
		/// call this method.</remarks>
		void MoveSequence(Collection<MoveElement> elementList);

		/// <summary>
		/// Masks off the unused output bits and changes the state of specified
		/// output bits to a desired value.
		/// </summary>
		/// <param name="description">A description of this move, used when
		/// logging and when an error occurs.
		/// </param>
		/// <param name="mask">Describes which outputs do not matter.  Set the
		/// bits for any outputs which should not contribute to the comparison
		/// operation to OFF in this value.</param>
		/// <param name="value">The new value for specified output bits.</param>
		void SetOutputs(string description, uint mask, uint value);
	}

}
