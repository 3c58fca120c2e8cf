/*
 * Binds the logical-and-physical-state event ID to IOUnit adapter sources, delivering
 * UnitStateChangedEventArgs.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using DRAVEVIO.Robotics.Controllers.IOSystemDomain;

    internal class IOUnitStateChangedEvent : Event<Adapters.IOUnit, UnitStateChangedEventArgs>
    {
        public IOUnitStateChangedEvent(EventServer server) : base(server, Adapters.EventId.LogicalAndPhysicalState)
        {
        }
    }
}
