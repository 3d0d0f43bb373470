using System;

namespace Brimerel.Automation.Motion.Framework.MotionData
{
    /// <summary>
    /// Reports an error in the motion database.
    /// </summary>
    [Serializable]
    public class DBException : Exception
    {
        /// <summary>Initializes a new instance of the <see cref="DBException"/> class.</summary>
        /// <param name="message">The message that describes the error.</param>
        public DBException(string message) : base(message)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="DBException"/> class.</summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="inner">The exception that is the cause of this one.</param>
        public DBException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// A section named in a request is not in the database.
    /// </summary>
    [Serializable]
    public class SectionNotFoundException : DBException
    {
        /// <summary>Initializes a new instance of the <see cref="SectionNotFoundException"/> class.</summary>
        /// <param name="message">The message that describes the error.</param>
        public SectionNotFoundException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// A section of that name is already in the database.
    /// </summary>
    [Serializable]
    public class SectionAlreadyExistsException : DBException
    {
        /// <summary>Initializes a new instance of the <see cref="SectionAlreadyExistsException"/> class.</summary>
        /// <param name="message">The message that describes the error.</param>
        public SectionAlreadyExistsException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// An item named in a request is not in the database.
    /// </summary>
    [Serializable]
    public class ItemNotFoundException : DBException
    {
        /// <summary>Initializes a new instance of the <see cref="ItemNotFoundException"/> class.</summary>
        /// <param name="message">The message that describes the error.</param>
        public ItemNotFoundException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// An item of that name is already in the database.
    /// </summary>
    [Serializable]
    public class ItemAlreadyExistsException : DBException
    {
        /// <summary>Initializes a new instance of the <see cref="ItemAlreadyExistsException"/> class.</summary>
        /// <param name="message">The message that describes the error.</param>
        public ItemAlreadyExistsException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// An item's data is not valid for the request.
    /// </summary>
    [Serializable]
    public class InvalidItemDataException : DBException
    {
        /// <summary>Initializes a new instance of the <see cref="InvalidItemDataException"/> class.</summary>
        /// <param name="message">The message that describes the error.</param>
        public InvalidItemDataException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// A section file does not follow the .loc format.
    /// </summary>
    [Serializable]
    public class InvalidSectionFileFormatException : DBException
    {
        /// <summary>Initializes a new instance of the <see cref="InvalidSectionFileFormatException"/> class.</summary>
        /// <param name="message">The message that describes the error.</param>
        public InvalidSectionFileFormatException(string message) : base(message)
        {
        }
    }
}
