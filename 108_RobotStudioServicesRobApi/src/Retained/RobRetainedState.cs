/*
 * Retains controller-wide state for one connection: operating mode, controller state, energy
 * state, virtual time mode, user grants, and the mastership of RAPID, CFG and Motion. The
 * constructor opens an update window and starts Initialize. Initialize waits for a logged-in user,
 * reads every property and subscribes to changes. Connection, login and mastership events each
 * re-read part of the state between StartUpdate and EndUpdate. Updating completes once no update
 * is running. The property setters raise their change event only when the value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Retained {
    public class RobRetainedState {
        public event Action<RobControllerConnection, RobMastershipResource> MastershipChanged;
        public event EventHandler ControllerStateChanged;
        public event EventHandler OperatingModeChanged;
        public event EventHandler SysEnergyStateChanged;
        public event EventHandler LoggedInUserChanged;

        private RobControllerConnection _conn;
        /// <summary>
        /// Stores the uid from the most recent manual-mode-privileges notification for this client.
        /// It is later sent with the RMMPCancel command.
        /// </summary>
        uint _mmpuid;

        /// <summary>
        /// Counts updates that are running. The first one creates a new pending source, and
        /// EndUpdate completes it when the count drops back to zero. Example: init makes 1, a
        /// connection change makes 2, init ends at 1, and the connection handler ends at 0, which
        /// completes Updating.
        /// </summary>
        void StartUpdate() {
            if (System.Threading.Interlocked.Increment(ref _updateCount) == 1) {
                _updating = new TaskCompletionSource<object>();
            }
        }

        void EndUpdate() {
            if (System.Threading.Interlocked.Decrement(ref _updateCount) == 0) {
                _updating.TrySetResult(null);
            }
        }

        /// <summary>
        /// Stays true until GetUserProperties works out the real value.
        /// </summary>
        public bool HasInternalFileAccess { get; private set; } = true;

        uint[] _subscriptions = new uint[] { };
        /// <summary>
        /// Set only after the mastership subscription succeeds, so later refreshes do not subscribe
        /// a second time.
        /// </summary>
        bool _mastershipSubscribed;
        string[] _grants = new string[] { };
        Dictionary<RobMastershipResource, RobMastershipInfo> _masters = new Dictionary<RobMastershipResource, RobMastershipInfo>();

        public RobRetainedState(RobControllerConnection conn) {
            _conn = conn;
            _conn.ConnectionStateChangedInternal += Connection_ConnectionStateChanged;
            _conn.LoggedInUserChanged += Connection_LoggedInUserChanged;
            // Opening the window before Initialize means _updating exists as soon as the
            // constructor returns. The finally block in Initialize closes it.
            StartUpdate();
            Initialize();
        }

        TaskCompletionSource<object> _updating;
        int _updateCount;

        public Task Updating { get { return _updating.Task; } }

        private async void Initialize() {
            try {
                // Polls every 100 ms until a user is logged in. Until then Updating stays
                // incomplete and no subscriptions exist.
                while (string.IsNullOrEmpty(_conn.LoggedInUser)) {
                    await Task.Delay(100);
                }
                using (_conn.BlockRestart()) {
                    await GetProperties();
                    var subscriptions = new List<uint>();

                    subscriptions.Add(await _conn.Controller.SubscribeOnModeChange((mode) => { OperatingMode = mode; }));
                    subscriptions.Add(await _conn.Controller.SubscribeOnStateChange((state) => { ControllerState = state; }));
                    subscriptions.Add(await _conn.User.SubscribeOnManualModePrivilegesStateChange(OnManualModePrivilegesStateChange));

                    if (_conn.CheckVersion(6, 0)) {
                        subscriptions.Add(await _conn.Controller.SubscribeOnSysEnergyStateChange((state) => { SysEnergyState = state; }));
                    }

                    // The ids are appended rather than assigned because GetProperties may already
                    // have added mastership ids through GetUserProperties.
                    _subscriptions = _subscriptions.Concat(subscriptions).ToArray();
                }
            } catch (Exception ex) {
                RobHostServices.OnInternalException(ex);
            } finally {
                EndUpdate();
            }
        }

        /// <summary>
        /// Each read falls back to a default on failure, so one failed read does not stop the
        /// others. The energy state is read only when CheckVersion(6, 0) passes, and the virtual
        /// time mode only on VC controllers.
        /// </summary>
        private async Task GetProperties() {
            using (_conn.BlockRestart()) {
                try {
                    OperatingMode = await _conn.Controller.GetOperatingMode();
                } catch {
                    OperatingMode = RobControllerOperatingMode.Undefined;
                }
                try {
                    ControllerState = await _conn.Controller.GetControllerState();
                } catch {
                    ControllerState = RobControllerState.Unknown;
                }

                if (_conn.CheckVersion(6, 0)) {
                    try {
                        SysEnergyState = await _conn.Controller.GetSysEnergyState();
                    } catch {
                        SysEnergyState = RobSysEnergyState.Unknown;
                    }
                }

                if (_conn.ControllerInfo.Type == RobCtrlType.VC) {
                    try {
                        VirtualTimeMode = await _conn.VirtualTime.GetVirtualTimeMode();
                    } catch {
                        VirtualTimeMode = RobVirtualTimeMode.FreeRun;
                    }

                }

                await GetUserProperties(true);
            }
        }


        /// <summary>
        /// Lists grants that UAS_FULL_ACCESS does not imply, so HasGrant requires each of them to
        /// be granted explicitly.
        /// </summary>
        static HashSet<string> _grantsNotIncludedInFullAccess = new HashSet<string>() {
            "UAS_SAFETY_CONFIG",
            "UAS_LOCK_SAFETY_CONFIG",
            "UAS_SAFETY_SERVICES",
            "UAS_SAFETY_SYNCHRONIZATION",
            "UAS_KL_MODE_SELECTOR"
        };

        private async Task GetUserProperties(bool getMaster) {
            using (_conn.BlockRestart()) {
                if (string.IsNullOrEmpty(_conn.LoggedInUser)) {
                    _grants = new string[] { };
                } else {
                    try {
                        _grants = await _conn.User.GetUserGrants();
                    } catch (Exception ex) {
                        LogUnexpectedException(ex);
                        _grants = new string[] { };
                    }
                }

                // Access is true on VC controllers, on controllers where CheckVersion(7, 0) fails,
                // or when HasGrant("UAS_FTP_READ") passes, including through full access or system
                // administration.
                HasInternalFileAccess = _conn.ControllerInfo.Type == RobCtrlType.VC || !_conn.CheckVersion(7, 0) || HasGrant("UAS_FTP_READ");

                // A login change passes false, so only the grants and file access are refreshed.
                if (!getMaster) {
                    return;
                }
            

                // The mastership entries are cleared when the controller is disconnected, failed
                // or in an unknown state, so HasMaster returns false for every resource.
                if (!_conn.IsConnected || ControllerState == RobControllerState.SystemFailure || ControllerState == RobControllerState.Unknown) {
                    _masters.Clear();
                } else {
                    try {
                        // Any failure below clears all three entries, so a partial set of results
                        // is never kept.
                        _masters[RobMastershipResource.RAPID] = await _conn.Mastership.GetInfo(RobMastershipResource.RAPID);
                        _masters[RobMastershipResource.CFG] = await _conn.Mastership.GetInfo(RobMastershipResource.CFG);
                        _masters[RobMastershipResource.Motion] = await _conn.Mastership.GetInfo(RobMastershipResource.Motion);
                    } catch (Exception ex) {
                        LogUnexpectedException(ex);
                        _masters.Clear();
                    }
                    // Mastership is subscribed once; a failed attempt is tried again on the next
                    // refresh.
                    if (!_mastershipSubscribed) {
                        try {
                            var subscriptions = await _conn.Mastership.Subscribe(new[] { RobMastershipResource.RAPID, RobMastershipResource.CFG, RobMastershipResource.Motion }, OnMastershipChange);
                            _subscriptions = _subscriptions.Concat(subscriptions).ToArray();
                            _mastershipSubscribed = true;
                        } catch (Exception ex) {
                            LogUnexpectedException(ex);
                        }
                    }
                }
                // These events fire for all three resources even when nothing changed or the
                // entries were just cleared.
                MastershipChanged?.Invoke(_conn, RobMastershipResource.RAPID);
                MastershipChanged?.Invoke(_conn, RobMastershipResource.CFG);
                MastershipChanged?.Invoke(_conn, RobMastershipResource.Motion);
            }
        }

        /// <summary>
        /// Timeouts and not-connected results are expected during disconnects, so they are not
        /// reported.
        /// </summary>
        private void LogUnexpectedException(Exception ex) {
            if (ex is RobApiException robEx) {
                if (robEx.RobHResult == RobHResult.ROB_E_TIMEOUT || robEx.RobHResult == RobHResult.ROB_E_NOTCONNECTED) {
                    return;
                }
            }
            RobHostServices.OnInternalException(ex);
        }

        /// <summary>
        /// Properties are re-read only when the connection comes up. A disconnect still opens and
        /// closes an update window.
        /// </summary>
        private async void Connection_ConnectionStateChanged(object sender, EventArgs e) {
            try {
                StartUpdate();
                if (_conn.IsConnected) {
                    await GetProperties();
                }
            } catch (Exception ex) {
                RobHostServices.OnInternalException(ex);
            } finally {
                EndUpdate();
            }
        }

        private async void Connection_LoggedInUserChanged(object sender, EventArgs e) {
            try {
                StartUpdate();
                await GetUserProperties(false);
            } catch (Exception ex) {
                RobHostServices.OnInternalException(ex);
            } finally {
                EndUpdate();
            }
            // This is raised after the grants are refreshed, even if the refresh failed.
            LoggedInUserChanged?.Invoke(this, EventArgs.Empty);
        }

        private async void OnMastershipChange(RobMastershipResource resource, RobMastershipStatus status, uint uid, bool heldByMe) {
            try {
                StartUpdate();

                if (_conn.IsConnected && await _conn.Controller.GetControllerState() != RobControllerState.SystemFailure) {
                    var wasHeld = HasMaster(resource);

                    using (_conn.BlockRestart()) {
                        RobMastershipInfo info;
                        // On a VC controller, any status other than held-remote is turned into
                        // info directly from the notification. Every other case reads the info
                        // from the controller.
                        if (status != RobMastershipStatus.HeldRemote && _conn.ControllerInfo.Type == RobCtrlType.VC) {
                            info = RobMastershipInfo.FromStatus(_conn, status, heldByMe);
                        } else {
                            info = await _conn.Mastership.GetInfo(resource);
                        }
                        _masters[resource] = info;

                        if (resource == RobMastershipResource.RAPID || resource == RobMastershipResource.CFG) {
                            // If this client holds manual mode privileges and RAPID or CFG
                            // mastership has just gone from held by this client to not held,
                            // RMMPCancel is sent with the stored uid and the result is awaited.
                            if (ManualModePrivilegesState != RobManualModePrivilegesState.None && wasHeld && info.HeldByMe == false) {
                                // The command is sent either on a RobApi1 connection directly or
                                // on the RobApi1 connection carried by an RWS connection.
                                var conn = this._conn as RobApi1.RobControllerConnectionRobApi1 ?? (this._conn as RWS.RobControllerConnectionRWS).RobApi1Connection;
                                var tcs = new TaskCompletionSource<RobApiResult>();
                                conn.SendCommandInternal<RobApiResult>("Set", "", "RMMPCancel", "", tcs, (res) => { tcs.SetResult(res); }, null, null, false, this._mmpuid);
                                await tcs.Task;
                            }
                        }
                    }
                } else {
                    // When the controller is disconnected or failed, the entry is set to null, so
                    // HasMaster returns false for that resource.
                    _masters[resource] = null;
                }
                MastershipChanged?.Invoke(_conn, resource);
            } catch (Exception ex) {
                // On any error the entry is set to null. Not-connected and timeout results then
                // return without reporting, and MastershipChanged is not raised.
                _masters[resource] = null;

                if (ex is RobApiException robEx) {
                    if (robEx.RobHResult == RobHResult.ROB_E_NOTCONNECTED || robEx.RobHResult == RobHResult.ROB_E_TIMEOUT) {
                        return;
                    }
                }
                RobHostServices.OnInternalException(ex);
            } finally {
                EndUpdate();
            }
        }

        /// <summary>
        /// Only this client's privileges are kept, so a notification about another client resets
        /// the state to None.
        /// </summary>
        private void OnManualModePrivilegesStateChange(RobManualModePrivilegesInfo info) {
            if (info.ThisIsMe) {
                ManualModePrivilegesState = info.State;
                _mmpuid = info.Uid;
            } else {
                ManualModePrivilegesState = RobManualModePrivilegesState.None;
            }
        }

        public RobControllerState ControllerState {
            get {
                return _controllerState;
            }
            private set {
                // A transition to SystemFailure is logged every time the setter receives it, even
                // when the state is already SystemFailure.
                if (value == RobControllerState.SystemFailure) {
                    RobotStudio.Services.RobApi.Internal.InternalLoggerHelper.AddToRobApiLog("Controller State: " + _controllerState.ToString() + " -> " + value.ToString() + " " + _conn.ControllerInfo.SystemId);
                    RobotStudio.Services.RobApi.Internal.InternalLoggerHelper.AddToUsageLog("ControllerState", _controllerState.ToString() + " -> " + value.ToString(), _conn.ControllerInfo.SystemId);
                }
                if (value != _controllerState) {
                    _controllerState = value;
                    // The sender is the connection, not this object, unlike OperatingModeChanged.
                    ControllerStateChanged?.Invoke(_conn, EventArgs.Empty);
                }
            }
        }

        public RobControllerOperatingMode OperatingMode {
            get {
                return _operatingMode;
            }
            private set {
                if (value != _operatingMode) {
                    _operatingMode = value;
                    OperatingModeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public RobSysEnergyState SysEnergyState {
            get {
                return _sysEnergyState;
            }
            private set {
                if (value != _sysEnergyState) {
                    _sysEnergyState = value;
                    SysEnergyStateChanged?.Invoke(_conn, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Returns null for a resource that has never been fetched or whose entry was cleared or
        /// set to null.
        /// </summary>
        public RobMastershipInfo GetMaster(RobMastershipResource resource) {
            RobMastershipInfo result = null;
            _masters.TryGetValue(resource, out result);
            return result;
        }

        public bool HasMaster(RobMastershipResource resource) {
            var info = GetMaster(resource);
            return info != null && info.HeldByMe;
        }

        private RobManualModePrivilegesState ManualModePrivilegesState { get; set; }


        /// <summary>
        /// Example: with grants {UAS_FULL_ACCESS}, "UAS_FTP_READ" returns true and
        /// "UAS_SAFETY_CONFIG" returns false. System administration implies every UAS_FTP_ grant,
        /// and a VC controller has every UAS_FTP_ grant even with no grants at all.
        /// </summary>
        public bool HasGrant(string grant) {
            if (_grants.Contains(grant)) {
                return true;
            }
            if (_grants.Contains("UAS_FULL_ACCESS") && !_grantsNotIncludedInFullAccess.Contains(grant)) {
                return true;
            }
            if (_grants.Contains("UAS_SYSTEM_ADMINISTRATION") && grant.StartsWith("UAS_FTP_")) {
                return true;
            }

            if (_conn.ControllerInfo.Type == RobCtrlType.VC && grant.StartsWith("UAS_FTP_")) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike the other state properties, this one has a public setter and raises no change
        /// event.
        /// </summary>
        public RobVirtualTimeMode VirtualTimeMode { get; set; }

        RobControllerState _controllerState;
        RobControllerOperatingMode _operatingMode;
        RobSysEnergyState _sysEnergyState;
    }
}
