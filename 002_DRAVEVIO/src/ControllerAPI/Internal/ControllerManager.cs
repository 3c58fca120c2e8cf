/*
 * A process-wide singleton hands out one shared ControllerInternal for each (Url, ConnectionType)
 * pair to every public Controller that asks for that pair. Each map entry is a
 * ControllerWeakRefList that holds weak references to those Controllers. The shared instance is
 * disposed and its entry dropped in three cases: Removereference leaves no live Controller, the
 * periodic cleanup timer finds none, or Shutdown runs. Every read or change of _map runs inside
 * _lock. Shutdown is hooked to AppDomain unload and process exit; it sets _unloadBlock, after
 * which GetControllerInternal throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using DRAVEVIO.Robotics;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using System.Xml.Serialization;
    /// <summary>
    /// This is an internal interface and 
    /// should never be used in a customer developed application.
    /// </summary>
    internal class ControllerManager
    {
        /// <summary>
        /// Allows only one OnCleanup at a time. A timer tick that finds it taken returns at once
        /// instead of waiting.
        /// </summary>
        SemaphoreSlim _cleanupSemaphore = new SemaphoreSlim(initialCount: 1, maxCount: 1);

        public bool IsUnloading
        {
            get
            {
                return this._unloadBlock;
            }
        }

        public static ControllerManager Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Runs once, from the static initializer of _instance. Adapters and CapiConfig are set up
        /// before the cleanup cycle is read. The network scan and the 200 ms sleep happen before
        /// the unload hooks are attached and the timer is started.
        /// </summary>
        ControllerManager()
        {
            this._lock = new SmartLock("ControllerManager");
            this._map = new Dictionary<ValueTuple<DRAVEVIO.Robotics.Url, DRAVEVIO.Robotics.Controllers.ConnectionType>, ControllerWeakRefList>();
            this._unloadBlock = false;
            this._shutdownBlock = new SemaphoreSlim(initialCount: 1);
            ConfigureAdapters();
            // Used as the timer interval in milliseconds. A value of 0 or less means StartCleanup
            // creates no timer.
            this._cleanupCycle = DRAVEVIO.Robotics.Controllers.CapiConfig.Instance.ControllerManagerCleanupCycle;
            NetworkScannerInternal.Instance.GetControllers();
            System.Threading.Thread.Sleep(200);

            Trace.WriteLine(typeof(ControllerManager).Assembly.FullName, "[PCSdk]");

            AppDomain.CurrentDomain.DomainUnload += this.OnDomainUnload;
            AppDomain.CurrentDomain.ProcessExit += this.OnProcessExit;

            this.StartCleanup();
        }



        /// <summary>
        /// The flag is checked outside the lock; Shutdown sets it.
        /// </summary>
        public ControllerInternal GetControllerInternal(DRAVEVIO.Robotics.Controllers.Controller apiController, DRAVEVIO.Robotics.Controllers.ConnectionType robotStudioHosted)
        {
            if (!this._unloadBlock)
            {
                return this.InternalGetController(apiController, robotStudioHosted);
            }
            Trace.WriteLine(message: "AppDomain is unloading, GetController( ... ) failed", category: "[ControllerManager.GetController()]");
            throw new InvalidOperationException(message: "Controller Manager is disposing, cannot retrieve internal controller");
        }

        /// <summary>
        /// Drops this caller's weak reference. If no live Controller remains, it disposes the
        /// shared ControllerInternal and removes the key. The key is rebuilt from the controller's
        /// Url and ConnectionType, so it must equal the key used when the controller was
        /// registered, or nothing is removed.
        /// </summary>
        internal void Removereference(DRAVEVIO.Robotics.Controllers.Controller apiController)
        {
            this._lock.Lock(() =>
            {
                ControllerWeakRefList controllerWeakRefList;
                if (this._map.TryGetValue(key: (apiController.Url, apiController.ConnectionType), value: out controllerWeakRefList))
                {
                    controllerWeakRefList.RemoveWeakRef(apiController);
                    if (!controllerWeakRefList.InUse())
                    {
                        controllerWeakRefList.Dispose();
                        this._map.Remove(key: (apiController.Url, apiController.ConnectionType));
                    }
                }
            });
        }

        static void ConfigureAdapters()
        {
            // The discard forces the CapiConfig singleton to be created before AdapterManager.Init
            // runs.
            _ = DRAVEVIO.Robotics.Controllers.CapiConfig.Instance;
            Adapters.AdapterManager.Init();
        }

        Stack<ValueTuple<Url, DRAVEVIO.Robotics.Controllers.ConnectionType>> DisposeUnusedControllerWeakRefLists()
        {
            return this.DisposeUnusedControllerWeakRefLists(checkUsage: true);
        }

        Stack<ValueTuple<Url, DRAVEVIO.Robotics.Controllers.ConnectionType>> DisposeAllControllerWeakRefLists()
        {
            return this.DisposeUnusedControllerWeakRefLists(checkUsage: false);
        }

        /// <summary>
        /// With checkUsage false, every entry is disposed, so the "all"
        /// variant returns every key.
        /// </summary>
        Stack<ValueTuple<Url, DRAVEVIO.Robotics.Controllers.ConnectionType>> DisposeUnusedControllerWeakRefLists(bool checkUsage)
        {
            // Entries are only disposed here; their keys are returned for the caller to remove
            // afterwards, because removing from a Dictionary inside its foreach would invalidate
            // the enumerator.
            Stack<ValueTuple<Url, DRAVEVIO.Robotics.Controllers.ConnectionType>> stack = new Stack<ValueTuple<Url, DRAVEVIO.Robotics.Controllers.ConnectionType>>();
            foreach (KeyValuePair<ValueTuple<Url, DRAVEVIO.Robotics.Controllers.ConnectionType>, ControllerWeakRefList> current in this._map)
            {
                ControllerWeakRefList usage = current.Value;
                // With checkUsage true, an entry qualifies when InUse is false. That covers both
                // lists with no live Controller and lists that are already disposed.
                if (!checkUsage || !usage.InUse())
                {
                    usage.Dispose();
                    stack.Push(current.Key);
                }
            }
            return stack;
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so callers must first check for the key or
        /// remove it.
        /// </summary>
        ControllerWeakRefList CreateControllerReference(Url url, DRAVEVIO.Robotics.Controllers.Controller external, DRAVEVIO.Robotics.Controllers.ConnectionType robotStudioHosted)
        {
            ControllerWeakRefList controllerWeakRefList = new ControllerWeakRefList(new ControllerInternal(url, external.ValidateCertificate, robotStudioHosted));
            this._map.Add(key: (url, robotStudioHosted), value: controllerWeakRefList);
            return controllerWeakRefList;
        }

        /// <summary>
        /// Inside the lock there are three cases. A missing key creates a new entry. A key whose
        /// ControllerInternal is disposed is replaced with a fresh entry. Any other key reuses its
        /// entry. For example, two Controllers for the same Url and type both receive the same
        /// ControllerInternal, and the entry then holds two weak references.
        /// </summary>
        ControllerInternal InternalGetController(DRAVEVIO.Robotics.Controllers.Controller external, DRAVEVIO.Robotics.Controllers.ConnectionType robotStudioHosted)
        {
            ControllerInternal ctrl = null;
            Url url = external.Url;
            this._lock.Lock(delegate
            {
                ControllerWeakRefList controllerWeakRefList;
                if (!this._map.TryGetValue(key: (url, robotStudioHosted), value: out controllerWeakRefList))
                {
                    controllerWeakRefList = this.CreateControllerReference(url, external, robotStudioHosted);
                }
                else if (controllerWeakRefList.Internal.IsDisposed)
                {
                    this._map.Remove(key: (url, robotStudioHosted));
                    controllerWeakRefList = this.CreateControllerReference(url, external, robotStudioHosted);
                }
                // The caller's weak reference is added only when the shared instance's connection
                // type equals the requested one.
                if (controllerWeakRefList.Internal.ConnectionType != robotStudioHosted)
                {
                    throw new InvalidOperationException("Its not allowed to change connection type");
                }
                controllerWeakRefList.AddWeakRef(external);
                ctrl = controllerWeakRefList.Internal;
            });
            return ctrl;
        }

        /// <summary>
        /// Runs on a timer thread. It leaves early while unloading or while another cleanup holds
        /// the semaphore, and otherwise does its work under _lock.
        /// </summary>
        void OnCleanup(object state) {
            string traceCategory = "[ControllerManager.OnCleanup()]";

            // Check if we are unloading or shutting down
            if (_unloadBlock)
            {
                Trace.WriteLine("Blocked: unloading.", traceCategory);
                return;
            }

            // Try to acquire cleanup semaphore without waiting
            if (!_cleanupSemaphore.Wait(0))
            {
                Trace.WriteLine("Blocked: other task is already cleaning.", traceCategory);
                return;
            }

            Trace.WriteLine("Wait: lock not held", traceCategory);
            this._lock.Lock(() => {
                DateTime dtStart = System.DateTime.Now;
                Trace.WriteLine("Start: cleaning", traceCategory);

                this._cleanupTimer.Change(0, 0);

                try
                {
                    // Unused entries are disposed first and then removed by key, under the same
                    // lock.
                    Stack<ValueTuple<Url, DRAVEVIO.Robotics.Controllers.ConnectionType>> stack = this.DisposeUnusedControllerWeakRefLists();
                    if (stack.Count > 0)
                    {
                        RemoveLinks(stack);
                    }
                }
                catch (Exception ex)
                {
                    RobotStudio.Services.RobApi.Internal.InternalLoggerHelper.AddToUsageLog(new[]
                    {
                        "Exception", ex.ToString()
                    });
                }

                // Re-enable timer
                this._cleanupTimer.Change(this._cleanupCycle, this._cleanupCycle);

                double msTime = (System.DateTime.Now - dtStart).TotalMilliseconds;
                Trace.WriteLine("Stop, dT:" + msTime.ToString(), category: traceCategory);
            });

            // Release cleanup semaphore
            _cleanupSemaphore.Release();
        }

        void OnDomainUnload(object sender, EventArgs e)
        {
            ControllerManager.TraceTimestamp("[ControllerManager.OnDomainUnload(->)]");
            this.Shutdown();
            ControllerManager.TraceTimestamp("[ControllerManager.OnDomainUnload(<-)]");
        }

        void OnProcessExit(object sender, EventArgs e)
        {
            ControllerManager.TraceTimestamp("[ControllerManager.OnProcessExit(->)]");
            this.Shutdown();
            ControllerManager.TraceTimestamp("[ControllerManager.OnProcessExit(<-)]");
        }

        void RemoveLinks(IEnumerable<ValueTuple<Url, DRAVEVIO.Robotics.Controllers.ConnectionType>> urls)
        {
            foreach (ValueTuple<Url, DRAVEVIO.Robotics.Controllers.ConnectionType> url in urls)
            {
                this._map.Remove(key: url);
            }
        }

        /// <summary>
        /// The first caller takes _shutdownBlock's single slot and never releases it, so later
        /// calls (for example ProcessExit after DomainUnload) see a count of 0 and return. Because
        /// the initial count is 1, the first Wait returns at once.
        /// </summary>
        public void Shutdown()
        {
            if (this._shutdownBlock.CurrentCount == 0)
            {
                return;
            }
            this._shutdownBlock.Wait(millisecondsTimeout: 10000);
            // The flag is set before the timer stops, so a tick that arrives now returns at its
            // first check.
            this._unloadBlock = true;
            this.StopCleanup();
            this._lock.Lock(delegate
            {
                // Every entry is disposed, but the returned keys are discarded, so the disposed
                // lists stay in _map.
                this.DisposeAllControllerWeakRefLists();
            });
        }

        /// <summary>
        /// The first tick comes one cycle after start and then once per cycle. With no timer,
        /// unused entries are released only through Removereference or Shutdown.
        /// </summary>
        void StartCleanup()
        {
            if (this._cleanupCycle > 0)
            {
                this._cleanupTimer = new Timer(new TimerCallback(this.OnCleanup), state: null, dueTime: this._cleanupCycle, period: this._cleanupCycle);
            }
            Trace.WriteLine("CleanupCycle: " + this._cleanupCycle.ToString(), category: "[ControllerManager.StartCleanup()]");
        }

        void StopCleanup()
        {
            if (this._cleanupTimer != null)
            {
                this._cleanupTimer.Dispose();
            }
            this._cleanupTimer = null;
        }

        static void TraceTimestamp(string category)
        {
            Trace.WriteLine(DateTime.Now.Ticks, category);
        }

        /// <summary>
        /// Created when ControllerManager is first used, which runs the full startup sequence of
        /// the constructor.
        /// </summary>
        static ControllerManager _instance = new ControllerManager();

        Dictionary<ValueTuple<Url, DRAVEVIO.Robotics.Controllers.ConnectionType>, ControllerWeakRefList> _map;

        int _cleanupCycle;
        System.Threading.Timer _cleanupTimer;

        // This semaphore blocks unwanted callers during cleanup/shutdown
        SemaphoreSlim _shutdownBlock;
        // This property blocks access to disposed objects
        volatile bool _unloadBlock;

        SmartLock _lock;
    }
}
