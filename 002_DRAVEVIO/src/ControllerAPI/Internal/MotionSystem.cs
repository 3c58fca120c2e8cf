/*
 * Holds the controller's mechanical units and tracks which one is active for jogging. A connected
 * notification creates the jogging and motion-system adapters that LoadUnits, UpdateActive and
 * SetActiveMech use, so it must arrive before units are read. A disconnect drops the unit list and
 * the active unit so they are reloaded later. The unit list is fetched with a call chosen by
 * controller version, and the active unit is matched by the name the jogging adapter reports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.MotionDomain;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    // A container of mechanical units
    internal class MotionSystem : ControllerBoundObject, IUrlBoundObject
    {
        /// <summary>
        /// Active unit, taken from the jogging adapter's active name; null until units load, and
        /// again after a disconnect.
        /// </summary>
        private volatile MechUnitInternal _active;
        private Adapters.JoggingAdapter _jogging;
        private Adapters.MotionSystemAdapter _motion;
        private Url _motionSystemUrl;
        private volatile MechUnitInternal[] _units;
        private bool _disposed = false;

        private object _lock = new object();

        public MotionSystem(ControllerInternal ctrl)
          : base(ctrl)
        {
            _motionSystemUrl = ControllerInternal.Url;
        }

        // Returns the active mechanical unit
        public MechUnitInternal ActiveMech
        {
            // With no active unit, LoadUnits runs, but it does nothing when units are already
            // loaded, so null can come back if no unit matched the jogging name.
            get
            {
                if (_active == null)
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

        // Returns a list of all mechanical units
        public MechUnitInternal[] Units
        {
            get
            {
                // Each read of an already loaded list refreshes the active unit from the jogging
                // adapter, which is one controller query per access.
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
                return ControllerInternal.ControllerAdapter.SpeedRatio;
            }
            set
            {
                ControllerInternal.ControllerAdapter.SpeedRatio = value;
            }
        }

        public Url Url
        {
            get { return _motionSystemUrl; }
        }

        protected override void Dispose(bool disposing)
        {
            // The flag makes repeat calls do nothing; both adapters are disposed before the base.
            if (!_disposed)
            {
                IDisposable dResource = _jogging;
                if (dResource != null)
                    dResource.Dispose();

                dResource = _motion;
                if (dResource != null)
                    dResource.Dispose();

                _disposed = true;
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Names are compared, not references. The jogging adapter is written before _active, so it
        /// must already exist, which needs a prior connected notification.
        /// </summary>
        public void SetActiveMech(MechUnitInternal mech)
        {
            // When no active unit has been set yet, any unit is treated as a change.
            if (_active == null || _active.Name != mech.Name)
            {
                _jogging.ActiveMechUnit = mech.Name;
                _active = mech;
            }
        }

        public override void HandleConnectionChanged(bool connected)
        {
            base.HandleConnectionChanged(connected);

            // On connect, the old adapters are disposed and new ones are built on the same URL;
            // the unit list is not reloaded here. On disconnect, the list and the active unit are
            // dropped so the next read reloads them, while the adapters stay until the next
            // connect or disposal.
            if (connected)
            {
                IDisposable oldResource = _jogging;
                if (oldResource != null)
                    oldResource.Dispose();
                oldResource = _motion;
                if (oldResource != null)
                    oldResource.Dispose();
                _jogging = new Adapters.JoggingAdapter(ControllerInternal, _motionSystemUrl);
                _motion = new Adapters.MotionSystemAdapter(ControllerInternal, _motionSystemUrl);
            }
            else
            {
                _active = null;
                _units = null;
            }
        }

        private void CreateUnits(List<Adapters.MechUnitInfo4> units)
        {
            // Built in a local array and published in one assignment, so readers of the volatile
            // field see either null or the full list.
            MechUnitInternal[] tmpUnits = new MechUnitInternal[units.Count];

            for (int i = 0; i < units.Count; i++)
            {
                tmpUnits[i] = new MechUnitInternal(this, units[i].Name, units[i].Activated, units[i].DriveModule);
            }

            _units = tmpUnits;
        }

        private void LoadUnits()
        {
            if (_units == null)
            {
                lock (_lock)
                {
                    List<Adapters.MechUnitInfo4> mechUnitInfo;
                    // && binds tighter than ||, so 5.10 and 6.0 use GetMechUnits, while 5.9 and
                    // any 4.x use GetMechUnitsOld.
                    if (ControllerInternal.Info.Version.Major == 5 && ControllerInternal.Info.Version.Minor > 9 || ControllerInternal.Info.Version.Major > 5)
                        mechUnitInfo = _motion.GetMechUnits();
                    else
                        mechUnitInfo = _motion.GetMechUnitsOld();
                    CreateUnits(mechUnitInfo);
                    UpdateActive();
                }
            }
        }

        private void UpdateActive()
        {
            // If no unit carries the jogging name, _active keeps its previous value, which is null
            // on the first load.
            String activeName = _jogging.ActiveMechUnit;
            foreach (var unit in _units)
            {
                if (unit.Name == activeName)
                {
                    _active = unit;
                    _active.Activate();
                    break;
                }
            }
        }
    }
}
