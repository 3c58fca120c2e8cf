using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics {
    /// <summary>
    /// Exception class for mode rejections.
    /// </summary>
    [Serializable]
    [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
    public class ModeRejectException : GeneralException {

        /// <summary>
        /// Constructor.
        /// </summary>
        public ModeRejectException() { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Error message.</param>
        public ModeRejectException(string message) : base(message) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="innerException">Inner exception.</param>
        public ModeRejectException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        protected ModeRejectException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Serialization passes through to the base class; this class adds no fields of its own.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
        }
    }
}
