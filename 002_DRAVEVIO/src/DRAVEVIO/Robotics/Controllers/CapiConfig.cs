using System.Configuration;
using System;
using System.Diagnostics;

namespace DRAVEVIO.Robotics.Controllers {
	/// <summary>
	/// Holds settings from the "capi" section of the application configuration. Each field starts
	/// at the default used when the section or a value is absent.
	/// </summary>
	internal sealed class CapiConfig {
		/// <summary>Configuration section name</summary>
		public const string SectionName = "capi";
		/// <summary>Trace switch used for configurating trace levels</summary>
        private static TraceSwitch _trace = new TraceSwitch( "capi", string.Empty );
		/// <summary>Used by Instance property</summary>
        private static CapiConfig _instance;
		/// <summary>Used by the TraceRobAPI property</summary>
		private bool _traceRobAPI;
		/// <summary>Specifies the name of the default application</summary>
		private string _defaultApplication = "PCSDK";
		/// <summary>Specifies the default password for default user</summary>
		private string _defaultPassword = "<default-password>";
		/// <summary>Specifies the default user name</summary>
		private string _defaultUserName = "Default User";
		/// <summary>Specifies delay in ms between scans</summary>
		private int _networkScannerDelay = 200;
		/// <summary>Specifies the system id of the default system.</summary>
		private Guid _defaultSystemId = Guid.Empty;
		/// <summary>Specifies remote controllers for ControllerWatcher</summary>
		private string[] _remoteControllers = new string[0];
		/// <summary>The timeout used to stop waiting for an rmmp response.</summary>
		private int _rmmpTimeout = 65;
		/// <summary>The time between two polls to rmmp.</summary>
		private int _rmmpPollCycle = 500;
		/// <summary>Controller manager cleanup cycle</summary>
		private int _ctrlManagerCleanupCycle = 2 * 60000;

		/// <summary>Initializes a new instance of the <see cref="CapiConfig"/> class.</summary>
		public CapiConfig() {
        }

		/// <summary>Gets the clean up cycle for the controller manager.</summary>
		public int ControllerManagerCleanupCycle {
			get { return _ctrlManagerCleanupCycle; }
			set { _ctrlManagerCleanupCycle = value; }
		}

		/// <summary>Gets the name of the default application</summary>
		public string DefaultApplicationName {
			get { return _defaultApplication; }
			set { _defaultApplication = value; }
		}
		
		/// <summary>Gets the default password for the default user</summary>
		public string DefaultPassword {
			get { return _defaultPassword; }
			set { _defaultPassword = value; }
		}
		
		/// <summary>Gets the default user name</summary>
		public string DefaultUserName {
			get { return _defaultUserName; }
			set { _defaultUserName = value; }
		}
		
		/// <summary>Gets or sets the default system identifier.</summary>
		/// <value>The default system identifier.</value>
		public Guid DefaultSystemId {
			get { return _defaultSystemId; }
			set { _defaultSystemId = value; }
		}
		
		/// <summary>Gets or sets a value indicating whether trace robapi.</summary>
		public bool TraceRobAPI {
			get { return _traceRobAPI; }
			set { _traceRobAPI = value; }
		}

		/// <summary>Gets an instance of the configuration</summary>
		public static CapiConfig Instance {
			get { 
                // The lazy creation has no lock. Concurrent first callers may each load and assign
                // an instance.
                if (_instance != null) return _instance;
                try
                {
                    // The cast assumes the section handler returns a CapiConfig. A handler of
                    // another type throws InvalidCastException, which is traced and replaced with
                    // defaults.
                    _instance = (CapiConfig) System.Configuration.ConfigurationManager.GetSection( CapiConfig.SectionName );
                }
				catch( Exception ex ) {
					CapiDebug.TraceException( ex, "App.config" );
					_instance = new CapiConfig();
                }
				finally {
					// Note: configuration aborts resulting in a
					// null-config. We use the defaults then.
					if( _instance == null ) _instance = new CapiConfig();
                }
                return _instance;
            }
		}

		/// <summary>Gets the network scan cycle</summary>
		public int NetworkScannerDelay {
			get { return _networkScannerDelay; }
			set { _networkScannerDelay = value; }
		}

		/// <summary>
		/// Gets or sets the RMMP cycle.
		/// </summary>
		/// <value>The RMMP cycle.</value>
		public int RmmpPollCycle {
			get {return _rmmpPollCycle;}
			set{_rmmpPollCycle = value;}
		}

		/// <summary>
		/// Gets or sets the RMMP timeout.
		/// </summary>
		/// <value>The RMMP timeout.</value>
		public int RmmpTimeout {
			get {return _rmmpTimeout;}
			set{_rmmpTimeout = value;}
		}

		/// <summary>Gets the global trace switch for the Cap layer</summary>
		public static TraceSwitch TraceSwitch {
			get { return _trace; }
		}
		
		/// <summary>Gets the trace level for the Cap layer</summary>
		public static TraceLevel TraceLevel {
			get { return _trace.Level; }
		}

		/// <summary>Gets or sets a value indicating whether trace robapi.</summary>
		[Obsolete]
		public bool TraceRobComCtrlServer { get; set; }

		/// <summary>Returns the configured remote controllers</summary>
		/// <returns>Array of controllers</returns>
		public string[] GetRemoteControllers() {
			// The stored array itself is returned, so callers can modify the configured list.
			return _remoteControllers;
		}

		/// <summary>Sets the configured remote controllers</summary>
		/// <param name="controllers"></param>
		public void SetRemoteControllers( string[] controllers ) {
			// A null argument is stored as is, and GetRemoteControllers then returns null.
			_remoteControllers = controllers;
		}
	}
}
