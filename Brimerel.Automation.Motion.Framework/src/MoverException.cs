using System;

namespace Brimerel.Automation.Motion.Framework
{
	/// <summary>
	/// The base of the errors a mover reports. Two mover exceptions are equal when they have the
	/// same type and message, so a repeated report of one error can be recognised.
	/// </summary>
	[Serializable]
	public class MoverException : Exception
	{
		/// <summary>
		/// Initializes a new instance of MoverException.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public MoverException(string message) : base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of MoverException.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="inner">The exception that is the cause of the current exception.</param>
		public MoverException(string message, Exception inner) : base(message, inner)
		{
		}

		/// <summary>
		/// Indicates whether obj is an exception of the same type with the same message.
		/// </summary>
		/// <param name="obj">The object to compare.</param>
		/// <returns>True if type and message are equal.</returns>
		public override bool Equals(object obj)
		{
			return obj != null && obj.GetType() == GetType() && ((Exception)obj).Message == Message;
		}

		/// <summary>
		/// Returns a hash code of type and message.
		/// </summary>
		/// <returns>The hash code.</returns>
		public override int GetHashCode()
		{
			return GetType().GetHashCode() ^ (Message == null ? 0 : Message.GetHashCode());
		}
	}

	/// <summary>The mover is not in a state that allows the request.</summary>
	[Serializable]
	public class NotReadyException : MoverException
	{
		/// <summary>Initializes a new instance of NotReadyException.</summary>
		public NotReadyException(string message) : base(message) { }

		/// <summary>Initializes a new instance of NotReadyException.</summary>
		public NotReadyException(string message, Exception inner) : base(message, inner) { }
	}

	/// <summary>Motion was stopped by a halt request.</summary>
	[Serializable]
	public class HaltException : MoverException
	{
		/// <summary>Initializes a new instance of HaltException.</summary>
		public HaltException(string message) : base(message) { }

		/// <summary>Initializes a new instance of HaltException.</summary>
		public HaltException(string message, Exception inner) : base(message, inner) { }
	}

	/// <summary>The motion platform failed.</summary>
	[Serializable]
	public class MotionPlatformException : MoverException
	{
		/// <summary>Initializes a new instance of MotionPlatformException.</summary>
		public MotionPlatformException(string message) : base(message) { }

		/// <summary>Initializes a new instance of MotionPlatformException.</summary>
		public MotionPlatformException(string message, Exception inner) : base(message, inner) { }
	}

	/// <summary>The motion platform is already in use.</summary>
	[Serializable]
	public class PlatformInUseException : MoverException
	{
		/// <summary>Initializes a new instance of PlatformInUseException.</summary>
		public PlatformInUseException(string message) : base(message) { }

		/// <summary>Initializes a new instance of PlatformInUseException.</summary>
		public PlatformInUseException(string message, Exception inner) : base(message, inner) { }
	}

	/// <summary>A motion failed.</summary>
	[Serializable]
	public class MotionException : MoverException
	{
		/// <summary>Initializes a new instance of MotionException.</summary>
		public MotionException(string message) : base(message) { }

		/// <summary>Initializes a new instance of MotionException.</summary>
		public MotionException(string message, Exception inner) : base(message, inner) { }
	}

	/// <summary>The hardware reported a fault.</summary>
	[Serializable]
	public class HardwareException : MoverException
	{
		/// <summary>Initializes a new instance of HardwareException.</summary>
		public HardwareException(string message) : base(message) { }

		/// <summary>Initializes a new instance of HardwareException.</summary>
		public HardwareException(string message, Exception inner) : base(message, inner) { }
	}

	/// <summary>No path could be planned.</summary>
	[Serializable]
	public class PlannerException : MoverException
	{
		/// <summary>Initializes a new instance of PlannerException.</summary>
		public PlannerException(string message) : base(message) { }

		/// <summary>Initializes a new instance of PlannerException.</summary>
		public PlannerException(string message, Exception inner) : base(message, inner) { }
	}

	/// <summary>The mover is too far from any known location to plan a path.</summary>
	[Serializable]
	public class TooFarAwayException : PlannerException
	{
		/// <summary>Initializes a new instance of TooFarAwayException.</summary>
		public TooFarAwayException(string message) : base(message) { }

		/// <summary>Initializes a new instance of TooFarAwayException.</summary>
		public TooFarAwayException(string message, Exception inner) : base(message, inner) { }
	}

	/// <summary>A position cannot be converted between coordinate systems.</summary>
	[Serializable]
	public class KinematicsException : MoverException
	{
		/// <summary>Initializes a new instance of KinematicsException.</summary>
		public KinematicsException(string message) : base(message) { }

		/// <summary>Initializes a new instance of KinematicsException.</summary>
		public KinematicsException(string message, Exception inner) : base(message, inner) { }
	}

	/// <summary>A command cannot be carried out.</summary>
	[Serializable]
	public class CommandException : MoverException
	{
		/// <summary>Initializes a new instance of CommandException.</summary>
		public CommandException(string message) : base(message) { }

		/// <summary>Initializes a new instance of CommandException.</summary>
		public CommandException(string message, Exception inner) : base(message, inner) { }
	}

	/// <summary>No object is in the gripper where one was expected.</summary>
	[Serializable]
	public class MissingObjectInGripperException : MoverException
	{
		/// <summary>Initializes a new instance of MissingObjectInGripperException.</summary>
		public MissingObjectInGripperException(string message) : base(message) { }

		/// <summary>Initializes a new instance of MissingObjectInGripperException.</summary>
		public MissingObjectInGripperException(string message, Exception inner) : base(message, inner) { }
	}

	/// <summary>An object is in the gripper where none was expected.</summary>
	[Serializable]
	public class UnexpectedObjectInGripperException : MoverException
	{
		/// <summary>Initializes a new instance of UnexpectedObjectInGripperException.</summary>
		public UnexpectedObjectInGripperException(string message) : base(message) { }

		/// <summary>Initializes a new instance of UnexpectedObjectInGripperException.</summary>
		public UnexpectedObjectInGripperException(string message, Exception inner) : base(message, inner) { }
	}
}
