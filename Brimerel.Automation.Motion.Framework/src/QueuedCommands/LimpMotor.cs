using System;
using System.Globalization;

namespace Brimerel.Automation.Motion.Framework.QueuedCommands
{
	/// <summary>
	/// LimpMotor command.  This command requires that the hardware
	/// support the limp function.
	/// </summary>
  public class LimpMotor
    : QueuedCommand
  {
		/// <summary>
		/// Stored as given. The two-argument constructor accepts 0 up to, not including,
		/// AxisLocation.NumberOfAxes.
		/// </summary>
		private int motorNumber; // zero-based
    private bool limp;

    /// <summary>
    /// Motor number, starting from zero.
    /// </summary>
    public int MotorNumber
    {
      get { return motorNumber; }
      set { motorNumber = value; }
    }

    /// <summary>
    /// If true, the motor should go limp.
    /// </summary>
    public bool Limp
    {
      get { return limp; }
      set { limp = value; }
    }

    #region QueuedCommand Members
    /// <summary>
    /// Executes the command.
    /// </summary>
    /// <param name="smartMover">SmartMover on which to perform the command.</param>
    public override void Execute(ISmartMover smartMover)
    {
      if (smartMover == null)
      {
        throw new ArgumentNullException("smartMover");
      }

      // Only a Mover exposes MotionPlatform, so other ISmartMover implementations are rejected.
      Mover smartMoverInstance = smartMover as Mover;
      if (smartMoverInstance == null)
      {
        throw new ArgumentException(Resources.doesNotImplementISmartMover, "smartMover");
      }

      // MotorNumber is used directly as the index into the platform's Motors collection.
      smartMoverInstance.MotionPlatform.Motors[MotorNumber].SetLimp(Description, Limp);
      return;
    }

    /// <summary>
    /// Validates the command in the context of its execution.  Throws an 
    /// exception if the command is insane.
    /// </summary>
    /// <param name="motionDatabase">Motion database this command applies to.</param>
    /// <param name="platform">Platform this command applies to.</param>
    public override void Validate(MotionData.IDatabase motionDatabase, MotionPlatforms.IMotionPlatform platform)
	{
		if(null == motionDatabase)
		{
			throw new ArgumentNullException("motionDatabase");
		}

		if(null == platform)
		{
			throw new ArgumentNullException("platform");
		}

		base.Validate(motionDatabase, platform);
    // Base validation runs first. Here the number is compared only against the configured axis
    // count of this platform.
    if (motorNumber >= platform.Configuration.NumberOfAxes)
    {
      throw new ArgumentOutOfRangeException(Resources.motorNumberOutOfRange);
    }
  }


    #endregion

    /// <summary>
    /// Constructs this command.  Only used by frameworks.
    /// </summary>
    public LimpMotor()
    {
      // Every other constructor chains here, so the tag is always set.
      Tag = "LimpMotor";
    }

    /// <summary>
    /// Constructs this command.
    /// </summary>
    /// <param name="motorNumber">Motor number, starting from 0. </param>
    /// <param name="limp">If true, the motor should be made limp.</param>
    public LimpMotor(int motorNumber, bool limp)
      : this()
    {
      if (motorNumber < 0 || motorNumber >= Locations.AxisLocation.NumberOfAxes)
      {
        throw new ArgumentOutOfRangeException("motorNumber", Resources.motorNumberOutOfRange);
      }

      MotorNumber = motorNumber;
      Limp = limp;

      // Motor 3 gives "LimpMotor(3)". The invariant culture keeps the number's text the same in
      // every locale.
      Description = "LimpMotor(" + motorNumber.ToString(CultureInfo.InvariantCulture) + ")";
    }

    /// <summary>
    /// Constructs this command.
    /// </summary>
    /// <param name="motorNumber">Motor number, starting from 0. </param>
    /// <param name="limp">If true, the motor should be made limp.</param>
    /// <param name="description">Description of the command.</param>
    /// <param name="sequenceComplete">True if this command completes a sequence</param>
    /// <param name="recoveryDirector">Recovery to execute upon error, or null if
    /// the recovery is not based on the status line used by this command.</param>
    public LimpMotor(int motorNumber, bool limp, string description, bool sequenceComplete, RecoveryDirector recoveryDirector)
      : this(motorNumber, limp)
    {
      // Replaces the default description set by the chained constructor.
      this.Description = description;
      this.SequenceComplete = sequenceComplete;
      RecoveryDirector = recoveryDirector;
    }
  }
}
