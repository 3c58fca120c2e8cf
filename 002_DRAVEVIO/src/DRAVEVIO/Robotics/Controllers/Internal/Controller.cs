/*
 * Represents one connection to a robot controller at a URL, built from a fixed set of subsystems
 * that each receive this object. The constructor creates every subsystem, calls each one's Init,
 * subscribes to the adapter's connection-changed event and marks the object as connected. When the
 * process is hosted by RobotStudio, it also follows a RobotStudio connection and mirrors its
 * logged-on user into Uas. Most properties forward to AdapterCache.ControllerAdapter, and a few
 * values are cached lazily under _sync. Connection events update _connected, clear part of that
 * cache and are passed on to each subsystem; Dispose unhooks the events and disposes every
 * disposable subsystem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;

using DRAVEVIO.Robotics.Internal;
using DRAVEVIO.Robotics.Controllers.Internal.DAL;
using DRAVEVIO.Robotics.Controllers.Virtual;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using DRAVEVIO.Robotics.Internal.Controllers;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /**
     * Internal implementation class for a controller.
     */
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class Controller : UrlBoundObject, IDisposable
	{
        /**
         * Creates an <code>Controller</code> for the controller at the specified 
         * url and initializes it.
         */
        public Controller(Url url)
            : base(url)
        {
            if (CapiConfig.TraceSwitch.TraceVerbose)
                Trace.WriteLine((string)url, "[Internal.Controller.ctor>]");

            // The order matters: the subsystems must exist before Init is called on them, and
            // ConnectRuntimeEvents subscribes through AdapterCache.ControllerAdapter, so _adapters
            // has to be created first.
            CreateObjects();
            InitObjects();
            ConnectRuntimeEvents();
            // The object starts as connected; OnConnectionChanged later ignores events that repeat
            // this value and passes only real changes on to the subsystems.
            _connected = true;
            _rapidMasterChange = false;
            // The static counter goes up once per constructed controller and comes down again in
            // Dispose.
            ++_controllerCounter;

            if (CapiConfig.TraceSwitch.TraceVerbose)
                Trace.WriteLine((string)url, "[<Internal.Controller.ctor]");

            // The RobotStudio hookup runs last, because MatchLoggedOnUserTo reads Connected and
            // uses Uas, and both are only ready at this point.
            Initialize((string)url);
        }

        //true if this addin was loaded from RS
        public static bool IsConsumerAnAddin { get; private set; }

        /// <summary>
        /// Sets IsConsumerAnAddin for every construction, so the static value reflects the hosting
        /// check made for the most recently built controller.
        /// </summary>
        private void Initialize(string url)
        {
            if (RobotStudio.Services.RobApi.RobHostServices.IsRobotStudioHosted)
            {
                IsConsumerAnAddin = true;
                // With no URL there is no slot name to look up, so the flag is set but no
                // RobotStudio connection is followed.
                if (url == null) return;

                // The slot name is the second '/'-separated segment: for a string "a/b/c", Split
                // gives ["a","b","c"] and index 1 is "b".
                var slotName = url.Split('/')[1];
                // First throws InvalidOperationException if none of the slot's connections has
                // credentials, and that exception escapes the constructor.
                var rsConnection =
                    RobotStudio.Services.RobApi.RobHostServices.GetConnections(slotName).
                                                                First(x => x.Credentials != null);
                // Syncs the user once now; the two handlers below repeat the sync whenever
                // RobotStudio changes the user or the connection state.
                MatchLoggedOnUserTo(rsConnection);
                rsConnection.LoggedInUserChanged += rsConnection_LoggedInUserChanged;
                rsConnection.ConnectionStateChanged += robotStudioConnection_ConnectionStateChanged;
                _rsConnection = rsConnection;
            }
            else
            {
                IsConsumerAnAddin = false;
            }
        }

        void robotStudioConnection_ConnectionStateChanged(object sender, EventArgs e)
        {
            MatchLoggedOnUserTo(sender as RobotStudio.Services.RobApi.RobControllerConnection);
        }

        void rsConnection_LoggedInUserChanged(object sender, EventArgs e)
        {
            MatchLoggedOnUserTo(sender as RobotStudio.Services.RobApi.RobControllerConnection);
        }

        /// <summary>
        /// Keeps Uas in step with the RobotStudio connection: any current user is logged off first,
        /// and a new logon happens only if the connection is up and has credentials, so a dropped
        /// connection leaves nobody logged on.
        /// </summary>
        private void MatchLoggedOnUserTo(RobotStudio.Services.RobApi.RobControllerConnection connection)
        {
            // A null sender, for example an event source that is not a RobControllerConnection, or
            // a controller already marked disconnected, leaves the Uas state unchanged.
            if (connection == null || !this.Connected) return; // Object = dead, no need for logging

            if (this.Uas.CurrentUser != null)
                this.Uas.Logoff();

            if (!connection.IsConnected || connection.Credentials == null) return;

            NetworkCredential cred =
                RobotStudio.Services.RobApi.Internal.RobApiDesktopInternalExtensions.GetNetworkCredentials(connection.Credentials);
            // The password comes from the NetworkCredential conversion, while the user name and
            // application are read straight from the connection's credentials.
            var userInfo = new UserInfo(connection.Credentials.UserName, cred.Password, connection.Credentials.Application);
            this.Uas.Logon(userInfo);
        }
        
        public AdapterCache AdapterCache
        {
			get { return _adapters; }
        }

        public Configuration Config
        {
            get { return _config; }
		}

        public FileCache Cache
        {
            get { return _fileCache; }
		}

        public ObjectBrowser Browser
        {
            get { return _browser; }
		}

        public Devices Devices
        {
            get { return _dev; }
		}

        public IOSystem IOSystem
        {
            get { return _ioSystem; }
        }

        public MotionSystem Motion
        {
            get { return _motion; }
        }

        public CultureInfo SystemCulture
        {
			get { return _systemCulture; }
        }

        public EventServer EventServer
        {
			get { return _eventServer; }
        }

        public Uas Uas
        {
			get { return _uas; }
        }

        public MastershipManager MastershipManager
        {
            get { return _mastershipManager; }
        }

        public Environment Environment
        {
			get { return _environment; }
        }

        public EventLog EventLog
        {
			get { return _eventLog; }
        }

        public FileSystem FileSystem
        {
			get { return _fileSystem; }
        }

        public Rapid Rapid
        {
			get { return _rapid; }
        }

        public RobotWareManager RobotWare
        {
            get { return _robotWare; }
        }

        public bool BackupInProgress
        {
			get
			{
				// Not cached: every read asks the controller adapter.
				return AdapterCache.ControllerAdapter.IsBackupInProgress();
			}
		}

        public ControllerInfo Info
        {
			get
			{
				// Lazily fetched from the network scanner on first read and then kept for the life
				// of the object; a connection change does not clear it.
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

		public Level RunLevel
		{
			// Not cached, so every read is a network-scanner query, and it uses NetScanId, which
			// may itself trigger a lookup.
			get { return NetworkScanner.Instance.GetControllerLevel(NetScanId); }
		}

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

        public int NetScanId
        {
			get
			{
				lock (_sync)
				{
					// -1 means not yet resolved; OnConnectionChanged resets it to -1 so that the
					// id is looked up again after a reconnect.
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
			get { return AdapterCache.ControllerAdapter.OperatingMode; }
        }

		public ControllerState State
		{
			get { return AdapterCache.ControllerAdapter.State; }
			set { AdapterCache.ControllerAdapter.State = value; }
		}

        public DateTime Time
        {
            get { return AdapterCache.ControllerAdapter.Time; }
            set { AdapterCache.ControllerAdapter.Time = value; }
        }

		public ControllerType Type
		{
			get
			{
				lock (_sync)
				{
					// ControllerType.Unknown serves as the "not loaded" marker, so a scanner
					// answer of Unknown is asked for again on the next read.
					if (_type == ControllerType.Unknown)
						_type = NetworkScanner.Instance.GetControllerType(NetScanId);

					return _type;
				}
			}
        }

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

		public CultureInfo CultureInfo
		{
			get
			{
				lock (_sync)
				{
					if (_currentCulture == null)
					{
						// Cached until the next connection change, which sets _currentCulture back
						// to null.
						_currentCulture = GetUiCulture();
					}

					return _currentCulture;
				}
			}
		}

		public void Backup(string path)
		{
			// Environment variables in the path are expanded before the adapter starts the backup.
			string expandedPath = Environment.ExpandEnvironmentVariables(path);
			AdapterCache.ControllerAdapter.StartBackup(expandedPath);
        }

        public static void ReleaseUnmanagedResources()
        {
        }

		public void BeginChangeMode(ControllerOperatingMode newMode)
		{
            if (Info.IsVirtual)
            {
                // Asking for the mode the controller is already in writes nothing to the panel
                // unit.
                if (newMode != OperatingMode)
                {

                    uint modeMask = 0;
                    // The three per-mode values use separate bits, and together they make up the
                    // full mask: 96 + 640 + 1280 = 2016.
                    const uint modeMaskAll = 2016;
                    switch (newMode)
                    {
                        case ControllerOperatingMode.Auto:
                            modeMask = 96;
                            break;
                        case ControllerOperatingMode.ManualReducedSpeed:
                            modeMask = 640;
                            break;
                        case ControllerOperatingMode.ManualFullSpeed:
                            modeMask = 1280;
                            break;
                        default:
                            throw (new ArgumentException("Unknown operating mode", "newMode"));
                    }
                    // A temporary IO unit on the local panel bus is opened for each write and
                    // disposed straight after it.
                    using (Adapters.IOUnit unit = new Adapters.IOUnit(DRAVEVIO.Robotics.Url.Append(Url, "/IOSYSTEM/IOBUSES/Local/Panel")))
                    {
                        unit.WriteInputData(0, modeMask, modeMaskAll);
                    }
                }
            }
            else
            {
				throw new InvalidOperationException( "Can only change mode on virtual controllers" );
            }
		}
		public void BeginChangeState(ControllerState newState)
		{
            if (Info.IsVirtual)
            {
                // Only MotorsOn and MotorsOff set masks; any other state writes 0 with a mask of
                // 0.
                uint statenMask = 0;
                uint stateMaskAll = 0;

                // Prepare cyclebit states
                if (newState == ControllerState.MotorsOn)
                {
                    statenMask = 4096;
                    stateMaskAll = 4096;
                }
                else if (newState == ControllerState.MotorsOff)
                {
                    statenMask = 0;
                    stateMaskAll = 4096;
                }
                using (Adapters.IOUnit unit = new Adapters.IOUnit(DRAVEVIO.Robotics.Url.Append(Url, "/IOSYSTEM/IOBUSES/Local/Panel")))
                {
                    unit.WriteInputData(0, statenMask, stateMaskAll);
                }
            }
            else
            {
				throw new InvalidOperationException( "Can only change mode on virtual controllers" );
			}
		}
		public void EnableDevice(ControllerEnableState state)
		{
            if (Info.IsVirtual)
            {
                uint statenMask = 0;
                // The write always uses the same mask of 24; Enable writes 24 and Disable writes
                // 0.
                uint stateMaskAll = 24;
                if (state == ControllerEnableState.Disable)
                {
                    statenMask = 0;
                }
                else if (state == ControllerEnableState.Enable)
                {
                    statenMask = 24;
                }

                using (Adapters.IOUnit unit = new Adapters.IOUnit(DRAVEVIO.Robotics.Url.Append(Url, "/IOSYSTEM/IOBUSES/Local/Panel")))
                {
                    unit.WriteInputData(0, statenMask, stateMaskAll);
                }
            }
            else
            {
				throw new InvalidOperationException( "Can only change mode on virtual controllers" );
			}
		}

        public bool CheckRestore(string path, RestoreIncludes includes, RestoreIgnores ignores)
        {
            // The path is expanded before it is made absolute, so a variable that expands to a
            // rooted path is not combined with the current folder; Restore expands it but does not
            // make it absolute.
            path = Environment.ExpandEnvironmentVariables(path);
            // The absolute path is checked by the adapter, and only the Success flag of its result
            // is returned.
            path = FileSystemPath.GetFullPath(path);
            return (AdapterCache.ControllerAdapter.CheckRestore(path, (int)includes, (int)ignores).Success);
        }

        public void CheckAvailability(IEnumerable<string> requiredGrants, IEnumerable<MastershipResource> requiredMastership,
            bool allowedInSysFail, bool allowedInExecuting, bool requiresLogon)
        {
            AdapterCache.ControllerAdapter.CheckAvailability(
                requiredGrants, requiredMastership, allowedInSysFail, allowedInExecuting, requiresLogon);
        }

		public void DemandAuthenticatedUser()
		{
            if (_uas.CurrentUser == null)
				throw new AuthenticationException(Properties.Resources.UserNotAuthenticated);
		}

        public void Dispose()
        {
            // Collects disposal errors so that one failing subsystem does not stop the remaining
            // subsystems from being disposed.
            Queue errors = new Queue();

            if (_disposed == false)
            {
                DateTime start = DateTime.Now;
                DisconnectRuntimeEvents();
                // The RobotStudio handlers are removed so that later user or state changes no
                // longer reach this object.
                if (_rsConnection != null)
                {
                    _rsConnection.LoggedInUserChanged -= rsConnection_LoggedInUserChanged;
                    _rsConnection.ConnectionStateChanged -= robotStudioConnection_ConnectionStateChanged;
                    _rsConnection = null;
                }


                // Subsystems are disposed in the order of the _subsystems array, which puts
                // AdapterCache first and Configuration last.
                foreach (IControllerBoundObject o in _subsystems)
                {
                    IDisposable dispObject = o as IDisposable;
                    if (dispObject != null)
                    {
                        // trace disposal time
                        if ((int)_traceLevel >= (int)TraceLevel.Verbose)
                            start = DateTime.Now;
                        // Each failure is traced and queued, and the loop moves on to the next
                        // subsystem.
                        try
                        {
                            dispObject.Dispose();
                        }
                        catch (Exception e)
                        {
                            CapiDebug.TraceException(e, "[Internal.Controller.Dispose()");
                            errors.Enqueue(e);
                        }
                        if ((int)_traceLevel >= (int)TraceLevel.Verbose)
                        {
                            TimeSpan timeSpan = DateTime.Now - start;
                            Trace.WriteLine(String.Format("{0}.Dispose() took {1}",
                                dispObject.GetType().FullName, timeSpan.TotalMilliseconds), "[Internal.Controller]");
                        }
                    }
                }
                // The counter is decremented and _disposed is set before any queued error is
                // rethrown, so a second call raises ObjectDisposedException instead of disposing
                // again.
                --_controllerCounter;
                _disposed = true;
                if (errors.Count > 0)
                {
                    // Only the first queued error is rethrown; the others are only traced.
                    throw (Exception)errors.Dequeue();
                }
            }
            else
                throw new System.ObjectDisposedException(Name);
        }
    
		/// <summary>
		/// The UI culture is used only if the controller has a matching language folder; in every
		/// other case, including any exception, the culture comes from the controller's LANGUAGE
		/// variable.
		/// </summary>
		private CultureInfo GetUiCulture()
		{
			bool languageFilesFound = false;
			CultureInfo culture = CultureInfo.InvariantCulture;
			try
			{
				// Uses the parent culture: with a current UI culture of "en-US" this gives "en",
				// and the folder checked is Environment.Language combined with "en".
				culture = System.Threading.Thread.CurrentThread.CurrentUICulture.Parent;
				string langPath = FileSystemPath.Combine(Environment.Language, culture.ToString());
				IAsyncResult result = FileSystem.BeginDirectoryExists(langPath, null, null);
				languageFilesFound = FileSystem.EndDirectoryExists(result);
			}
			catch (Exception exc)
			{
				CapiDebug.TraceException(exc, "EventLog.GetUICulture");
			}
			if (!languageFilesFound)
			{
				return GetControllerCulture();
			}

			return culture;
		}

		private CultureInfo GetControllerCulture()
		{
			// GetEnvironmentVariable returns null on failure by default, and in that case "en" is
			// used.
			string code = GetEnvironmentVariable("LANGUAGE") ?? "en";
			return new CultureInfo(code);
		}

		public string GetEnvironmentVariable(string name)
		{
			return GetEnvironmentVariable(name, false);
		}

		public string GetEnvironmentVariable(string name, bool throwOnError)
		{
			// Stays null when the adapter throws and throwOnError is false, so callers have to
			// handle null.
			string value = null;
			try
			{
				value = _adapters.ControllerAdapter.GetVariable(name);
			}
			catch (Exception exc)
			{
				CapiDebug.TraceException(exc, "[Controller.GetEnvironmentVariable()]");
				if (throwOnError)
					throw;
			}
			return value;
		}

		public MainComputerServiceInfo GetMainComputerServiceInfo()
		{
			MainComputerServiceInfo serviceInfo = new MainComputerServiceInfo();
			// The device is disposed before SetReadOnly, so the returned info is a frozen snapshot
			// of the four values.
			using (MainComputerDevice mainCompDev = new MainComputerDevice(this))
			{
				serviceInfo.Temperature = mainCompDev.GetCpuTemperature();
				serviceInfo.BoardType = mainCompDev.GetBoardType();
				serviceInfo.CpuInfo = mainCompDev.GetCpuInfo();
				serviceInfo.RamSize = mainCompDev.GetRamSize();
			}
			serviceInfo.SetReadOnly();
			return serviceInfo;
		}

		public NetworkSettingsInfo GetNetworkSettings()
		{
			List<string> cardList = AdapterCache.ControllerAdapter.GetNICInfo();
			bool dhcp = AdapterCache.ControllerAdapter.GetDHCPStatus();
			NetworkSettingsInfo netInfo = new NetworkSettingsInfo(cardList, dhcp);
			netInfo.SetReadOnly();
			return netInfo;
		}


        /// <summary>
        /// Returns this when the Controller type matches serviceType; otherwise it returns the
        /// first subsystem in array order whose type matches, and null if none does.
        /// </summary>
        public object GetService(Type serviceType)
        {
            string s = "Type: " + serviceType.FullName;

            // If the requested type is an interface that Controller implements, return this.
            if (TypeUtil.Is(this.GetType(), serviceType))
                return this;

            foreach (IControllerBoundObject o in _subsystems)
            {
                if (TypeUtil.Is(o.GetType(), serviceType))
                {
                    return o;
                }
            }
            Trace.WriteLine("Lookup failed", "[Internal.Controller.GetService()]");
            return null;
        }

        /// <summary>
        /// Returns the internal array itself, which is the same instance used for Init, Dispose and
        /// event dispatch.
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

        /// <summary>
        /// Blocks the caller, checking every 100 ms, until OnConnectionChanged sets _connected to
        /// false after the restart drops the connection.
        /// </summary>
        public void Restart(ControllerStartMode mode)
        {
            AdapterCache.ControllerAdapter.Restart((int)mode);
            while (_connected)
            {
                System.Threading.Thread.Sleep(100);
            }
        }

        public void Restore(string path, RestoreIncludes includes, RestoreIgnores ignores, bool removeBackup)
        {
            // Unlike CheckRestore, the expanded path is passed on without being made absolute.
            path = Environment.ExpandEnvironmentVariables(path);
            AdapterCache.ControllerAdapter.Restore(path, (int)includes, (int)ignores, removeBackup);
        }

        internal bool Connected
        {
            get { return _connected; }
        }

        /// <summary>
        /// The _runtimeEventsConnected flag makes repeated calls subscribe only once.
        /// </summary>
        private void ConnectRuntimeEvents()
        {
            if (_runtimeEventsConnected == false)
            {
                Subscribe(Adapters.EventId.ConnectionChanged,
                    this, new EventHandler(OnConnectionChangedInternal));
                _runtimeEventsConnected = true;
            }
        }

        /// <summary>
        /// Adapter callback that builds event args from the adapter's current data and passes them
        /// to OnConnectionChanged.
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
            _eventServer = new EventServer(this);
            _uas = new Uas(this);
            _mastershipManager = new MastershipManager(this);
            _motion = new MotionSystem(this);
            _eventLog = new EventLog(this);
            _rapid = new Rapid(this);
            // The array below fixes the order used for Init, Dispose, connection notifications and
            // GetService lookups.
            _robotWare = new RobotWareManager(this);

            // Create the subsystem list
            _subsystems = new IControllerBoundObject[]
            {
                _adapters,
                _browser,
                _dev,
                _ioSystem,
                _eventServer,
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
        /// Removes the connection handler and the Rapid mastership subscription by its cookie.
        /// </summary>
        private void DisconnectRuntimeEvents()
        {
            Unsubscribe(new EventHandler(OnConnectionChangedInternal));
			Unsubscribe(_cookieMastershipChanged);
        }

        private void InitObjects()
        {
            foreach (IControllerBoundObject o in _subsystems)
                o.Init();
        }

        /// <summary>
        /// On a connect it first makes sure a user is logged on and the Rapid mastership
        /// subscription exists; a real change of connection state then clears cached values and
        /// notifies every subsystem.
        /// </summary>
        private void OnConnectionChanged(object sender, ConnectionChangedEventArgs e)
        {
            if (e.Connected)
            {
                // With no user yet, for example before RobotStudio has supplied one, the default
                // user is logged on.
                if (Uas.CurrentUser == null)
                {
                    Uas.Logon(UserInfo.DefaultUser);
                }

                try
                {
					// The mastership subscription is made only when the controller is in a usable
					// state, and the _rapidMasterChange flag makes sure it is made only once.
					ControllerState state = State;
					// Avoid pitfalls
					if (state != ControllerState.SystemFailure
						&& state != ControllerState.InternalError
						&& state != ControllerState.Unknown
						&& !_rapidMasterChange)
					{
						MastershipManager manager = MastershipManager;
						// The cookie is kept so that DisconnectRuntimeEvents can remove exactly
						// this subscription.
						_cookieMastershipChanged = manager.Subscribe(
							Adapters.EventId.MasterRapidChanged,
							this, new EventHandler(OnRapidMasterChangeInternal));
						_rapidMasterChange = true;
					}
                }
                catch (Exception exc)
                {
					CapiDebug.TraceException(exc, "[Controller.OnConnectionChanged Subscribe Master]");
                }
            }

            // Ignore duplicate events.
            if (_connected == e.Connected)
                return;

            // Save the info.
            _connected = e.Connected;

            // Clear cached attributes
            _currentCulture = null;
            // Only the culture and the net-scan id are cleared here; name, info and type stay
            // cached.
            _netScanId = -1;

            // Each subsystem is wrapped by TryHandleConnectionChanged, so one failing handler does
            // not stop the others from being notified.
            foreach (IControllerBoundObject o in GetSubsystems())
			    TryHandleConnectionChanged(o, _connected);
        }

		private void OnRapidMasterChangeInternal(object sender, EventArgs e)
		{
			this.OnRapidMasterChange(sender, this.MastershipManager.UnpackMastershipChangedEventArgs(MastershipResource.Rapid, this));
		}

		/// <summary>
		/// When Rapid mastership becomes local in ManualReducedSpeed mode and neither Rapid nor
		/// Configuration mastership checks true, ReleaseRMMP is called.
		/// </summary>
		private void OnRapidMasterChange(object sender, MastershipChangedEventArgs e)
		{
			if( e.Status ==  MastershipStatus.Local && OperatingMode == ControllerOperatingMode.ManualReducedSpeed )
			{
				if (_mastershipManager.Check(MastershipResource.Rapid))
					return;

				if (_mastershipManager.Check(MastershipResource.Configuration))
					return;

				_mastershipManager.ReleaseRMMP();
			}
		}

        /// <summary>
        /// Traces and swallows a subsystem's exception so that connection dispatch goes on.
        /// </summary>
        private static void TryHandleConnectionChanged(IControllerBoundObject target, bool connected)
		{
			try
			{
				target.HandleConnectionChanged(connected);
			}
			catch (Exception exc)
			{
				CapiDebug.TraceException(exc, "[Controller.TryHandleConnectionChanged]");
			}
        }

        /// <summary>
        /// Returns the adapter's cookie, which can later be passed to Unsubscribe(uint).
        /// </summary>
        public uint Subscribe(Adapters.EventId eventID, object sender, EventHandler handler)
        {
            return this.AdapterCache.ControllerAdapter.Subscribe(eventID, sender, handler);
        }

        /// <summary>
        /// Each Unpack helper fills a new args object from the adapter's current event data, so it
        /// has to be called while that event is being handled.
        /// </summary>
        public ConnectionChangedEventArgs UnpackConnectionChanged()
        {
            ConnectionChangedEventArgs e = new ConnectionChangedEventArgs();
            e.Unpack(this.AdapterCache.ControllerAdapter);
            return e;
        }

        public OperatingModeChangeEventArgs UnpackOperatingModeChanged()
        {
            OperatingModeChangeEventArgs e = new OperatingModeChangeEventArgs();
            e.Unpack(this.AdapterCache.ControllerAdapter);
            return e;
        }

        public BackupEventArgs UnpackBackupCompleted()
        {
            BackupEventArgs e = new BackupEventArgs();
            e.Unpack(this.AdapterCache.ControllerAdapter);
            return e;
        }

        public AutoConditionsChangedEventArgs UnpackAutoConditionsChanged()
        {
            AutoConditionsChangedEventArgs e = new AutoConditionsChangedEventArgs();
            e.Unpack(this.AdapterCache.ControllerAdapter);
            return e;
        }

        public StateChangedEventArgs UnpackStateChanged()
        {
            StateChangedEventArgs e = new StateChangedEventArgs();
            e.Unpack(this.AdapterCache.ControllerAdapter);
            return e;
        }

        public void Unsubscribe(EventHandler handler)
        {
            this.AdapterCache.ControllerAdapter.Unsubscribe(handler);
        }

        public void Unsubscribe(uint cookie)
        {
            this.AdapterCache.ControllerAdapter.Unsubscribe(cookie);
        }

        private CultureInfo _currentCulture;
        /// <summary>
        /// Set from connection events; Restart polls it to wait until the controller drops the
        /// connection.
        /// </summary>
        private bool _connected;
        /// <summary>
        /// True once the Rapid mastership subscription exists, so that later connect events do not
        /// subscribe again.
        /// </summary>
        private bool _rapidMasterChange;
        private bool _disposed;
        private string _name;
        private ControllerInfo _info;
        private bool _runtimeEventsConnected;
        private ControllerType _type;
        private IControllerBoundObject[] _subsystems;
        private AdapterCache _adapters;
        private ObjectBrowser _browser;
        private Configuration _config;
        private Devices _dev;
        private Environment _environment;
        private EventLog _eventLog;
        private EventServer _eventServer;
        private FileCache _fileCache;
        private FileSystem _fileSystem;
        private IOSystem _ioSystem;
        private MastershipManager _mastershipManager;
        private MotionSystem _motion;
        private Rapid _rapid;
        private RobotWareManager _robotWare;
        private Uas _uas;
        /// <summary>
        /// Cookie of the Rapid mastership subscription; it stays 0 until OnConnectionChanged
        /// subscribes.
        /// </summary>
        private uint _cookieMastershipChanged;
        private RobotStudio.Services.RobApi.RobControllerConnection _rsConnection;
        /// <summary>
        /// Fixed at en-US and never changed, whatever the controller's language.
        /// </summary>
        private CultureInfo _systemCulture = new CultureInfo("en-US");
        private int _netScanId = -1;
        /// <summary>
        /// Guards the lazy loads of info, name, net-scan id, type and culture.
        /// </summary>
        private object _sync = new object();
        /// <summary>
        /// Read once at construction, so a later change to the switch does not affect Dispose
        /// timing traces.
        /// </summary>
        private TraceLevel _traceLevel = CapiConfig.TraceSwitch.Level;

        private static PCounter _controllerCounter = new PCounter("Connected Controllers");
	}
}
