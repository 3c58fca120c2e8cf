/*
 * Binds each of three controller event ids to its event-args type on the adapter-level controller.
 * Each constructor just passes the EventServer and its fixed EventId to the generic Event base,
 * which does all the work.
 */
using DRAVEVIO.Robotics.Controllers.Internal.Adapters;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /**
     * <code>Event</code> subtype for <code>ConnectionChanged</code> events.
     */
    internal class ConnectionChangedEvent : Event<DRAVEVIO.Robotics.Controllers.Internal.Adapters.Controller,
		ConnectionChangedEventArgs>
    {
        public ConnectionChangedEvent(EventServer server)
            : base(server, EventId.ConnectionChanged)
        {
        }
    }

    /**
     * <code>Event</code> subtype for <code>OperationalModeChanged</code>
     * events.
     */
    internal class OperatingModeChangedEvent : Event<DRAVEVIO.Robotics.Controllers.Internal.Adapters.Controller,
		OperatingModeChangeEventArgs>
    {
        public OperatingModeChangedEvent(EventServer server)
            : base(server, EventId.OperatingModeChanged)
        {
        }
    }

    /**
     * <code>Event</code> subtype for <code>StateChanged</code> events.
     */
    internal class StateChangedEvent : Event<DRAVEVIO.Robotics.Controllers.Internal.Adapters.Controller,
		StateChangedEventArgs>
    {
        public StateChangedEvent(EventServer server)
            : base(server, EventId.StateChanged)
        {
        }
    }
}
