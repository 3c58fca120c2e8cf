using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using Adapters = RobotStudio.Services.RobApi;
using System.Collections;
using System.ComponentModel;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;

namespace Internal
{
    /// <summary>
    /// Represents the IO system on the controller.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class IOSystem : ControllerBoundObject
    {
        private IOSignalCollection _signals;
        private IOUnitCollection _units;
        private IOBusCollection _buses;

        private Adapters.IOSystem _ioSystemAdapter;

        /// <summary>
        /// Creates an instance of the IOSystem class.
        /// </summary>
        /// <param name="controller">The controller of the IO system.</param>
        public IOSystem(ControllerInternal controller) : base(controller)
        {
            _ioSystemAdapter = Controller.AdapterCache.IOSystem;
        }

        //---------- Properties ----------//

        /// <summary>
        /// Returns an instance of the CommonSignalEnumerator class.
        /// </summary>
        public IEnumerable CommonSignals
        {
            get
            {          
                // The enumerator is rebuilt on every access, so the configuration and signals are
                // read again each time.
                Internal.IOSignalEnumerators.NameEnumerator enumerator = new Internal.IOSignalEnumerators.NameEnumerator(Signals, GetCommonFromCfg());
                return enumerator;
            }
        }

        /// <summary>
        /// Returns an instance of the SystemSignalEnumerator.
        /// </summary>
        public IEnumerable SystemSignals
        {
            get
            {
                return CreateCategoryEnum("Internal");
            }
        }

        /// <summary>
        /// Returns the collection of IO signals on the controller.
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

        /// <summary>
        /// Returns the collection of IO units on the controller.
        /// </summary>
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

        /// <summary>
        /// Returns the collection of IO buses on the controller.
        /// </summary>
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

        /// <summary>
        /// Creates and returns an instance of SystemSignalEnumenerator.
        /// </summary>
        /// <returns>Instance of SystemSignalEnumerator.</returns>
        public IEnumerable CreateSystemEnum()
        {
            return CreateCategoryEnum("Internal");
        }

        /// <summary>
        /// Creates and returns an instance of SystemSignalEnumenerator.
        /// </summary>
        /// <returns>Instance of SystemSignalEnumerator.</returns>
        public IEnumerable CreateCategoryEnum(string category)
        {
            // The adapter is fetched again here because HandleConnectionChanged clears it on
            // disconnect.
            _ioSystemAdapter = Controller.AdapterCache.IOSystem;

            // ask the adapter for the signals which matches the category
            System.Collections.Generic.List<string> signalsByCat = _ioSystemAdapter.SearchByCategory(category);
            
            // create the enumerator with the signal names
            return new Internal.IOSignalEnumerators.NameEnumerator(Signals, signalsByCat);
        }

        /// <summary>
        /// Creates and returns an instance of SignalTypeEnumenerator.
        /// </summary>
        /// <returns>Instance of SignalTypeEnumerator.</returns>
        public IEnumerable CreateTypeEnum(Adapters.IOSignalTypes types, string unit)
        {
            return new Internal.IOSignalEnumerators.TypeEnumerator(Signals, types, unit);
        }

        //---------- Overrides ----------//

        /// <summary>
        /// Handles a change in the connection status.
        /// </summary>
        /// <param name="connected">New connection status.</param>
        public override void HandleConnectionChanged(bool connected)
        {
            base.HandleConnectionChanged(connected);

            if (!connected)
            {
                // All ties to controller will be gone. Drop the object.
                _signals = null;
                _ioSystemAdapter = null;
            }
        }

        //---------- Internal controller operations  ----------//
        /// <summary>
        /// Collects the names of the most common IO signals from the configuration.
        /// </summary>
        /// <returns>The names of the most common IO signals.</returns>
        private System.Collections.Generic.List<string> GetCommonFromCfg()
        {
            using (Internal.DAL.IOMostCommon IOMostCommon = new Internal.DAL.IOMostCommon(this.Controller))
            {
                return IOMostCommon.GetSignals();
            }
        }

        #region Message loaders

        /// <summary>
        /// Loads the configured IOSignal sytem from the DAL.
        /// </summary>
        private void LoadSignals()
        {
            if (_signals == null)
            {
                System.Collections.Generic.List<string> signals = null;
                using (Internal.DAL.IO.IOSignals doa = new Internal.DAL.IO.IOSignals(Controller))
                {
                    signals = doa.GetSignals();
                    IOSignalCollection collect = new IOSignalCollection();

                    foreach (string name in signals)
                    {
                        // Each signal URL is the accessor URL with the signal name appended, and
                        // the URL is fixed for the signal's lifetime.
                        Url url = Url.Append(doa.Url, name, true);
                        IOSignal signal = new IOSignal(this, name, url);
                        collect.Add(signal);
                    }

                    _signals = collect;
                }
            }
        }

        /// <summary>
        /// Loads the configured IOUnits sytem from the DAL.
        /// </summary>
        private void LoadUnits()
        {
            if (_units == null)
            {
                System.Collections.Generic.List<string> buses = null;
                using (Internal.DAL.IOBuses doaBusses = new Internal.DAL.IOBuses(Controller))
                {
                    buses = doaBusses.GetBuses();
                    System.Collections.Generic.List<string> unitsForBus = null;
                    IOUnitCollection collect = new IOUnitCollection();

                    // Units are collected across every bus in bus order, one accessor per bus,
                    // into a single flat collection.
                    foreach (string bus in buses)
                    {
                        using (Internal.DAL.IOUnits doaUnits = new Internal.DAL.IOUnits(Controller, bus))
                        {
                                unitsForBus = doaUnits.GetUnits();

                                foreach (string unit in unitsForBus)
                                {
                                    Url url = Url.Append(doaUnits.Url, unit, true);
                                    IOUnit newUnit = new IOUnit(this, unit, url);
                                    collect.Add(newUnit);
                                }
                        }
                    }
                    // The collection is assigned only after all buses are read, so a failure
                    // partway leaves _units null and the next access retries.
                    _units = collect;
                }
            }
        }

        /// <summary>
        /// Loads the configured IOBus sytem from the DAL.
        /// </summary>
        private void LoadBuses()
        {
            if (_buses == null)
            {
                System.Collections.Generic.List<string> buses = null;
                using (Internal.DAL.IOBuses doa = new Internal.DAL.IOBuses(Controller))
                {
                    buses = doa.GetBuses();
                    IOBusCollection collect = new IOBusCollection();

                    foreach (string name in buses)
                    {
                        Url url = Url.Append(doa.Url, name, true);
                        IOBus bus = new IOBus(this, name, url);
                        collect.Add(bus);
                    }

                    _buses = collect;
                }
            }
        }

        #endregion
    }
}
