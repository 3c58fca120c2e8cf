/*
 * Represents one controller connection and owns its subsystems. The constructor creates every
 * subsystem, runs their Init calls in array order and subscribes to connection changes. Under
 * RobotStudio hosting it then mirrors the host's logged-on user. Most controller-level reads and
 * writes are forwarded to AdapterCache.ControllerAdapter. Info, name, scan id, type and culture
 * are cached lazily under _sync, and connection changes reset some of those caches. The
 * virtual-controller methods drive the panel IO unit or single signals. Dispose detaches events
 * and disposes the subsystems in the same array order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using Internal.Adapters;
using RobotStudio.Services.RobApi;
using RobotStudio.Services.RobApi.Internal;

using Internal.DAL;

using IOUnit = Internal.Adapters.IOUnit;

namespace Internal
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed class ControllerInternal : UrlBoundObject, IDisposable
	{
        /// <summary>
        /// Counts live controllers across all instances: the constructor increments it and the
        /// first Dispose call decrements it.
        /// </summary>
        private static PCounter _controllerCounter = new PCounter("Connected Controllers");

        /// <summary>
        /// Filled lazily by CultureInfo from GetUiCulture and cleared whenever the connection state
        /// flips, so the next read resolves it again.
        /// </summary>
        private CultureInfo _currentCulture;
		/// <summary>
		/// Fixed culture returned by SystemCulture, whatever the UI or controller language is.
		/// </summary>
		private CultureInfo _systemCulture = new CultureInfo("en-US");
		private bool _connected;
        private bool _rapidMasterChange = false;
        private bool _disposed = false;
        private string _name;
        private ControllerInfo _info;
        /// <summary>
        /// -1 means "not yet looked up": NetScanId fetches the id on the next read, and
        /// OnConnectionChanged puts it back to -1 on each connection change.
        /// </summary>
        private int _netScanId = -1;
        private bool _runtimeEventsConnected;
        private ControllerType _type;
        private object _sync = new object();
        private IControllerBoundObject[] _subsystems;
        private AdapterCache _adapters;
        private ObjectBrowser _browser;
        private Configuration _config;
        private Devices _dev;
        private Environment _environment;
        private EventLog _eventLog;
        private FileCache _fileCache;
        private FileSystem _fileSystem;
        private IOSystem _ioSystem;
        private MastershipManager _mastershipManager;
        private MotionSystem _motion;
        private Rapid _rapid;
        private RobotWareManager _robotWare;
        private Uas _uas;
        /// <summary>
        /// Cookie returned by the mastership manager's Subscribe for RAPID master changes;
        /// DisconnectRuntimeEvents passes it to Unsubscribe.
        /// </summary>
        private uint _cookieMastershipChanged;
        private RobControllerConnection _hostConnection;
        /// <summary>
        /// Captured once at construction, so Dispose's timing traces follow the switch level of
        /// that moment, not its current value.
        /// </summary>
        private TraceLevel _traceLevel = CapiConfig.TraceSwitch.Level;

        public ControllerInternal(Url url) : base(url)
        {
            if (CapiConfig.TraceSwitch.TraceVerbose)
            {
                Trace.WriteLine((string)url, "[Internal.Controller.ctor>]")
                    ;
            }

            // Every subsystem is constructed before any Init runs, so an Init that reaches another
            // subsystem through this controller finds it already created.
            CreateObjects();
            InitObjects();
            // The subscription goes through AdapterCache, which exists only after CreateObjects.
            ConnectRuntimeEvents();

            _connected = true;
            _rapidMasterChange = false;
            _controllerCounter++;
            if (CapiConfig.TraceSwitch.TraceVerbose)
            {
                Trace.WriteLine((string)url, "[<Internal.Controller.ctor]")
                    ;
            }

            // Runs after _connected is set because MatchLoggedOnUserTo returns without logging on
            // while Connected is false.
            Initialize((string)url);
        }

        // This property is here to make it possible for tools to 
        // differentiate between automation API consumers and
        // RobotStudio add-ins. Behaviour, e.g. for sign on/off logic
        // will differ between the two hosts.
        public static bool IsConsumerAnAddin { get; private set; }

        /// <summary>
        /// Acts only when hosted in RobotStudio. It takes the second '/'-separated segment of the
        /// url as the virtual controller name, so "a/VC1/b" gives "VC1". It then binds to the first
        /// host connection that carries credentials. The user is mirrored once now and again on
        /// every login or connection-state change. The connection is kept so Dispose can detach
        /// those handlers. With no credentialed connection nothing is hooked.
        /// </summary>
        private void Initialize(string url)
        {
            if (RobHostServices.IsRobotStudioHosted)
            {
                IsConsumerAnAddin = true;
                
                if (url == null)
                {
                    return;
                }

                var urlParts = url.Split('/');
                var virtualControllerName = urlParts[1];

                var connections = RobHostServices.GetConnections(virtualControllerName);
                var connection = connections.FirstOrDefault(x => x.Credentials != null);

                if (connection != null)
                {
                    MatchLoggedOnUserTo(connection);

                    connection.LoggedInUserChanged += rsConnection_LoggedInUserChanged;

                    connection.ConnectionStateChanged += robotStudioConnection_ConnectionStateChanged;
                    _hostConnection = connection;

                }
            }
            else
            {
                IsConsumerAnAddin = false;
            }
        }

        /// <summary>
        /// Both host events re-run MatchLoggedOnUserTo; a sender that is not a
        /// RobControllerConnection becomes null and is ignored there.
        /// </summary>
        void robotStudioConnection_ConnectionStateChanged(object sender, EventArgs e)
        {
            MatchLoggedOnUserTo(sender as RobControllerConnection);
        }
        void rsConnection_LoggedInUserChanged(object sender, EventArgs e)
        {
            MatchLoggedOnUserTo(sender as RobControllerConnection);     
        }

        /// <summary>
        /// Keeps the controller's UAS user in step with the host; both the host connection and this
        /// controller must be connected. Any current user is logged off first. When the host has no
        /// credentials, the controller is therefore left with no user rather than the previous one.
        /// </summary>
        private void MatchLoggedOnUserTo(RobControllerConnection connection)
        {
            if (connection == null || !connection.IsConnected || !Connected)
            {
                return;
            }

            if (Uas.CurrentUser != null)
            {
                Uas.Logoff();
            }

            if (connection.Credentials == null)
            {
                return;
            }

            var credential = connection.Credentials.GetNetworkCredentials();
            // The logon uses the host's user name and application with the password taken from its
            // network credential.
            var userInfo = new UserInfo(connection.Credentials.UserName, credential.Password, connection.Credentials.Application);
            Uas.Logon(userInfo);
        }

		#region Properties

		/// <summary>
		/// Most controller-level properties and methods below go through this cache's
		/// ControllerAdapter.
		/// </summary>
		public AdapterCache AdapterCache
		{
			get
			{
				return _adapters;
			}
		}
		public Configuration Config
		{
			get
			{
				return _config;
			}
		}
		public FileCache Cache
		{
			get
			{
				return _fileCache;
			}
		}
		public ObjectBrowser Browser
		{
			get
			{
				return _browser;
			}
		}
		public Devices Devices
		{
			get
			{
				return _dev;
			}
		}
		public IOSystem IOSystem
		{
			get
			{
				return _ioSystem;
			}
		}
		public MotionSystem Motion
		{
			get
			{
				return _motion;
			}
		}
		public CultureInfo SystemCulture
		{
			get
			{
				return _systemCulture;
			}
		}
		public Uas Uas
		{
			get
			{
				return _uas;
			}
		}
		public MastershipManager MastershipManager
		{
			get
			{
				return _mastershipManager;
			}
		}
		public Environment Environment
		{
			get
			{
				return _environment;
			}
		}
		public EventLog EventLog
		{
			get
			{
				return _eventLog;
			}
		}
		public FileSystem FileSystem
		{
			get
			{
				return _fileSystem;
			}
		}
		public Rapid Rapid
		{
			get
			{
				return _rapid;
			}
		}
		public RobotWareManager RobotWare
		{
			get
			{
				return _robotWare;
			}
		}
        /// <summary>
        /// Asked of the controller adapter on every read; not cached.
        /// </summary>
        public bool BackupInProgress
        {
            get
            {
                return AdapterCache.ControllerAdapter.IsBackupInProgress();
            }
        }

        #endregion Properties

        #region Methods

        #region IController
        /// <summary>
        /// Fetched from the network scanner on first read and cached under _sync.
        /// OnConnectionChanged clears it only on reconnect, so while disconnected the last info
        /// keeps being returned.
        /// </summary>
        public ControllerInfo Info
		{
			get
			{
				lock (_sync)
				{
					if (_info == null)
					{
						_info = NetworkScanner.Instance.GetControllerInfo(NetScanId);
					}

					return _info;
				}
			}
		}
		/// <summary>
		/// Not cached: each read asks the network scanner with the current NetScanId.
		/// </summary>
		public Level RunLevel
		{
			get
			{
				return NetworkScanner.Instance.GetControllerLevel(NetScanId);
			}
		}
		/// <summary>
		/// Cached after the first read and not cleared by connection changes, so later reads return
		/// that first value.
		/// </summary>
		public string Name
		{
			get
			{
				lock (_sync)
				{
					if (_name == null)
					{
						_name = AdapterCache.ControllerAdapter.Name;
					}
					return _name;
				}
			}
		}
        /// <summary>
        /// Looks up the scanner id for this object's Url lazily; Info, RunLevel and Type all key
        /// their scanner queries off it.
        /// </summary>
        public int NetScanId
        {
            get
            {
                lock (_sync)
				{
					if (_netScanId == -1)
					{
						_netScanId = NetworkScanner.Instance.GetNetscanId(Url);
					}
					return _netScanId;
				}
            }
        }
		public ControllerOperatingMode OperatingMode
		{
			get
			{
				return AdapterCache.ControllerAdapter.OperatingMode;
			}
		}
		public ControllerState State
		{
			get
			{
				return AdapterCache.ControllerAdapter.State;
			}
			set
			{
				var controllerAdapter = AdapterCache.ControllerAdapter;
				controllerAdapter.State = value;
			}
		}
		public DateTime Time
		{
			get
			{
				return AdapterCache.ControllerAdapter.Time;
			}
			set
			{
				AdapterCache.ControllerAdapter.Time = value;
			}
		}
		public string TimeServer
		{
			get
			{
				return AdapterCache.ControllerAdapter.TimeServer;
			}
			set
			{
				AdapterCache.ControllerAdapter.TimeServer = value;
			}
		}
		public string TimeZone
		{
			get
			{
				return AdapterCache.ControllerAdapter.TimeZone;
			}
			set
			{
				AdapterCache.ControllerAdapter.TimeZone = value;
			}
		}
		/// <summary>
		/// ControllerType.Unknown doubles as "not yet fetched". An Unknown answer from the scanner
		/// is therefore queried again on every read, while a known type is cached for the object's
		/// lifetime.
		/// </summary>
		public ControllerType Type
		{
			get
			{
				lock (_sync)
				{
					if (_type == ControllerType.Unknown)
					{
						_type = NetworkScanner.Instance.GetControllerType(NetScanId);
					}

					return _type;
				}
			}
		}

		// Mastership assignment policy.
		public ControllerMastershipPolicy MastershipPolicy
		{
			get
			{
				return AdapterCache.ControllerAdapter.MastershipPolicy;
			}
			set
			{
				AdapterCache.ControllerAdapter.MastershipPolicy = value;
			}
		}

		public bool IsOptionPresent(string option)
		{
			return AdapterCache.ControllerAdapter.CheckOption(option);
		}
		#endregion

		#region IControllerInternal
		/// <summary>
		/// Resolved once through GetUiCulture under _sync and reused until a connection change
		/// clears it.
		/// </summary>
		public CultureInfo CultureInfo
		{
			get
			{
				lock (_sync)
				{
					if (_currentCulture == null)
					{
						_currentCulture = GetUiCulture();
					}
					return _currentCulture;
				}
			}
		}
		public void Backup(string path)
		{
            // Only the backup path is expanded. Restore and CheckRestore expand theirs too, and
            // CheckRestore also makes its path absolute.
            string expandedPath =Environment.ExpandEnvironmentVariables(path);
		    // The expanded path is passed to the adapter's StartBackup as is.
		    AdapterCache.ControllerAdapter.StartBackup( expandedPath);
		}
		public static void ReleaseUnmanagedResources()
		{
		}

		// Asynchronous equivalent of Controller.ChangeMode()
		public void BeginChangeMode(ControllerOperatingMode newMode)
		{
			// Only virtual controllers accept this, and a request for the mode already in effect
			// writes nothing. Each supported mode has its own data pattern, always written with
			// mask 0x07E0 at offset 0; any other mode value throws.
			if (Info.IsVirtual)
			{
				if (newMode != OperatingMode)
				{
					uint data = 0;
					uint mask = 0x07E0;

					if (newMode == ControllerOperatingMode.Auto)
					{
						data = 0x0060;
					}
					else if (newMode == ControllerOperatingMode.ManualReducedSpeed)
					{
						data = 0x0280;
					}
					else if (newMode == ControllerOperatingMode.ManualFullSpeed)
					{
						data = 0x0500;
					}
					else
					{
						throw new ArgumentException("Unknown operating mode", "newMode");
					}

					// The panel-board methods all write to this same Local/Panel IO unit, which is
					// disposed right after the single write.
					var path = Url.Append(Url, "/IOSYSTEM/IOBUSES/Local/Panel");

					using (IOUnit iu = new IOUnit(path))
					{
						iu.WriteInputData(0, data, mask);
					}
				}
			}
			else
			{
				throw new InvalidOperationException("Can only change mode on virtual controllers");
			}
		}
		/// <summary>
		/// Writes the VP_MODEKEY signal instead of the panel unit. Only Auto maps to 1; every other
		/// mode, reduced or full manual speed alike, writes 0. On a real controller, or when the
		/// mode is already current, it returns without writing or throwing, unlike BeginChangeMode.
		/// </summary>
		public void BeginChangeModeNoPanelBoard(ControllerOperatingMode newMode)
		{
			if (Info.IsVirtual && (newMode != OperatingMode))
			{
				uint data = (uint)((newMode == ControllerOperatingMode.Auto) ? 1 : 0);
				var path = Url.Append(Url, "/IOSYSTEM/IOSIGNALS", "/VP_MODEKEY");

				using (Adapters.IOSignal iu = new Adapters.IOSignal(path))
				{
					iu.SetDigitalValue(data, false, false);
				}
			}
		}
		// Asynchronous equivalent of Controller.ChangeState()
		public void BeginChangeState(ControllerState newState)
		{
			// States other than MotorsOn and MotorsOff leave both data and mask at 0, and the
			// write still happens; real controllers throw.
			if (Info.IsVirtual)
			{
				uint data = 0;
				uint mask = 0;

				if (newState == ControllerState.MotorsOn)
				{
					data = 0x1000;
					mask = 0x1000;
				}
				else if (newState == ControllerState.MotorsOff)
				{
					data = 0x0000;
					mask = 0x1000;
				}

				var path = Url.Append(Url, "/IOSYSTEM/IOBUSES/Local/Panel");

				using (IOUnit iu = new IOUnit(path))
				{
					iu.WriteInputData(0, data, mask);
				}
			}
			else
			{
				throw new InvalidOperationException("Can only change mode on virtual controllers");
			}
		}
		/// <summary>
		/// MotorsOn writes 1 and MotorsOff writes 0 to VP_MOTOPB, and any other state falls back to
		/// the panel-board BeginChangeState. On a real controller it returns without doing
		/// anything.
		/// </summary>
		public void BeginChangeStateNoPanelBoard(ControllerState newState)
		{
			if (Info.IsVirtual)
			{
				if (newState == ControllerState.MotorsOn || newState == ControllerState.MotorsOff)
				{
					uint data = (uint)((ControllerState.MotorsOn == newState) ? 1 : 0);
					var path = Url.Append(Url, "/IOSYSTEM/IOSIGNALS", "/VP_MOTOPB");

					using (Adapters.IOSignal iu = new Adapters.IOSignal(path))
					{
						iu.SetDigitalValue(data, false, false);
					}
				}
				else
				{
					BeginChangeState(newState);
				}
			}
		}
		/// <summary>
		/// The mask always covers both switch bits. Any state other than Enable, including values
		/// outside the two named ones, therefore writes 0 and acts as Disable.
		/// </summary>
		public void EnableDevice(ControllerEnableState state)
        {
            if (Info.IsVirtual)
            {
                uint data = 0;
                uint mask = 0;

                if (state == ControllerEnableState.Disable)
                {
                    data = 0x0000; // Disable.
                }
                else if (state == ControllerEnableState.Enable)
                {
                    data = 0x0008 | 0x0010; // Enable.
                }

                mask = 0x0008 | 0x0010; // Mask for the device enable switch bit.

                var path = Url.Append(Url, "/IOSYSTEM/IOBUSES/Local/Panel");

                using (IOUnit iu = new IOUnit(path))
                {
                    iu.WriteInputData(0, data, mask);
                }
            }
            else
            {
                throw new InvalidOperationException("Can only change mode on virtual controllers");
            }
        }
        /// <summary>
        /// Enable writes 1 to VP_ENABLE and anything else writes 0; a real controller is left
        /// untouched without an exception.
        /// </summary>
        public void EnableDeviceNoPanelBoard(ControllerEnableState state)
        {
            if (Info.IsVirtual)
            {
                uint data = (uint)((state == ControllerEnableState.Enable) ? 1 : 0);
                var path = Url.Append(Url, "/IOSYSTEM/IOSIGNALS", "/VP_ENABLE");

                using (Adapters.IOSignal iu = new Adapters.IOSignal(path))
                {
                    iu.SetDigitalValue(data, false, false);
                }
            }
        }
        
		public bool CheckRestore(string path, RestoreIncludes includes, RestoreIgnores ignores,
			RestoreIncludeControllerSettings includeControllerSettings)
		{
			// The path is expanded before it is made absolute, so a variable that expands to a rooted
			// path is not combined with the current folder.
			path = Environment.ExpandEnvironmentVariables(path);
			path = FileSystemPath.GetFullPath(path);
			// Only the Success flag of the adapter's result is returned; the enum arguments travel
			// as their integer values.
			return AdapterCache.ControllerAdapter.CheckRestore(
				path,
				(int)includes,
				(int)ignores,
				(int)includeControllerSettings, 0).Success;
		}

		public void CheckAvailability(IEnumerable<string> requiredGrants, IEnumerable<MastershipResource> requiredMastership,
			bool allowedInSysFail, bool allowedInExecuting, bool requiresLogon)
		{
			AdapterCache.ControllerAdapter.CheckAvailability(requiredGrants, requiredMastership, allowedInSysFail, allowedInExecuting, requiresLogon);
		}

		/// <summary>
		/// Checks only that some user is logged on; no grant is examined here.
		/// </summary>
		public void DemandAuthenticatedUser()
		{
			if (_uas.CurrentUser == null)
			{
				throw new AuthenticationException(DRAVEVIO.Robotics.Controllers.Properties.Resources.UserNotAuthenticated);
			}
		}
		/// <summary>
		/// Events are detached first, then each disposable subsystem is disposed in _subsystems
		/// order inside its own try, so one failure does not stop the rest. Failures are queued,
		/// the counter is decremented and the object is marked disposed. Only then is the first
		/// queued exception rethrown; later ones are only traced. A second call throws
		/// ObjectDisposedException.
		/// </summary>
		public void Dispose()
		{
			Queue exceptionQueue = new Queue();

			if (!_disposed)
			{
				DateTime startTime = DateTime.Now;

				DisconnectRuntimeEvents();
				if (_hostConnection != null)
				{
					_hostConnection.LoggedInUserChanged -= rsConnection_LoggedInUserChanged;
					_hostConnection.ConnectionStateChanged -= robotStudioConnection_ConnectionStateChanged;
				}

				foreach (IControllerBoundObject subsystem in _subsystems)
				{
					IDisposable disposableObject = subsystem as IDisposable;

					if (disposableObject != null)
					{
						// Per-subsystem timing is measured only when verbose tracing was on at
						// construction.
						if (_traceLevel >= TraceLevel.Verbose)
						{
							startTime = DateTime.Now;
						}
						try
						{
							disposableObject.Dispose();
						}
						catch (Exception x)
						{
							CapiDebug.TraceException(x, "[Internal.Controller.Dispose()");
							exceptionQueue.Enqueue(x);
						}

						if (_traceLevel >= TraceLevel.Verbose)
						{
							TimeSpan duration = DateTime.Now - startTime;
							Trace.WriteLine(string.Format("{0}.Dispose() took {1}", disposableObject.GetType().FullName, duration.TotalMilliseconds), "[Internal.Controller]");
						}
					}
				}

				_controllerCounter--;

				_disposed = true;
				if (exceptionQueue.Count > 0)
				{
					throw (Exception)exceptionQueue.Dequeue();
				}
			}
			else
			{
				throw new ObjectDisposedException(Name);
			}
		}
		/// <summary>
		/// With UI culture "de-DE" the parent "de" is tried, and it is used if a "de" folder exists
		/// under the controller's language directory. If that folder is missing or any step throws,
		/// the controller's LANGUAGE variable decides instead.
		/// </summary>
		private CultureInfo GetUiCulture()
		{
			bool exists = false;
			CultureInfo culture = CultureInfo.InvariantCulture;

			try
			{
				culture = Thread.CurrentThread.CurrentUICulture.Parent;
				string path = FileSystemPath.Combine(Environment.Language,
					culture.ToString());
				var asyncResult = FileSystem.BeginDirectoryExists(path, null, null);

				exists = FileSystem.EndDirectoryExists(asyncResult);
			}
			catch (Exception x)
			{
				CapiDebug.TraceException(x, "EventLog.GetUICulture");
			}

			if (!exists)
			{
				return GetControllerCulture();
			}

			return culture;
		}
		/// <summary>
		/// A missing or unreadable LANGUAGE variable yields "en"; a name the CultureInfo
		/// constructor does not recognise makes it throw.
		/// </summary>
		private CultureInfo GetControllerCulture()
		{
			string culture = GetEnvironmentVariable("LANGUAGE", false) ?? "en";

			return new CultureInfo(culture);
		}
		public string GetEnvironmentVariable(string name)
		{
			return GetEnvironmentVariable(name, false);
		}
		/// <summary>
		/// Read failures are traced and give null unless throwOnError is set, in which case the
		/// original exception is rethrown with its stack intact.
		/// </summary>
		public string GetEnvironmentVariable(string name, bool throwOnError)
		{
			string s = null;

			try
			{
				s = _adapters.ControllerAdapter.GetVariable(name);
			}
			catch (Exception x)
			{
				CapiDebug.TraceException(x, "[Controller.GetEnvironmentVariable()]");
				if (throwOnError)
				{
					throw;
				}
			}
			return s;
		}
        /// <summary>
        /// The device wrapper is disposed after the four reads, and the result is made read-only
        /// before it is returned.
        /// </summary>
        public MainComputerServiceInfo GetMainComputerServiceInfo()
		{
            MainComputerServiceInfo info = new MainComputerServiceInfo();

            using (MainComputerDevice device = new MainComputerDevice(this))
            {
                info.Temperature = device.GetCpuTemperature();
                info.BoardType = device.GetBoardType();
                info.CpuInfo = device.GetCpuInfo();
                info.RamSize = device.GetRamSize();
            }

            info.SetReadOnly();

            return info;
		}

        /// <summary>
        /// Gets the network settings for the controller
        /// </summary>
        /// <returns>The network settings for the controller</returns>
        public NetworkSettingsInfo GetNetworkSettings()
        {
            // The list is read by position: entries 0 and 2 are parsed as addresses and entries 1
            // and 3 are passed through as text, so at least four entries are needed. An entry that
            // does not parse as an IP address leaves that value null.
            List<string> values = AdapterCache.ControllerAdapter.GetNICInfo();
            bool dhcp = AdapterCache.ControllerAdapter.GetDHCPStatus();

            IPAddress address;
            IPAddress.TryParse(values[0], out address);

            IPAddress gateway;
            IPAddress.TryParse(values[2], out gateway);

            NetworkSettingsInfo info = new NetworkSettingsInfo(address, dhcp, values[1], gateway, values[3]);
            info.SetReadOnly();
            return info;
        }

        public void SetNetworkSettings(RobIPMethod ipMethod, string ipAddress, string subnetMask, string gateway)
        {
            AdapterCache.ControllerAdapter.SetNICInfo(ipMethod, ipAddress, subnetMask, gateway);
        }

        /// <summary>
        /// Returns this controller if its type matches, otherwise the first matching subsystem in
        /// _subsystems order, otherwise null after a trace line. A type matched by several
        /// subsystems resolves to the earliest one.
        /// </summary>
        public object GetService(Type serviceType)
		{
			string lookFor = "Type: " + serviceType.FullName;

			if (TypeUtil.Is(GetType(), serviceType))
			{
				return this;
			}

			foreach (IControllerBoundObject subsystem in _subsystems)
			{
				if (TypeUtil.Is(subsystem.GetType(), serviceType))
				{
					return subsystem;
				}
			}
			Trace.WriteLine("Lookup failed", "[Internal.Controller.GetService()]");
			return null;
		}
		/// <summary>
		/// Returns the array itself, not a copy; writing into it changes what GetService, Dispose
		/// and connection handling iterate.
		/// </summary>
		public IControllerBoundObject[] GetSubsystems()
		{
			return _subsystems;
		}
		public void HandleLogoff(bool completed)
		{
		}
		public void HandleLogon(bool completed)
		{
		}
		public void Restart(ControllerStartMode mode)
		{
			AdapterCache.ControllerAdapter.Restart(mode);
		}
		public void Restore(string path, RestoreIncludes includes, RestoreIgnores ignores, 
			RestoreIncludeControllerSettings includeControllerSettings, bool removeBackup)
		{
			path = Environment.ExpandEnvironmentVariables(path);
			AdapterCache.ControllerAdapter.Restore(path, (int)includes, (int)ignores,
				(int)includeControllerSettings, 0, removeBackup);
		}
		#endregion IController

		#region IControllerBoundObject
		internal bool Connected
		{
			get
			{
				return _connected;
			}
		}
		#endregion
		
		#region Private methods

		/// <summary>
		/// The flag makes repeated calls subscribe only once.
		/// </summary>
		private void ConnectRuntimeEvents()
		{
			if (!_runtimeEventsConnected)
			{
				Subscribe(EventId.ConnectionChanged, this, OnConnectionChangedInternal);
				_runtimeEventsConnected = true;
			}
		}
		/// <summary>
		/// Converts the raw adapter event into ConnectionChangedEventArgs unpacked from the
		/// adapter.
		/// </summary>
		private void OnConnectionChangedInternal(object sender, EventArgs e)
		{
			OnConnectionChanged(this, UnpackConnectionChanged());
		}
		private void CreateObjects()
		{
			_adapters = new AdapterCache(this);
			_browser = new ObjectBrowser(this);
			_config = new Configuration(this);
			_environment = new Environment(this);
			_fileCache = new FileCache(this);
			_fileSystem = new FileSystem(this);
			_dev = new Devices(this);
			_ioSystem = new IOSystem(this);
			_uas = new Uas(this);
			_mastershipManager = new MastershipManager(this);
			_motion = new MotionSystem(this);
			_eventLog = new EventLog(this);
			_rapid = new Rapid(this);
			_robotWare = new RobotWareManager(this);

			// This order drives Init, disposal, GetService lookup and connection notifications;
			// AdapterCache comes first.
			_subsystems = new IControllerBoundObject[]{
				_adapters,
				_browser,
				_dev,
				_ioSystem,
				_uas,
				_motion,
				_mastershipManager,
				_fileCache,
				_fileSystem,
				_environment,
				_eventLog,
				_rapid,
				_robotWare,
				_config
			};
		}
		/// <summary>
		/// Removes both the connection handler and the RAPID master cookie; the cookie is still 0
		/// if that subscription was never made.
		/// </summary>
		private void DisconnectRuntimeEvents()
		{
			Unsubscribe(OnConnectionChangedInternal);
			Unsubscribe(_cookieMastershipChanged);
		}
		private void InitObjects()
		{
			foreach (IControllerBoundObject subsystem in _subsystems)
			{
				subsystem.Init();
			}
		}
		/// <summary>
		/// On connect, the default user is logged on when nobody is. RAPID master changes are then
		/// subscribed once, but only while the state is not SystemFailure, Init or Unknown. If that
		/// step throws, the flag stays false, so the subscription is tried again on the next
		/// connect event.
		/// </summary>
		private void OnConnectionChanged(object sender, ConnectionChangedEventArgs e)
		{
			if (e.Connected)
			{
				// Give full access by default.
				if (_uas.CurrentUser == null)
				{
					_uas.Logon(UserInfo.DefaultUser);
				}

				try
				{
                    ControllerState state = State;
                    if (
                        state != ControllerState.SystemFailure &&
                        state != ControllerState.Init &&
                        state != ControllerState.Unknown &&
                        !_rapidMasterChange)
					{
						var member = _mastershipManager;
						_cookieMastershipChanged = member.Subscribe(EventId.MasterRapidChanged,
							this, OnRapidMasterChangeInternal);
						_rapidMasterChange = true;
					}
				}
				catch (Exception x)
				{
					CapiDebug.TraceException(x, "[Controller.OnConnectionChanged Subscribe Master]");
				}
			}
			// Runs only on a real flip of the connection state: cached culture and scan id are
			// dropped, info only when reconnecting, and each subsystem is told in its own try.
			if (_connected != e.Connected)
			{
				_connected = e.Connected;
				_currentCulture = null;
				_netScanId = -1;
                if (_connected)
                {
                    _info = null;
                }

				foreach (IControllerBoundObject ctrlBoundObj in GetSubsystems())
				{
					TryHandleConnectionChanged(ctrlBoundObj, _connected);
				}
			}
		}

		private void OnRapidMasterChangeInternal(object sender, EventArgs e)
		{
			OnRapidMasterChange(sender, MastershipManager.UnpackMastershipChangedEventArgs(MastershipResource.Rapid, this));
		}

		/// <summary>
		/// Acts only while connected. When RAPID mastership becomes local in ManualReducedSpeed,
		/// the release is skipped if Check returns true for Rapid or for Configuration; otherwise
		/// ReleaseRMMP is called.
		/// </summary>
		private void OnRapidMasterChange(object sender, MastershipChangedEventArgs e)
		{
			if (!Connected)
			{
				return ;
			}
			// Only release RAPID mastership in the event that the master policy is MasterRapid
			// and the controller is in ManualReducedSpeed.
			if (e.Status == MastershipStatus.Local && OperatingMode == ControllerOperatingMode.ManualReducedSpeed)
			{
				if (_mastershipManager.Check(MastershipResource.Rapid))
				{
					return ;
				}

				if (_mastershipManager.Check(MastershipResource.Configuration))
				{
					return ;
				}

				_mastershipManager.ReleaseRMMP();
			}
		}

		/// <summary>
		/// Exceptions from a subsystem are traced and swallowed, so the remaining subsystems still
		/// get notified.
		/// </summary>
		private static void TryHandleConnectionChanged(IControllerBoundObject target, bool connected)
		{
			try
			{
				target.HandleConnectionChanged(connected);
			}
			catch (Exception x)
			{
				CapiDebug.TraceException(x, "[Controller.TryHandleConnectionChanged]");
			}
		}
        #endregion

		#region Adapter

		/// <summary>
		/// The returned cookie identifies the subscription for Unsubscribe(uint).
		/// </summary>
		public uint Subscribe(EventId eventID, object sender, EventHandler handler)
		{
			return AdapterCache.ControllerAdapter.Subscribe(eventID, sender, handler);
		}
		/// <summary>
		/// Like the other Unpack methods, builds a new args object and fills it from the adapter's
		/// data at call time.
		/// </summary>
		public ConnectionChangedEventArgs UnpackConnectionChanged()
		{
			ConnectionChangedEventArgs args = new ConnectionChangedEventArgs();

			args.Unpack(AdapterCache.ControllerAdapter);
			return args;
		}
		public OperatingModeChangeEventArgs UnpackOperatingModeChanged()
		{
			OperatingModeChangeEventArgs args = new OperatingModeChangeEventArgs();

			args.Unpack(AdapterCache.ControllerAdapter);
			return args;
		}
		public BackupEventArgs UnpackBackupCompleted()
		{
			BackupEventArgs args = new BackupEventArgs();

			args.Unpack(AdapterCache.ControllerAdapter);
			return args;
		}
		public DRAVEVIO.Robotics.Controllers.Virtual.AutoConditionsChangedEventArgs UnpackAutoConditionsChanged()
		{
			DRAVEVIO.Robotics.Controllers.Virtual.AutoConditionsChangedEventArgs args = new DRAVEVIO.Robotics.Controllers.Virtual.AutoConditionsChangedEventArgs();

			args.Unpack(AdapterCache.ControllerAdapter);
			return args;
		}
		public StateChangedEventArgs UnpackStateChanged()
		{
			StateChangedEventArgs args = new StateChangedEventArgs();

			args.Unpack(AdapterCache.ControllerAdapter);
			return args;
		}
		public void Unsubscribe(EventHandler handler)
		{
			AdapterCache.ControllerAdapter.Unsubscribe(handler);
		}
		public void Unsubscribe(uint cookie)
		{
			AdapterCache.ControllerAdapter.Unsubscribe(cookie);
		}
		#endregion

		#endregion Methods
	}
}
