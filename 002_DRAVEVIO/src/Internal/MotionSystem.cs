/*
 * Gives access to the controller's mechanical units and the unit selected for jogging, through a
 * jogging adapter and a motion system adapter bound to the controller URL. The unit list is loaded
 * lazily on first access. After that, each access re-reads the jogging adapter's active unit name,
 * and a disconnect drops both cached values so the next access reloads them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using DRAVEVIO.Robotics.Controllers.MotionDomain;

using DRAVEVIO.Robotics.Controllers;

using Adapters = DRAVEVIO.Robotics.Controllers.Adapters;

namespace Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	class MotionSystem : ControllerBoundObject, IUrlBoundObject
	{
		public MotionSystem(ControllerInternal ctrl) : base(ctrl)
		{
			_motionSystemUrl = Controller.Url;

			_jogging = new Adapters.Jogging(_motionSystemUrl);

			_motion = new Adapters.MotionSystem(_motionSystemUrl);
		}

		/// <summary>
		/// After the first load, every read asks the jogging adapter for its active unit name and
		/// matches it against the cached units; if no name matches, the previous value stays.
		/// </summary>
		public MechUnit ActiveMech
		{
			get
			{
				if(_active == null)
				{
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
				if(_units == null)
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

		public Int32 SpeedRatio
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

		/// <summary>
		/// Disposes the jogging adapter, then the motion adapter, then the base object.
		/// </summary>
		public override void Dispose()
		{
			IDisposable idisposable = _jogging;
			if(idisposable != null)
			{
				idisposable.Dispose();
			}
			idisposable = _motion;
			if(idisposable != null)
			{
				idisposable.Dispose();
			}

			base.Dispose();
		}

		public void SetActiveMech(MechUnit mech)
		{
			// Jogging is switched when no active unit is loaded yet or when the name differs.
			if(_active == null || _active.Name != mech.Name)
			{
				_jogging.ActiveMechUnit = mech.Name;
				_active = mech;
			}
			else { }
		}

		public override void HandleConnectionChanged(Boolean connected)
		{
			base.HandleConnectionChanged(connected);

			if(connected == false)
			{
				_active = null;
				_units = null;
			}
			else { }
		}

		/// <summary>
		/// Wraps each adapter entry in a MechUnit with its name, activation flag and drive module,
		/// keeping adapter order.
		/// </summary>
		private void CreateUnits(List<Adapters.MechUnitInfo4> units)
		{
			MechUnit[] result = new MechUnit[units.Count];

			for(Int32 i = 0; i < units.Count; ++i)
			{
				result[i] = new MechUnit(this, units[i].Name, units[i].Activated, units[i].DriveModule);
			}

			_units = result;
		}

		private void LoadUnits()
		{
			if(_units == null)
			{
				lock(_lock)
				{
					List<Adapters.MechUnitInfo4> mechUnits;

					// The newer call is used from version 5.10 upward and for any major version
					// above 5; 5.9 and earlier use the old call.
					if((Controller.Info.Version.Major == 5 && Controller.Info.Version.Minor > 9) || Controller.Info.Version.Major > 5)
					{
						mechUnits = _motion.GetMechUnits();
					}
					else
					{
						mechUnits = _motion.GetMechUnitsOld();
					}
					CreateUnits(mechUnits);
					UpdateActive();
				}
			}
			else { }
		}

		/// <summary>
		/// Assigns _active before Activate, so the SetActiveMech call inside Activate sees the same
		/// name and does not write back to the jogging adapter.
		/// </summary>
		private void UpdateActive()
		{
			String active = _jogging.ActiveMechUnit;

			foreach(MechUnit m in _units)
			{
				if(m.Name == active)
				{
					_active = m;
					_active.Activate();
					break;
				}
			}
		}

		public UInt32 Subscribe(Adapters.EventId eventID, Object sender, EventHandler handler)
		{
			return _motion.Subscribe(eventID, sender, handler);
		}

		public void Unsubscribe(UInt32 cookie)
		{
			_motion.Unsubscribe(cookie);
		}

		private volatile MechUnit _active;
		private Adapters.Jogging _jogging;
		private Adapters.MotionSystem _motion;
		private Url _motionSystemUrl;
		private volatile MechUnit[] _units;
		private readonly Object _lock = new Object();
	}
}
