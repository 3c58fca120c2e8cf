/*
 * Abstract event type whose source is an Adapters.Controller and whose payload is
 * MastershipChangedEventArgs.
 */
using DRAVEVIO.Robotics.Controllers.Adapters;


namespace DRAVEVIO.Robotics.Controllers.Internal
{
    internal abstract class MastershipChangedEvent : Event<Adapters.Controller, MastershipChangedEventArgs>
    {
        /// <summary>
        /// Passes server and id unchanged to the base Event constructor.
        /// </summary>
        protected MastershipChangedEvent(EventServer server, Adapters.EventId id) 
			: base(server, id) 
		{
		}
	}
}
