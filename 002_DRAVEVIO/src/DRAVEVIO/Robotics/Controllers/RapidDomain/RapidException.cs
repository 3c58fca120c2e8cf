using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{

	/// <summary>
	/// Describes an exception that occurred during an access to a rapid program.
	/// </summary>
	/// <remarks>
	/// Specific rapid exceptions (e.g. <see cref="RapidDataFormatException" />) derives from this exception.
	/// </remarks>
	[Serializable]
	[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
	public class RapidException : BaseException
	{
        #region Constructors

        /// <summary>
		/// Initializes a new instance of the <see cref="RapidException"/> class.
		/// </summary>
		public RapidException()
		{ }

		/// <summary>
        /// Initializes a new instance of the <see cref="RapidException"/> class with a specified error message.
		/// </summary>
		/// <param name="message">A string that describes the error.</param>
		public RapidException(string message)
            : base(message)
		{}

        /// <summary>
        /// Initializes a new instance of the <see cref="RapidException"/> class with a specified error message and a reference to the inner exception.
        /// </summary>
        /// <param name="message">A <see cref="String" /> that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of this exception.</param>
        public RapidException(string message, Exception innerException)
            : base (message, innerException)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RapidException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        /// <exception cref="ArgumentNullException">The info parameter is null.</exception>
        /// <exception cref="SerializationException">The class name is null or ClassType.FullName is 0.</exception>
        protected RapidException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        #endregion
  	}//RapidException
}
