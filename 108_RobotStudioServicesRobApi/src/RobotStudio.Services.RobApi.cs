using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace RobotStudio.Services.RobApi
{
    public static class RobInfoStreamExtensionMethods
    {
        public static RobInfoStreamHelper GetInfoStreamHelper(this IRobInfoStream thisObject)
        {
            // Gets the helper registered as an extension on this stream's connection, with null
            // passed as the extension argument.
            return thisObject.Connection.GetExtension<RobInfoStreamHelper>(null);
        }
    }

    public class RobInfoStreamData<T> : RobotStudio.Services.RobApi.IRobInfoStreamData
    {
        public override string ToString()
        {
            return $"Time:{TimeStamp} Stream:{this.Channel} Value:{this.Value}";
        }

        public RobInfoStreamProtocol Protocol { get; internal set; }

        public uint TimeStamp { get; internal set; }

        public uint Channel { get; internal set; }

        public T Value { get; internal set; }

        public object ObjValue
        {
            get { return Value; }
        }
    }

    public class RobInfoStreamDefineMocResult
    {
        public uint StreamId { get; internal set; }

        public double SampleTime { get; internal set; }
    }

    public class RobCameraSettings
    {
        internal RobCameraSettings() { }

        public bool DHCPEnabled { get; internal set; }

        public string DefaultGateway { get; internal set; }

        public string DNSServer { get; internal set; }

        public string DNSSuffix { get; internal set; }

        public string HostName { get; internal set; }

        public string IPAddress { get; internal set; }

        public string Name { get; internal set; }

        public string SubnetMask { get; internal set; }
    }

    public class RobCameraInfo
    {
        internal RobCameraInfo()
        {
            // Both settings objects exist from construction, so CurrentSettings and
            // ConfiguredSettings are not null unless a later internal assignment replaces them.
            this.CurrentSettings = new RobCameraSettings();
            this.ConfiguredSettings = new RobCameraSettings();
        }
        public string MacAddress { get; internal set; }

        public RobotStudio.Services.RobApi.RobCameraStatus Status { get; internal set; }

        public uint CameraIndex { get; internal set; }

        public RobotStudio.Services.RobApi.RobCameraSettings CurrentSettings { get; internal set; }

        public RobotStudio.Services.RobApi.RobCameraSettings ConfiguredSettings { get; internal set; }
    }

    public class RobCameraInfo2 : RobotStudio.Services.RobApi.RobCameraInfo
    {
        public string UserName { get; internal set; }
    }

    

   

    public static class RobIOExtensionMethods
    {
        /// <summary>
        /// Waits without a timeout (-1) and only until the signal matches or the token is
        /// cancelled.
        /// </summary>
        public static Task WaitSignal(this IRobIO io, string signalName, uint value, CancellationToken cancellationToken)
        {
            return WaitSignal(io, signalName, value, -1, cancellationToken);
        }

        /// <summary>
        /// Resolves true once the subscribed signal reports a digital value equal to value. The
        /// result comes from WaitAsync, with -1 as the timeout default. The subscription is always
        /// removed afterwards, also on timeout, cancellation or error.
        /// </summary>
        public static async Task<bool> WaitSignal(this IRobIO io, string signalName, uint value, int millisecondsTimeout = -1, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The sentinel is replaced as soon as the subscription completes. If
            // SubscribeOnIOSignal throws, the try below is never entered and no unsubscribe is
            // attempted.
            uint cookie = uint.MaxValue;
            var tcs = new TaskCompletionSource<object>();
            cookie = await io.SubscribeOnIOSignal(signalName, false, (signal, val, state) =>
            {
                if (val.DigitalValue == value)
                {
                    // SetResult throws if the callback fires a second time with a matching value
                    // after the task has completed.
                    tcs.SetResult(null);
                }
            }).ConfigureAwait(false);

            try
            {
                return await Internal.TaskUtils.WaitAsync(tcs.Task, millisecondsTimeout, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                await io.Connection.TryUnsubscribe(cookie).ConfigureAwait(false);
            }
        }
    }

    public class RobIOUnitProperties
    {
        /// <summary> The logical state of the IO unit </summary>
        public RobIOUnitLogicalState LogicalState;

        /// <summary> The physical state of the IO unit</summary>
        public RobIOUnitPhysicalState PhysicalState;
    }

    /// <summary> Represents an IO device</summary>
    class RobIODevice
    {        
        public string Name { get; }

        public RobIOUnitProperties State { get; }   

        public string IPAddress { get; }

        public string Network { get; }               

        internal RobIODevice(string network, string name, RobIOUnitProperties state, string ip)
        {
            Network = network;
            Name = name;
            State = state;
            IPAddress = ip;
        }
    }

    public class RobIOBusProperties
    {
        /// <summary> The logical state of the IO bus </summary>
        public RobIOBusLogicalState LogicalState;

        /// <summary> The physical state of the IO bus</summary>
        public RobIOBusPhysicalState PhysicalState;
    }

    class RobIONetwork
    {
        public string Name { get; }

        public RobIOBusProperties State { get; }

        internal RobIONetwork(string name, RobIOBusProperties state)
        {
            Name = name;
            State = state;
        }
    }

    public class RobIOSignalValue
    {
        /// <summary> Time </summary>
        public ulong Time;

        /// <summary> true for digital signals, false for analog signals </summary>
        public bool IsDigital;

        /// <summary>Analog value</summary>
        public float AnalogValue;

        /// <summary>Digital value</summary>
        public uint DigitalValue;

        /// <summary> Signal quality </summary>
        public RobIOSignalValueQuality Quality;
    }

    public class RobIOSignalProperties
    {
        /// <summary> Current logical value of the signals </summary>
        public RobIOSignalValue LogicalValue;

        /// <summary> Current physical value of the signal </summary>
        public RobIOSignalValue PhysicalValue;

        /// <summary> Logical state of the signal</summary>
        public RobIOSignalLogicalState LogicalState;
    }

    public class RobIOSignalSearchProperties
    {
        /// <summary> Method to use for search </summary>
        public RobIOSignalSearchMethod Method;

        /// <summary> True to invert the search </summary>
        public bool InvertedSearch;

        /// <summary> Name of signal to search for, only relevant for <see cref="RobIOSignalSearchMethod.BySignalName"/> </summary>
        public string Name;

        /// <summary> Type of signal to search for </summary>
        public RobIOSignalType Type;

        /// <summary> IO Unit unit to search for </summary>
        public string Unit;

        /// <summary> IO Unit bus to search for </summary>
        public string Bus;

        /// <summary> Category name to search for, empty for all cateogires </summary>
        public string Category;

        public bool Blocked;
    }

    public class RobIOSignalObject
    {
        /// <summary>The signal name</summary>
        public string Name;

        /// <summary>The signal type</summary>
        public RobIOSignalType Type;

        /// <summary>The logical signal value</summary>
        public RobIOSignalValue LogicalValue;

        /// <summary>The physical signal value</summary>
        public RobIOSignalValue PhysicalValue;

        /// <summary>The logical state of the signal. See RobIOState enum</summary>
        public RobIOSignalLogicalState LogicalState;

        /// <summary>The unit of the signal value</summary>
        public string Unit;

        /// <summary>The access level of the current user for the signal</summary>
        public RobIOAccessLevel AccessLevel;

        public override string ToString()
        {
            return $"{Type} {Name}";
        }
    }

    public class RobIOSignalWriteArguments
    {
        /// <summary>Time before the first signal shift (1=1ms)</summary>
        public int Delay;

        /// <summary>Number of pulses to generate (asynchronous operation only)</summary>
        public int PulseNo;

        /// <summary>Length of active phase of pulse (1=1ms) (asynchronous operation only)</summary>
        public int ActivePulseLength;

        /// <summary>Length of passive phase of pulse (1=1ms) (asynchronous operation only)</summary>
        public int PassivePulseLength;
    }

    public class RobIOSignalConfiguration
    {
        public int SignalBits;
    }
    
    public class RobIOFirmwareUpgradeModuleInfo
    {
        public int Id { get; }
        public string ProgramName { get; }
        public string LatestProgramNameAvailable { get; }
        public string SerialNumber { get; }
        public string HardwareRevision { get; }

        internal RobIOFirmwareUpgradeModuleInfo(int id, string prgName, string latestPrgNameAvailable, string sn, string hwRev)
        {
            Id = id;
            ProgramName = prgName;
            LatestProgramNameAvailable = latestPrgNameAvailable;
            SerialNumber = sn;
            HardwareRevision = hwRev;
        }
    }

    public class RobIOFirmwareUpgradeModuleStatus
    {
        public int Id { get; }
        public RobIOFirmwareUpgradeState State { get; }
        public RobIOFirmwareUpgradeStatus Status { get; }

        internal RobIOFirmwareUpgradeModuleStatus(int id, RobIOFirmwareUpgradeState state, RobIOFirmwareUpgradeStatus status)
        {
            Id = id;
            State = state;
            Status = status;
        }
    }

    public class RobIOFirmwareUpgradeDeviceStatus
    {
        public RobIOFirmwareUpgradeState State { get; }
        public RobIOFirmwareUpgradeStatus Status { get; }

        public IEnumerable<RobIOFirmwareUpgradeModuleStatus> ModulesStatus { get; }

        internal RobIOFirmwareUpgradeDeviceStatus(RobIOFirmwareUpgradeState state, RobIOFirmwareUpgradeStatus status, IEnumerable<RobIOFirmwareUpgradeModuleStatus> modulesStatus)
        {
            State = state;
            Status = status;
            ModulesStatus = modulesStatus;
        }
    }

    public class RobIOFirmwareUpgradeInfo
    {
        public RobIOFirmwareUpgradeDeviceStatus DeviceStatus { get; }
        public IEnumerable<RobIOFirmwareUpgradeModuleInfo> ModuleInfos { get; }

        internal RobIOFirmwareUpgradeInfo(RobIOFirmwareUpgradeDeviceStatus deviceStatus, IEnumerable<RobIOFirmwareUpgradeModuleInfo> moduleInfos)
        {
            DeviceStatus = deviceStatus;
            ModuleInfos = moduleInfos;
        }
    }

    public sealed class RobMastershipHelper : IDisposable
    {
        private RobControllerConnection _connection;
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);
        private Dictionary<RobMastershipResource, int> _mastershipCounter = new Dictionary<RobMastershipResource, int>();

        public RobMastershipHelper(RobControllerConnection conn)
        {
            this._connection = conn;
        }
        public void Dispose()
        {
            _semaphore.Dispose();
        }
        public RobMastershipPolicy Policy { get; set; }

        /// <summary>
        /// Runs the action through the generic overload with a dummy int result, so both overloads
        /// share one mastership and release path.
        /// </summary>
        public async Task ExecuteWithResourceAsync(RobMastershipResource resource, Func<Task> action, bool callOnCurrentCtx = true)
        {
             await ExecuteWithResourceAsync<int>(resource,async () =>
            {
                await action().ConfigureAwait(false);
                return 0;
            }, callOnCurrentCtx).ConfigureAwait(false);
        }

       

        /// <summary>
        /// Takes mastership on each flag set in resource before running func and gives it back
        /// afterwards. Mastership is counted per resource, so nested or parallel calls on this
        /// helper request a resource only when its count goes from 0 to 1 and release it only when
        /// the count returns to 0.
        /// </summary>
        public async Task<T> ExecuteWithResourceAsync<T>(RobMastershipResource resource, Func<Task<T>> func, bool callOnCurrentCtx = true)
        {
            if (func is null)
            {
                throw new ArgumentNullException(nameof(func));
            }

            // Captured before the first await; after ConfigureAwait(false) the current context is
            // lost, so it must be read here to post func back onto the caller's context.
            var syncCtx = callOnCurrentCtx ? SynchronizationContext.Current : null;

            // On connections where CheckVersion(7, 0, 0) holds, a CFG request is replaced with
            // RAPID, so CFG never reaches the counter or the controller there.
            if (_connection.CheckVersion(7, 0, 0) && resource.HasFlag(RobMastershipResource.CFG))
            {
                resource &= ~RobMastershipResource.CFG;
                resource |= RobMastershipResource.RAPID;
            }

            // Splits the combined flags into single values, one per defined enum member set in
            // resource. Each one is counted and requested on its own. A zero-valued member, if the
            // enum has one, passes HasFlag for every input.
            var resources = Enum.GetValues(typeof(RobMastershipResource)).Cast<RobMastershipResource>().Where(r => resource.HasFlag(r)).ToList();
            bool needTakeMastership = true;
            // With DontTake, or when the controller reports SystemFailure, func still runs, but no
            // counts change and nothing is requested or released.
            if(Policy == RobMastershipPolicy.DontTake)
            {
                needTakeMastership = false;
            }
            if((await _connection.Controller.GetControllerState().ConfigureAwait(false)) == RobControllerState.SystemFailure)
            {
                needTakeMastership = false;
            }

            if (needTakeMastership)
            {
                var takenResources = new List<RobMastershipResource>();
                // The semaphore admits one caller at a time to the counter and to the request
                // calls. It is held only while taking and releasing, not while func runs, so other
                // callers can enter during func.
                await _semaphore.WaitAsync().ConfigureAwait(false);
                // Snapshot of the counts, restored if any request fails, so a partial take leaves
                // no count raised for resources this call will never release.
                var mastershipCounterBackup = new Dictionary<RobMastershipResource, int>(this._mastershipCounter);
                try
                {
                    // Operating mode is set to Auto at most once per call, and only on a virtual
                    // controller (the only one with a panel) when the credentials are not marked
                    // Local (a null Credentials counts as not local), before the first real request.
                    var setAutoMode = _connection.Credentials?.Local != true && _connection.ControllerInfo.Type == RobCtrlType.VC;
                    foreach (var res in resources)
                    {
                        // TryGetValue sets counter to 0 when the key is absent, so a new key and a
                        // key reset to 0 by ClearAsync both lead to a controller request below.
                        if(!_mastershipCounter.TryGetValue(res, out int counter))
                        {
                            _mastershipCounter[res] = 1;
                        }
                        else
                        {
                            _mastershipCounter[res] += 1;
                        }

                        // Only the first holder, whose count was 0 before this increment, asks the
                        // controller. Later holders rely on the mastership already held.
                        if (counter == 0)
                        {
                            if (setAutoMode)
                            {
                                await _connection.VcPanel.SetOperatingMode(RobControllerOperatingMode.Auto).ConfigureAwait(false);
                                setAutoMode = false;
                            }

                            try
                            {
                                await _connection.Mastership.Request(res).ConfigureAwait(false);
                            }
                            catch (RobApiException ex) when (ex.RobHResult == RobHResult.SYS_CTRL_E_RESOURCE_HELD)
                            {
                                // if we are running in VC and mastership was not in auto mode we still can run into this error
                                if (_connection.ControllerInfo.Type == RobCtrlType.VC)
                                {
                                    // On a VC, a resource-held error is retried once after forcing
                                    // Auto mode. The second request's exception is not caught here
                                    // and goes to the rollback below.
                                    await _connection.VcPanel.SetOperatingMode(RobControllerOperatingMode.Auto).ConfigureAwait(false);

                                    // retry
                                    await _connection.Mastership.Request(res).ConfigureAwait(false);
                                }
                                else
                                {
                                    throw;
                                }
                            }

                            // Recorded only after a successful request, so the rollback releases
                            // only what this call actually obtained.
                            takenResources.Add(res);
                        }
                    }
                }
                catch
                {
                    // Rollback gives back only what this call took, if the connection is still up.
                    // Release errors are swallowed so the original exception is the one rethrown.
                    foreach (var tr in takenResources)
                    {
                        try
                        {
                            if (_connection.IsConnected)
                            {
                                await _connection.Mastership.TryRelease(tr).ConfigureAwait(false);
                            }
                        }
                        catch { }
                    }
                    _mastershipCounter = mastershipCounterBackup;
                    throw;
                }
                finally
                {
                    _semaphore.Release();
                }
            }

            try
            {
                T ret;
                if (syncCtx != null)
                {
                    // func is posted to the captured context, and the result or exception comes
                    // back through tcs. This makes func start on the caller's context even though
                    // this method has left it.
                    var tcs = new TaskCompletionSource<T>();
                    syncCtx.Post(async _ =>
                    {
                        try
                        {
                            var _tcs = tcs;
                            var sync_ret = await func().ConfigureAwait(false);
                            _tcs.SetResult(sync_ret);
                        }
                        catch (Exception sync_ex)
                        {
                            tcs.SetException(sync_ex);
                        }
                    }, null);
                    ret = await tcs.Task.ConfigureAwait(false);
                }
                else
                {
                    ret = await func().ConfigureAwait(false);
                }

                return ret;
            }
            finally
            {
                // Release runs whether func returns or throws. If the take phase threw, execution
                // never reaches this try, so nothing is decremented twice.
                if (needTakeMastership)
                {
                    await _semaphore.WaitAsync().ConfigureAwait(false);
                    try
                    {
                        foreach (var res in resources)
                        {
                            // Skips counts already at 0, which happens after ClearAsync. This
                            // keeps a count from going negative and avoids releasing a resource
                            // the controller may no longer grant this client.
                            if (_mastershipCounter[res] != 0)
                            {
                                _mastershipCounter[res] -= 1;
                                // Only the last holder releases. Example: two overlapping calls on
                                // RAPID raise the count 0→1→2. The first to finish lowers it to 1
                                // with no release, and the second lowers it to 0 and releases.
                                if (_mastershipCounter[res] == 0)
                                {
                                    // Release is attempted only while connected, and failures are
                                    // ignored, so func's result or exception is never replaced by
                                    // a release error.
                                    if(_connection.IsConnected)
                                    {
                                        try
                                        {
                                            await _connection.Mastership.TryRelease(res).ConfigureAwait(false);
                                        }
                                        catch { }
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        _semaphore.Release();
                    }
                }
            }
        }

        /// <summary>
        /// Resets every count to 0 without releasing anything on the controller. Callers still
        /// inside ExecuteWithResourceAsync then skip their decrement and release, and the next call
        /// on each resource requests it again.
        /// </summary>
        public async Task ClearAsync()
        {
            await _semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                foreach(var res in _mastershipCounter.Keys.ToList())
                {
                    _mastershipCounter[res] = 0;
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }

    }

   
    public class RobMastershipInfo
    {
        internal RobMastershipInfo(RobLoginInfo loginInfo, RobMastershipStatus status, bool heldByMe)
        {
            this.LoginInfo = loginInfo;
            this.Status = status;
            this.HeldByMe = heldByMe;
        }
        
        /// <summary> Mastership status </summary>
        public RobMastershipStatus Status { get; private set; }

        /// <summary> Login information on the mastership owner </summary>
        public RobLoginInfo LoginInfo { get; private set; }

        /// <summary> True if the RobAPI client owns the mastership </summary>
        public bool HeldByMe { get; private set; }      

        /// <summary>
        /// Converts a status to mastership info
        /// </summary>
        public static RobMastershipInfo FromStatus(RobControllerConnection conn, RobMastershipStatus status, bool heldByMe)
        {
            // The conn argument is not used, and LoginInfo is always a new default RobLoginInfo,
            // so no owner details are filled in here.
            return new RobMastershipInfo(new RobLoginInfo(), status, heldByMe);
        }                
    }

    /// <summary> 3d Orientation quaternion. Corresponds to RAPID tooldata </summary>
    public struct RobTypeOrient
    {
        /// <summary> q1 of the quaternion orientation </summary>
        public float q1;

        /// <summary> q2 of the quaternion orientation </summary>
        public float q2;

        /// <summary> q3 of the quaternion orientation </summary>
        public float q3;

        /// <summary> q4 of the quaternion orientation </summary>
        public float q4;

        /// <summary> RobTypeOrient containing identity orientation (1,0,0,0) </summary>
        public static readonly RobTypeOrient Identity = new RobTypeOrient { q1 = 1, q2 = 0, q3 = 0, q4 = 0 };
    }

    /// <summary> Pose (position+orientation),  Corresponds to RAPID tool data  </summary>
    public struct RobTypePose
    {
        /// <summary> Translational component </summary>
        public RobotStudio.Services.RobApi.RobTypePos trans;
        /// <summary> Rotational component </summary>
        public RobotStudio.Services.RobApi.RobTypeOrient rot;

        /// <summary> RobTypePose containing Identity position (0,0,0) and identity orientation (1,0,0,0) </summary>
        public static readonly RobTypePose Identity = new RobTypePose { rot = RobTypeOrient.Identity };
    }

    /// <summary> External axis positions </summary>
    public struct RobTypeExtJoint
    {
        /// <summary> Axis A </summary>
        public float eax_a;
        /// <summary> Axis B </summary>
        public float eax_b;
        /// <summary> Axis C </summary>
        public float eax_c;
        /// <summary> Axis D </summary>
        public float eax_d;
        /// <summary> Axis E </summary>
        public float eax_e;
        /// <summary> Axis F </summary>
        public float eax_f;

        /// <summary> Empty position containing nine billion millmeters or degrees on each external axis</summary>
        public static readonly RobTypeExtJoint Empty = new RobTypeExtJoint { eax_a = 9E9F, eax_b = 9E9F, eax_c = 9E9F, eax_d = 9E9F, eax_e = 9E9F, eax_f = 9E9F };
    }

    /// <summary> Represents SMB data </summary>
    public class RobSMBData
    {
        /// <summary>Set to true if the serial number is valid</summary>
        public bool CabinetSerialNumberValid { get; set; }

        /// <summary>Serial number (as it is written on the nameplate)</summary>
        public string CabinetSerialNumber { get; set; }

        /// <summary>Shift inhibit status bits</summary>
        public RobSMBStatus CabinetSISStatus { get; set; }

        /// <summary>Absolute Accuracy bits</summary>
        public RobSMBStatus CabinetABSACCStatus { get; set; }

        /// <summary>Calibration status</summary>
        public RobSMBStatus CabinetCalibStatus { get; set; }

        /// <summary>Set to true if the serial number is valid</summary>
        public bool SensorSerialNumberValid { get; set; }

        /// <summary>Serial number (as it is written on the nameplate)</summary>
        public string SensorSerialNumber { get; set; }

        /// <summary>Shift inhibit status bits</summary>
        public RobSMBStatus SensorSISStatus { get; set; }

        /// <summary>Absolute Accuracy bits</summary>
        public RobSMBStatus SensorABSACCStatus { get; set; }

        /// <summary>Calibration status</summary>
        public RobSMBStatus SensorCalibStatus { get; set; }

        /// <summary>Identification of drive module</summary>
        public int DriveModule { get; set; }

        public int MeasurementLink { get; set; }

        public int MeasurementBoard { get; set; }
    }
}
