/*
 * Read-only data holders that RobRetainedMotion fills: a per-joint compact-gearbox flag, and for
 * each mechanical unit its type, collision model info and refeeding-power support. Each is set
 * only through an internal constructor.
 */
namespace RobotStudio.Services.RobApi.Retained {
	public class RobRetainedJointData {
		public bool IsCompactGearbox { get; }
		internal RobRetainedJointData(bool isCompactGearbox) {
			IsCompactGearbox = isCompactGearbox;
		}
	}

	public class RobRetainedMechUnit {
		public RobMechUnitType MechUnitType { get; }
		public RobCollisionModelInfo CollisionModelInfo { get; }
		public bool IsRefeedingPowerSupported { get; }
		internal RobRetainedMechUnit(RobMechUnitType mechUnitType, RobCollisionModelInfo collisionModelInfo, bool isRefeedingPowerSupported) {
			MechUnitType = mechUnitType;
			CollisionModelInfo = collisionModelInfo;
			IsRefeedingPowerSupported = isRefeedingPowerSupported;
		}
	}

}
