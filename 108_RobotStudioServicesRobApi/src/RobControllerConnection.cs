using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Internal;
using RobotStudio.Services.RobApi.RobApi1;
using RobotStudio.Services.RobApi.RWS;
using RobotStudio.Services.RobApi.Transport;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// A connection to one controller. Connect finds the controller in netscan through
    /// RobApiSetup.LocalContext and opens a RobApi1 or an RWS connection; the subsystems
    /// (Controller, Rapid, IO ...) are reached through the properties.
    /// </summary>
    public abstract class RobControllerConnection
    {
        protected enum ConnectionState
        {
            Disconnected = 0,
            Connected = 1
        }

        internal readonly object _lock = new object();
        internal bool _connected;
        internal bool _disposing;
        internal SynchronizationContext _syncContext;
        internal IRobFileTransfer _fileTransfer;
        internal IRobFileTransfer _internalFileTransfer;
        internal readonly RobControllerInfo _ctrlInfo = new RobControllerInfo();

        private readonly ConcurrentDictionary<Type, object> _extensions = new ConcurrentDictionary<Type, object>();
        private int _executingCommandCount;
        private int _restartBlockCount;
        private TaskCompletionSource<object> _restartUnblocked;
        private string _loggedInUser = string.Empty;
        private bool _isDisposed;

        protected RobControllerConnection()
        {
            var tcs = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            tcs.SetResult(null);
            _restartUnblocked = tcs;
            CommandLogger = new RobCommandLogger(GetType().Name, RobApiSettings.TraceCommands);
        }

        #region Connect

        /// <summary>
        /// Hash function for the RWS license check; set by the host (HostingServices).
        /// </summary>
        public static Func<string, string> RwsLicenseFunc { get; set; }

        /// <summary>
        /// When set, a VC login on RobotWare 6.3 and later disables UAS on the controller.
        /// </summary>
        public static bool DisableUas { get; set; }

        public static Task<RobControllerConnection> Connect(string systemId)
        {
            return Connect(systemId, true, null, null, false);
        }

        public static Task<RobControllerConnection> Connect(string systemId, bool addToRobHostServices)
        {
            return Connect(systemId, true, null, null, addToRobHostServices);
        }

        /// <summary>
        /// id is a system id (a Guid, with or without a leading slash) or the address of a
        /// controller that netscan lists. The controller is looked up in the netscan of context
        /// (RobApiSetup.LocalContext when null). RobotWare 7 and later, or
        /// RobApiSettings.ProtocolPreference PreferRWS, gives an RWS connection; otherwise a
        /// RobApi1 connection. Events are posted to ctx, or to the caller's context when null.
        /// </summary>
        public static async Task<RobControllerConnection> Connect(string id, bool validateServerCertificate, SynchronizationContext ctx, IRobApiContext context, bool addToRobHostServices)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException(nameof(id));
            context = context ?? RobApiSetup.LocalContext;
            ctx = ctx ?? SynchronizationContext.Current;
            string key = id.TrimStart('/');

            IRobNetscanController ctrlInfo = await Task.Run(() =>
            {
                var netscan = context.GetNetscan();
                var info = netscan.GetControllerInfoFromSystemId(key);
                if (info == null)
                {
                    uint netscanId = netscan.GetNetscanIdFromUrl(key);
                    info = netscanId != 0 ? netscan.GetControllerInfoFromNetscanId(netscanId) : null;
                }
                return info;
            }).ConfigureAwait(false);
            if (ctrlInfo == null)
                throw new RobApiException(RobHResult.ROBAPI_E_NOTFOUND, "Controller not found in netscan: " + id);

            bool useRws = RobApiSettings.ProtocolPreference == RobApiProtocolPreference.PreferRWS
                || ctrlInfo.RobotWareVersion >= new Version(7, 0);
            if (useRws && validateServerCertificate && RobApiSetup.ValidateServerCertificate != null)
            {
                if (!await RobApiSetup.ValidateServerCertificate(ctrlInfo).ConfigureAwait(false))
                    throw new RobApiException(RobHResult.ROB_E_CONNECT, "The server certificate of " + ctrlInfo.SystemName + " was not accepted");
            }

            if (useRws)
            {
                int port = ctrlInfo.RobApi2PortNumber == 0 ? 443 : ctrlInfo.RobApi2PortNumber;
                return await RobControllerConnectionRWS.ConnectRWSInternal(context, ctrlInfo.IPAddress, port, ctx, addToRobHostServices).ConfigureAwait(false);
            }
            return await RobControllerConnectionRobApi1.ConnectRobApi1(context, ctrlInfo.SystemId, ctx, addToRobHostServices).ConfigureAwait(false);
        }

        #endregion

        #region Subsystems

        public abstract IRobController Controller { get; }
        public abstract IRobMastership Mastership { get; }
        public abstract IRobBoot Boot { get; }
        public abstract IRobRapid Rapid { get; }
        public abstract IRobDevices Devices { get; }
        public abstract IRobEventLog EventLog { get; }
        public abstract IRobConfiguration Configuration { get; }
        public abstract IRobIO IO { get; }
        public abstract IRobMotionControl Motion { get; }
        public abstract IRobJogging Jogging { get; }
        public abstract IRobInfoStream InfoStream { get; }
        public abstract IRobUser User { get; }
        public abstract IRobUAS UAS { get; }
        public abstract IRobIntegratedVision IntegratedVision { get; }
        public abstract IRobData RobData { get; }
        public abstract IRobBackupRestore BackupRestore { get; }
        public abstract IRobStream DeviceStream { get; }
        public abstract IRobSafetyController SafetyController { get; }
        public abstract IRobVirtualTime VirtualTime { get; }
        public abstract IRobVcKinematics VcKinematics { get; }
        public abstract IRobCertificateStore CertificateStore { get; }
        internal abstract IRobLegacy Legacy { get; }

        /// <summary>
        /// The user authorization system of RobotWare 7; null on a RobApi1 connection.
        /// </summary>
        public IRobUAS2 UAS2 { get; protected set; }

        public IRobVcPanel VcPanel { get; private set; }

        public RobMastershipHelper MastershipHelper { get; protected set; }

        #endregion

        #region State

        public RobControllerInfo ControllerInfo => _ctrlInfo;

        public abstract bool IsRWS { get; }

        internal abstract RobControllerConnection RootConnection { get; }

        /// <summary>
        /// The RWS connection this RobApi1 connection belongs to, if any.
        /// </summary>
        internal RobControllerConnectionRWS ParentRwsConnection { get; set; }

        public RobCredentials Credentials { get; protected set; }

        public bool IsConnected
        {
            get
            {
                lock (_lock)
                    return _connected && !_isDisposed;
            }
        }

        protected bool IsDisposed => _isDisposed;

        public bool LowBandwidthConnection { get; set; }

        /// <summary>
        /// RobotWare 7 controllers show their file system below a virtual root.
        /// </summary>
        public bool VirtualRoot => CheckVersion(7, 0, 0);

        /// <summary>
        /// RobotWare 6.3 and later take RAPID text as UTF-8 (GETU/SETU).
        /// </summary>
        public bool HasUnicodeSupport => CheckVersion(6, 3, 0);

        public SynchronizationContext SynchronizationContext => _syncContext;

        public IRobFileTransfer FileTransfer => _fileTransfer;

        internal IRobFileTransfer InternalFileTransfer => _internalFileTransfer;

        internal RobCommandLogger CommandLogger { get; }

        public DateTime LastWriteTime { get; private set; }

        internal int ExecutingCommandCount => _executingCommandCount;

        public string LoggedInUser => _loggedInUser;

        public event EventHandler LoggedInUserChanged;
        public event EventHandler ConnectionStateChanged;
        internal event EventHandler ConnectionStateChangedInternal;
        public event EventHandler Disposed;

        #endregion

        #region Login

        public Task Login(RobCredentials creds)
        {
            return Login(creds, CancellationToken.None, null);
        }

        public abstract Task Login(RobCredentials creds, CancellationToken localLoginCancellationToken, Action<int> localLoginProgress);

        public abstract Task LogoffUser();

        public abstract Task Restart(RobRestartMode mode);

        protected void SetLoggedInUser(string user)
        {
            if (_loggedInUser == user)
                return;
            _loggedInUser = user;
            RaiseEvent(LoggedInUserChanged);
        }

        /// <summary>
        /// A local login on a real controller must be accepted on the FlexPendant; it is refused
        /// unless RobApiSettings.AllowLocalLogin is set.
        /// </summary>
        protected void ConfirmLocalLogin(Action<int> progress, CancellationToken ct)
        {
            if (!RobApiSettings.AllowLocalLogin)
                throw new RobApiException(RobHResult.SYS_CTRL_E_UAS_REJECT, "Local login is not allowed");
            ct.ThrowIfCancellationRequested();
            progress(100);
        }

        /// <summary>
        /// The controller option a login requires (RobApiSettings.RequiredOption), or null.
        /// </summary>
        protected string GetRequiredOption()
        {
            return RobApiSettings.RequiredOption;
        }

        protected string GetOptionName(string option)
        {
            return option;
        }

        protected async Task CreateVcPanel()
        {
            if (VcPanel == null)
                VcPanel = await RobVcPanel.CreateAsync(this).ConfigureAwait(false);
        }

        #endregion

        #region Versions

        /// <summary>
        /// True when the RobotWare version of the controller is major.minor.build or later.
        /// </summary>
        public bool CheckVersion(int major, int minor = 0, int build = 0)
        {
            var v = ControllerInfo.RobotWareVersion;
            if (v == null)
                return false;
            return new Version(v.Major, v.Minor, Math.Max(v.Build, 0)) >= new Version(major, minor, build);
        }

        /// <summary>
        /// Null when the controller has RobotWare major.minor.build or later, otherwise the
        /// exception to report.
        /// </summary>
        public Exception VerifyVersion(int major, int minor, int build = 0)
        {
            if (CheckVersion(major, minor, build))
                return null;
            return new NotSupportedException($"Requires RobotWare {major}.{minor}.{build} or later; the controller has {ControllerInfo.RobotWareVersion}");
        }

        public void VerifyVersionThrow(int major, int minor, int build = 0)
        {
            var ex = VerifyVersion(major, minor, build);
            if (ex != null)
                throw ex;
        }

        /// <summary>
        /// Null when the controller has a RobotWare version below major.minor.build.
        /// </summary>
        public Exception VerifyVersionIsBelow(int major, int minor, int build = 0)
        {
            if (!CheckVersion(major, minor, build))
                return null;
            return new NotSupportedException($"Requires RobotWare below {major}.{minor}.{build}; the controller has {ControllerInfo.RobotWareVersion}");
        }

        #endregion

        #region Extensions

        /// <summary>
        /// The extension object of type T for this connection, created once through factory or
        /// the factory registered with RobApiSetup.RegisterExtension; null when there is none.
        /// </summary>
        public T GetExtension<T>(Func<RobControllerConnection, T> factory = null) where T : class
        {
            if (_extensions.TryGetValue(typeof(T), out var ext))
                return (T)ext;
            var create = factory ?? RobApiSetup.GetExtensionFactory<T>();
            if (create == null)
                return null;
            return (T)_extensions.GetOrAdd(typeof(T), _ => create(this));
        }

        public void SetExtension<T>(T extension) where T : class
        {
            _extensions[typeof(T)] = extension;
        }

        #endregion

        #region Subscriptions and mastership

        internal abstract Task Unsubscribe(uint cookie, bool throwOnFail);

        /// <summary>
        /// Unsubscribes without throwing; failures are reported to RobHostServices.
        /// </summary>
        public async Task TryUnsubscribe(uint cookie)
        {
            try
            {
                await Unsubscribe(cookie, false).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                RobHostServices.OnInternalException(ex, false);
            }
        }

        public async Task TryUnsubscribe(IEnumerable<uint> cookies)
        {
            foreach (var cookie in cookies.ToList())
                await TryUnsubscribe(cookie).ConfigureAwait(false);
        }

        public async Task TryReleaseMastership(RobMastershipResource resource)
        {
            try
            {
                await Mastership.TryRelease(resource).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                RobHostServices.OnInternalException(ex, false);
            }
        }

        #endregion

        #region RWS helpers

        /// <summary>
        /// The RWS connection of this connection: itself, its RWS overlay or its parent.
        /// </summary>
        internal RobControllerConnectionRWS GetRWS()
        {
            var rws = this as RobControllerConnectionRWS
                      ?? (this as RobControllerConnectionRobApi1)?.RwsConnection
                      ?? ParentRwsConnection;
            if (rws == null)
                throw new NotSupportedException("The connection to " + ControllerInfo.SystemName + " has no RWS connection");
            return rws;
        }

        #endregion

        #region Restart blocking

        /// <summary>
        /// While the returned object is not disposed, Restart waits.
        /// </summary>
        public IDisposable BlockRestart()
        {
            lock (_lock)
            {
                if (_restartBlockCount++ == 0)
                    _restartUnblocked = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            }
            return new RestartBlock(this);
        }

        internal Task RestartUnblocked
        {
            get
            {
                lock (_lock)
                    return _restartUnblocked.Task;
            }
        }

        private void UnblockRestart()
        {
            TaskCompletionSource<object> done = null;
            lock (_lock)
            {
                if (--_restartBlockCount == 0)
                    done = _restartUnblocked;
            }
            done?.TrySetResult(null);
        }

        private sealed class RestartBlock : IDisposable
        {
            private RobControllerConnection _conn;

            public RestartBlock(RobControllerConnection conn)
            {
                _conn = conn;
            }

            public void Dispose()
            {
                Interlocked.Exchange(ref _conn, null)?.UnblockRestart();
            }
        }

        #endregion

        #region Connection state

        internal void IncrementCommandCount(int delta)
        {
            Interlocked.Add(ref _executingCommandCount, delta);
        }

        protected void UpdateLastWriteTime()
        {
            LastWriteTime = DateTime.Now;
        }

        protected abstract Task OnDisconnect();

        protected abstract Task OnReconnect();

        protected Task SetConnectionState(ConnectionState state)
        {
            return SetConnectionState((int)state);
        }

        /// <summary>
        /// 1 = connected, 0 = disconnected. A change runs OnDisconnect or OnReconnect and then
        /// raises ConnectionStateChangedInternal and ConnectionStateChanged.
        /// </summary>
        protected async Task SetConnectionState(int connected)
        {
            bool isConnected = connected != 0;
            lock (_lock)
            {
                if (_connected == isConnected || _isDisposed)
                    return;
                _connected = isConnected;
            }
            if (RobApiSettings.TraceCommands)
                InternalLoggerHelper.AddToRobApiLog($"{_ctrlInfo.Name} connection state: " + (isConnected ? "Connected" : "Disconnected"));
            if (isConnected)
                await OnReconnect().ConfigureAwait(false);
            else
                await OnDisconnect().ConfigureAwait(false);
            ConnectionStateChangedInternal?.Invoke(this, EventArgs.Empty);
            RaiseEvent(ConnectionStateChanged);
        }

        private void RaiseEvent(EventHandler handler)
        {
            if (handler == null)
                return;
            if (_syncContext != null)
                _syncContext.Post(_ => Helper.SafeCallback(() => handler(this, EventArgs.Empty)), null);
            else
                Helper.SafeCallback(() => handler(this, EventArgs.Empty));
        }

        /// <summary>
        /// Marks the connection disposed, removes it from the shared connections and raises
        /// Disposed once. Subclasses close their transports after calling this.
        /// </summary>
        public virtual Task DisposeAsync()
        {
            lock (_lock)
            {
                if (_isDisposed)
                    return Task.FromResult<object>(null);
                _disposing = true;
                _isDisposed = true;
                _connected = false;
            }
            RobHostServices.RemoveSharedConnection(this);
            (VcPanel as IDisposable)?.Dispose();
            MastershipHelper?.Dispose();
            foreach (var ext in _extensions.Values.OfType<IDisposable>())
            {
                try
                {
                    ext.Dispose();
                }
                catch (Exception ex)
                {
                    RobHostServices.OnInternalException(ex, false);
                }
            }
            Disposed?.Invoke(this, EventArgs.Empty);
            return Task.FromResult<object>(null);
        }

        #endregion
    }
}
