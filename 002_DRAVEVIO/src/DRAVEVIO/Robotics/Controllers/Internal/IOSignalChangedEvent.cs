/*
 * Binds the controller's IOSignalChanged event id to the generic Event type, pairing adapter
 * IOSignal sources with the public SignalChangedEventArgs. All subscription behaviour comes from
 * that base class and the given event server.
 */
using DRAVEVIO.Robotics.Controllers.Internal;
using DRAVEVIO.Robotics.Internal;
using CapIOSignalChangedEventArgs=DRAVEVIO.Robotics.Controllers.IOSystemDomain.SignalChangedEventArgs;
using DRAVEVIO.Robotics.Controllers.Adapters;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using Adapters = DRAVEVIO.Robotics.Controllers.Adapters;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    internal class IOSignalChangedEvent : Event<DRAVEVIO.Robotics.Controllers.Adapters.IOSignal, CapIOSignalChangedEventArgs>
    {
        #region Constructor & Initialization

        public IOSignalChangedEvent(EventServer server)
            : base(server, Adapters.EventId.IOSignalChanged)
        {
        }

        #endregion
    }
}
