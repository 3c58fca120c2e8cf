/*
 * Opens a connection to one robot controller and owns the subsystem objects and adapters that the
 * rest of the API reaches that controller through. The constructor first picks a connection route
 * from the ConnectionType. It then builds the subsystems and adapters, initializes the subsystems,
 * forces a connected refresh and subscribes to connection changes. Values read from the controller
 * or network scanner are cached under _sync, and RefreshConnectionState clears some of them
 * whenever the connection state flips. Dispose runs at most once: it disposes each subsystem,
 * collecting their exceptions, and releases the connection unless it is shared.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Configuration;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Globalization;
	using System.Net;
	using System.Threading;
	using System.Threading.Tasks;
	using RobotStudio.Services.RobApi;
	using RobotStudio.Services.RobApi.Internal;
	using RobotStudio.Services.RobApi.Transport;
	using DRAVEVIO.Robotics;
	using DRAVEVIO.Robotics.Controllers;
	using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
	using Adapters;
	using DRAVEVIO.Robotics.Controllers.Internal.DAL;

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class ControllerInternal : UrlBoundObject, IDisposable
	{
		/// <summary>
		/// Shared by all instances. It is incremented as the last step of the constructor and
		/// decremented in DisposeInternal, so a constructor that throws earlier never counts.
		/// </summary>
		private static PCounter _controllerCounter = new PCounter("Connected Controllers");

		/// <summary>
		/// The steps depend on each other. RefreshConnectionState needs the adapters and the
		/// EventServer subsystem, and ConnectRuntimeEvents needs the EventServer, so the
		/// connection, objects and adapters must exist before either runs.
		/// </summary>
		public ControllerInternal(Url url, bool validateServerCertificate, ConnectionType connectionType)
			: base(url)
		{
			ConnectionType = connectionType;

			_disposing = new SemaphoreSlim(1);
			_disposed = false;

			if (CapiConfig.TraceSwitch.TraceVerbose)
				Trace.WriteLine(url, "[Internal.Controller.ctor>]");

			// Undefined goes through Connect, which tries a shared host connection before opening
			// its own. Any other value throws before any subsystem exists.
			if (connectionType == ConnectionType.RobotStudio)
			{
				ConnectRobotStudioHosted();
			}
			else if (connectionType == ConnectionType.Standalone)
			{
				ConnectPCSDKHosted(validateServerCertificate);
			}
			else if (connectionType == ConnectionType.Undefined)
			{
				Connect(validateServerCertificate);
			}
			else
				throw new Exception("ConnectionType value is unkown");

			CreateObjects();
			CreateAdapters();
			InitSubsystems();

			// _connected is still false here, so passing true takes the full change path: caches
			// are cleared and every subsystem receives HandleConnectionChanged(true).
			RefreshConnectionState(true);
			ConnectRuntimeEvents();
			_controllerCounter.Increment();

			if (CapiConfig.TraceSwitch.TraceVerbose)
				Trace.WriteLine(url, "[<Internal.Controller.ctor]");
		}

		public static bool IsConsumerAnAddin { get; private set; }

		#region RobotStudio Integration
		/// <summary>
		/// An empty URL returns silently and leaves _connection null. When a shared connection is
		/// found, this object subscribes to its user, state and disposed events and marks it as
		/// shared, so DisposeInternal will not dispose it.
		/// </summary>
		private void InitializeRobotStudioHosting()
		{
			if (string.IsNullOrEmpty(this.Url.ToString()))
				return;

			RobControllerConnection connection;
			if (RobHostServices.TryGetSharedConnection(Url.Root, out connection))
			{
				connection.LoggedInUserChanged += rsConnection_LoggedInUserChanged;
				connection.ConnectionStateChanged += robotStudioConnection_ConnectionStateChanged;
				this._connection = connection;
				this._sharedConnection = true;
				// When the host disposes its connection, this controller disposes itself, because
				// it has no connection of its own to fall back on.
				this._connection.Disposed += rsConnectionDisposed;
			}
			else
			{
				throw new Exception("The property ConnectionType.RobotStudio can only be used for controllers which are already connected by RobotStudio. Please use the Add Controller button on the Controller tab or the corresponding API.");
			}
		}

		internal ConnectionType ConnectionType {get;}

		void rsConnectionDisposed(object sender, EventArgs e)
		{
			this.Dispose();
		}

		void robotStudioConnection_ConnectionStateChanged(object sender, EventArgs e)
		{
			MatchLoggedOnUserTo(sender as RobControllerConnection);
		}

		void rsConnection_LoggedInUserChanged(object sender, EventArgs e)
		{
			MatchLoggedOnUserTo(sender as RobControllerConnection);
		}

		/// <summary>
		/// Does nothing when the sender is not a RobControllerConnection, when it is not connected,
		/// or when this controller is not connected. Any current user is logged off first, so a
		/// connection without credentials leaves no user logged on. Otherwise the host's user name,
		/// password and application are logged on with the uid taken from the connection.
		/// </summary>
		void MatchLoggedOnUserTo(RobControllerConnection connection)
		{
			if (connection == null || !connection.IsConnected || !this.Connected)
				return;

			if (this.Uas.CurrentUser != null)
			{
				this.Uas.HostLogoff();
			}

			if (connection.Credentials == null)
				return;

			var nc = connection.Credentials.GetNetworkCredentials();

			UserInfo newuser = new UserInfo(connection.Credentials.UserName, nc.Password, connection.Credentials.Application);

			this.Uas.HostLogon(newuser, (int)RobApi1Helper.GetUid(connection));
		}
		#endregion

		#region internal properties
		internal Adapters.ControllerAdapter ControllerAdapter
		{
			get
			{
				return _controllerAdapter;
			}
		}

		/// <summary>
		/// Fixed to en-US whatever language the controller uses; the CultureInfo property gives the
		/// language-dependent culture.
		/// </summary>
		readonly CultureInfo _systemCulture = new CultureInfo("en-US");

		internal RapidAdapter RapidAdapter
		{
			get
			{
				return _rapidAdapter;
			}
		}

		internal IOSystemAdapter IOSystemAdapter
		{
			get
			{
				return _ioSysAdapter;
			}
		}

		internal UasAdapter UasAdapter
		{
			get
			{
				return _uasAdapter;
			}
		}

		public ConfigurationInternal Config
		{
			get
			{
				return _config;
			}
		}

		internal FileCacheInternal DownloadCache
		{
			get
			{
				return _fileCache;
			}
		}

		internal ObjectBrowser Browser
		{
			get
			{
				return _browser;
			}
		}

		internal Devices Devices
		{
			get
			{
				return _dev;
			}
		}

		internal IOSystemInternal IOSystem
		{
			get
			{
				return _ioSystem;
			}
		}

		internal MotionSystem Motion
		{
			get
			{
				return _motion;
			}
		}

		internal CultureInfo SystemCulture
		{
			get
			{
				return _systemCulture;
			}
		}

		internal Uas Uas
		{
			get
			{
				return _uas;
			}
		}

		internal MastershipManager MastershipManager
		{
			get
			{
				return _mastershipManager;
			}
		}

		internal Environment Environment
		{
			get
			{
				return _environment;
			}
		}

		internal EventLogInternal EventLog
		{
			get
			{
				return _eventLog;
			}
		}

		internal FileSystemInternal FileSystem
		{
			get
			{
				return _fileSystem;
			}
		}

		internal RapidInternal Rapid
		{
			get
			{
				return _rapid;
			}
		}

		internal RobotWareManager RobotWare
		{
			get
			{
				return _robotWare;
			}
		}

		internal EventServer EventServer
		{
			get
			{
				return _eventServer;
			}
		}

		/// <summary>
		/// Queried through the adapter on every read and never cached.
		/// </summary>
		internal bool BackupInProgress
		{
			get
			{
				return ControllerAdapter.IsBackupInProgress();
			}
		}
		#endregion

		#region public properties
		/// <summary>
		/// Loaded lazily under _sync. It is cleared only when the state turns connected, so a value
		/// read before a disconnect stays until the next reconnect.
		/// </summary>
		internal ControllerInfo Info
		{
			get
			{
				lock (_sync)
				{
					if (this._info == null)
					{
						this._info = NetworkScannerInternal.Instance.GetControllerInfo(NetScanId);
					}
					return this._info;
				}
			}
		}

		/// <summary>
		/// Not cached: each read asks the network scanner again.
		/// </summary>
		public Level RunLevel
		{
			get
			{
				return NetworkScannerInternal.Instance.GetControllerLevel(NetScanId);
			}
		}

		/// <summary>
		/// Cached once non-null and never cleared by RefreshConnectionState. A null from the
		/// adapter makes the next read ask again.
		/// </summary>
		public string Name
		{
			get
			{
				lock (_sync)
				{
					if (_name == null)
					{
						this._name = ControllerAdapter.Name;
					}
					return _name;
				}
			}
		}

		/// <summary>
		/// -1 means not looked up yet. RefreshConnectionState resets it to -1 on every connection
		/// change, and a scanner result of -1 is looked up again on each read.
		/// </summary>
		public int NetScanId
		{
			get
			{
				lock (_sync)
				{
					if (_netScanId == -1)
					{
						_netScanId = NetworkScannerInternal.Instance.GetNetscanId(Url);
					}
					return _netScanId;
				}
			}
		}

		public ControllerOperatingMode OperatingMode
		{
			get
			{
				return ControllerAdapter.OperatingMode;
			}
		}

		public DateTime Time
		{
			get
			{
				return ControllerAdapter.Time;
			}
			set
			{
				ControllerAdapter.Time = value;
			}
		}

		public DateTime StartTime
		{
			get
			{
				return ControllerAdapter.StartTime;
			}
		}

		public string TimeServer
		{
			get
			{
				return ControllerAdapter.TimeServer;
			}
			set
			{
				ControllerAdapter.TimeServer = value;
			}
		}

		public string TimeZone
		{
			get
			{
				return ControllerAdapter.TimeZone;
			}
			set
			{
				ControllerAdapter.TimeZone = value;
			}
		}

		/// <summary>
		/// Unknown works as the not-loaded marker, so an Unknown result from the scanner is queried
		/// again on the next read. Unlike the net scan id, it is never reset on connection changes.
		/// </summary>
		public ControllerType Type
		{
			get
			{
				lock (_sync)
				{
					if (_type == ControllerType.Unknown)
					{
						_type = NetworkScannerInternal.Instance.GetControllerType(NetScanId);
					}
					return _type;
				}
			}
		}

		public bool HasUnicodeSupport
		{
			get
			{
				return Connection.HasUnicodeSupport;
			}
		}

		public ControllerMastershipPolicy MastershipPolicy
		{
			get
			{
				return ControllerAdapter.MastershipPolicy;
			}
			set
			{
				ControllerAdapter.MastershipPolicy = value;
			}
		}

		public bool IsOptionPresent(string option)
		{
			return ControllerAdapter.CheckOption(option);
		}

		/// <summary>
		/// Built by GetUiCulture on first read and cleared on every connection change, so the
		/// controller's language is read again after a reconnect.
		/// </summary>
		public CultureInfo CultureInfo
		{
			get
			{
				lock (_sync)
				{
					if (_currentCulture == null)
						_currentCulture = GetUiCulture();

					return _currentCulture;
				}
			}
		}
		#endregion

		#region public methods
		/// <summary>
		/// Environment variables in the path are expanded before the adapter starts the backup.
		/// </summary>
		public void Backup(string path)
		{
			string expandedPath = Environment.ExpandEnvironmentVariables(path);

			ControllerAdapter.StartBackup(expandedPath);
		}

		/// <summary>
		/// The mode is converted to the panel's representation. For a real controller this throws
		/// straight away instead of returning a faulted task.
		/// </summary>
		public Task ChangeOperatingModeVCAsync(ControllerOperatingMode newMode)
		{
			if (Info.IsVirtual)
			{
				return Connection.VcPanel.SetOperatingMode(OperatingModeChangeEventArgs.ConvertOperatingMode(newMode));
			}
			else
			{
				throw new InvalidOperationException("Can only change mode on virtual controllers");
			}
		}

		/// <summary>
		/// Writes the VP_MODEKEY signal: Auto gives 1 and every other mode gives 0. Nothing is
		/// written when the controller is already in the requested mode, and on a non-virtual
		/// controller the call does nothing instead of throwing.
		/// </summary>
		public void BeginChangeModeNoPanelBoardVC(ControllerOperatingMode newMode)
		{
			if (this.Info.IsVirtual)
			{
				if (newMode != this.OperatingMode)
				{
					uint newModeVal;
					if (newMode == ControllerOperatingMode.Auto)
					{
						newModeVal = 1;
					}
					else
					{
						newModeVal = 0;
					}

					Url moModeKeyUrl = Url.Append(this.Url, "/IOSYSTEM/IOSIGNALS", "/VP_MODEKEY");

					// update the digital output signal
					var moModeKey = new IOSignalAdapter(this, moModeKeyUrl);
					moModeKey.SetDigitalValue(newModeVal, false, false);
				}
			}
		}

		/// <summary>
		/// MotorsOn writes 0x1000 with control 0x1000, and MotorsOff writes 0x0000 with the same
		/// control 0x1000. Any other state leaves both at zero, and the panel unit still receives
		/// that write.
		/// </summary>
		public void BeginChangeStateVC(ControllerState newState)
		{
			if (Info.IsVirtual)
			{
				uint newVal = 0x000;
				uint controlVal = 0x000;

				if (newState == ControllerState.MotorsOn)
				{
					newVal = 0x1000;
					controlVal = 0x1000;
				}
				else if (newState == ControllerState.MotorsOff)
				{
					newVal = 0x0000;
					controlVal = 0x1000;
				}

				Url panelUrl = Url.Append(this.Url, "/IOSYSTEM/IOBUSES/Local/Panel");

				// update the VC panel board
				var panel = new IOUnitAdapter(this, panelUrl);
				panel.WriteInputData(0, newVal, controlVal);
			}
			else
			{
				throw new InvalidOperationException("Can only change mode on virtual controllers");
			}
		}

		/// <summary>
		/// MotorsOn and MotorsOff write 1 or 0 to VP_MOTOPB. Other states go to BeginChangeStateVC,
		/// which writes zero value and zero control for them. A non-virtual controller is ignored
		/// here.
		/// </summary>
		public void BeginChangeStateNoPanelBoardVC(ControllerState newState)
		{
			if (this.Info.IsVirtual)
			{
				// Panelboard dependency removed as PanelBoard no longer being used by hosted SW
				if ((newState == ControllerState.MotorsOn) || (newState == ControllerState.MotorsOff))
				{
					uint newVal = (ControllerState.MotorsOn == newState) ? (uint)1 : (uint)0;

					Url motorsOnUrl = Url.Append(this.Url, "/IOSYSTEM/IOSIGNALS", "/VP_MOTOPB");

					// update the digital output signal
					var motorsOn = new IOSignalAdapter(this, motorsOnUrl);
					motorsOn.SetDigitalValue(newVal, false, false);
				}
				else
				{
					BeginChangeStateVC(newState);
				}
			}
		}

		/// <summary>
		/// Enable writes 0x018 and Disable writes 0x000. The control value is 0x018 in every case,
		/// and an unmatched state keeps the value at zero.
		/// </summary>
		public void EnableDevice(ControllerEnableState state)
		{
			if (Info.IsVirtual)
			{
				uint newVal = 0x000;
				uint controlVal = 0x000;

				if (state == ControllerEnableState.Disable)
				{
					newVal = 0x000;
				}
				else if (state == ControllerEnableState.Enable)
				{
					newVal = 0x018;
				}
				controlVal = 0x018;

				Url panelUrl = Url.Append(this.Url, "/IOSYSTEM/IOBUSES/Local/Panel");
				// update the VC modify keys board
				var panel = new IOUnitAdapter(this, panelUrl);
				panel.WriteInputData(0, newVal, controlVal);
			}
			else
			{
				throw new InvalidOperationException("Can only change mode on virtual controllers");
			}
		}

		/// <summary>
		/// Enable gives 1; any other state, including values outside the enum, gives 0 on
		/// VP_ENABLE. A non-virtual controller is ignored.
		/// </summary>
		public void EnableDeviceNoPanelBoard(ControllerEnableState state)
		{
			if (this.Info.IsVirtual)
			{
				// Panelboard dependency removed as PanelBoard no longer being used by hosted SW
				uint newVal = (state == ControllerEnableState.Enable) ? (uint)1 : (uint)0;

				Url enableUrl = Url.Append(this.Url, "/IOSYSTEM/IOSIGNALS", "/VP_ENABLE");

				// update the digital signal
				var moEnable = new IOSignalAdapter(this, enableUrl);
				moEnable.SetDigitalValue(newVal, false, false);
			}
		}

		/// <summary>
		/// The path is first put into controller path format, then its variables are expanded. The
		/// enums are passed as plain ints, package and Irbt inclusion are always 0, and only the
		/// Success flag of the result is returned.
		/// </summary>
		public bool CheckRestore(string path, RestoreIncludes includes, RestoreIgnores ignores, RestoreIncludeControllerSettings includeControllerSettings)
		{
			path = FileSystemPath.EnsureCtrlPathFormat(path);
			path = this.Environment.ExpandEnvironmentVariables(path);

			int includesInt = (int)includes;
			int ignoresInt = (int)ignores;
			int includeControllerSettingsInt = (int)includeControllerSettings;
			int includePackagesInt = 0;
			int includeIrbtInt = 0;
			ControllerAdapter.CheckRestoreResult res = ControllerAdapter.CheckRestore(path, includesInt, ignoresInt, includeControllerSettingsInt, includePackagesInt, includeIrbtInt);
			return res.Success;
		}

		public void CheckAvailability(IEnumerable<string> requiredGrants, IEnumerable<MastershipResource> requiredMastership, bool allowedInSysFail, bool allowedInExecuting, bool requiresLogon)
		{
			ControllerAdapter.CheckAvailability(requiredGrants, requiredMastership, allowedInSysFail, allowedInExecuting, requiresLogon);
		}

		#endregion public methods

		/// <summary>
		/// Throws when no user is logged on through the Uas subsystem.
		/// </summary>
		internal void DemandAuthenticatedUser()
		{
			if (this._uas.CurrentUser == null)
				throw new AuthenticationException(DRAVEVIO.Robotics.Controllers.Properties.Resources.UserNotAuthenticated);
		}

		#region IDisposable Members
		/// <summary>
		/// Also true while a Dispose is running, because the semaphore count is 0 while it is held.
		/// </summary>
		public bool IsDisposed
		{
			get
			{
				return (_disposed || _disposing.CurrentCount == 0);
			}
		}

		/// <summary>
		/// Disposes all managed resources contained in the object.
		/// </summary>
		private Queue DisposeInternal()
		{
			// Exceptions are queued instead of thrown so that a subsystem that fails to dispose
			// does not stop the later ones from being disposed.
			Queue exceptions = new Queue();
			DateTime utcNow = DateTime.Now;

			DisconnectRuntimeEvents();

			/*Dispose all the subsystems associated with the controller.*/
			foreach (IControllerBoundObject subsystem in _subsystems)
			{
				System.IDisposable disposable = subsystem as IDisposable;
				if (disposable != null)
				{
					// With verbose tracing, the start time is reset before each subsystem so that
					// each Dispose call is timed on its own.
					if (_traceLevel >= TraceLevel.Verbose)
						utcNow = DateTime.Now;

					try
					{
						disposable.Dispose();
					}
					catch (Exception e)
					{
						CapiDebug.TraceException(e, "[Internal.Controller.Dispose()");
						exceptions.Enqueue(e);
					}

					if (_traceLevel >= TraceLevel.Verbose)
					{
						TimeSpan interval = DateTime.Now - utcNow;
						string method = string.Concat(disposable.GetType().FullName, ".Dispose()");
						Trace.WriteLine(string.Format("{0} took {1}", method, interval.TotalMilliseconds), "[Internal.Controller]");
					}
				}
			}

			_controllerCounter--;
			if (_connection != null)
			{
				_connection.LoggedInUserChanged -= rsConnection_LoggedInUserChanged;
				_connection.ConnectionStateChanged -= robotStudioConnection_ConnectionStateChanged;
				_connection.Disposed -= rsConnectionDisposed;
				// Handlers are removed first so the host's Disposed event cannot call back into
				// Dispose. A shared or RobotStudio-route connection belongs to the host and is
				// only dropped here; a connection this object opened itself is disposed and waited
				// on.
				if (this.ConnectionType != ConnectionType.RobotStudio && !_sharedConnection)
				{
					_connection.DisposeAsync().Wait();
				}
				_connection = null;
			}
			return exceptions;
		}

		public void Dispose()
		{
			// Wait(0) does not block, so a second concurrent caller returns at once instead of
			// waiting for the first to finish. _disposed is set in finally, so a failure in
			// DisposeInternal still marks the object disposed.
			if (_disposed || !_disposing.Wait(0))
				return;
			Queue exceptions;
			try
			{
				exceptions = DisposeInternal();
			}
			finally
			{
				_disposed = true;
				_disposing.Release();
			}
			/*if the above call return a non-empty Queue, rethrow in main GUI thread*/
			if (exceptions != null && exceptions.Count > 0)
			{
				// Only the first collected exception is thrown; all of them were already traced
				// inside DisposeInternal.
				throw (Exception) exceptions.Dequeue();
			}
		}
		#endregion IDisposable Members

		/// <summary>
		/// Takes the parent of the thread's UI culture (for example de-DE gives de) and checks that
		/// a matching directory exists under the controller's language path. Any error is traced
		/// and treated as a missing directory, which falls back to the controller's LANGUAGE
		/// variable.
		/// </summary>
		private CultureInfo GetUiCulture()
		{
			bool hasLang = false;
			CultureInfo culture = CultureInfo.InvariantCulture;
			try
			{
				culture = Thread.CurrentThread.CurrentUICulture.Parent;

				string deployedPath = FileSystemPath.Combine(Environment.Language, culture.ToString());

				IAsyncResult ar = FileSystem.BeginDirectoryExists(deployedPath, null, null);
				hasLang = FileSystem.EndDirectoryExists(ar);
			}
			catch (Exception e)
			{
				CapiDebug.TraceException(e, "EventLog.GetUICulture");
			}

			if (!hasLang)
				return GetControllerCulture();

			return culture;
		}

		private CultureInfo GetControllerCulture()
		{
			// A failed lookup returns null here instead of throwing, so the fallback is en.
			string lang = GetEnvironmentVariable("LANGUAGE", false) ?? "en";
			return new CultureInfo(lang);
		}

		#region environment
		public string GetEnvironmentVariable(string name)
		{
			return GetEnvironmentVariable(name, false);
		}

		/// <summary>
		/// Errors from the adapter are always traced. They are rethrown with their original stack
		/// only when throwOnError is true; otherwise the method returns null.
		/// </summary>
		public string GetEnvironmentVariable(string name, bool throwOnError)
		{
			string variable = null;
			try
			{
				variable = ControllerAdapter.GetVariable(name);
			}
			catch (Exception e)
			{
				CapiDebug.TraceException(e, "[Controller.GetEnvironmentVariable()]");
				if (throwOnError)
					throw;
			}
			return variable;
		}
		#endregion

		#region hardware
		/// <summary>
		/// The device is disposed once the four values have been read, and the result is made
		/// read-only before it is returned.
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
		/// Expects at least four entries. Entries 0 and 2 are parsed as addresses, and a failed
		/// parse leaves that address null. Entries 1 and 3 are passed on as strings.
		/// </summary>
		public NetworkSettingsInfo GetNetworkSettings()
		{
			List<string> nics = ControllerAdapter.GetNICInfo();
			bool dhcp = ControllerAdapter.GetDHCPStatus();

			IPAddress ip;
			IPAddress.TryParse(nics[0], out ip);

			IPAddress gw;
			IPAddress.TryParse(nics[2], out gw);
			NetworkSettingsInfo settings = new NetworkSettingsInfo(ip, dhcp, nics[1], gw, nics[3]);

			settings.SetReadOnly();
			return settings;
		}

		internal void SetNetworkSettings(RobIPMethod ipMethod, string ipAddress, string subnetMask, string gateway)
		{
			ControllerAdapter.SetNICInfo(ipMethod, ipAddress, subnetMask, gateway);
		}
		#endregion

		/// <summary>
		/// The controller itself is checked first, then the subsystems in array order, and the
		/// first match is returned. Null is returned when nothing matches.
		/// </summary>
		internal object GetService(Type serviceType)
		{
			if (TypeUtil.Is(GetType(), serviceType))
				return this;

			foreach (IControllerBoundObject subsystem in _subsystems)
			{
				if (TypeUtil.Is(subsystem.GetType(), serviceType))
					return subsystem;
			}

			Trace.WriteLine("Lookup failed", "[Internal.Controller.GetService()]");
			return null;
		}

		/// <summary>
		/// Returns the internal array itself, so writes to it change the subsystems that Dispose,
		/// GetService and connection refreshes see.
		/// </summary>
		internal IControllerBoundObject[] GetSubsystems()
		{
			return this._subsystems;
		}

		internal void HandleLogoff(bool completed)
		{
		}

		internal void HandleLogon(bool completed)
		{
		}

		/// <summary>
		/// Blocks until the adapter's restart task completes. Failures surface as an
		/// AggregateException from Wait.
		/// </summary>
		internal void Restart(ControllerStartMode mode, bool waitForReconnect)
		{
			ControllerAdapter.Restart(mode, waitForReconnect).Wait();
		}

		/// <summary>
		/// Variables in the path are expanded. As in CheckRestore, package and Irbt inclusion are
		/// always passed as 0.
		/// </summary>
		internal void Restore(string path, RestoreIncludes includes, RestoreIgnores ignores, RestoreIncludeControllerSettings includeControllerSettings, bool removeBackup)
		{
			path = Environment.ExpandEnvironmentVariables(path);

			int includesInt = (int)includes;
			int ignoresInt = (int)ignores;
			int includeControllerSettingsInt = (int)includeControllerSettings;
			int includePackagesInt = 0;
			int includeIrbtInt = 0;
			ControllerAdapter.Restore(path, includesInt, ignoresInt, includeControllerSettingsInt, includePackagesInt, includeIrbtInt, removeBackup);
		}

		internal bool Connected
		{
			get { return _connected; }
		}

		#region connection
		/// <summary>
		/// Allowed only when running inside RobotStudio with the RobotStudio connection type;
		/// otherwise it throws NotSupportedException.
		/// </summary>
		internal void ConnectRobotStudioHosted()
		{
			if (RobHostServices.IsRobotStudioHosted && this.ConnectionType == ConnectionType.RobotStudio)
			{
				InitializeRobotStudioHosting();
				return;
			}
			throw new NotSupportedException("Invalid connection type ConnectionType.RobotStudio. The Add-In is is not hosted by RobotStudio.");
		}

		/// <summary>
		/// Installs a plain SynchronizationContext on the calling thread when it has none; that
		/// context stays on the thread after the call returns. Then it blocks on the connect task.
		/// Any failure is translated through ExceptionManager.
		/// </summary>
		internal void ConnectPCSDKHosted(bool validateServerCertificate)
		{
			if (SynchronizationContext.Current == null)
				SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
			try
			{
				var task = RobControllerConnection.Connect(this.Url.Root, validateServerCertificate, null, null, false);
				this._connection = task.Result;
			}
			catch (Exception e)
			{
				if (_connection != null)
				{
					_connection.DisposeAsync().Wait();
					_connection = null;
				}
				throw ExceptionManager.Create(e);
			}
		}

		/// <summary>
		/// This 'Connect' method is Obsolete, please use the ConnectRobotStudioHosted or ConnectPCSdkHosted methods in the ControllerInternal class
		/// </summary>
		/// <param name="validateServerCertificate"></param>
		[Obsolete]
		internal void Connect(bool validateServerCertificate)
		{
			// A shared host connection is tried first, and its failures are swallowed. If that
			// leaves _connection set, no new connection is opened.
			if (RobHostServices.IsRobotStudioHosted)
			{
				try
				{
					InitializeRobotStudioHosting();
				}
				catch (Exception)
				{
					// retry to establish a connection using the old mechanism below
				}
			}
			if (_connection != null)
				return;

			if (SynchronizationContext.Current == null)
				SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
			try
			{
				var task = RobControllerConnection.Connect(this.Url.Root, validateServerCertificate, null, null, true);
				this._connection = task.Result;
			}
			catch (Exception e)
			{
				if (_connection != null)
				{
					_connection.DisposeAsync().Wait();
					_connection = null;
				}
				throw ExceptionManager.Create(e);
			}
		}

		public RobControllerConnection Connection
		{
			get
			{
				return _connection;
			}
		}
		#endregion

		#region events
		/// <summary>
		/// The flag keeps the subscription from being made twice.
		/// </summary>
		void ConnectRuntimeEvents()
		{
			if (!this._runtimeEventsConnected)
			{
				this.EventServer.SubscribeConnectionChanged(this,
					new EventHandler<ConnectionChangedEventArgs>(OnConnectionChangedInternal));

				this._runtimeEventsConnected = true;
			}
		}

		/// <summary>
		/// The array order is the order used for Init, HandleConnectionChanged, Dispose and
		/// GetService lookup.
		/// </summary>
		void CreateObjects()
		{
			this._browser = new ObjectBrowser(this);
			this._config = new ConfigurationInternal(this);
			this._environment = new Environment(this);
			this._fileCache = new FileCacheInternal(this);
			this._fileSystem = new FileSystemInternal(this);
			this._dev = new Devices(this);
			this._ioSystem = new IOSystemInternal(this);
			this._uas = new Uas(this);
			this._mastershipManager = new MastershipManager(this);
			this._motion = new MotionSystem(this);
			this._eventLog = new EventLogInternal(this);
			this._rapid = new RapidInternal(this);
			this._robotWare = new RobotWareManager(this);
			this._eventServer = new EventServer(this); // Put last = contains references to other subsystems

			_subsystems = new IControllerBoundObject[] {
				this._browser,
				this._dev,
				this._ioSystem,
				this._eventServer,
				this._uas,
				this._motion,
				this._mastershipManager,
				this._fileCache,
				this._fileSystem,
				this._environment,
				this._eventLog,
				this._rapid,
				this._robotWare,
				this._config
			};
		}

		/// <summary>
		/// The new delegates compare equal to the subscribed ones because they share the same
		/// target and method, so removal works without keeping the original instances.
		/// </summary>
		void DisconnectRuntimeEvents()
		{
			this.EventServer.UnsubscribeConnectionChangedInternal(
				new EventHandler<ConnectionChangedEventArgs>(OnConnectionChangedInternal));

			this.EventServer.UnsubscribeMasterRapidChanged(
				new EventHandler<MastershipChangedEventArgs>(OnRapidMasterChanged));
		}

		/// <summary>
		/// Runs under _l. It is called from the constructor and again on every connected refresh,
		/// so each refresh replaces the four adapters with new instances.
		/// </summary>
		void CreateAdapters()
		{
			_l.Lock(() =>
			{
			  this._controllerAdapter = new ControllerAdapter(this, this.Url);
			  this._rapidAdapter = new RapidAdapter(this, this.Url);
			  this._uasAdapter = new UasAdapter(this, this.Url);
			  this._ioSysAdapter = new IOSystemAdapter(this, this.Url);
			});
		}

		void InitSubsystems()
		{
			foreach (IControllerBoundObject item in _subsystems)
			{
				item.Init();
			}
		}

		/// <summary>
		/// Forwards the EventServer's connection flag to RefreshConnectionState.
		/// </summary>
		void OnConnectionChangedInternal(object sender, ConnectionChangedEventArgs e)
		{
			RefreshConnectionState(e.Connected);
		}

		/// <summary>
		/// The whole refresh is serialized by _lockConnected, and any exception is traced and
		/// swallowed. On a connected notification, the adapters are rebuilt and the controller
		/// state is read. The Rapid mastership subscription is made once per instance and only when
		/// the state is not SystemFailure, EmergencyStop or Unknown, so a failed or skipped attempt
		/// is retried on a later connect.
		/// </summary>
		void RefreshConnectionState(bool connected)
		{
			_lockConnected.Lock(() =>
			{
				try
				{
					if (connected)
					{
						this.CreateAdapters();

						ControllerState state = this.ControllerAdapter.State;

						if ((state != ControllerState.SystemFailure) &&
							(state != ControllerState.EmergencyStop) &&
							(state != ControllerState.Unknown) &&
							!this._rapidMasterChange
							)
						{
							try
							{
								this.EventServer.SubscribeMasterRapidChanged(this,
									new EventHandler<MastershipChangedEventArgs>(OnRapidMasterChanged));

								this._rapidMasterChange = true;
							}
							catch (Exception e)
							{
								CapiDebug.TraceException(e, "[Controller.OnConnectionChanged Subscribe Master]");
							}
						}

						// only logon hosted SW user if code is executed by Standalone
						// otherwise logon the user logged on in RobotStudio
						if (this.Uas.CurrentUser == null)
						{
							// On the RobotStudio route the host user is applied by
							// MatchLoggedOnUserTo, so the default user is logged on only on other
							// routes.
							if (RobHostServices.IsRobotStudioHosted && this.ConnectionType == ConnectionType.RobotStudio)
							{
								// logged on through MatchLoggedOnUserTo(Connection)
							}
							else
							{
								this.Uas.Logon(UserInfo.DefaultUser);
							}
						}

					}

					// The work above runs even when the state did not change; the early return
					// skips only the cache resets and subsystem notifications.
					if (_connected == connected)
						return;

					_connected = connected;

					if (RobHostServices.IsRobotStudioHosted)
					{
						MatchLoggedOnUserTo(this.Connection);
					}

					// make sure LANGUAGE is refreshed after connection
					// to controller
					_currentCulture = null;

					// make sure NetscanId gets refreshed after connection
					// to controller
					_netScanId = -1;

					// make sure ControllerInfo gets refreshed after connection
					// to controller
					if (_connected)
					{
						_info = null;
					}

					// Each subsystem is notified in its own try, so one failure does not keep the
					// rest from being told.
					foreach (IControllerBoundObject obj in GetSubsystems())
					{
						try
						{
							obj.HandleConnectionChanged(_connected);
						}
						catch (Exception e)
						{
							CapiDebug.TraceException(e, string.Format("[Controller.RefreshConnectionState]  obj.HandleConnectionChanged {0}", obj.GetType()));
						}
					}
				}
				catch (Exception e)
				{
					CapiDebug.TraceException(e, "[Controller.RefreshConnectionState]");
				}
			});
		}

		/// <summary>
		/// Acts only when connected and mastership turns local while the controller is in
		/// reduced-speed manual mode. RMMP is then released unless Rapid or Configuration
		/// mastership is held.
		/// </summary>
		private void OnRapidMasterChanged(object sender, MastershipChangedEventArgs e)
		{
			if (!this.Connected)
			{
				return;
			}

			if (e.Status == MastershipStatus.Local)
			{
				if (this.OperatingMode == ControllerOperatingMode.ManualReducedSpeed)
				{
					if (this._mastershipManager.Check(MastershipResource.Rapid))
						return;

					if (this._mastershipManager.Check(MastershipResource.Configuration))
						return;

					this._mastershipManager.ReleaseRMMP();
				}
			}
		}

		#endregion events

		/// <summary>
		/// A new adapter is created on each call; nothing is cached.
		/// </summary>
		internal IDataAdapter GetDataObject(Url url)
		{
			return new DataAdapter(this, url);
		}

		internal IObjectBrowserAdapter GetObjectBrowser(Url url)
		{
			return new ObjectBrowserAdapter(this, url);
		}

		#region Fields
		string _name;
		ControllerInfo _info;
		CultureInfo _currentCulture;
		bool _runtimeEventsConnected;
		ControllerType _type;
		bool _connected;
		bool _rapidMasterChange;
		bool _sharedConnection;
		bool _disposed;
		IControllerBoundObject[] _subsystems;

		/// <summary>
		/// -1 marks the net scan id as not yet looked up.
		/// </summary>
		int _netScanId = -1;

		readonly object _sync = new object();

		/// <summary>
		/// Read once at construction, so later changes to the trace switch do not change disposal
		/// timing.
		/// </summary>
		readonly TraceLevel _traceLevel = CapiConfig.TraceSwitch.Level;

		/// <summary>
		/// _l guards adapter creation, and _lockConnected serializes connection refreshes.
		/// </summary>
		readonly SmartLock _l = new SmartLock(nameof(ControllerInternal));
		readonly SmartLock _lockConnected = new SmartLock(nameof(ControllerInternal) + "/Connected");

		ObjectBrowser _browser;
		ConfigurationInternal _config;
		Devices _dev;
		Environment _environment;
		EventLogInternal _eventLog;
		FileCacheInternal _fileCache;
		FileSystemInternal _fileSystem;
		IOSystemInternal _ioSystem;
		MastershipManager _mastershipManager;
		MotionSystem _motion;
		RapidInternal _rapid;
		RobotWareManager _robotWare;
		Uas _uas;

		RobControllerConnection _connection;
		EventServer _eventServer;
		ControllerAdapter _controllerAdapter;
		RapidAdapter _rapidAdapter;
		UasAdapter _uasAdapter;
		IOSystemAdapter _ioSysAdapter;

		/// <summary>
		/// Created with count 1, so only one Dispose can hold it.
		/// </summary>
		readonly SemaphoreSlim _disposing;
		#endregion Fields
	}
}
