/*
 * Binds the IO unit state-bit-changed event ID to IOUnit adapter sources, delivering
 * UnitSignalChangedEventArgs.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using DRAVEVIO.Robotics.Controllers.IOSystemDomain;

    internal class IOUnitSignalChangedEvent : Event<Adapters.IOUnit, UnitSignalChangedEventArgs>
    {
        public IOUnitSignalChangedEvent(EventServer server) : base(server, Adapters.EventId.IOUnitStateBitChanged)
        {
        }
    }
}
