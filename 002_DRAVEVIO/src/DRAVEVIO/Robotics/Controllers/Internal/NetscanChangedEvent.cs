/*
 * Network scan change event carrying NetworkWatcherEventArgs; it passes a null event server to the
 * base.
 */
using Adapters = DRAVEVIO.Robotics.Controllers.Internal.Adapters;
using DRAVEVIO.Robotics.Controllers.Discovery;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	internal class NetscanChangedEvent : Event<Adapters.Netscan, NetworkWatcherEventArgs>
	{
		public NetscanChangedEvent()
			: base(null, Adapters.EventId.NetscanChanged)
		{
		}
	}
}
