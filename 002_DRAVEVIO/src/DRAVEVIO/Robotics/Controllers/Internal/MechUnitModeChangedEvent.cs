/*
 * Event for mechanical unit mode changes, typed on the motion-system adapter and carrying
 * MechUnitModeChangedEventArgs under the MechUnitModeChanged ID.
 */
using Adapters = DRAVEVIO.Robotics.Controllers.Internal.Adapters;
using DRAVEVIO.Robotics.Controllers.MotionDomain;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	internal class MechUnitModeChangedEvent : Event<Adapters.MotionSystem, MechUnitModeChangedEventArgs>
	{
		public MechUnitModeChangedEvent(EventServer server)
			: base(server, Adapters.EventId.MechUnitModeChanged)
		{
		}
	}
}
