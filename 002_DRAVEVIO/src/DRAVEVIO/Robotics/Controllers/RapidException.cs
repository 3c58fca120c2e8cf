namespace DRAVEVIO.Robotics.Controllers
{
    using System;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    /// <summary>
    /// The exception that is thrown when a RAPID related action fails.
    /// </summary>
    [Serializable]
    [Obsolete("Use corresponding type in RapidDomain instead", true)]
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public class RapidException : BaseException
    {
        /// <summary>
        /// Initializes a new instance of the RapidException class.
        /// </summary>
        public RapidException()
        { }

        /// <summary>
        /// Initializes a new instance of the RapidException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public RapidException(String message)
            : base(message)
        { }

        /// <summary>
        /// Initializes a new instance of the RapidException class with a specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, 
        /// or a null reference (Nothing in Visual Basic) if no inner exception is specified.</param>
        public RapidException(String message, Exception innerException)
            : base(message, innerException)
        { }
        /// <summary>
        /// Initializes a new instance of the RapidException class with serialized data.
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        protected RapidException(SerializationInfo info, StreamingContext context) : base(info, context) { }

    }
}
