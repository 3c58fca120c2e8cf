/*
 * States stored as AlarmStateId in history; SignalValueMissing is implicitly -2, and history
 * queries compare states against Normal.
 */
namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Model
{
	public enum AlarmState
	{
		TitleMissing = -3,
		SignalValueMissing,
		SignalMissing = -1,
		Unkown = 0,
		Normal = 1,
		Unacknowledged = 2,
		Acknowledge = 3,
		ReturnUnacknowledged = 4,
		LatchUnacknowledged = 5,
		LatchAcknowledge = 6,
		Shelved = 7,
		SuppressedByDesign = 8,
		OutOfService = 9
	}
}
