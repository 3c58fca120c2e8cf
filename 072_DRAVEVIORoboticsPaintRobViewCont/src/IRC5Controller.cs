using System;
using System.Collections.Generic;
using System.IO;
using DRAVEVIO.Robotics.Paint.IO.FileSystem;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.FTP;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5
{
    /// <summary>
    /// The IRC5 robot controller as RobView sees it: name, node, state, mode, options, file service,
    /// the socket command client and the cache of browsed tags. The connection through the
    /// controller API (RobotWare 5 and 6) is in IRC5Controller.PcSdk.cs; it sets the state this part
    /// reports and creates the data server, event log and mastership.
    /// </summary>
    public abstract partial class IRC5Controller : RobotControllerBase
    {
        /// <summary>
        /// The user every controller has; used when no other user logged in.
        /// </summary>
        internal static readonly (string Name, string Password) DEFAULT_USER = ("Default User", "robotics");

        /// <summary>The TCP port of the controller's socket command server.</summary>
        private const int COMMAND_PORT = 8888;

        /// <summary>The controller's file system root as its FTP server shows it.</summary>
        private const string FTP_ROOT = "/hd0a";

        private readonly object _lockObject = new object();
        private bool _connected;
        private ControllerState _state = ControllerState.Unknown;
        private ControllerMode _mode = ControllerMode.Unknown;
        private string _version = string.Empty;
        private IList<string> _options;
        private IEventLog _eventLog;
        private IMastership _mastership;
        private IDataServer _dataServer;
        private ControllerCache _cache;
        internal CommandClient _commandClient;

        public override event StateChangedEventHandler StateChanged;
        public override event ConnectionChangedEventHandler ConnectionChanged;

        protected IRC5Controller(string typeName, string name, string node, string systemId, string systemName,
            string plantStructurePath, string controllerPath)
            : base(typeName, name, node, systemId, systemName, plantStructurePath, controllerPath)
        {
            System.Net.IPAddress address;
            if (System.Net.IPAddress.TryParse(node, out address))
            {
                _commandClient = new CommandClient(address, COMMAND_PORT);
            }
        }

        /// <summary>The user given to Login, or null.</summary>
        internal string UserName { get; private set; }

        /// <summary>The password given to Login, or null.</summary>
        internal string Password { get; private set; }

        /// <summary>
        /// The tags and options kept from the last connection, in the machine's folder; null while
        /// the controller has no machine.
        /// </summary>
        internal ControllerCache Cache
        {
            get
            {
                lock (_lockObject)
                {
                    if (_cache == null && ParentMachine != null)
                    {
                        _cache = new ControllerCache(Path.Combine(ParentMachine.PlantStructurePath ?? string.Empty, Name, "Cache"), this);
                    }
                    return _cache;
                }
            }
        }

        /// <summary>The controller's files over FTP, logged in as the user of Login or the default user.</summary>
        public override FileService FileService
        {
            get
            {
                lock (_lockObject)
                {
                    // The CONTROLLER_FTP setting (environment, ftp://user:password@host:port/folder), where it is
                    // set, points the controller's file copy at that FTP server instead of the controller itself.
                    if (m_FileService == null)
                        m_FileService = FtpFileService.FromSetting(Environment.GetEnvironmentVariable("CONTROLLER_FTP"));
                    if (m_FileService == null)
                    {
                        bool hasUser = !string.IsNullOrWhiteSpace(UserName);
                        m_FileService = new FtpFileService(IPAddress, hasUser ? UserName : DEFAULT_USER.Name,
                            hasUser ? Password : DEFAULT_USER.Password, FTP_ROOT);
                    }
                    return m_FileService;
                }
            }
        }

        public override string Version
        {
            get { return _version; }
        }

        public override IEventLog EventLog
        {
            get { return _eventLog; }
        }

        public override ControllerState State
        {
            get { return _state; }
        }

        public override ControllerMode Mode
        {
            get { return _mode; }
        }

        public override bool Connected
        {
            get { return _connected; }
        }

        public override IMastership Mastership
        {
            get { return _mastership; }
        }

        /// <summary>The data server of the controller's RAPID data, IO signals and system values.</summary>
        public override IDataServer DataServer
        {
            get
            {
                lock (_lockObject)
                {
                    if (_dataServer == null)
                    {
                        OnCreateDataServer(ref _dataServer);
                    }
                    return _dataServer;
                }
            }
        }

        /// <summary>The controller clock; DateTime.MinValue while it cannot be read. The controller API sets no clock.</summary>
        public override DateTime DateTime
        {
            get
            {
                DateTime value = DateTime.MinValue;
                OnGetDateTime(ref value);
                return value;
            }
            set
            {
                OnSetDateTime(value);
            }
        }

        /// <summary>The controller's options while connected, else the ones cached from the last connection.</summary>
        public override IList<string> Options
        {
            get
            {
                if (_options != null)
                {
                    return _options;
                }
                ControllerCache cache = Cache;
                return cache != null ? cache.Options : null;
            }
        }

        /// <summary>
        /// A controller property such as "RobotSerial"; null for a name the controller does not have.
        /// </summary>
        public override object GetProperty(string name)
        {
            object value = null;
            OnGetProperty(name, ref value);
            return value;
        }

        /// <summary>
        /// Remembers the user for the file service and the controller connection, and logs on with it
        /// when connected.
        /// </summary>
        public override void Login(string user, string password)
        {
            UserName = user;
            Password = password;
            lock (_lockObject)
            {
                if (m_FileService is IDisposable)
                {
                    ((IDisposable)m_FileService).Dispose();
                }
                m_FileService = null;
            }
            OnLogin(user, password);
        }

        public override bool Restart()
        {
            bool restarted = false;
            OnRestart(ref restarted);
            return restarted;
        }

        /// <summary>Starts the connection to the controller.</summary>
        protected override void OnInitRobotController()
        {
            Logger.Internal.LogDebugMessage(Name, "Initializing {0} controller at {1}", TypeName, IPAddress);
            OnConnect();
        }

        public override void Dispose(bool disposing)
        {
            lock (_lockObject)
            {
                // The tags let go of their controller objects while the connection still stands.
                if (_dataServer != null)
                {
                    _dataServer.Dispose();
                    _dataServer = null;
                }
            }
            OnDisconnect();
            SetConnected(false);
            lock (_lockObject)
            {
                if (m_FileService is IDisposable)
                {
                    ((IDisposable)m_FileService).Dispose();
                }
                m_FileService = null;
            }
        }

        /// <summary>
        /// Keeps what the controller reported on connecting and tells the listeners, the replica and
        /// the cache that the controller is online or offline.
        /// </summary>
        internal void SetConnected(bool connected, string version = null, IList<string> options = null,
            IEventLog eventLog = null, IMastership mastership = null)
        {
            if (connected)
            {
                _version = version ?? _version;
                _options = options;
                _eventLog = eventLog ?? _eventLog;
                _mastership = mastership ?? _mastership;
            }
            else
            {
                _options = null;
                _state = ControllerState.Unknown;
                _mode = ControllerMode.Unknown;
            }
            ConnectionStatus = connected ? "Connected" : "Not connected";
            if (_connected == connected)
            {
                return;
            }
            _connected = connected;
            IReplica replica = Replica;
            if (replica != null)
            {
                replica.SetFileServiceState(connected ? FileServiceState.Online : FileServiceState.Reset);
            }
            if (connected && Cache != null)
            {
                Cache.UpdateCache();
            }
            ConnectionChangedEventHandler handler = ConnectionChanged;
            if (handler != null)
            {
                handler(this, connected);
            }
        }

        /// <summary>Keeps the controller state and tells the listeners when it changed.</summary>
        internal void SetState(ControllerState state)
        {
            if (_state == state)
            {
                return;
            }
            _state = state;
            StateChangedEventHandler handler = StateChanged;
            if (handler != null)
            {
                handler(this, state);
            }
        }

        /// <summary>Keeps the operating mode of the controller.</summary>
        internal void SetMode(ControllerMode mode)
        {
            _mode = mode;
        }

        partial void OnConnect();
        partial void OnDisconnect();
        partial void OnLogin(string user, string password);
        partial void OnRestart(ref bool restarted);
        partial void OnCreateDataServer(ref IDataServer dataServer);
        partial void OnGetDateTime(ref DateTime value);
        partial void OnSetDateTime(DateTime value);
        partial void OnGetProperty(string name, ref object value);
    }
}
