/*
 * Declares the message-written event, sent by an adapter event log with MessageWrittenEventArgs,
 * registered on the given server.
 */
using DRAVEVIO.Robotics.Controllers.EventLogDomain;
using Adapters = DRAVEVIO.Robotics.Controllers.EventLogDomain.Adapters;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    internal class EventLogMessageWrittenEvent : Event<Adapters.EventLog, MessageWrittenEventArgs>
    {
        public EventLogMessageWrittenEvent(EventServer server) : base(server, Adapters.EventId.EventLogMessageWritten)
        {
        }
    }
}
