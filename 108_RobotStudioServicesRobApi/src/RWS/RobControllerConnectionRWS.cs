/*
 * Connects to a robot controller over RWS and exposes the controller's service areas as
 * sub-objects that share this connection. RWS here means an HTTPS client plus a subscription
 * manager. A connection is built either from a netscan entry or, through ConnectRWSInternal,
 * alongside a RobApi1 connection; in the second case Login and low-numbered unsubscribes also go
 * to the RobApi1 connection. Login replaces the HTTPS client, registers with the controller,
 * checks a required option, sets up file transfer and reconnects subscriptions. When the link
 * drops, OnDisconnect tears down the client and a background loop retries once a second until a
 * fresh client passes a connection test.
 */
using System;
using System.Linq;
using System.Net;
using System.Timers;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;

using RobotStudio.Services.RobApi.Transport;
using RobotStudio.Services.RobApi.RobApi1;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.RWS
{
    internal partial class RobControllerConnectionRWS:RobControllerConnection
    {
        private string _ipAddress;
        private int _port;
        /// <summary>
        /// Owns the event subscriptions. Its ConnectionClosed event moves this connection to
        /// Disconnected.
        /// </summary>
        private IRwsSubscriptionManager _subscriptionManager;

        /// <summary>
        /// Builds a connection straight from a netscan entry, with no RobApi1 connection behind it.
        /// The keep-alive handler is wired here, but the timer itself is started only by
        /// LoginWhenParentIsRobApi1.
        /// </summary>
        internal RobControllerConnectionRWS(IRobApiContext robApiContext, IRobNetscanController ctrlInfo, SynchronizationContext ctx) : this(robApiContext, ctrlInfo.Type)
        {
            _ipAddress = ctrlInfo.IPAddress;
            _port = ctrlInfo.RobApi2PortNumber;
            // A netscan entry with port 0 falls back to 443, the standard HTTPS port.
            if (_port == 0)
            {
                _port = 443;
            }
            _syncContext = ctx;
            ControllerInfo.Update(ctrlInfo);
            _keepAliveTimer.Elapsed += OnKeepAliveEvent;
            _keepAliveTimer.AutoReset = true;
            // Starts a controller state subscription with an empty handler and does not wait for
            // it, so the constructor returns before the subscription exists.
            Controller.SubscribeOnStateChange(_ => { }).ConfigureAwait(false);
        }

        /// <summary>
        /// Lets the first Login always log in on the RobApi1 connection, whatever credentials are
        /// stored.
        /// </summary>
        private bool _firstLogin = true;

        /// <summary>
        /// Shared by both public constructors. It builds every service object around this
        /// connection before any client exists, so none of them may reach RwsClient during
        /// construction.
        /// </summary>
        private RobControllerConnectionRWS(IRobApiContext robApiContext, RobCtrlType ctrlType)
        {
            BackupRestore = new RobBackupRestoreRWS(this);
            Boot = new RobBootRWS(this);
            Configuration = new RobConfigurationRWS(this);
            Controller = new RobControllerRWS(this);
            RobData = new RobDataRWS(this);
            Devices = new RobDevicesRWS(this);
            EventLog = new RobEventLogRWS(this);
            // InfoStream is created only when the log server setting is on; otherwise it stays
            // null.
            if (RobApiSettings.UseLogServer)
            {
                InfoStream = new RobInfoStreamRWS(this);
            }
            IO = new RobIORWS(this);
            IntegratedVision = new RobIntegratedVisionRWS(this);
            Jogging = new RobJoggingRWS(this);
            Mastership = new RobMastershipRWS(this);
            MastershipHelper = new RobMastershipHelper(this);
            Motion = new RobMotionControlRWS(this);
            Rapid = new RobRapidRWS(this);
            SafetyController = new RobSafetyControllerRWS(this);
            DeviceStream = new RobStreamRWS(this);
            User = new RobUserRWS(this);
            UAS2 = new RobUAS2RWS(this);
            CertificateStore = new RobCertificateStoreRWS(this);
            Legacy = new RobLegacyRWS(this);

            RobApiContext = robApiContext;

            _subscriptionManager = new RwsSubscriptionManager(this);
            _subscriptionManager.ConnectionClosed += _subscriptionManager_ConnectionClosed;

            // Only non-RC controller types get virtual time and VC kinematics; for RC both
            // properties stay null.
            if (ctrlType != RobCtrlType.RC)
            {
                VirtualTime = new RobVirtualTimeRWS(this);
                VcKinematics = new RobVcKinematicsRWS(this);
            }
        }

        /// <summary>
        /// Pairs this connection with an existing RobApi1 connection and sets the back reference on
        /// it. The controller type and info come from the RobApi1 side.
        /// </summary>
        public RobControllerConnectionRWS(IRobApiContext robApiContext, RobControllerConnectionRobApi1 robapi1Connection, string ipAddress, int port, SynchronizationContext ctx) : this(robApiContext, robapi1Connection.ControllerInfo.Type)
        {
            _syncContext = ctx;
            _ipAddress = ipAddress;
            _port = port;
            RobApi1Connection = robapi1Connection;
            robapi1Connection.ParentRwsConnection = this;

            ControllerInfo.Update(robapi1Connection.ControllerInfo);
        }

        /// <summary>
        /// Fires every 180000 ms, that is every 3 minutes, once started.
        /// </summary>
        private System.Timers.Timer _keepAliveTimer = new System.Timers.Timer(180000);

        #region Properties

        public override bool IsRWS
        {
            get
            {
                return true;
            }
        }

        internal IRwsClient RwsClient { get; private set; }

        internal IRobApiContext RobApiContext { get; }

        internal RobControllerConnectionRobApi1 RobApi1Connection { get; private set; }

        internal RobControllerConnectionRobApi1 ParentRobApi1Connection { get; set; }

        /// <summary>
        /// Returns the parent RobApi1 connection when one is set, otherwise this connection itself.
        /// </summary>
        internal override RobControllerConnection RootConnection
        {
            get
            {
                return ParentRobApi1Connection ?? (RobControllerConnection)this;
            }
        }

        public override IRobController Controller { get; }

        public override IRobMastership Mastership { get; }

        public override IRobBoot Boot { get; }

        public override IRobRapid Rapid { get; }

        public override IRobDevices Devices { get; }

        public override IRobEventLog EventLog { get; }

        public override IRobConfiguration Configuration { get; }

        public override IRobIO IO { get; }


        public override IRobMotionControl Motion { get; }

        public override IRobJogging Jogging { get; }

        public override IRobInfoStream InfoStream { get; }

        public override IRobUser User { get; }

        /// <summary>
        /// Always throws, because the RWS side offers the UAS2 object instead.
        /// </summary>
        public override IRobUAS UAS
        {
            get
            {
                throw new NotSupportedException("Not supported on 7.x");
            }
        }

        public override IRobIntegratedVision IntegratedVision { get; }

        public override IRobData RobData { get; }

        public override IRobBackupRestore BackupRestore { get; }

        public override IRobStream DeviceStream { get; }

        public override IRobSafetyController SafetyController { get; }

        public override IRobVirtualTime VirtualTime { get; }

        public override IRobVcKinematics VcKinematics { get; }

        public override IRobCertificateStore CertificateStore { get; }

        internal override IRobLegacy Legacy { get; }

        #endregion Properties

        #region Infrastructure

        /// <summary>
        /// Finds the controller in netscan, then connects RobApi1 by the entry's SystemId and wraps
        /// that connection. It awaits the state subscription before returning, so callers get a
        /// connection that already receives state changes.
        /// </summary>
        internal static async Task<RobControllerConnection> ConnectRWSInternal(IRobApiContext robApiContext,
            string ipAddress, int port, SynchronizationContext ctx, bool addToRobHostServices)
        {
            // Runs the netscan query on a thread-pool thread so the caller's context is not
            // blocked.
            var ctrlInfos = await Task.Run(() => robApiContext.GetNetscan().GetAllControllerInfos()).ConfigureAwait(false);
            // A VC entry has to match the port as well as the IP, because several virtual
            // controllers can share one address. For other types the IP alone is enough. The
            // result can be null, and the connect then fails as not found in netscan.
            var ctrlInfo = ctrlInfos.FirstOrDefault(rci => rci.IPAddress == ipAddress && (rci.RobApi2PortNumber == port || rci.Type != RobCtrlType.VC));
            if (ctrlInfo == null)
            {
                throw new RobApiException(RobHResult.ROBAPI_E_NOTFOUND, "Controller not found in netscan: " + ipAddress + ":" + port);
            }

            var robapi1ConnBase = await RobControllerConnectionRobApi1.ConnectRobApi1(robApiContext, ctrlInfo.SystemId, ctx, addToRobHostServices).ConfigureAwait(false);
            var robapi1Conn = (RobControllerConnectionRobApi1) robapi1ConnBase;
            var rwsConn = new RobControllerConnectionRWS(robApiContext, robapi1Conn, ipAddress, port, ctx);
            // Marks the connection connected under the shared lock before the first subscription
            // is made.
            lock (rwsConn._lock)
            {
                rwsConn._connected = true;
            }

            await rwsConn.Controller.SubscribeOnStateChange(_ => { }).ConfigureAwait(false);

            return rwsConn;
        }

        /// <summary>
        /// Refreshes the netscan data under the lock. Unlike the constructors, it takes the port
        /// from RwsPort, and a 0 there also becomes 443.
        /// </summary>
        internal void UpdateControllerInfo(IRobNetscanController ctrlInfo)
        {
            lock (_lock)
            {
                _ctrlInfo.Update(ctrlInfo);
                _port = _ctrlInfo.RwsPort;
                if(_port == 0)
                {
                    _port = 443;
                }
            }
        }

        /// <summary>
        /// Disposes in a fixed order: the RobApi1 connection first, then the base, then the
        /// subscriptions, then the HTTPS client, and last the keep-alive timer.
        /// </summary>
        public override async Task DisposeAsync()
        {
            if (RobApi1Connection != null)
            {
                await RobApi1Connection.DisposeAsync().ConfigureAwait(false);
            }

            await base.DisposeAsync().ConfigureAwait(false);

            await _subscriptionManager.Disconnect().ConfigureAwait(false);

            var rwsClient = RwsClient;
            if (rwsClient != null)
            {
                await rwsClient.DisposeAsync().ConfigureAwait(false);
            }

            RwsClient = null;
            _keepAliveTimer.Dispose();
        }
        #region Web Socket

        /// <summary>
        /// Runs as async void, so any exception is caught and reported here; an unhandled one would
        /// escape to the context that raised the event.
        /// </summary>
        async void _subscriptionManager_ConnectionClosed(object sender, EventArgs e)
        {
            InternalLoggerHelper.AddToRobApiLog("--OnWebSocketClose");
            try
            {
                await SetConnectionState(ConnectionState.Disconnected);
            }
            catch (Exception ex)
            {
                RobHostServices.OnInternalException(ex, true);
            }
        }

        internal Task<uint> Subscribe(string resource, Action<IRwsResponseItem> eventHandler,
            SynchronizationContext syncCtx = null, RwsEventPriority priority = RwsEventPriority.Medium,
            bool suppressInitialEvent = false, Action<byte[]> pbCallback = null)
        {
            return _subscriptionManager.Subscribe(resource, eventHandler, syncCtx, priority, suppressInitialEvent, pbCallback);
        }

        /// <summary>
        /// Routes by cookie value: a cookie of 100000 or more, such as 100000, goes to the
        /// subscription manager, while 99999 goes to the RobApi1 connection.
        /// </summary>
        internal override async Task Unsubscribe(uint cookie, bool throwOnFail)
        {
            if (cookie >= 100000)
            {
                await _subscriptionManager.Unsubscribe(cookie).ConfigureAwait(false);
            }
            else
            {
                await RobApi1Connection.Unsubscribe(cookie, throwOnFail).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Drops the subscriptions and the client, then starts TryReconnect without awaiting it, so
        /// this method returns while reconnection goes on in the background.
        /// </summary>
        protected override async Task OnDisconnect()
        {
            await _subscriptionManager.Disconnect().ConfigureAwait(false);

            var rwsClient = RwsClient;
            if (rwsClient != null)
            {
                await rwsClient.DisposeAsync().ConfigureAwait(false);
            }

            RwsClient = null;

            TryReconnect();
        }

        /// <summary>
        /// Polls once a second using a probe client of its own. The finally block disposes that
        /// probe client, so it is never kept as RwsClient. Reaching Connected is the only exit
        /// apart from disposal or an exception.
        /// </summary>
        async void TryReconnect()
        {
            IRwsClient tmpClient = null;

            try
            {
                while (true)
                {
                    await Task.Delay(1000);

                    if (IsDisposed)
                    {
                        InternalLoggerHelper.AddToRobApiLog("TryReconnect: Disposed");
                        return;
                    }

                    // A VC can come back on a different port, so each round discards the previous
                    // probe client and looks the port up again from netscan by SystemId.
                    if(ControllerInfo.Type == RobCtrlType.VC)
                    {
                        if(tmpClient != null)
                        {
                            var oldClient = tmpClient;
                            tmpClient = null;
                            await oldClient.DisposeAsync();
                        }

                        // This waits while a RobApi1 connection exists but is down; with no
                        // RobApi1 connection the check passes.
                        if(!(RobApi1Connection?.IsConnected ?? true))
                        {
                            continue;
                        }

                        uint netscanId = await Task.Run(() => RobApiContext.GetNetscan().GetNetscanIdFromSystemId(ControllerInfo.SystemId));

                        // The id is unsigned, so this only skips the case where netscan returns 0
                        // for the system.
                        if (netscanId <= 0)
                        {
                            continue;
                        }

                        var ctrlInfo = await Task.Run(() => RobApiContext.GetNetscan().GetControllerInfoFromNetscanId(netscanId));
                        if (ctrlInfo == null)
                        {
                            continue;
                        }

                        _port = ctrlInfo.RobApi2PortNumber;
                    }

                    // On non-VC controllers a client that connected but failed the test is kept
                    // and tested again on the next round.
                    if (tmpClient == null)
                    {
                        var url = string.Format("https://{0}:{1}", _ipAddress, _port);

                        tmpClient = RobApiContext.CreateRwsClient(url, Credentials.NetworkCredentials, ControllerInfo.SystemId, SynchronizationContext, CommandLogger);

                        try
                        {
                            var tmpClientForTask = tmpClient;
                            await tmpClientForTask.ConnectAsync();
                        }
                        catch
                        {
                            // A failed connect only clears the probe client, so the loop tries
                            // again after the next delay.
                            tmpClient = null;
                        }
                    }

                    var worked = tmpClient != null;

                    if (worked)
                    {
                        var tmpClientForTask = tmpClient;
                        worked = await tmpClientForTask.TestConnection();
                    }

                    if (RobApiSettings.TraceCommands)
                    {
                        InternalLoggerHelper.AddToRobApiLog("TryReconnect: " + worked.ToString());
                    }

                    if (worked)
                    {
                        break;
                    }
                }

                await SetConnectionState(ConnectionState.Connected);
            }
            catch (Exception ex)
            {
                RobHostServices.OnInternalException(ex, true);
            }
            finally
            {
                if (tmpClient != null)
                {
                    await tmpClient.DisposeAsync();
                }
            }
        }


        /// <summary>
        /// Logs in again with the stored credentials. If that login fails, the user and credentials
        /// are cleared, so later reconnects skip the login.
        /// </summary>
        protected override async Task OnReconnect()
        {
            if (Credentials != null)
            {
                try
                {
                    await Login(Credentials).ConfigureAwait(false);
                }
                catch (RobApiException)
                {
                    SetLoggedInUser(string.Empty);
                    Credentials = null;
                }
            }

        }



        /// <summary>
        /// Registers this client session with the controller. When a license function is set, it
        /// first GETs /login to obtain the session cookie and sends the function's hash of it. When
        /// a uid is given, it impersonates that user before registering.
        /// </summary>
        private async Task RegisterClient(RobCredentials creds, uint? impersonateUid = null)
        {
            string hash = null;
            if (RobControllerConnection.RwsLicenseFunc != null)
            {
                await RwsClient.TryGetAsync("/login", "2.0").ConfigureAwait(false);
                var sessionCookie = await RwsClient.TryGetCookieValue("-http-session-").ConfigureAwait(false);
                if (sessionCookie != null)
                {
                    hash = RobControllerConnection.RwsLicenseFunc(sessionCookie);
                }
            }
            if (impersonateUid != null)
            {
                await RwsClient.PostAsync("/users/impersonate", string.Format("uid={0}", impersonateUid.Value), "2.0").ConfigureAwait(false);
            }
            var cp = RobApiSetup.ClientProperties;
            var ulocale = creds.Local ? "local" : "remote";
            var application = String.IsNullOrEmpty(creds.Application) ? "unknown" : creds.Application;
            // The form body carries the client name and location from the setup properties.
            // ulocale is local or remote from the credentials, and the application name defaults
            // to unknown.
            var data = "username=" + cp.ClientName
                + "&application=" + application
                + "&location=" + cp.ClientLocation
                + "&ulocale=" + ulocale;
            if (hash != null)
            {
                data += "&hash=" + hash;
            }

            // The register call is retried on /users only for the one HResult caught below; any
            // other failure propagates.
            try
            {
                await RwsClient.PostAsync("/users/register", data, "2.0").ConfigureAwait(false);
            }
            catch (RobApiException exp) when (exp.HResult == -1073414146)
            {
                // Fall back to old method in case of old controller
                await RwsClient.PostAsync("/users", data, "2.0").ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Used when the parent is a RobApi1 connection. It connects a new client, registers under
        /// the given uid and starts the keep-alive timer. It does not connect subscriptions or set
        /// up file transfer.
        /// </summary>
        internal async Task LoginWhenParentIsRobApi1(RobCredentials creds, uint uid)
        {
            if (RobApiSettings.TraceCommands)
            {
                InternalLoggerHelper.AddToRobApiLog("RWS-Login Begin");
            }

            var url = string.Format("https://{0}:{1}", _ipAddress, _port);

            RwsClient = RobApiContext.CreateRwsClient(url, creds.NetworkCredentials, ControllerInfo.SystemId, SynchronizationContext, CommandLogger);
            await RwsClient.ConnectAsync().ConfigureAwait(false);
            Credentials = creds;
            await RegisterClient(creds, uid).ConfigureAwait(false);
            _keepAliveTimer.Start();
            if (RobApiSettings.TraceCommands)
            {
                InternalLoggerHelper.AddToRobApiLog("RWS-Login End");
            }
        }

        /// <summary>
        /// Sends a cheap controller-name request on each tick, but only while the parent RobApi1
        /// connection is up and a client exists. The result is discarded.
        /// </summary>
        private async void OnKeepAliveEvent(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Application level keep alive.
                if (ParentRobApi1Connection.IsConnected)
                {
                    var tmpRwsClient = RwsClient;
                    if (tmpRwsClient != null)
                    {
                        await Controller.GetControllerName().ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                RobHostServices.OnInternalException(ex, true);
            }
        }

        /// <summary>
        /// The order matters here. Subscriptions are disconnected before the old client is
        /// disposed, and the new client is connected and registered before the option check, the
        /// file-transfer setup and the subscription reconnect, since those all use it.
        /// </summary>
        public override async Task Login(RobCredentials creds, CancellationToken localLoginCancellationToken, Action<int> localLoginProgress)
        {
            if (RobApiSettings.TraceCommands)
            {
                InternalLoggerHelper.AddToRobApiLog("RWS-Login Begin");
            }

            // Logs off any previous user first. An invalid-CID error is ignored, and LogoffUser
            // clears Credentials even if the logout request fails.
            if (Credentials != null)
            {
                try
                {
                    await LogoffUser().ConfigureAwait(false);
                }
                catch (RobApiException ex) when (ex.RobHResult == RobHResult.SYS_CTRL_E_INVALID_CID)
                {
                    // It is legal that there is not a logged in user
                }
            }

            if (RobApi1Connection != null)
            {
                // Runs the RobApi1 login on the first call, or when creds is not the very object
                // stored in Credentials; LogoffUser above has cleared Credentials if it ran.
                if (_firstLogin || !ReferenceEquals(creds, Credentials))
                {
                    _firstLogin = false;
                    await RobApi1Connection.Login(creds).ConfigureAwait(false);
                }
            }

            await _subscriptionManager.Disconnect().ConfigureAwait(false);

            var oldClient = RwsClient;
            if (oldClient != null)
            {
                await oldClient.DisposeAsync().ConfigureAwait(false);
            }

            var url = string.Format("https://{0}:{1}", _ipAddress, _port);
            
            RwsClient = RobApiContext.CreateRwsClient(url, creds.NetworkCredentials, ControllerInfo.SystemId, SynchronizationContext, CommandLogger);
            await RwsClient.ConnectAsync().ConfigureAwait(false);
            Credentials = creds;

            // To make it easy to get the client from extensions
            this.SetExtension(RwsClient);

            await RegisterClient(creds, RobApi1Connection?.Uid).ConfigureAwait(false);

            // If the setup names a required option and the controller lacks it, login fails here,
            // after the client is already registered.
            var requiredOption = GetRequiredOption();
            if (!String.IsNullOrEmpty(requiredOption))
            {
                var present = await Controller.IsOptionPresent(requiredOption);
                if (!present)
                {
                    throw new RobApiException(RobHResult.ROB_E_PCIN_NOT_PRESENT, null, GetOptionName(requiredOption));
                }
            }
            // File transfer and the logged-in user name are set together under the lock, so other
            // code never sees one updated without the other.
            lock (_lock)
            {
                _fileTransfer = RobApiContext.CreateFileTransfer(this, creds.NetworkCredentials, false);
                _internalFileTransfer = _fileTransfer;

                SetLoggedInUser(creds.UserName);
            }

            await _subscriptionManager.Connect().ConfigureAwait(false);

            if (ControllerInfo.Type == RobCtrlType.VC)
            {
                await CreateVcPanel().ConfigureAwait(false);
            }

            // Make sure controller info is up to date
            await PopulateControllerInfo().ConfigureAwait(false);

            if (RobApiSettings.TraceCommands)
            {
                InternalLoggerHelper.AddToRobApiLog("RWS-Login End");
            }
        }

        /// <summary>
        /// Looks the controller up again in netscan by SystemId on a thread-pool thread. If it is
        /// not found, a plain Exception fails the whole Login, even though the client and
        /// subscriptions are already connected.
        /// </summary>
        private async Task PopulateControllerInfo()
        {
            await Task.Run(() =>
            {
                var newri = RobApi1ExtensionMethods.GetControllerInfoFromSystemId(RobApiContext.GetNetscan(), _ctrlInfo.SystemId);
                if (newri != null)
                {
                    lock (_lock)
                    {
                        InternalLoggerHelper.AddToRobApiLog(string.Format("RWS - Updated controller info from Netscan. Old id={0} New id={1}", _ctrlInfo.NetscanId, newri.NetscanId));
                        _ctrlInfo.Update(newri);
                    }
                }
                else
                {
                    throw new Exception("Could not get controller info from system id.");
                }
            });
        }

        /// <summary>
        /// Clears Credentials first, so a later OnReconnect will not log in again. RwsClient is set
        /// to null before the old client is disposed, so other code reading it gets null rather
        /// than a disposed client.
        /// </summary>
        public override async Task LogoffUser()
        {
            Credentials = null;

            var oldClient = RwsClient;

            if (oldClient != null)
            {
                await oldClient.GetSingleAsync("/logout", "2.0").ConfigureAwait(false);
                _keepAliveTimer.Enabled = false;
                RwsClient = null;
                await oldClient.DisposeAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Maps the mode to the RWS restart-mode value. ColdStart and SStart throw
        /// NotSupportedException, and unknown values throw ArgumentException before anything is
        /// sent.
        /// </summary>
        public override async Task Restart(RobRestartMode mode)
        {
            string modeStr;
            switch (mode)
            {
                case RobRestartMode.WarmStart:
                    modeStr = "restart";
                    break;
                case RobRestartMode.ColdStart:
                    throw new NotSupportedException();
                case RobRestartMode.PStart:
                    modeStr = "pstart";
                    break;
                case RobRestartMode.IStart:
                    modeStr = "istart";
                    break;
                case RobRestartMode.XStart:
                    modeStr = "xstart";
                    break;
                case RobRestartMode.SStart:
                    throw new NotSupportedException();
                case RobRestartMode.BStart:
                    modeStr = "bstart";
                    break;
                default:
                    throw new ArgumentException("mode");
            }

            // Waits until restarts are unblocked, then closes subscriptions before sending the
            // restart request.
            await RestartUnblocked.ConfigureAwait(false);

            await _subscriptionManager.Disconnect().ConfigureAwait(false);

            await RwsClient.PostAsync("/ctrl/restart",
                "restart-mode=" + modeStr,
                "2.0").ConfigureAwait(false);

            // After the request the connection is marked Disconnected and the mastership helper is
            // cleared.
            await SetConnectionState(ConnectionState.Disconnected).ConfigureAwait(false);

            await MastershipHelper.ClearAsync().ConfigureAwait(false);
        }
        #endregion
        #endregion Infrastructure
    }
}
