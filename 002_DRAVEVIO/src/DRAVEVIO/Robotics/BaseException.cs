using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics
{
    /// <summary>
    /// Base class of all exceptions.
    /// </summary>
    /// <remarks>
    /// This class defines the interface for extended information about the exception.
    /// </remarks>
    [Serializable]
    [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
    public abstract class BaseException : System.Exception
    {
        /// <summary>
        /// Initializes a new instance of the BaseException class
        /// </summary>
        protected internal BaseException()
            : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the BaseException class with the given message
        /// </summary>
        /// <param name="message">The error message</param>
        protected BaseException(String message)
            : this(message, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the BaseException class with the given message and exception
        /// </summary>
        /// <param name="message">The message</param>
        /// <param name="exception">The inner exception</param>
        protected BaseException(String message, Exception exception)
            : base(message, exception)
        {
        }


        /// <summary>
        /// Initializes a new instance of the BaseException class from the specified SerializationInfo and StreamingContext
        /// </summary>
        /// <param name="info">The SerializationInfo</param>
        /// <param name="context">The StreamingContext</param>
        protected BaseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Gets and sets extended error information.
        /// </summary>
        [Obsolete("No longer supported")]
        public virtual string ExtendedErrorInformation
        {
            // Obsolete and kept only for compatibility. Get always returns an empty string, and
            // set ignores its value.
            get { return string.Empty; }
            set { }
        }

        /// <summary>
        /// Writes the state to the specified SerializationInfo and StreamingContext
        /// </summary>
        /// <param name="info">The SerializationInfo</param>
        /// <param name="context">The StreamingContext</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
