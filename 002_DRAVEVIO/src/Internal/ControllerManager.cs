using System;

namespace Internal
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Diagnostics;

    using DRAVEVIO.Robotics.Controllers;

    using Url = DRAVEVIO.Robotics.Url;


    /// <content>
    /// This class is responsible for managing the internal controller sessions.
    /// </content>
    class ControllerManager
    {
        /// <summary>
        /// Cleanup period in milliseconds, taken from configuration; zero or less means no cleanup
        /// timer is created.
        /// </summary>
        private int _cleanupCycle;
        private Timer _cleanupTimer;
        /// <summary>
        /// Volatile so timer threads and callers see the shutdown flag at once; once set it is
        /// never cleared, so the manager cannot be reused after unload or exit.
        /// </summary>
        private volatile bool _unloadBlock = false;

        /// <summary>
        /// One link per controller URL, so all external Controller objects for the same URL share
        /// one internal session. Guarded by lock(this).
        /// </summary>
        private Dictionary<Url, ControllerLink> _map =
            new Dictionary<Url, ControllerLink>();

        /// <summary>
        /// Handle to singleton instance.
        /// </summary>
        static ControllerManager _instance = new ControllerManager();

        /// <summary>
        /// Singleton.
        /// </summary>
        ControllerManager()
        {
            // Configuration and adapter plug-ins must be loaded before the scanner starts or any
            // ControllerInternal is created.
            ConfigureAdapters();

            _cleanupCycle = CapiConfig.Instance.ControllerManagerCleanupCycle;

            // initiate network scanner to discover controllers
            NetworkScanner.Instance.GetControllers();

            // Gives the scanner a short head start before the manager is used; nothing waits for
            // scanning to finish.
            Thread.Sleep(200);

            Trace.WriteLine(typeof(ControllerManager).Assembly.FullName, "[PCSdk]");

            // Both events go to Shutdown, which returns early after the first call, so links are
            // disposed once whichever event fires first.
            AppDomain.CurrentDomain.DomainUnload += OnDomainUnload;
            AppDomain.CurrentDomain.ProcessExit += OnProcessExit;

            // The timer starts last so the first cleanup cannot run before the constructor has
            // finished.
            StartCleanup();
        }


        /// <summary>
        /// Gets the handle to the singleton instance.
        /// </summary>
        public static ControllerManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Gets a value indicating whether the AppDomain is unloading.
        /// </summary>
        public bool IsUnloading
        {
            get { return _unloadBlock; }
        }

        /// <summary>
        /// Get the internal controller, or create new one if it
        /// does not exist.
        /// </summary>
        /// <param name="external">Controller class.</param>
        /// <returns>Controller.</returns>
        public ControllerInternal GetController(DRAVEVIO.Robotics.Controllers.Controller external)
        {
            // After shutdown no new sessions may be created, because their links would never be
            // disposed.
            if (_unloadBlock == false)
            {
                return InternalGetController(external);
            }
            else
            {
                Trace.WriteLine("AppDomain is unloading, GetController( ... ) failed", "[ControllerManager.GetController()]");
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Configures communication adapters.
        /// </summary>
        static void ConfigureAdapters()
        {
            // ensure config is loaded before any controller objects are created
            var config = CapiConfig.Instance;

            // load plug-ins
            Adapters.Manager.Init();
        }

        /// <summary>
        /// Removes unused controller links.
        /// </summary>
        Stack<Url> DisposeControllerLinks(bool checkUsage)
        {
            // Collects keys rather than removing them here, since the dictionary cannot change
            // while it is being enumerated.
            Stack<Url> links = new Stack<Url>();

            foreach (KeyValuePair<Url, ControllerLink> pair in _map)
            {
                var entry = pair.Value;

                // check if the entry needs to be removed
                if (checkUsage == false || entry.InUse() == false)
                {
                    entry.Dispose();
                    links.Push(pair.Key);
                }
            }

            return links;
        }

        /// <summary>
        /// Get the internal controller, or create new one if it
        /// does not exist.
        /// </summary>
        /// <param name="external">Controller class.</param>
        /// <returns>Controller.</returns>
        ControllerInternal InternalGetController(DRAVEVIO.Robotics.Controllers.Controller external)
        {
            ControllerInternal ctrl = null;

            // get the URL from the controller instance
            var url = external.Url;

            // Serialises lookup and creation with cleanup, so a link is never created twice for
            // one URL or removed while a caller is attaching to it.
            lock (this)
            {
                // add entry if nessecary
                if (_map.ContainsKey(url) == false)
                {
                    // The session object is created only when no link exists for the URL yet;
                    // later calls reuse it.
                    _map.Add(url, new ControllerLink(
                        new ControllerInternal(url)));
                }

                var link = _map[url];

                // add or model class
                ctrl = link.AddExternal(external);
            }

            return ctrl;
        }

        /// <summary>
        /// Cleanup callback.
        /// </summary>
        /// <param name="state">Unused.</param>
        void OnCleanup(object state)
        {
            string category = "[ControllerManager.OnCleanup()]";
            DateTime t1 = DateTime.Now;
            Trace.WriteLine("Start:" +(_unloadBlock ? "Blocked" : string.Empty), category);
            // Skips work once shutdown has begun; a cleanup already inside the lock still finishes
            // before Shutdown disposes the links.
            if (_unloadBlock == false)
            {
                // the critical section is relatively short, so we won't
                // allow a parallel cleanup to occure, instead we allow it
                // to wait until this cleanup is finished
                lock (this)
                {
                    // remove all unused controllers
                    var abandoned = DisposeControllerLinks(true);

                    // batch update controller list
                    if (abandoned.Count > 0)
                    {
                        // Removal happens after enumeration, in one batch, still under the same
                        // lock.
                        RemoveLinks(abandoned);
                    }
                }
            }
            double dT = (DateTime.Now - t1).TotalMilliseconds;
            Trace.WriteLine("Stop, dT:" + dT.ToString(), category);
        }

        void OnDomainUnload(object sender, EventArgs e)
        {
            TraceTimestamp("[ControllerManager.OnDomainUnload(->)]");

            Shutdown();

            TraceTimestamp("[ControllerManager.OnDomainUnload(<-)]");
        }

        void OnProcessExit(object sender, EventArgs e)
        {
            TraceTimestamp("[ControllerManager.OnProcessExit(->)]");

            Shutdown();

            TraceTimestamp("[ControllerManager.OnProcessExit(<-)]");
        }

        /// <summary>
        /// Removes subscription links from the list of controllers.
        /// </summary>
        /// <param name="urls"></param>
        void RemoveLinks(IEnumerable<Url> urls)
        {
            foreach (Url url in urls)
            {
                _map.Remove(url);
            }
        }

        /// <summary>
        /// Shutdown the ControllerManager class.
        /// </summary>
        void Shutdown()
        {
            // Second and later calls return at once, so DomainUnload and ProcessExit together do
            // not shut down twice.
            if(_unloadBlock)
            {
                return;
            }
            _unloadBlock = true;

            // Stopped before taking the lock so no new timer callback is queued while a running
            // one holds the lock; it is stopped again inside the lock in case the timer was
            // replaced meanwhile.
            StopCleanup();

            lock (this)
            {
                StopCleanup();
                // The returned keys are ignored, so disposed links stay in the map; this is only
                // reached after new lookups are blocked.
                DisposeControllerLinks(false);
            }
        }

        /// <summary>
        /// Starts cleanup timer.
        /// </summary>
        void StartCleanup()
        {
            // A timer is created only for a positive period, so StopCleanup must allow a null
            // timer.
            if (_cleanupCycle > 0)
            {
                // The first run comes one full period after start, then repeats at that period.
                _cleanupTimer = new Timer(new TimerCallback(OnCleanup), null,
                    _cleanupCycle, _cleanupCycle);
            }
            string message = "CleanupCycle: " + _cleanupCycle.ToString();
            Trace.WriteLine(message, "[ControllerManager.StartCleanup()]");
        }

        /// <summary>
        /// Stops cleanup timer.
        /// </summary>
        void StopCleanup()
        {
            if (_cleanupTimer != null)
            {
                _cleanupTimer.Dispose();
                _cleanupTimer = null;
            }
        }

        static void TraceControllerNotFound(Url url)
        {
            string text = "Controller not found: " + url.ToString();
            Trace.WriteLine(text, "[ControllerManager]");
        }

        static void TraceControllerCreated(ControllerInternal ctrl)
        {
            string text = "Controller created: "
                + ctrl.Url.ToString();
            Trace.WriteLine(text, "[ControllerManager]");
        }

        static void TraceTimestamp(string category)
        {
            Trace.WriteLine(DateTime.Now.Ticks, category);
        }
    }
}
