using System;
using System.Collections.ObjectModel;

namespace Brimerel.Automation.Motion.Framework.MotionPlatforms
{
	/// <summary>
	/// Describes the operations permitted on an platform hardware axis.
	/// </summary>
	public interface IMotorOperations
	{

		/// <summary>
		/// Causes a motor to find its home position.
		/// </summary>
		/// <param name="description">Description for log purposes</param>
		void Home(string description);

		/// <summary>
		/// Causes a motor to find its calibration track and do some kind 
		/// of active calibration if possible.
		/// </summary>
		/// <param name="description">Description for log purposes.</param>
		void Calibrate(string description);

		/// <summary>
		/// Causes a powered motor to be limp or to resume normal operation.  
		/// This method might not be supported by some hardware platform 
		/// configurations.
		/// </summary>
		/// <param name="description">Description for log purposes.</param>
		/// <param name="limp">True to put motor in limp mode.</param>
		void SetLimp(string description, bool limp);

		/// <summary>
		/// Causes a motor to be considered homed, but does not move the motor.
		/// </summary>
		/// <param name="description">Description for log purposes.</param>
		/// <param name="homed">Set to true to mark the device as homed.</param>
		void SetHomed(string description, bool homed);

		/// <summary>
		/// Changes the current position of a motor.  This could cause the motor
		/// to lose its home position.
		/// </summary>
		/// <param name="description">Description for log purposes.</param>
		/// <param name="position">New position.</param>
		void SetActualPosition(string description, double position);

		/// <summary>
		/// Moves a motor to an absolute position.
		/// </summary>
		/// <param name="description">Description for log purposes.</param>
		/// <param name="position">Position to move to.</param>
		void MoveAbsolute(string description, double position);
	}

	/// <summary>
	/// Defines the state and capabilities of a motion hardware axis.
	/// </summary>
	public interface IMotorState
	{
		/// <summary>
		/// True if the motor is in the limp state.
		/// </summary>
		bool IsLimp { get;}

		/// <summary>
		/// The internal temperature of this motor.
		/// </summary>
		double Temperature { get;}

		/// <summary>
		/// True if the motor is homed.
		/// </summary>
		bool IsHomed { get;}

		/// <summary>
		/// The actual position of the motor.
		/// </summary>
		double ActualPosition { get;}

		/// <summary>
		/// The commanded position of the motor.
		/// </summary>
		double CommandedPosition { get;}

		/// <summary>
		/// Returns data found in the motor's index (encoder) track.  This data
		/// is typically read in during initialisation, when the Motor.Home()
		/// method is called.
		/// The return is always a duplicate copy of the calibration array.
		/// </summary>
		ReadOnlyCollection<double> CalibrationData { get;}
	}

	/// <summary>
	/// Describes the motion capabilities of a motor.  Default is 0 (does not
	/// support any of the listed operations).
	/// </summary>
	[Flags]
	public enum MotionCapabilities
	{
		/// <summary>
		/// Motor may be commanded to go limp.
		/// </summary>
		CanLimp =1,

		/// <summary>
		/// Motor has and may be calibrated.
		/// </summary>
		CanCalibrate=2,

		/// <summary>
		/// Motor has routine home seek.
		/// </summary>
		CanHome=4
	}

	/// <summary>
	/// A platform motor: its state and the operations permitted on it.
	/// </summary>
	public interface IMotor : IMotorState, IMotorOperations
	{
	}
}
