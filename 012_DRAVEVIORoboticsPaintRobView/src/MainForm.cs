/*
 * Hosts the RobView main window. It builds the WinForms and WPF-hosted bars and menus, starts the
 * RobView core with itself as owner, and puts plugin pages, navigation history, user status, save
 * status and machine selection on screen. A static theApp points to the form, and most members
 * that other threads call post their work to the UI thread with BeginInvoke. When the
 * IntegrationMode setting is on, the bars and menus are never built, the form is borderless and
 * off the taskbar, and most methods return at once; plugins then replace one another as plain
 * child controls instead of tab pages. A one-second clock timer drives idle auto-logout and memory
 * logging, and the bottom quick menu and machine selector take turns with the menu bar through
 * mouse and visibility events.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using DRAVEVIO.Robotics.Paint.RobView.GUI;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary;
using DRAVEVIO.Robotics.Paint.RobView.Menu.Main;
using DRAVEVIO.Robotics.Paint.RobView.OutlookBar;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.Selector;
using DRAVEVIO.Robotics.Paint.RobView.DefaultSelectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Navigation;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using DRAVEVIO.Robotics.Paint.RobView.Replica;
using DRAVEVIO.Robotics.Paint.RobView.UAS;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;
using DRAVEVIO.Robotics.Paint.RobView.Configuration;
using System.Reflection;
using DRAVEVIO.Robotics.Paint.RobView.Menu.MenuBars;
using DRAVEVIO.Robotics.Paint.RobView.Properties;
using DRAVEVIO.Robotics.Paint.RobView.Replica;
using DRAVEVIO.Robotics.Paint.RobView.UAS;
using DRAVEVIO.Robotics.Paint.RobView.UAS.GUI;
using System.Windows.Forms.Integration;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git;

namespace DRAVEVIO.Robotics.Paint.RobView
{
	/// <summary>
	/// This is the main container for all RobView functionality
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		//<!-- static refrences -->
		internal static MainForm theApp = null;
		/// <summary>
		/// Both statics are set in the constructor: theApp first of all, and theRobView only after
		/// InitGUI has run, so code reached during InitGUI can use theApp but not theRobView.
		/// </summary>
		internal static RobView theRobView = null;

        /// <summary>
        /// FindWindow returns the handle of a top-level window by class and title; FullScreenMode
        /// uses it with ShowWindow to hide and show the Windows taskbar.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        private static extern int FindWindow(string className, string windowText);
        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern int ShowWindow(int hwnd, int command);

		/// <summary>
		/// Win32 ShowWindow commands passed by FullScreenMode.
		/// </summary>
		const int SW_HIDE = 0;
		const int SW_SHOW = 1;

        /// <summary>
        /// Layout of the Win32 LASTINPUTINFO record: cbSize must hold the record size before the
        /// call, and dwTime receives the tick count of the last keyboard or mouse input.
        /// </summary>
        internal struct LASTINPUTINFO
        {
            public uint cbSize;
            public uint dwTime;
        }
        [DllImport("user32.dll", SetLastError = false)]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);
        private System.Drawing.Image[] _lstRobViewModeImages= new System.Drawing.Image[2];

        /// <summary>
        /// Created at the end of the constructor in both modes and disposed in Dispose.
        /// </summary>
        private ReplicaChangeLog _replicaChangeLog;

		/// <summary>
		/// Created in InitGUI in both modes, after the form layout is set up.
		/// </summary>
		internal GUIAccess _GUIAccess = null;

        internal ProgressControl progressControl1;

        /// <summary>
        /// Each WPF bar or menu sits in its own ElementHost. This form moves, shows and stacks the
        /// hosts, not the WPF controls, and mirrors the WPF visibility events onto them.
        /// </summary>
        private System.Windows.Forms.Integration.ElementHost elementHostTopBar;
        private TopBar topBar;
        private System.Windows.Forms.Integration.ElementHost elementHostMenuBar;
        private MenuBar menuBar;
        private System.Windows.Forms.Integration.ElementHost elementHostMachineSelector;
        private MachineSelectorMenu machineSelectorMenu;
        private System.Windows.Forms.Integration.ElementHost elementHostQuickMenu;
        private QuickLaunchMenu quickMenu;
        private System.Windows.Forms.Integration.ElementHost elementHostTopBarPopup;



        /// <summary>
        /// The container that holds all plugins
        /// </summary>
        private TabControl _workAreaTab;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The control which displays the applications that can be launched
		/// </summary>
		internal OutlookBar.OutlookBar _startMenu = null;

		/// <summary>
		/// Machine selector
		/// </summary>
		private SelectorControl _machineSelectorControl = null;
		/// <summary>
		/// Wraps the selector popup control; SelectorGUIShowSelector shows selectors through it.
		/// </summary>
		private SelectorGUI _machineSelectorGUI;

        /// <summary>
        /// ID of the machine now named in the menus, set by UpdateMachineName and compared when a
        /// plant structure element is removed.
        /// </summary>
        private string _currentMachineID;

        /// <summary>
        /// Image list for the work area tab pages
        /// </summary>
        private ImageList _lstWorkAreaTabImages;

        /// <summary>
        /// Window size and location saved on entering full screen and restored on leaving. They are
        /// static, so every MainForm instance shares them, and a zero size means nothing has been
        /// saved yet.
        /// </summary>
        private static System.Drawing.Size _oldWindowSize;
        private static System.Drawing.Point _oldWindowLocation;

        /// <summary>
        /// These System.Timers timers raise Elapsed on thread-pool threads, not the UI thread.
        /// _saveTimer turns the save icon off one second after saving ends, _clockTimer ticks each
        /// second for auto-logout and memory logging, and _autoHideBackupTimer checks 300 ms after
        /// a menu is shown whether it should hide.
        /// </summary>
        private System.Timers.Timer _saveTimer;
        private string _titleText;
        private System.Timers.Timer _clockTimer;
        private System.Timers.Timer _autoHideBackupTimer;

        /// <summary>
        /// Back and forward history of plugin activations; its NavigationPerformed handler
        /// reactivates a plugin and refreshes the top bar arrows.
        /// </summary>
        private NavigationHistory<NavigationData> m_NavigationHistory = new NavigationHistory<NavigationData>();
        
        /// <summary>
        /// True while the start menu popup is shown. Only ShowStartMenu changes it, and while it is
        /// set the bottom menus are not hidden.
        /// </summary>
        private bool _startMenuVisible;

        private delegate void AddPluginDelegate(RobViewPluginBase app);

       
        /// <summary>
        /// Created only outside integration mode, so the code that uses them either checks for null
        /// or returns early in that mode.
        /// </summary>
        private ITopBarStatusIcon _uasStatusIcon;
        private ITopBarStatusIcon _saveIcon;

        /// <summary>
        /// Counts clock ticks, one per second, to space out memory logging.
        /// </summary>
        private int _secCounter;
        /// <summary>
        /// In integration mode, the one plugin control hosted directly on the form; each AddPlugin
        /// call replaces it.
        /// </summary>
        private System.Windows.Forms.Control _integrationControl;
        #region Public methods

        /// <summary>
        /// Delegates used to re-enter a method on the UI thread through BeginInvoke.
        /// </summary>
        private delegate void AddControlDelegate(Control control, bool value);
        private delegate void SetControlVisibleDelegate(Control control, bool value);
        private delegate void InvokeMethodDelegate();

        #endregion

        #region Construction and destruction 

        /// <summary>
        /// Create a new main form and startup everything
        /// </summary>
        public MainForm()
        {
            // Reading Handle creates the window handle. BeginInvoke needs that handle, and it is
            // called by SetGUIReadyState during InitGUI and by the error popup below.
            theApp = this;
            while (!IsHandleCreated)
            {
                var h = Handle;
            }  
            #region Exception handling

            try
            {
                #endregion

                //<!-- some splash screen view -->
                SplashScreen.SetProgressText("Initializing GUI...");

                // setup the gui (authorize, register etc)
                InitGUI();

                // initialize RobView
                theRobView = new RobView(this);
                // The top bar icons and the navigation wiring need the WPF top bar, which
                // integration mode never builds.
                if (!Properties.Settings.Default.IntegrationMode)
                {
                    // setup additional gui events
                    CreateSaveIcon();
                    CreateUASIcon();

                    m_NavigationHistory.NavigationPerformed += new NavigationEventHandler<NavigationData>(m_NavigationHistory_NavigationPerformed);

                    UpdateNavigationGUIStates();
                }

                // Created after the RobView core and outside the mode check, so it exists in both
                // modes unless an earlier step threw.
                _replicaChangeLog = new ReplicaChangeLog();
                
                #region Exception handling
            }
            catch (Exception e)
            {
                // The popup is posted to the UI thread, using the handle forced above. The
                // exception is also logged, and construction continues with whatever was set up
                // before the throw.
                if (IsHandleCreated)
                {
                    this.BeginInvoke((Action) (() =>
                    {
                        MessageBoxPopup.Show("Exception",
                            "Critical exception has occurred.\nPlease take a screenshot of this message box and send it to the RobView 5 developer team.",
                            e.ToString(),
                            DRAVEVIO.Robotics.Paint.RobView.GUILibrary.MessageBox.Button.OK,
                            DRAVEVIO.Robotics.Paint.RobView.GUILibrary.MessageBox.Image.Error, "");
                    }));
                }
                Logger.Internal.LogException(e);
            }
            #endregion
        }

        internal System.Windows.Forms.Integration.ElementHost QuickMenuHost
        {
            get { return elementHostQuickMenu; }
        }

        internal TopBar TopBar
        {
            get
            {
                return topBar;
            }
        }

        /// <summary>
        /// Severity images loaded by CreateSeverityImages from pack resources; in integration mode
        /// they stay null.
        /// </summary>
        internal BitmapImage InfoImage { get; set; }

        internal BitmapImage WarningImage { get; set; }

        internal BitmapImage ErrorImage { get; set; }

        internal BitmapImage OkImage { get; set; }

        internal BitmapImage DisabledImage { get; set; }

        /// <summary>
        /// Builds the full layout: a work area tab control between a 25-pixel top bar and a
        /// 25-pixel bottom menu bar, plus hidden hosts for the quick menu and machine selector at
        /// the bottom and for the top bar popup at the top right. The work area tab is added last,
        /// so it sits behind the others in z-order. It reads _lstWorkAreaTabImages, so
        /// SetupImageList must run first.
        /// </summary>
        private void InitializeComponent()
        {
            this._workAreaTab = new System.Windows.Forms.TabControl();
            this.progressControl1 = new ProgressControl();
            this.elementHostTopBarPopup = new System.Windows.Forms.Integration.ElementHost();
            this.elementHostMachineSelector = new System.Windows.Forms.Integration.ElementHost();
            this.machineSelectorMenu = new MachineSelectorMenu();
            this.elementHostQuickMenu = new System.Windows.Forms.Integration.ElementHost();
            this.quickMenu = new QuickLaunchMenu();
            this.elementHostMenuBar = new System.Windows.Forms.Integration.ElementHost();
            this.menuBar = new MenuBar();
            this.elementHostTopBar = new System.Windows.Forms.Integration.ElementHost();
            this.topBar = new TopBar();
            this.SuspendLayout();
            // 
            // _workAreaTab
            // 
            this._workAreaTab.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this._workAreaTab.HotTrack = true;
            this._workAreaTab.ImageList = this._lstWorkAreaTabImages;
            this._workAreaTab.Location = new System.Drawing.Point(2, 26);
            this._workAreaTab.Name = "_workAreaTab";
            this._workAreaTab.SelectedIndex = 0;
            this._workAreaTab.Size = new System.Drawing.Size(1014, 689);
            this._workAreaTab.TabIndex = 6;
            this._workAreaTab.MouseClick += new System.Windows.Forms.MouseEventHandler(this.WorkAreaTab_MouseClick);
            // 
            // progressControl1
            // 
            this.progressControl1.BackColor = System.Drawing.Color.White;
            this.progressControl1.Location = new System.Drawing.Point(0, 64);
            this.progressControl1.Name = "progressControl1";
            this.progressControl1.Size = new System.Drawing.Size(450, 160);
            this.progressControl1.TabIndex = 20;
            this.progressControl1.Text = "progressControl1";
            this.progressControl1.Visible = false;
            // 
            // elementHostTopBarPopup
            // 
            this.elementHostTopBarPopup.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.elementHostTopBarPopup.Location = new System.Drawing.Point(815, 25);
            this.elementHostTopBarPopup.Name = "elementHostTopBarPopup";
            this.elementHostTopBarPopup.Size = new System.Drawing.Size(10, 10);
            this.elementHostTopBarPopup.TabIndex = 26;
            this.elementHostTopBarPopup.Text = "elementHost1";
            this.elementHostTopBarPopup.Visible = false;
            this.elementHostTopBarPopup.Child = null;
            // 
            // elementHostMachineSelector
            // 
            this.elementHostMachineSelector.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.elementHostMachineSelector.BackColorTransparent = true;
            this.elementHostMachineSelector.Location = new System.Drawing.Point(915, 685);
            this.elementHostMachineSelector.Margin = new System.Windows.Forms.Padding(0);
            this.elementHostMachineSelector.Name = "elementHostMachineSelector";
            this.elementHostMachineSelector.Size = new System.Drawing.Size(101, 55);
            this.elementHostMachineSelector.TabIndex = 24;
            this.elementHostMachineSelector.Text = "elementHost3";
            this.elementHostMachineSelector.Visible = false;
            this.elementHostMachineSelector.Child = this.machineSelectorMenu;
            // 
            // elementHostQuickMenu
            // 
            this.elementHostQuickMenu.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.elementHostQuickMenu.Location = new System.Drawing.Point(0, 685);
            this.elementHostQuickMenu.Margin = new System.Windows.Forms.Padding(0);
            this.elementHostQuickMenu.Name = "elementHostQuickMenu";
            this.elementHostQuickMenu.Size = new System.Drawing.Size(918, 55);
            this.elementHostQuickMenu.TabIndex = 25;
            this.elementHostQuickMenu.Text = "elementHost3";
            this.elementHostQuickMenu.Visible = false;
            this.elementHostQuickMenu.Child = this.quickMenu;
            // 
            // elementHostMenuBar
            // 
            this.elementHostMenuBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.elementHostMenuBar.Location = new System.Drawing.Point(0, 715);
            this.elementHostMenuBar.Name = "elementHostMenuBar";
            this.elementHostMenuBar.Size = new System.Drawing.Size(1016, 25);
            this.elementHostMenuBar.TabIndex = 22;
            this.elementHostMenuBar.Text = "elementHost2";
            this.elementHostMenuBar.Child = this.menuBar;
            // 
            // elementHostTopBar
            // 
            this.elementHostTopBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.elementHostTopBar.Location = new System.Drawing.Point(0, 0);
            this.elementHostTopBar.Name = "elementHostTopBar";
            this.elementHostTopBar.Size = new System.Drawing.Size(1016, 25);
            this.elementHostTopBar.TabIndex = 21;
            this.elementHostTopBar.Text = "elementHost1";
            this.elementHostTopBar.Child = this.topBar;
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(1016, 740);
            this.Controls.Add(this.elementHostMachineSelector);
            this.Controls.Add(this.elementHostQuickMenu);
            this.Controls.Add(this.elementHostTopBarPopup);
            this.Controls.Add(this.elementHostMenuBar);
            this.Controls.Add(this.elementHostTopBar);
            this.Controls.Add(this.progressControl1);
            this.Controls.Add(this._workAreaTab);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Order matters here. The component container must exist before the image list is created
        /// in it, and the image list must exist before InitializeComponent hands it to the tab
        /// control. The WPF controls from InitializeComponent must exist before SetupMenu attaches
        /// their mouse and visibility events. The GUI starts disabled through
        /// SetGUIReadyState(false) and stays so until that method is called with true.
        /// </summary>
        private void InitGUI()
        {
            components = new System.ComponentModel.Container();
            
            SetupImageList();

            if (!Properties.Settings.Default.IntegrationMode)
            {
                InitializeComponent();
            }
            
            SetupMainForm();
            
            if (!Properties.Settings.Default.IntegrationMode)
            {
                CreateSeverityImages();
                SetGUIReadyState(false);
            }

            _GUIAccess = new GUIAccess();
            if (!Properties.Settings.Default.IntegrationMode)
            {
                // The start menu and the selector popup are plain WinForms controls, added
                // straight to the form and positioned when they are shown.
                _startMenu = new OutlookBar.OutlookBar();
            
                _machineSelectorControl = new SelectorControl();
                _machineSelectorGUI = new SelectorGUI(_machineSelectorControl);

                Controls.Add(_startMenu);
                Controls.Add(_machineSelectorControl);
            
                SetupMenu();
            }

            // KeyPreview lets the form see keys before the focused control does.
            KeyPreview = true;
            Activate();
        }

        /// <summary>
        /// 32-bit, 16 by 16 images for the plugin tab headers; AddPluginImage fills the list and
        /// returns each image's index.
        /// </summary>
        private void SetupImageList()
        {
            _lstWorkAreaTabImages = new ImageList(this.components);
			this._lstWorkAreaTabImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this._lstWorkAreaTabImages.ImageSize = new System.Drawing.Size(16, 16);
			this._lstWorkAreaTabImages.TransparentColor = System.Drawing.Color.Transparent;
        }

        /// <summary>
        /// Sets DPI scaling and the window style. The resize and closing handlers are wired only
        /// outside integration mode, where the menus they reposition exist.
        /// </summary>
        private void SetupMainForm()
        {
            System.ComponentModel.ComponentResourceManager resources;
            resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.DoubleBuffered = true;
            
            Name = "MainForm";
            Text = "RobView 5";
            if (!Properties.Settings.Default.IntegrationMode)
            {
               
                Icon = ((Icon) (resources.GetObject("$this.Icon")));
                WindowState = FormWindowState.Maximized;

                Closing += new System.ComponentModel.CancelEventHandler(OnClosing);
                SizeChanged += new EventHandler(OnSizeChanged);
                Resize += new EventHandler(OnResize);
            }
            else
            {
                // In integration mode the form is a borderless 800 by 600 window that does not
                // appear in the taskbar.
                this.ShowInTaskbar = false;
                this.Size = new System.Drawing.Size(800, 600);
                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            }
            
        }

        /// <summary>
        /// May be called from any thread, since it re-posts itself to the UI thread. It starts the
        /// one-second clock, switches the bars to auto size, and runs the language handler once so
        /// the current language applies now, not only on the next change.
        /// </summary>
        internal void StartupCompleted()
        {
            if (Properties.Settings.Default.IntegrationMode)
            {
                return;
            }
            if (InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(this.StartupCompleted));
                return;
            }
            _clockTimer.Start();

            AutoSizeMenu();
            Translation.LanguageChanged += new LanguageChangedEventHandler(Translation_LanguageChanged);
            Translation_LanguageChanged(Translation.CurrentLanguage);
        }

        /// <summary>
        /// Loads the severity images from WPF pack URIs in this assembly's Resources folder.
        /// </summary>
        private void CreateSeverityImages()
        {
            Uri infoUri = new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView;component/Resources/information48.png", UriKind.Absolute);
            Uri warnUri = new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView;component/Resources/warning.png", UriKind.Absolute);
            Uri errorUri = new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView;component/Resources/error16.png", UriKind.Absolute);
            Uri okUri = new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView;component/Resources/ok16.png", UriKind.Absolute);
            Uri disabledUri = new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView;component/Resources/disabled.png", UriKind.Absolute);

            InfoImage = new BitmapImage(infoUri);
            WarningImage = new BitmapImage(warnUri);
            ErrorImage = new BitmapImage(errorUri);
            OkImage = new BitmapImage(okUri);
            DisabledImage = new BitmapImage(disabledUri);
        }

        private void CreateSaveIcon()
        {
            Uri iconUri = new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView;component/Resources/save16.png", UriKind.Absolute);
            BitmapImage image = new BitmapImage(iconUri);
            // Registers the save icon on the top bar; SetSaveProgress, SaveIconActivate and
            // SaveIconDeactivate drive it afterwards.
            _saveIcon = theRobView.GUI.AddTopBarStatusIcon("Save icon", "Save status", image, 1);
        }

        /// <summary>
        /// Registers the user access status icon with a lock image and three optional images keyed
        /// by icon type, which SetUASImage later picks: Info, Warning and Error. A click posts a
        /// login request to the UI thread.
        /// </summary>
        private void CreateUASIcon()
        {
            Action clickAction = () =>
            {
                this.BeginInvokeCheckDisposed(() =>
                {
                    theRobView.Login();
                });
            };

            Uri iconOkUri = new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView;component/Resources/lock16.png", UriKind.Absolute);
            Uri iconOkFullUri = new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView;component/Resources/key_ok16.png", UriKind.Absolute);
            Uri iconWarningUri = new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView;component/Resources/key_warning16.png", UriKind.Absolute);
            Uri iconErrorUri = new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView;component/Resources/key_error16.png", UriKind.Absolute);

            BitmapImage image = new BitmapImage(iconOkUri);
            BitmapImage imageOkFull = new BitmapImage(iconOkFullUri);
            BitmapImage imageWarning = new BitmapImage(iconWarningUri);
            BitmapImage imageError = new BitmapImage(iconErrorUri);

            _uasStatusIcon = theRobView.GUI.AddTopBarStatusIcon("UAS icon", "UAS status", image, 2);
            _uasStatusIcon.SetOnClickAction(clickAction);
            _uasStatusIcon.AddOptionalImage(imageOkFull, IconType.Info);
            _uasStatusIcon.AddOptionalImage(imageWarning, IconType.Warning);
            _uasStatusIcon.AddOptionalImage(imageError, IconType.Error);
        }

        /// <summary>
        /// Resize also moves the start menu. Both size handlers keep the work tab filling the space
        /// between the bars and pin the bottom menus to the bottom edge.
        /// </summary>
        private void OnResize(object sender, EventArgs e)
        {
            _startMenu.RepositionGUI();
            UpdateWorkTabSize();
            UpdateMenuSize();
        }

        private void OnSizeChanged(object sender, EventArgs e)
        {
            UpdateWorkTabSize();
            UpdateMenuSize();
        }

        /// <summary>
        /// Example: a 1016 by 740 client with two 25-pixel bars gives a 1016 by 690 work area.
        /// </summary>
        private void UpdateWorkTabSize()
        {
            _workAreaTab.Width = ClientSize.Width;
            _workAreaTab.Height = ClientSize.Height - this.elementHostTopBar.Height - this.elementHostMenuBar.Height;
        }

        /// <summary>
        /// Both bottom menus share one top edge, the client height minus the quick menu height.
        /// With a 740-pixel client and a 55-pixel menu that edge is 685, and the machine selector's
        /// left edge is 1016 - 101 = 915.
        /// </summary>
        private void UpdateMenuSize()
        {
            int machineY = ClientSize.Height - this.elementHostQuickMenu.Height;
            this.elementHostMachineSelector.Location = new System.Drawing.Point(ClientSize.Width - elementHostMachineSelector.Width, machineY);
            this.elementHostQuickMenu.Location = new System.Drawing.Point(elementHostQuickMenu.Location.X, machineY);
        }

        /// <summary>
        /// Closing is refused only when a signal log broker exists, its log is running and the user
        /// answers No. In every other case the quick menu item order is saved before the form
        /// closes.
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (SignalLogBrokerFactory.CurrentCreated && SignalLogBrokerFactory.Current.LogRunning)
                if (MessageBoxPopup.Show(Translation.GetString("SignalAnalyzerClose"), Translation.GetString("SignalAnalyzerRunning") , DRAVEVIO.Robotics.Paint.RobView.GUILibrary.MessageBox.Button.YesNo, DRAVEVIO.Robotics.Paint.RobView.GUILibrary.MessageBox.Image.Question, "") == DRAVEVIO.Robotics.Paint.RobView.GUILibrary.MessageBox.Result.No)
                {
                    e.Cancel = true;
                    return;
                }

            quickMenu.SaveItemOrder();
        }

        /// <summary>
        /// Returns the first tab whose header rectangle contains the point, cast to PluginPage, or
        /// null when the point misses every header.
        /// </summary>
        private PluginPage GetPluginPageByPoint(System.Drawing.Point pt)
        {
            PluginPage currentPluginPage = null;
            for (int i = 0; i < _workAreaTab.TabPages.Count; i++)
            {
                if (_workAreaTab.GetTabRect(i).Contains(pt))
                {
                    currentPluginPage = (PluginPage)_workAreaTab.TabPages[i];
                    break;
                }
            }
            return currentPluginPage;
        }

        /// <summary>
        /// Only right clicks that land on a tab header are passed on, with the click location, to
        /// that page.
        /// </summary>
        private void WorkAreaTab_MouseClick(object sender, MouseEventArgs e)
        {
            switch (e.Button)
            {
                case MouseButtons.Right:
                    PluginPage currentPluginPage = GetPluginPageByPoint(e.Location);
                    if (currentPluginPage != null)
                    {
                        currentPluginPage.OnRightClickTab(e.Location);
                    }
                    break;
            }
        }

        #endregion

        #region Navigation

        /// <summary>
        /// A history entry holding the plugin, sender and activation data at activation time. Its
        /// description is stamped with the local time at creation, and ToString returns it.
        /// </summary>
        private class NavigationData
        {
            private readonly IPlugin m_Current;
            private readonly object m_Sender;
            private readonly ActivationData m_ActivationData;
            private string m_Description;

            public IPlugin Plugin
            {
                get { return m_Current; }
            }

            public object Sender
            {
                get { return m_Sender; }
            }

            public ActivationData ActivationData
            {
                get { return m_ActivationData; }
            }

            public string Description
            {
                get { return m_Description; }
            }

            public NavigationData(IPlugin current, object sender, ActivationData activationData)
            {
                m_Current = current;
                m_Sender = sender;
                m_ActivationData = activationData;
                m_Description = current.Name + " - Activated at: " + DateTime.Now;
            }

            public override string ToString()
            {
                return m_Description;
            }
        }

        /// <summary>
        /// Steps the history backward or forward; the plugin is reactivated in
        /// m_NavigationHistory_NavigationPerformed.
        /// </summary>
        internal void NavigateBackward()
        {
            m_NavigationHistory.Backward(true);
        }

        internal void NavigateForward()
        {
            m_NavigationHistory.Forward();
        }

        /// <summary>
        /// Enables the top bar arrows from the history's CanNavigateBackward and
        /// CanNavigateForward.
        /// </summary>
        private void UpdateNavigationGUIStates()
        {
            topBar.navigateBackButton.IsEnabled = m_NavigationHistory.CanNavigateBackward;
            topBar.navigateForwardButton.IsEnabled = m_NavigationHistory.CanNavigateForward;
        }

        /// <summary>
        /// Reactivates the entry's plugin with the sender and activation data the plugin holds now,
        /// not the ones stored in the entry, then refreshes the arrows.
        /// </summary>
        private void m_NavigationHistory_NavigationPerformed(NavigationData currentItem)
        {
            RobViewPluginBase plugin = (RobViewPluginBase)currentItem.Plugin;
            currentItem.Plugin.Activate(plugin._activationSender, plugin._activationData);
            UpdateNavigationGUIStates();
        }

        /// <summary>
        /// No new entry is recorded while the history reports IsNavigating; the arrows are
        /// refreshed either way.
        /// </summary>
        internal void SetCurrentNavigationHistory(RobViewPluginBase currentPlugin)
        {
            if (!m_NavigationHistory.IsNavigating)
            {
                m_NavigationHistory.Current = new NavigationData(currentPlugin, currentPlugin._activationSender, currentPlugin._activationData);
            }
            UpdateNavigationGUIStates();
        }

        #endregion

        /// <summary>
        /// Returns milliseconds since the last user input, as TickCount minus the input tick count.
        /// Example: at TickCount 900000 with the last input at 600000 this gives 300000, five
        /// minutes. When the call fails or throws it returns 0, which reads as no idle time.
        /// </summary>
        private int GetIdleTime()
        {
            int idleTime = 0;
            try
            {
                LASTINPUTINFO devInputInfo = new LASTINPUTINFO();
                devInputInfo.cbSize = (uint)Marshal.SizeOf(devInputInfo);
                devInputInfo.dwTime = 0;
                if (GetLastInputInfo(ref devInputInfo))
                {
                    idleTime = Environment.TickCount - (int)devInputInfo.dwTime;
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
            return idleTime;
        }

        #region Public methods
        /// <summary>
        /// Entering full screen hides the taskbar, makes the form topmost and borderless, saves its
        /// size and location, and stretches it over the primary screen at 0,0. Leaving restores the
        /// taskbar, border, control box and saved bounds. If the saved size has a zero side, as
        /// before the first entry, the current size is kept.
        /// </summary>
        internal void FullScreenMode(bool enabled)
        {
            int hWnd = FindWindow("Shell_TrayWnd", "");
            
            if (enabled)
            {
                ShowWindow(hWnd, SW_HIDE);
                this.TopMost = true;
                this.WindowState = FormWindowState.Maximized;
                _oldWindowSize = this.Size;
                _oldWindowLocation = this.Location;
                this.ControlBox = false;
                this.FormBorderStyle = FormBorderStyle.None;
                this.Width = Screen.PrimaryScreen.Bounds.Width;
                this.Height = Screen.PrimaryScreen.Bounds.Height;
                this.Location = new System.Drawing.Point(0, 0);
            }
            else
            {
                ShowWindow(hWnd, SW_SHOW);
                this.TopMost = false;
                this.WindowState = FormWindowState.Maximized;
                this.ControlBox = true;
                this.FormBorderStyle = FormBorderStyle.Sizable;
                if (_oldWindowSize.Height == 0 || _oldWindowSize.Width == 0)
                    _oldWindowSize = this.Size;
                this.Size = _oldWindowSize;

                this.Location = _oldWindowLocation;
            }
        }

        /// <summary>
        /// Enables or disables the top bar, menu bar and work area together. The change is posted
        /// to the UI thread, so it needs the handle forced in the constructor and takes effect
        /// after the caller returns.
        /// </summary>
        internal void SetGUIReadyState(bool state)
        {
            if (Properties.Settings.Default.IntegrationMode)
            {
                return;
            }
            this.BeginInvoke((MethodInvoker)(()=>
            {
                topBar.IsEnabled = state;
                menuBar.IsEnabled = state;
                _workAreaTab.Enabled = state;
            }));
            
        }

        /// <summary>
        /// Adds the plugin to the start menu on the UI thread, re-posting itself when called from
        /// another thread; errors are logged, not thrown.
        /// </summary>
        internal void AddPlugin(RobViewPluginBase app)
        {
            if (Properties.Settings.Default.IntegrationMode)
            {
                return;
            }
            try
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new AddPluginDelegate(this.AddPlugin), new object[] { app });
                    return;
                }

                _startMenu.AddPlugin(app);
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Mirrors AddPlugin for removal and reuses its delegate type, since the signatures match;
        /// unlike AddPlugin it has no integration mode check.
        /// </summary>
        internal void RemovePlugin(RobViewPluginBase app)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(new AddPluginDelegate(this.RemovePlugin), new object[] { app });
                    return;
                }
                _startMenu.RemovePlugin(app);
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Ctrl+F4 closes or hides the active plugin, and the key is still passed to the base
        /// handler afterwards.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            switch (keyData)
            {                
                case Keys.F4 | Keys.Control:
                    if (theRobView.ActivePlugin != null)
                        theRobView.ActivePlugin.CloseOrHide();
                    break;
            }

            return base.ProcessDialogKey(keyData);
        }
        #endregion

        #region GUI controls machineselector
        /// <summary>
        /// Toggles the selector popup. When it is initialized and hidden, it is placed at the
        /// bottom right just above the selector menu host and shown; in every other case, an
        /// uninitialized control included, it is hidden.
        /// </summary>
        internal void ShowMachineSelector()
        {
            if (_machineSelectorControl.Initialized && !_machineSelectorControl.Visible)
            {
                System.Drawing.Point point = new System.Drawing.Point(this.ClientRectangle.Width - _machineSelectorControl.Width, this.ClientRectangle.Height - elementHostMachineSelector.Height - _machineSelectorControl.Height);
                _machineSelectorControl.Location = point;
                _machineSelectorControl.BringToFront();
                _machineSelectorControl.Visible = true;
            }
            else
            {
                _machineSelectorControl.Visible = false;
            }
        }

        internal void HideMachineSelector()
        {
            _machineSelectorControl.Hide();
        }
        #endregion

        #region Other GUI stuff
        /// <summary>
        /// A failed EndTransaction opens a modal dialog on the UI thread. Any other failed
        /// operation is only logged as an operator warning under the calling plugin's name, or
        /// under RobView when no plugin is given.
        /// </summary>
        internal void CacheOperationFailed(OperationFailedEventArgs e)
        {
            if (e.ReplicaOperation == ReplicaOperation.EndTransaction)
            {
                MethodInvoker invokeMethod = () =>
                {
                    var dialog = new CacheOperationFailedDialog();
                    dialog.Databind(e);
                    dialog.ShowDialog(this);
                };
                this.BeginInvoke(invokeMethod);
            }
            else
            {
                String callingPlugin = e.CallingPlugin != null ? e.CallingPlugin : "RobView";
                Logger.Operator.LogWarningMessage(true, callingPlugin, e.ReplicaOperation + " operation failed, you need to be connected/online to perform this operation");
            }
        }

        /// <summary>
        /// Opens the commit comment dialog on the UI thread, centered on screen and modal to this
        /// form.
        /// </summary>
        internal void GitAddCommitComment(VersionControlAddCommitCommentEventArgs e)
        {
            this.BeginInvoke((MethodInvoker)(() =>
            {
                GitAddCommitComment form = new GitAddCommitComment(e.WorkingDirPath, e.RelativeFilePathOfCommitItem, e.ReplicaID, e.Transaction) { StartPosition = FormStartPosition.CenterScreen };
                form.ShowDialog(this);
            }));
        }

        /// <summary>
        /// Applies the current language to the menu texts, the user status, and each visible
        /// plugin's caption and group caption. Captions are looked up in the plugin's own assembly
        /// under PluginName. and GroupName. keys, and a null or empty result keeps the caption as
        /// it was.
        /// </summary>
        private void Translation_LanguageChanged(string strLanguage)
        {
            quickMenu.startMenuButton.SetButtonText(Translation.GetString("StartMenu"));
            _startMenu.MenuText = Translation.GetString("MenuText");
            SetUserGUI(theRobView.UASBase.GetCurrentUser());

            foreach (RobViewPluginBase plugin in theRobView.Plugins)
            {
                if (!plugin.Invisible)
                {
                    string translatedpluginName = Translation.GetString("PluginName." + plugin.Name, Assembly.GetAssembly(plugin.AppType));
                    if (!String.IsNullOrEmpty(translatedpluginName))
                    {
                        plugin.AppCaption = translatedpluginName;
                    }
                    if (!String.IsNullOrEmpty(plugin.GroupName))
                    {
                        translatedpluginName = Translation.GetString("GroupName." + plugin.GroupName, Assembly.GetAssembly(plugin.AppType));
                        if (!String.IsNullOrEmpty(translatedpluginName))
                        {
                            plugin.GroupCaption = translatedpluginName;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the save icon while saving. When saving ends the icon stays up and the save timer
        /// turns it off one second later.
        /// </summary>
        internal void SetSaveProgress(bool visible, string toolTip)
        {
            if (_saveIcon != null)
            {
                _saveIcon.SetToolTip(toolTip);
                if (visible)
                    _saveIcon.Activate();
                else
                    StartSaveTimer();
            }
        }

        /// <summary>
        /// Created on first use. Stopping before starting restarts the one-second countdown, so
        /// several save endings in a row turn the icon off one second after the last one.
        /// </summary>
        private void StartSaveTimer()
        {
            if (_saveTimer == null)
            {
                _saveTimer = new System.Timers.Timer();
                _saveTimer.Interval = 1000;
                _saveTimer.Elapsed += new System.Timers.ElapsedEventHandler(_saveTimer_Elapsed);
            }
            _saveTimer.Stop();
            _saveTimer.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread; stopping the timer makes it fire once per restart.
        /// </summary>
        private void _saveTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _saveTimer.Stop();
            _saveIcon.Deactivate();
        }
        #endregion

        #region GUI controls startmenu
        /// <summary>
        /// Passing true while the menu is already shown hides it, so repeated true calls toggle. On
        /// showing, the menu is refreshed through UpdateMenuBasedOnUAS and placed at the left edge
        /// with its bottom on the quick menu's top edge.
        /// </summary>
        internal void ShowStartMenu(bool show)
        {
            if (show && !_startMenuVisible)
            {
                _startMenu.UpdateMenuBasedOnUAS();
                System.Drawing.Point point = new System.Drawing.Point(0, this.ClientRectangle.Height - elementHostQuickMenu.Height - _startMenu.Height);
                _startMenu.Location = point;
                _startMenu.BringToFront();
                _startMenu.Show();
                _startMenuVisible = true;
            }
            else if (_startMenuVisible)
            {
                _startMenu.Hide();
                _startMenuVisible = false;
            }
        }
        #endregion

        #region GUI controls UAS
        /// <summary>
        /// Updates the user icon and tooltip. It does nothing in integration mode, where the icon
        /// is null, or after disposal, and it forces the window handle when none exists yet.
        /// </summary>
        internal void SetUserGUI(User usr)
        {
            if (_uasStatusIcon != null)
            {
                if (IsDisposed) return;
                if (!IsHandleCreated)
                {
                    var h = Handle;
                }
                SetUASImage(usr);
                SetUASToolTip(usr);
            }
        }

        /// <summary>
        /// With a user logged in, the tooltip shows the user's name; otherwise it says whether no
        /// one is logged in or access control is turned off.
        /// </summary>
        private void SetUASToolTip(User usr)
        {
            if (usr != null)
            {
                _uasStatusIcon.SetToolTip(Translation.GetString("Logged.in.by.") + usr.Name);
            }
            else
            {
                if (theRobView.UASBase.UASEnabled)
                    _uasStatusIcon.SetToolTip(Translation.GetString("NoUserLoggedIn"));
                else
                    _uasStatusIcon.SetToolTip(Translation.GetString("UAS is disabled."));
            }
        }

        /// <summary>
        /// Picks the icon state from access control and the active plugin. With access control off
        /// the icon is turned off; with no user it is reset by a deactivate followed by a plain
        /// activate. With a user, the functions of the product named like the active plugin are
        /// scanned. The icon shows Warning when their levels differ, Error for read-only or any
        /// level other than full access, and Info for full access, for no active plugin or for no
        /// matching product.
        /// </summary>
        private void SetUASImage(User usr)
        {
            if (!theRobView.UASBase.UASEnabled)
            {
                _uasStatusIcon.Deactivate();
            }
            else if (usr == null)
            {
                _uasStatusIcon.Deactivate();
                _uasStatusIcon.Activate();
            }
            else
            {
                // Holds the last level seen that differed from the one before it, starting at
                // NoAccess. A change after the first function marks mixed access. For [FullAccess,
                // FullAccess] only index 0 changes, so the access is not mixed; for [FullAccess,
                // READONLY] index 1 changes, so it is mixed, and the same holds for [NoAccess,
                // FullAccess].
                AccessLevel highestAccessLevel = AccessLevel.NoAccess;

                bool mixedAccess = false;
                try
                {
                    IPlugin plugin = PluginAPI.RobView.API.Plugins.GetActivePlugin();
                    if (plugin != null)
                    {
                        Product product = theRobView.UASBase.Products.FindProductByName(plugin.Name);
                        if (product != null)
                        {
                            foreach (Function function in product.Functions)
                            {
                                AccessLevel al = theRobView.UASBase.GetAccessLevel(function);
                                if (al != highestAccessLevel)
                                {
                                    highestAccessLevel = al;
                                    if (product.Functions.IndexOf(function) != 0) mixedAccess = true;
                                }
                            }
                            if (mixedAccess)
                                _uasStatusIcon.Activate(IconType.Warning, TimeActive.Long, PluginAPI.GUI.Flashing.None, true);
                            else if (highestAccessLevel == AccessLevel.READONLY)
                                _uasStatusIcon.Activate(IconType.Error, TimeActive.Long, PluginAPI.GUI.Flashing.None, true);
                            else if (highestAccessLevel == AccessLevel.FullAccess)
                                _uasStatusIcon.Activate(IconType.Info, TimeActive.Long, PluginAPI.GUI.Flashing.None, true);
                            else
                                _uasStatusIcon.Activate(IconType.Error, TimeActive.Long, PluginAPI.GUI.Flashing.None, true);
                        }
                        else
                            _uasStatusIcon.Activate(IconType.Info, TimeActive.Long, PluginAPI.GUI.Flashing.None, true);
                    }
                    else
                        _uasStatusIcon.Activate(IconType.Info, TimeActive.Long, PluginAPI.GUI.Flashing.None, true);
                }
                catch (Exception ex)
                {
                    // On any error the icon falls back to its plain active state and the error is
                    // logged.
                    _uasStatusIcon.Deactivate();
                    _uasStatusIcon.Activate();
                    Logger.Internal.LogException(ex);
                }
            }
        }
        #endregion

        #region Initialization of the menus and icons
        /// <summary>
        /// Titles the window with the configured version, then wires the clock timer, the WPF
        /// menus' mouse and visibility events and the auto-hide timer; StartupCompleted starts the
        /// clock later.
        /// </summary>
        private void SetupMenu()
        {
            _titleText = "RobView v" + Config.Version;
            Text = _titleText;

            SetupClockTimer();

            //Create mouse events for controls in wpf hosts
            SetupMouseEvents();

            SetupVisisbilityEvents();

            SetupBackupAutoHideTimer();
        }

        /// <summary>
        /// The quick menu host keeps a fixed size because ShowMainMenu sets its width itself.
        /// </summary>
        private void AutoSizeMenu()
        {
            this.elementHostMenuBar.AutoSize = true;
            this.elementHostTopBar.AutoSize = true;
            this.elementHostTopBarPopup.AutoSize = true;
            this.elementHostQuickMenu.AutoSize = false;
        }

        internal System.Windows.Forms.Integration.ElementHost GetPopupHost()
        {
           return elementHostTopBarPopup;
        }
        #endregion

        #region Dynamic GUI setup
        /// <summary>
        /// A black shadow with zero depth and a 12-unit blur draws as a glow all around the item
        /// rather than as an offset shadow.
        /// </summary>
        internal static System.Windows.Media.Effects.DropShadowEffect CreateMouseOverItemEffect()
        {
            //Creates the effect that is activated when the mouse is over a item in the main menu
            System.Windows.Media.Effects.DropShadowEffect dse = new System.Windows.Media.Effects.DropShadowEffect();
            dse.Color = System.Windows.Media.Color.FromRgb(0, 0, 0);
            dse.RenderingBias = System.Windows.Media.Effects.RenderingBias.Performance;
            dse.BlurRadius = 12;
            dse.ShadowDepth = 0;
            return dse;
        }

        private void SetupClockTimer()
        {
            _clockTimer = new System.Timers.Timer();
            _clockTimer.Interval = 1000;
            _clockTimer.Elapsed += new System.Timers.ElapsedEventHandler(_clockTimer_Elapsed);
        }

        /// <summary>
        /// Runs on a thread-pool thread each second. When auto logout is on and a user is logged
        /// in, an idle time of at least AutoLogoutTime minutes logs the user out on the UI thread;
        /// 10 minutes is 600000 ms. The same tick also logs memory use.
        /// </summary>
        private void _clockTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (theRobView != null && theRobView.UASBase.UASEnabled && theRobView.UAS.CurrentUser != null)
            {
                if (theRobView.UASBase.AutoLogout && (GetIdleTime() >= (theRobView.UASBase.AutoLogoutTime * 60 * 1000)))
                {
                    this.BeginInvokeCheckDisposed(() =>
                    {
                        theRobView.UASBase.Logout();
                    });
                    // The message is logged right after the logout is posted, before it has
                    // necessarily run.
                    Logger.Operator.LogInformationMessage(true, "UAS", "No user activity has been detected within {0} minutes. The current user was automatically logged out.", theRobView.UASBase.AutoLogoutTime);
                }
            }
            
            //Possibility to do other things on a increasing time here

            //check memory every 5 minutes
            if (_secCounter++ % 300 == 0)
            {
                // The counter is tested before it is incremented, so the check runs on the first
                // tick (0) and then at 300, 600 and so on, once every 300 one-second ticks.
                CheckProcessMemory();
            }
        }

        /// <summary>
        /// Logs the process working set in kilobytes at debug level, for example 524288000 bytes as
        /// 512000 KB; failures are only logged.
        /// </summary>
        private void CheckProcessMemory()
        {
            try
            {
                System.Diagnostics.Process.GetCurrentProcess().Refresh();
                Int64 privateMem = System.Diagnostics.Process.GetCurrentProcess().WorkingSet64 / 1024;
                Logger.Internal.LogDebugMessage("RobView", "Total allocated RV5 process memory: {0} KB", privateMem);
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Entering either bottom menu stops a fade-out in progress, and leaving either one runs
        /// the shared hide check.
        /// </summary>
        private void SetupMouseEvents()
        {
            this.quickMenu.MouseEnter += new System.Windows.Input.MouseEventHandler(quickMenu1_MouseEnter);
            this.quickMenu.MouseLeave += new System.Windows.Input.MouseEventHandler(mainMenu_MouseLeave);
            this.machineSelectorMenu.MouseEnter += new System.Windows.Input.MouseEventHandler(machineSelectorMenu1_MouseEnter);
            this.machineSelectorMenu.MouseLeave += new System.Windows.Input.MouseEventHandler(mainMenu_MouseLeave);
        }

        /// <summary>
        /// Keeps each ElementHost's visibility in step with its WPF menu's IsVisible.
        /// </summary>
        private void SetupVisisbilityEvents()
        {
            this.quickMenu.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(quickMenu1_IsVisibleChanged);
            this.machineSelectorMenu.IsVisibleChanged += new System.Windows.DependencyPropertyChangedEventHandler(machineSelectorMenu1_IsVisibleChanged);
        }

        /// <summary>
        /// Started whenever the bottom menus are shown and stopped by CheckHideMenu, so each
        /// showing triggers at most one backup check.
        /// </summary>
        private void SetupBackupAutoHideTimer()
        {
            _autoHideBackupTimer = new System.Timers.Timer();
            _autoHideBackupTimer.Interval = 300;//ms
            _autoHideBackupTimer.Elapsed += new System.Timers.ElapsedEventHandler(_autoHideBackupTimer_Elapsed);
        }

        private void _autoHideBackupTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            CheckHideMenu();
        }
        #endregion

        #region Menu events
        private void quickMenu1_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            StopHidingMenu();
        }

        /// <summary>
        /// This also halts a fade-out of the selector menu alone, because StopHidingMenu acts only
        /// while the quick menu host is visible.
        /// </summary>
        private void machineSelectorMenu1_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            StopHidingMenu();
            if (machineSelectorMenu.AnimatingFadeOut)
                machineSelectorMenu.StopAnimatingFadeOut();
        }

        private void mainMenu_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            CheckHideMenu();
        }

        /// <summary>
        /// Stops the backup timer, then hides the bottom menus only when the mouse is over neither
        /// of them, the start menu is closed and no quick menu item popup is open.
        /// </summary>
        internal void CheckHideMenu()
        {
            StopAutoHideBackupTimer();
            if (!MouseOverMainMenu() && !_startMenuVisible && !quickMenu.MenuItemPopupVisible())
            {
                HideMainMenu();
            }
        }

        private void StopAutoHideBackupTimer()
        {
            if (_autoHideBackupTimer != null)
                _autoHideBackupTimer.Stop();
        }

        /// <summary>
        /// When the quick menu becomes hidden, its host is hidden and the bottom menu bar is shown
        /// in its place, so the two take turns.
        /// </summary>
        private void quickMenu1_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SetControlVisible(elementHostQuickMenu, (bool)e.NewValue);
            if (MainMenuHidden())
                ShowMenuBar();
        }

        private void machineSelectorMenu1_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SetControlVisible(elementHostMachineSelector, (bool)e.NewValue);
        }

        /// <summary>
        /// Shows the menu bar and, when the selector menu is still visible, keeps its host in front
        /// of the bar.
        /// </summary>
        private void ShowMenuBar()
        {
            SetControlVisible(elementHostMenuBar, true);
            if (machineSelectorMenu.IsVisible)
                elementHostMachineSelector.BringToFront();
        }

        private void HideMenuBar()
        {
            SetControlVisible(elementHostMenuBar, false);
        }

        private bool MainMenuHidden()
        {
            return !elementHostQuickMenu.Visible;
        }

        /// <summary>
        /// Reads WPF IsMouseOver on both bottom menus.
        /// </summary>
        internal bool MouseOverMainMenu()
        {
            return machineSelectorMenu.IsMouseOver || quickMenu.IsMouseOver;
        }

        /// <summary>
        /// If the mouse comes back during a fade-out while the quick menu host is still visible,
        /// both fade-outs stop and the menus are shown again.
        /// </summary>
        private void StopHidingMenu()
        {
            if (elementHostQuickMenu.Visible)
            {
                //Mouse entered main menu while the menu was fading out
                if (quickMenu.AnimatingFadeOut || machineSelectorMenu.AnimatingFadeOut)
                {
                    //Stop the fade out animations
                    quickMenu.StopAnimatingFadeOut();
                    machineSelectorMenu.StopAnimatingFadeOut();

                    ShowMainMenu();
                }
            }
        }

        /// <summary>
        /// Animate the menu to show
        /// Should be aligned to bottom of the screen
        /// </summary>
        internal void ShowMainMenu()
        {
            // The quick menu fills the width left of the selector menu plus one pixel, for example
            // 1016 - 101 + 1 = 916, and is told that width before it shows. The menu bar is hidden
            // because the bottom menus take its place. The selector menu is shown unless it is
            // already visible, in which case only a running fade-out is halted.
            elementHostQuickMenu.Width = ClientSize.Width - elementHostMachineSelector.Width + 1;
            quickMenu.UpdateMenuSize(elementHostQuickMenu.Width);
            HideMenuBar();
            if (!elementHostMachineSelector.Visible)
            {
                SetControlVisible(elementHostMachineSelector, true);
                machineSelectorMenu.ShowMenu(true);
            }
            else
            {
                if (machineSelectorMenu.AnimatingFadeOut)
                {
                    machineSelectorMenu.StopAnimatingFadeOut();
                }
            }
            SetControlVisible(elementHostQuickMenu, true);
            quickMenu.ShowMenu(true);

            // The hide check then also runs 300 ms later, even if no mouse leave arrives.
            _autoHideBackupTimer.Start();
        }

        /// <summary>
        /// Animate the menu to hide
        /// </summary>
        internal void HideMainMenu()
        {
            // Nothing is hidden while the start menu is open, and the selector menu stays while it
            // is highlighted or while its popup is shown.
            if (Properties.Settings.Default.IntegrationMode)
            {
                return;
            }
            if (!_startMenuVisible)
            {
                if (elementHostQuickMenu.Visible)
                {
                    quickMenu.ShowMenu(false);
                }
                if (!machineSelectorMenu.Highlighted && !_machineSelectorControl.Visible && elementHostMachineSelector.Visible)
                {
                    HideMachineSelectorMenu();
                }
            }
        }

        /// <summary>
        /// Re-posts itself to the host's UI thread when needed. It shows the selector menu only
        /// when its host is hidden and the menu is active, then starts the backup hide check.
        /// </summary>
        internal void ShowMachineSelectorMenu()
        {
            if (Properties.Settings.Default.IntegrationMode)
            {
                return;
            }
            if (elementHostMachineSelector.InvokeRequired)
            {
                this.elementHostMachineSelector.BeginInvoke(new InvokeMethodDelegate(this.ShowMachineSelectorMenu));
                return;
            }

            if (!elementHostMachineSelector.Visible && machineSelectorMenu.Active)
            {
                SetControlVisible(elementHostMachineSelector, true);
                machineSelectorMenu.ShowMenu(true);
                _autoHideBackupTimer.Start();
            }
        }

        private void HideMachineSelectorMenu()
        {
            if (Properties.Settings.Default.IntegrationMode)
            {
                return;
            }
            machineSelectorMenu.ShowMenu(false);
        }

		/// <summary>
		/// Marshals to the control's thread when needed. Showing also brings the control to the
		/// front and hiding sends it to the back, so the z-order follows visibility.
		/// </summary>
		private void SetControlVisible(Control control, bool value)
		{
			if (control.InvokeRequired)
			{
				control.BeginInvoke(new SetControlVisibleDelegate(this.SetControlVisible), new object[] { control, value });
				return;
			}

            if (value)
            {
                control.Visible = value;
                control.BringToFront();
            }
            else
            {
                control.Visible = value;
                control.SendToBack();
            }
		}
        #endregion

        #region Other Menu stuff
        /// <summary>
        /// Refreshes the selector popup's highlighter outside integration mode.
        /// </summary>
        internal void UpdateMachineSelectorMenu()
        {
            if (Properties.Settings.Default.IntegrationMode)
            {
                return;
            }
            _machineSelectorControl.UpdateHighlighter();
        }

		/// <summary>
		/// Colors the menu bar's machine indicator from the selected machine's state, or resets it
		/// when no machine is selected.
		/// </summary>
		internal void SetMenuBarMachineColor()
		{
            if (Properties.Settings.Default.IntegrationMode)
            {
                return;
            }
            if (theRobView.SelectedMachine != null)
            {
                menuBar.SetMachineSelectorState(theRobView.SelectedMachine.MachineState);
            }
			else
			{
				menuBar.SetMachineSelectorDefaultState();
			}
		}

        /// <summary>
        /// True only when the active cell and its machine list exist and the list is empty; any
        /// missing link gives false.
        /// </summary>
        private bool NoMachinesInPlantstructureCell()
        {
            return theRobView.PlantStructure != null && theRobView.PlantStructure.ActiveCell != null  && theRobView.PlantStructure.ActiveCell.Machines != null && theRobView.PlantStructure.ActiveCell.Machines.Count == 0;
        }

        /// <summary>
        /// Only when the removed element is the machine now shown are the machine image, name and
        /// ID cleared and the indicator set to gray.
        /// </summary>
        internal void UpdateMenuOnPlantstructureElementRemoved(IElement element)
        {
            if (element.ID == _currentMachineID)
            {
                UpdateMachineSelectorImage(null);
                UpdateMachineName(Translation.GetString("PlantStructure.NoMachine"), "");
                menuBar.SetMachineSelectorState(MachineState.Gray);
            }
        }

        /// <summary>
        /// Puts the name in both the menu bar and the selector menu, and keeps the ID for removal
        /// checks.
        /// </summary>
        internal void UpdateMachineName(string machineName, string machineID)
        {
            _currentMachineID = machineID;
            menuBar.MachineName = machineName;
            machineSelectorMenu.MachineName = machineName;
        }

        /// <summary>
        /// Updates the image of the machine selector menu
        /// </summary>
        /// <param name="image">image of the machine</param>
        internal void UpdateMachineSelectorImage(System.Drawing.Image image)
        {
            machineSelectorMenu.SetImage(image);
        }

        /// <summary>
        /// Shows and highlights the selector menu, and clears the shown machine name and ID.
        /// </summary>
        internal void HighlightMachineSelector()
        {
            ShowMachineSelectorMenu();
            machineSelectorMenu.HighlightMachineSelector();
            UpdateMachineName(Translation.GetString("PlantStructure.NoMachine"), "");
        }

        /// <summary>
        /// Ends the highlight, then calls the mouse leave handler with null arguments so the hide
        /// check runs right away.
        /// </summary>
        internal void StopHighlightMachineSelector()
        {
            machineSelectorMenu.StopHighlighMachineSelector();
            mainMenu_MouseLeave(null, null);
        }

        internal void MachineSelectorMenuSetImage(System.Drawing.Image image)
        {
            machineSelectorMenu.SetImage(image);
        }

        internal void MachineSelectorMenuSetEmptyMachineImage(System.Drawing.Bitmap bitmap)
        {
            machineSelectorMenu.SetEmptyMachineImage(bitmap);
        }

        internal void MachineSelectorMenuActivate(bool value)
        {
            machineSelectorMenu.Activate(value);
        }

        /// <summary>
        /// True hides the machine in the menu bar and ends any selector highlight; false shows the
        /// machine again.
        /// </summary>
        internal void SelectorIsNull(bool value)
        {
            if (value)
            {
                StopHighlightMachineSelector();
                menuBar.HideMachine();
            }
            else
                menuBar.ShowMachine();
        }

        /// <summary>
        /// Event log text goes to the top bar; operator log entries go to the bottom menu bar, with
        /// forceShow passed through.
        /// </summary>
        internal void UpdateEventLogField(string message, Severity severity)
        {
            topBar.AddEventLogEntry(message, severity);
        }

        internal void ClearEventLogField()
        {
            topBar.ClearEventLogField();
        }

        internal void NewOperatorLogEntry(string msg, Severity severity, bool forceShow)
        {
            menuBar.AddOperatorLogEntry(msg, severity, forceShow);
        }

        internal void ClearOperatorLog()
        {
            menuBar.ClearOperatorLogField();
        }
        #endregion 

        #region GUIManager callings

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The hosts and components are disposed only when disposing, but the clock timer, the
            // replica change log and the RobView core are disposed on every call. The application
            // then exits, so disposing this form ends the program.
            if (disposing)
            {
                if (this.elementHostMachineSelector != null)
                {
                    this.elementHostMachineSelector.Dispose();
                }
                if (this.elementHostMenuBar != null)
                {
                    this.elementHostMenuBar.Dispose();
                }
                if (this.elementHostQuickMenu != null)
                {
                    this.elementHostQuickMenu.Dispose();
                }
                if (this.elementHostTopBar != null)
                {
                    this.elementHostTopBar.Dispose();
                }
                if (components != null)
                    components.Dispose();
            }
            if (_clockTimer != null)
            {
                _clockTimer.Dispose();
            }
            _replicaChangeLog.Dispose();
            theRobView.Dispose();
            base.Dispose(disposing);
            System.Windows.Forms.Application.Exit();

        }

        /// <summary>
        /// Adds a tab image, with color as its transparent color, and returns its index in the
        /// image list.
        /// </summary>
        internal int AddPluginImage(System.Drawing.Image image, System.Drawing.Color color)
        {
            return _lstWorkAreaTabImages.Images.Add(image, color);
        }

        internal void RemovePlugin(Control tabPage)
        {
            _workAreaTab.TabPages.Remove(tabPage as TabPage);
        }

        /// <summary>
        /// In integration mode the new control replaces the previous one on the form, so only one
        /// plugin is shown at a time; otherwise it is added as a tab page.
        /// </summary>
        internal void AddPlugin(System.Windows.Forms.Control tabPage)
        {
            if (Properties.Settings.Default.IntegrationMode)
            {
                if (_integrationControl != null)
                {
                    this.Controls.Remove(_integrationControl);
                }
                this.Controls.Add(tabPage);
                _integrationControl = tabPage;
            }
            else
            {
                _workAreaTab.TabPages.Add(tabPage as TabPage);
            }
        }

        /// <summary>
        /// The integration control in integration mode; otherwise the selected tab, which is null
        /// when there are no tabs.
        /// </summary>
        internal Control SelectedPlugin
        {
            get
            {
                if (Properties.Settings.Default.IntegrationMode)
                {
                    return _integrationControl;
                }
                else
                {
                    return _workAreaTab.SelectedTab;
                }
            }
        }

        internal void SelectPlugin(Control tabPage)
        {
            _workAreaTab.SelectTab(tabPage as TabPage);
        }

        /// <summary>
        /// Visible here means present: on the form in integration mode, or among the tab pages
        /// otherwise.
        /// </summary>
        internal bool IsPluginVisible(Control _tabPage)
        {
            if (Properties.Settings.Default.IntegrationMode)
            {
                return this.Controls.Contains(_tabPage);
            }
            else
            {
                return _workAreaTab.TabPages.Contains(_tabPage as TabPage);
            }
        }

		/// <summary>
		/// If an item with the same text exists, it is returned with its image, tooltip and plugin
		/// unchanged. Otherwise a new item that starts pluginToStart is created and added to the
		/// quick menu.
		/// </summary>
		internal IQuickLaunchItem AddQuickLaunchItem(System.Drawing.Image itemImage, String ToolTipText, String itemText, String pluginToStart)
		{
            foreach (QuickLaunchItem item in quickMenu.Items)
            {
                if (item.Text == itemText)
                {
                    return item;
                } 
            }
            IQuickLaunchItem anItem = new QuickLaunchItem(itemImage, ToolTipText, itemText, MainForm.theApp.quickMenu);
			anItem.PluginToStart = pluginToStart;
            quickMenu.AddQuickLaunchItem(anItem);

			return anItem;
		}

		internal void RemoveQuickLaunchItem(IQuickLaunchItem item)
		{
            quickMenu.RemoveQuickLaunchItem(item);
        }

        /// <summary>
        /// Restores the saved quick menu item order, the counterpart of the save done on closing.
        /// </summary>
        internal void QuickMenuLoadOrder()
        {
            if (Properties.Settings.Default.IntegrationMode)
            {
                return;
            }
            quickMenu.LoadOrder();
        }

		/// <summary>
		/// Save icon calls are skipped in integration mode, where the icon is never created.
		/// </summary>
		internal void SaveIconDeactivate()
		{
            if (Properties.Settings.Default.IntegrationMode)
            {
                return;
            }
            _saveIcon.Deactivate();
		}

		internal void SaveIconActivate(IconType iconType, TimeActive timeActive, Flashing flashing)
		{
            if (Properties.Settings.Default.IntegrationMode)
            {
                return;
            }
            _saveIcon.Activate(iconType, timeActive, flashing, false);
		}
		
		/// <summary>
		/// Shows the given selector in the selector popup, outside integration mode.
		/// </summary>
		internal void SelectorGUIShowSelector(IBaseGUISelector baseGUISelector)
		{
            if (Properties.Settings.Default.IntegrationMode)
            {
                return;
            }
            _machineSelectorGUI.ShowSelector(baseGUISelector);
		}

        public bool SelectorControlVisible
        {
            get
            {
                return _machineSelectorControl.Visible;
            }
        }

		internal void OrganizeMenuItems()
		{
            if (Properties.Settings.Default.IntegrationMode)
            {
                return;
            }
            _startMenu.OrganizeMenuItems();
		}

        /// <summary>
        /// Reorders the top bar status icons outside integration mode.
        /// </summary>
        internal void OrganizeTopBarIcons()
        {
            if (Properties.Settings.Default.IntegrationMode)
            {
                return;
            }
            topBar.OrganizeIcons();
        }


		#endregion
    }
}
