/*
 * Pairs the AutoConditionChanged event id with the controller adapter and argument types for an
 * event server.
 */
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.Virtual
{
	internal class AutoConditionChangedEvent : Event<Adapters.Controller, AutoConditionsChangedEventArgs>
	{
		public AutoConditionChangedEvent(EventServer server) : base (server, Adapters.EventId.AutoConditionChanged) { }
	}
}
