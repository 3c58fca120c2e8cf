using System;
using System.Runtime.Serialization;
using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics {

    /// <summary>
    /// Used by ExceptionManager for the broad controller code ranges that have no more specific
    /// type.
    /// </summary>
    [Serializable]
    public class GenericControllerException : GeneralException {
        /// <summary>
        /// Constructor.
        /// </summary>
        public GenericControllerException() { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Error message.</param>
        public GenericControllerException(string message) : base(message) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="innerException">Inner exception.</param>
        public GenericControllerException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        protected GenericControllerException(SerializationInfo info, StreamingContext context)
            : base(info, context) {
        }
	}
}
