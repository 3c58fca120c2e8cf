/*
 * A serializable exception raised when a controller search ends without a match; its constructors
 * only forward to BaseException, and GetObjectData adds no fields of its own.
 */
namespace DRAVEVIO.Robotics.Controllers.Discovery
{
    using System;
    using System.Runtime.Serialization;
    using System.Security.Permissions;

    [Serializable, SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
    public class ControllerNotFoundException : BaseException
    {
        public ControllerNotFoundException()
        {
        }

        public ControllerNotFoundException(string message) : base(message)
        {
        }

        public ControllerNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data.
        /// </summary>
        protected ControllerNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
