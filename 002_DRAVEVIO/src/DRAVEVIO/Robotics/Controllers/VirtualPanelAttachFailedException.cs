/*
 * Thrown by VirtualPanel.Attach when the controller is not virtual; it adds nothing to
 * BaseException beyond the usual constructors. The protected constructor and GetObjectData let it
 * be serialized, and the parameterless constructor uses an empty message.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace DRAVEVIO.Robotics.Controllers
{
    [Serializable]
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public class VirtualPanelAttachFailedException : BaseException
    {
        #region Constructors

        public VirtualPanelAttachFailedException() : base(string.Empty)
        {
        }

        public VirtualPanelAttachFailedException(string message) : base(message)
        {
        }

        public VirtualPanelAttachFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected VirtualPanelAttachFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        #endregion
    }
}
