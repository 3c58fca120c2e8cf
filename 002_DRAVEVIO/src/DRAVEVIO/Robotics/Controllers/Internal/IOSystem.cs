/*
 * Gives access to a controller's I/O signals, units and buses, loading each list from the
 * controller on first access and keeping it afterwards. Signal subsets are offered as enumerators
 * over the loaded signal list in three ways: by names from the most-common configuration, by a
 * category searched through the I/O adapter, or by type flags and unit. A disconnect drops the
 * loaded signals and the adapter, so they are fetched again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using DRAVEVIO.Robotics.Internal;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using Adapters=DRAVEVIO.Robotics.Controllers.Adapters;
using DAL_IO = DRAVEVIO.Robotics.Controllers.Internal.DAL.IO;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class IOSystem : ControllerBoundObject
    {
        #region Members
        private IOSignalCollection _signals;
        private IOUnitCollection _units;
        private IOBusCollection _buses;
        /// <summary>
        /// Taken from the adapter cache at construction and again on each category search.
        /// </summary>
        private Adapters.IOSystem _ioSystemAdapter;
        #endregion

        #region Constructor and Initialization
        public IOSystem(Controller controller)
            : base(controller)
        {
            _ioSystemAdapter = Controller.AdapterCache.IOSystem;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Reads the common-signal names from configuration on every access and returns a new
        /// enumerator over Signals, filtered to those names.
        /// </summary>
        public IEnumerable CommonSignals
        {
            get
            {
                IOSignalEnumerators.NameEnumerator e = new IOSignalEnumerators.NameEnumerator(this.Signals, GetCommonFromCfg());
                return e;
            }
        }

        /// <summary>
        /// Same as CreateSystemEnum: the signals in the internal category.
        /// </summary>
        public IEnumerable SystemSignals
        {
            get
            {
                return this.CreateCategoryEnum("internal");
            }
        }

        /// <summary>
        /// Loads on first access; the collection is kept until a disconnect clears it.
        /// </summary>
        public IOSignalCollection Signals
        {
            get 
            {
                if (_signals == null)
                {
                    LoadSignals();
                }
                return _signals;
            }
        }

        public IOUnitCollection Units 
        {
            get
            {
                if (_units == null)
                {
                    LoadUnits();
                }
                return _units;
            }
        }

        public IOBusCollection Buses
        {
            get 
            {
                if (_buses == null)
                {
                    LoadBuses();
                }
                return _buses;
            }
        }
        #endregion

        #region Methods
        public IEnumerable CreateSystemEnum()
        {
            return this.CreateCategoryEnum("internal");
        }

        /// <summary>
        /// Fetches the adapter from the cache again because a disconnect sets the field to null.
        /// Only loaded signals whose names appear in the search result are yielded.
        /// </summary>
        public IEnumerable CreateCategoryEnum(String category)
        {
            _ioSystemAdapter = Controller.AdapterCache.IOSystem;
            List<String> sigs = _ioSystemAdapter.SearchByCategory(category);
            IOSignalEnumerators.NameEnumerator e = new IOSignalEnumerators.NameEnumerator(this.Signals, sigs);
            return e;
        }

        public IEnumerable CreateTypeEnum(Adapters.IOSignalTypes types, string unit)
        {
            IOSignalEnumerators.TypeEnumerator e = new IOSignalEnumerators.TypeEnumerator(this.Signals, types, unit);
            return e;
        }

        /// <summary>
        /// Only the signals and the adapter are cleared on disconnect; units and buses keep their
        /// loaded lists.
        /// </summary>
        public override void HandleConnectionChanged(bool connected)
        {
            base.HandleConnectionChanged(connected);
            if (!connected)
            {
                _signals = null;
                _ioSystemAdapter = null;
            }
        }

        private List<string> GetCommonFromCfg()
        {
            using (DAL_IO.IOMostCommon dal = new DAL_IO.IOMostCommon(Controller))
            {
                return dal.GetSignals();
            }
        }

        /// <summary>
        /// Builds each signal's URL by appending its name to the DAL URL. The field is assigned
        /// only after the whole collection is built, so a failure partway leaves it null and the
        /// next access tries again.
        /// </summary>
        private void LoadSignals()
        {
            if (_signals == null)
            {
                List<String> names = null;
                DAL_IO.IOSignals dal;
                using (dal = new DAL_IO.IOSignals(Controller))
                {
                    names = dal.GetSignals();
                    IOSignalCollection signals = new IOSignalCollection();
                    foreach (String name in names)
                    {
                        Url url = Url.Append(dal.Url, name, true);
                        IOSignal signal = new IOSignal(this, name, url);
                        signals.Add(signal);
                    }
                    _signals = signals;
                }
            }
        }

        /// <summary>
        /// Walks every bus and flattens the units of all buses into one collection. Each unit URL
        /// is its name appended to that bus's unit DAL URL.
        /// </summary>
        private void LoadUnits()
        {
            if (_units == null)
            {
                List<String> buses = null;
                using (DAL_IO.IOBuses dal = new DAL_IO.IOBuses(Controller))
                {
                    buses = dal.GetBuses();
                    IOUnitCollection ret = new IOUnitCollection();
                    foreach (String bus in buses)
                    {
                        using (DAL_IO.IOUnits unit = new DAL_IO.IOUnits(Controller, bus))
                        {
                            List<String> units = unit.GetUnits();
                            foreach (String u in units)
                            {
                                Url url = Url.Append(unit.Url, u, true);
                                IOUnit iou = new IOUnit(this, u, url);
                                ret.Add(iou);
                            }
                        }
                    }
                    _units = ret;
                }
            }
        }

        /// <summary>
        /// Same pattern as LoadSignals, applied to the bus names.
        /// </summary>
        private void LoadBuses()
        {
            if (_buses == null)
            {
                List<String> names = null;
                using (DAL_IO.IOBuses dal = new DAL_IO.IOBuses(Controller))
                {
                    names = dal.GetBuses();
                    IOBusCollection buses = new IOBusCollection();
                    foreach (String name in names)
                    {
                        Url url = Url.Append(dal.Url, name, true);
                        IOBus bus = new IOBus(this, name, url);
                        buses.Add(bus);
                    }
                    _buses = buses;
                }
            }
        }
        #endregion
    }
}
