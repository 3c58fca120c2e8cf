/*
 * Starts and hosts the application core. The constructor publishes this object as the global API,
 * raises the thread-pool minimum, registers built-in plugins, creates the database and change
 * logs, and hooks replica and assembly-resolve events. It then queues Initialize on a pool thread.
 * Two ManualResetEvents order the rest of startup: plugin scanning sets
 * _initScanningPluginsComplete, which the plant-structure task waits for before it loads UAS and
 * the plant structure; that task then sets _initPlantstructureReady, which both Initialize and the
 * event-log continuation wait for. Runtime handlers keep the machine display, the
 * plugin-to-selector map and quick-launch visibility in step with selection, connection and login
 * changes. Any startup exception ends in FatalStartupError, which shows a message and exits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git;
using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.RobView;
using DRAVEVIO.Robotics.Paint.RobView.Configuration;
using DRAVEVIO.Robotics.Paint.RobView.Database;
using DRAVEVIO.Robotics.Paint.RobView.Database.ErrorLog;
using DRAVEVIO.Robotics.Paint.RobView.Discovery;
using DRAVEVIO.Robotics.Paint.RobView.GUI;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary;
using DRAVEVIO.Robotics.Paint.RobView.InternalPlugins;
using DRAVEVIO.Robotics.Paint.RobView.License;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Internals;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Custom;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginManagement;
using DRAVEVIO.Robotics.Paint.RobView.Replica;
using DRAVEVIO.Robotics.Paint.RobView.Selector;
using DRAVEVIO.Robotics.Paint.RobView.UAS;
using DRAVEVIO.Robotics.Paint.RobView.UAS.GUI;
using DRAVEVIO.Robotics.Paint.RobView.WebServices.CmdControl;

namespace DRAVEVIO.Robotics.Paint.RobView
{
    /// <summary>
    /// Serves both the plugin-facing IRobView surface and the IInternals surface; the constructor
    /// stores the instance in static fields, so plugins reach it without holding a reference.
    /// </summary>
    internal class RobView : IRobView, IInternals, IDisposable
    {
        #region Fields

        /// <summary>
        /// Source name used by most log calls in this class; ActivateStartupPlugin logs under
        /// "RobView 5" instead.
        /// </summary>
        internal const string PROD_ROBVIEW = "RobView";
        private MainForm _mainForm;
        /// <summary>
        /// Backs the explicit IRobView.Plugins member and UpdateStatusbarBasedOnUAS. Startup,
        /// activation and disposal use _pluginList through the internal Plugins property instead.
        /// </summary>
        private Plugins _plugins = new Plugins();
        private RobViewPluginBase _activePlugin;
        private PluginManagement.Controls _controls = new PluginManagement.Controls();
        private GUILog _guiLog;
        internal LogPage _logPage;
        internal OperatorLog _operatorLog;
        private ChangeLog _changeLog;
        private Config _config;
        private PlantStructureAccess.PlantStructure _plantStructure;
        private Discovery.Discovery _discovery;
        private DatabaseErrorLog _databaseLog;
        /// <summary>
        /// Both events start unsignaled. Once set they stay set, so every later WaitOne on them
        /// returns at once.
        /// </summary>
        private ManualResetEvent _initPlantstructureReady = new ManualResetEvent(false);
        private ManualResetEvent _initScanningPluginsComplete = new ManualResetEvent(false);
        /// <summary>
        /// Static, so it is read once from License.Current when the type is first used and is
        /// shared by all instances.
        /// </summary>
        static internal License.License _license = DRAVEVIO.Robotics.Paint.RobView.License.License.Current;
        /// <summary>
        /// Stays null until SetupGlobalMachineSelector runs after the plant structure is ready;
        /// while null, SelectedMachine returns null.
        /// </summary>
        private PluginAPI.PlantStructure.Selectors.IMachineSelector _globalMachineSelector;
        /// <summary>
        /// Taken only by the ActivePlugin setter, so two activations cannot interleave their
        /// selector and menu updates.
        /// </summary>
        private object lockObject = new object();
        private UAS.UASBase _uacBase = new UAS.UASBase();
        private EventLog _eventLog;

        internal PluginList _pluginList = new PluginList();

        internal List<RobViewControlType> _lstRobViewControlTypes = new List<RobViewControlType>();

        internal static System.Globalization.CultureInfo _exportCultureInfo;

        /// <summary>
        /// Maps each plugin to the GUI selector shown while it is active. Every read and write in
        /// this class locks on the collection itself.
        /// </summary>
        private DRAVEVIO.Robotics.Paint.RobView.Selector.PluginAndSelectorColletion _selectors = new DRAVEVIO.Robotics.Paint.RobView.Selector.PluginAndSelectorColletion();
        #endregion
        #region Constructors

        /// <summary>
        /// Runs on the caller's thread and finishes quickly; everything that waits or loads data is
        /// handed to Initialize on the thread pool.
        /// </summary>
        public RobView(MainForm mainForm)
        {
            // These statics are assigned first, so objects created later in the constructor can
            // already reach this instance through them.
            MainForm.theRobView = this;
            PluginAPI.RobView.API = this;

            // Raises the minimum worker-thread count to 30 and leaves the IO minimum unchanged.
            // Startup queues several jobs that block on events, and the pool creates threads on
            // demand without delay up to its minimum.
            int minWorkThreads, minIOThreads;
            ThreadPool.GetMinThreads(out minWorkThreads, out minIOThreads);
            ThreadPool.SetMinThreads(30, minIOThreads);

            _mainForm = mainForm;

            SplashScreen.SetProgressText("Creating internal objects");
            _guiLog = new GUILog();

            SplashScreen.SetProgressText("Creating internal plugins");
            // The built-in plugins are registered with PluginLoader here, before Initialize calls
            // ScanForPlugins.
            InstallInternalPlugins();

            SplashScreen.SetProgressText("Creating Database internal log object");
            // The LogToDatabase setting is passed in and decides whether errors are also written
            // to the database.
            _databaseLog = new DatabaseErrorLog(Properties.Settings.Default.LogToDatabase);

            SplashScreen.SetProgressText("Finding info about Robview");
            // Records the version, host name, IP address and license status once per start.
            Log.Msg(Log.Severity.Info, PROD_ROBVIEW, "RobView version {0} was started on PC named '{1}' - {2}\n{3}", DRAVEVIO.Robotics.Paint.RobView.Configuration.Config.Version, DRAVEVIO.Robotics.Paint.RobView.Configuration.Config.HostName, DRAVEVIO.Robotics.Paint.RobView.Configuration.Config.IPAddress, _license.Status);
            PluginAPI.Logger.Internal.LogInformationMessage(PROD_ROBVIEW, "Using SQL Server version: {0}", DatabaseBrokerFactory.GetServerVersion());

            SplashScreen.SetProgressText("Creating ChangeLog object");
            _changeLog = new ChangeLog();

            SplashScreen.SetProgressText("Finished creating internal plugins");

            SplashScreen.SetProgressText("Setting up Cache events");
            // Hooks the static replica factory events, so each put, delete and rename is written
            // to the change log. Dispose removes these hooks.
            SetupGlobalReplicaEvents();

            // Lets assemblies that plugins reference be resolved from the plugin files
            // PluginLoader found; see CurrentDomain_AssemblyResolve.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            // The rest of startup runs off the GUI thread, so the form can pump messages. Without
            // that, the Invoke calls made later by plant-structure selection and Login could not
            // complete.
            ThreadPool.QueueUserWorkItem(new WaitCallback(Initialize));

            // A static event, so commit-comment requests from any replica are forwarded to the
            // main form.
            RobViewReplica.VersionControlAddCommitComment += new EventHandler<VersionControlAddCommitCommentEventArgs>(RobViewReplica_VersionControlAddCommitComment);
        }

        /// <summary>
        /// Set to true by Initialize just before the first Login call; nothing in this class resets
        /// it.
        /// </summary>
        public bool InitializeFinishedAndWaitingForUAS { get; private set; }

        private void SetupGlobalReplicaEvents()
        {
            RobViewReplicaFactory.ReplicaCreatedOrRemoved += new EventHandler<ReplicaCreatedOrRemovedEventArgs>(RobViewReplicaFactory_ReplicaCreatedOrRemoved);
            RobViewReplicaFactory.AfterPut += new EventHandler<ReplicaUpdateEventArgs>(RobViewReplicaFactory_AfterPut);
            RobViewReplicaFactory.AfterDelete += new EventHandler<ReplicaUpdateEventArgs>(RobViewReplicaFactory_AfterDelete);
            RobViewReplicaFactory.AfterRename += new EventHandler<ReplicaUpdateRenameEventArgs>(RobViewReplicaFactory_AfterRename);
        }

        /// <summary>
        /// Removes handlers by creating new delegate instances. Delegate removal matches on target
        /// and method, so these remove the handlers added in SetupGlobalReplicaEvents.
        /// </summary>
        private void DisposeGlobalReplicaEvents()
        {
            RobViewReplicaFactory.ReplicaCreatedOrRemoved -= new EventHandler<ReplicaCreatedOrRemovedEventArgs>(RobViewReplicaFactory_ReplicaCreatedOrRemoved);
            RobViewReplicaFactory.AfterPut -= new EventHandler<ReplicaUpdateEventArgs>(RobViewReplicaFactory_AfterPut);
            RobViewReplicaFactory.AfterDelete -= new EventHandler<ReplicaUpdateEventArgs>(RobViewReplicaFactory_AfterDelete);
            RobViewReplicaFactory.AfterRename -= new EventHandler<ReplicaUpdateRenameEventArgs>(RobViewReplicaFactory_AfterRename);
        }

        private void RobViewReplicaFactory_AfterRename(object sender, ReplicaUpdateRenameEventArgs e)
        {
            // A rename is the only change that records two distinct paths: the new path and
            // e.OldPath.
            Change.LogFileChange(new DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.ChangeLog.FileChangeArgs(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.ChangeLog.FileChangeType.Rename, e.StreamSize, e.Path, e.OldPath, e.CacheId));
        }

        private void RobViewReplicaFactory_AfterDelete(object sender, ReplicaUpdateEventArgs e)
        {
            // A delete has no previous name, so e.Path is passed as both the new and the old path.
            Change.LogFileChange(new DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.ChangeLog.FileChangeArgs(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.ChangeLog.FileChangeType.Delete, e.StreamSize, e.Path, e.Path, e.CacheId));
        }

        private void RobViewReplicaFactory_AfterPut(object sender, ReplicaUpdateEventArgs e)
        {
            // A put is logged as a Change, again with e.Path used for both paths.
            Change.LogFileChange(new DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.ChangeLog.FileChangeArgs(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.ChangeLog.FileChangeType.Change, e.StreamSize, e.Path, e.Path, e.CacheId));
        }
        #endregion
        #region IRobView Members
        /// <summary>
        /// Returns null until Initialize has created _config on its pool thread.
        /// </summary>
        public PluginAPI.Config.IConfig Config { get { return _config; } }
        public PluginAPI.GUI.IGUI GUI { get { return _mainForm._GUIAccess; } }
        /// <summary>
        /// UASBase and UAS return the same _uacBase object; one gives internal code the concrete
        /// type, the other gives plugins the interface.
        /// </summary>
        internal UAS.UASBase UASBase
        {
            get { return _uacBase; }
        }
        public PluginAPI.UAS.IUAS UAS
        {
            get { return _uacBase; }
        }
        public PluginAPI.Discovery.IDiscovery Discovery
        {
            get { return _discovery; }
        }
        public DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.IPlantStructure PlantStructure
        {
            get { return _plantStructure; }
        }
        public DRAVEVIO.Robotics.Paint.RobView.PluginAPI.License.ILicense License
        {
            get { return _license; }
        }
        /// <summary>
        /// Reports the version of the executing assembly. Log messages use Config.Version instead.
        /// </summary>
        public Version Version { get { return Assembly.GetExecutingAssembly().GetName().Version; } }
        public string TargetPath { get { return DRAVEVIO.Robotics.Paint.RobView.Configuration.Config.TargetPath; } }
        public string DataPath { get { return DRAVEVIO.Robotics.Paint.RobView.Configuration.Config.TargetPath; } }
        public System.Globalization.CultureInfo ExportCultureInfo { get { return _exportCultureInfo; } }
        internal PluginList Plugins { get { return _pluginList; } }

        /// <summary>
        /// Setting the current value returns early, so re-activating the same plugin does not
        /// refresh the selector or the menus.
        /// </summary>
        public RobViewPluginBase ActivePlugin
        {
            get {
                return _activePlugin;
            }
            set
            {
                lock(lockObject)
                {
                    if (_activePlugin == value)
                        return;

                    _activePlugin = value;

                    PluginAndSelector selectedAPS;
                    lock (_selectors)
                    {
                        // The indexer returns null when no selector is registered for the plugin;
                        // the branch below hides the selector area in that case.
                        selectedAPS = _selectors[ActivePlugin];
                    }

                    if (selectedAPS != null)
                    {
                        _mainForm.SelectorGUIShowSelector(selectedAPS.Selector);
                    }
                    else
                    {
                        _mainForm.SelectorGUIShowSelector(null); // Hide Selectors
                    }

                    // Runs for every real change of plugin: it refreshes the user display, closes
                    // the start menu and hides the main menu.
                    _mainForm.SetUserGUI(_uacBase.GetCurrentUser());
                    _mainForm.ShowStartMenu(false);     // Hide Startmenu
                    _mainForm.HideMainMenu();           // Updates menu colors and hide main menu
                }
            }
        }

        /// <summary>
        /// Null until the global selector exists, and also null when the plant structure has no
        /// machine selector or no machine is selected.
        /// </summary>
        public PluginAPI.PlantStructure.IMachine SelectedMachine
        {
            get
            {
                if (_globalMachineSelector != null)
                    return _globalMachineSelector.Selected;

                return null;
            }
        }

        PluginAPI.Plugins.IPlugins IRobView.Plugins { get { return _plugins; } }
        DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.IControls IRobView.Controls { get { return _controls; } }
        #endregion

        /// <summary>
        /// The state argument from QueueUserWorkItem is not used. The order of these steps matters
        /// because later steps read objects built by earlier ones.
        /// </summary>
        private void Initialize(object x)
        {
            try
            {
                SplashScreen.SetProgressText("Initializing...");
                // Created first, because StartCmdService, GitSettingsManager and
                // StartPlantStructureInit all read configuration.
                _config = new Config();

                StartCmdService();

                GitSettingsManager.InitializeGitSettings();

                // Runs synchronously on this thread. It sets _initScanningPluginsComplete at its
                // end, which releases the plant-structure task started next.
                StartScanningForPlugins(); // finds internal and external plugins and creates instances
                // StartPlantStructureInit catches its own exceptions, so this task ends normally
                // and the continuation always runs. Event-log setup then waits on
                // _initPlantstructureReady as well.
                Task.Factory.StartNew(() => StartPlantStructureInit())
                    .ContinueWith((d) =>
                    {
                        // Only start EventLog init if we are a standalone instance and not in integration mode
                        if (!DRAVEVIO.Robotics.Paint.RobView.Properties.Settings.Default.IntegrationMode)
                            StartEventLogInit();
                    });
                // Discovery starts while the plant-structure task is still loading on another
                // thread.
                InitDiscovery();

                // A nonzero result from CoInitializeSecurity is only logged at debug level;
                // startup carries on.
                if (Program.hCoInitializeSecurity != 0)
                    Log.Msg(Log.Severity.Debug, PROD_ROBVIEW, "Failed to call CoInitializeSecurity() - ({0}). DCOM stuff like OPC may not work properly. Security limits might be set to strong on this PC.", Program.hCoInitializeSecurity);

                // Blocks until StartPlantStructureInit sets the event. The machine selector and
                // the plugins set up next both need _plantStructure.
                _initPlantstructureReady.WaitOne();

                SetupGlobalMachineSelector();

                InitPlugins();

                // Runs before Login, so an enabled UAS with no users is switched off instead of
                // showing a login screen nobody can pass.
                CheckUASUserCount();

                // This flag is set before Login, because Login may block on the login dialog.
                InitializeFinishedAndWaitingForUAS = true;
                Login();
                
                // If RobView is started from Web Service - and there is an PluginRunFunction in the call
                // the plugin which is requested in the PluginRunFunction will already be activated
                if (!CmdControlServiceProcess.WasRobViewStartedFromRemote())
                    ActivateStartupPlugin();

                // Clears the splash screen and marks the GUI ready only after login and plugin
                // activation have finished.
                InitCompleted();
            }
            catch (Exception e)
            {
                // Any exception in these steps is fatal and closes the application.
                FatalStartupError(e);
            }
        }

        private void StartCmdService()
        {
            // The command-control service starts only when configuration asks for it, and this
            // depends on _config already existing.
            if (_config.StartCmdControlService)
                CmdControlServiceProcess.StartService();
        }

        private void CheckUASUserCount()
        {
            // Disable the UAS if there are no defined users - otherwise nobody can login! 
            if (UASBase.Users.Count == 0 && UASBase.UASEnabled == true)
            {
                UASBase.UASEnabled = false;
                PluginAPI.Logger.Internal.LogDebugMessage(PROD_ROBVIEW, "UAS was disabled since there are no defined users");
                // The disabled state is saved, so the next start reads UAS as disabled.
                UASBase.SaveConfig();
            }
        }

        private void InitCompleted()
        {
            _mainForm.SetGUIReadyState(true);
            SplashScreen.SetProgressText("Startup completed");
            SplashScreen.FadeOut();
            // Called after the splash fade-out, so license warnings appear on the working screen.
            NotifyUserOnLicenseExpiry();

            _mainForm.StartupCompleted();
        }

        private void NotifyUserOnLicenseExpiry()
        {
            // Only trial licenses get a warning. EvaluationDaysLeft of 0 shows the expired text;
            // any other value up to 10 (for example 7) shows the expiring text with 7 filled in;
            // values above 10 show nothing.
            if (_license.IsTrial())
            {
                if (_license.EvaluationDaysLeft == 0)
                {
                    Operator.LogWarningMessage(true, "License", string.Format("{0} {1}", Translation.GetString("evalLicenseExpired"), Translation.GetString("howToGetPremium")));
                }
                else if (_license.EvaluationDaysLeft <= 10)
                {
                    Operator.LogWarningMessage(true, "License", string.Format("{0} {1}", string.Format(Translation.GetString("evalLicenseExpiring"), _license.EvaluationDaysLeft), Translation.GetString("howToGetPremium")));
                }
            }
        }

        /// <summary>
        /// The discovery object gets the configured version, is started, and its log messages are
        /// then forwarded to the Info log under "Discovery".
        /// </summary>
        private void InitDiscovery()
        {
            SplashScreen.SetProgressText("Initializing Discovery");
            _discovery = new Discovery.Discovery(DRAVEVIO.Robotics.Paint.RobView.Configuration.Config.Version);
            _discovery.Start();
            _discovery.OnNewLogMessage += new PluginAPI.Discovery.NewLogMessage(Discovery_OnNewLogMessage);
        }

        /// <summary>
        /// Casts to the concrete PlantStructureAccess.Selector to reach SelectorChangedEvent. An
        /// object of any other type throws InvalidCastException, which Initialize treats as fatal.
        /// </summary>
        private void SetupGlobalMachineSelector()
        {
            ((PlantStructureAccess.Selector)_plantStructure.Selector).SelectorChangedEvent += new PlantStructureAccess.SelectorChangedDelegate(RobView_SelectorChangedEvent);
            // GetMachineSelector may return null. In that case no selection events are hooked and
            // SelectedMachine stays null.
            _globalMachineSelector = _plantStructure.Selector.GetMachineSelector();
            if (_globalMachineSelector != null)
                _globalMachineSelector.SelectedChangedEvent += new EventHandler<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors.MachineSelectorEventArgs>(m_GlobalMachineSelector_SelectedMachineChangedEvent);
        }

        /// <summary>
        /// Called from Initialize and again after a successful login in Login.
        /// </summary>
        internal void ActivateStartupPlugin()
        {
            // Don't startup via StartupPlugin if operator logging forcibly shown on startup, (per customer request).
            if (_operatorLog.ForceShowOnStartup)
                return;

            // Looks up the configured startup plugin by name. When it is missing, a warning is
            // logged and "Home" is tried; if that is missing too, only a second warning is logged.
            RobViewPluginBase pluginApp = Plugins.FindPluginByName(DRAVEVIO.Robotics.Paint.RobView.Configuration.Config.StartupPluginName);
            if (pluginApp != null)
            {
                pluginApp.Activate(this, null);
            }
            else
            {
                Log.Msg(Log.Severity.Warning, "RobView 5", "Unable to activate StartupPlugin named: {0}", DRAVEVIO.Robotics.Paint.RobView.Configuration.Config.StartupPluginName);
                pluginApp = Plugins.FindPluginByName("Home");
                if (pluginApp != null)
                    pluginApp.Activate(this, null);
                else
                    Log.Msg(Log.Severity.Warning, "RobView 5", "Unable to activate default plugin (Home)");
            }
        }

        /// <summary>
        /// Each replica's OperationFailed is hooked when the factory creates it and unhooked when
        /// it is removed, so failures from live replicas reach RobViewReplica_OperationFailed.
        /// </summary>
        void RobViewReplicaFactory_ReplicaCreatedOrRemoved(object sender, ReplicaCreatedOrRemovedEventArgs e)
        {
            if (e.Created)
                e.RobViewReplica.OperationFailed += new EventHandler<OperationFailedEventArgs>(RobViewReplica_OperationFailed);
            else
                e.RobViewReplica.OperationFailed -= new EventHandler<OperationFailedEventArgs>(RobViewReplica_OperationFailed);
        }

        /// <summary>
        /// Flashes the red LED save icon briefly, writes an operator message naming the plugin,
        /// operation, path and replica, then lets the main form react.
        /// </summary>
        private void RobViewReplica_OperationFailed(object sender, OperationFailedEventArgs e)
        {
            if (_mainForm != null)
            {
                MainForm.theApp.SaveIconActivate(Robotics.Paint.RobView.PluginAPI.GUI.IconType.RedLED, TimeActive.Short, Flashing.Short);
                PluginAPI.Logger.Operator.LogInformationMessage(e.Replica.Name, string.Format("{0}: Replica operation '{1}' failed on '{2}' in '{3}'", e.CallingPlugin, e.ReplicaOperation.ToString(), e.Path, e.Replica.Name));
                _mainForm.CacheOperationFailed(e);
            }
        }

        /// <summary>
        /// Forwards commit-comment requests to the main form; with no form, the request is ignored.
        /// </summary>
        private void RobViewReplica_VersionControlAddCommitComment(object sender, VersionControlAddCommitCommentEventArgs e)
        {
            if (_mainForm != null)
                _mainForm.GitAddCommitComment(e);
        }

        System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                string[] assemParts = args.Name.Split(',');
                // Names ending in .resources or .XmlSerializers are not searched; returning null
                // lets the runtime's normal fallback handle them.
                if (!assemParts[0].EndsWith(".resources") && !assemParts[0].EndsWith(".XmlSerializers"))
                {
                    if (PluginLoader.FileInfo != null)
                    {
                        foreach (FileInfo file in PluginLoader.FileInfo)
                        {
                            // The file name without its extension must equal the simple name, so
                            // the first listed plugin file with that name is the one loaded.
                            if (Path.GetFileNameWithoutExtension(file.Name).Equals(assemParts[0], StringComparison.OrdinalIgnoreCase))
                            {
                                Log.Msg(Log.Severity.Debug, PROD_ROBVIEW, "Loaded assembly {0} from CurrentDomain_AssemblyResolve", assemParts[0]);
                                return System.Reflection.Assembly.LoadFile(file.FullName);
                            }
                        }
                    }
                    Log.Msg(Log.Severity.Debug, PROD_ROBVIEW, "Could not load assembly {0} from CurrentDomain_AssemblyResolve", assemParts[0]);
                }
                return null;
            }
            catch (Exception e)
            {
                // Exceptions are logged and null is returned, so the load fails normally instead
                // of throwing from inside the resolve handler.
                PluginAPI.Logger.Internal.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// Can be raised on any thread, so the selector is hidden by posting to the form's thread.
        /// The machine display and the selector menu are refreshed afterwards.
        /// </summary>
        private void m_GlobalMachineSelector_SelectedMachineChangedEvent(object sender, PluginAPI.PlantStructure.Selectors.MachineSelectorEventArgs e)
        {
            _mainForm.BeginInvokeCheckDisposed(new Action(() => { _mainForm.HideMachineSelector(); }));
            SetSelectorImageAndText();
            _mainForm.UpdateMachineSelectorMenu();

            if (e.Machine != null)
            {
                // Each handler is removed before it is added, so selecting the same machine again
                // leaves one subscription, not two.
                e.Machine.ConnectionChanged -= new PluginAPI.PlantStructure.ConnectionChangedDelegate(RobView_ConnectionChanged);
                e.Machine.ConnectionChanged += new PluginAPI.PlantStructure.ConnectionChangedDelegate(RobView_ConnectionChanged);
                e.Machine.IPSReadyStateChanged -= new PluginAPI.PlantStructure.IPSReadyStateChangedDelegate(Machine_IPSReadyStateChanged);
                e.Machine.IPSReadyStateChanged += new PluginAPI.PlantStructure.IPSReadyStateChangedDelegate(Machine_IPSReadyStateChanged);
            }
        }

        /// <summary>
        /// With a selected machine, shows its name, ID, image and menu colour. Otherwise it shows
        /// the translated no-machine text and clears the image. Exceptions are logged, not thrown,
        /// because this runs inside event handlers.
        /// </summary>
        private void SetSelectorImageAndText()
        {
            try
            {
                if (_globalMachineSelector != null && _globalMachineSelector.Selected != null)
                {
                    _mainForm.UpdateMachineName(_globalMachineSelector.Selected.Name, _globalMachineSelector.Selected.ID);
                    _mainForm.UpdateMachineSelectorImage(_globalMachineSelector.Selected.Image);
                    _mainForm.SetMenuBarMachineColor();
                    _mainForm.BeginInvokeCheckDisposed(new Action(() => { _mainForm.CheckHideMenu(); }));
                }
                else
                {
                    _mainForm.UpdateMachineName(Translation.GetString("PlantStructure.NoMachine"), "");
                    _mainForm.UpdateMachineSelectorImage(null);
                }
            }
            catch (Exception e)
            {
                PluginAPI.Logger.Internal.LogException(e);
            }
        }

        /// <summary>
        /// IPS readiness and connection changes both just redraw the machine name and image.
        /// </summary>
        void Machine_IPSReadyStateChanged(PluginAPI.PlantStructure.IMachine sender, PluginAPI.IPS.IIPS ips, bool ready)
        {
            SetSelectorImageAndText();
        }

        private void RobView_ConnectionChanged(PluginAPI.PlantStructure.IMachine sender, object content, bool connected)
        {
            SetSelectorImageAndText();
        }

        /// <summary>
        /// If the active plugin already has an entry, only its selector is replaced. Otherwise a
        /// new entry is keyed to the named plugin, or to the active plugin when the name is null or
        /// unknown.
        /// </summary>
        private void RobView_SelectorChangedEvent(DRAVEVIO.Robotics.Paint.RobView.DefaultSelectors.IBaseGUISelector guiSelector, string pluginName)
        {
            PluginAndSelector aPSel;
            lock (_selectors)
            {
                aPSel = _selectors[ActivePlugin];

                // Check if a selector is registered for the current plugin
                if (aPSel == null)
                {
                    // Try to use a plugin the selector is registered for
                    RobViewPluginBase pluginToUse = null;
                    if (pluginName != null)
                        pluginToUse = Plugins.FindPluginByName(pluginName);
                    // Use the current plugin
                    if (pluginToUse == null)
                        pluginToUse = ActivePlugin;

                    aPSel = new PluginAndSelector(pluginToUse, guiSelector);
                    _selectors.Add(aPSel);
                }
                else
                {
                    aPSel.Selector = guiSelector;
                }
            }

            // Runs outside the lock, so the GUI call does not hold _selectors.
            _mainForm.SelectorGUIShowSelector(guiSelector);
        }

        /// <summary>
        /// The event is set only after both scans succeed. On failure, FatalStartupError closes the
        /// application instead.
        /// </summary>
        private void StartScanningForPlugins()
        {
            try
            {
                SplashScreen.SetProgressText("Scanning for plugins");
                ScanForPlugins();
                ScanForUserPlugins();
                SplashScreen.SetProgressText("Finished scanning for plugins");
                _initScanningPluginsComplete.Set();
            }
            catch(Exception e)
            {
                FatalStartupError(e);
            }
        }

        /// <summary>
        /// Null until ScanForUserPlugins runs, which is also what the UserPlugins property returns
        /// before then.
        /// </summary>
        UserPlugins _userPlugins;
        private void ScanForUserPlugins()
        {
            _userPlugins = new UserPlugins(_mainForm);
        }

        /// <summary>
        /// Runs on a task. It first waits for plugin scanning, then loads UAS, then builds the
        /// plant structure from the chosen folder under PlantStructuresRoot.
        /// </summary>
        private void StartPlantStructureInit()
        {
            try
            {
                _initScanningPluginsComplete.WaitOne();

                InitUAS();

                SplashScreen.SetProgressText("Initializing the plantstructure");

                string plantstructurePath = _config.PlantStructuresRoot;

                // Let the user select the PStructure if needed
                if (_config.SelectPlantStructureAtStartup)
                {
                    // Invoke runs the dialog on the GUI thread and blocks this task until it
                    // finishes. The dialog is shown only when it offers more than one folder; with
                    // a single folder, that folder is used without asking. The choice is saved as
                    // CurrentPlantStructure.
                    _mainForm.Invoke(new MethodInvoker(() =>
                    {
                        PluginAPI.Logger.Internal.LogDebugMessage(PROD_ROBVIEW, "Waiting for user to select current PlantStructure");
                        SelectPlantStructureDialog dlg = new SelectPlantStructureDialog();
                        if (dlg.Count > 1)
                        {
                            Translation.TranslateGUI(null, dlg, null);
                            dlg.ShowDialog(_mainForm);
                        }
                        plantstructurePath = Path.Combine(plantstructurePath, dlg.PlantStructureFolder);
                        PluginAPI.Logger.Internal.LogDebugMessage(PROD_ROBVIEW, "User selected PlantStructure named: {0}", dlg.PlantStructureFolder);
                        _config.CurrentPlantStructure = dlg.PlantStructureFolder;
                        DRAVEVIO.Robotics.Paint.RobView.Configuration.Config.Save();
                    }));
                }
                else
                {
                    // Without selection at startup, the saved CurrentPlantStructure is appended to
                    // the root; for example, root "D:\PS" and "Line1" give "D:\PS\Line1".
                    plantstructurePath = Path.Combine(plantstructurePath, _config.CurrentPlantStructure);
                }

                _plantStructure = new PlantStructureAccess.PlantStructure(plantstructurePath);
                SetupPlantstructureEvents();
                SplashScreen.SetProgressText("Finished initializing PlantStructure");
                // Signals only after events are hooked, so waiters never see a plant structure
                // without its ElementRemoved handler.
                _initPlantstructureReady.Set();
            }
            catch (Exception e)
            {
                FatalStartupError(e);
            }
        }

        private void SetupPlantstructureEvents()
        {
            _plantStructure.ElementRemoved += new PluginAPI.PlantStructure.ElementChange(_plantStructure_ElementRemoved);
        }

        /// <summary>
        /// When the removed element is the currently selected machine, the global selection is
        /// cleared so it does not point at a removed element.
        /// </summary>
        private void _plantStructure_ElementRemoved(PluginAPI.PlantStructure.IElement element)
        {
            if (_globalMachineSelector != null)
                if (_globalMachineSelector.Selected == element)
                    _globalMachineSelector.SetSelected(null);
        }

        /// <summary>
        /// Called only from the continuation, and only when IntegrationMode is off. It waits for
        /// the plant structure before creating the event log.
        /// </summary>
        private void StartEventLogInit()
        {
            try
            {
                _initPlantstructureReady.WaitOne();

                SplashScreen.SetProgressText("Connecting to Elog events");
                _eventLog = new EventLog(_mainForm, this);
            }
            catch (Exception e)
            {
                FatalStartupError(e);
            }
        }

        /// <summary>
        /// Logs the exception, queues the error box onto the form's thread, then requests
        /// application exit.
        /// </summary>
        private static void FatalStartupError(Exception ex)
        {
            PluginAPI.Logger.Internal.LogException(ex);

            MainForm.theApp.BeginInvokeCheckDisposed(new Action(() =>
            {
                MessageBoxPopup.Show("RobView 5 - Startup Error", "RobView has thrown an exception and must be closed.\n\n" + ex.Message, ex.ToString(), GUILibrary.MessageBox.Button.OK, GUILibrary.MessageBox.Image.Error, "");
            }));
            PluginAPI.Logger.Internal.LogMessage(Severity.Info, PROD_ROBVIEW, "Forcing RobView ShutDown");
            Application.Exit();
        }

        #region IInternals Members

        public PluginAPI.Internals.IGUIInternal GUIInternal
        {
            get
            {
                return _mainForm._GUIAccess;
            }
        }

        public void LogUserChange(List<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.ChangeLog.ChangeLogEntry> entries)
        {
            _changeLog.LogUserChange(entries);
        }

        /// <summary>
        /// Drops the selector entry keyed to the closed plugin, under the same lock as other map
        /// access.
        /// </summary>
        public void RemovePluginAndSelectorForClosedPlugin(RobViewPluginBase plugin)
        {
            PluginAndSelector aPSel;
            lock (_selectors)
            {
                aPSel = _selectors[plugin];
                _selectors.Remove(aPSel);
            }
        }
        #endregion

        #region Private functions

        private void ScanForPlugins()
        {
            // Loads plugins, then warns when no robot controller types were registered.
            PluginLoader.FindPlugins();
            if (DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.PlantStructureFactory.RobotControllerTypes.Count == 0)
            {
                PluginAPI.Logger.Internal.LogMessage(PluginAPI.Severity.Warning, PROD_ROBVIEW, "No available robot controller DLLs was found. RobView may not operate properly");
            }
        }

        private void InstallInternalPlugins()
        {
            // OperatorLog and LogPage are created here and kept in fields, because other code
            // reads them directly (for example, ForceShowOnStartup). The remaining types are added
            // without an instance and flagged as internal.
            _logPage = new LogPage();
            _operatorLog = new OperatorLog();
            PluginLoader.AddPlugin(typeof(OperatorLog), _operatorLog);
            PluginLoader.AddPlugin(typeof(LogPage), _logPage);
            PluginLoader.AddPlugin(typeof(RobViewSettings), null).IsInternal = true;
            PluginLoader.AddPlugin(typeof(PlantStructureSetup), null).IsInternal = true;
            PluginLoader.AddPlugin(typeof(ReplicaStatus), null).IsInternal = true;
            PluginLoader.AddPlugin(typeof(DatabaseAdminForm), null).IsInternal = true;
        }

        /// <summary>
        /// For each plugin that is not Excluded, adds its quick-launch and status icons. It creates
        /// plugins marked CreateOnLoad and skips the menu when creation leaves no app. It adds the
        /// plugin to the menu only when it has a GroupCaption.
        /// </summary>
        private void InitPlugins()
        {
            SplashScreen.SetProgressText("Initializing plugins");

            SplashScreen.SetProgressText("Adding plugins...(total " + Plugins.Count.ToString() + ")");

            foreach (RobViewPluginBase pluginApp in Plugins)
            {
                if (!pluginApp.Excluded)
                {
                    // Create Plugin Shortcut Icons
                    if (pluginApp.PluginIcon != null)
                    {
                        pluginApp.SetQuickLaunchItem(GUI.AddQuickLaunchItem(pluginApp.PluginIcon.IconText, pluginApp.PluginIcon.ToolTipText, pluginApp.PluginIcon.IconImage, pluginApp.Name));
                    }

                    // Create Plugin Status Icons
                    if (pluginApp.PluginStatusIcon != null)
                    {
                        pluginApp.SetTopBarStatusIcon(GUI.AddTopBarStatusIcon(pluginApp.PluginStatusIcon.IconText, pluginApp.PluginStatusIcon.ToolTipText, pluginApp.PluginStatusIcon.IconImage, pluginApp.PluginStatusIcon.Index));
                    }

                    if (pluginApp.CreateOnLoad)
                    {
                        SplashScreen.SetProgressText("Creating plugin named: " + pluginApp.Name);
                        pluginApp.Create();
                        if (!pluginApp.HasApp)
                            continue;
                    }
                    if (!string.IsNullOrEmpty(pluginApp.GroupCaption))
                    {
                        SplashScreen.SetProgressText("Adding plugin named: " + pluginApp.Name);
                        _mainForm.AddPlugin(pluginApp);
                    }
                }
            }

            _mainForm.OrganizeMenuItems();
            // A failure while ordering top-bar icons or the quick menu is logged but does not stop
            // startup.
            try
            {
                _mainForm.OrganizeTopBarIcons();
                _mainForm.QuickMenuLoadOrder();
            }
            catch (Exception e)
            {
                PluginAPI.Logger.Internal.LogException(e);
            }

            SplashScreen.SetProgressText("Finished initializing plugins");
        }

        private void Discovery_OnNewLogMessage(string message)
        {
            Log.Msg(Log.Severity.Info, "Discovery", message);
        }

        internal List<RobViewControlType> RobViewControlTypes
        {
            get
            {
                return _lstRobViewControlTypes;
            }
        }

        /// <summary>
        /// The work runs on a pool thread, so the handler returns at once. It updates the user
        /// display and the Git user name ("No User" when nobody is logged in) and applies UAS
        /// visibility to quick-launch items.
        /// </summary>
        void UASBase_OnUserLoginChanged()
        {
            ThreadPool.QueueUserWorkItem(delegate(object obj)
            {
                UAS.User currentUser = _uacBase.GetCurrentUser();

                _mainForm.SetUserGUI(currentUser);

                Robotics.Paint.IO.FileSystem.Cache.Git.GitSettingsManager.UserName = PluginAPI.RobView.API.UAS.CurrentUser != null ? PluginAPI.RobView.API.UAS.CurrentUser.Name : "No User";

                // Check what user is logged in to determine allowed plugins
                UpdateStatusbarBasedOnUAS();

                // After a logout, the login screen is shown again unless it is already visible.
                // After a login, it is hidden on the form's thread.
                if (currentUser == null)
                {
                    if (!UASControl.IsLoginScreenVisible())
                        Login();
                }
                else
                {
                    MainForm.theApp.BeginInvokeCheckDisposed(new Action(() => { UASControl.HideLogin(); }));
                }
            });
        }

        /// <summary>
        /// Does nothing unless UAS is enabled. Dialogs are marshalled to the GUI thread with
        /// Invoke, while the caller waits for the result.
        /// </summary>
        internal void Login()
        {
            if (_uacBase.UASEnabled == true)
            {
                SplashScreen.FadeOut();
                UASControl.LoginResult result = UASControl.LoginResult.Nothing;

                // Already logged in?
                UAS.User currentUser = _uacBase.GetCurrentUser();
                if (currentUser != null)
                {
                    // Ask user logout
                    string msg = string.Format(Translation.GetString("'{0}' is already logged in.\nDo you want to logout ?", "'{0}' is already logged in.\nDo you want to logout ?"), currentUser.Name);
                    string caption = Translation.GetString("Logout", "Logout");
                    MainForm.theApp.Invoke(new MethodInvoker(() =>
                    {
                        MainForm.theApp.BringToFront();
                        if (System.Windows.Forms.MessageBox.Show(msg, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            _uacBase.Logout();

                        // Either answer to the logout question sets Canceled, so the login screen
                        // is not shown in the same call.
                        result = UASControl.LoginResult.Canceled;
                    }));
                }

                if (result != UASControl.LoginResult.Canceled)
                {
                    MainForm.theApp.Invoke(new MethodInvoker(() =>
                    {
                        MainForm.theApp.BringToFront();
                        result = UASControl.ShowLogin();
                    }));
                    // Only a successful login with a current user switches the language and
                    // activates the startup plugin.
                    if (result == UASControl.LoginResult.LoggedIn)
                    {
                        // Logged in..
                        currentUser = UASBase.GetCurrentUser();
                        if (currentUser != null)
                        {
                            Translation.CurrentLanguage = currentUser.Language;
                            ActivateStartupPlugin();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The login-change handler is attached before LoadConfig reads the UAS settings.
        /// </summary>
        private void InitUAS()
        {
            SplashScreen.SetProgressText("Initializing UAS");

            _uacBase.OnUserLoginChanged += new PluginAPI.UAS.UserLoginChanged(UASBase_OnUserLoginChanged);

            _uacBase.LoadConfig();

            // Add a custom "secret" user
            string fileName = Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName;
            // Builds the image path from the directory of the executing module plus
            // Resources\Bitmap\Users\UserSecret48.gif.
            fileName = Path.GetDirectoryName(fileName) + @"\Resources\Bitmap\Users\UserSecret48.gif";
            _uacBase.SetHiddenUser("hidden", "hidden", fileName);
        }

        /// <summary>
        /// Updates the statusbar in RobView5's main display based upon the currently logged in user
        /// </summary>
        void UpdateStatusbarBasedOnUAS()
        {
            // Loop through each plugin in plugins.cs
            foreach (RobViewPluginBase pluginApp in _plugins.GetPluginApps())
            {
                // Check if the plugin is a toolbar item
                if (pluginApp.QuickLaunchItem != null)
                {
                    // A plugin's quick-launch item is visible exactly when HiddenByUAS is false;
                    // plugins without an item are skipped.
                    if (pluginApp.HiddenByUAS)
                        pluginApp.QuickLaunchItem.Visible = false;
                    else
                    {
                        pluginApp.QuickLaunchItem.Visible = true;
                    }
                }
            }
        }

        private void EnsureCodeOnGUIThread()
        {
            if (Thread.CurrentThread.Name != "GUI Thread")
                throw new InvalidOperationException("This code must execute on the main GUI thread");
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes plugins first, then discovery, configuration and plant structure, then unhooks
        /// the replica events. Null checks cover objects that startup never created.
        /// </summary>
        public void Dispose()
        {
            foreach (RobViewPluginBase pluginApp in Plugins)
            {
                pluginApp.Dispose();
            }

            if (_discovery != null)
                _discovery.Dispose();

            if (_config != null)
                _config.Dispose();

            if (_plantStructure != null)
                _plantStructure.Dispose();

            DisposeGlobalReplicaEvents();
        }
        #endregion

        /// <summary>
        /// Returns true if the current Windows user is a Windows Administrator
        /// </summary>
        /// <returns></returns>
        public bool IsWindowsAdmin()
        {
            // Checks the role membership of the current process token. Under UAC, a non-elevated
            // administrator process returns false.
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Returns null until plugin scanning has created the user plugins.
        /// </summary>
        public IUserPlugins UserPlugins
        {
            get { return _userPlugins; }
        }


        /// <summary>
        /// Posts the action to the main form's thread through BeginInvokeCheckDisposed and returns
        /// without waiting for it.
        /// </summary>
        public void BeginInvoke(Action action)
        {
            _mainForm.BeginInvokeCheckDisposed(action);
        }

    }
}
