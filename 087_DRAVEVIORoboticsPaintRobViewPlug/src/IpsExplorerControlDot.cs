/*
 * Hosts a WinForms control that shows a graph image of a machine's IPS devices, with a toolbar, a
 * filter panel, a search box and a device context menu. Setting MachineName finds the matching
 * IMachine in the plant structure, binds it to the IpsToDot generator, restores the default
 * exclude list and calls RequestIpsConfiguration. That call blanks the view, disables the toolbar,
 * shows progress and finally sets RootDevice on the generator. The generator reports back through
 * OnProgressUpdate, OnNewImage and OnProcessExit, so most UI setters re-post themselves with
 * BeginInvoke when called off the UI thread. _updatingConfiguration decides whether progress
 * messages are shown. _zoomState and any open menu or signals window cause incoming images to be
 * dropped, and _currentDeviceRightClickDev carries the device from a right click to the menu
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Documents;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeConverters;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using System.Drawing;
using Microsoft.Win32;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsExplorer.Properties;
using System.ComponentModel;
using Localization = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsExplorer
{
    /// <summary>
    /// The Load handler requires Parent to be a PluginBase, because that is where the owning plugin
    /// used by the progress and active-plugin calls comes from.
    /// </summary>
    public class IpsExplorerControlDot : ControlBase, IMachineTypeConverterUser
    {
        /// <summary>
        /// Delegates for cross thread operation.
        /// </summary>
        private delegate void SetImageDelegate(Stream image);
        /// <summary>
        /// Each delegate matches the signature of a method that re-posts itself through
        /// BeginInvoke. UpdateVisualDelegate is used by UnsetImage and InvokeMethod by
        /// CheckFilterState.
        /// </summary>
        private delegate void UpdateVisualDelegate();
        private delegate void ForceResetNextImageDelegate(bool value);
        private delegate void SetMouseCursorDelegate(System.Windows.Forms.Cursor cursor);
        private delegate void InvokeMethod();
        private delegate void UpdateFilterButtonsDelegate();
        private delegate void FilterChangedDelegate(List<string> excludeList);
        private delegate void SetBusyInfoDelegate(string text, bool done = false);
        private delegate void ToggleToolstripEnabledDelegate(bool value);
        private delegate void ChangeFilterBoxVisibilityDelegate(bool value);
        private delegate void DotProcessExitDelegate(string message);

        /// <summary>
        /// Suffix for saved files. Ctrl+S and the save button put the machine name and an
        /// underscore in front, so machine "M1" gives "M1_IPSconfiguration".
        /// </summary>
        private const string SAVEFILENAME = "IPSconfiguration";
        /// <summary>
        /// ENABLE and CONNECT serve both as signal names looked up on a device and as menu
        /// captions. DISABLE and DISCONNECT are only used as captions for the opposite action.
        /// </summary>
        private const string ENABLE = "Enable";
        private const string DISABLE = "Disable";
        private const string CONNECT = "Connect";
        private const string DISCONNECT = "Disconnect";

        /// <summary>
        /// Records which zoom button is held down. The repeat timer keeps zooming while the state
        /// is In or Out, and _ipsToDot_OnNewImage drops new images unless it is None.
        /// </summary>
        enum ZoomState
        {
            None = 0,
            In,
            Out
        }

        /// <summary>
        /// Order matters here. InitializeComponent creates components, which the zoom timer is
        /// added to, and the controls the Setup methods attach to. The toolbar starts disabled and
        /// is enabled by SetImage once the first image arrives.
        /// </summary>
        public IpsExplorerControlDot()
        {
            InitializeComponent();
            _zoomButtonTimer = new Timer(components);
            _ipsToDot = new IpsToDot();
            SetupIpsToDotEvents();
            SetupImageControlEvents();
            SetupZoomButtonTimer();
            SetupFilterEvents();
            ToggleToolstripEnabled(false);
            // _plugin is only assigned at Load, so progress calls made before then pass a null
            // plugin.
            Load += new EventHandler(IpsExplorerControl_Load);
            _signalsAndParams.FormClosing += new FormClosingEventHandler(_signalsAndParams_FormClosing);
        }

        #region Internal Members

        /// <summary>
        /// Passes straight through to the generator; this control keeps no copy of its own.
        /// </summary>
        public bool Active
        {
            get
            {
                return _ipsToDot.Active;
            }
            set
            {
                _ipsToDot.Active = value;
            }
        }

        /// <summary>
        /// Compares the stored plugin with the host's active plugin by reference. It depends on
        /// _plugin having been set at Load.
        /// </summary>
        public bool IsActivePlugin()
        {
            return _plugin == PluginAPI.RobView.API.Plugins.GetActivePlugin();
        }

        #endregion

        #region Event Handlers
        private void IpsExplorerControl_Load(object sender, EventArgs e)
        {
            // Requires Parent to be a PluginBase at Load time. The plugin stored here is used by
            // the progress calls and by IsActivePlugin.
            _plugin = ((PluginBase)Parent).Plugin;
        }

        /// <summary>
        /// Delegates to ProcessCommandKey with callBase true, so keys without a shortcut still
        /// reach the base class.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return ProcessCommandKey(ref msg, keyData, true);
        }

        /// <summary>
        /// Returns true when a shortcut was handled. With callBase false, unhandled keys return
        /// false instead of going to base.ProcessCmdKey, so the caller can try them elsewhere.
        /// Every shortcut is ignored while the toolbar is disabled, which is the case during a
        /// rescan.
        /// </summary>
        internal bool ProcessCommandKey(ref Message msg, Keys keyData, bool callBase)
        {
            if (toolStrip1.Enabled)
            {
                switch (keyData)
                {
                    // F3 repeats the search with the current text. Ctrl+F and Ctrl+F3 only move
                    // focus to the search box.
                    case Keys.F3:
                        FindAndCenterNode(tstbFind.Text);
                        break;
                    case Keys.F | Keys.Control:
                    case Keys.F3 | Keys.Control:
                        tstbFind.Focus();
                        break;
                    case Keys.F5:
                        // F5 rescans with no root device, just like the refresh button.
                        RequestIpsConfiguration("");
                        break;
                    case Keys.P | Keys.Control:
                        imageControl1.PrintVisible();
                        break;
                    case Keys.R | Keys.Control:
                        imageControl1.ZoomReset();
                        break;
                    case Keys.S | Keys.Control:
                        // Builds the same file name as saveButton_Click.
                        imageControl1.SaveVisibleToFile(_machine.Name + "_" + IpsExplorerControlDot.SAVEFILENAME);
                        break;
                    case Keys.T | Keys.Control:
                        // Reuses the click handler, which flips the clustering flag and starts a
                        // rescan.
                        btnToggleNodeClustering_Click(null, null);
                        break;
                    case Keys.U | Keys.Control:
                        filterBox1.ToggleFilter();
                        break;
                    case Keys.Add | Keys.Control:
                    case Keys.Oemplus | Keys.Control:
                        // Keypad and main-row plus and minus each zoom by one step, the same as a
                        // single press of a zoom button.
                        imageControl1.ZoomIn(1.0d);
                        break;
                    case Keys.Subtract | Keys.Control:
                    case Keys.OemMinus | Keys.Control:
                        imageControl1.ZoomOut(1.0d);
                        break;
                    case Keys.Left | Keys.Alt:
                        // Alt+arrow pans by 200 units in that direction. Negative X moves left and
                        // negative Y moves up.
                        imageControl1.PanDistance(new System.Windows.Vector(-200, 0));
                        break;
                    case Keys.Right | Keys.Alt:
                        imageControl1.PanDistance(new System.Windows.Vector(200, 0));
                        break;
                    case Keys.Up | Keys.Alt:
                        imageControl1.PanDistance(new System.Windows.Vector(0, -200));
                        break;
                    case Keys.Down | Keys.Alt:
                        imageControl1.PanDistance(new System.Windows.Vector(0, 200));
                        break;
                    default:
                        // Handled cases break out of the switch and reach the return true below.
                        return (callBase ? base.ProcessCmdKey(ref msg, keyData) : false);
                }
                return true;
            }
            return (callBase ? base.ProcessCmdKey(ref msg, keyData) : false);
        }

        /// <summary>
        /// These subscriptions are made once, in the constructor, and this class never removes
        /// them.
        /// </summary>
        private void SetupIpsToDotEvents()
        {
            _ipsToDot.OnNewImage += new IpsToDot.NewImageDelegate(_ipsToDot_OnNewImage);
            _ipsToDot.OnProgressUpdate += new IpsToDot.DotProgressDelegate(_ipsToDot_OnProgressUpdate);
            _ipsToDot.OnProcessExit += new IpsToDot.DotProcessExitDelegate(_ipsToDot_OnProcessExit);
        }

        /// <summary>
        /// Preview (tunnelling) events let these handlers see a click before the image control's
        /// own handlers, and mark it handled when needed.
        /// </summary>
        private void SetupImageControlEvents()
        {
            imageControl1.PreviewMouseDown += new MouseButtonEventHandler(imageControl1_PreviewMouseDown);
            imageControl1.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(imageControl1_PreviewMouseLeftButtonDown);
            imageControl1.PreviewMouseRightButtonDown += new MouseButtonEventHandler(imageControl1_PreviewMouseRightButtonDown);
            imageControl1.OnMouseHovering += new ImageControl.MouseHovering(imageControl1_OnMouseHovering);
            imageControl1.MouseMove += new System.Windows.Input.MouseEventHandler(imageControl1_MouseMove);
            imageControl1.OnZoomChanged += new ImageControl.ZoomChanged(imageControl1_OnZoomChanged);
        }

        private void SetupZoomButtonTimer()
        {
            // The first repeat waits 300 ms. _zoomButtonTimer_Tick then switches the interval to
            // 50 ms.
            _zoomButtonTimer.Interval = _initialButtonRepeatInterval;
            _zoomButtonTimer.Tick += new EventHandler(_zoomButtonTimer_Tick);
        }

        private void SetupFilterEvents()
        {
            filterBox1.OnFilterButtonClicked += new FilterBox.FilterButtonClicked(filterBox1_OnFilterButtonClicked);
        }

        /// <summary>
        /// Progress is shown only while a request is running. Once SetImage or OnProcessExit clears
        /// _updatingConfiguration, later messages are dropped.
        /// </summary>
        private void _ipsToDot_OnProgressUpdate(string message, bool done = false)
        {
           if (_updatingConfiguration)
           {
               SetBusyInfo(message, done);
           }
        }

        /// <summary>
        /// Shows the exit message through the progress API and then immediately hides the progress
        /// display and restores the cursor. It does not re-enable the toolbar; SetImage does that.
        /// </summary>
        private void _ipsToDot_OnProcessExit(string message)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new DotProcessExitDelegate(_ipsToDot_OnProcessExit), message);
                return;
            }
            PluginAPI.RobView.API.GUI.ShowProgress(message, _plugin, this);
            HideBusyScreen();
            SetBusyUpdating(false);
        }

        private void _ipsToDot_OnNewImage(System.Drawing.Image treeImage)
        {
            // The picture control reads a stream; the generator disposes its image on the next run.
            var image = new MemoryStream();
            // Encodes the image as PNG into memory, then rewinds the stream to position 0 so the
            // reader starts at the beginning.
            treeImage.Save(image, System.Drawing.Imaging.ImageFormat.Png);
            image.Position = 0;
            // The image is dropped when no machine is set, the image control is busy, a zoom
            // button is held, or the context menu or signals window is open. On this path only
            // SetImage ends the busy state.
            if (!MachineName.Equals("") && !imageControl1.Busy && _zoomState == ZoomState.None && !RightClickMenuActive())
            {
                SetImage(image);
            }
        }

        /// <summary>
        /// Normal end of a request: marshals to the UI thread, shows the stream, ends the busy
        /// state and re-enables the toolbar.
        /// </summary>
        private void SetImage(Stream image)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new SetImageDelegate(SetImage), image);
                return;
            }
            imageControl1.SetImage(image);
            HideBusyScreen();
            SetBusyUpdating(false);
            // The image host starts at 0x0 in InitializeComponent and is sized to the whole
            // control here.
            elementHost1.Size = Size;
            // Focus moves to the image only when the search box is not holding it (AllowFocus) and
            // the filter panel is closed.
            if (imageControl1.AllowFocus && !elementHostFilterBox.Visible)
                elementHost1.Focus();
            ToggleToolstripEnabled(true);
        }

        /// <summary>
        /// Re-posts itself to the UI thread, then passes the text to the host's progress display
        /// for this plugin.
        /// </summary>
        internal void SetBusyInfo(string text, bool done = false)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new SetBusyInfoDelegate(SetBusyInfo), text, done);
                return;
            }
            PluginAPI.RobView.API.GUI.ShowProgress(text, _plugin, this);
        }

        /// <summary>
        /// Called directly, without the BeginInvoke marshalling the other UI helpers use.
        /// </summary>
        internal void HideBusyScreen()
        {
            PluginAPI.RobView.API.GUI.HideProgress(_plugin);
        }

        [DesignerVisible(true)]
        [TypeConverter(typeof(IMachineTypeConverter))]
        public string MachineName
        {
            get
            {
                // Returns an empty string, not null, when no machine is selected.
                // _ipsToDot_OnNewImage relies on this to drop images.
                return _machine == null ? "" : _machine.Name;
            }
            set
            {
                try
                {
                    // When the plant structure is unavailable nothing changes, not even the
                    // current machine.
                    if (API.PlantStructure != null)
                    {
                        // The first machine whose Name exactly equals value wins. It is bound to
                        // the generator, the default filter is restored and a full rescan starts.
                        foreach (IMachine element in API.PlantStructure.GetAllElements<IMachine>())
                        {
                            if (element.Name == value)
                            {
                                _machine = element;
                                _ipsToDot.Machine = element;
                                SetDefaultFilter();
                                RequestIpsConfiguration("");
                                return;
                            }
                        }
                        // Unset machine and image
                        _machine = null;
                        _ipsToDot.Machine = null;
                        UnsetImage();
                    }
                }
                catch(Exception ex){Logger.Internal.LogException(ex);}
            }
        }

        /// <summary>
        /// Starts a rescan. An empty rootDevice means all objects; otherwise the scan is rooted at
        /// the named device. The request ends by setting RootDevice on the generator, after the
        /// view has been cleared.
        /// </summary>
        internal void RequestIpsConfiguration(string rootDevice)
        {
            // From another thread this is queued, so the filter label may update after the rest of
            // this method has run.
            CheckFilterState();

            // Sets _updatingConfiguration before the generator is touched, so its progress
            // messages are shown.
            SetBusyState();

            string message = "Scanning IPS configuration for all objects...";
            if (rootDevice != "")
            {
                message = "Scanning IPS configuration with " + rootDevice + " as root device";
            }
            SetBusyInfo(message);
            // Clears the generator's find state before the new root is assigned.
            _ipsToDot.ClearFindNext();
            _ipsToDot.RootDevice = rootDevice;
        }

        /// <summary>
        /// An empty exclude list counts as no filter: a Count of 0 shows "Filter not applied". The
        /// filter box buttons are synced to the same list.
        /// </summary>
        private void CheckFilterState()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new InvokeMethod(CheckFilterState));
                return;
            }
            if (_ipsToDot.ExcludeList.Count == 0)
            {
                filterLabel.Text = Localization.Translation.GetString("FilterNotText", "Filter not applied");
                
            }
            else {
                filterLabel.Text = Localization.Translation.GetString("FilterText", "Filter applied");
            }
            filterBox1.SetButtonsState(_ipsToDot.ExcludeList);
            
        }

        /// <summary>
        /// Runs in this order: toolbar off, then image and signals window cleared, then wait cursor
        /// shown and _updatingConfiguration set.
        /// </summary>
        private void SetBusyState()
        {
            ToggleToolstripEnabled(false);
            UnsetImage();
            SetBusyUpdating(true);
        }

        /// <summary>
        /// The flag changes at once on the calling thread, even when the cursor change has been
        /// queued to the UI thread.
        /// </summary>
        private void SetBusyUpdating(bool value)
        {
            if (value)
            {
                SetMouseCursor(System.Windows.Forms.Cursors.WaitCursor);
            }
            else
            {
                SetMouseCursor(System.Windows.Forms.Cursors.Default);
            }
            _updatingConfiguration = value;
        }

        private void homeButton_Click(object sender, EventArgs e)
        {
            RequestIpsConfiguration("");
        }

        /// <summary>
        /// A left press zooms one step at once and restarts the repeat timer. The timer calls this
        /// same handler again for as long as _zoomState stays In.
        /// </summary>
        private void zoomInButton_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // Stopping before starting resets the countdown, so each step waits a full
                // interval.
                _zoomButtonTimer.Stop();
                _zoomState = ZoomState.In;
                imageControl1.ZoomIn(1.0d);
                _zoomButtonTimer.Start();
            }
        }

        /// <summary>
        /// Releasing only clears the state. The timer stops itself on its next tick.
        /// </summary>
        private void zoomInButton_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _zoomState = ZoomState.None;
            }
        }

        private void zoomOutButton_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                _zoomButtonTimer.Stop();
                _zoomState = ZoomState.Out;
                imageControl1.ZoomOut(1.0d);
                _zoomButtonTimer.Start();
            }
        }

        private void zoomOutButton_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                _zoomState = ZoomState.None;
            }
        }

        /// <summary>
        /// The first tick after a press lowers the interval from 300 to 50 ms. Holding the button
        /// therefore gives one step, a 300 ms pause, then a step about every 50 ms. When the state
        /// is None, the interval goes back to 300 and the timer stops.
        /// </summary>
        private void _zoomButtonTimer_Tick(object sender, EventArgs e)
        {
            // Synthetic left-button arguments, so the MouseDown handlers accept the repeated call.
            System.Windows.Forms.MouseEventArgs args = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 0, 0, 0, 0);
            switch (_zoomState)
            {
                case ZoomState.None:
                    _zoomButtonTimer.Interval = _initialButtonRepeatInterval;
                    _zoomButtonTimer.Stop();
                    break;
                case ZoomState.In:
                    _zoomButtonTimer.Interval = _buttonRepeatInterval;
                    zoomInButton_MouseDown(null, args);
                    break;
                case ZoomState.Out:
                    _zoomButtonTimer.Interval = _buttonRepeatInterval;
                    zoomOutButton_MouseDown(null, args);
                    break;
            }
        }

        /// <summary>
        /// Clears the state only if it belongs to this button, so leaving zoom in does not stop a
        /// zoom out in progress.
        /// </summary>
        private void zoomInButton_MouseLeave(object sender, EventArgs e)
        {
            if (_zoomState == ZoomState.In)
            {
                _zoomState = ZoomState.None;
            }
        }

        private void zoomOutButton_MouseLeave(object sender, EventArgs e)
        {
            if (_zoomState == ZoomState.Out)
            {
                _zoomState = ZoomState.None;
            }
        }

        private void zoomToFitButton_Click(object sender, EventArgs e)
        {
            imageControl1.ZoomReset();
        }

        /// <summary>
        /// zoomFactor is a ratio. For example, 1.25 becomes 125 and is shown as "125%".
        /// </summary>
        private void imageControl1_OnZoomChanged(double zoomFactor)
        {
            UpdateZoomLabel(zoomFactor * 100);
        }

        private void UpdateZoomLabel(double value)
        {
            // The int cast truncates. For example, 0.999 becomes 99.9, which shows as "99%".
            zoomLabel.Text = ((int) value).ToString() + "%";
        }

        private void printButton_Click(object sender, EventArgs e)
        {
            imageControl1.PrintVisible();
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            // Nothing is saved without a machine, since the file name is built from its name.
            if (_machine == null)
                return;
            imageControl1.SaveVisibleToFile(_machine.Name + "_" + IpsExplorerControlDot.SAVEFILENAME);
        }

        /// <summary>
        /// The filterLabel click is wired to this handler too, so clicking the label also toggles
        /// the panel.
        /// </summary>
        private void filterConfigButton_Click(object sender, EventArgs e)
        {
            if (elementHostFilterBox.Visible)
                ShowFilterBox(false);
            else
                ShowFilterBox(true);
        }

        /// <summary>
        /// When shown, the panel is brought in front so it overlaps the image host. When hidden, it
        /// is sent to the back.
        /// </summary>
        private void ShowFilterBox(bool value)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new ChangeFilterBoxVisibilityDelegate(ShowFilterBox), value);
                return;
            }
            elementHostFilterBox.Visible = value;
            if (value)
                elementHostFilterBox.BringToFront();
            else
                elementHostFilterBox.SendToBack();
        }

        /// <summary>
        /// Resets the filter box and copies its default exclude list to the generator. It does not
        /// start a scan; the MachineName setter does that next.
        /// </summary>
        private void SetDefaultFilter()
        {
            filterBox1.SetDefaultFilter();
            _ipsToDot.ExcludeList = filterBox1.GetDefaultExcludeList();
        }

        /// <summary>
        /// Closes the panel, applies the chosen exclude list and rescans from the top. Any root
        /// device picked by a right click is discarded.
        /// </summary>
        private void filterBox1_OnFilterButtonClicked(List<string> excludeList)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new FilterChangedDelegate(filterBox1_OnFilterButtonClicked), excludeList);
                return;
            }
            ShowFilterBox(false);
            _ipsToDot.ExcludeList = excludeList;
            RequestIpsConfiguration("");
        }

        private void findButton_Click(object sender, EventArgs e)
        {
            FindAndCenterNode(tstbFind.Text);
        }

        /// <summary>
        /// Turns off AllowFocus while the search box is focused, so SetImage will not pull focus to
        /// the image.
        /// </summary>
        private void tstbFind_Enter(object sender, EventArgs e)
        {
            imageControl1.AllowFocus = false;
        }

        /// <summary>
        /// Image focus is allowed again once the search box is left.
        /// </summary>
        private void tstbFind_Leave(object sender, EventArgs e)
        {
            imageControl1.AllowFocus = true;
        }

        /// <summary>
        /// Enter and F3 both run the search. SuppressKeyPress keeps the key from reaching the text
        /// box.
        /// </summary>
        private void tstbFind_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Enter || e.KeyCode == System.Windows.Forms.Keys.F3)
            {
                FindAndCenterNode(tstbFind.Text);
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// Hides the previous center marker and focuses the image host. It then asks the generator
        /// for the node's image coordinate and centres the view only when the result is not
        /// Point.Empty.
        /// </summary>
        private void FindAndCenterNode(string searchString)
        {
            imageControl1.HideCenterMarker();
            elementHost1.Focus();
            System.Drawing.Point result = _ipsToDot.GetCoordinate(searchString);
            if (result != System.Drawing.Point.Empty)
            {
                imageControl1.SetDisplayCenterFromImagePoint(ConvertFromWinformToWPFPoint(result));
            }           
        }

        /// <summary>
        /// Truncates toward zero. For example, (12.7, -3.9) becomes (12, -3).
        /// </summary>
        private System.Drawing.Point ConvertFromWPFToWinformPoint(System.Windows.Point point)
        {
            return new System.Drawing.Point((int)point.X, (int)point.Y);
        }

        /// <summary>
        /// Integer to double, so no precision is lost.
        /// </summary>
        private System.Windows.Point ConvertFromWinformToWPFPoint(System.Drawing.Point point)
        {
            return new System.Windows.Point((int)point.X, (int)point.Y);
        }

        private void imageControl1_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Any mouse movement hides the tooltip. imageControl1_OnMouseHovering shows it again.
            toolTip1.Hide(elementHost1);
        }

        /// <summary>
        /// Any click in the image closes the filter panel.
        /// </summary>
        private void imageControl1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ShowFilterBox(false);
        }

        /// <summary>
        /// A plain left click (no Ctrl or Shift, image not busy) on a device opens the signals and
        /// parameters window for it. A click on empty space hides that window. Ctrl and Shift
        /// clicks are left to the image control.
        /// </summary>
        private void imageControl1_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!imageControl1.Busy && !CtrlPressed() &&
                !ShiftPressed())
            {
                // Position relative to the image element, the coordinate space passed to the
                // generator's hit test.
                var screenLocation = e.GetPosition(imageControl1.image);
                var winformsLocation = ConvertFromWPFToWinformPoint(screenLocation);
                string device = _ipsToDot.PointToIpsDeviceName(winformsLocation);
                // An empty string means there is no device under the point.
                if (device != "")
                {
                    if (_machine != null && _machine.IPS != null)
                    {
                        _signalsAndParams.Text = device;
                        // Image focus stays blocked while the window is open.
                        // _signalsAndParams_FormClosing allows it again.
                        imageControl1.AllowFocus = false;
                        _signalsAndParams.Show(_machine.IPS, device);
                        // Marking the event handled keeps the click from reaching the image
                        // control's own handlers.
                        e.Handled = true;
                    }
                }
                else
                {
                    _signalsAndParams.HideEx();
                }
            }
        }

        /// <summary>
        /// A right click on a device stores its name for the menu handlers and opens the context
        /// menu at the pointer.
        /// </summary>
        private void imageControl1_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!imageControl1.Busy && !CtrlPressed() && !ShiftPressed())
            {
                var screenLocation = e.GetPosition(imageControl1.image);
                var winformsLocation = ConvertFromWPFToWinformPoint(screenLocation);
                string device = _ipsToDot.PointToIpsDeviceName(winformsLocation);
                if (device != string.Empty)
                {
                    _currentDeviceRightClickDev = device;
                    // The menu items stay disabled until their captions below are set.
                    contextMenuStrip1.Enabled = false;
                    // Screen position of the canvas origin. Adding the pointer's canvas position
                    // gives a screen point: origin (100,50) plus (30,20) gives (130,70).
                    var relposition =
                        imageControl1.canvas.PointToScreen(new System.Windows.Point(0, 0));
                    System.Drawing.Point relMousePoint = new System.Drawing.Point();
                    relMousePoint.X =
                        (int)(e.GetPosition(imageControl1.canvas).X+relposition.X);
                    relMousePoint.Y =
                        (int)(e.GetPosition(imageControl1.canvas).Y+relposition.Y);
                    // Shifts the menu left by its own width when it would pass Width. For example,
                    // X 600 with menu width 170 and Width 717 gives 770 > 717, so X becomes 430.
                    if (relMousePoint.X + contextMenuStrip1.Width > Width)
                    {
                        relMousePoint.X -= contextMenuStrip1.Width;
                    }
                    contextMenuStrip1.Show(relMousePoint);
                    // The Enable item is shown only for devices that have an Enable signal. The
                    // Connect item is always shown.
                    enableToolStripMenuItem.Visible = HasSignal(device, IpsExplorerControlDot.ENABLE);
                    if (enableToolStripMenuItem.Visible)
                    {
                        bool enabled = Enabled(device);
                        // The caption names the action a click will perform, so a device that is
                        // currently enabled shows "Disable".
                        enableToolStripMenuItem.Text = (enabled ? IpsExplorerControlDot.DISABLE : IpsExplorerControlDot.ENABLE);
                    }
                    // Connected returns false on any lookup or parse failure, and the item then
                    // reads "Connect".
                    bool connected = Connected(device);
                    connectToolStripMenuItem.Text = (connected ? IpsExplorerControlDot.DISCONNECT : IpsExplorerControlDot.CONNECT);
                    contextMenuStrip1.Enabled = true;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        ///  When the SignalsAndParameters window is closed,
        ///  the image may take the focus again.
        /// </summary>
        private void _signalsAndParams_FormClosing(object sender, FormClosingEventArgs e)
        {
            imageControl1.AllowFocus = true;
        }

        /// <summary>
        /// Reads the WPF keyboard state at the time of the call. Either the left or the right key
        /// counts.
        /// </summary>
        private bool CtrlPressed()
        {
            return Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) ||
                   Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl);
        }

        private bool ShiftPressed()
        {
            return Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) ||
                   Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift);
        }

        /// <summary>
        /// While either one is open, incoming images are discarded (see _ipsToDot_OnNewImage).
        /// </summary>
        private bool RightClickMenuActive()
        {
            return contextMenuStrip1.Visible || _signalsAndParams.Visible;
        }

        /// <summary>
        /// Method for displaying a tooltip based on mouseover on a device
        /// </summary>
        /// <param name="cursorX">x position of the mouse</param>
        /// <param name="cursorY">y position of the mouse</param>
        private void imageControl1_OnMouseHovering(int cursorX, int cursorY)
        {
            // The text stays empty when there is no machine, no IPS or no device at the point. The
            // tooltip is still shown, with empty text.
            string text = String.Empty;

            var winformsLocation = new System.Drawing.Point(cursorX, cursorY);
            var device = _ipsToDot.PointToIpsDeviceName(winformsLocation);
            if (_machine != null && _machine.IPS != null)
            {
                var ipsDevice = _machine.IPS.FindDeviceByName(device);
                if (ipsDevice != null)
                {
                    text = ipsDevice.ProblemText;
                }
            }

            // Maps image coordinates to canvas coordinates and lifts the tooltip 15 units, so a
            // canvas point (200,120) shows it at (200,105).
            System.Windows.Point winformsTranslatedPoint = imageControl1.image.TranslatePoint(new System.Windows.Point(cursorX, cursorY), imageControl1.canvas);
            winformsTranslatedPoint.Y -= 15;

            // Shown for _toolTipDisplayDuration, 2000 ms, which matches the ToolTip's
            // AutoPopDelay.
            toolTip1.Show(text, this.elementHost1, ConvertFromWPFToWinformPoint(winformsTranslatedPoint), _toolTipDisplayDuration);
        }

        /// <summary>
        /// Reads the device's Connect signal and parses the text of its value with bool.Parse
        /// ("True" or "False", any case). A missing device or signal, a failed cast or an
        /// unparsable value is logged and gives false.
        /// </summary>
        private bool Connected(string deviceName)
        {
            if (_machine != null && _machine.IPS != null)
            {
                try
                {
                    IDevice device = _machine.IPS.FindDeviceByName(deviceName);
                    var connected = (IIPSSignal)device.FindSignalByName(IpsExplorerControlDot.CONNECT);
                    return bool.Parse(connected.Value.ToString());
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                }
            }
            return false;
        }

        /// <summary>
        /// Same as Connected, but reads the Enable signal.
        /// </summary>
        private bool Enabled(string deviceName)
        {
            if (_machine != null && _machine.IPS != null)
            {
                try
                {
                    IDevice device = _machine.IPS.FindDeviceByName(deviceName);
                    var enable = (IIPSSignal)device.FindSignalByName(IpsExplorerControlDot.ENABLE);
                    return bool.Parse(enable.Value.ToString());
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                }
            }
            return false;
        }

        /// <summary>
        /// True only when both the device and the named signal are found. Any exception, including
        /// one from a null _machine or a missing device, gives false without logging.
        /// </summary>
        private bool HasSignal(string deviceName, string signalName)
        {
            try
            {
                var connected = _machine.IPS.FindDeviceByName(deviceName).FindSignalByName(signalName);
                if (connected == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Rescans with the right-clicked device as the root, provided one was stored.
        /// </summary>
        private void rootToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_currentDeviceRightClickDev != "")
            {
                RequestIpsConfiguration(_currentDeviceRightClickDev);
            }
        }

        /// <summary>
        /// Sets the whole control's cursor, on the UI thread.
        /// </summary>
        internal void SetMouseCursor(System.Windows.Forms.Cursor cursor)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new SetMouseCursorDelegate(SetMouseCursor), cursor);
                return;
            }
            Cursor = cursor;
        }

        /// <summary>
        /// Marshals to the UI thread and sets AllowImageInitialization on the image control.
        /// </summary>
        internal void ForceResetNextImage(bool value)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new ForceResetNextImageDelegate(ForceResetNextImage), value);
                return;
            }
            imageControl1.AllowImageInitialization = value;
        }

        /// <summary>
        /// The toolbar's Enabled state also gates every keyboard shortcut in ProcessCommandKey.
        /// </summary>
        internal void ToggleToolstripEnabled(bool value)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new ToggleToolstripEnabledDelegate(ToggleToolstripEnabled), value);
                return;
            }
            toolStrip1.Enabled = value;
        }

        /// <summary>
        /// Tag holds the clustering state as a boxed bool, set to false in InitializeComponent. The
        /// handler flips it together with the icon, passes the new value to the generator and
        /// starts a full rescan.
        /// </summary>
        private void btnToggleNodeClustering_Click(object sender, EventArgs e)
        {
            // The unboxing casts here and below require Tag to remain a bool.
            if ((bool)btnToggleNodeClustering.Tag)
            {
                btnToggleNodeClustering.Tag = false;
                btnToggleNodeClustering.Image = Resources.nodeClusterAdd2_24;
            }
            else
            {
                btnToggleNodeClustering.Tag = true;
                btnToggleNodeClustering.Image = Resources.nodeClusterRemove24;
            }
            _ipsToDot.NodeClustering = (bool)btnToggleNodeClustering.Tag;
            SetNodeClusteringToolTip();
            RequestIpsConfiguration("");
        }

        /// <summary>
        /// The tooltip names what the next click does, so while clustering is on it offers "Disable
        /// Node Clustering".
        /// </summary>
        private void SetNodeClusteringToolTip()
        {
            if ((bool)btnToggleNodeClustering.Tag)
            {
                btnToggleNodeClustering.ToolTipText = Localization.Translation.GetString("DisableNodeClusteringToolTipTex", "Disable Node Clustering");
            }
            else
            {
                btnToggleNodeClustering.ToolTipText = Localization.Translation.GetString("EnableNodeClusteringToolTipTex", "Enable Node Clustering");
            }
        }

        /// <summary>
        /// On the UI thread, closes the signals window, clears the image and hides the find marker.
        /// </summary>
        internal void UnsetImage()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new UpdateVisualDelegate(UnsetImage));
                return;
            }
            _signalsAndParams.HideEx();
            imageControl1.UnsetImage();
            imageControl1.HideCenterMarker();
        }

        #endregion

        /// <summary>
        /// Flips the Connect signal of the right-clicked device and asks the generator to redraw.
        /// Busy state is set first. On success it is left for the next image to clear; on failure
        /// it is ended here and the toolbar is re-enabled.
        /// </summary>
        private void connectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // RightClicMenuClick
            if (_currentDeviceRightClickDev != string.Empty && _machine != null &&
                _machine.IPS != null)
            {
                try
                {
                    SetBusyState();
                    // The old value is read first so the opposite is written. A connected device
                    // (true) is written as false.
                    var connectedBefore = Connected(_currentDeviceRightClickDev);
                    var device = (IIPSSignal)_machine.IPS.FindDeviceByName(_currentDeviceRightClickDev).FindSignalByName(IpsExplorerControlDot.CONNECT);
                    device.Value = (!connectedBefore);
                    _ipsToDot.DrawImage();
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                    // Writes the localized message to the operator log, with the device name
                    // filling {0}.
                    Logger.Operator.LogMessage(true, Severity.Error, Localization.Translation.GetString("PluginName.IPS Explorer"), Localization.Translation.GetString("FailedToConnect", "Failed to set Connect/Disconnect on {0}"), _currentDeviceRightClickDev);
                    SetBusyUpdating(false);
                    ToggleToolstripEnabled(true);
                }
            }
        }

        /// <summary>
        /// Same flow as connectToolStripMenuItem_Click, but toggles the Enable signal.
        /// </summary>
        private void enableToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_currentDeviceRightClickDev != "" && _machine != null && _machine.IPS != null)
            {
                try
                {
                    SetBusyState();
                    var enableBefore = Enabled(_currentDeviceRightClickDev);
                    var device = (IIPSSignal)_machine.IPS.FindDeviceByName(_currentDeviceRightClickDev).FindSignalByName(IpsExplorerControlDot.ENABLE);
                    device.Value = (!enableBefore);
                    _ipsToDot.DrawImage();
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                    Logger.Operator.LogMessage(true, Severity.Error, Localization.Translation.GetString("PluginName.IPS Explorer"), Localization.Translation.GetString("FailedToEnable", "Failed to set Enable/Disable on {0}"), _currentDeviceRightClickDev);
                    SetBusyUpdating(false);
                    ToggleToolstripEnabled(true);
                }
            }
        }

        /// <summary>
        /// Reapplies the localized texts: the filter box, the clustering tooltip and the filter
        /// label.
        /// </summary>
        public override void OnTranslation(string language)
        {
            filterBox1.Translate();
            SetNodeClusteringToolTip();
            CheckFilterState();
        }

        #region Public Members

        /// <summary>
        /// Passed through to the generator. Changing it does not start a rescan from this control.
        /// </summary>
        [DesignerVisible(true)]
        public IpsToDot.GraphGenTool GraphGenToolAlgo
        {
            get
            {
                return _ipsToDot.GraphGenToolAlgo;
            }
            set
            {
                _ipsToDot.GraphGenToolAlgo = value;
            }
        }

        /// <summary>
        /// Passed through to the generator without starting a rescan.
        /// </summary>
        [DesignerVisible(true)]
        public IpsToDot.GraphPicType GraphicType
        {
            get
            {
                return _ipsToDot.GraphicType;
            }
            set
            {
                _ipsToDot.GraphicType = value;
            }
        }

        /// <summary>
        /// Exposes the host API's plant structure, the same source the MachineName setter searches.
        /// </summary>
        public IPlantStructure PlantStructure
        {
            get
            {
                return API.PlantStructure;
            }
        }
        
        #endregion

        /// <summary>
        /// Set on each right click on a device and read by the context menu handlers. It stays
        /// empty until the first such click.
        /// </summary>
        private string _currentDeviceRightClickDev = ""; // Used for device right click menu
        
        /// <summary>
        /// Display time in milliseconds, passed to ToolTip.Show.
        /// </summary>
        private int _toolTipDisplayDuration = 2000; // Tooltip duration, ms

        /// <summary>
        /// Zoom repeat delays in milliseconds: the wait before the first repeat, then the wait
        /// between later repeats.
        /// </summary>
        private int _initialButtonRepeatInterval = 300;
        private int _buttonRepeatInterval = 50;
        
        #region Protected Members

        /// <summary>
        /// Hides the host progress display first, then disposes the parts this control owns.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            HideBusyScreen();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (_signalsAndParams != null)
            {
                // The handler is unsubscribed before disposal, and the field is nulled so a second
                // call skips this block.
                _signalsAndParams.FormClosing -= _signalsAndParams_FormClosing;
                _signalsAndParams.Dispose();
                _signalsAndParams = null;
            }
            if(imageControl1 != null)
                imageControl1.Dispose();
            base.Dispose(disposing);
            // The generator is disposed after base.Dispose, once the control itself has been torn
            // down.
            if(_ipsToDot != null)
                _ipsToDot.Dispose();
            if (elementHost1 != null)
                elementHost1.Dispose();
            if (toolTip1 != null)
            {
                toolTip1.Dispose();
                toolTip1 = null;
            }
            if (toolStrip1 != null)
            {
                toolStrip1.Dispose();
                toolStrip1 = null;
            }
        }

        #endregion

        /// <summary>
        /// Created once with the control and reused for every device that is clicked. The
        /// constructor hooks its FormClosing event, and Dispose releases it.
        /// </summary>
        internal SignalsAndParameters _signalsAndParams = new SignalsAndParameters();

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            toolTip1 = new ToolTip(components);
            contextMenuStrip1 = new ContextMenuStrip(components);
            rootToolStripMenuItem = new ToolStripMenuItem();
            connectToolStripMenuItem = new ToolStripMenuItem();
            enableToolStripMenuItem = new ToolStripMenuItem();
            toolStripTextBox1 = new ToolStripTextBox();
            toolStrip1 = new ToolStrip();
            saveButton = new ToolStripButton();
            printButton = new ToolStripButton();
            homeButton = new ToolStripButton();
            toolStripSeparator1 = new ToolStripSeparator();
            zoomInButton = new ToolStripButton();
            zoomOutButton = new ToolStripButton();
            zoomToFitButton = new ToolStripButton();
            zoomLabel = new ToolStripLabel();
            toolStripSeparator2 = new ToolStripSeparator();
            btnToggleNodeClustering = new ToolStripButton();
            filterConfigButton = new ToolStripButton();
            filterLabel = new ToolStripLabel();
            toolStripSeparator3 = new ToolStripSeparator();
            tstbFind = new ToolStripTextBox();
            findButton = new ToolStripButton();
            toolStripSeparator4 = new ToolStripSeparator();
            elementHostFilterBox = new System.Windows.Forms.Integration.ElementHost();
            filterBox1 = new FilterBox();
            elementHost1 = new System.Windows.Forms.Integration.ElementHost();

            imageControl1 = new ImageControl();
            contextMenuStrip1.SuspendLayout();
            toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolTip1
            // 
            toolTip1.AutoPopDelay = 2000;
            toolTip1.InitialDelay = 1000;
            toolTip1.ReshowDelay = 100;
            toolTip1.ShowAlways = true;
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            rootToolStripMenuItem,
            connectToolStripMenuItem,
            enableToolStripMenuItem,
            toolStripTextBox1});
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new System.Drawing.Size(170, 95);
            // 
            // rootToolStripMenuItem
            // 
            rootToolStripMenuItem.Name = "rootToolStripMenuItem";
            rootToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            rootToolStripMenuItem.Text = "Set As RootDevice";
            
            rootToolStripMenuItem.Click += new EventHandler(rootToolStripMenuItem_Click);
            // 
            // connectToolStripMenuItem
            // 
            connectToolStripMenuItem.Name = "connectToolStripMenuItem";
            connectToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            connectToolStripMenuItem.Text = IpsExplorerControlDot.CONNECT;
            connectToolStripMenuItem.Click += new EventHandler(connectToolStripMenuItem_Click);
            // 
            // enableToolStripMenuItem
            // 
            enableToolStripMenuItem.Name = "enableToolStripMenuItem";
            enableToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
            enableToolStripMenuItem.Text = IpsExplorerControlDot.ENABLE;
            enableToolStripMenuItem.Click += new EventHandler(enableToolStripMenuItem_Click);
            // 
            // toolStripTextBox1
            // 
            toolStripTextBox1.Name = "toolStripTextBox1";
            toolStripTextBox1.Size = new System.Drawing.Size(100, 23);
            toolStripTextBox1.Visible = false;
            // 
            // toolStrip1
            // 
            toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {saveButton,
            printButton,homeButton, toolStripSeparator1, zoomInButton, zoomOutButton, zoomToFitButton, zoomLabel, toolStripSeparator2,
            btnToggleNodeClustering, filterConfigButton, filterLabel, toolStripSeparator3, tstbFind, findButton, toolStripSeparator4});
            toolStrip1.Location = new System.Drawing.Point(0, 0);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Size = new System.Drawing.Size(576, 31);
            toolStrip1.TabIndex = 7;
            // 
            // saveButton
            // 
            saveButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            saveButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            saveButton.Image = DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsExplorer.Properties.Resources.save;
            saveButton.ImageScaling = ToolStripItemImageScaling.None;
            saveButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            saveButton.Name = "saveButton";
            saveButton.Size = new System.Drawing.Size(28, 28);
            saveButton.ToolTipText = "Save selection to file";
            saveButton.Click += new EventHandler(saveButton_Click);
            // 
            // printButton
            // 
            printButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            printButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            printButton.Image = DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsExplorer.Properties.Resources.printer24;
            printButton.ImageScaling = ToolStripItemImageScaling.None;
            printButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            printButton.Name = "printButton";
            printButton.Size = new System.Drawing.Size(28, 28);
            printButton.ToolTipText = "Print selection";
            printButton.Click += new EventHandler(printButton_Click);
            // 
            // homeButton
            // 
            homeButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            homeButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            homeButton.Image = DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsExplorer.Properties.Resources.refresh24;
            homeButton.ImageScaling = ToolStripItemImageScaling.None;
            homeButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            homeButton.Name = "homeButton";
            homeButton.Size = new System.Drawing.Size(28, 28);
            homeButton.ToolTipText = "Refresh IPS configuration";
            homeButton.Click += new EventHandler(homeButton_Click);
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(6, 31);
            // 
            // zoomInButton
            // 
            zoomInButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            zoomInButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            zoomInButton.Image = DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsExplorer.Properties.Resources.zoom_in24;
            zoomInButton.ImageScaling = ToolStripItemImageScaling.None;
            zoomInButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            zoomInButton.Name = "zoomInButton";
            zoomInButton.Size = new System.Drawing.Size(28, 28);
            zoomInButton.ToolTipText = "Zoom in";
            zoomInButton.MouseDown += new System.Windows.Forms.MouseEventHandler(zoomInButton_MouseDown);
            zoomInButton.MouseLeave += new EventHandler(zoomInButton_MouseLeave);
            zoomInButton.MouseUp += new System.Windows.Forms.MouseEventHandler(zoomInButton_MouseUp);
            // 
            // zoomOutButton
            // 
            zoomOutButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            zoomOutButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            zoomOutButton.Image = DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsExplorer.Properties.Resources.zoom_out24;
            zoomOutButton.ImageScaling = ToolStripItemImageScaling.None;
            zoomOutButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            zoomOutButton.Name = "zoomOutButton";
            zoomOutButton.Size = new System.Drawing.Size(28, 28);
            zoomOutButton.ToolTipText = "Zoom out";
            zoomOutButton.MouseDown += new System.Windows.Forms.MouseEventHandler(zoomOutButton_MouseDown);
            zoomOutButton.MouseLeave += new EventHandler(zoomOutButton_MouseLeave);
            zoomOutButton.MouseUp += new System.Windows.Forms.MouseEventHandler(zoomOutButton_MouseUp);
            // 
            // zoomToFitButton
            // 
            zoomToFitButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            zoomToFitButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            zoomToFitButton.Image = DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsExplorer.Properties.Resources.fit_to_size24;
            zoomToFitButton.ImageScaling = ToolStripItemImageScaling.None;
            zoomToFitButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            zoomToFitButton.Name = "zoomToFitButton";
            zoomToFitButton.Size = new System.Drawing.Size(28, 28);
            zoomToFitButton.ToolTipText = "Zoom to fit";
            zoomToFitButton.Click += new EventHandler(zoomToFitButton_Click);
            // 
            // zoomLabel
            // 
            zoomLabel.Name = "zoomLabel";
            zoomLabel.Size = new System.Drawing.Size(35, 28);
            zoomLabel.Text = "100%";
            zoomLabel.ToolTipText = "Current zoom";
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new System.Drawing.Size(6, 31);
            // 
            // btnToggleNodeClustering
            // 
            btnToggleNodeClustering.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            btnToggleNodeClustering.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnToggleNodeClustering.Image = Properties.Resources.nodeClusterAdd2_24;
            btnToggleNodeClustering.ImageScaling = ToolStripItemImageScaling.None;
            btnToggleNodeClustering.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnToggleNodeClustering.Name = "btnToggleNodeClustering";
            btnToggleNodeClustering.Size = new System.Drawing.Size(28, 28);
            btnToggleNodeClustering.Tag = false;
            btnToggleNodeClustering.Text = "Enable Node Clustering";
            btnToggleNodeClustering.Click += new EventHandler(btnToggleNodeClustering_Click);
            // 
            // filterConfigButton
            // 
            filterConfigButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            filterConfigButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            filterConfigButton.Image = Properties.Resources.funnel_preferences24;
            filterConfigButton.ImageScaling = ToolStripItemImageScaling.None;
            filterConfigButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            filterConfigButton.Name = "filterConfigButton";
            filterConfigButton.Size = new System.Drawing.Size(28, 28);
            filterConfigButton.ToolTipText = "Filter configuration";
            filterConfigButton.Click += new EventHandler(filterConfigButton_Click);
            // 
            // filterLabel
            // 
            filterLabel.Name = "filterLabel";
            filterLabel.Size = new System.Drawing.Size(75, 28);
            filterLabel.Text = "Filter applied";
            filterLabel.Click += new EventHandler(filterConfigButton_Click);
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new System.Drawing.Size(6, 31);
            // 
            // tstbFind
            // 
            tstbFind.Name = "tstbFind";
            tstbFind.Size = new System.Drawing.Size(150, 31);
            tstbFind.Enter += new EventHandler(tstbFind_Enter);
            tstbFind.Leave += new EventHandler(tstbFind_Leave);
            tstbFind.KeyDown += new System.Windows.Forms.KeyEventHandler(tstbFind_KeyDown);
            // 
            // findButton
            // 
            findButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            findButton.Image = DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsExplorer.Properties.Resources.find24;
            findButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            findButton.Name = "findButton";
            findButton.Size = new System.Drawing.Size(23, 28);
            findButton.Text = "Find IPS device";
            findButton.Click += new EventHandler(findButton_Click);
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            toolStripSeparator4.Size = new System.Drawing.Size(6, 31);
            // 
            // elementHostFilterBox
            // 
            elementHostFilterBox.Location = new System.Drawing.Point(245, 0);
            elementHostFilterBox.Name = "elementHostFilterBox";
            elementHostFilterBox.Size = new System.Drawing.Size(183, 155);
            elementHostFilterBox.TabIndex = 8;
            elementHostFilterBox.Text = "elementHost2";
            elementHostFilterBox.Visible = false;
            // 
            // filterBox1
            // 
            elementHostFilterBox.Child = filterBox1;
            // 
            // elementHost1
            // 
            elementHost1.Location = new System.Drawing.Point(0, 0);
            elementHost1.Name = "elementHost1";
            elementHost1.Size = new System.Drawing.Size(0, 0);
            elementHost1.TabIndex = 5;
            elementHost1.Text = "elementHost1";
            // 
            // imageControl1
            // 
            elementHost1.Child = imageControl1;
            // 
            // IpsExplorerControlDot
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.elementHost1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.elementHostFilterBox);
            this.Name = "IpsExplorerControlDot";
            this.Size = new System.Drawing.Size(717, 587);
            contextMenuStrip1.ResumeLayout(false);
            contextMenuStrip1.PerformLayout();
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.ComponentModel.IContainer components;
        private ToolTip toolTip1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem rootToolStripMenuItem;
        private ToolStripMenuItem connectToolStripMenuItem;
        private ToolStripMenuItem enableToolStripMenuItem;
        private ToolStripTextBox toolStripTextBox1;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private ImageControl imageControl1;
        /// <summary>
        /// Public, unlike the other designer fields, so code outside this class can reach the
        /// toolbar.
        /// </summary>
        public ToolStrip toolStrip1;
        private ToolStripButton homeButton;
        private ToolStripButton zoomInButton;
        private ToolStripButton zoomOutButton;
        private ToolStripLabel zoomLabel;
        private ToolStripButton zoomToFitButton;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton printButton;
        private ToolStripButton saveButton;
        private ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.Integration.ElementHost elementHostFilterBox;
        private FilterBox filterBox1;
        private ToolStripButton filterConfigButton;
        private ToolStripLabel filterLabel;
        private ToolStripButton btnToggleNodeClustering;
        private ToolStripButton findButton;
        private ToolStripTextBox tstbFind;
        private ToolStripSeparator toolStripSeparator4;
        /// <summary>
        /// The graph generator. This control sets its machine, exclude list, clustering flag,
        /// render options and root device, and receives images and progress from it.
        /// </summary>
        private IpsToDot _ipsToDot;
        /// <summary>
        /// True from SetBusyState until SetImage or a process exit. It decides whether progress
        /// messages are shown.
        /// </summary>
        private bool _updatingConfiguration = false;
        /// <summary>
        /// Null when no machine matched the name. Save, hit-test follow-ups and the menu handlers
        /// check it.
        /// </summary>
        private IMachine _machine;
        private IPlugin _plugin;
        /// <summary>
        /// Starts as None, the enum's zero value, so images are accepted until a zoom button is
        /// pressed.
        /// </summary>
        private ZoomState _zoomState;
        /// <summary>
        /// Created in the constructor with the components container, so components.Dispose in
        /// Dispose also releases it.
        /// </summary>
        private Timer _zoomButtonTimer;
    }
}
