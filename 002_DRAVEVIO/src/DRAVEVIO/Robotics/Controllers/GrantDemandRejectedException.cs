namespace DRAVEVIO.Robotics.Controllers
{
    using System;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    /// <summary>
    /// The exception that is thrown when the executing code doesn't possess appropriate grants
    /// to perform the requested action.
    /// </summary>
    [Serializable]
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public class GrantDemandRejectedException : BaseException
    {
        /// <summary>
        /// Initializes a new instance of the GrantDemandRejectedException class.
        /// </summary>
        public GrantDemandRejectedException()
        { }

        /// <summary>
        /// Initializes a new instance of the GrantDemandRejectedException class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public GrantDemandRejectedException(String message)
            : base(message)
        { }

        /// <summary>
        /// Initializes a new instance of the GrantDemandRejectedException class with a specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, 
        /// or a null reference (Nothing in Visual Basic) if no inner exception is specified.</param>
        public GrantDemandRejectedException(String message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Initializes a new instance of the GrantDemandRejectedException class with serialized data.
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        protected GrantDemandRejectedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
