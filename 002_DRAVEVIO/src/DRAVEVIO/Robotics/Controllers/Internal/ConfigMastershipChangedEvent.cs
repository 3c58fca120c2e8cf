/*
 * Event for configuration mastership changes, tied to the MasterCfgChanged event ID through the
 * shared MastershipChangedEvent base.
 */
using DRAVEVIO.Robotics.Controllers.Internal;
using Adapters = DRAVEVIO.Robotics.Controllers.Internal.Adapters;
using DRAVEVIO.Robotics.Internal;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	internal class ConfigMastershipChangedEvent : MastershipChangedEvent
	{
		public ConfigMastershipChangedEvent(EventServer server)
			: base(server, Adapters.EventId.MasterCfgChanged)
		{
		}
	}
}
