/*
 * Gives access to a controller's IO signals, units and buses, each loaded once from its DAL
 * listing on first read and then cached in a field. The signal filters (common, system, by
 * category, by type and unit) all wrap the Signals collection in an enumerator together with a
 * list of names or a type filter, so using any of them loads every signal first. A disconnect
 * clears only the signal cache, which is rebuilt on the next read. Every DAL object is disposed as
 * soon as its listing has been read.
 */
using DRAVEVIO.Robotics;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]

    internal class IOSystemInternal : ControllerBoundObject
    {
        /// <summary>
        /// Cached signal collection; null means either not loaded yet or dropped after a
        /// disconnect, and the Signals getter then loads it again.
        /// </summary>
        private IOSignalCollection _signals;
        /// <summary>
        /// Cached unit and bus collections, filled on first read; disconnecting does not clear
        /// them, so they keep the lists read on first access.
        /// </summary>
        private IOUnitCollection _units;
        private IOBusCollection _buses;

        public IOSystemInternal(ControllerInternal controller)
          : base(controller)
        {
        }

        /// <summary>
        /// Builds a new enumerator on every read, and each read fetches the most-common signal
        /// names from configuration again; those names are matched against Signals, which is loaded
        /// first if needed.
        /// </summary>
        public IEnumerable CommonSignals
        {
            get
            {
                return new IOSignalEnumerators.NameEnumerator(this.Signals, this.GetCommonFromCfg());
            }
        }

        /// <summary>
        /// Yields the same result as CreateSystemEnum: the signals the adapter lists under the
        /// "Internal" category.
        /// </summary>
        public IEnumerable SystemSignals
        {
            get
            {
                return this.CreateCategoryEnum("Internal");
            }
        }

        public IOSignalCollection Signals
        {
            get
            {
                if (this._signals == null)
                    this.LoadSignals();
                return this._signals;
            }
        }

        public IOUnitCollection Units
        {
            get
            {
                if (this._units == null)
                    this.LoadUnits();
                return this._units;
            }
        }

        public IOBusCollection Buses
        {
            get
            {
                if (this._buses == null)
                    this.LoadBuses();
                return this._buses;
            }
        }

        public IEnumerable CreateSystemEnum()
        {
            return this.CreateCategoryEnum("Internal");
        }

        /// <summary>
        /// Asks the IO adapter for the signal names in the category and pairs them with Signals, so
        /// the first call also loads every signal.
        /// </summary>
        public IEnumerable CreateCategoryEnum(string category)
        {
            List<string> searchByCategory = this.ControllerInternal.IOSystemAdapter.SearchByCategory(category);
            return new IOSignalEnumerators.NameEnumerator(this.Signals, searchByCategory);
        }

        /// <summary>
        /// Signals is read here, so the first call loads all signals before the type and unit
        /// filter is applied.
        /// </summary>
        public IEnumerable CreateTypeEnum(
          Adapters.IOSignalTypes types,
          string unit)
        {
            return new IOSignalEnumerators.TypeEnumerator(this.Signals, types, unit);
        }

        /// <summary>
        /// On disconnect only the signal cache is dropped; the next read of Signals after
        /// reconnecting rebuilds it from the controller.
        /// </summary>
        public override void HandleConnectionChanged(bool connected)
        {
            base.HandleConnectionChanged(connected);
            if (connected)
                return;
            this._signals = null;
        }

        private List<string> GetCommonFromCfg()
        {
            using (DAL.IOMostCommon ioMostCommon = new DAL.IOMostCommon(this.ControllerInternal))
                return ioMostCommon.GetSignals();
        }

        /// <summary>
        /// Builds the whole collection in a local and assigns the field only after every signal is
        /// added, so the field never holds a half-filled collection, and an exception mid-loop
        /// leaves _signals null. Each signal URL is the DAL URL extended with the signal name.
        /// </summary>
        private void LoadSignals()
        {
            if (this._signals != null)
                return;
            using (DAL.IO.IOSignals ioSignals = new DAL.IO.IOSignals(this.ControllerInternal))
            {
                List<string> signals = ioSignals.GetSignals();
                IOSignalCollection signalCollection = new IOSignalCollection();
                foreach (string signalName in signals)
                {
                    Url url = Url.Append(ioSignals.Url, signalName, true);
                    IOSignalInternal ioSignalInternal = new IOSignalInternal(this, signalName, url);
                    signalCollection.Add(ioSignalInternal);
                }
                this._signals = signalCollection;
            }
        }

        /// <summary>
        /// Walks every bus and then every unit on it, so units appear grouped by bus in bus order,
        /// and each unit keeps the name of the bus it was listed under. Two DAL objects are open
        /// while a bus is being read.
        /// </summary>
        private void LoadUnits()
        {
            if (this._units != null)
                return;
            using (DAL.IOBuses ioBuses = new DAL.IOBuses(this.ControllerInternal))
            {
                List<string> buses = ioBuses.GetBuses();
                IOUnitCollection ioUnitCollection = new IOUnitCollection();
                foreach (string bus in buses)
                {
                    using (DAL.IOUnits ioUnits = new DAL.IOUnits(this.ControllerInternal, bus))
                    {
                        foreach (string unit in ioUnits.GetUnits())
                        {
                            Url url = Url.Append(ioUnits.Url, unit, true);
                            IOUnitInternal ioUnitInternal = new IOUnitInternal(this, unit, url, bus);
                            ioUnitCollection.Add(ioUnitInternal);
                        }
                    }
                }
                this._units = ioUnitCollection;
            }
        }

        /// <summary>
        /// Same pattern as LoadSignals: one bus object per listed name, with a URL derived from the
        /// bus DAL URL, published only once the list is complete.
        /// </summary>
        private void LoadBuses()
        {
            if (this._buses != null)
                return;
            using (DAL.IOBuses ioBuses = new DAL.IOBuses(this.ControllerInternal))
            {
                List<string> buses = ioBuses.GetBuses();
                IOBusCollection ioBusCollection = new IOBusCollection();
                foreach (string name in buses)
                {
                    Url url = Url.Append(ioBuses.Url, name, true);
                    IOBusInternal ioBusInternal = new IOBusInternal(this, name, url);
                    ioBusCollection.Add(ioBusInternal);
                }
                this._buses = ioBusCollection;
            }
        }
    }
}
