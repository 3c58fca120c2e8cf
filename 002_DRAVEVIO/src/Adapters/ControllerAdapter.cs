/*
 * Wraps one controller connection's controller, user, boot, backup/restore, mastership and IPC
 * queue services behind blocking calls, mostly by waiting on each returned task with Result or
 * Wait(). Most members catch any exception and rethrow what ExceptionManager.Create builds from
 * it, so callers see that type rather than the task's AggregateException. Values move between the
 * caller-side enums and the RobApi enums either by a numeric cast or by an explicit switch. Two
 * IPC size limits are fetched once and then cached on the instance. A separate public factory
 * turns RobAutoCondition items into a list of ControllerAutoCondition.
 */
namespace Adapters
{
    using System;
    using System.Xml;
    using System.Threading.Tasks;
    using RobotStudio.Services.RobApi;
    using DRAVEVIO.Robotics.Controllers;
    using DRAVEVIO.Robotics.Controllers.Internal;
    using DRAVEVIO.Robotics;
    using System.Collections.Generic;

    /// <summary>
    /// Adapter for one controller connection, reached through the inherited Connection property.
    /// Each call blocks the calling thread until the underlying task finishes, except Restart,
    /// which returns its task to the caller.
    /// </summary>
    class ControllerAdapter
        : Adapter, IIpcAdapter
    {

        /// <summary>
        /// Cached maximum IPC message body size; 0 means not fetched yet. A limit of 0 reported by
        /// the controller is therefore never kept and is asked for again on every call.
        /// </summary>
        int _cachedMaxMessageSize = 0;

        /// <summary>
        /// Cached maximum IPC package size, with the same rule that 0 means not fetched.
        /// </summary>
        int _cachedMaxPackageSize = 0;

        //
        // Remember mastership status for rapid and config in connection mode
        // Values are: HeldLocal, HeldRemote, HeldInternal or None
        //
        private string rapidMastershipStatus = string.Empty;
        /// <summary>
        /// UnpackMastershipInfo compares these strings with ordinal, case-sensitive equality. The
        /// empty start value, or any string other than the three held values, gives
        /// MastershipStatus.None.
        /// </summary>
        private string configMastershipStatus = string.Empty;

        //
        // Remember who is master
        //
        private int rapidMasterUserID = -1;
        /// <summary>
        /// -1 means no master is known. UnpackMastershipInfo never reports isMaster while the
        /// stored id is -1, even when the caller also passes -1.
        /// </summary>
        private int configMasterUserID = -1;

        //
        // Constructor.
        //
        internal ControllerAdapter(
            ControllerInternal ctrl,
            Url url)
            : base(ctrl, url)
        {
        }

        //
        // Public properties.
        //
        public string SystemName
        {
            // Read from the boot service, unlike Name, which asks the controller for its
            // controller name.
            get { return this.GetSystemName(); }
        }
        public string Name
        {
            get { return this.GetName(); }
        }
        public ControllerOperatingMode OperatingMode
        {
            get { return this.GetOperatingMode(); }
        }
        /// <summary>
        /// The getter blocks on the speed ratio task, and any failure, including the
        /// AggregateException from Result, goes through ExceptionManager.Create.
        /// </summary>
        public int SpeedRatio
        {
            get
            {
                try
                {
                    return this.Connection.Controller.GetSpeedRatio().Result;
                }
                catch (Exception ex)
                {
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
            set
            {
                try
                {
                    if (value > 32767 && value < -32768)
                    {
                        throw new System.ArgumentOutOfRangeException();
                    }

                    // Wait() blocks until the controller has handled the new ratio, so a rejected
                    // value surfaces here as a wrapped exception.
                    this.Connection.Controller.SetSpeedRatio(value).Wait();
                }
                catch (Exception ex)
                {
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
        }
        public ControllerState State
        {
            get { return this.GetState(); }
            set { this.SetState(value); }
        }
        public DateTime Time
        {
            get { return this.GetTime(); }
            set { this.SetTime(value); }
        }
        public DateTime StartTime
        {
            get { return this.GetStartTime(); }
        }
        public string TimeServer
        {
            get { return this.GetTimeServer(); }
            set { this.SetTimeServer(value); }
        }
        public string TimeZone
        {
            get { return this.GetTimeZone(); }
            set { this.SetTimeZone(value); }
        }
        public ControllerMastershipPolicy MastershipPolicy
        {
            get
            {
                try
                {
                    // Converts between ControllerMastershipPolicy and RobMastershipPolicy by
                    // underlying numeric value, so the two enums must keep matching numbers.
                    return (ControllerMastershipPolicy)this.Connection.MastershipHelper.Policy;
                }
                catch (Exception ex)
                {
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
            set
            {
                try
                {
                    this.Connection.MastershipHelper.Policy = (RobMastershipPolicy)value;
                }
                catch (Exception ex)
                {
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
        }

        //
        // Public methods.
        //
        public bool Acknowledge(ControllerAcknowledge ack)
        {
            try
            {
                // The acknowledge kind is cast by numeric value to RobAcknowledgeType.
                this.Connection.Controller.Acknowledge((RobAcknowledgeType)ack).Wait();
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }

            // Reached only when the acknowledge did not throw; a failure raises an exception
            // instead of returning false.
            return true;
        }
        public bool Acknowledge(int id, bool keep)
        {
            return false;
        }
        public void CancelRMMPRequest()
        {
            try
            {
                // Blocks until the cancel of the manual mode privilege request has completed on
                // the controller.
                this.Connection.User.CancelManualModePrivileges().Wait();
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public string Compress(
            string path,
            string output)
        {
            try
            {
                // Returns whatever string the compress task produces; the output argument is
                // passed on unchanged.
                return this.Connection.BackupRestore.Compress(path, output).Result;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public string CompressToTemp(
            string path)
        {
            // Fixed controller-side target handed to Compress as its output argument.
            string target = "ctrl:(TEMP$)";
            return this.Compress(path, target);
        }
        public bool CheckOption(
            string option)
        {
            try
            {
                return this.Connection.Controller.IsOptionPresent(option).Result;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public bool CheckIsMaster(MastershipResource resource)
        {
            // When not connected, this returns false without contacting the controller instead of
            // throwing. CheckIsMasterHeldByLocalClient has no such guard.
            if (!this.Connection.IsConnected)
            {
                return false;
            }

            try
            {
                // HeldByMe tells whether this client holds mastership, whatever kind of holder the
                // status reports.
                return this.Connection.Mastership.GetInfo((RobMastershipResource)resource).Result.HeldByMe;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public bool CheckIsMasterHeldByLocalClient(MastershipResource resource)
        {
            try
            {
                // True only when the status is exactly HeldLocal; this says nothing about whether
                // this client is the holder.
                return this.Connection.Mastership.GetInfo((RobMastershipResource)resource).Result.Status == RobMastershipStatus.HeldLocal;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public bool CheckHasRmmp()
        {
            try
            {
                // True when the manual mode privilege state names this client as the one holding
                // it.
                return this.Connection.User.GetManualModePrivilegesState().Result.ThisIsMe;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public CheckRestoreResult CheckRestore(string path, int includes, int ignores, int includeControllerSettings, int includeSafetySettings)
        {
            // Delegates to the full overload with 0 for the UAS settings flag.
            return this.CheckRestore(path, includes, ignores, includeControllerSettings, includeSafetySettings, 0);
        }
        public CheckRestoreResult CheckRestore(string path, int includes, int ignores, int includeControllerSettings, int includeSafetySettings, int includeUasSettings)
        {
            try
            {
                // Each int is cast directly to its RobRestore enum, so callers must pass values,
                // or flag combinations, that are valid for those enums.
                var processResult = this.Connection.BackupRestore.CheckRestore(path, (RobRestoreInclude)includes, (RobRestoreIgnoreMismatch)ignores, (RobRestoreIncludeControllerSettings)includeControllerSettings, (RobRestoreIncludeSafetySettings)includeSafetySettings, (RobRestoreIncludeUasSettings)includeUasSettings).Result;
                // On a succeeding status ErrorInfo is the empty string; on a failing one it
                // carries the Data text that the check returned.
                return new CheckRestoreResult(ExceptionManager.Succeeded(processResult.Status), ExceptionManager.Succeeded(processResult.Status) ? string.Empty : processResult.Data);
            }
            catch (Exception ex)
            {
                throw ExceptionManager.Create(ex);
            }
        }

        /// <summary>
        /// Result of a restore check: Success mirrors ExceptionManager.Succeeded on the returned
        /// status, and ErrorInfo is empty on success.
        /// </summary>
        public struct CheckRestoreResult
        {
            public bool Success;
            public string ErrorInfo;

            public CheckRestoreResult(bool success, string errorInfo)
            {
                this.Success = success;
                this.ErrorInfo = errorInfo;
            }
        }

        /// <summary>
        /// Opens a named IPC queue with the given depth and message size and returns the queue id
        /// used by Send, Receive and DeleteQueue.
        /// </summary>
        public virtual short CreateQueue(
            string name,
            short queueSize,
            short messageSize)
        {
            try
            {
                return this.Connection.GetIPC().Connect(name, queueSize, messageSize).Result;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public void Decompress(
            string source,
            string target)
        {
            try
            {
                // Blocks until the controller has finished decompressing source into target.
                this.Connection.BackupRestore.Decompress(source, target).Wait();
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        /// <summary>
        /// Closes the queue whose id came from CreateQueue or GetQueueId.
        /// </summary>
        public virtual void DeleteQueue(short id)
        {
            try
            {
                this.Connection.GetIPC().Disconnect(id).Wait();
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }

        public BackupSystemInformation GetBackupInfo(string path)
        {
            try
            {
                // Reads version information from the backup at path without restoring it.
                return this.Connection.BackupRestore.GetVersionInfoFromBackup(path).Result;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public bool GetDHCPStatus()
        {
            try
            {
                // True only when the LAN adapter reports DHCP; any other IP method gives false.
                return this.Connection.Controller.GetLANAdaptorInfo().Result.IPMethod == RobIPMethod.DHCP;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public List<string> GetInstalledSystems()
        {
            try
            {
                // The boot service array is copied into a new list in the same order. An empty
                // array gives an empty list.
                string[] systems = this.Connection.Boot.GetSystemNames().Result;
                List<string> list = new List<string>();
                foreach (string systemName in systems)
                {
                    list.Add(systemName);
                }

                return list;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public List<string> GetNICInfo()
        {
            try
            {
                // LAN adapter details are read once and returned as plain strings.
                RobLANAdaptorInfo info = this.Connection.Controller.GetLANAdaptorInfo().Result;

                List<string> result = new List<string>(4);
                // A null info gives an empty list instead of throwing. Otherwise the list always
                // holds four entries, in the order IP address, subnet mask, default gateway, MAC
                // address.
                if (info is object)
                {
                    result.Add(info.IPAddress);
                    result.Add(info.SubnetMask);
                    result.Add(info.DefaultGateway);
                    result.Add(info.MACAddress);
                }

                return result;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public void SetNICInfo(RobIPMethod ipMethod, string ipAddress, string subnetMask, string gateway)
        {
            try
            {
                // The IP method and addresses are passed on as given, and the call blocks until
                // the controller has applied them.
                Connection.Controller.SetLANAdaptorIP(ipMethod, ipAddress, subnetMask, gateway).Wait();
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public int GetMaxMessageSize()
        {
            // Returns the cached limit once a nonzero value has been stored, with no further
            // controller call.
            if (_cachedMaxMessageSize != 0)
            {
                return _cachedMaxMessageSize;
            }

            try
            {
                // When CheckVersion(7, 8, 0) holds and CheckVersion(7, 12, 0) does not, the fixed
                // limit 448 is used without asking IPC. In every other case MaxBodySize from
                // GetMaxProperties is used.
                if (this.Connection.CheckVersion(7, 8, 0) && !this.Connection.CheckVersion(7, 12, 0))
                {
                    _cachedMaxMessageSize = 448;
                }
                else
                {
                    _cachedMaxMessageSize = this.Connection.GetIPC().GetMaxProperties().Result.MaxBodySize;
                }

                return _cachedMaxMessageSize;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public int GetMaxPackageSize()
        {
            if (_cachedMaxPackageSize != 0)
            {
                return _cachedMaxPackageSize;
            }

            try
            {
                // Asks GetMaxProperties separately from GetMaxMessageSize; the two caches never
                // share one response.
                _cachedMaxPackageSize = this.Connection.GetIPC().GetMaxProperties().Result.MaxPackageSize;
                return _cachedMaxPackageSize;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public short GetQueueId(
            string name)
        {
            try
            {
                // Resolves a queue name to its id; a failed lookup surfaces as the wrapped
                // exception.
                return this.Connection.GetIPC().GetSlotId(name).Result;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public string GetQueueName(short id)
        {
            try
            {
                // Reverse of GetQueueId: resolves a queue id to its name.
                return this.Connection.GetIPC().GetSlotName(id).Result;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public string GetSystemName()
        {
            try
            {
                // Reads the current system name from the boot service.
                return this.Connection.Boot.GetSystemName().Result;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public System.Xml.XmlReader GetSystemInfo(string name)
        {
            // Wraps the SystemInfo XML text in a reader that skips whitespace-only nodes; the
            // caller owns and should dispose it. There is no try/catch here, so a failed task
            // surfaces as the AggregateException thrown by Result.
            return System.Xml.XmlReader.Create(new System.IO.StringReader(this.Connection.Controller.GetControllerInfoXml(RobControllerInfoType.SystemInfo).Result), new System.Xml.XmlReaderSettings() { IgnoreWhitespace = true });
        }
        public System.Xml.XmlReader GetSystemOptionInfo(string name)
        {
            // Same as GetSystemInfo but reads the ReleaseInfo XML.
            return System.Xml.XmlReader.Create(new System.IO.StringReader(this.Connection.Controller.GetControllerInfoXml(RobControllerInfoType.ReleaseInfo).Result), new System.Xml.XmlReaderSettings() { IgnoreWhitespace = true });
        }
        public string GetVariable(string name)
        {
            try
            {
                // Returns the controller-side value of the named environment variable.
                return this.Connection.Controller.GetEnvironmentVariable(name).Result;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public string GetName()
        {
            try
            {
                return this.Connection.Controller.GetControllerName().Result;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }

        /// <summary>
        /// Collects IPC slot descriptions converted into IpcSlotInfo, one entry per added slot, in
        /// the order they were added.
        /// </summary>
        private class SlotInfoFactory
        {
            #region Members
            /// <summary>
            /// Created empty in the constructor and only ever appended to.
            /// </summary>
            List<IpcSlotInfo> _list;
            #endregion

            /// <summary>
            /// Constructor
            /// </summary>
            public SlotInfoFactory()
            {
                this._list = new List<IpcSlotInfo>();
            }

            #region Methods
            /// <summary>
            /// Adds the new element to the list of elements in the SlotInfoFactory
            /// </summary>
            /// <param name="itemRobIPCSlot"> The item to add.</param>
            public void AddToSlotInfoFactory(RobotStudio.Services.RobApi.Desktop.Transport.DCom.RobIPCSlot itemRobIPCSlot)
            {
                // Copies the five slot fields one to one into a fresh IpcSlotInfo.
                IpcSlotInfo value = new IpcSlotInfo();
                value.slotName = itemRobIPCSlot.SlotName;
                value.maxMessageSize = itemRobIPCSlot.MaxMessageSize;
                value.queueSize = itemRobIPCSlot.QueueSize;
                value.remoteAccessible = itemRobIPCSlot.RemoteAccessible;
                value.slotId = itemRobIPCSlot.SlotId;

                this._list.Add(value);
            }

            /// <summary>
            /// Gets the SlotInfoFactory as a list of IpcSlotInfo
            /// </summary>
            public List<IpcSlotInfo> ToList()
            {
                // Returns the internal list itself, not a copy, so later additions also appear in
                // a list already returned.
                return this._list;
            }

            #endregion
        }

        public List<IpcSlotInfo> GetSlotInformation()
        {
            try
            {
                // Blocks for the full slot list, then converts each slot in order.
                var slots = this.Connection.GetIPC().GetSlotInformation().Result;
                SlotInfoFactory ret = new SlotInfoFactory();
                foreach (var item in slots)
                {
                    ret.AddToSlotInfoFactory(item);
                }
                return ret.ToList();
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public void Receive(
            int timeout,
            short id,
            out byte[] buffer,
            out int size,
            out short senderId,
            out short cmd,
            out short msgType,
            out short userDef,
            out int userData)
        {
            // Thin public entry point; all the work is in RobReceiveIpc.
            this.RobReceiveIpc(timeout, id, out buffer, out size, out senderId, out cmd, out msgType, out userDef, out userData);
        }

        private void RobReceiveIpc(
            int timeout,
            short id,
            out byte[] buff,
            out int length,
            out short senderId,
            out short cmd,
            out short type,
            out short userDef,
            out int userData)
        {
            try
            {
                // Receives from the queue by id, waiting at most timeout milliseconds (-1 waits
                // without limit); when no message comes in that time, a TimeoutException is raised.
                var receive = this.Connection.GetIPC().Receive(id);
                // Wait(timeout) returns false if the task has not finished. The TimeoutException
                // thrown then is caught by the catch below and passed through
                // ExceptionManager.Create like any other failure.
                if (!receive.Wait(timeout))
                    throw new DRAVEVIO.Robotics.TimeoutException();
                var result = receive.Result;
                buff = result.Data;
                // Length is always the full length of the received data array.
                length = result.Data.Length;
                senderId = result.Params.sid;
                // The message type enum is narrowed to short by numeric value; the other header
                // fields are copied directly.
                type = (short)result.Params.msgType;
                cmd = result.Params.cmd;
                userDef = result.Params.userDef;
                userData = result.Params.userData;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public void Send(
            short id,
            short destinationId,
            byte[] buffer,
            short command,
            short type,
            short userDef,
            int userData)
        {
            // Sends the whole buffer. A null buffer throws on buffer.Length here, before any
            // wrapping.
            this.RobSendIpc(id, destinationId, buffer, buffer.Length, command, type, userDef, userData);
        }

        public void Send(
            short id,
            short destinationId,
            byte[] buffer,
            int length,
            short command,
            short type,
            short userDef,
            int userData)
        {
            // Lets the caller send only a prefix of buffer; see RobSendIpc.
            this.RobSendIpc(id, destinationId, buffer, length, command, type, userDef, userData);
        }

        public void RobSendIpc(
            short id,
            short did,
            byte[] buffer,
            int length,
            short cmd,
            short type,
            short userDef,
            int userData)
        {
            try
            {
                // sid is the sending queue id and did the destination id; the message type is cast
                // by numeric value to RobIPCMsgType.
                RobotStudio.Services.RobApi.Internal.RobIPCParams para = new RobotStudio.Services.RobApi.Internal.RobIPCParams() { cmd = cmd, did = did, sid = id, userDef = userDef, msgType = (RobotStudio.Services.RobApi.Internal.RobIPCMsgType)type, userData = userData };
                // Only the first length bytes are sent, from a copy; the caller's buffer is left
                // as it is.
                if (length < buffer.Length)
                    Array.Resize(ref buffer, length);
                // Example: a 10-byte buffer with length 4 sends the first 4 bytes. A length equal
                // to or larger than the buffer sends the whole buffer unchanged. A negative length
                // makes Array.Resize throw, which is wrapped below.
                this.Connection.GetIPC().Send(para, buffer).Wait();

            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }

        public void ReleaseMastership(MastershipResource resource)
        {
            try
            {
                // Asks to release mastership of the resource and blocks until that call completes.
                this.Connection.Mastership.TryRelease((RobMastershipResource)resource).Wait();
            }
            catch (Exception exception)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(exception);
            }
        }
        public void RequestMastership(MastershipResource resource)
        {
            try
            {
                // Requests mastership of the resource and blocks until granted or failed; a
                // refusal surfaces as the wrapped exception.
                this.Connection.Mastership.Request((RobMastershipResource)resource).Wait();
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public void EnsureMastership(MastershipResource resource)
        {
            try
            {
                // A request is sent only when this client does not already hold the resource. The
                // check and the request are two separate controller calls.
                if (!this.Connection.Mastership.GetInfo((RobMastershipResource)resource).Result.HeldByMe)
                {
                    this.Connection.Mastership.Request((RobMastershipResource)resource).Wait();
                }
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }

        public System.Threading.Tasks.Task Restart(ControllerStartMode mode, bool waitForReconnect)
        {
            // Mapping happens outside the try, so an unmapped mode throws the ArgumentException
            // directly, without ExceptionManager wrapping.
            RobRestartMode restartMode = ControllersartModeToRobRestartMode(mode);
            try
            {
                // With waitForReconnect the returned task is the one from
                // RestartAndWaitForConnectionAsync; otherwise it is the plain restart task. Either
                // way this method itself does not wait.
                if (waitForReconnect)
                {
                    return this.Connection.GetRobServices().RestartAndWaitForConnectionAsync(restartMode);
                }

                return this.Connection.Restart(restartMode);
            }
            catch (Exception ex)
            {
                // Builds the thrown exception from the inner exception and its HResult rather than
                // from the outer exception.
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex.InnerException.HResult, ex.InnerException);
            }
        }

        /// <summary>
        /// Maps each of the seven start modes to its restart mode by name; any other value throws
        /// ArgumentException naming the mode parameter.
        /// </summary>
        private static RobRestartMode ControllersartModeToRobRestartMode(ControllerStartMode mode)
        {
            switch (mode)
            {
                case ControllerStartMode.Warm:
                    return RobRestartMode.WarmStart;
                case ControllerStartMode.Cold:
                    return RobRestartMode.ColdStart;
                case ControllerStartMode.PStart:
                    return RobRestartMode.PStart;
                case ControllerStartMode.IStart:
                    return RobRestartMode.IStart;
                case ControllerStartMode.XStart:
                    return RobRestartMode.XStart;
                case ControllerStartMode.SStart:
                    return RobRestartMode.SStart;
                case ControllerStartMode.BStart:
                    return RobRestartMode.BStart;
                default:
                    throw new ArgumentException(DRAVEVIO.Robotics.Controllers.Properties.Resources.ParameterValueConversionIsMissing, nameof(mode));
            }

        }
        public void Restore(
            string path,
            int include,
            int ignore,
            int includeControllerSettings,
            int includeSafetySettings,
            bool removeBackup)
        {
            // Delegates to the full overload with 0 for the UAS settings flag.
            this.Restore(path, include, ignore, includeControllerSettings, includeSafetySettings, 0, removeBackup);
        }

        public void Restore(
            string path,
            int include,
            int ignore,
            int includeControllerSettings,
            int includeSafetySettings,
            int includeUasSettings,
            bool removeBackup)
        {
            try
            {
                // Each int is cast to its RobRestore enum by numeric value; removeBackup is passed
                // on as given. The call blocks until the restore task ends.
                this.Connection.BackupRestore.Restore(path, (RobRestoreInclude)include, (RobRestoreIgnoreMismatch)ignore, (RobRestoreIncludeControllerSettings)includeControllerSettings, (RobRestoreIncludeSafetySettings)includeSafetySettings, (RobRestoreIncludeUasSettings)includeUasSettings, removeBackup).Wait();
            }
            catch (Exception exception)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(exception);
            }
        }
        public void CheckAvailability(IEnumerable<string> requiredGrants, IEnumerable<MastershipResource> requiredMastership, bool allowedInSysFail, bool allowedInExecuting, bool requiresLogon)
        {
            try
            {
                // The last two arguments are always true and false; only the first five come from
                // the caller. The mastership list is cast as a whole to the RobApi resource
                // sequence type.
                this.Connection.GetRobServices().CheckAvailability(requiredGrants, (IEnumerable<RobMastershipResource>)requiredMastership, allowedInSysFail, allowedInExecuting, requiresLogon, true, false);
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }

        /// <summary>
        /// Convert <paramref name="state" /> to a ControllerState.
        /// </summary>
        /// <param name="state">RobControllerState to convert.</param>
        /// <returns>Returns converted ControllerState.</returns>
        internal static ControllerState ConvertToControllerState(RobControllerState state)
        {
            // One-to-one mapping by name; any value not listed, like Unknown itself, becomes
            // ControllerState.Unknown.
            switch (state)
            {
                case RobControllerState.EmergencyStop:
                    return ControllerState.EmergencyStop;

                case RobControllerState.EmergencyStopReset:
                    return ControllerState.EmergencyStopReset;

                case RobControllerState.GuardStop:
                    return ControllerState.GuardStop;

                case RobControllerState.Init:
                    return ControllerState.Init;

                case RobControllerState.MotorsOff:
                    return ControllerState.MotorsOff;

                case RobControllerState.MotorsOn:
                    return ControllerState.MotorsOn;

                case RobControllerState.SystemFailure:
                    return ControllerState.SystemFailure;

                case RobControllerState.Unknown:
                    return ControllerState.Unknown;

                default:
                    return ControllerState.Unknown;
            }
        }

        private ControllerState GetState()
        {
            try
            {
                Task<RobControllerState> taskGetState = this.Connection.Controller.GetControllerState();
                // Waits at most 2000 ms. If the state has not arrived by then, Unknown is returned
                // rather than throwing. A task that fails within the wait throws from Wait and is
                // wrapped below.
                taskGetState.Wait(2000);
                if (taskGetState.IsCompleted)
                {
                    return ControllerAdapter.ConvertToControllerState(taskGetState.Result);
                }

                return ControllerState.Unknown;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        private void SetState(
            ControllerState state)
        {
            try
            {
                RobControllerState robState = RobControllerState.Unknown;
                // Mirror of ConvertToControllerState; any value not listed is sent to the
                // controller as RobControllerState.Unknown.
                switch (state)
                {
                    case ControllerState.EmergencyStop:
                        robState = RobControllerState.EmergencyStop;
                        break;
                    case ControllerState.EmergencyStopReset:
                        robState = RobControllerState.EmergencyStopReset;
                        break;
                    case ControllerState.GuardStop:
                        robState = RobControllerState.GuardStop;
                        break;
                    case ControllerState.Init:
                        robState = RobControllerState.Init;
                        break;
                    case ControllerState.MotorsOff:
                        robState = RobControllerState.MotorsOff;
                        break;
                    case ControllerState.MotorsOn:
                        robState = RobControllerState.MotorsOn;
                        break;
                    case ControllerState.SystemFailure:
                        robState = RobControllerState.SystemFailure;
                        break;
                    case ControllerState.Unknown:
                        robState = RobControllerState.Unknown;
                        break;
                    default:
                        robState = RobControllerState.Unknown;
                        break;
                }

                // Blocks until the controller has handled the state change.
                this.Connection.Controller.SetControllerState(robState).Wait();
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        private DateTime GetTime()
        {
            try
            {
                // Returns the controller's current system clock as reported by the controller.
                return this.Connection.Controller.GetSystemClock().Result;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        private DateTime GetStartTime()
        {
            try
            {
                // Returns the time the controller system was started, as the controller reports
                // it.
                return this.Connection.Controller.GetSystemStartupClock().Result;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        private string GetTimeServer()
        {
            try
            {
                return this.Connection.Controller.GetTimeServer().Result;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        private void SetTimeServer(string serverAddress)
        {
            try
            {
                this.Connection.Controller.SetTimeServer(serverAddress);
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        private string GetTimeZone()
        {
            try
            {
                return this.Connection.Controller.GetTimeZone().Result;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        private void SetTimeZone(string timeZone)
        {
            try
            {
                this.Connection.Controller.SetTimeZone(timeZone);
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        private void SetTime(DateTime value)
        {
            try
            {
                this.Connection.Controller.SetSystemClock(value).Wait();
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        private ControllerOperatingMode GetOperatingMode()
        {
            try
            {
                // Undefined, Unknown and any unlisted operating mode all map to NotApplicable; the
                // remaining six modes map by name.
                switch (this.Connection.Controller.GetOperatingMode().Result)
                {
                    case RobControllerOperatingMode.Auto:
                        return ControllerOperatingMode.Auto;

                    case RobControllerOperatingMode.AutoChange:
                        return ControllerOperatingMode.AutoChange;

                    case RobControllerOperatingMode.Init:
                        return ControllerOperatingMode.Init;

                    case RobControllerOperatingMode.ManualFullSpeed:
                        return ControllerOperatingMode.ManualFullSpeed;

                    case RobControllerOperatingMode.ManualFullSpeedChange:
                        return ControllerOperatingMode.ManualFullSpeedChange;

                    case RobControllerOperatingMode.ManualReducedSpeed:
                        return ControllerOperatingMode.ManualReducedSpeed;

                    case RobControllerOperatingMode.Undefined:
                        return ControllerOperatingMode.NotApplicable;

                    case RobControllerOperatingMode.Unknown:
                        return ControllerOperatingMode.NotApplicable;
                    default:
                        return ControllerOperatingMode.NotApplicable;
                }
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public void InitRMMPRequest()
        {
            int robStatusCode;
            try
            {
                // Requests execution-level manual mode privileges and keeps only the numeric
                // status.
                robStatusCode = this.Connection.User.RequestManualModePrivileges(RobManualModePrivileges.Exec).Result.Status;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }

            // This check sits outside the try, so a failing status code is turned into an
            // exception only once, by ExceptionManager.Create(int).
            if (DRAVEVIO.Robotics.ExceptionManager.Failed(robStatusCode))
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(robStatusCode);
            }
        }
        public bool IsBackupInProgress()
        {
            try
            {
                // True only for the InProgress state; every other backup state gives false.
                return this.Connection.BackupRestore.GetBackupState().Result == RobBackupState.InProgress;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public bool PollRMMPRequest()
        {
            try
            {
                var robStatus = this.Connection.User.PollManualModePrivileges().Result;
                int statusCode = robStatus.Status;
                // This throw sits inside the try, so the created exception is caught and passed
                // through ExceptionManager.Create a second time.
                if (DRAVEVIO.Robotics.ExceptionManager.Failed(statusCode))
                {
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(statusCode);
                }

                // True only for this one status code; any other non-failing code gives false, so
                // callers keep polling.
                return statusCode == 294915;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public void StartBackup(string path)
        {
            try
            {
                // Starts a backup to path with the second argument fixed to false, and blocks
                // until the backup task returns.
                this.Connection.BackupRestore.Backup(path, false).Wait();
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }


        /// <summary>
        /// Builds the answer only from the cached status and user id fields; the controller is not
        /// contacted.
        /// </summary>
        public MastershipInfo UnpackMastershipInfo(int userId, MastershipResource resource)
        {
            MastershipStatus status = MastershipStatus.None;
            bool isMaster = false;

            //Get masterStatus-value for rapid or config
            if (resource.Equals(MastershipResource.Rapid))
            {
                if (rapidMastershipStatus.Equals("HeldLocal", StringComparison.Ordinal))
                {
                    status = MastershipStatus.Local;
                }
                else if (rapidMastershipStatus.Equals("HeldRemote", StringComparison.Ordinal))
                {
                    status = MastershipStatus.Remote;
                }
                else if (rapidMastershipStatus.Equals("HeldInternal", StringComparison.Ordinal))
                {
                    status = MastershipStatus.Internal;
                }

                // Example: with rapidMastershipStatus "HeldRemote" and rapidMasterUserID 5, a call
                // with userId 5 gives isMaster true and status Remote, while userId 6 gives false
                // and Remote.
                if (rapidMasterUserID != -1 && rapidMasterUserID.Equals(userId))
                {
                    isMaster = true;
                }
            }
            else
            {
                if (configMastershipStatus.Equals("HeldLocal", StringComparison.Ordinal))
                {
                    status = MastershipStatus.Local;
                }
                else if (configMastershipStatus.Equals("HeldRemote", StringComparison.Ordinal))
                {
                    status = MastershipStatus.Remote;
                }
                else if (configMastershipStatus.Equals("HeldInternal", StringComparison.Ordinal))
                {
                    status = MastershipStatus.Internal;
                }

                if (configMasterUserID != -1 && configMasterUserID.Equals(userId))
                {
                    isMaster = true;
                }
            }

            return new MastershipInfo(isMaster, status);
        }

        public List<StorageDeviceInfo> GetStorageDevices()
        {
            try
            {
                // Blocks for the device list, then converts each device in order through the
                // factory and returns its list.
                var devices = this.Connection.Controller.GetStorageDevices().Result;
                StorageDeviceInfoFactory ret = new StorageDeviceInfoFactory();
                foreach (var item in devices)
                {
                    ret.AddToStorageDeviceInfoToFactory(item);
                }
                return ret.ToList();
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
    }


    /// <summary>
    /// Collects RobAutoCondition items converted into ControllerAutoCondition, in the order they
    /// were added.
    /// </summary>
    public class ControllerAutoConditionFactory
    {
        #region Members
        /// <summary>
        /// Created empty in the constructor and only ever appended to.
        /// </summary>
        List<ControllerAutoCondition> _list;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ControllerAutoConditionFactory()
        {
            this._list = new List<ControllerAutoCondition>();
        }

        #region Methods
        /// <summary>
        /// Gets the ControllerAutoConditionFactory as a list of ControllerAutoCondition
        /// </summary>

        public List<ControllerAutoCondition> ToList()
        {
            // Returns the internal list itself, not a copy.
            return this._list;
        }

        /// <summary>
        /// Adds the new element to the list of elements in the ControllerAutoConditionFactory
        /// </summary>
        /// <param name="condition"> RobAutoCondition  .</param>
        public void AddCondition(
            RobAutoCondition condition)
        {
            ControllerAutoCondition controllerAutoCondition = new ControllerAutoCondition();

            // ConditionID is cast to int, and Condition is cast to ControllerAutoConditionType by
            // numeric value, so the two condition enums must keep matching numbers.
            controllerAutoCondition.Id = (int)condition.ConditionID;
            controllerAutoCondition.AllowKeep = condition.KeepIsAllowed;
            controllerAutoCondition.Type = (ControllerAutoConditionType)condition.Condition;

            this._list.Add(controllerAutoCondition);
        }
        #endregion
    }

}
