/*
 * Holds the controller's list of mechanical units and tracks which one the jogging adapter reports
 * as active. Units and ActiveMech load the list from the motion-system adapter on first use. On
 * later reads they look up the active unit again by the jogging adapter's name. Losing the
 * connection drops both caches, so the next read reloads them. The jogging and motion adapters are
 * created from the controller URL in the constructor and disposed in Dispose.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers.Internal.DAL.Configurations;
using DRAVEVIO.Robotics.Controllers.Internal;
using Adapters = DRAVEVIO.Robotics.Controllers.Internal.Adapters;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	internal class MotionSystem : ControllerBoundObject, IUrlBoundObject
	{
		#region Fields

		private volatile MechUnit _active;
		private Adapters.Jogging _jogging;
		private Adapters.MotionSystem _motion;
		private Url _motionSystemUrl;
		private volatile MechUnit[] _units;
		#endregion

		#region Construction

		public MotionSystem(Controller ctrl)
			: base(ctrl)
		{
			_motionSystemUrl = Controller.Url;
			_jogging = new Adapters.Jogging(_motionSystemUrl);
			_motion = new Adapters.MotionSystem(_motionSystemUrl);
		}

		#endregion

		#region Properties

		public MechUnit ActiveMech
		{
			get
			{
				if (_active == null)
				{
					// Loads units if none are held; otherwise refreshes from the jogging adapter,
					// so each read may query the controller.
					LoadUnits();
				}
				else
				{
					UpdateActive();
				}
				return _active;
			}
		}

		public MechUnit[] Units
		{
			get
			{
				if (_units == null)
				{
					LoadUnits();
				}
				else
				{
					UpdateActive();
				}
				return _units;
			}
		}

		public int SpeedRatio
		{
			get
			{
				return Controller.AdapterCache.ControllerAdapter.SpeedRatio;
			}
			set
			{
				Controller.AdapterCache.ControllerAdapter.SpeedRatio = value;
			}
		}

		public Url Url
		{
			get
			{
				return _motionSystemUrl;
			}
		}

		#endregion

		#region Methods
		/// <summary>
		/// Release resources.
		/// </summary>
		public override void Dispose()
		{
			if (_jogging != null)
				_jogging.Dispose();
			if (_motion != null)
				_motion.Dispose();
			base.Dispose();
		}

		public void SetActiveMech(MechUnit mech)
		{
			// Only the name is compared; with no active unit loaded yet, the given unit becomes active.
			if (_active == null || _active.Name != mech.Name)
			{
				_jogging.ActiveMechUnit = mech.Name;
				_active = mech;
			}
		}

		public override void HandleConnectionChanged(bool connected)
		{
			base.HandleConnectionChanged(connected);
			if (!connected)
			{
				// Clearing both fields makes the next Units or ActiveMech read reload from the
				// controller.
				_active = null;
				_units = null;
			}
		}
		#endregion

		#region Utility
		private void CreateUnits(List<Adapters.MechUnitInfo4> units)
		{
			MechUnit[] mechUnits = new MechUnit[units.Count];
			for (int i = 0; i < units.Count; i++)
			{
				mechUnits[i] = new MechUnit(this, units[i].Name, units[i].Activated, units[i].DriveModule);
			}
			_units = mechUnits;
		}

		private void LoadUnits()
		{
			if (_units == null)
			{
				lock (this)
				{
					List<Adapters.MechUnitInfo4> mechunits = null;
					// The newer unit query is used from 5.10 upward: 5.9 uses GetMechUnitsOld,
					// while 5.10 and 6.0 use GetMechUnits.
					if (Controller.Info.Version.Major == 5 && Controller.Info.Version.Minor > 9 || Controller.Info.Version.Major > 5)
					{
						mechunits = _motion.GetMechUnits();
					}

					else
					{
						mechunits = _motion.GetMechUnitsOld();
					}
					CreateUnits(mechunits);
					// Runs after CreateUnits has assigned _units, since UpdateActive iterates it.
					UpdateActive();
				}
			}
		}

		private void UpdateActive()
		{
			string name = _jogging.ActiveMechUnit;
			// If no unit matches the jogging name, _active keeps its previous value, which may be
			// null.
			foreach (MechUnit unit in _units)
			{
				if (unit.Name == name)
				{
					_active = unit;
					// Activate calls back into SetActiveMech; as _active already holds this unit,
					// the names match and the jogging adapter is not written again.
					_active.Activate();
					return;
				}
			}
		}
		#endregion
		public uint Subscribe(Adapters.EventId eventID, object sender, EventHandler handler)
		{
			return _motion.Subscribe(eventID, sender, handler);
		}

		public void Unsubscribe(uint cookie)
		{
			_motion.Unsubscribe(cookie);
		}
	}
}
