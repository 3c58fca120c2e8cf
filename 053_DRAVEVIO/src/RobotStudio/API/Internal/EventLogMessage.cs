/*
 * Wraps a retained controller event log message as an application log message in the "EventLog"
 * category. It keeps the controller's system id and the underlying message so the entry can be
 * tied back to its controller.
 */
using System;
using DRAVEVIO.Robotics.RobotStudio;
using DRAVEVIO.Robotics.RobotStudio.Controllers;
using RobotStudio.Services.RobApi;
using RobotStudio.Services.RobApi.Retained;

namespace RobotStudio.API.Internal
{
    [CLSCompliant(false)]
    public class EventLogMessage : LogMessage
    {
        public Guid CtrlId;
        public RobEventLogMessage Msg;

        /// <summary>
        /// The text reads "name: id - title". Error and Warning types map to the matching severity;
        /// every other type becomes Information.
        /// </summary>
        public EventLogMessage(string ctrlName, Guid systemId, RobRetainedEventLogMessage msg)
            : base(string.Format("{0}: {1} - {2}", ctrlName, msg.Id, msg.Title), "EventLog",
            msg.Message.Type == RobEventLogMessageType.Error ? LogMessageSeverity.Error :
            (msg.Message.Type == RobEventLogMessageType.Warning ? LogMessageSeverity.Warning : LogMessageSeverity.Information))
        {
            CtrlId = systemId;
            Msg = msg.Message;
        }

        public EventLogMessage(ControllerObjectReference ctrl, RobRetainedEventLogMessage msg)
            : this(ctrl.ToString(), ctrl.SystemId, msg)
        { }

        /// <summary>
        /// Activation is offered only while a controller with the stored system id is still
        /// registered with the controller manager.
        /// </summary>
        public override bool CanActivate
        {
            get
            {
                return ControllerManager.ControllerReferences[CtrlId] != null;
            }
        }
    }
}
