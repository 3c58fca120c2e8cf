/*
 * Connects to one controller over the RobApi1 comm server, builds the per-area service objects and
 * routes commands, subscriptions, logon and logoff through a single ActionQueue. ConnectRobApi1
 * finds the controller in netscan, creates the connection and opens the comm server. Login then
 * runs LoginOnCurrentThread on the queue to get a Uid, the file transfers and the message size
 * limit. Commands go through SendCommandInternal, which runs the send inline or enqueues it, and
 * completes a TaskCompletionSource from the comm server's reply. Unsubscribes requested while
 * disconnected are parked and replayed by OnReconnect after the user is logged on again. The comm
 * server, Uid and connected flag are shared state written under _lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Linq;
using RobotStudio.Services.RobApi.Internal;
using RobotStudio.Services.RobApi.RWS;
using RobotStudio.Services.RobApi.Transport;

using static RobotStudio.Services.RobApi.Internal.RobApi1ExtensionMethods;

namespace RobotStudio.Services.RobApi.RobApi1
{
    class RobControllerConnectionRobApi1 : RobControllerConnection
    {
        /// <summary>
        /// Holds cookies whose unsubscribe was asked for while disconnected and with throwOnFail
        /// false. OnReconnect drains them through TryUnsubscribe once the user is logged on again.
        /// </summary>
        ConcurrentQueue<uint> _pendingUnsubscriptions = new ConcurrentQueue<uint>();

        /// <summary>
        /// Per-command timeout handed to the comm server when no override is given. The
        /// low-bandwidth value is used instead when LowBandwidthConnection is true, so a command
        /// with a null override waits 40000 ms on such a link.
        /// </summary>
        const int DefaultTimeout = 20000; // ms
        const int DefaultLowBandwidthTimeout = 40000; // ms

        IRobApiContext _robApiContext;
        IRobCommServer _commServer;
        /// <summary>
        /// Set by ConnectRobApi1 to "/" plus the system id. It is prefixed to every command and
        /// subscription URL.
        /// </summary>
        string _ctrlUrl;
        /// <summary>
        /// Serializes connection work. Logon, logoff, restart, subscribe and queued commands all
        /// pass through it. The OnCurrentThread helpers in this class are only called from actions
        /// already handed to Run, so they send inline instead of queueing behind the running
        /// action.
        /// </summary>
        ActionQueue _actionQueue;

        #region Construction, destruction & connection management

        /// <summary>
        /// Links the optional RWS overlay both ways, copies the netscan info and creates one
        /// service object per area, each holding this connection. InfoStream exists only when the
        /// log server setting is on. VirtualTime and VcKinematics stay null for RC controllers.
        /// MaxMessageSize starts at 2800 until login reads the real limit.
        /// </summary>
        public RobControllerConnectionRobApi1(

            IRobApiContext robApiContext,
            IRobNetscanController ctrlInfo,
            RobControllerConnectionRWS rwsConnection = null)
        {

            RwsConnection = rwsConnection;
            if (rwsConnection != null)
            {
                // The back-reference lets the overlay reach this RobApi1 parent.
                RwsConnection.ParentRobApi1Connection = this;
            }
            _robApiContext = robApiContext;

            ControllerInfo.Update(ctrlInfo);

            _actionQueue = new ActionQueue();

            Controller = new RobController(this);
            Boot = new RobBoot(this);
            Rapid = new RobRapid(this);
            Devices = new RobDevices(this);
            EventLog = new RobEventLog(this);
            Configuration = new RobConfiguration(this);
            IO = new RobIO(this);
            Motion = new RobMotionControl(this);
            if (RobApiSettings.UseLogServer)
            {
                InfoStream = new RobInfoStream(this);
            }
            User = new RobUser(this);
            RobData = new RobData(this);
            BackupRestore = new RobBackupRestore(this);
            UAS = new RobUAS(this);
            IntegratedVision = new RobIntegratedVision(this);
            Jogging = new RobJogging(this);
            DeviceStream = new RobStream(this);
            SafetyController = new RobSafetyController(this);
            Mastership = new RobMastership(this);
            MastershipHelper = new RobMastershipHelper(this);
            Legacy = new RobLegacy(this);
            CertificateStore = new RobCertificateStore(this);

            if (ctrlInfo.Type != RobCtrlType.RC)
            {
                VirtualTime = new RobVirtualTime(this);
                VcKinematics = new RobVcKinematics(this);
            }

            MaxMessageSize = 2800;
        }

        // RobApi1 connection can be overlayed over RWS
        internal RobControllerConnectionRWS RwsConnection { get; private set; }
        /// <summary>
        /// Returns ParentRwsConnection when it is set, otherwise this connection itself.
        /// </summary>
        internal override RobControllerConnection RootConnection => ParentRwsConnection ?? (this as RobControllerConnection);

        public override bool IsRWS => false;

        /// <summary>
        /// Releases the RWS overlay first, then the base state, then the action queue, and finally
        /// the comm server. Each step checks for null, so a repeated call skips what is already
        /// released.
        /// </summary>
        public override async Task DisposeAsync()
        {
            if (RwsConnection != null)
            {
                await RwsConnection.DisposeAsync().ConfigureAwait(false);
                RwsConnection = null;
            }

            await base.DisposeAsync().ConfigureAwait(false);

            if (_actionQueue != null)
            {
                await _actionQueue.DisposeAsync().ConfigureAwait(false);
                _actionQueue = null;
            }

            IRobCommServer server;
            // The comm server is taken and cleared under the lock, so only one caller gets the
            // non-null server to dispose. Any later call returns here.
            lock (_lock)
            {
                if (_commServer == null)
                    return; // Already disposed
                server = _commServer;
                _commServer = null;
            }
            await server.DisposeAsync(Uid).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds and opens a connection for a system id. A leading slash is stripped, so "/SYS"
        /// and "SYS" behave alike, and _ctrlUrl re-adds exactly one. If the netscan lookup finds
        /// nothing, the task faults with ROBAPI_E_NOTFOUND before any connection object exists.
        /// </summary>
        public static async Task<RobControllerConnection> ConnectRobApi1(
            IRobApiContext robapiContext, 
            string systemId, 
            SynchronizationContext ctx, 
            bool addToRobHostServices,
            RobControllerConnectionRWS rwsConn = null)
        {
            // RC/VC responds to requests starting with /RobControl/rwversion/1.0/ when it has an RwsCache enabled and otherwise to /rw/system/uid/ 
            // Hence the RobApi1 library can also communicate over RWS, but this is not how the API is intended to be used.
            // RwsCache in RC can not be deactivated, so the only solution is to create a second connection (RobApi1) that handles the previous traffic over RWS.            
            if (systemId.StartsWith("/"))
                systemId = systemId.Substring(1);
            if (RobApiSettings.TraceCommands)
                InternalLoggerHelper.AddToRobApiLog("Connecting(RobApi1) " + systemId);
            // The netscan lookup runs through TaskUtils.Run, and its result or failure is
            // delivered through the task completion source.
            IRobNetscanController ctrlInfo = await TaskUtils.Run<IRobNetscanController>((tcs,_)=>
            {
                var ctrlInfo = robapiContext.GetNetscan().GetControllerInfoFromSystemId(systemId);
                if (ctrlInfo == null)
                {
                    // RobApiNotFound is the only one of the currently supported errors that we can map to a RobApiException
                    tcs.TrySetException(new RobApiException(RobHResult.ROBAPI_E_NOTFOUND, "Controller not found in netscan: " + systemId));
                }
                else
                {
                    tcs.SetResult(ctrlInfo);
                }
            });
            // _ctrlUrl and the sync context must be set before the comm server connects, because
            // events and commands use both.
            var connection = new RobControllerConnectionRobApi1(robapiContext, ctrlInfo, rwsConn);
            connection._ctrlUrl = "/" + systemId;
            connection._syncContext = ctx;
            try
            {
                // OnConnectionChanged is registered as the comm server's state callback, so later
                // connection drops and restorations drive SetConnectionState. If connecting
                // throws, the half-built connection is disposed and the error rethrown. Its
                // _commServer is still null then, so disposal stops before disposing a server.
                connection._commServer = await robapiContext.ConnectAsync(systemId, connection.OnConnectionChanged).ConfigureAwait(false);
            }
            catch
            {
                await connection.DisposeAsync().ConfigureAwait(false);
                throw;
            }

            // The connection is flagged as connected only after the comm server exists.
            lock (connection._lock)
                connection._connected = true;
            if (RobApiSettings.TraceCommands)
                InternalLoggerHelper.AddToRobApiLog("Connected(RobApi1) " + systemId);

            if (addToRobHostServices)
            {
                // Registration with the host's shared connections is optional and happens only
                // after a successful connect.
                RobHostServices.AddSharedConnection(connection);
            }

            return connection;
        }

        #endregion

        #region IRobControllerConnection implementation

        #region Properties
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
        public override IRobUAS UAS { get; }
        public override IRobIntegratedVision IntegratedVision { get; }
        public override IRobData RobData { get; }
        public override IRobBackupRestore BackupRestore { get; }
        public override IRobStream DeviceStream { get; }
        public override IRobSafetyController SafetyController { get; }
        public override IRobVirtualTime VirtualTime { get; }
        public override IRobVcKinematics VcKinematics { get; }
        public override IRobCertificateStore CertificateStore { get; }
        internal override IRobLegacy Legacy { get; }

        /// <summary>
        /// Gives typed access to the concrete controller object created in the constructor.
        /// </summary>
        internal RobController ControllerRobApi1 => (RobController)Controller;

        internal IRobCommServer CommServer => _commServer;

        /// <summary>
        /// The uid of the current login
        /// </summary>
        public uint Uid { get; private set; }

        /// <summary>
        /// Starts at 2800 and is replaced at login by the comm server's value. It falls back to
        /// 2800 again if that query throws.
        /// </summary>
        internal int MaxMessageSize { get; set; }

        #endregion

        #region Subscriptions

        /// <summary>
        /// Uses the connection's own synchronization context for event delivery.
        /// </summary>
        internal Task<uint> Subscribe(string url, uint subscriptionType, uint pollTime, string prop, string propArg, ROBCTRL_EVENT_FILTER filter, RobContainData containData, Action<RobEventData> handler)
        {
            return Subscribe(url, subscriptionType, pollTime, prop, propArg, filter, containData, _syncContext, handler);
        }

        /// <summary>
        /// The subscribe call itself is queued, and the returned task completes with the comm
        /// server's cookie or faults with whatever the call throws. A null ctx makes events run on
        /// the comm server's calling thread instead of being posted.
        /// </summary>
        internal Task<uint> Subscribe(string url, uint subscriptionType, uint pollTime, string prop, string propArg, ROBCTRL_EVENT_FILTER filter, RobContainData containData, SynchronizationContext ctx, Action<RobEventData> handler)
        {
            // Fails at once with ObjectDisposedException once disposal has cleared the comm
            // server.
            if (_commServer == null)
                return TaskUtils.Fail<uint>(new ObjectDisposedException(nameof(RobControllerConnection)));

            uint capturedCookie = 0;
            // capturedCookie is used only in trace output. It reads 0 for events that arrive
            // before the subscribe call has returned.
            Action<RobEventData> ctxSwitchingHandler = data =>
            {
                // INFOSTREAM events are left out of the trace.
                if (RobApiSettings.TraceCommands && url != "/INFOSTREAM")
                    InternalLoggerHelper.AddToRobApiLog($"{_ctrlInfo.Name} Event url:{url} cookie:{capturedCookie} data:{data}");
                if (ctx != null)
                {
                    // Each event is posted to the context, and SafeCallback wraps the handler so
                    // one handler's exception does not reach the comm server.
                    ctx.Post(state => Helper.SafeCallback(() => handler(data)), null);
                    return;
                }
                Helper.SafeCallback(() => handler(data));
            };

            var tcs = new TaskCompletionSource<uint>(TaskCreationOptions.RunContinuationsAsynchronously);
            void doSubscribe()
            {
                int seqId = CommandLogger.LogRequest("Subscribe url=" + url + " prop=" + prop + " arg=" + propArg);
                // This callback only logs. The task result comes from the cookie returned
                // synchronously below. Negative statuses other than SYSFAIL_REJECT are also
                // recorded in the usage log.
                void completeAction(RobApiResult result)
                {
                    CommandLogger.LogResponse(seqId, result);
                    var hresult = (RobHResult)result.Status;
                    if (result.Status < 0 && hresult != RobHResult.SYS_CTRL_E_SYSFAIL_REJECT)
                        InternalLoggerHelper.AddToUsageLog(new[] { "RobApiSubscribeError", hresult.ToString() });
                }
                try
                {
                    uint cookie = _commServer.Subscribe(Uid, completeAction, _ctrlUrl + url, subscriptionType, pollTime, prop, propArg, filter, containData, ctxSwitchingHandler);
                    if (RobApiSettings.TraceCommands)
                        InternalLoggerHelper.AddToRobApiLog($"[{seqId}] {_ctrlInfo.Name} Subscribed cookie:{cookie}");
                    tcs.TrySetResult(cookie);
                    capturedCookie = cookie;
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            }
            _actionQueue.Enqueue(doSubscribe);
            return tcs.Task;
        }

        /// <summary>
        /// Three outcomes. When disposed and throwOnFail is set, the task faults. When connected,
        /// or when throwOnFail is set, the unsubscribe is queued, and a negative status faults the
        /// task only if throwOnFail is set. Otherwise the cookie is parked for replay and the task
        /// completes immediately. For example, a drop followed by Unsubscribe(5, false) queues
        /// cookie 5 for OnReconnect.
        /// </summary>
        internal override Task Unsubscribe(uint cookie, bool throwOnFail)
        {
            if (_commServer == null && throwOnFail)
                return TaskUtils.Fail(new ObjectDisposedException(nameof(RobControllerConnection)));

            if (IsConnected || throwOnFail)
            {
                int seqNo = CommandLogger.LogRequest($"Unsubscribe cookie:{cookie}");
                var tcs = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
                void completeAction(RobApiResult result)
                {
                    CommandLogger.LogResponse(seqNo, result);
                    if (result.Status < 0 && throwOnFail)
                    {
                        tcs.TrySetException(new RobApiException(result, nameof(Unsubscribe)));
                        return;
                    }
                    tcs.TrySetResult(null);
                }
                void doUnsubscribe()
                {
                    _commServer.Unsubscribe(Uid, completeAction, cookie, throwOnFail);
                }
                _actionQueue.Enqueue(doUnsubscribe);
                return tcs.Task;
            }

            if (RobApiSettings.TraceCommands)
                InternalLoggerHelper.AddToRobApiLog("PendingUnsubscribe cookie:" + cookie);
            _pendingUnsubscriptions.Enqueue(cookie);
            return Task.FromResult<object>(null);
        }

        #endregion

        #region Connection Management
        
        /// <summary>
        /// Needs no extra disconnect work beyond the base class.
        /// </summary>
        protected override Task OnDisconnect()
        {
            // Nothing to do
            return Task.FromResult(0);
        }

        /// <summary>
        /// Uses async void because the comm server callback returns nothing. The catch is what
        /// keeps a failed state change from escaping as an unobserved exception, and it reports the
        /// failure as internal instead.
        /// </summary>
        async void OnConnectionChanged(bool connected)
        {
            try
            {
                // Awaited here to avoid S1751 - Async method calls should not be invoked in synchronous contexts
                await SetConnectionState(connected ? 1 : 0).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                RobHostServices.OnInternalException(e, false);
            }
        }
        /// <summary>
        /// Re-logon must finish first so that a valid Uid exists before the parked unsubscribes are
        /// sent. If re-logon throws, the pending cookies stay queued.
        /// </summary>
        protected override async Task OnReconnect()
        {
            await _actionQueue.Run(LoginUidAfterReconnect).ConfigureAwait(false);

            while (_pendingUnsubscriptions.TryDequeue(out uint pendingUnsubscriptionCookie))
                await TryUnsubscribe(pendingUnsubscriptionCookie).ConfigureAwait(false);
        }

        
        #endregion

        #region Login/Logoff

        /// <summary>
        /// Logs off any previous user, tolerating INVALID_CID, then stores the credentials before
        /// logon, because reconnect logic reads them. For local RC logins with a progress callback,
        /// ConfirmLocalLogin runs on a pool thread first. The logon itself runs on the action
        /// queue. VC controllers also get a VC panel created after logon.
        /// </summary>
        public async override Task Login(RobCredentials creds, CancellationToken localLoginCancellationToken, Action<int> localLoginProgress)
        {
            if (Credentials != null)
            {
                try
                {
                    await LogoffUser().ConfigureAwait(false);
                }
                catch (RobApiException e)
                when (e.RobHResult == RobHResult.SYS_CTRL_E_INVALID_CID) // Occurs if we have internal error in RC so that logoff fails, but the user is auto logged out anyway
                {
                    // It's ok, since the user was auto logged out anyway
                }
            }

            // Stored before the logon attempt, and cleared again below if the attempt throws.
            Credentials = creds;
            
            if (localLoginProgress != null && creds.Local && ControllerInfo.Type == RobCtrlType.RC)
            {
                // Residing a locally logged in user is only required for RC; it's not required for VC since we expect the user to authenticate through the FlexPendant login
                await Task.Run(() => ConfirmLocalLogin(localLoginProgress, localLoginCancellationToken)).ConfigureAwait(false);
            }

            try
            {
                await _actionQueue.Run(() => LoginOnCurrentThread(creds)).ConfigureAwait(false);
            }
            catch
            {
                // A refused log-on leaves nobody logged on, so the next Login has no user to log off.
                Credentials = null;
                throw;
            }
            if (ControllerInfo.Type == RobCtrlType.VC)
                await CreateVcPanel();
        }

        /// <summary>
        /// Performs the whole logon on the queue thread. It sends LogonUser, runs the
        /// version-specific grants check and the required-option check, logs on the RWS overlay,
        /// prepares the file transfers and reads the message size. Every rejection path logs off
        /// the new uid and zeroes Uid before throwing, so a refused login leaves no session behind.
        /// All results are published together under the lock at the end.
        /// </summary>
        void LoginOnCurrentThread(RobCredentials creds)
        {
            // Placeholders in order are user name, encoded password, Local or Remote, application,
            // client location and client name.
            const string args = "-name \"{0}\" -pwd \"{1}\" -locale {2} -app \"{3}\" -loc \"{4}\" -alias \"{5}\"";
            var clientProps = RobApiSetup.ClientProperties;
            var logonArgs = string.Format(args, creds.UserName, creds.EncodedPassword, creds.Local ? "Local" : "Remote",
                creds.Application, clientProps.ClientLocation, clientProps.ClientName);

            // The reply is parsed for its "Uid" field, and that value is used for every later
            // command that passes uid 0.
            uint uid = (uint)Unpack.ExtractInt(SendCommandOnCurrentThread("Set", "", "LogonUser", logonArgs), "Uid");
            lock (_lock) Uid = uid;

            if(_ctrlInfo.Type == RobCtrlType.VC && CheckVersion(6,0,0) && !CheckVersion(7,0,0))
            {
                // There is a bug in 6.x where the logged in user gets purged shortly after logon
                // It appears that doing a RMMP/GrantList request (done from RobApi1.CheckAc) resolves the issue
                var r = TrySendCommandOnCurrentThread("Get", "", "UserGrants", "");
                // When the grants request comes back with this status, the session is dropped and
                // the failure is reported as USER_NOT_EXIST.
                if(r.Status == -1073438720)
                {
                    TrySendCommandOnCurrentThread("Set", "", "LogoffUser", $"-Uid {Uid}");
                    // A UserNotExist exception indicates to the caller that the creds were not ok
                    Uid = 0;
                    throw new RobApiException(RobHResult.SYS_CTRL_E_USER_NOT_EXIST, string.Empty);
                }
            }


            // A non-empty option name means the controller must report that option as present. The
            // reply is expected to begin with "-OptionPresent " followed by an integer:
            // "-OptionPresent 1" continues, and "-OptionPresent 0" ends the login with
            // ROB_E_PCIN_NOT_PRESENT naming the option.
            string reqOp = GetRequiredOption();
            if (!string.IsNullOrEmpty(reqOp))
            {
                int res = int.Parse(SendCommandOnCurrentThread("Get", "", "IsOptionPresent", "-Option " + reqOp).Substring("-OptionPresent ".Length));
                if(res == 0)
                {
                    TrySendCommandOnCurrentThread("Set", "", "LogoffUser", $"-Uid {Uid}"); 
                    Uid = 0;
                    throw new RobApiException(RobHResult.ROB_E_PCIN_NOT_PRESENT, messageDetails: GetOptionName(reqOp));
                }
            }

            if (RwsConnection != null)
            {
                // The overlay logs on with the same credentials and the uid just obtained.
                RwsConnection.LoginWhenParentIsRobApi1(creds, Uid).Wait(); // not async since we are already on the connection thread
            }
            // This transfer uses the user's own network credentials and becomes the public file
            // transfer.
            var dummyFileTransfer = _robApiContext.CreateFileTransfer(this, creds.NetworkCredentials, false);
            int maxMessageSize;
            // A failure to read the limit is reported as internal and does not fail the login.
            try
            {
                maxMessageSize = _commServer.GetMaxMessageSize(Uid);
            }
            catch (Exception e)
            {
                RobHostServices.OnInternalException(e, false);
                maxMessageSize = 2800;
            }

            IRobFileTransfer internalFileTransfer;
            // When the version check passes, the internal transfer is the user's transfer.
            // Otherwise built-in credentials are used if the comm server provides them, falling
            // back to the user's transfer.
            if (CheckVersion(7,0,0)) // Internal file transfer with builtin credentials can not be used since it has changed implementation in 6.x and requires authentication now, which is not supported by Netonelan/Stream
            {
                internalFileTransfer = dummyFileTransfer;
            }
            else
            {
                var builtinCredentials = _commServer.GetBuiltinCredentials();
                internalFileTransfer = builtinCredentials != null ? _robApiContext.CreateFileTransfer(this, builtinCredentials.NetworkCredentials, true) : dummyFileTransfer;
            }

            // The transfers, size limit, user name and connected flag are written in one locked
            // block so readers never see a half-updated login.
            lock (_lock)
            {
                _fileTransfer = dummyFileTransfer;
                MaxMessageSize = maxMessageSize;
                _internalFileTransfer = internalFileTransfer;
                SetLoggedInUser(creds.UserName);
                _connected = true;
            }
            // Runs only when DisableUas is set, the controller is VC and the 6.3.0 version check
            // passes.
            if (DisableUas && ControllerInfo.Type == RobCtrlType.VC && CheckVersion(6, 3, 0)) // Disable UAS on controller and default grants
            {
                // We have to check the state first, otherwise we will crash the controller
                var controllerState = RobController.UnpackControllerState(SendCommandOnCurrentThread("Get", "", "State", ""));
                if (controllerState != RobControllerState.SystemFailure)
                    SendCommandOnCurrentThread("SET", "", "UasState", "");
            }
            // The host is notified last, after all login state is in place.
            RobHostServices.OnLogon(this, creds, Uid);
        }

        /// <summary>
        /// The logoff command is sent only while connected. Uid, user name and credentials are
        /// cleared whether or not it succeeds. A negative status is thrown only after that local
        /// state is already cleared. The host's logoff notification inside the lock is skipped
        /// while disposing.
        /// </summary>
        public override async Task LogoffUser()
        {
            await _actionQueue.Run(() =>
            {
                RobApiResult logoffResult = null;
                if (IsConnected)
                {
                    logoffResult = TrySendCommandOnCurrentThread("Set", "", "LogoffUser", $"-Uid {Uid}");
                }
                lock (_lock)
                {
                    Uid = 0;
                    SetLoggedInUser(string.Empty);
                    if (!_disposing)
                        RobHostServices.OnLogoff(this);
                    Credentials = null;
                }
                if (logoffResult != null && logoffResult.Status < 0)
                {
                    throw new RobApiException(logoffResult, nameof(LogoffUser));
                }
            }).ConfigureAwait(false);

            // The RWS overlay is logged off after the RobApi1 session, outside the queue.
            if (RwsConnection != null)
                await RwsConnection.LogoffUser().ConfigureAwait(false);

            RobHostServices.OnLogoff(this);
        }

        #endregion

        #region Commands

        internal Task SendCommand(string cmd, string url, string prop, string args)
        {
            return SendCommand<object>(cmd, url, prop, args, null);
        }

        internal Task SendCommand(string cmd, string url, string prop, string args, int? timeout)
        {
            return SendCommand<object>(cmd, url, prop, args, null, timeout);
        }

        /// <summary>
        /// The unpacker turns the reply's Data string into T. Without one, success completes with
        /// default(T).
        /// </summary>
        internal Task<T> SendCommand<T>(string cmd, string url, string prop, string args, Func<string, T> unpacker)
        {
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            SendCommandInternal(cmd, url, prop, args, tcs, null, unpacker);
            return tcs.Task;
        }

        internal Task<T> SendCommand<T>(string cmd, string url, string prop, string args, Func<string, T> unpacker, int? timeout)
        {
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            SendCommandInternal(cmd, url, prop, args, tcs, null, unpacker, overrideTimeout: timeout);
            return tcs.Task;
        }


        /// <summary>
        /// Replies whose status is in ignoreErrors complete with default(T) instead of faulting.
        /// For example, ignoring ROB_E_TIMEOUT turns a timed-out reply into a null result.
        /// </summary>
        internal Task<T> SendCommand<T>(string cmd, string url, string prop, string args, Func<string, T> unpacker, params RobHResult[] ignoreErrors)
        {
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            SendCommandInternal(cmd, url, prop, args, tcs, null, unpacker, ignoreErrors);
            return tcs.Task;
        }

        /// <summary>
        /// Any controller status, negative or not, completes the task with the raw RobApiResult.
        /// The task still faults when not connected, disposed, or when the send call throws.
        /// </summary>
        internal Task<RobApiResult> TrySendCommand(string cmd, string url, string prop, string args, int? overrideTimeout = null)
        {
            var tcs = new TaskCompletionSource<RobApiResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            SendCommandInternal(cmd, url, prop, args, tcs, (RobApiResult res) => tcs.TrySetResult(res), null, null, false, 0, overrideTimeout);
            return tcs.Task;
        }

        /// <summary>
        /// Sends inline on the calling thread and blocks for the reply string. Because Task.Result
        /// wraps failures in AggregateException, callers such as the reconnect logon unwrap it.
        /// </summary>
        internal string SendCommandOnCurrentThread(string cmd, string url, string prop, string args, int? overrideTimeout = null, RobHResult[] ignoreErrors = null)
        {
            var tcs = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            SendCommandInternal(cmd, url, prop, args, tcs, null, s => s, ignoreErrors, true, 0, overrideTimeout);
            return tcs.Task.Result;
        }

        internal RobApiResult TrySendCommandOnCurrentThread(string cmd, string url, string prop, string args, int? overrideTimeout = null)
        {
            var tcs = new TaskCompletionSource<RobApiResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            SendCommandInternal(cmd, url, prop, args, tcs, (RobApiResult res) => tcs.TrySetResult(res), null, null, true, 0, overrideTimeout);
            // Task should already be completed so we won't block here.
            return tcs.Task.Result;
        }
        
        /// <summary>
        /// Core send path. It rejects the call when not connected or disposed, normalizes the URL,
        /// logs, counts the command as executing, then sends inline or through the queue. Every
        /// reply goes to completionForTrySend when one is given. Otherwise a negative status faults
        /// unless ignored, and success runs the unpacker. A uid of 0 means the current login Uid.
        /// </summary>
        internal void SendCommandInternal<T>(string cmd, string url, string prop, string args, TaskCompletionSource<T> tcs, Action<RobApiResult> completionForTrySend, Func<string, T> unpacker, 
            RobHResult[] ignoreErrors = null, bool currentThread = false, uint uid = 0, int? overrideTimeout = null)
        {
            // User details are hidden before anything is logged or put into an exception message.
            string logArgs = Helper.HideUserInfo(prop, args);
            if (!IsConnected)
            {
                // Long argument text is cut to 80 characters plus "..." in the not-connected
                // message.
                if (logArgs.Length > 80)
                    logArgs = logArgs.Substring(0, 80) + "...";
                string msg = "SendCommandInternal: " + _ctrlInfo.Name + " Not Connected url:" + url + " cmd:" + cmd + " prop:" + prop + " arg:" + logArgs;
                
                tcs.TrySetException(new RobApiException(RobHResult.ROB_E_NOTCONNECTED, msg, cause: null)); // Use RWS code for not connected
                return;
            }

            if (_commServer == null)
            {
                tcs.TrySetException(new ObjectDisposedException(nameof(RobControllerConnection)));
                return;
            }

            // server expects paths to start, but not to end with slash
            if (!url.StartsWith("/"))
                url = "/" + url;
            if (url.EndsWith("/"))
                url = url.Substring(0, url.Length - 1);

            int seqNo = CommandLogger.LogRequest(new RobCommandLogger.RobLogCommandRequestDataRobApi1(url, cmd, prop, args));

            var sw = Stopwatch.StartNew();
            // The executing count rises here and falls in completeAction, so it reports commands
            // awaiting a reply.
            IncrementCommandCount(1);

            void completeAction(RobApiResult res)
            {
                IncrementCommandCount(-1);
                CommandLogger.LogResponse(seqNo, res);

                if (completionForTrySend != null)
                {
                    completionForTrySend(res);
                    return;
                }
                // A negative status means failure. The exception carries the status, the reply
                // data, the elapsed time, the in-flight count and the recent command history.
                if( res.Status < 0)
                {
                    // Ignore expected hresults
                    if (ignoreErrors != null && ignoreErrors.Contains((RobHResult)res.Status))
                    {
                        tcs.TrySetResult(default(T));
                        return;
                    }

                    string msg = $"Url:{url}  Cmd:{cmd}  Prop:{prop}  Args:{logArgs}  Elapsed:{sw.ElapsedMilliseconds}  CurrentCmds:{ExecutingCommandCount}";
                    msg += $"\r\nHistory:\r\n" + CommandLogger.GetLogText();
                    tcs.TrySetException(new RobApiException(res.Status, res.Data, msg));
                }
                else
                {
                    if (unpacker != null)
                    {
                        try
                        {
                            var result = unpacker(res.Data);
                            tcs.TrySetResult(result);
                        }
                        catch (Exception ex)
                        {
                            // The raw reply is attached to the unpacker's exception so a parse
                            // failure can be traced to the data.
                            ex.Data?.Add("UnPacker-Data", res.Data ?? "");
                            tcs.TrySetException(ex);
                        }
                    }
                    else
                    {
                        tcs.TrySetResult(default(T));
                    }
                }
            }
            void doSend()
            {
                try
                {
                    // The connection is checked again at send time, because it can drop while the
                    // action waits in the queue.
                    if (!IsConnected)
                    {
                        // This check could be removed (by synching the clearing of the robapi objects) but this will do for now
                        string msg = "Anonymous sendCommand delegate:Not Connected cmd=" + cmd + " url=" + url + " prop=" + prop + " args=" + logArgs;
                        tcs.TrySetException(new RobApiException(RobHResult.ROB_E_NOTCONNECTED, msg, cause: null)); // Use RWS code for not connected
                        return;
                    }
                    // An explicit override wins. Otherwise 40000 ms applies on low-bandwidth links
                    // and 20000 ms elsewhere.
                    int timeout = overrideTimeout ?? (LowBandwidthConnection ? DefaultLowBandwidthTimeout : DefaultTimeout);
                    _commServer.SendCommand(uid != 0 ? uid : Uid, completeAction, cmd, _ctrlUrl + url, prop, args, timeout);
                }
                catch (Exception ex)
                {
                    _ = $"Url:{url}  Cmd:{cmd}  Prop:{prop}  Args:{logArgs}  Elapsed:{sw.ElapsedMilliseconds}  CurrentCmds:{ExecutingCommandCount}";
                    _ = "\r\nHistory:\r\n" + CommandLogger.GetLogText();
                    tcs.TrySetException(ex);
                }
            }

            // The last-write time is refreshed when the command is sent, before its result is
            // known. The URL here is already normalized to a leading slash.
            if (IsWriteCommand(cmd, url, prop))
            {
                UpdateLastWriteTime();
            }

            if (currentThread)
            {
                doSend();
            }
            else
            {
                _actionQueue.Enqueue(doSend);
            }
        }

        /// <summary>
        /// Property names that count as writes under /RAPID and under /CONFIG respectively,
        /// compared without regard to case.
        /// </summary>
        static readonly HashSet<string> _rapidWriteCommands = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "LoadModule", "Text", "DeleteModule", "TextRange", "PrgName", "LoadProgram", "DeleteProgram" };
        static readonly HashSet<string> _cfgWriteCommands = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "CreateDefaultInstance", "DeleteInstance", "Value", "Attribute", "Load", "Reset" };

        /// <summary>
        /// A write needs a command starting with "Set" in any case, a matching URL prefix, and a
        /// property from that prefix's set. For example, ("SET", "/RAPID/T_ROB1", "LoadModule") is
        /// a write, ("Get", "/RAPID/T_ROB1", "LoadModule") is not, and ("Set", "/IO", "Value") is
        /// not, because Value counts only under /CONFIG.
        /// </summary>
        static bool IsWriteCommand(string cmd, string url, string prop)
        {
            if (cmd.StartsWith("Set", StringComparison.OrdinalIgnoreCase))
            {
                if (url.StartsWith("/RAPID", StringComparison.OrdinalIgnoreCase))
                {
                    if (_rapidWriteCommands.Contains(prop))
                        return true;
                }
                if (url.StartsWith("/CONFIG", StringComparison.OrdinalIgnoreCase))
                {
                    if (_cfgWriteCommands.Contains(prop))
                        return true;
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Maps the mode to the controller's restart argument, and an unmapped mode throws
        /// ArgumentException. It waits until restarts are unblocked, sends the restart on the
        /// queue, then marks the connection as down and clears mastership state.
        /// </summary>
        public override async Task Restart(RobRestartMode mode)
        {
            string proparg;
            switch (mode)
            {
                case RobRestartMode.WarmStart:
                    proparg = "WARM";
                    break;
                case RobRestartMode.ColdStart:
                    proparg = "COLD";
                    break;
                case RobRestartMode.PStart:
                    proparg = "P_START";
                    break;
                case RobRestartMode.IStart:
                    proparg = "I_START";
                    break;
                case RobRestartMode.XStart:
                    proparg = "X_START";
                    break;
                case RobRestartMode.SStart:
                    proparg = "S_START";
                    break;
                case RobRestartMode.BStart:
                    proparg = "B_START";
                    break;
                default:
                    throw new ArgumentException(nameof(mode));
            }
            await RestartUnblocked.ConfigureAwait(false); // Can't use timeout here since that will timeout the whole file download.
            int? timeout = null;
            RobHResult[] ignoreErrors = null;
            if (ControllerInfo.Type == RobCtrlType.VC) // VC has bad performance on this, so we want to set the timeout to 1 second and ignore the timeout exception in this case.
            {
                // The short timeout applies only while a VC reports SystemFailure. Any other state
                // keeps the default timeout and lets a timeout fault the task.
                if (await Controller.GetControllerState().ConfigureAwait(false) == RobControllerState.SystemFailure)
                {
                    timeout = 1000;
                    ignoreErrors = new[] { RobHResult.ROB_E_TIMEOUT };
                }
            }
            await _actionQueue.Run(() => SendCommandOnCurrentThread("Set", "", "Restart", proparg, timeout, ignoreErrors)).ConfigureAwait(false);// RobApi has queuing so the user can indeed send a bunch of commands after having called restart
            await SetConnectionState(0).ConfigureAwait(false); // better do this explicitly than assuming that we're the only ones calling restart
            await MastershipHelper.ClearAsync().ConfigureAwait(false);
        }

        #endregion

        /// <summary>
        /// Runs on the queue from OnReconnect. It refreshes controller info from netscan for this
        /// connection and the overlay, throwing if the controller is gone, then logs the saved
        /// credentials on again. A UAS rejection or an unknown user is turned into a logoff. Any
        /// other failure propagates to OnReconnect.
        /// </summary>
        void LoginUidAfterReconnect()
        {
            var ci = _robApiContext.GetNetscan().GetControllerInfoFromSystemId(_ctrlInfo.SystemId);
            if (ci != null)
            {
                lock (_lock)
                {
                    _ctrlInfo.Update(ci);
                    if (RwsConnection != null)
                        RwsConnection.UpdateControllerInfo(ci);
                }
            }
            else
            {
                throw new Exception("Could not get controller info from system id.");
            }
            if (Credentials != null)
            {
                // Try re-login the user after reconnect
                try
                {
                    LoginOnCurrentThread(Credentials);
                }
                catch (Exception ex)
                {
                    // Inner calls block on Task.Result or Wait, which wrap errors in
                    // AggregateException. Flatten().InnerException recovers the first underlying
                    // exception so its HResult can be checked.
                    var exception = (ex as AggregateException)?.Flatten().InnerException ?? ex;
                    if (exception is RobApiException robApiException &&
                        (robApiException.RobHResult == RobHResult.SYS_CTRL_E_UAS_REJECT
                         || robApiException.RobHResult == RobHResult.SYS_CTRL_E_USER_NOT_EXIST))
                    {
                        // We were not able to automatically log back in again. Treat this as an explicit logoff.
                        // The client shold call Login again if it wishes to relogin.
                        Uid = 0;
                        SetLoggedInUser(string.Empty);
                        Credentials = null;
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }
    }
}
