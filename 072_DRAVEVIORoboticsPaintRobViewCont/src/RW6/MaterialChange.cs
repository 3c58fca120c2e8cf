/*
 * Keeps a list of paint cavities in step with the controller and raises change events for it.
 * MaterialChange loads the list on demand. While CavityChanged has listeners, it holds one
 * subscription to the controller's cavity change event, merges each reported set into the list by
 * cavity number, then raises CavityChanged. Each Cavity keeps its own material index and sequence
 * and raises an event when an update changes one. Subscribing to a cavity event counts a listener
 * on the parent, which attaches to CavityChanged on the first listener and detaches on the last.
 * Cancel and resume are forwarded to the paint commands.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using DRAVEVIO.Robotics.RobApi2;
using DRAVEVIO.Robotics.RobApi2.Paint;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW6
{
    class Cavity : ICavity
    {
        CavityItem _cavityItem;
        int _cavityNum;
        MaterialChange _parent;

        int _mtrlIndex = -1;

        string _sequence = string.Empty;

        /// <summary>
        /// These backing events hold the actual handlers; the public accessors wrap them to keep
        /// the parent's listener count.
        /// </summary>
        private event ChangedEventHandler<ICavity, int> _mtrlIndexChanged;
        private event ChangedEventHandler<ICavity, string> _sequenceChanged;

        // A listener of a cavity keeps the controller's cavity subscription, which updates it.
        public event ChangedEventHandler<ICavity, int> MtrlIndexChanged
        {
            // Every add and every remove moves the parent's count, even for a handler that was
            // never attached. Adds and removes must therefore be paired, or the count and the
            // controller subscription get out of step.
            add { _parent.SetupCavityEvents(); _mtrlIndexChanged += value; }
            remove { _mtrlIndexChanged -= value; _parent.RemoveCavityEvents(); }
        }

        public event ChangedEventHandler<ICavity, string> SequenceChanged
        {
            add { _parent.SetupCavityEvents(); _sequenceChanged += value; }
            remove { _sequenceChanged -= value; _parent.RemoveCavityEvents(); }
        }

        public Cavity(MaterialChange parent, int cavityNum, CavityItem cavityItem)
        {
            _parent = parent;
            _cavityNum = cavityNum;
            _cavityItem = cavityItem;

            // The initial values are copied so that Update can detect real changes against them.
            _mtrlIndex = _cavityItem.Material;
            _sequence = _cavityItem.Sequence;

        }

        #region ICavity Members

        public CavityState State
        {
            get
            {
                CavityState state;
                // A material index of 1 or more means READY. Lower values are cast straight to
                // CavityState. For example, 5 gives READY, and 0 gives whichever state has value
                // 0.
                if (MtrlIndex < 1)
                {
                    try
                    {
                        state = (CavityState)MtrlIndex;
                    }
                    catch (Exception e)
                    {
                        Logger.Internal.LogException(e);
                        state = CavityState.CLEANED;
                    }
                }
                else
                {
                    return CavityState.READY;//Filled 
                }

                return state;
            }
        }

        public int Index
        {
            get { return _cavityNum; }
        }

        public int MtrlIndex
        {
            get { return _mtrlIndex; }
        }

        public string Name
        {
            get 
            {
                // Name falls back to an empty string when no item is held.
                if (_cavityItem != null)
                {
                    return _cavityItem.Name;
                }
                else return string.Empty;
            }
        }

        public string Sequence
        {
            get { return _sequence; }
        }

        #endregion

        public void Update(CavityItem item)
        {
            _cavityItem = item;
            // Fields are refreshed before Update returns, under the material change's lock, so the
            // CavityChanged raised after it reads the new values.
            if (!_cavityItem.Sequence.Equals(_sequence))
            {
                // Each event fires only on a real change, and the sequence event comes first. A
                // sequence handler can therefore still read the old MtrlIndex.
                _sequence = _cavityItem.Sequence;
                _sequenceChanged?.Invoke(this, _sequence);
            }

            // The item is stored before the comparisons, so Name already reflects the new item
            // when either event fires.
            if (!_cavityItem.Material.Equals(_mtrlIndex))
            {
                _mtrlIndex = _cavityItem.Material;
                _mtrlIndexChanged?.Invoke(this, _mtrlIndex);
            }
        }
    }

    class MaterialChange : IMaterialChange
    {
        RW6Controller _rw6Controller;
        IPaint _paint;
        private object _lockObject = new object();
        private object _cavitesLock = new object();
        /// <summary>
        /// This stays null until the first successful load. It is never reset, so later reads reuse
        /// the same list.
        /// </summary>
        List<ICavity> _cavities;
        /// <summary>
        /// This counts the listeners of all cavities together, so the no-op CavityChanged handler
        /// is attached exactly while the count is above zero.
        /// </summary>
        int _cavityEventCount = 0;
        /// <summary>
        /// _errorState and _errorCount throttle load retries after a failure.
        /// </summary>
        private bool _errorState;
        int _errorCount = 0;

       

        private RobApi2Connection RobApi2Connection
        {
            get
            {
                return _rw6Controller.RobApi2Connection;
            }
        }

        #region IMaterialChange Members
        /// <summary>
        /// Loads the cavities on first use, waiting up to 10 s; after a failure, a retry is allowed
        /// only every 12th call.
        /// </summary>
        public IList<ICavity> Cavities
        {
            get
            {
                // A load happens only while the list is null. Trace after a failed load:
                // _errorCount is 0, and the next 11 reads raise it to 11 and return null; the read
                // after that retries. If the 10 s wait times out, the getter returns null while
                // the load may still finish and fill the list later.
                lock (_cavitesLock)
                {
                    if (_cavities == null)
                    {
                        if (!_errorState || _errorCount > 10)
                        {
                            _errorCount = 0;
                            var task = Task.Run(GetCavities);
                                task.Wait(10000);
                        }
                        else _errorCount++;
                    }
                }
                return _cavities;
            }
        }

        /// <summary>
        /// Number of cavities on this gun changer; 0 while they could not be loaded
        /// </summary>
        public int NoOfCavities
        {
            get { return Cavities?.Count ?? 0; }
        }

        public bool CancelMaterialChange()
        {
            try
            {
                // Exceptions are logged and reported as false, the same result as a refused
                // request.
                return _paint.PaintCommands.CancelMaterialChange();
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
                return false;
            }
        }

        public bool ResumeMaterialChange()
        {
            try
            {
                return _paint.PaintCommands.ResumeMaterialChange();
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
                return false;
            }
        }
        #endregion

        private async Task GetCavities()
        {
            try
            {
                // On success, the first call of UpdateCavities creates the list. On failure, only
                // the error flag is set and the list stays null.
                UpdateCavities(await RobApi2Connection.Paint.Cavity.GetCavitiesAsync());
            }
            catch(Exception e)
            {
                Logger.Internal.LogExceptionAsDebug(e);
                _errorState = true;
            }
        }
        private void CavityChangedHandler(object sender, CavityChangedEventArgs e)
        {
            // The list is updated before CavityChanged is raised, so its handlers read the merged
            // state. Per-cavity events have already fired inside the update.
            UpdateCavities(e.Cavities);
            if (_cavityChanged != null)
            {
                _cavityChanged(this);
            }
        }

        private void UpdateCavities(IEnumerable<CavityItem> cavities)
        {
            lock(_lockObject)
            {
                if (_cavities == null)
                {
                    CreateCavities(cavities);
                }
                else
                {
                    // Merge by number, for example: list {1,2} with report {2,3} updates 2,
                    // appends 3 and keeps 1. Cavities missing from a report are never removed.
                    foreach (var item in cavities)
                    {
                        // The cast holds because every entry in the list is created as a Cavity in
                        // this class.
                        var cavity = (Cavity)_cavities.FirstOrDefault(d => d.Index == item.No);
                        if (cavity == null)
                        {
                            _cavities.Add(new Cavity(this, item.No, item));
                        }
                        else
                        {
                            cavity.Update(item); //item update
                        }
                    }
                }
            }
        }

        private void CreateCavities(IEnumerable<CavityItem> cavities)
        {
            _cavities = new List<ICavity>();
            foreach (var item in cavities)
            {
                _cavities.Add(new Cavity(this, item.No, item));
            }

        }

        private event ChangedEventHandler<IMaterialChange> _cavityChanged;
        public event ChangedEventHandler<IMaterialChange> CavityChanged
        {
            add
            {
                lock (_lockObject)
                {
                    // Only the first handler triggers the controller subscription. The task is not
                    // awaited, so add returns before the subscription is in place and earlier
                    // controller changes are not seen.
                    if (_cavityChanged == null || _cavityChanged.GetInvocationList().Count() == 0)
                    {
                        _cavityChanged += value;
                        var task = Task.Run(async () =>
                        {
                            await RobApi2Connection.Paint.Cavity.AddHandlerToChangedEvent(CavityChangedHandler);
                        });
                    }
                    else
                        _cavityChanged += value;
                }
            }
            remove
            {
                // When the last handler goes, the controller unsubscribe is started in the
                // background without being awaited.
                _cavityChanged -= value;
                if ( _cavityChanged == null || _cavityChanged.GetInvocationList().Count() == 0)
                {
                    var task = Task.Run(async () =>
                    {
                        await RobApi2Connection.Paint.Cavity.RemoveHandlerToChangedEvent(CavityChangedHandler);
                    });
                }
            }
        }

        public MaterialChange(IPaint paint, RW6Controller rw6Controller)
        {
            _paint = paint;
            _rw6Controller = rw6Controller;
        }

        internal void SetupCavityEvents()
        {
            lock (_lockObject)
            {
                // Adding to CavityChanged takes _lockObject again; this nested lock works because
                // Monitor locks are re-entrant on the same thread.
                if (_cavityEventCount == 0)
                {
                    CavityChanged += new ChangedEventHandler<IMaterialChange>(MaterialChange_CavityChanged);
                }
                _cavityEventCount++;
            }
        }

        internal void RemoveCavityEvents()
        {
            lock (_lockObject)
            {
                _cavityEventCount--;
                if (_cavityEventCount == 0)
                {
                    // A new delegate instance removes the earlier one because delegate equality
                    // compares target and method.
                    CavityChanged -= new ChangedEventHandler<IMaterialChange>(MaterialChange_CavityChanged);
                }
            }
        }

        /// <summary>
        /// The handler does nothing; while it is attached, CavityChanged keeps the controller
        /// subscription active for cavity listeners.
        /// </summary>
        void MaterialChange_CavityChanged(IMaterialChange sender)
        {
        }

        public async System.Threading.Tasks.Task<IList<ICavity>> GetCavitiesAsync()
        {
            // A loaded list is returned directly. Otherwise a fresh load is awaited and the result
            // is read through Cavities. After a failed load, the getter's retry throttle usually
            // makes that null.
            if (_cavities != null)
                return _cavities;
            await GetCavities();
            return Cavities;
        }
    }
}
