using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System;
using Brimerel.Automation.Motion.Framework.Locations;

namespace Brimerel.Automation.Motion.Framework.MotionPlatforms
{
  /// <summary>
  /// This class describes a generic motion platform.
  /// Its intent is to provide a common interface for invoking
  /// various robotic platforms that may exist now, or in
  /// the future.  It specifies what all motion platforms have
  /// in common so that motions can be commanded in platform-neutral fashion.
  /// <para />
  /// <b>Configurations</b>
  /// <para />
  /// The platform configuration is loaded from an XML file when the platform
  /// is constructed. It contains information such as motion parameters,
  /// gripper settings, default transforms, and the kinematics of the robot arm.
  /// <para />
  /// The motion platform has its own locking mechanism built into it. The
  /// Mover class is also built to use a motion platform and does its own locking
  /// of it.
  /// </summary>
  public abstract class MotionPlatform : IMotionPlatform, IDisposable
  {
    #region Private Constants

    /// <summary>
    /// How many log file backups a motion platform should normally keep around.
    /// </summary>
    private const int DefaultLogFileBackups = 7;

    /// <summary>
    /// Use this for the maximum log file size in bytes if you like.
    /// </summary>
    private const int DefaultLogFileSizeLimit = 1024 * 1024 * 10;

    #endregion Private Constants

    #region Public Properties

    /// <summary>
    /// Gets the name associated with the motion platform. Every motion
    /// platform should be able to describe themselves by a unique
    /// name at a run-time or design time as needed.
    /// </summary>
    public virtual string PlatformName
    {
      get { return "Generic"; }
    }

    /// <summary>
    /// Gets or sets the log directory.
    /// </summary>
    public virtual string LogDirectory
    {
      get { return logDirectory; }
      set { logDirectory = value; }
    }

    /// <summary>
    /// Gets or sets the log file name.
    /// </summary>
    public virtual string LogFileName
    {
      get { return logFileName; }
      set { logFileName = value; }
    }

    /// <summary>
    /// Gets or sets the log file backups.
    /// </summary>
    public virtual int LogFileBackups
    {
      get { return logFileBackups; }
      set { logFileBackups = value; }
    }

    /// <summary>
    /// Gets or sets the log file size limit.
    /// </summary>
    public virtual int LogFileSizeLimit
    {
      get { return logFileSizeLimit; }
      set { logFileSizeLimit = value; }
    }

    /// <summary>
    /// This is mainly for the XMC Log viewer so that it can open up logging on
    /// sessions and guarantee that no one is posting to the log while the log viewer
    /// is creating the file.
    /// </summary>
    public object LogLockObject
    {
      get { return logLockObject; }
    }

    #endregion Public Properties

    #region Protected Properties

    /// <summary>
    /// True indicates that the higher order layer has ordered the platform to attempt to abort a move.
    /// </summary>
    protected virtual bool AbortFlag
    {
      get { return abortFlag; }
      set { abortFlag = value; }
    }

    /// <summary>
    /// True indicates that the higher order layer has ordered the platform to attempt block and wait for manual stop.
    /// </summary>
    protected virtual bool ManualStopFlag
    {
      get { return manualStopFlag; }
      set { manualStopFlag = value; }
    }

    /// <summary>
    /// Provides a private lock object to be used for locking of multi-threaded platform operations.
    /// </summary>
    protected virtual object PlatformLock
    {
      get { return platformLock; }
      set { platformLock = value; }
    }

    #endregion Protected Properties

    #region IMotionPlatform Members

    /// <inheritdoc/>
    public IMover Mover
    {
      get { return mover; }
      set { mover = value; }
    }

    /// <inheritdoc/>
    public virtual PlatformConfiguration Configuration
    {
      get { return configuration; }
      protected set { configuration = value; }
    }

    /// <inheritdoc/>
    public virtual CommandFormatter Formatter
    {
      get { return formatter; }
    }

    /// <inheritdoc/>
    public virtual Transform ToolTransform
    {
      get { return toolTransform; }
      // The value is cloned so that later changes to the caller's transform do not affect the
      // platform. A null value throws here.
      set { toolTransform = value.DeepClone(); }
    }

    /// <inheritdoc/>
    public virtual Transform OffsetTransform
    {
      get { return offsetTransform; }
      set { offsetTransform = value.DeepClone(); }
    }

    /// <inheritdoc/>
    public virtual MotionSettings MotionSettings
    {
      get { return motionSettings; }
      set { motionSettings = value; }
    }

    /// <inheritdoc/>
    public virtual GripperSettings GripperSettings
    {
      get { return gripperSettings; }
      set { gripperSettings = value; }
    }

    /// <inheritdoc/>
    public virtual Collection<IMotor> Motors
    {
      get { throw new NotImplementedException(Resources.unimplemented); }
    }

    /// <inheritdoc/>
    public virtual IGripper Gripper
    {
      get { throw new NotImplementedException(Resources.unimplemented); }
    }

    /// <inheritdoc/>
    public virtual MotorLocation ActualMotorLocation
    {
      get
      {
        MotorLocation mr = new MotorLocation();
        // Motors throws NotImplementedException in this base class, so a derived platform must
        // override it. When it returns null, the location is returned as constructed and is never
        // marked Valid.
        if (Motors != null)
        {
          lock (PlatformLock)
          {
            // Motors must hold at least NumberOfAxes entries. Reading all axes under PlatformLock
            // gives one consistent set with respect to other code that holds that lock.
            for (int i = 0; i < Configuration.NumberOfAxes; i++)
            {
              mr[i] = this.Motors[i].ActualPosition;
            }
          }

          mr.Valid = true;
        }

        return mr;
      }
    }

    /// <inheritdoc/>
    public virtual MotorLocation CommandedMotorLocation
    {
      get
      {
        MotorLocation mr = new MotorLocation();
        if (Motors != null)
        {
          lock (PlatformLock)
          {
            // The same rules apply as for ActualMotorLocation: at least NumberOfAxes motors, and
            // all axes read under PlatformLock.
            for (int i = 0; i < Configuration.NumberOfAxes; i++)
            {
              mr[i] = this.Motors[i].CommandedPosition;
            }
          }

          mr.Valid = true;
        }

        return mr;
      }
    }

    /// <inheritdoc/>
    public virtual bool Powered
    {
      get { return true; }
    }

    /// <inheritdoc/>
    public virtual bool OperatorSafetyModeInEffect
    {
      get { return operatorSafetyModeInEffect; }
      set { operatorSafetyModeInEffect = value; }
    }

    /// <inheritdoc/>
    public virtual bool InErrorState
    {
      get { return false; }
    }

    /// <inheritdoc/>
    public virtual void Connect()
    {
      // An earlier handle from this instance is closed first, so calling Connect twice does not
      // count as this instance already holding the name.
      if (platformMutex != null)
      {
        platformMutex.Close();
        platformMutex = null;
      }

      bool created;
      const string mutexNamePrefix = "M";

      // The mutex is not taken with initiallyOwned. Exclusivity comes only from whether this call
      // created the name "M_" plus the configuration name. While any handle to that name stays
      // open, another Connect on the machine gets created == false and fails.
      platformMutex = new Mutex(false, mutexNamePrefix + "_" + configuration.Name, out created);

      if (!created)
      {
        platformMutex.Close();
        platformMutex = null;
        // This throws before StartLogging, so a second instance never rotates or opens the log
        // files that the first instance is using.
        throw new PlatformInUseException(Resources.moverAlreadyInUse);
      }

      // Open up the mover log file.
      StartLogging();

      Log(this.PlatformName + " MotionPlatform Connect() called.");
    }

    /// <inheritdoc/>
    public virtual void Disconnect()
    {
      if (platformMutex != null)
      {
        platformMutex.Close();
        platformMutex = null;
      }

      // Log must come before StopLogging, because once the writer is null, Log silently drops the
      // message.
      Log(PlatformName + " MotionPlatform Disconnect() called.");
      StopLogging();
    }

    /// <inheritdoc/>
    public virtual void Startup(string description)
    {
      Log(this.PlatformName + " MotionPlatform StartUp(" + description + ") called.");
    }

    /// <inheritdoc/>
    public virtual void Shutdown(string description)
    {
      Log(this.PlatformName + " MotionPlatform Shutdown(" + description + ") called.");
    }

    /// <inheritdoc/>
    public virtual void Log(string logMessage)
    {
      // The lock is re-entrant, so this can be called while LogLockObject is already held, as
      // RotateLogsIfNecessary does.
      lock (LogLockObject)
      {
        // Messages written before Connect or after Disconnect are discarded without error.
        if (logWriter != null)
        {
          // A line break before and after each entry leaves a blank line between entries. The date
          // and time use the current culture's format.
          string logString = "\r\n";
          logString += (DateTime.Now.ToShortDateString());
          logString += (" ");
          logString += (DateTime.Now.ToLongTimeString());
          logString += (": ");
          logString += (logMessage);
          logString += "\r\n";
          logWriter.Write(logString);
          // Flushing on every message keeps the file on disk current, which the size check in
          // RotateLogsIfNecessary relies on.
          logWriter.Flush();
          haveWritten = true;
        }
      }
    }

    /// <summary>
    /// Open the log file of the moverbase.
    /// </summary>
    private void StartLogging()
    {
      lock (LogLockObject)
      {
        // Don't start subsequent logging when we are already logging!
        if (logWriter != null) return;

        // Shouldn't complain if the directory already exists.
        try
        {
          // Only an IOException is ignored here; other failures, such as access denied, propagate
          // to Connect.
          Directory.CreateDirectory(LogDirectory);
        }
        catch (IOException)
        {
        }

        // Build the backup files.
        string extension = Path.GetExtension(LogFileName);
        string rootName = Path.GetFileNameWithoutExtension(LogFileName);
        // A backup count below 1 keeps no history: the previous log is deleted and logging starts
        // over.
        if (1 > LogFileBackups)
        {
          File.Delete(Path.Combine(LogDirectory, LogFileName));
        }
        else
        {
          // With 7 backups and the file "log_X.txt", this deletes log_X.6.txt. The loop then
          // renames .5 to .6 down to .0 to .1, and finally renames the current file to .0. That
          // keeps at most seven old files.
          File.Delete(Path.Combine(LogDirectory, rootName + "." + (LogFileBackups - 1).ToString(CultureInfo.InvariantCulture) + extension));

          // The loop walks downward so that each rename targets a name that was just freed.
          // Renaming upward would collide with an existing file.
          for (int i = LogFileBackups - 2; 0 <= i; --i)
          {
            string oldName = Path.Combine(LogDirectory, rootName + "." + i.ToString(CultureInfo.InvariantCulture) + extension);
            string newName = Path.Combine(LogDirectory, rootName + "." + (i + 1).ToString(CultureInfo.InvariantCulture) + extension);

            if (File.Exists(oldName)) File.Move(oldName, newName);
          }

          if (File.Exists(Path.Combine(LogDirectory, LogFileName))) File.Move(Path.Combine(LogDirectory, LogFileName), Path.Combine(LogDirectory, rootName + ".0" + extension));
        }

        // Open the file for appending.
        logWriter = File.AppendText(Path.Combine(LogDirectory, LogFileName));
        // The flag is cleared so that the rotation check skips a file that has not been written to
        // yet.
        haveWritten = false;
      }
    }

    /// <summary>
    /// Close the log file of the moverbase.
    /// </summary>
    private void StopLogging()
    {
      lock (LogLockObject)
      {
        if (logWriter != null)
        {
          logWriter.Close();
          logWriter = null;
        }
        // The flag is cleared even when no writer was open, so that nothing later triggers a size
        // check.
        haveWritten = false;
      }
    }

    /// <summary>
    /// Check to see if our log file has gotten too big, and start a new one instead if it has.
    /// </summary>

    public void RotateLogsIfNecessary()
    {
      /*
        if we have not written to the log since the last time we checked,
        don't both even checking the file size. 
    */
      if (!haveWritten)
        return;

      // ensure thread safety
      lock (logLockObject)
      {
        if (logWriter != null)
        {
          // A limit of zero or less turns off size-based rotation. The default is 10 MiB, or
          // 10,485,760 bytes.
          if (0 < LogFileSizeLimit)
          {
            if (logWriter.BaseStream.Length >= LogFileSizeLimit)
            {
              // Log, StopLogging and StartLogging each take LogLockObject again, which works
              // because the lock is re-entrant. The closing line of the old file and the opening
              // line of the new one are written inside the same lock.
              Log("Log file size limit exceeded; rotating log files.");
              StopLogging();
              StartLogging();
              Log("Continuing log file.");
            }
          }
        }
        // reset our flag
        haveWritten = false;
      }
    }

    /// <inheritdoc/>
    public virtual void Abort()
    {
      // This writes the field directly. Delay reads it through the AbortFlag property and clears
      // it there.
      abortFlag = true;
    }

    /// <inheritdoc/>
    public virtual void ManualStop()
    {
      ManualStopFlag = true;
    }

    /// <inheritdoc/>
    public virtual void Activity()
    {
    }

    /// <inheritdoc/>
    public virtual void ClearErrors()
    {
    }

    /// <inheritdoc/>
    public virtual void SetPowerState(string description, bool on)
    {
      throw new NotImplementedException(Resources.unimplemented);
    }

    /// <inheritdoc/>
    public virtual void CheckInputs(string description, uint mask, uint valueToMatch, bool mismatchIsRecoverable)
    {
      throw new NotImplementedException(Resources.unimplemented);
    }

    /// <inheritdoc/>
    public virtual void Delay(uint milliseconds)
    {
      // Keep track of how much time is elapsed
      Stopwatch delayTimer = new Stopwatch();
      delayTimer.Start();
      // A delay of 0 returns at once. Otherwise the delay can run up to one sleep past the
      // requested time.
      while (delayTimer.ElapsedMilliseconds < milliseconds)
      {
        // Sleep 25ms so we don't spin too fast
        Thread.Sleep(25);
        // Abort is only checked after each sleep, so it is noticed within about 25 ms. The flag is
        // cleared before the throw, so the next Delay does not halt because of this same abort.
        if (AbortFlag)
        {
          AbortFlag = false;
          throw new HaltException(Resources.HaltCommandReceived);
        }
        // Activity runs on every pass, roughly every 25 ms, as a hook for derived platforms.
        Activity();
      }
      delayTimer.Stop();
    }

    /// <inheritdoc/>
    public virtual void MoveSequence(Collection<MoveElement> elementList)
    {
      throw new NotImplementedException(Resources.unimplemented);
    }

    /// <inheritdoc/>
    public virtual void SetOutputs(string description, uint mask, uint value)
    {
      throw new NotImplementedException(Resources.unimplemented);
    }

    /// <inheritdoc/>
    protected virtual void AsynchError(MoverException e)
    {
      if (this.Mover != null)
      {
        this.Mover.AsynchError(e);
      }
    }

    /// <inheritdoc/>
    protected virtual int ErrorsInProgress
    {
      get
      {
        if (this.Mover != null)
        {
          return this.Mover.ErrorsInProgress;
        }
        return 0;
      }
    }

    #endregion IMotionPlatform Members

    #region Private Fields

    /// <summary>
    /// The named mutex that guarantees exclusive use of the platform.
    /// </summary>
    private Mutex platformMutex;

    /// <summary>
    /// The object used to control multi-threaded access.
    /// </summary>
    private object platformLock = new object();

    /// <summary>
    /// Use this object to lock the log file so that 2 threads can post to the
    /// log file in a safe manner.
    /// </summary>
    private object logLockObject = new object();

    /// <summary>
    /// Backs up the <see cref="Mover"/> property.
    /// </summary>
    private IMover mover;

    /// <summary>
    /// Backs up the <see cref="LogDirectory"/> property.
    /// </summary>
    private string logDirectory;

    /// <summary>
    /// Backs up the <see cref="LogFileName"/> property.
    /// </summary>
    private string logFileName;

    /// <summary>
    /// Backs up the <see cref="LogFileBackups"/> property.
    /// </summary>
    private int logFileBackups;

    /// <summary>
    /// Backs up the <see cref="LogFileSizeLimit"/> property.
    /// </summary>
    private int logFileSizeLimit;

    /// <summary>
    /// Holds the file open for writing log messages.
    /// </summary>
    private StreamWriter logWriter;

    /// <summary>
    /// The configuration of the robot.
    /// </summary>
    private PlatformConfiguration configuration;

    /// <summary>
    /// Backs up the <see cref="ToolTransform"/> property.
    /// </summary>
    private Transform toolTransform;

    /// <summary>
    /// A command formatter for formatting platform commands to pass to the platform.
    /// </summary>
    private CommandFormatter formatter;

    /// <summary>
    /// Backs up the <see cref="OffsetTransform"/> property.
    /// </summary>
    private Transform offsetTransform;

    /// <summary>
    /// Backs up the <see cref="GripperSettings"/> property.
    /// </summary>
    private GripperSettings gripperSettings;

    /// <summary>
    /// Backs up the <see cref="MotionSettings"/> property.
    /// </summary>
    private MotionSettings motionSettings;

    /// <summary>
    /// Backs up the <see cref="OperatorSafetyModeInEffect"/> property.
    /// </summary>
    private bool operatorSafetyModeInEffect;

    /// <summary>
    /// Backs up the <see cref="AbortFlag"/> property.
    /// </summary>
    private bool abortFlag;

    /// <summary>
    /// Backs up the <see cref="ManualStopFlag"/> property.
    /// </summary>
    private bool manualStopFlag;

    /// <summary>
    /// Flag indicating we've had a write attempt.
    /// </summary>
    private bool haveWritten;

    #endregion Private Fields

    #region Specified Constructor

    /// <summary>
    /// Initializes a new instance of the MotionPlatform class.
    /// </summary>
    /// <param name="fileName">the name of the file from which to load the platform configuration.</param>
    /// <param name="formatterObject">a command formatter object to use for formatting commands for a platform.</param>
    /// <param name="configurationObject">the configuration object to get configuration information from.</param>
    protected MotionPlatform(string fileName, CommandFormatter formatterObject, PlatformConfiguration configurationObject)
    {
      if (string.IsNullOrEmpty(fileName))
      {
        // An empty file name is rejected with the same exception as a null one.
        throw new ArgumentNullException("fileName");
      }

      if (null == formatterObject)
      {
        throw new ArgumentNullException("formatterObject");
      }

      formatter = formatterObject;

      if (null == configurationObject)
      {
        throw new ArgumentNullException("configurationObject");
      }

      // The serializer is built from the runtime type of configurationObject, so a derived
      // configuration class can be read from the file. The object is used only for its type, and
      // its own values are discarded.
      XmlSerializer xmlSerializer = new XmlSerializer(configurationObject.GetType());
      using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
      {
        configuration = (PlatformConfiguration)xmlSerializer.Deserialize(fs);
      }

      // Pick the default logging file path (local ProgramData directory).
      logDirectory = Paths.LocalMoverLogDirectory;

      // Filenames on disk will replace reserved chars with underscores.
      this.logFileName = this.configuration.Name;
      // Spaces, slashes, backslashes and colons become underscores. For example, the name "Arm
      // 1/A" gives the log file "log_Arm_1_A.txt".
      this.logFileName = this.logFileName.Replace(' ', '_');
      this.logFileName = this.logFileName.Replace('/', '_');
      this.logFileName = this.logFileName.Replace('\\', '_');
      this.logFileName = this.logFileName.Replace(':', '_');
      this.logFileName = "log_" + this.logFileName + ".txt";

      // Pick the default number of backup files to use.
      this.logFileBackups = DefaultLogFileBackups;

      // Pick a default maximum size before starting a new log file.
      this.logFileSizeLimit = DefaultLogFileSizeLimit;

      // Get our gripper settings from the configuration.
      gripperSettings = configuration.DefaultGripperSettings;

      // Get our speed/acceleration/jerk from the configuration.
      motionSettings = configuration.DefaultMotionSettings;

      // Get our default offset transform from the configuration.
      offsetTransform = configuration.DefaultOffsetTransform;

      // Get our default tool transform from the configuration.
      toolTransform = configuration.DefaultToolTransform;

      // Verify that all necessary configuration data was in the config file.
      if (null == configuration.Kinematics)
      {
        // The defaults above are copied before this check, but an exception here still fails
        // construction.
        throw new MotionPlatformException(Resources.kinematicsNotLoaded);
      }

      // SanityCheck runs last, after the Kinematics check, so it can rely on Kinematics being
      // present.
      configuration.SanityCheck();
    }

    #endregion Specified Constructor

    #region IDisposable Pattern

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources. 
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    /// <param name="disposing">
    /// true to release both managed and unmanaged resources;
    /// false to release only unmanaged resources.
    /// </param>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (platformMutex != null)
        {
          // Closing the mutex handle frees the platform name, so another instance can Connect to
          // it.
          platformMutex.Close();
          platformMutex = null;
        }

        StopLogging();
      }
    }

    #endregion IDisposable Pattern
  }
}
