/*
 * Caches motion data for each mechanical unit on one controller connection. GetMechUnit stores one
 * task per unit name, compared case-insensitively, so all callers share a single lookup of type,
 * refeeding-power support and collision model info. A faulted task also stays cached. GetJointData
 * returns the joint gearbox data for a unit, and the dictionary is cached only after it is fully
 * read. If the connection is missing or disconnected, GetJointData returns null instead of a task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Retained {
	public class RobRetainedMotion {
		object _lock = new object();
		Dictionary<string, Task<RobRetainedMechUnit>> _mechUnits;
		Dictionary<string, Dictionary<int, RobRetainedJointData>> _mechUnitJoints;
		RobControllerConnection _conn;

		internal RobRetainedMotion(RobControllerConnection conn) {
			_conn = conn;
			_mechUnits = new Dictionary<string, Task<RobRetainedMechUnit>>(StringComparer.OrdinalIgnoreCase);
			_mechUnitJoints = new Dictionary<string, Dictionary<int, RobRetainedJointData>>();
		}

		public Task<RobRetainedMechUnit> GetMechUnit(string mechUnitName) {
			lock(_lock) {
				// The lock guards only the dictionary. The task is created inside the lock, but
				// its remaining awaits run after the lock is released.
				if(!_mechUnits.TryGetValue(mechUnitName, out Task<RobRetainedMechUnit> task)) {
					task = CreateMechUnit(mechUnitName);
					_mechUnits.Add(mechUnitName, task);
				}
				return task;
            }
        }

        /// <summary>
        /// The three lookups run one after another. If the type lookup fails, the whole task
        /// faults. The other two lookups fall back to false and to an uninitialized model.
        /// </summary>
        private async Task<RobRetainedMechUnit> CreateMechUnit(string mechUnitName) {
			RobMechUnitType mechUnitType = await _conn.Motion.GetMechUnitType(mechUnitName).ConfigureAwait(false);
			bool supportRefeedingPower = await SupportsRefeedingPower(_conn, mechUnitName).ConfigureAwait(false);
			RobCollisionModelInfo collisionModelInfo = await GetCollisionModelInfo(mechUnitName).ConfigureAwait(false);
			return new RobRetainedMechUnit(mechUnitType, collisionModelInfo, supportRefeedingPower);
		}

		public Task<Dictionary<int, RobRetainedJointData>> GetJointData(string mechUnitName) {
			lock(_lock) {
				if(_conn == null || ! _conn.IsConnected) {
					return null;
				}
				// Callers must check for a null task before awaiting it.
				return GetGearboxData(mechUnitName);
			}	
		}

		private async Task<Dictionary<int, RobRetainedJointData>> GetGearboxData(string mechUnitName) {
			if(_mechUnitJoints.TryGetValue(mechUnitName, out Dictionary<int, RobRetainedJointData> joints)) {
				return joints;
			}
			joints = new Dictionary<int, RobRetainedJointData>();
			try {
				// The unit's use_robot attribute names the ROBOT instance, whose attributes
				// use_joint_0 to use_joint_5 show which joints exist.
				string robotName = await _conn.Configuration.GetAttributeValue("MOC", "MECHANICAL_UNIT", mechUnitName, "use_robot", true).ConfigureAwait(false);
				var muData = await _conn.Motion.GetMechanicalUnitsData().ConfigureAwait(false);
				// driveModule is shifted up by one to build the SIS joint name, so drive module 0
				// and joint 2 give "r1_sis_joint_2".
				int driveModuleNo = muData.FirstOrDefault(d => d.name == mechUnitName).driveModule + 1;
				for (int i = 0; i < 6; i++) {
					string useJoint = await _conn.Configuration.TryGetAttributeValue("MOC", "ROBOT", robotName, "use_joint_" + i, true).ConfigureAwait(false);
					if (String.IsNullOrEmpty(useJoint))
						continue;
					string sisJointName = string.Format("r{0}_sis_joint_{1}", driveModuleNo, i);
					double power_loss = await _conn.Configuration.GetAttributeValue<double>("MOC", "SIS_JOINT_INFO", sisJointName, "gear_power_loss_average_40c", true).ConfigureAwait(false);
					// A nonzero gear_power_loss_average_40c marks the joint as having a compact
					// gearbox.
					bool is_compact_gearbox = (power_loss != 0.0d);
					joints.Add(i, new RobRetainedJointData(is_compact_gearbox));
				}
				// The dictionary is cached only after all six joint slots are read. An exception
				// leaves it uncached, and the joints read so far are still returned.
				_mechUnitJoints.Add(mechUnitName, joints);
			}
			catch {
				// RW5.06 and 5.07 does not have the new unit manager accseible without the dualarm option - return empty list
			}
			return joints;
		}

		private async Task<bool> SupportsRefeedingPower(RobControllerConnection conn, string mechUnitName) {
			if (conn == null || !conn.IsConnected)
				return false;
			// Controllers that fail CheckVersion(7, 10, 0) always report false.
			if (!conn.CheckVersion(7, 10, 0))
				return false;
			int rectifierType = 0; // RW 7.10+
			try {
				string robotName = await conn.Configuration.TryGetAttributeValue("MOC", "MECHANICAL_UNIT", mechUnitName, "use_robot", true).ConfigureAwait(false);
				string jointName = await conn.Configuration.TryGetAttributeValue("MOC", "ROBOT", robotName, "use_joint_0", true).ConfigureAwait(false); // All joints (except track?) should share the same rectifier
				string driveName = await conn.Configuration.TryGetAttributeValue("MOC", "JOINT", jointName, "use_drive_system", true).ConfigureAwait(false);
				string dcLinkName = await conn.Configuration.TryGetAttributeValue("MOC", "DRIVE_SYSTEM", driveName, "use_dc_link", true).ConfigureAwait(false);
				// Follows the chain from mechanical unit to robot, joint 0, drive system and DC
				// link. Any failure leaves rectifierType at 0, which gives false.
				rectifierType = await conn.Configuration.TryGetAttributeValue<int>("MOC", "DC_LINK", dcLinkName, "rectifier_variant_type", 0, true).ConfigureAwait(false); // 0 - Basic, 1 - BackToBack
			}
			catch { }
			return (rectifierType == 1); // BackToBack
		}

		private async Task<RobCollisionModelInfo> GetCollisionModelInfo(string mechUnitName) {
			// On older controllers, or when the call fails, the result is a placeholder with a
			// null ModelName and Initialized set to false.
			if (_conn.CheckVersion(7, 10, 0)) {
				try {
					return await _conn.Motion.GetCollisionModelInfo(mechUnitName).ConfigureAwait(false);
				}
				catch {
					// Normal for now to get exception
				}
			}
			return new RobCollisionModelInfo() {
				ModelName = null,
				Initialized = false
			};
		}
	}
}
