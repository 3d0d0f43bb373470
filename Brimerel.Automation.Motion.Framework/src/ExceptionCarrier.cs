using System;
using System.Reflection;

namespace Brimerel.Automation.Motion.Framework
{
    /// <summary>
    /// Carries an exception through XML serialization: its type, its message and its inner
    /// exception. <see cref="GetException"/> rebuilds an exception of the carried type.
    /// </summary>
    public class ExceptionCarrier
    {
        /// <summary>The assembly-qualified name of the exception type.</summary>
        public string TypeName;

        /// <summary>The message of the exception.</summary>
        public string Message;

        /// <summary>The carrier of the inner exception, or null.</summary>
        public ExceptionCarrier Inner;

        /// <summary>Initializes an empty instance, as XmlSerializer needs.</summary>
        public ExceptionCarrier()
        {
        }

        /// <summary>Initializes an instance that carries the given exception.</summary>
        /// <param name="exception">The exception to carry.</param>
        public ExceptionCarrier(Exception exception)
        {
            TypeName = exception.GetType().AssemblyQualifiedName;
            Message = exception.Message;
            if (exception.InnerException != null)
            {
                Inner = new ExceptionCarrier(exception.InnerException);
            }
        }

        /// <summary>
        /// Rebuilds the carried exception with its type, message and inner exception. A type that
        /// cannot be found or built gives a plain <see cref="Exception"/>.
        /// </summary>
        /// <returns>The rebuilt exception.</returns>
        public Exception GetException()
        {
            Exception inner = Inner == null ? null : Inner.GetException();
            Type type = string.IsNullOrEmpty(TypeName) ? null : Type.GetType(TypeName, false);
            if (type != null && typeof(Exception).IsAssignableFrom(type))
            {
                ConstructorInfo withInner = type.GetConstructor(new Type[] { typeof(string), typeof(Exception) });
                if (withInner != null)
                {
                    return (Exception)withInner.Invoke(new object[] { Message, inner });
                }

                ConstructorInfo withMessage = type.GetConstructor(new Type[] { typeof(string) });
                if (withMessage != null)
                {
                    return (Exception)withMessage.Invoke(new object[] { Message });
                }
            }

            return new Exception(Message, inner);
        }

        /// <summary>Indicates whether obj carries an exception of the same type and message.</summary>
        /// <param name="obj">The object to compare.</param>
        /// <returns>True if type and message are equal.</returns>
        public override bool Equals(object obj)
        {
            ExceptionCarrier other = obj as ExceptionCarrier;
            return other != null && other.TypeName == TypeName && other.Message == Message;
        }

        /// <summary>Returns a hash code of type and message.</summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            return (TypeName == null ? 0 : TypeName.GetHashCode()) ^ (Message == null ? 0 : Message.GetHashCode());
        }
    }
}
