using System;
using System.Drawing;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.IO.Packaging;
using System.Threading;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Custom;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;

using DRAVEVIO.Robotics.Paint.RobView.Configuration;
using DRAVEVIO.Robotics.Paint.RobView.PluginManagement;
using DRAVEVIO.Robotics.Paint.Logging;

namespace DRAVEVIO.Robotics.Paint.RobView
{
    /// <summary>
    /// RobViewPluginBase
    /// </summary>
    public class RobViewPluginBase : IPlugin, IDisposable
    {
        /// <summary>
        /// The menu changed
        /// </summary>
        internal event EventHandler MenuChanged;


        #region private members
        /// <summary>
        /// The group caption
        /// </summary>
        protected string _groupCaption = "";
        /// <summary>
        /// The type
        /// </summary>
        protected Type _type;
        /// <summary>
        /// The plugin base
        /// </summary>
        protected PluginBase _pluginBase;
        /// <summary>
        /// The group name
        /// </summary>
        protected string _groupName = "";
        /// <summary>
        /// The plugin name
        /// </summary>
        protected string _pluginName;
        /// <summary>
        /// The application caption
        /// </summary>
        protected string _appCaption = "";
        /// <summary>
        /// The image
        /// </summary>
        protected Image _image;
        /// <summary>
        /// The group image
        /// </summary>
        protected Image _groupImage;
        /// <summary>
        /// The path
        /// </summary>
        protected string _path = "";
        /// <summary>
        /// The vendor
        /// </summary>
        protected string _vendor = "";
        /// <summary>
        /// The version
        /// </summary>
        protected string _version = "";
        /// <summary>
        /// The has application
        /// </summary>
        protected bool _hasApp;
        /// <summary>
        /// The loaded
        /// </summary>
        protected bool _loaded;
        /// <summary>
        /// The initialized
        /// </summary>
        protected bool _initialized;
        /// <summary>
        /// The create on load
        /// </summary>
        protected bool _createOnLoad;
        /// <summary>
        /// The creation data
        /// </summary>
        protected CreationData _creationData;
        /// <summary>
        /// The excluded
        /// </summary>
        protected bool _excluded = false;
        /// <summary>
        /// The timestamp loaded
        /// </summary>
        protected DateTime _timestampLoaded = DateTime.Now;
        /// <summary>
        /// The timestamp activated
        /// </summary>
        protected DateTime _timestampActivated = DateTime.Now;
        /// <summary>
        /// The is internal
        /// </summary>
        protected bool _isInternal = false;

        /// <summary>
        /// The show timer
        /// </summary>
        protected System.Threading.Timer _showTimer;
        /// <summary>
        /// The menu
        /// </summary>
        protected ToolStrip _menu;
        /// <summary>
        /// The tab page
        /// </summary>
        private Control _tabPage;
        /// <summary>
        /// The activation sender
        /// </summary>
        internal object _activationSender;
        /// <summary>
        /// The activation data
        /// </summary>
        internal ActivationData _activationData;
        /// <summary>
        /// The is active
        /// </summary>
        protected bool _active;
        /// <summary>
        /// The plugin icon
        /// </summary>
        private PluginIconInfo _pluginIcon;
        /// <summary>
        /// The plugin status icon
        /// </summary>
        private PluginStatusIconInfo _pluginStatusIcon;

        /// <summary>
        /// The active minutes
        /// </summary>
        protected double _activeMinutes;
        /// <summary>
        /// The quick launch item
        /// </summary>
        protected IQuickLaunchItem _quickLaunchItem;
        /// <summary>
        /// The top bar status icon
        /// </summary>
        protected ITopBarStatusIcon _topBarStatusIcon;
        #endregion
        
        /// <summary>
        /// Initializes a new instance of the <see cref="RobViewPluginBase"/> class.
        /// </summary>
        public RobViewPluginBase()
        {
            Logger.Internal.LogDebugMessage("RobViewPluginBase", "Constructor finished on " + this.Name);

            // This runs before any derived constructor has set _pluginName. RobViewPlugin calls it
            // again once the name is known.
            UpdateExcludedInfo();
        }

        /// <summary>
        /// Updates the excluded information.
        /// </summary>
        protected void UpdateExcludedInfo()
        {
            // With no exclude list, _excluded keeps its current value.
            if (Config.PluginExcludeList != null)
            {
                this._excluded = Config.PluginExcludeList.Contains(this.Name);
                if (this._excluded)
                {
                    Logger.Internal.LogDebugMessage(this.Name, "Plugin is excluded");
                }
            }            
        }

        /// <summary>
        /// Gets the timestamp loaded.
        /// </summary>
        /// <value>
        /// The timestamp loaded.
        /// </value>
        internal DateTime TimestampLoaded
        {
            get { return this._timestampLoaded; }
        }

        /// <summary>
        /// Gets the active minutes.
        /// </summary>
        /// <value>
        /// The active minutes.
        /// </value>
        internal double ActiveMinutes
        {
            get
            {
                // Reading brings the total up to date while the plugin is active, so the value
                // includes the running interval.
                this.UpdateActiveMinutes();

                return this._activeMinutes;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is internal.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is internal; otherwise, <c>false</c>.
        /// </value>
        internal bool IsInternal
        {
            get { return this._isInternal; }
            set { this._isInternal = value; }
        }

        /// <summary>
        /// Gets a value indicating whether [excluded].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [excluded]; otherwise, <c>false</c>.
        /// </value>
        public bool Excluded
        {
            get { return this._excluded; }
            internal set { _excluded = value; }
        }

        /// <summary>
        /// Gets a value indicating whether [hidden by uas].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [hidden by uas]; otherwise, <c>false</c>.
        /// </value>
        public virtual bool HiddenByUAS
        {
            get
            {
                // Asked on every read, so access-level changes take effect without reloading the
                // plugin.
                return PluginAPI.RobView.API.UAS.GetAccessLevel(this.Name, "ShowPlugin") == AccessLevel.NoAccess;
            }
        }

        /// <summary>
        /// Gets the plugin icon.
        /// </summary>
        /// <value>
        /// The plugin icon.
        /// </value>
        internal PluginIconInfo PluginIcon
        {
            get { return this._pluginIcon; }
        }

        /// <summary>
        /// Gets the plugin status icon.
        /// </summary>
        /// <value>
        /// The plugin status icon.
        /// </value>
        internal PluginStatusIconInfo PluginStatusIcon
        {
            get { return this._pluginStatusIcon; }
        }

        /// <summary>
        /// Gets or sets the application caption.
        /// </summary>
        /// <value>
        /// The application caption.
        /// </value>
        internal string AppCaption
        {
            get { return _appCaption; }
            set
            {
                _appCaption = value;

                // BeginInvoke needs a window handle, so the page text is updated only once the
                // handle exists. The lambda reads the field when it runs, so the latest caption
                // wins.
                if (_tabPage != null && _tabPage.IsHandleCreated)
                {
                    _tabPage.BeginInvoke(new MethodInvoker(
                        () =>
                        {
                            _tabPage.Text = _appCaption;
                        }));
                }
            }
        }

        /// <summary>
        /// Gets or sets the group caption.
        /// </summary>
        /// <value>
        /// The group caption.
        /// </value>
        internal string GroupCaption
        {
            get { return _groupCaption; }
            set { _groupCaption = value; }
        }

        /// <summary>
        /// Gets the path.
        /// </summary>
        /// <value>
        /// The path.
        /// </value>
        internal string Path
        {
            get { return _path; }
        }

        /// <summary>
        /// Gets the vendor.
        /// </summary>
        /// <value>
        /// The vendor.
        /// </value>
        internal string Vendor
        {
            get { return _vendor; }
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        internal string Version
        {
            get { 
                // The version is computed once from the file version of the plugin's module, or is
                // "1.0" when there is no path. FileVersionInfo.FileVersion can be null, in which
                // case the lookup repeats on the next read.
                if (string.IsNullOrEmpty(_version))
                {
                    if(string.IsNullOrWhiteSpace(_path))
                    {
                        _version = "1.0";
                    }
                    else
                    {
                        FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(_path);
                        _version = fileVersion.FileVersion;
                    }                
                }
                return _version;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has application.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has application; otherwise, <c>false</c>.
        /// </value>
        internal bool HasApp
        {
            get { return _hasApp; }
        }

        /// <summary>
        /// Gets or sets the plugin base.
        /// </summary>
        /// <value>
        /// The plugin base.
        /// </value>
        internal PluginBase PluginBase
        {
            get { return this._pluginBase; }
            set { this._pluginBase = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="RobViewPluginBase"/> is loaded.
        /// </summary>
        /// <value>
        ///   <c>true</c> if loaded; otherwise, <c>false</c>.
        /// </value>
        internal bool Loaded
        {
            get { return _loaded; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="RobViewPluginBase"/> is initialized.
        /// </summary>
        /// <value>
        ///   <c>true</c> if initialized; otherwise, <c>false</c>.
        /// </value>
        internal bool Initialized
        {
            get { return _initialized; }
            set { _initialized = value; }
        }

        /// <summary>
        /// Gets a value indicating whether [create on load].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [create on load]; otherwise, <c>false</c>.
        /// </value>
        internal bool CreateOnLoad
        {
            get { return _createOnLoad; }
        }

        /// <summary>
        /// Gets the creation data.
        /// </summary>
        /// <value>
        /// The creation data.
        /// </value>
        internal CreationData CreationData
        {
            get { return _creationData; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="RobViewPluginBase"/> is invisible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if invisible; otherwise, <c>false</c>.
        /// </value>
        internal bool Invisible
        {
            get { return _creationData.HasFlag(CreationData.Invisible); }
        }

        /// <summary>
        /// Gets a value indicating whether [force create group].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [force create group]; otherwise, <c>false</c>.
        /// </value>
        internal bool ForceCreateGroup
        {
            get { return _creationData.HasFlag(CreationData.ForceCreateGroup); }
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public Type AppType
        {
            get { return _type; }
        }

        /// <summary>
        /// Gets the plug-in name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public virtual string Name
        {
            get { return _pluginName; }
        }

        /// <summary>
        /// Gets the name of the group.
        /// </summary>
        /// <value>
        /// The name of the group.
        /// </value>
        public virtual string GroupName
        {
            get { return _groupName; }
        }

        /// <summary>
        /// Gets or sets the menu.
        /// </summary>
        /// <value>
        /// The menu.
        /// </value>
        public ToolStrip Menu
        {
            get
            {
                // Without an instance there is no menu to show, even if _menu still holds one.
                if (PluginBase == null)
                    return null;
                return this._menu;
            }
            set
            {
                _menu = value;

                // Raised on every assignment, including null and an unchanged value.
                if (this.MenuChanged != null)
                    this.MenuChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Gets or sets the plugin image.
        /// </summary>
        /// <value>
        /// The image.
        /// </value>
        public Image Image
        {
            get { return this._image; }
            set { this._image = value; }
        }

        /// <summary>
        /// Gets or sets the group image.
        /// </summary>
        /// <value>
        /// The group image.
        /// </value>
        public Image GroupImage
        {
            get { return this._groupImage; }
            set { this._groupImage = value; }
        }

        /// <summary>
        /// Gets the quick launch item.
        /// </summary>
        /// <value>
        /// The quick launch item.
        /// </value>
        public IQuickLaunchItem QuickLaunchItem
        {
            get { return _quickLaunchItem; }
        }

        /// <summary>
        /// Gets the top bar status icon.
        /// </summary>
        /// <value>
        /// The top bar status icon.
        /// </value>
        public ITopBarStatusIcon TopBarStatusIcon
        {
            get { return _topBarStatusIcon; }
        }

        /// <summary>
        /// If this value is true the plugin will not be closed but rather becoming inactive. 
        /// </summary>
        /// <value>
        ///   <c>true</c> if [keep alive]; otherwise, <c>false</c>.
        /// </value>
        public bool KeepAlive { get; set; }

        /// <summary>
        /// Inits this instance.
        /// </summary>
        private void Init()
        {
            // Skipped when there is no instance, when it is already initialized, or while it is
            // initializing. Plugin is assigned before InitPlugin so the back-reference exists
            // during initialization.
            if (PluginBase != null && !Initialized && !PluginBase.IsInitializing)
            {
                PluginBase.Plugin = this;
                PluginBase.InitPlugin();
                Initialized = true;
                if (Invisible)
                {
                    Log.Msg(Log.Severity.Debug, "RobView", "Invisible plugin named '{0}' has been initialized", Name);
                }
            }
        }

        /// <summary>
        /// Hides this instance.
        /// </summary>
        internal void Hide()
        {
            Logger.Internal.LogDebugMessage("RobViewPluginBase", "Hide called on " + this.Name);

            // this shouldn't do a close because the plugin would not
            // be visible any more.
            if (PluginBase != null)
                PluginBase.Hide();
        }

        /// <summary>
        /// Updates the active minutes.
        /// </summary>
        private void UpdateActiveMinutes()
        {
            if (this._active)
            {
                // This folds the interval since the last check into the total and restarts the
                // interval. Example: if the plugin was activated 2.5 minutes ago, a read adds 2.5;
                // a read one minute later adds 1.0, for a total of 3.5.
                this._activeMinutes += DateTime.Now.Subtract(this._timestampActivated).TotalMinutes;
                this._timestampActivated = DateTime.Now;
            }
        }

        /// <summary>
        /// Closes the or hide.
        /// </summary>
        public void CloseOrHide()
        {
            if (PluginBase != null)
            {
                Logger.Internal.LogDebugMessage("RobViewPluginBase", "CloseOrHide called on " + this.Name);

                // Either the KeepAlive property or the KeepAlive creation flag keeps the instance.
                // It is only hidden, stays Initialized, and the next Show reuses it.
                if (KeepAlive || _creationData.HasFlag(CreationData.NeverDestroy))
                {
                    Hide();
                }
                else
                {
                    // If Close leaves the instance undisposed, the method returns here with the
                    // instance, menu, tab page and Initialized flag all kept, so a close the
                    // plugin refuses leaves it fully in place.
                    PluginBase.Close();

                    // if close wasn't successful, the type
                    // will not be set to null
                    if (!PluginBase.IsDisposed)
                        return;

                    // These are reset so the next Create builds a fresh instance through
                    // Activator.CreateInstance and Init runs again.
                    _loaded = false;
                    PluginBase = null;
                    _menu = null;
                    MainForm.theRobView.ActivePlugin = null;
                    Initialized = false;

                    // remove any custom selector pages associated with
                    // this instance
                    MainForm.theRobView.RemovePluginAndSelectorForClosedPlugin(this);
                }

                // This is reached after a hide or a successful close. The page is disposed in both
                // cases, and Show builds a new one next time.
                if (_tabPage != null)
                {
                    MainForm.theApp.RemovePlugin(_tabPage);
                    _tabPage.Dispose();
                    _tabPage = null;
                }
            }
        }

        /// <summary>
        /// Creates this instance.
        /// </summary>
        internal void Create()
        {
            try
            {
                // Invoke, not BeginInvoke, so the caller continues only after the instance exists.
                // Activate relies on this when it calls Show right afterwards.
                if (MainForm.theApp.InvokeRequired)
                {
                    MainForm.theApp.Invoke(new MethodInvoker(Create));
                    return;
                }

                // An instance that is already set is reused, such as one passed in for an internal
                // plugin or one kept alive by CloseOrHide.
                if (PluginBase == null)
                {
                    PluginBase = (PluginBase)Activator.CreateInstance(AppType);

                    Logger.Internal.LogDebugMessage("RobViewPluginBase", "Plugin " + this.Name + " created");
                } 

                Init();

                // AfterInit runs on every Create, even when Init was skipped because the instance
                // was already initialized.
                AfterInit();
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed. PluginBase may stay null, and Show(object)
                // then returns without doing anything.
                Logger.Internal.LogException(e);
                Log.Msg(Log.Severity.Error, "RobView5", "Failed to create plugin named {0}", AppCaption);
            }
        }

        /// <summary>
        /// Afters the initialize.
        /// </summary>
        protected virtual void AfterInit() { }

        /// <summary>
        /// Shows the specified state.
        /// </summary>
        /// <param name="state">The state.</param>
        internal void Show(object state)
        {
            try
            {
                // Nothing is done before Create has produced an instance. A visible plugin is
                // shown again only while activation data is pending, and Show() clears that data
                // after passing it on, so repeated calls return here.
                if (PluginBase == null || (PluginBase.Visible && _activationData == null))
                    return;

                // While the instance is still initializing, retry on a one-shot timer. It is due
                // in 300 ms with period Timeout.Infinite, so it fires once. The callback runs on a
                // thread pool thread, which is why the private Show marshals to the plugin's
                // thread.
                if (PluginBase.IsInitializing)
                {
                    // show the plugin in 300 ms again
                    _showTimer = new System.Threading.Timer(Show, null, 300, Timeout.Infinite);
                }
                else
                {
                    // Initialization has finished, so a pending retry timer is dropped before
                    // showing.
                    if (_showTimer != null)
                    {
                        _showTimer.Dispose();
                        _showTimer = null;
                    }
                    Show();
                }
            }
            catch (Exception e)
            {
                Log.Msg(Log.Severity.Error, Name, "Exception was thrown when displaying the plugin named {0} - {1}", Name, e.Message);
            }
        }

        /// <summary>
        /// Shows this instance.
        /// </summary>
        private void Show()
        {
            // Invisible plugins are created and initialized but never get a tab page.
            if (Invisible)
            {
                Log.Msg(Log.Severity.Debug, "RobView", "Plugin named '{0}' is invisible", Name);
                return;
            }
            // Show(object) can run on a timer thread, but the page work must run on the plugin's
            // own thread.
            if (PluginBase.InvokeRequired)
            {
                PluginBase.BeginInvoke(new MethodInvoker(Show));
                return;
            }

            Logger.Internal.LogDebugMessage("RobViewPluginBase", "Show called on " + this.Name);

            // see if there is already an associated tabpage. 
            if (_tabPage == null)
            {
                // create this instance's tabpage and associate it with this instance
                if (Properties.Settings.Default.IntegrationMode)
                {
                    // The page is built once and kept until CloseOrHide disposes it. Its type
                    // depends on the IntegrationMode setting.
                    this._tabPage = new PluginPageIntegration(this);
                    
                }
                else
                {
                    this._tabPage = new PluginPage(this);
                }
            }

            if (!MainForm.theApp.IsPluginVisible(_tabPage))
            {
                MainForm.theApp.AddPlugin(_tabPage);
            }

            // When the page is not the selected one, this call only adds or selects it. The
            // activation steps in the else branch run only on a call where the page is already
            // selected.
            if (!Object.ReferenceEquals(MainForm.theApp.SelectedPlugin, _tabPage))
            {
                MainForm.theApp.SelectPlugin(_tabPage);
            }
            else
            {
                MainForm.theRobView.Plugins.CurrentActivePlugin = this;
                PluginBase.ActivatePlugin(_activationSender, this._activationData);

                if (this._tabPage != null)
                {
                    PluginBase.Show();

                    PluginBase.BringToFront();

                    // Only the first successful show sets _loaded and TimestampLoaded; later shows
                    // keep the original time.
                    if (!this._loaded)
                    {
                        this._loaded = true;
                        this._timestampLoaded = DateTime.Now;
                    }
                }

                MainForm.theRobView.ActivePlugin = this;
                // Cleared after being passed to the plugin, so the same data reaches
                // ActivatePlugin only once.
                this._activationData = null;

                // Starts a new measuring interval for ActiveMinutes.
                this._timestampActivated = DateTime.Now;
                this._active = true;
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            if (this.PluginBase != null)
            {
                this.PluginBase.Dispose();
            }
        }

        /// <summary>
        /// Deactivates this instance.
        /// </summary>
        internal void Deactivate()
        {
            // PluginBase must not be null here. The open interval is added before _active is
            // cleared; in the other order UpdateActiveMinutes would skip it and that time would be
            // lost.
            this.PluginBase.DeactivatePlugin();

            this.UpdateActiveMinutes();
            this._active = false;
        }

        /// <summary>
        /// Activate the plugin, which means the plugin will open a dialog or be placed on the desktop if it is a docking plugin
        /// </summary>
        /// <param name="sender">Sender of the activation</param>
        /// <param name="activationData">Information to the plugin about why the activation was invoked</param>
        public void Activate(object sender, ActivationData activationData)
        {
            try
            {
                // Excluded plugins are never created or shown; the call only logs a warning.
                if (_excluded)
                {
                    Logger.Internal.LogWarningMessage(this.Name, "Activate plugin was prevented since it is excluded");
                    return;
                }

                // Stored before Create and Show because Show reads them to decide whether to
                // activate and then passes them to the plugin.
                this._activationData = activationData;
                this._activationSender = sender;

                Logger.Internal.LogDebugMessage("RobViewPluginBase", "Plugin named " + this.Name +
                    " was activated by " + (sender == null ? "N/A" : sender.ToString()));

                MainForm.theRobView.ActivePlugin = this;

                Create();
                Show(null);
            }
            catch (Exception e)
            {
                Log.Msg(Log.Severity.Error, Name, "Failed to activate plugin named {0} - {1}", Name, e.Message);
            }
        }

        /// <summary>
        /// Obtains the service.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public object GetService<T>()
        {
            // Returns the plugin instance itself when it is of type T, and null before Create or
            // after a close.
            if ((null != _pluginBase) && (typeof(T).IsAssignableFrom(_pluginBase.GetType())))
            {
                return _pluginBase;
            }
            return null;
        }

        /// <summary>
        /// Sets the quick launch item.
        /// </summary>
        /// <param name="quickLaunchItem">The quick launch item.</param>
        internal void SetQuickLaunchItem(IQuickLaunchItem quickLaunchItem)
        {
            this._quickLaunchItem = quickLaunchItem;
        }

        /// <summary>
        /// Sets the top bar status icon.
        /// </summary>
        /// <param name="topBarStatusIcon">The top bar status icon.</param>
        internal void SetTopBarStatusIcon(ITopBarStatusIcon topBarStatusIcon)
        {
            this._topBarStatusIcon = topBarStatusIcon;
        }

        /// <summary>
        /// Sets the plugin icon.
        /// </summary>
        /// <param name="pluginIconInfo">The plugin icon information.</param>
        internal void SetPluginIcon(PluginIconInfo pluginIconInfo)
        {
            this._pluginIcon = pluginIconInfo;
        }

        /// <summary>
        /// Sets the plugin status icon.
        /// </summary>
        /// <param name="pluginStatusIconInfo">The plugin status icon information.</param>
        internal void SetPluginStatusIcon(PluginStatusIconInfo pluginStatusIconInfo)
        {
            this._pluginStatusIcon = pluginStatusIconInfo;
        }
    }
}
