using System;
using System.Globalization;
using System.Net;
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;
using DRAVEVIO.Robotics.Controllers.EventLogDomain;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using ControllerInternal = DRAVEVIO.Robotics.Controllers.Internal.ControllerInternal;
using ControllerManager = DRAVEVIO.Robotics.Controllers.Internal.ControllerManager;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// A robot controller: connect to it with Connect (a ControllerInfo that netscan found), log
    /// on, and reach its domains (Rapid, IOSystem, EventLog, MotionSystem, FileSystem,
    /// Configuration). Controllers with the same system share one connection.
    /// </summary>
    public class Controller : IController, IMastershipResourceController
    {
        private readonly Guid _systemId;
        private readonly Url _url;
        private ControllerInternal _internal;
        private Rapid _rapid;
        private IOSystem _ioSystem;
        private MotionSystem _motionSystem;
        private EventLog _eventLog;
        private ConfigurationDatabase _configuration;
        private FileSystem _fileSystem;
        private bool _disposed;

        /// <summary>
        /// A controller that RobotStudio connected (the host's shared connection).
        /// </summary>
        internal Controller(Guid id)
            : this(id, ConnectionType.RobotStudio, true)
        {
        }

        private Controller(Guid id, ConnectionType connectionType, bool validateCertificate)
        {
            _systemId = id;
            _url = Url.Create(ControllerFactory.FormatControllerId(id));
            ConnectionType = connectionType;
            ValidateCertificate = validateCertificate;
            _internal = ControllerManager.Instance.GetControllerInternal(this, connectionType);
        }

        /// <summary>
        /// Connects to the controller info names; the default user is logged on.
        /// </summary>
        public static Controller Connect(ControllerInfo info, ConnectionType connectionType)
        {
            return Connect(info, connectionType, true);
        }

        public static Controller Connect(ControllerInfo info, ConnectionType connectionType, bool validateServerCertificate)
        {
            if (info == null)
                throw new ArgumentNullException("info");
            return new Controller(info.SystemId, connectionType, validateServerCertificate);
        }

        internal ControllerInternal InternalController
        {
            get
            {
                if (_disposed)
                    throw new ObjectDisposedException(GetType().Name);
                return _internal;
            }
        }

        internal Url Url
        {
            get { return _url; }
        }

        internal ConnectionType ConnectionType { get; private set; }

        internal bool ValidateCertificate { get; private set; }

        private IDisposable CurrentContext
        {
            get { return new ControllerContext(InternalController); }
        }

        #region Identity

        public Guid SystemId
        {
            get { return _systemId; }
        }

        public string Name
        {
            get { using (CurrentContext) return InternalController.Name; }
        }

        public string SystemName
        {
            get { return InternalController.Connection.ControllerInfo.SystemName; }
        }

        public IPAddress IPAddress
        {
            get
            {
                IPAddress address;
                return IPAddress.TryParse(InternalController.Connection.ControllerInfo.IPAddress, out address) ? address : IPAddress.None;
            }
        }

        public bool IsVirtual
        {
            get { return InternalController.Info.IsVirtual; }
        }

        public RobotWare RobotWare
        {
            get { return InternalController.RobotWare.Current; }
        }

        public Version RobotWareVersion
        {
            get { return RobotWare.Version; }
        }

        public CultureInfo UICulture
        {
            get { using (CurrentContext) return InternalController.CultureInfo; }
        }

        public string GetEnvironmentVariable(string name)
        {
            using (CurrentContext)
                return InternalController.GetEnvironmentVariable(name);
        }

        public object GetService(System.Type serviceType)
        {
            using (CurrentContext)
                return InternalController.GetService(serviceType);
        }

        #endregion

        #region State

        public bool Connected
        {
            get { return !_disposed && _internal.Connected; }
        }

        public ControllerState State
        {
            get { using (CurrentContext) return InternalController.ControllerAdapter.State; }
        }

        public ControllerOperatingMode OperatingMode
        {
            get { using (CurrentContext) return InternalController.OperatingMode; }
        }

        public Level RunLevel
        {
            get { return InternalController.RunLevel; }
        }

        /// <summary>
        /// The controller's clock.
        /// </summary>
        public DateTime DateTime
        {
            get { using (CurrentContext) return InternalController.Time; }
        }

        /// <summary>
        /// Restarts the controller in mode; returns when the controller took the order.
        /// </summary>
        public void Restart(ControllerStartMode mode)
        {
            using (CurrentContext)
                InternalController.Restart(mode, false);
        }

        public bool IsOptionPresent(string option)
        {
            using (CurrentContext)
                return InternalController.IsOptionPresent(option);
        }

        /// <summary>
        /// Asks for a new state (motors on or off) on a virtual controller.
        /// </summary>
        public void BeginChangeState(ControllerState newState)
        {
            using (CurrentContext)
                InternalController.BeginChangeStateVC(newState);
        }

        public System.Threading.Tasks.Task ChangeModeAsync(ControllerOperatingMode newMode)
        {
            using (CurrentContext)
                return InternalController.ChangeOperatingModeVCAsync(newMode);
        }

        public void EnableDevice(ControllerEnableState state)
        {
            using (CurrentContext)
                InternalController.EnableDevice(state);
        }

        #endregion

        #region User

        /// <summary>
        /// Logs user on (the default user is logged on when the controller connects).
        /// </summary>
        public void Logon(UserInfo user)
        {
            if (user == null)
                throw new ArgumentNullException("user");
            using (CurrentContext)
                InternalController.Uas.Logon(user);
        }

        public void Logoff()
        {
            using (CurrentContext)
                InternalController.Uas.Logoff();
        }

        #endregion

        #region Domains

        public Rapid Rapid
        {
            get { return _rapid ?? (_rapid = new Rapid(this)); }
        }

        public IOSystem IOSystem
        {
            get { return _ioSystem ?? (_ioSystem = new IOSystem(this)); }
        }

        public MotionSystem MotionSystem
        {
            get { return _motionSystem ?? (_motionSystem = new MotionSystem(this)); }
        }

        public EventLog EventLog
        {
            get { return _eventLog ?? (_eventLog = new EventLog(this)); }
        }

        public ConfigurationDatabase Configuration
        {
            get { return _configuration ?? (_configuration = new ConfigurationDatabase(this)); }
        }

        public FileSystem FileSystem
        {
            get { return _fileSystem ?? (_fileSystem = new FileSystem(this)); }
        }

        IFileSystem IController.FileSystem
        {
            get { return FileSystem; }
        }

        #endregion

        #region Backup and restore

        public bool BackupInProgress
        {
            get { using (CurrentContext) return InternalController.BackupInProgress; }
        }

        /// <summary>
        /// Starts a backup of the system into the controller folder path; BackupCompleted tells
        /// when it is done.
        /// </summary>
        public void Backup(string path)
        {
            Argument.CheckString(path, "path");
            using (CurrentContext)
                InternalController.Backup(path);
        }

        public void Restore(string path, RestoreIncludes includes, RestoreIgnores ignores, bool removeBackup)
        {
            Argument.CheckString(path, "path");
            using (CurrentContext)
                InternalController.Restore(path, includes, ignores, RestoreIncludeControllerSettings.None, removeBackup);
        }

        public event EventHandler<BackupEventArgs> BackupCompleted
        {
            add { using (CurrentContext) InternalController.EventServer.SubscribeBackupEvents(this, value); }
            remove { using (CurrentContext) InternalController.EventServer.UnsubscribeBackupEvents(value); }
        }

        #endregion

        #region Events

        public event EventHandler<StateChangedEventArgs> StateChanged
        {
            add { using (CurrentContext) InternalController.EventServer.SubscribeStateChanged(this, value); }
            remove { using (CurrentContext) InternalController.EventServer.UnsubscribeStateChanged(value); }
        }

        public event EventHandler<OperatingModeChangeEventArgs> OperatingModeChanged
        {
            add { using (CurrentContext) InternalController.EventServer.SubscribeOperatingModeChanged(this, value); }
            remove { using (CurrentContext) InternalController.EventServer.UnsubscribeOperatingModeChanged(value); }
        }

        public event EventHandler<ConnectionChangedEventArgs> ConnectionChanged
        {
            add { using (CurrentContext) InternalController.EventServer.SubscribeConnectionChanged(this, value); }
            remove { using (CurrentContext) InternalController.EventServer.UnsubscribeConnectionChanged(value); }
        }

        #endregion

        #region Mastership (all resources)

        public void Request()
        {
            using (CurrentContext)
                InternalController.MastershipManager.Request(MastershipResource.All);
        }

        public void Ensure()
        {
            using (CurrentContext)
                InternalController.MastershipManager.Ensure(MastershipResource.All);
        }

        public void Release()
        {
            using (CurrentContext)
                InternalController.MastershipManager.Release(MastershipResource.All);
        }

        public bool IsMaster
        {
            get { using (CurrentContext) return InternalController.MastershipManager.Check(MastershipResource.All); }
        }

        public bool IsRobotWare7
        {
            get { return InternalController.Connection.CheckVersion(7, 0, 0); }
        }

        public event EventHandler<MastershipChangedEventArgs> MastershipChanged
        {
            add { using (CurrentContext) InternalController.EventServer.SubscribeMasterRapidChanged(this, value); }
            remove { using (CurrentContext) InternalController.EventServer.UnsubscribeMasterRapidChanged(value); }
        }

        #endregion

        /// <summary>
        /// Lets go of the connection; the last controller of a system closes it.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            ControllerManager.Instance.Removereference(this);
        }

        public override string ToString()
        {
            return _url.ToString();
        }
    }
}
