/*
 * Event for Rapid mastership changes, tied to the MasterRapidChanged event ID through the shared
 * MastershipChangedEvent base.
 */
using DRAVEVIO.Robotics.Controllers.Internal;
using Adapters = DRAVEVIO.Robotics.Controllers.Internal.Adapters;
using DRAVEVIO.Robotics.Internal;


namespace DRAVEVIO.Robotics.Controllers.Internal
{
	internal class RapidMastershipChangedEvent : MastershipChangedEvent
	{
		public RapidMastershipChangedEvent(EventServer server)
			: base(server, Adapters.EventId.MasterRapidChanged)
		{
		}
	}
}
