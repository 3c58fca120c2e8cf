/*
 * Turns change notices from the shared internal network scanner into Found and Lost events, and
 * builds a wait handle on top of them for a given system starting. Each watcher scans at
 * construction and adds every result to the internal scanner's cache, so later Lost notices can be
 * matched to known controllers. NetworkWatcherEventArgs decodes a raw notice from the adapter into
 * a reason and, where possible, a ControllerInfo. SystemStartedEvent signals once a Found event
 * reports the wanted system id.
 */
namespace DRAVEVIO.Robotics.Controllers.Discovery
{
    using DRAVEVIO.Robotics;
    using Adapters;
    using DRAVEVIO.Robotics.Controllers.Internal;
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Threading;

    public sealed class NetworkWatcher : IDisposable
    {
        private NetworkScannerInternal _scannerInternal = NetworkScannerInternal.Instance;
        private volatile bool _enabled;
        private NetworkScanner _netScanner = new NetworkScanner();

        public NetworkWatcher() : this(false, null)
        {
            this._netScanner.Scan();
            foreach (ControllerInfo info in this._netScanner.Controllers)
            {
                this._scannerInternal.AddCachedController(info);
            }
        }

        public NetworkWatcher(ControllerInfo[] controllers) : this(false, controllers)
        {
            this._netScanner.Scan();
            foreach (ControllerInfo info in this._netScanner.Controllers)
            {
                this._scannerInternal.AddCachedController(info);
            }
        }

        public NetworkWatcher(ControllerInfo[] controllers, bool enableRaisingEvents) : this(enableRaisingEvents, controllers)
        {
            this._netScanner.Scan();
            foreach (ControllerInfo info in this._netScanner.Controllers)
            {
                this._scannerInternal.AddCachedController(info);
            }
        }

        public NetworkWatcher(ControllerInfoCollection controllers) : this(false, controllers)
        {
            this._netScanner.Scan();
            foreach (ControllerInfo info in this._netScanner.Controllers)
            {
                this._scannerInternal.AddCachedController(info);
            }
        }

        public NetworkWatcher(ControllerInfoCollection controllers, bool enableRaisingEvents) : this(enableRaisingEvents, controllers)
        {
            this._netScanner.Scan();
            foreach (ControllerInfo info in this._netScanner.Controllers)
            {
                this._scannerInternal.AddCachedController(info);
            }
        }

        public NetworkWatcher(bool enableRaisingEvents) : this(enableRaisingEvents, null)
        {
            this._netScanner.Scan();
            foreach (ControllerInfo info in this._netScanner.Controllers)
            {
                this._scannerInternal.AddCachedController(info);
            }
        }

        /// <summary>
        /// Enables events before scanning, so the Changed subscription is already in place while
        /// the cache is being filled.
        /// </summary>
        private NetworkWatcher(bool enableRaisingEvents, IEnumerable controllers)
        {
            if (enableRaisingEvents)
            {
                this.EnableRaisingEvents = true;
            }
            this._netScanner.Scan();
            foreach (ControllerInfo info in this._netScanner.Controllers)
            {
                this._scannerInternal.AddCachedController(info);
            }
        }

        public event EventHandler<NetworkWatcherEventArgs> Found;

        public event EventHandler<NetworkWatcherEventArgs> Lost;

        /// <summary>
        /// Each assignment of true adds one Changed subscription and each assignment of false
        /// removes one. An ArgumentException from the removal is rethrown as
        /// InvalidOperationException.
        /// </summary>
        public bool EnableRaisingEvents
        {
            get
            {
                return this._enabled;
            }
            set
            {
                this._enabled = value;
                if (this._enabled)
                {
                    this._scannerInternal.Changed += new EventHandler<NetworkWatcherEventArgs>(this.OnEvent);
                }
                else
                {
                    try
                    {
                        this._scannerInternal.Changed -= new EventHandler<NetworkWatcherEventArgs>(this.OnEvent);
                    }
                    catch (ArgumentException)
                    {
                        throw new InvalidOperationException("Could not set EnableRaisingEvents. Is it false already?");
                    }
                }
            }
        }

        /// <summary>
        /// Disposing only switches events off.
        /// </summary>
        public void Dispose()
        {
            this.EnableRaisingEvents = false;
        }

        /// <summary>
        /// The _enabled check drops notices that arrive after events are switched off. Only an
        /// exact New reason raises Found, and any reason carrying the Lost bit raises Lost; other
        /// reasons, such as Updated alone, raise nothing. The handler is copied into a local before
        /// the null check, so an unsubscribe between the check and the call cannot make it null.
        /// </summary>
        private void OnEvent(object sender, NetworkWatcherEventArgs e)
        {
            if (this._enabled)
            {
                EventHandler<NetworkWatcherEventArgs> handler = null;
                if (e.Reason == ChangeReasons.New)
                {
                    handler = this.Found;
                }
                else if ((e.Reason & ChangeReasons.Lost) == ChangeReasons.Lost)
                {
                    handler = this.Lost;
                }
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }
    }

    public class NetworkWatcherEventArgs : ControllerEventArgs
    {
        private ControllerInfo _info;
        private ChangeReasons _reason;

        public NetworkWatcherEventArgs()
        {
        }

        private static void AddCachedController(ControllerInfo info)
        {
            NetworkScannerInternal.Instance.AddCachedController(info);
        }

        /// <summary>
        /// Casts the raw value to the flag enum, except that 9 is treated as New. Every result
        /// other than New or Updated then gets the Lost bit. Collision is added only when the value
        /// after that step equals IPAddress or SystemId exactly.
        /// </summary>
        private static ChangeReasons Convert(int reason)
        {
            ChangeReasons tmp = (ChangeReasons)reason;
            if (reason == 9)
            {
                tmp = ChangeReasons.New;
            }
            if (tmp != ChangeReasons.New && tmp != ChangeReasons.Updated)
            {
                tmp |= ChangeReasons.Lost;
            }
            if (tmp == ChangeReasons.IPAddress || tmp == ChangeReasons.SystemId)
            {
                tmp |= ChangeReasons.Collision;
            }
            return tmp;
        }

        private static ControllerInfo GetCachedController(int id)
        {
            return NetworkScannerInternal.Instance.GetCachedController(id);
        }

        /// <summary>
        /// For New, the full info is fetched from the adapter and added to the cache; a failure
        /// there is traced and leaves Controller null. For a Lost reason, the info comes from the
        /// cache, and a missing entry is traced and also leaves Controller null. Any other reason
        /// leaves Controller null. The reason is stored in every case.
        /// </summary>
        internal void Unpack(NetscanAdapter adapter)
        {
            string tmp = "NetworkScanner";
            NetscanChangedInfo info = adapter.Unpack();
            ChangeReasons reason = Convert(info.Reason);
            ControllerInfo info2 = null;
            if (reason == ChangeReasons.New)
            {
                try
                {
                    info2 = adapter.GetInfo(info.NetscanId);
                    AddCachedController(info2);
                }
                catch (Exception exception)
                {
                    Trace.WriteLine(exception.Message, tmp);
                }
            }
            else if ((reason & ChangeReasons.Lost) == ChangeReasons.Lost)
            {
                info2 = GetCachedController(info.NetscanId);
                if (info2 == null)
                {
                    TraceBadNetscanId();
                }
            }
            this._info = info2;
            this._reason = reason;
        }

        private static void TraceBadNetscanId()
        {
            string tmp = "NetworkScanner";
            Trace.WriteLine("NetworkScanner cache doesn't contain information about Controller", tmp);
        }

        public ControllerInfo Controller
        {
            get
            {
                return this._info;
            }
        }

        public ChangeReasons Reason
        {
            get
            {
                return this._reason;
            }
        }
    }

    /// <summary>
    /// Uses a manual-reset event, so once the system has been seen the handle stays signalled for
    /// every later wait until it is disposed.
    /// </summary>
    public sealed class SystemStartedEvent : WaitHandle
    {
        private ManualResetEvent _event = new ManualResetEvent(false);
        private readonly Guid _systemId;
        private readonly NetworkWatcher _watcher;

        /// <summary>
        /// Subscribes at once, but Found only fires while the watcher has EnableRaisingEvents set.
        /// </summary>
        public SystemStartedEvent(NetworkWatcher watcher, Guid systemId)
        {
            this._watcher = watcher;
            this._systemId = systemId;
            this._watcher.Found += new EventHandler<NetworkWatcherEventArgs>(this.OnNewController);
        }

        /// <summary>
        /// Unsubscribes before closing the inner event, so no later Found event reaches the closed
        /// event.
        /// </summary>
        protected override void Dispose(bool explicitDisposing)
        {
            this._watcher.Found -= new EventHandler<NetworkWatcherEventArgs>(this.OnNewController);
            this._event.Close();
            base.Dispose(explicitDisposing);
        }

        /// <summary>
        /// Ignores null arguments, reasons other than New, and notices without controller info; it
        /// sets the event only on an exact system id match.
        /// </summary>
        private void OnNewController(object sender, NetworkWatcherEventArgs e)
        {
            if (((e != null) && (e.Reason == ChangeReasons.New)) && (e.Controller != null))
            {
                ControllerInfo controller = e.Controller;
                if (controller.SystemId == this._systemId)
                {
                    this._event.Set();
                }
            }
        }

        /// <summary>
        /// Exposes the inner event's handle; assigning to it always throws.
        /// </summary>
        [Obsolete("No longer supported")]
        public override IntPtr Handle
        {
            get
            {
                return this._event.Handle;
            }
            set
            {
                throw new InvalidOperationException();
            }
        }

        public override bool WaitOne()
        {
            // An infinite timeout blocks until the system is reported as started.
            return this.WaitOne(Timeout.Infinite, false);
        }

        /// <summary>
        /// Throws InvalidOperationException when the watcher is not raising events, because this
        /// object's event could then never be set.
        /// </summary>
        public override bool WaitOne(int millisecondsTimeout, bool exitContext)
        {
            if (!this._watcher.EnableRaisingEvents)
            {
                throw new InvalidOperationException();
            }
            return this._event.WaitOne(millisecondsTimeout, exitContext);
        }

        public override bool WaitOne(TimeSpan timeout, bool exitContext)
        {
            // The whole TimeSpan is converted to milliseconds.
            return this.WaitOne((int)timeout.TotalMilliseconds, exitContext);
        }
    }
}
