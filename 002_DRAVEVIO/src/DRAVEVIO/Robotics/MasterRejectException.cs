using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics {
    /// <summary>
    /// Exception class for master rejections.
    /// </summary>
    [Serializable]
    [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
    public class MasterRejectException : GeneralException {

        /// <summary>
        /// Constructor.
        /// </summary>
        public MasterRejectException() { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Error message.</param>
        public MasterRejectException(string message) : base(message) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="innerException">Inner exception.</param>
        public MasterRejectException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        protected MasterRejectException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Serialization passes through to the base class; this class adds no fields of its own.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            base.GetObjectData(info, context);
        }
    }
}
