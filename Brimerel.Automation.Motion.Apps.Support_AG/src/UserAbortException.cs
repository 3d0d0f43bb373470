/*
 * Signals that work stopped because a user chose to abort. All four constructors pass their
 * arguments to Exception, and the protected one rebuilds the exception from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace Brimerel.Automation.Motion.Apps.Support_AG
{
    /// <summary>
    /// Exception for user-initiated abort. Not necessarily an error.
    /// </summary>
    [Serializable]
    public class UserAbortException : Exception
    {
        public UserAbortException()
        {
        }

        public UserAbortException(string message)
            : base(message)
        {
        }

        public UserAbortException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected UserAbortException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
