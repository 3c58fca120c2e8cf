/*
 * Hosts a WinForms plugin panel for manually operating a cartridge handling system: it follows the
 * machine chosen in the machine selector, finds the ICBS option on that machine's paint process,
 * mirrors its sensors and data onto lamp buttons and labels, and sends a command when a button is
 * released. Machine changes and every command run on thread-pool threads, and each GUI update
 * method re-posts itself to the GUI thread with BeginInvoke when it is called from another thread.
 * The shared state is the active machine, the active ICBS and the selected cartridge, address and
 * IFS. Machine and CBS switching happen under lock(this), and a flag under the same lock lets only
 * one command run at a time. Setup waits until the message queue drains, and a process-wide
 * message filter forwards mouse-wheel messages to the control under the cursor.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.Options.CBS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS.Attributes;
using CalreLin = DRAVEVIO.Robotics.Paint.Controls.CalreLin;
using Localization = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;


namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CBS
{
    /// <summary>
    /// Registers the panel as a plugin and declares the "ManualOperations" access function, which
    /// UAS_OnUserLoginChanged later checks. The class also implements IMessageFilter so that it can
    /// redirect mouse-wheel input application-wide.
    /// </summary>
    [PluginInfo(
        "CBS",
        "Production",
        @"Resources.Cartridge24.png",
        null,
        Vendors.IndependentSoftwareVendor
        )]
    [UASFunction("ManualOperations", "Allow user to perform manual operations")]
    // Message filter class / Mouse Wheel fix for ComboBox
    public class CBS : PluginBase, IMessageFilter
    {
        #region Private Fields

        /// <summary>
        /// Delegate used to post Init to the GUI message queue from OnPluginInit.
        /// </summary>
        private delegate void InitDelegate();
        /// <summary>
        /// Delegate used by SetPluginEnable to re-post itself with its bool argument when it is
        /// called from a non-GUI thread.
        /// </summary>
        private delegate void SetPluginEnableDelegate(bool enable);
        /// <summary>
        /// Machine selector created in Init. Its change event drives every switch of the active
        /// machine.
        /// </summary>
        private IMachineSelector m_MachineSelector;
        /// <summary>
        /// Machine whose paint process supplies the ICBS. It is replaced only inside
        /// SetActiveMachine under lock(this), which also moves the event subscriptions from the old
        /// machine to the new one.
        /// </summary>
        private IMachine m_ActiveMachine;
        /// <summary>
        /// Active CBS option, or null when no machine is active, the machine has no paint process
        /// yet, or the paint process has no ICBS option. Most display methods dereference it, so
        /// they run only after a CBS event or a null check.
        /// </summary>
        private ICBS m_CBS;

        /// <summary>
        /// Cartridge chosen on the base plate. It stays null in address mode when the chosen
        /// address holds no cartridge.
        /// </summary>
        private ICartridge m_SelectedCartridge;
        /// <summary>
        /// Address chosen on the base plate. Its OnAddressContentChanged event is subscribed only
        /// while it is the selection.
        /// </summary>
        private IAddress m_SelectedAddress;
        /// <summary>
        /// IFS whose AddressIndex equals that of the selected address, as resolved by
        /// FindIFSFromAddress.
        /// </summary>
        private IIFS     m_SelectedIFS;

        /// <summary>
        /// True only when the logged-in user has FullAccess to "ManualOperations". Every place that
        /// enables the panel ANDs with this value.
        /// </summary>
        private bool m_ManualOperationAccess;
        /// <summary>
        /// Set just before the code itself unchecks chkSelectAll. chkSelectAll_CheckedChanged can
        /// then tell that change apart from a user click and keep the current cartridge selected on
        /// the base plate.
        /// </summary>
        private bool m_SelectAllByMe;
        /// <summary>
        /// Guard against overlapping commands. It is read and written only under lock(this) in
        /// MaintenanceOperation.
        /// </summary>
        private bool m_ExecutingOperation;

        /// <summary>
        /// Commands a button can queue. The value is boxed as the thread-pool state object and
        /// unboxed in MaintenanceOperation's switch.
        /// </summary>
        private enum Operation
        {
            /// <summary>
            /// Values after this one are numbered implicitly in declaration order.
            /// </summary>
            OpenRightGripper = 0,
            CloseRightGripper,
            OpenLeftGripper,
            CloseLeftGripper,
            MoveArmUp,
            MoveArmDown,

            MoveGripperRight,
            MoveGripperLeft,

            Servo,
            Brake,

            FillSolvent,
            FillAir,
            FillPaint,
            Clean,
            Check,
            Reset,
            
            /// <summary>
            /// Both vacuum buttons map to the single Vacuum value, which toggles according to the
            /// btnVacuum lamp.
            /// </summary>
            EmptyApplicator
            ,StationLock
            ,Vacuum
            ,RemoveAir
        }

        #endregion

        // Message filter class / Mouse Wheel fix for ComboBox
        internal static CBS theCBSPlugin;
        /// <summary>
        /// Win32 lookup of the window at a screen point. PreFilterMessage uses it to find the
        /// control under the mouse.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr WindowFromPoint(Point pt);

        /// <summary>
        /// Win32 SendMessage, used to deliver a redirected wheel message synchronously to the
        /// window under the cursor.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);

        /// <summary>
        /// Builds the designer controls, then wires the base plate's two selection events. The
        /// static theCBSPlugin therefore refers to the most recently constructed instance.
        /// </summary>
        public CBS()
        {
            // Must run first, because the following lines subscribe to basePlateControl1, which
            // InitializeComponent creates.
            InitializeComponent();
            basePlateControl1.OnCartridgeSelection += basePlateControl1_OnCartridgeSelection;
            basePlateControl1.OnAddressSelection += basePlateControl1_OnAddressSelection;
            // Message filter class / Mouse Wheel fix for ComboBox
            theCBSPlugin = this;
            // The filter is installed for the whole application thread, so PreFilterMessage sees
            // every message pumped there, not only messages for this panel.
            Application.AddMessageFilter(this);        
        }

        #region PluginBase Overrides

        /// <summary>
        /// Called when the Plugin framework has completed loading plugins.
        /// At this point all plugins has been instantiate, but its controls
        /// may or may not have been initiated.
        /// </summary>
        /// <remarks>
        /// Generaly you want to do initiate your plugin in this method in case your
        /// plugin controls behavior depends on other RobView plugins
        /// 
        /// To ensure that the initiation is done after all plugin controls are initiated
        /// you can use the system method Invoke/BeginInvoke. This will trigger you initiation
        /// code to be placed at the bottom of the Windows message queue
        /// </remarks>
        protected override void OnPluginInit()
        {
            // BeginInvoke queues Init behind the messages already pending, so other plugins'
            // controls are initialized before this panel queries the API.
            this.BeginInvoke(new InitDelegate(this.Init));
        }

        /// <summary>
        /// Sets the access state before selecting a machine, so that ClearGUIStates and
        /// SetPluginEnable see the correct m_ManualOperationAccess when they run.
        /// </summary>
        private void Init()
        {
            // Check manual operation access
            API.UAS.OnUserLoginChanged += UAS_OnUserLoginChanged;
            // Called directly once, because the login event fires only on later changes.
            this.UAS_OnUserLoginChanged();

            // Create Machine sector
            m_MachineSelector = API.PlantStructure.Selector.ShowMachineSelector(this);
            // Subscribes before replaying the current selection, so a change made between these
            // two lines still reaches the handler.
            m_MachineSelector.SelectedChangedEvent += m_MachineSelector_SelectedMachineChangedEvent;
            // Replays the machine already selected, so the panel loads it without waiting for the
            // user to change the selection.
            m_MachineSelector_SelectedMachineChangedEvent(this, new MachineSelectorEventArgs(m_MachineSelector.Selected));
        }

        /// <summary>
        /// Hands the machine to SetActiveMachine on a pool thread, so that GUI-thread callers such
        /// as Init or the selector return at once. Two quick selection changes produce two queued
        /// work items, and lock(this) serializes them.
        /// </summary>
        private void m_MachineSelector_SelectedMachineChangedEvent(object sender, MachineSelectorEventArgs e)
        {
            // Sektorn kommer från GUI tråden, implementation av denna metoden gör att denna slipper
            // invantar "tunga" GUI operationer
            ThreadPool.QueueUserWorkItem(this.SetActiveMachine, e.Machine);
        }

        #endregion

        #region GUI evens handlers

        /// <summary>
        /// Recomputes access on each login change. The panel is enabled only for FullAccess, and
        /// any other level disables it.
        /// </summary>
        private void UAS_OnUserLoginChanged()
        {
            // The chained assignment stores the same result in the access flag and in Enabled.
            // This enables the panel even without an active CBS until ClearGUIStates or
            // SetPluginEnable runs again.
            m_ManualOperationAccess = this.Enabled = API.UAS.GetAccessLevel(Plugin, "ManualOperations") == AccessLevel.FullAccess ? true : false;
        }

        /// <summary>
        /// Handles a cartridge picked on the base plate. It stores the cartridge, refreshes the
        /// cartridge panel, then finds the address holding that cartridge so the address panel
        /// matches the selection.
        /// </summary>
        private void basePlateControl1_OnCartridgeSelection(ICartridge cartridge)
        {
            try
            {
                // Update selected cartridge
                m_SelectedCartridge = cartridge;
                // Runs before the address lookup, so the cartridge details appear even if the scan
                // below throws.
                ShowSelectedCartridgeOrIFSInfo();

                // Update selected address
                IAddress selectedAddress = null;
                // A null cartridge skips the scan and leaves the selected address null.
                if (m_SelectedCartridge != null)
                {
                    // Scans every row and column of the base plate and compares each address's
                    // cartridge by reference to the selected one. For example, on a 4×6 plate the
                    // scan reads up to 24 addresses.
                    for(int row = 0; row < m_CBS.BasePlate.Rows; row++)
                    {
                        for(int column = 0; column < m_CBS.BasePlate.Columns; column++)
                        {
                            IAddress address = m_CBS.BasePlate.GetAddress(row, column);
                            if (address.Cartridge == m_SelectedCartridge)
                            {
                                selectedAddress = address;
                                break;
                            }
                        }
                    }
                }

                // The selected address is replaced even when no match is found, so a cartridge
                // that no address holds clears the address panel.
                m_SelectedAddress = selectedAddress;
                ShowSelectedAddressInfo();

            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }

            // Select all cartridges
            if (m_SelectedAddress != null && chkSelectAll.Checked)
            {
                m_SelectAllByMe = true;
                chkSelectAll.Checked = false;
            }
        }

        /// <summary>
        /// Handles an address picked on the base plate. The address determines the cartridge and
        /// the IFS, the content-change subscription moves to the new address, and then both detail
        /// panels and the lock button are refreshed.
        /// </summary>
        private void basePlateControl1_OnAddressSelection(IAddress address)
        {
            try
            {
                // Update selected cartridge and selected address
                m_SelectedCartridge = address == null ? null : address.Cartridge;
                // Unsubscribes from the previous address before replacing it, so that changes to
                // an address that is no longer shown do not trigger refreshes.
                if (m_SelectedAddress != null)
                {
                    m_SelectedAddress.OnAddressContentChanged -= m_SelectedAddress_OnAddressContentChanged;
                }

                m_SelectedAddress = address;
                // Resolves the IFS from the new address. The result is null when the address or
                // the CBS is null, or when no IFS has that AddressIndex.
                m_SelectedIFS = FindIFSFromAddress(m_SelectedAddress);

                if (m_SelectedAddress != null)
                {
                    m_SelectedAddress.OnAddressContentChanged += m_SelectedAddress_OnAddressContentChanged;
                }

                // Show info
                ShowSelectedAddressInfo();
                // Updates the cartridge/IFS panel after the IFS lookup, because in address mode
                // that panel displays m_SelectedIFS.
                ShowSelectedCartridgeOrIFSInfo();
                // The lock lamp depends on the address type, so it is refreshed on every address
                // change.
                SetLockButtonState();
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Linear search of the CBS's IFS list for the first entry with the same AddressIndex as
        /// the given address. It returns null on a null address, on a null CBS or when nothing
        /// matches.
        /// </summary>
        private DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.Options.CBS.IIFS FindIFSFromAddress(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.Options.CBS.IAddress address)
        {
          if (address != null && m_CBS != null)
          {
            foreach (IIFS iFS in m_CBS.IFSes)
            {
              if (iFS.AddressIndex == address.AddressIndex)
              {
                return iFS;
              }
            }
          }
          return null;
        }

        /// <summary>
        /// Raised by the selected address when its content changes, so the address panel shows the
        /// new type, access and cartridge.
        /// </summary>
        private void m_SelectedAddress_OnAddressContentChanged(IAddress address)
        {
            ShowSelectedAddressInfo();
        }

        /// <summary>
        /// Fills the details group either from the selected cartridge (cartridge mode) or from the
        /// selected IFS (address mode). Unknown or missing values are shown as "...".
        /// </summary>
        private void ShowSelectedCartridgeOrIFSInfo()
        {
            // Check state
            if (m_ActiveMachine == null || m_ActiveMachine.Controller.Connected == false)
            {
                return;
            }

            // Check thread context to ensure that it is executed in the GUI thread
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(ShowSelectedCartridgeOrIFSInfo));
                return;
            }

            // Update gui state
            try
            {
                // The Cartridge radio button chooses the source. The same group displays the IFS
                // in address mode.
                if (rbCartridge.Checked)
                {
                    groupBox4.Enabled = (m_SelectedCartridge != null);
                    if (m_SelectedCartridge != null)
                    {
                        // Converts the controller clock into seconds since the start of the week,
                        // with Monday as day 0. For example, Tuesday 01:02:03 gives 3 + 2×60 +
                        // 1×3600 + (2−1)×86400 = 90123.
                        int now = m_ActiveMachine.Controller.DateTime.Second;
                        now += m_ActiveMachine.Controller.DateTime.Minute * 60;
                        now += m_ActiveMachine.Controller.DateTime.Hour * 60 * 60;
                        now += ((int)m_ActiveMachine.Controller.DateTime.DayOfWeek - 1) * 60 * 60 * 24;
                        // Elapsed time is now minus LastFillTime, which therefore has to be on the
                        // same weekly-seconds scale. A LastFillTime of 0 displays 00:00:00. For
                        // example, 90123 − 86400 = 3723 seconds displays 01:02:03.
                        TimeSpan lastFillTime = new TimeSpan(0, 0, 0, m_SelectedCartridge.LastFillTime != 0 ? now - m_SelectedCartridge.LastFillTime : 0);

                        string material = null;

                        IPaint paintProcess = m_ActiveMachine.GetProcess<IPaint>();
                        if (paintProcess != null)
                        {
                            // Guards the indexer. An index at or beyond Count logs a warning and
                            // leaves material null, so the Material field shows empty text.
                            if (paintProcess.Materials.Count > m_SelectedCartridge.Material)
                            {
                                // A positive index shows the alias of that paint material. Zero or
                                // less is cast to CavityState and shown by its enum name.
                                material = m_SelectedCartridge.Material > 0 ? paintProcess.Materials[m_SelectedCartridge.Material].Alias : ((CavityState)m_SelectedCartridge.Material).ToString();
                            }
                            else
                            {
                                Logger.Internal.LogMessage(Severity.Warning, m_ActiveMachine.Name, "CBS - Cartridge: Internal paint process does not include Material[{0}]", m_SelectedCartridge.Material);
                            }
                        }
                        else
                        {
                            // Without a paint process there is no material list, so the raw index
                            // is shown.
                            material = m_SelectedCartridge.Material.ToString();
                        }

                        txtGlobalID.Text = m_SelectedCartridge.GlobalID.ToString();
                        txtMaterial.Text = material;
                        // Volume is rounded to two decimals for display, for example 3.14159 shows
                        // as 3.14.
                        txtVolume.Text = Math.Round(m_SelectedCartridge.Volume, 2).ToString();
                        txtLastFillTime.Text = lastFillTime.ToString();
                        txtTimesFilled.Text = m_SelectedCartridge.TimesFilled.ToString();
                        txtTimesCleaned.Text = m_SelectedCartridge.TimesCleaned.ToString();
                        txtTimesFTCleaned.Text = m_SelectedCartridge.TimesFTCleaned.ToString();
                    }
                    else
                    {
                        // With no cartridge every field shows "...", and the group was disabled
                        // above.
                        txtGlobalID.Text = txtMaterial.Text = txtVolume.Text = txtLastFillTime.Text = txtTimesFilled.Text = txtTimesCleaned.Text = txtTimesFTCleaned.Text = "...";
                    }
                }
                else
                {
                    groupBox4.Enabled = (m_SelectedIFS != null);
                    if (m_SelectedIFS != null)
                    {
                        // Same weekly-seconds conversion as in the cartridge branch, applied to
                        // the IFS fill time.
                        int now = m_ActiveMachine.Controller.DateTime.Second;
                        now += m_ActiveMachine.Controller.DateTime.Minute * 60;
                        now += m_ActiveMachine.Controller.DateTime.Hour * 60 * 60;
                        now += ((int)m_ActiveMachine.Controller.DateTime.DayOfWeek - 1) * 60 * 60 * 24;
                        TimeSpan lastFillTime = new TimeSpan(0, 0, 0, m_SelectedIFS.LastFillTime != 0 ? now - m_SelectedIFS.LastFillTime : 0);

                        string material = null;

                        IPaint paintProcess = m_ActiveMachine.GetProcess<IPaint>();
                        if (paintProcess != null)
                        {
                            if (paintProcess.Materials.Count > m_SelectedIFS.Material)
                            {
                                // Same material resolution as for cartridges: a positive index
                                // gives a paint alias, and zero or less gives a CavityState name.
                                material = m_SelectedIFS.Material > 0 ? paintProcess.Materials[m_SelectedIFS.Material].Alias : ((CavityState)m_SelectedIFS.Material).ToString();
                            }
                            else
                            {
                                Logger.Internal.LogMessage(Severity.Warning, m_ActiveMachine.Name, "CBS - IFS: Internal paint process does not include Material[{0}]", m_SelectedIFS.Material);
                            }
                        }
                        else
                        {
                            material = m_SelectedIFS.Material.ToString();
                        }

                        // An IFS has no global ID or volume here, so these two fields show "...".
                        txtGlobalID.Text = "...";
                        txtMaterial.Text = material;
                        txtVolume.Text = "...";
                        txtLastFillTime.Text = lastFillTime.ToString();
                        txtTimesFilled.Text = m_SelectedIFS.TimesFilled.ToString();
                        txtTimesCleaned.Text = m_SelectedIFS.TimesCleaned.ToString();
                        txtTimesFTCleaned.Text = m_SelectedIFS.TimesFTCleaned.ToString();
                    }
                    else
                    {
                        txtGlobalID.Text = txtMaterial.Text = txtVolume.Text = txtLastFillTime.Text = txtTimesFilled.Text = txtTimesCleaned.Text = txtTimesFTCleaned.Text = "...";
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Shows type, access and held cartridge of the selected address. Like the cartridge panel,
        /// it does nothing while no machine is connected.
        /// </summary>
        private void ShowSelectedAddressInfo()
        {
            try
            {
                // Check state
                if (m_ActiveMachine == null || m_ActiveMachine.Controller.Connected == false)
                {
                    return;
                }

                // Check thread context to ensure that it is executed in the GUI thread
                if (InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(ShowSelectedAddressInfo));
                    return;
                }

                // Update gui state
                groupBox5.Enabled = (m_SelectedAddress != null) && rbAddress.Checked; 
                
                if (m_SelectedAddress != null)
                {
                    txtType.Text = m_SelectedAddress.Type.ToString();
                    txtAccess.Text = m_SelectedAddress.Access.ToString();
                    // An empty address shows "..." instead of a cartridge ID.
                    txtCartridge.Text = (m_SelectedAddress.Cartridge != null) ? m_SelectedAddress.Cartridge.GlobalID.ToString() : "...";
                }
                else
                {
                    txtType.Text = txtAccess.Text = txtCartridge.Text = "...";
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Resets the panel when the active CBS changes: it empties the material list, turns off
        /// button lamps and sets the enabled state and the visibility of select-all.
        /// </summary>
        private void ClearGUIStates()
        {
            // Check thread context to ensure that it is executed in the GUI thread
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(ClearGUIStates));
                return;
            }

            // Clearing here comes before EnumerateMaterials refills the list. SetActiveCBS calls
            // the two in that order, and their BeginInvoke posts keep that order.
            cbMaterials.Items.Clear();
            // Only top-level controls and direct children of group boxes are visited. Lamps inside
            // other containers, such as the handler and base plate controls, are left unchanged.
            foreach (Control control in Controls)
            {
                // Button 
                if (control is CalreLin.CalreLin1)
                {
                    ((CalreLin.CalreLin1)control).LampOn = false;
                }
                // Group
                else if (control is GroupBox)
                {
                    foreach (Control c in control.Controls)
                    {
                        if (c is CalreLin.CalreLin1)
                        {
                            ((CalreLin.CalreLin1)c).LampOn = false;
                        }
                    }
                }
            }
            // Without a CBS, or without FullAccess, the whole panel is disabled.
            this.Enabled = (m_CBS != null) && m_ManualOperationAccess;

            // chkSelectAll is shown whenever a CBS exists, even in address mode.
            // rbCartridge_CheckedChanged sets its visibility again when the mode changes.
            chkSelectAll.Visible = m_CBS != null;
            lblHandlerState.Text = "...";
        }

        #endregion

        #region Plugin Logic

        /// <summary>
        /// Switches to the given machine on a pool thread. It moves the ConnectionChanged and
        /// ProcessCreated subscriptions, finds the ICBS option if a paint process exists, and
        /// otherwise waits for ProcessCreated to call this method again. SetActiveCBS is always
        /// called at the end, with null when no CBS was found.
        /// </summary>
        private void SetActiveMachine(object sender)
        {
            try
            {
                // A non-IMachine or null state object gives a null machine, which ends with
                // SetActiveCBS(null) and a cleared, disabled panel.
                IMachine machine = sender as IMachine;

                ICBS cbs = null;

                // Serializes overlapping pool calls, for example a selection change and a
                // ProcessCreated callback, so the subscriptions always belong to the single
                // current machine.
                lock (this)
                {
                    // Unregisted events
                    if (m_ActiveMachine != null)
                    {
                        m_ActiveMachine.ProcessCreated -= m_ActiveMachine_ProcessCreated;
                        m_ActiveMachine.ConnectionChanged -= m_ActiveMachine_ConnectionChanged;
                    }

                    // Registre events
                    m_ActiveMachine = machine;
                    // A machine without a controller gets no subscriptions and no CBS.
                    if (m_ActiveMachine != null && m_ActiveMachine.Controller != null)
                    {
                        m_ActiveMachine.ConnectionChanged += m_ActiveMachine_ConnectionChanged;

                        // Get/Wait for Paint process creation
                        m_ActiveMachine.ProcessCreated -= m_ActiveMachine_ProcessCreated;
                        // A null result means the paint process does not exist yet, and the else
                        // branch waits for its creation.
                        IPaint paint = m_ActiveMachine.GetProcess<IPaint>();
                        if (paint != null)
                        {
                            cbs = GetCBSOption(paint);
                            // A paint process without an ICBS option leaves cbs null, and the user
                            // is told once through a posted message box.
                            if (cbs == null)
                            {
                                //Check if plugin to avoid random workthreadpool exception
                                Extensions.BeginInvokeCheckDisposed(this, () =>
                                {
                                    if (Visible)
                                    {
                                        MessageBox.Show("This machine doesn't have the CompactCBS or CompactCBS II option installed");
                                    }
                                });
                            }
                        }
                        else
                        {
                            // Removing before adding keeps at most one ProcessCreated subscription
                            // from this plugin, however many times this branch runs.
                            m_ActiveMachine.ProcessCreated -= m_ActiveMachine_ProcessCreated;
                            m_ActiveMachine.ProcessCreated += m_ActiveMachine_ProcessCreated;
                        }
                    }

                    // Update
                    SetActiveCBS(cbs);
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Enables the panel for a connected controller, but only if the user also has
        /// manual-operation access. It re-posts itself to the GUI thread with its argument when
        /// needed.
        /// </summary>
        private void SetPluginEnable(bool enable)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new SetPluginEnableDelegate(this.SetPluginEnable), enable);
                return;
            }

            this.Enabled = enable && m_ManualOperationAccess;
        }

        /// <summary>
        /// Reacts only to connection changes whose content is the controller. Other content types
        /// are ignored.
        /// </summary>
        private void m_ActiveMachine_ConnectionChanged(IMachine sender, object content, bool connected)
        {
            // Enable
            if (content is DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.IController)
            {
                // Set gui status
                SetPluginEnable(connected);
            }
        }

        /// <summary>
        /// A new process can be the awaited paint process, so the whole machine setup runs again on
        /// a pool thread.
        /// </summary>
        private void m_ActiveMachine_ProcessCreated(IMachine element, IProcess content)
        {
            ThreadPool.QueueUserWorkItem(this.SetActiveMachine, element);
        }

        /// <summary>
        /// Replaces the active CBS. It first unsubscribes from the old CBS while m_CBS still refers
        /// to it, then refreshes layout and lamps, passes the CBS to the child controls, reloads
        /// materials and subscribes to the new CBS.
        /// </summary>
        private void SetActiveCBS(ICBS cbs)
        {
            lock (this)
            {
                // Unregistre CBS event handlers
                RemoveCBSEvents();

                // Declare fields
                m_CBS = cbs;

                // Update gui state
                UpdateGUI();
                // Runs after UpdateGUI. Both post to the GUI thread in call order when invoked
                // from a pool thread.
                ClearGUIStates();

                // Upadte others
                basePlateControl1.SetActiveCBS(m_CBS);
                handlerControl1.SetActiveCBS(m_CBS);
                // Refills the material list that ClearGUIStates emptied. See ClearGUIStates for
                // the ordering.
                EnumerateMaterials();

                // Registre CBS event handlers
                SetupCBSEvents();
            }
        }

        /// <summary>
        /// Arranges the arm group for the CBS variant. CompactCBS, or no CBS, shows one brake
        /// button. CompactCBS_II shows a disabled angle brake and a disabled second brake. Any
        /// other CBSType leaves the layout unchanged.
        /// </summary>
        private void UpdateGUI()
        {
            // Check thread context to ensure that it is executed in the GUI thread
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(UpdateGUI));
                return;
            }

            // Update gui control
            if ((m_CBS == null) || m_CBS.CBSType == CBSType.CompactCBS)
            {
                // These coordinates equal the designer defaults, so switching back from a
                // CompactCBS_II layout restores the original positions.
                this.btnServo.Location = new Point(268, 25);
                this.lbServo.Location = new Point(322, 40);
                this.btnBrake.Location = new Point(268, 81);
                this.lbBrake1.Location = new Point(322, 96);

                this.lbBrake1.Text = "Brake";
                this.btnBrake.Enabled = true;

                this.btnBrake2.Visible = false;
                this.lbBrake2.Visible = false;
            }
            else if (m_CBS.CBSType == CBSType.CompactCBS_II)
            {
                this.btnServo.Location = new Point(177, 25);
                this.lbServo.Location = new Point(231, 40);
                this.btnBrake.Location = new Point(311, 25);
                this.lbBrake1.Location = new Point(365, 40);

                this.lbBrake1.Text = Localization.Translation.GetString("Angle Brake");
                // In CompactCBS_II both brake buttons are disabled, so the operator cannot press
                // them. Their lamps still follow the brake states in SetDataLampsState.
                this.btnBrake.Enabled = false;

                this.btnBrake2.Visible = true;
                this.lbBrake2.Visible = true;
                // btnBrake2 has no ButtonReleased handler in InitializeComponent. Its lamp
                // reflects the vertical-axis brake.
                this.btnBrake2.Enabled = false;
            }
        }

        /// <summary>
        /// Subscribes to the CBS events that drive the lamps and labels. It calls RemoveCBSEvents
        /// first, so repeated calls do not add duplicate handlers.
        /// </summary>
        private void SetupCBSEvents()
        {
            if (m_CBS != null)
            {
                RemoveCBSEvents();
                m_CBS.OnCBSDataChanged += m_CBS_OnCBSDataChanged;
                m_CBS.OnArmChanged += m_CBS_OnArmChanged;
                m_CBS.OnStateChanged += m_CBS_OnStateChanged;
                m_CBS.OnCartridgeChanged += m_CBS_OnCartridgeChanged;
                m_CBS.OnIFSChanged += m_CBS_OnIFSChanged;

                m_CBS.OnSemiAutomaticOperationChanged += m_CBS_OnSemiAutomaticOperationChanged;
            }
        }

        /// <summary>
        /// Unsubscribes the same six handlers that SetupCBSEvents adds. A null CBS makes this a
        /// no-op.
        /// </summary>
        private void RemoveCBSEvents()
        {
            if (m_CBS != null)
            {
                m_CBS.OnCBSDataChanged -= m_CBS_OnCBSDataChanged;
                m_CBS.OnArmChanged -= m_CBS_OnArmChanged;
                m_CBS.OnStateChanged -= m_CBS_OnStateChanged;
                m_CBS.OnCartridgeChanged -= m_CBS_OnCartridgeChanged;
                m_CBS.OnIFSChanged -= m_CBS_OnIFSChanged;

                m_CBS.OnSemiAutomaticOperationChanged -= m_CBS_OnSemiAutomaticOperationChanged;
            }
        }

        /// <summary>
        /// Lights the button of the semi-automatic operation in progress in green. Lighting one
        /// button does not reset the others. None leaves all buttons as they are, and any other
        /// value grays and unlights all five.
        /// </summary>
        private void m_CBS_OnSemiAutomaticOperationChanged(ICBS cbs)
        {
            switch (cbs.SemiAutomaticOperation)
            {
                case SemiAutomaticOperation.Clean:
                    btnClean.Color = CalreLin.CalreLin1.ButtonColor.GreenLight;
                    btnClean.LampOn = true;
                    break;
                case SemiAutomaticOperation.FillAir:
                    btnFillAir.Color = CalreLin.CalreLin1.ButtonColor.GreenLight;
                    btnFillAir.LampOn = true;
                    break;
                case SemiAutomaticOperation.FillPaint:
                    btnFillPaint.Color = CalreLin.CalreLin1.ButtonColor.GreenLight;
                    btnFillPaint.LampOn = true;
                    break;
                case SemiAutomaticOperation.FillSolvent:
                    btnFillSolvent.Color = CalreLin.CalreLin1.ButtonColor.GreenLight;
                    btnFillSolvent.LampOn = true;
                    break;
                case SemiAutomaticOperation.Check:
                    btnIntegrityCheck.Color = CalreLin.CalreLin1.ButtonColor.GreenLight;
                    btnIntegrityCheck.LampOn = true;
                    break;
                case SemiAutomaticOperation.None:
                    break;
                default:
                    btnFillAir.Color = CalreLin.CalreLin1.ButtonColor.Gray;
                    btnFillPaint.Color = CalreLin.CalreLin1.ButtonColor.Gray;
                    btnFillSolvent.Color = CalreLin.CalreLin1.ButtonColor.Gray;
                    btnClean.Color = CalreLin.CalreLin1.ButtonColor.Gray;
                    btnIntegrityCheck.Color = CalreLin.CalreLin1.ButtonColor.Gray;

                    btnFillAir.LampOn = false;
                    btnFillPaint.LampOn = false;
                    btnFillSolvent.LampOn = false;
                    btnClean.LampOn = false;
                    btnIntegrityCheck.LampOn = false;
                    break;
            }
        }

        /// <summary>
        /// IFS data changed on the CBS, so the details panel is re-read. This has a visible effect
        /// only in address mode with an IFS selected.
        /// </summary>
        private void m_CBS_OnIFSChanged(ICBS cbs)
        {
            ShowSelectedCartridgeOrIFSInfo();
        }

        /// <summary>
        /// Cartridge data changed, so the details panel is re-read from the selected cartridge.
        /// </summary>
        private void m_CBS_OnCartridgeChanged(ICBS cbs)
        {
            ShowSelectedCartridgeOrIFSInfo();
        }

        /// <summary>
        /// Adds every material of the active machine's paint process to the combo box, whose
        /// selection FillPaint later reads. It adds without clearing when a machine exists and
        /// relies on ClearGUIStates having emptied the list first.
        /// </summary>
        private void EnumerateMaterials()
        {
            // Check thread context to ensure that it is executed in the GUI thread
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(EnumerateMaterials));
                return;
            }

            // Update gui control
            if (m_ActiveMachine != null)
            {
                IPaint paint = m_ActiveMachine.GetProcess<IPaint>();
                if (paint != null)
                {
                    foreach (IMaterial material in paint.Materials)
                    {
                        cbMaterials.Items.Add(material);
                    }
                }
            }
            else
            {
                cbMaterials.Items.Clear();
            }
        }

        /// <summary>
        /// State changes only update the state label, re-posted to the GUI thread.
        /// </summary>
        private void m_CBS_OnStateChanged(ICBS cbs)
        {
            UpdateHandlerState();
        }

        /// <summary>
        /// General CBS data changes refresh the applicator and brake lamps and the station lock
        /// lamp. The null check skips events that arrive after SetActiveCBS(null).
        /// </summary>
        private void m_CBS_OnCBSDataChanged(ICBS cbs)
        {
            if (m_CBS != null)
            {
                SetDataLampsState();
                SetLockButtonState();
            }
        }

        /// <summary>
        /// Copies the servo, brake and applicator flags from the CBS to their lamps. The Servo,
        /// Brake, Vacuum and RemoveAir commands read these lamps to decide which way to toggle.
        /// </summary>
        private void SetDataLampsState()
        {
            // Check thread context to ensure that it is executed in the GUI thread
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(SetDataLampsState));
                return;
            }

            // Update gui control
            btnServo.LampOn = m_CBS.ServoEnable;
            btnBrake.LampOn = m_CBS.BrakeAngleAxis;
            btnBrake2.LampOn = m_CBS.BrakeVerticalAxis;
            // The vacuum lamp shows the negated Vacuum flag. For example, Vacuum false lights the
            // lamp, and MaintenanceOperation then sends VacuumOff on the next press.
            btnVacuum.LampOn = !m_CBS.Vacuum;
            btnVacuumPS.LampOn = m_CBS.VacuumPS;
            btnRemoveAir.LampOn = m_CBS.RemoveAir;
        }

        /// <summary>
        /// Shows the lock state of the selected station. A lamp and the text Locked or Unlocked
        /// appear only when the selected address is a SpecialStation, and every other case shows
        /// "...".
        /// </summary>
        private void SetLockButtonState()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(SetLockButtonState));
                return;
            }

            // Statcion lock supported by all address types except from UnusedStation and RegularStation
            if (m_SelectedAddress == null || m_SelectedAddress.Type != AddressType.SpecialStation)
            {
                this.btnLock.LampOn = false;
                this.label28.Text = "...";
                this.label28.Enabled = false;
            }
            else
            {
                // The lamp stores the queried state. StationLock later sends its negation to
                // toggle the lock.
                this.btnLock.LampOn = m_CBS.StationLockState(this.m_SelectedAddress);
                this.label28.Text = this.btnLock.LampOn ? "Locked" : "Unlocked";
                this.label28.Enabled = true;
            }
        }

        /// <summary>
        /// Arm and gripper sensor changes refresh the arm lamps. Exceptions are logged so that the
        /// raising code is not affected.
        /// </summary>
        private void m_CBS_OnArmChanged(ICBS cbs)
        {
            try
            {
                if (m_CBS != null)
                {
                    SetArmLampsState();
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Maps gripper and vertical-arm sensors to lamps.
        /// </summary>
        private void SetArmLampsState()
        {
            // Check thread context to ensure that it is executed in the GUI thread
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(SetArmLampsState));
                return;
            }

            // Update gui control
            btnArmUp.LampOn = m_CBS.GripUpSensor;
            btnArmDown.LampOn = m_CBS.GripDownSensor;

            btnRightOpen.LampOn = m_CBS.GripRightOpenSensor;
            // The Close lamp lights either when the closed sensor is on or when the gripper senses
            // a cartridge, so a gripper holding a cartridge is shown as closed.
            btnRightClose.LampOn = (m_CBS.GripRightClosedSensor || m_CBS.GripRightCartridgeSensor);

            btnLeftOpen.LampOn = m_CBS.GripLeftOpenSensor;
            btnLeftClose.LampOn = (m_CBS.GripLeftClosedSensor || m_CBS.GripLeftCartridgeSensor);
        }

        /// <summary>
        /// Shows the CBS state, using its enum name as the translation key, or "..." without a CBS.
        /// </summary>
        private void UpdateHandlerState()
        {
            // Check thread context to ensure that it is executed in the GUI thread
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(UpdateHandlerState));
                return;
            }

            // Show status
            try
            {
                if (m_CBS != null)
                {
                    lblHandlerState.Text = Localization.Translation.GetString(m_CBS.State.ToString());
                }
                else
                {
                    lblHandlerState.Text = "...";
                }
            }
            catch(Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Scans every option of the paint process and keeps the last one that implements ICBS. It
        /// returns null when paint is null or no option matches.
        /// </summary>
        private ICBS GetCBSOption(IPaint paint)
        {
            ICBS cbs = null;

            if (paint != null)
            {
                foreach (IOption option in paint.Options)
                {
                    if (option is ICBS)
                    {
                        cbs = option as ICBS;
                    }
                }
            }

            return cbs;
        }

        #endregion

        #region Handler Operation

        /// <summary>
        /// Each button handler queues its command on the thread pool, so the GUI thread does not
        /// wait for the controller. MaintenanceOperation drops a command if another is still
        /// running.
        /// </summary>
        private void btnRightOpen_ButtonReleased(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(this.MaintenanceOperation, Operation.OpenRightGripper);
        }

        private void btnLeftOpen_ButtonReleased(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(this.MaintenanceOperation, Operation.OpenLeftGripper);
        }

        private void btnRightClose_ButtonReleased(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(this.MaintenanceOperation, Operation.CloseRightGripper);
        }

        private void btnLeftClose_ButtonReleased(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(this.MaintenanceOperation, Operation.CloseLeftGripper);
        }

        private void btnArmUp_ButtonReleased(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(this.MaintenanceOperation, Operation.MoveArmUp);
        }

        private void btnArmDown_ButtonReleased(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(this.MaintenanceOperation, Operation.MoveArmDown);
        }

        /// <summary>
        /// The servo command toggles based on btnServo's lamp at the time the pool thread runs.
        /// </summary>
        private void btnServo_ButtonReleased(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(this.MaintenanceOperation, Operation.Servo);
        }

        private void btnBrake_ButtonReleased(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(this.MaintenanceOperation, Operation.Brake);
        }

        private void btnFillSolvent_ButtonReleased(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(this.MaintenanceOperation, Operation.FillSolvent);
        }

        private void btnFillAir_ButtonReleased(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(this.MaintenanceOperation, Operation.FillAir);
        }

        private void btnFillPaint_ButtonReleased(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(this.MaintenanceOperation, Operation.FillPaint);
        }

        private void btnClean_ButtonReleased(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(this.MaintenanceOperation, Operation.Clean);
        }

        private void btnIntegrityCheck_ButtonReleased(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(this.MaintenanceOperation, Operation.Check);
        }

        /// <summary>
        /// Reset asks for confirmation first, with No as the default button. Only Yes queues the
        /// reset.
        /// </summary>
        private void btnResetCBSData_ButtonReleased(object sender, EventArgs e)
        {
            DialogResult dlg = MessageBox.Show("Are you really sure that you want to reset CBS data ?\n\nThis will set all handler, cartridge and IFS station states to zero.",
                                               "Warning...",
                                               MessageBoxButtons.YesNo,
                                               MessageBoxIcon.Warning,
                                               MessageBoxDefaultButton.Button2);
            if (dlg == DialogResult.Yes)
            {
                ThreadPool.QueueUserWorkItem(this.MaintenanceOperation, Operation.Reset);
            }
        }

        private void btnEmptyApplicator_ButtonReleased(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(this.MaintenanceOperation, Operation.EmptyApplicator);
        }

        private void btnMoveGripperRight_ButtonReleased(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(this.MaintenanceOperation, Operation.MoveGripperRight);
        }

        private void btnMoveGripperLeft_ButtonReleased(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(this.MaintenanceOperation, Operation.MoveGripperLeft);
        }

        private void btnRemoveAir_ButtonReleased(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(this.MaintenanceOperation, Operation.RemoveAir);
        }

        /// <summary>
        /// Set applicator vacuum
        /// </summary>
        private void btnVacuumPS_ButtonReleased(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(this.MaintenanceOperation, Operation.Vacuum);
        }

        /// <summary>
        /// Set applicator vacuum
        /// </summary>
        private void btnVacuum_ButtonReleased(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(this.MaintenanceOperation, Operation.Vacuum);
        }

        /// <summary>
        /// Toggles the lock of the selected station. MaintenanceOperation requires an address.
        /// </summary>
        private void btnLock_ButtonReleased(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(this.MaintenanceOperation, Operation.StationLock);
        }              

        /// <summary>
        /// Runs one queued command on a pool thread. It claims the busy flag, maps the Operation to
        /// the matching ICBS call, logs any result other than Success as an operator warning, and
        /// always releases the flag in finally.
        /// </summary>
        private void MaintenanceOperation(object operation)
        {
            // Check if active
            lock (this)
            {
                // Commands are not queued. A press while another command runs is dropped with a
                // warning, and the user has to press again.
                if (m_ExecutingOperation)
                {
                    Logger.Operator.LogWarningMessage("CBS", "CBS Maintenance Operation was ignored. - There is already an ongoing operation. Please try again.");
                    return;
                }
                else
                {
                    // Set inside the lock, so two pool threads cannot both find the flag false.
                    m_ExecutingOperation = true;
                }
            }

            // Do operation
            try
            {
            // Unboxes the Operation that the button handler passed as the work-item state.
            Operation op = (Operation)operation;
            // Starts as CommandFailed, so a branch that returns early because nothing is selected
            // still has a defined value that is never logged.
            PaintCommandResult result = PaintCommandResult.CommandFailed;
            switch (op)
            {
                case Operation.Servo:
                    // Sends the opposite of the current servo lamp. For example, a lit lamp sends
                    // false.
                    result = m_CBS.SetServo(!btnServo.LampOn);
                    if (result != PaintCommandResult.Success)
                    {
                        Logger.Operator.LogWarningMessage("CBS", "Failed to operate servo - {0}", result);
                    }
                    break;
                case Operation.Brake:
                    result = m_CBS.SetBrake(!btnBrake.LampOn);
                    if (result != PaintCommandResult.Success)
                    {
                        Logger.Operator.LogWarningMessage("CBS", "Failed to operate brake - {0}", result);
                    }
                    break;
                case Operation.MoveArmUp:
                    result = m_CBS.MoveVerticalArm(ArmDirection.Up);
                    if (result != PaintCommandResult.Success)
                    {
                        Logger.Operator.LogWarningMessage("CBS", "Failed to send vertical arm up- {0}", result);
                    }
                    break;
                case Operation.MoveArmDown:
                    result = m_CBS.MoveVerticalArm(ArmDirection.Down);
                    if (result != PaintCommandResult.Success)
                    {
                        Logger.Operator.LogWarningMessage("CBS", "Failed to send vertical arm - {0}", result);
                    }
                    break;
                case Operation.OpenLeftGripper:
                    result = m_CBS.SetGripper(Gripper.LeftGripper, GripperAction.Open);
                    if (result != PaintCommandResult.Success)
                    {
                        Logger.Operator.LogWarningMessage("CBS", "Failed to open left gripper - {0}", result);
                    }
                    break;
                case Operation.CloseLeftGripper:
                    result = m_CBS.SetGripper(Gripper.LeftGripper, GripperAction.Close);
                    if (result != PaintCommandResult.Success)
                    {
                        Logger.Operator.LogWarningMessage("CBS", "Failed to close left gripper - {0}", result);
                    }
                    break;
                case Operation.OpenRightGripper:
                    result = m_CBS.SetGripper(Gripper.RightGripper, GripperAction.Open);
                    if (result != PaintCommandResult.Success)
                    {
                        Logger.Operator.LogWarningMessage("CBS", "Failed to open right gripper - {0}", result);
                    }
                    break;
                case Operation.CloseRightGripper:
                    result = m_CBS.SetGripper(Gripper.RightGripper, GripperAction.Close);
                    if (result != PaintCommandResult.Success)
                    {
                        Logger.Operator.LogWarningMessage("CBS", "Failed to close right gripper - {0}", result);
                    }
                    break;
                case Operation.Check:
                    {
                        result = m_CBS.Check();
                        if (result != PaintCommandResult.Success)
                        {
                            Logger.Operator.LogWarningMessage("CBS", "Failed to do integrity check - {0}", result);
                        }                        
                    }
                    break;
                case Operation.EmptyApplicator:
                    result = m_CBS.EmptyApplicator();
                    if (result != PaintCommandResult.Success)
                    {
                        Logger.Operator.LogWarningMessage("CBS", "Failed to empty applicator - {0}", result);
                    }
                    break;
                case Operation.FillSolvent:
                    // Cartridge commands require a selected cartridge or checked select-all. With
                    // select-all and no single cartridge, the call receives a null
                    // m_SelectedCartridge.
                    if(IsCartridgeSelected())
                    {
                        result = m_CBS.ProcessCartridge(m_SelectedCartridge, CartridgeAction.FillSolvent);
                        if (result != PaintCommandResult.Success)
                        {
                            Logger.Operator.LogWarningMessage("CBS", "Failed to fill cartridge with solvent - {0}", result);
                        }
                    }
                    break;
                case Operation.FillAir:
                    if (IsCartridgeSelected())
                    {
                        result = m_CBS.ProcessCartridge(m_SelectedCartridge, CartridgeAction.FillAir);
                        if (result != PaintCommandResult.Success)
                        {
                            Logger.Operator.LogWarningMessage("CBS", "Failed to fill cartridge with air - {0}", result);
                        }
                    }
                    break;
                case Operation.FillPaint:
                    if (IsCartridgeSelected())
                    {
                        // The material index is read from the combo box on the GUI thread. With no
                        // selection the index is 0.
                        result = m_CBS.FillCartridge(m_SelectedCartridge, GetSelectedMaterialIndex());
                        if (result != PaintCommandResult.Success)
                        {
                            Logger.Operator.LogWarningMessage("CBS", "Failed to fill cartridge with material - {0}", result);
                        }
                    }
                    break;
                case Operation.Clean:
                    if (IsCartridgeSelected())
                    {
                        result = m_CBS.ProcessCartridge(m_SelectedCartridge, CartridgeAction.Clean);
                        if (result != PaintCommandResult.Success)
                        {
                            Logger.Operator.LogWarningMessage("CBS", "Failed to clean cartridge - {0}", result);
                        }
                    }
                    break;
                case Operation.Reset:
                    result = m_CBS.ResetData();
                    if (result != PaintCommandResult.Success)
                    {
                        Logger.Operator.LogWarningMessage("CBS", "Failed to reset CBS data - {0}", result);
                    }
                    break;
                case Operation.MoveGripperLeft:
                    // The gripper move uses the selected address as its target, so address
                    // selection is required.
                    if (IsAddressSelected())
                    {
                        result = m_CBS.MoveServo(Gripper.LeftGripper, m_SelectedAddress);
                        if (result != PaintCommandResult.Success)
                        {
                            Logger.Operator.LogWarningMessage("CBS", "Failed to move left gripper to new position - {0}", result);
                        }
                    }
                    break;
                case Operation.MoveGripperRight:
                    if (IsAddressSelected())
                    {
                        result = m_CBS.MoveServo(Gripper.RightGripper, m_SelectedAddress);
                        if (result != PaintCommandResult.Success)
                        {
                            Logger.Operator.LogWarningMessage("CBS", "Failed to move right gripper to new position - {0}", result);
                        }
                    }
                    break;
                case Operation.Vacuum:
                    // A lit vacuum lamp, meaning the Vacuum flag is false, sends VacuumOff. An
                    // unlit lamp sends VacuumOn.
                    result = m_CBS.ApplicatorControl(btnVacuum.LampOn ? ApplicatorAction.VacuumOff : ApplicatorAction.VacuumOn);
                    if (result != PaintCommandResult.Success)
                    {
                        Logger.Operator.LogWarningMessage("CBS", "Failed to operate vacuum - {0}", result);
                    }
                    break;
                case Operation.RemoveAir:
                    // Toggles RemoveAir from its lamp. A lit lamp sends RemoveAirOff.
                    result = m_CBS.ApplicatorControl(btnRemoveAir.LampOn ? ApplicatorAction.RemoveAirOff : ApplicatorAction.RemoveAirOn);
                    if (result != PaintCommandResult.Success)
                    {
                        Logger.Operator.LogWarningMessage("CBS", "Failed to operate RemoveAir - {0}", result);
                    }
                    break;
                case Operation.StationLock:
                    if (this.IsAddressSelected())
                    {
                        // Requests the lock state opposite to the one SetLockButtonState last
                        // displayed.
                        result = this.m_CBS.StationLocking(this.m_SelectedAddress, !this.btnLock.LampOn);
                        if (result != PaintCommandResult.Success)
                        {
                            Logger.Operator.LogWarningMessage("CBS", "Failed to operate station lock - {0}", result);
                        }
                    }
                    break;
                default:
                    break;
            }

            }
            catch (Exception ex)
            {
                // Any exception from the CBS call is logged, and the finally block below still
                // clears the busy flag.
                Logger.Internal.LogException(ex);
            }
            finally
            {
            // Reset state
            lock (this)
            {
                // Clearing the flag in finally keeps one failed command from blocking all later
                // ones.
                m_ExecutingOperation = false;
            }
            }
        }

        private delegate int GetSelectedMaterialIndexDelegate();
        /// <summary>
        /// Returns the Index of the material selected in the combo box, or 0 with no selection. On
        /// a non-GUI thread it calls itself through a synchronous Invoke, which blocks until the
        /// GUI thread answers.
        /// </summary>
        private int GetSelectedMaterialIndex()
        {
            if (cbMaterials.InvokeRequired)
            {
                return (int)cbMaterials.Invoke(new GetSelectedMaterialIndexDelegate(this.GetSelectedMaterialIndex));
            }
            else
            {
                return ((IMaterial)cbMaterials.SelectedItem) == null ? 0 : ((IMaterial)cbMaterials.SelectedItem).Index;
            }
        }

        /// <summary>
        /// Passes when a cartridge is selected or select-all is checked. Otherwise it shows a
        /// warning box on the calling thread and returns false, so the command is skipped.
        /// </summary>
        private bool IsCartridgeSelected()
        {
            if (m_SelectedCartridge == null && chkSelectAll.Checked == false)
            {
                MessageBox.Show("No cartridge has been selected.\nPlease select cartridge before using semi automatic maintenance operations.", "Warning...", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Passes only with a selected address. Otherwise it warns and makes the caller skip the
        /// command.
        /// </summary>
        private bool IsAddressSelected()
        {
            if (m_SelectedAddress == null)
            {
                MessageBox.Show("No address has been selected.\nPlease select address before using semi automatic maintenance operations.", "Warning...", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        #endregion

        /// <summary>
        /// A user toggle clears the base plate's cartridge selection. An uncheck done by the code
        /// (m_SelectAllByMe set) instead re-applies the just-picked cartridge and consumes the
        /// flag.
        /// </summary>
        private void chkSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            if (m_SelectAllByMe)
            {
                basePlateControl1.SelectedCartridge = m_SelectedCartridge;
                m_SelectAllByMe = false;
            }
            else
            {
                basePlateControl1.SelectedCartridge = null;
            }
        }

        /// <summary>
        /// Wired to both radio buttons, so one mode switch fires it twice. It reads
        /// rbCartridge.Checked each time, so both calls give the same result.
        /// </summary>
        private void rbCartridge_CheckedChanged(object sender, EventArgs e)
        {
            // Cartridge mode lets the base plate pick cartridges. Address mode makes it pick
            // addresses.
            basePlateControl1.SelectionMode = rbCartridge.Checked ? DRAVEVIO.Robotics.Paint.RobView.Plugin.CBS.BasePlate.SelectionMode.Cartridge : DRAVEVIO.Robotics.Paint.RobView.Plugin.CBS.BasePlate.SelectionMode.Address;
            if (basePlateControl1.SelectionMode == BasePlate.SelectionMode.Cartridge)
            {
                this.groupBox4.Text = "Selected Cartridge:";
                this.chkSelectAll.Visible = true;
                this.groupBox5.Enabled = false;
                // Cartridge mode enables the semi-automatic fill and clean group and disables the
                // address panel. Address mode does the reverse.
                this.groupBox3.Enabled = true;
            }
            else
            {
                this.groupBox4.Text = "Selected IFS:";
                this.chkSelectAll.Visible = false;
                this.groupBox5.Enabled = true;
                this.groupBox3.Enabled = false;
            }

            // Pushes the stored selection back to the base plate, so it highlights the same item
            // in the new mode.
            if (basePlateControl1.SelectionMode == BasePlate.SelectionMode.Cartridge)
            {
                basePlateControl1.SelectedCartridge = m_SelectedCartridge;
            }
            else
            {
                basePlateControl1.SelectedAddress = m_SelectedAddress;
            }
        }

        // Message filter class / Mouse Wheel fix for ComboBox
        public bool PreFilterMessage(ref Message m)
        {
            // 0x20A is WM_MOUSEWHEEL. Wheel messages go to the focused control, so they are
            // redirected to the control under the cursor.
            if (m.Msg == 0x20A)
            {
                // WM_MOUSEWHEEL, find the control at screen position m.LParam
                Point pos = new Point(m.LParam.ToInt32() & 0xffff, m.LParam.ToInt32() >> 16);
                IntPtr hWnd = WindowFromPoint(pos);
                // Forwards only when the target window differs from the original receiver and
                // belongs to a WinForms control in this process. Returning true then discards the
                // original message.
                if (hWnd != IntPtr.Zero && hWnd != m.HWnd && Control.FromHandle(hWnd) != null)
                {
                    SendMessage(hWnd, m.Msg, m.WParam, m.LParam);
                    return true;
                }
            }
            // All other messages, and wheel messages already aimed at the window under the cursor,
            // pass through normally.
            return false;
        }

        // Plugin
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components, then detaches every event this panel subscribed to, so
            // the machine, selector, CBS and UAS service do not keep calling into a disposed
            // control.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Unregistre event
            if (m_ActiveMachine != null)
            {
                m_ActiveMachine.ProcessCreated -= m_ActiveMachine_ProcessCreated;
                m_ActiveMachine.ConnectionChanged -= m_ActiveMachine_ConnectionChanged;
            }
            if (m_MachineSelector != null)
            {
                m_MachineSelector.SelectedChangedEvent -= m_MachineSelector_SelectedMachineChangedEvent;
            }
            // Detaches from the current CBS. This is a no-op when none is active.
            RemoveCBSEvents();

            API.UAS.OnUserLoginChanged -= UAS_OnUserLoginChanged;

            // Base disposal comes last, after all external subscriptions are removed.
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbServo = new System.Windows.Forms.Label();
            this.btnServo = new DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1();
            this.lbBrake1 = new System.Windows.Forms.Label();
            this.btnBrake = new DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label6 = new System.Windows.Forms.Label();
            this.btnLeftClose = new DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1();
            this.label5 = new System.Windows.Forms.Label();
            this.btnLeftOpen = new DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1();
            this.label4 = new System.Windows.Forms.Label();
            this.btnRightClose = new DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1();
            this.label3 = new System.Windows.Forms.Label();
            this.btnRightOpen = new DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lbBrake2 = new System.Windows.Forms.Label();
            this.btnBrake2 = new DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1();
            this.label2 = new System.Windows.Forms.Label();
            this.btnArmDown = new DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1();
            this.label1 = new System.Windows.Forms.Label();
            this.btnArmUp = new DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1();
            this.label10 = new System.Windows.Forms.Label();
            this.btnResetCBSData = new DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1();
            this.label13 = new System.Windows.Forms.Label();
            this.btnClean = new DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1();
            this.label15 = new System.Windows.Forms.Label();
            this.btnIntegrityCheck = new DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1();
            this.label12 = new System.Windows.Forms.Label();
            this.lblHandlerState = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.btnEmptyApplicator = new DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.cbMaterials = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.btnFillPaint = new DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1();
            this.label9 = new System.Windows.Forms.Label();
            this.btnFillAir = new DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1();
            this.label14 = new System.Windows.Forms.Label();
            this.btnFillSolvent = new DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1();
            this.chkSelectAll = new System.Windows.Forms.CheckBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.txtGlobalID = new System.Windows.Forms.Label();
            this.label31 = new System.Windows.Forms.Label();
            this.txtTimesFTCleaned = new System.Windows.Forms.Label();
            this.label27 = new System.Windows.Forms.Label();
            this.txtTimesCleaned = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.txtTimesFilled = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.txtLastFillTime = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.txtVolume = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.txtMaterial = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.txtCartridge = new System.Windows.Forms.Label();
            this.label30 = new System.Windows.Forms.Label();
            this.txtAccess = new System.Windows.Forms.Label();
            this.label32 = new System.Windows.Forms.Label();
            this.txtType = new System.Windows.Forms.Label();
            this.label34 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.btnMoveGripperLeft = new DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1();
            this.label20 = new System.Windows.Forms.Label();
            this.btnMoveGripperRight = new DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.rbAddress = new System.Windows.Forms.RadioButton();
            this.rbCartridge = new System.Windows.Forms.RadioButton();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.label26 = new System.Windows.Forms.Label();
            this.btnVacuumPS = new DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1();
            this.label24 = new System.Windows.Forms.Label();
            this.btnRemoveAir = new DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1();
            this.label22 = new System.Windows.Forms.Label();
            this.btnVacuum = new DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1();
            this.label28 = new System.Windows.Forms.Label();
            this.btnLock = new DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1();
            this.handlerControl1 = new DRAVEVIO.Robotics.Paint.RobView.Plugin.CBS.Handler.HandlerControl();
            this.basePlateControl1 = new DRAVEVIO.Robotics.Paint.RobView.Plugin.CBS.BasePlate.BasePlateControl();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbServo
            // 
            this.lbServo.AutoSize = true;
            this.lbServo.BackColor = System.Drawing.Color.Transparent;
            this.lbServo.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbServo.Location = new System.Drawing.Point(322, 40);
            this.lbServo.Name = "lbServo";
            this.lbServo.Size = new System.Drawing.Size(60, 22);
            this.lbServo.TabIndex = 15;
            this.lbServo.Text = "Servo";
            // 
            // btnServo
            // 
            this.btnServo.BackColor = System.Drawing.Color.Transparent;
            this.btnServo.Color = DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1.ButtonColor.OrangeLight;
            this.btnServo.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnServo.LampOn = false;
            this.btnServo.Location = new System.Drawing.Point(268, 25);
            this.btnServo.MaximumSize = new System.Drawing.Size(200, 200);
            this.btnServo.MinimumSize = new System.Drawing.Size(32, 32);
            this.btnServo.Name = "btnServo";
            this.btnServo.Size = new System.Drawing.Size(48, 48);
            this.btnServo.TabIndex = 14;
            this.btnServo.ToolTip = "";
            this.btnServo.ButtonReleased += new System.EventHandler(this.btnServo_ButtonReleased);
            // 
            // lbBrake1
            // 
            this.lbBrake1.AutoSize = true;
            this.lbBrake1.BackColor = System.Drawing.Color.Transparent;
            this.lbBrake1.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbBrake1.Location = new System.Drawing.Point(322, 96);
            this.lbBrake1.Name = "lbBrake1";
            this.lbBrake1.Size = new System.Drawing.Size(59, 22);
            this.lbBrake1.TabIndex = 17;
            this.lbBrake1.Text = "Brake";
            // 
            // btnBrake
            // 
            this.btnBrake.BackColor = System.Drawing.Color.Transparent;
            this.btnBrake.Color = DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1.ButtonColor.BlueDark;
            this.btnBrake.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnBrake.LampOn = false;
            this.btnBrake.Location = new System.Drawing.Point(268, 81);
            this.btnBrake.MaximumSize = new System.Drawing.Size(200, 200);
            this.btnBrake.MinimumSize = new System.Drawing.Size(32, 32);
            this.btnBrake.Name = "btnBrake";
            this.btnBrake.Size = new System.Drawing.Size(48, 48);
            this.btnBrake.TabIndex = 16;
            this.btnBrake.ToolTip = "";
            this.btnBrake.ButtonReleased += new System.EventHandler(this.btnBrake_ButtonReleased);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.groupBox1.BackColor = System.Drawing.Color.Transparent;
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.btnLeftClose);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.btnLeftOpen);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.btnRightClose);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.btnRightOpen);
            this.groupBox1.Location = new System.Drawing.Point(530, 53);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(498, 153);
            this.groupBox1.TabIndex = 18;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Gripper";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.BackColor = System.Drawing.Color.Transparent;
            this.label6.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(322, 101);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(98, 22);
            this.label6.TabIndex = 21;
            this.label6.Text = "Left Close";
            // 
            // btnLeftClose
            // 
            this.btnLeftClose.BackColor = System.Drawing.Color.Transparent;
            this.btnLeftClose.Color = DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1.ButtonColor.OrangeLight;
            this.btnLeftClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnLeftClose.LampOn = false;
            this.btnLeftClose.Location = new System.Drawing.Point(268, 86);
            this.btnLeftClose.MaximumSize = new System.Drawing.Size(200, 200);
            this.btnLeftClose.MinimumSize = new System.Drawing.Size(32, 32);
            this.btnLeftClose.Name = "btnLeftClose";
            this.btnLeftClose.Size = new System.Drawing.Size(48, 48);
            this.btnLeftClose.TabIndex = 20;
            this.btnLeftClose.ToolTip = "";
            this.btnLeftClose.ButtonReleased += new System.EventHandler(this.btnLeftClose_ButtonReleased);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(322, 47);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(95, 22);
            this.label5.TabIndex = 19;
            this.label5.Text = "Left Open";
            // 
            // btnLeftOpen
            // 
            this.btnLeftOpen.BackColor = System.Drawing.Color.Transparent;
            this.btnLeftOpen.Color = DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1.ButtonColor.OrangeLight;
            this.btnLeftOpen.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnLeftOpen.LampOn = false;
            this.btnLeftOpen.Location = new System.Drawing.Point(268, 32);
            this.btnLeftOpen.MaximumSize = new System.Drawing.Size(200, 200);
            this.btnLeftOpen.MinimumSize = new System.Drawing.Size(32, 32);
            this.btnLeftOpen.Name = "btnLeftOpen";
            this.btnLeftOpen.Size = new System.Drawing.Size(48, 48);
            this.btnLeftOpen.TabIndex = 18;
            this.btnLeftOpen.ToolTip = "";
            this.btnLeftOpen.ButtonReleased += new System.EventHandler(this.btnLeftOpen_ButtonReleased);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(63, 100);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(109, 22);
            this.label4.TabIndex = 17;
            this.label4.Text = "Right Close";
            // 
            // btnRightClose
            // 
            this.btnRightClose.BackColor = System.Drawing.Color.Transparent;
            this.btnRightClose.Color = DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1.ButtonColor.OrangeLight;
            this.btnRightClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRightClose.LampOn = false;
            this.btnRightClose.Location = new System.Drawing.Point(6, 86);
            this.btnRightClose.MaximumSize = new System.Drawing.Size(200, 200);
            this.btnRightClose.MinimumSize = new System.Drawing.Size(32, 32);
            this.btnRightClose.Name = "btnRightClose";
            this.btnRightClose.Size = new System.Drawing.Size(48, 48);
            this.btnRightClose.TabIndex = 16;
            this.btnRightClose.ToolTip = "";
            this.btnRightClose.ButtonReleased += new System.EventHandler(this.btnRightClose_ButtonReleased);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(63, 47);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(106, 22);
            this.label3.TabIndex = 15;
            this.label3.Text = "Right Open";
            // 
            // btnRightOpen
            // 
            this.btnRightOpen.BackColor = System.Drawing.Color.Transparent;
            this.btnRightOpen.Color = DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1.ButtonColor.OrangeLight;
            this.btnRightOpen.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRightOpen.LampOn = false;
            this.btnRightOpen.Location = new System.Drawing.Point(6, 33);
            this.btnRightOpen.MaximumSize = new System.Drawing.Size(200, 200);
            this.btnRightOpen.MinimumSize = new System.Drawing.Size(32, 32);
            this.btnRightOpen.Name = "btnRightOpen";
            this.btnRightOpen.Size = new System.Drawing.Size(48, 48);
            this.btnRightOpen.TabIndex = 14;
            this.btnRightOpen.ToolTip = "";
            this.btnRightOpen.ButtonReleased += new System.EventHandler(this.btnRightOpen_ButtonReleased);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.groupBox2.BackColor = System.Drawing.Color.Transparent;
            this.groupBox2.Controls.Add(this.lbBrake2);
            this.groupBox2.Controls.Add(this.btnBrake2);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.btnArmDown);
            this.groupBox2.Controls.Add(this.lbBrake1);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.btnBrake);
            this.groupBox2.Controls.Add(this.btnArmUp);
            this.groupBox2.Controls.Add(this.lbServo);
            this.groupBox2.Controls.Add(this.btnServo);
            this.groupBox2.Location = new System.Drawing.Point(530, 218);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(498, 135);
            this.groupBox2.TabIndex = 22;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Arm";
            // 
            // lbBrake2
            // 
            this.lbBrake2.AutoSize = true;
            this.lbBrake2.BackColor = System.Drawing.Color.Transparent;
            this.lbBrake2.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbBrake2.Location = new System.Drawing.Point(365, 96);
            this.lbBrake2.Name = "lbBrake2";
            this.lbBrake2.Size = new System.Drawing.Size(126, 22);
            this.lbBrake2.TabIndex = 19;
            this.lbBrake2.Text = "Vertical Brake";
            this.lbBrake2.Visible = false;
            // 
            // btnBrake2
            // 
            this.btnBrake2.BackColor = System.Drawing.Color.Transparent;
            this.btnBrake2.Color = DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1.ButtonColor.BlueDark;
            this.btnBrake2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnBrake2.LampOn = false;
            this.btnBrake2.Location = new System.Drawing.Point(311, 81);
            this.btnBrake2.MaximumSize = new System.Drawing.Size(200, 200);
            this.btnBrake2.MinimumSize = new System.Drawing.Size(32, 32);
            this.btnBrake2.Name = "btnBrake2";
            this.btnBrake2.Size = new System.Drawing.Size(48, 48);
            this.btnBrake2.TabIndex = 18;
            this.btnBrake2.ToolTip = "";
            this.btnBrake2.Visible = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(60, 94);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(98, 22);
            this.label2.TabIndex = 9;
            this.label2.Text = "Arm Down";
            // 
            // btnArmDown
            // 
            this.btnArmDown.BackColor = System.Drawing.Color.Transparent;
            this.btnArmDown.Color = DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1.ButtonColor.OrangeLight;
            this.btnArmDown.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnArmDown.LampOn = false;
            this.btnArmDown.Location = new System.Drawing.Point(6, 79);
            this.btnArmDown.MaximumSize = new System.Drawing.Size(200, 200);
            this.btnArmDown.MinimumSize = new System.Drawing.Size(32, 32);
            this.btnArmDown.Name = "btnArmDown";
            this.btnArmDown.Size = new System.Drawing.Size(48, 48);
            this.btnArmDown.TabIndex = 8;
            this.btnArmDown.ToolTip = "";
            this.btnArmDown.ButtonReleased += new System.EventHandler(this.btnArmDown_ButtonReleased);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(60, 40);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 22);
            this.label1.TabIndex = 7;
            this.label1.Text = "Arm Up";
            // 
            // btnArmUp
            // 
            this.btnArmUp.BackColor = System.Drawing.Color.Transparent;
            this.btnArmUp.Color = DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1.ButtonColor.OrangeLight;
            this.btnArmUp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnArmUp.LampOn = false;
            this.btnArmUp.Location = new System.Drawing.Point(6, 25);
            this.btnArmUp.MaximumSize = new System.Drawing.Size(200, 200);
            this.btnArmUp.MinimumSize = new System.Drawing.Size(32, 32);
            this.btnArmUp.Name = "btnArmUp";
            this.btnArmUp.Size = new System.Drawing.Size(48, 48);
            this.btnArmUp.TabIndex = 6;
            this.btnArmUp.ToolTip = "";
            this.btnArmUp.ButtonReleased += new System.EventHandler(this.btnArmUp_ButtonReleased);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.BackColor = System.Drawing.Color.Transparent;
            this.label10.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new System.Drawing.Point(852, 708);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(150, 22);
            this.label10.TabIndex = 26;
            this.label10.Text = "Reset CBS Data";
            // 
            // btnResetCBSData
            // 
            this.btnResetCBSData.BackColor = System.Drawing.Color.Transparent;
            this.btnResetCBSData.Color = DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1.ButtonColor.Gray;
            this.btnResetCBSData.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnResetCBSData.LampOn = true;
            this.btnResetCBSData.Location = new System.Drawing.Point(798, 693);
            this.btnResetCBSData.MaximumSize = new System.Drawing.Size(200, 200);
            this.btnResetCBSData.MinimumSize = new System.Drawing.Size(32, 32);
            this.btnResetCBSData.Name = "btnResetCBSData";
            this.btnResetCBSData.Size = new System.Drawing.Size(48, 48);
            this.btnResetCBSData.TabIndex = 25;
            this.btnResetCBSData.ToolTip = "";
            this.btnResetCBSData.ButtonReleased += new System.EventHandler(this.btnResetCBSData_ButtonReleased);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.BackColor = System.Drawing.Color.Transparent;
            this.label13.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(322, 153);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(59, 22);
            this.label13.TabIndex = 32;
            this.label13.Text = "Clean";
            // 
            // btnClean
            // 
            this.btnClean.BackColor = System.Drawing.Color.Transparent;
            this.btnClean.Color = DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1.ButtonColor.Gray;
            this.btnClean.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnClean.LampOn = true;
            this.btnClean.Location = new System.Drawing.Point(268, 138);
            this.btnClean.MaximumSize = new System.Drawing.Size(200, 200);
            this.btnClean.MinimumSize = new System.Drawing.Size(32, 32);
            this.btnClean.Name = "btnClean";
            this.btnClean.Size = new System.Drawing.Size(48, 48);
            this.btnClean.TabIndex = 31;
            this.btnClean.ToolTip = "";
            this.btnClean.ButtonReleased += new System.EventHandler(this.btnClean_ButtonReleased);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.BackColor = System.Drawing.Color.Transparent;
            this.label15.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label15.Location = new System.Drawing.Point(592, 651);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(136, 22);
            this.label15.TabIndex = 36;
            this.label15.Text = "Integrity Check";
            // 
            // btnIntegrityCheck
            // 
            this.btnIntegrityCheck.BackColor = System.Drawing.Color.Transparent;
            this.btnIntegrityCheck.Color = DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1.ButtonColor.Gray;
            this.btnIntegrityCheck.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnIntegrityCheck.LampOn = true;
            this.btnIntegrityCheck.Location = new System.Drawing.Point(538, 636);
            this.btnIntegrityCheck.MaximumSize = new System.Drawing.Size(200, 200);
            this.btnIntegrityCheck.MinimumSize = new System.Drawing.Size(32, 32);
            this.btnIntegrityCheck.Name = "btnIntegrityCheck";
            this.btnIntegrityCheck.Size = new System.Drawing.Size(48, 48);
            this.btnIntegrityCheck.TabIndex = 35;
            this.btnIntegrityCheck.ToolTip = "";
            this.btnIntegrityCheck.ButtonReleased += new System.EventHandler(this.btnIntegrityCheck_ButtonReleased);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.BackColor = System.Drawing.Color.Transparent;
            this.label12.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.Location = new System.Drawing.Point(8, 9);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(171, 22);
            this.label12.TabIndex = 41;
            this.label12.Text = "Current CBS State:";
            // 
            // lblHandlerState
            // 
            this.lblHandlerState.AutoSize = true;
            this.lblHandlerState.BackColor = System.Drawing.Color.Transparent;
            this.lblHandlerState.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHandlerState.ForeColor = System.Drawing.Color.Blue;
            this.lblHandlerState.Location = new System.Drawing.Point(185, 9);
            this.lblHandlerState.Name = "lblHandlerState";
            this.lblHandlerState.Size = new System.Drawing.Size(25, 22);
            this.lblHandlerState.TabIndex = 42;
            this.lblHandlerState.Text = "...";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.BackColor = System.Drawing.Color.Transparent;
            this.label16.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label16.Location = new System.Drawing.Point(852, 651);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(153, 22);
            this.label16.TabIndex = 44;
            this.label16.Text = "Empty Applicator";
            // 
            // btnEmptyApplicator
            // 
            this.btnEmptyApplicator.BackColor = System.Drawing.Color.Transparent;
            this.btnEmptyApplicator.Color = DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1.ButtonColor.Gray;
            this.btnEmptyApplicator.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnEmptyApplicator.LampOn = true;
            this.btnEmptyApplicator.Location = new System.Drawing.Point(798, 636);
            this.btnEmptyApplicator.MaximumSize = new System.Drawing.Size(200, 200);
            this.btnEmptyApplicator.MinimumSize = new System.Drawing.Size(32, 32);
            this.btnEmptyApplicator.Name = "btnEmptyApplicator";
            this.btnEmptyApplicator.Size = new System.Drawing.Size(48, 48);
            this.btnEmptyApplicator.TabIndex = 43;
            this.btnEmptyApplicator.ToolTip = "";
            this.btnEmptyApplicator.ButtonReleased += new System.EventHandler(this.btnEmptyApplicator_ButtonReleased);
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.groupBox3.BackColor = System.Drawing.Color.Transparent;
            this.groupBox3.Controls.Add(this.cbMaterials);
            this.groupBox3.Controls.Add(this.label11);
            this.groupBox3.Controls.Add(this.btnFillPaint);
            this.groupBox3.Controls.Add(this.label9);
            this.groupBox3.Controls.Add(this.btnFillAir);
            this.groupBox3.Controls.Add(this.label14);
            this.groupBox3.Controls.Add(this.btnFillSolvent);
            this.groupBox3.Controls.Add(this.label13);
            this.groupBox3.Controls.Add(this.btnClean);
            this.groupBox3.Location = new System.Drawing.Point(530, 375);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(496, 199);
            this.groupBox3.TabIndex = 45;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Semi Automatic Maintenance Operations";
            // 
            // cbMaterials
            // 
            this.cbMaterials.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbMaterials.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbMaterials.Font = new System.Drawing.Font("Arial", 14.25F);
            this.cbMaterials.FormattingEnabled = true;
            this.cbMaterials.Location = new System.Drawing.Point(292, 42);
            this.cbMaterials.MaximumSize = new System.Drawing.Size(300, 0);
            this.cbMaterials.Name = "cbMaterials";
            this.cbMaterials.Size = new System.Drawing.Size(198, 30);
            this.cbMaterials.TabIndex = 52;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.BackColor = System.Drawing.Color.Transparent;
            this.label11.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new System.Drawing.Point(62, 45);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(209, 22);
            this.label11.TabIndex = 51;
            this.label11.Text = "Fill Paint Using Material:";
            // 
            // btnFillPaint
            // 
            this.btnFillPaint.BackColor = System.Drawing.Color.Transparent;
            this.btnFillPaint.Color = DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1.ButtonColor.Gray;
            this.btnFillPaint.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnFillPaint.LampOn = true;
            this.btnFillPaint.Location = new System.Drawing.Point(8, 30);
            this.btnFillPaint.MaximumSize = new System.Drawing.Size(200, 200);
            this.btnFillPaint.MinimumSize = new System.Drawing.Size(32, 32);
            this.btnFillPaint.Name = "btnFillPaint";
            this.btnFillPaint.Size = new System.Drawing.Size(48, 48);
            this.btnFillPaint.TabIndex = 50;
            this.btnFillPaint.ToolTip = "";
            this.btnFillPaint.ButtonReleased += new System.EventHandler(this.btnFillPaint_ButtonReleased);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.BackColor = System.Drawing.Color.Transparent;
            this.label9.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(62, 153);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(61, 22);
            this.label9.TabIndex = 49;
            this.label9.Text = "Fill Air";
            // 
            // btnFillAir
            // 
            this.btnFillAir.BackColor = System.Drawing.Color.Transparent;
            this.btnFillAir.Color = DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1.ButtonColor.Gray;
            this.btnFillAir.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnFillAir.LampOn = true;
            this.btnFillAir.Location = new System.Drawing.Point(8, 138);
            this.btnFillAir.MaximumSize = new System.Drawing.Size(200, 200);
            this.btnFillAir.MinimumSize = new System.Drawing.Size(32, 32);
            this.btnFillAir.Name = "btnFillAir";
            this.btnFillAir.Size = new System.Drawing.Size(48, 48);
            this.btnFillAir.TabIndex = 48;
            this.btnFillAir.ToolTip = "";
            this.btnFillAir.ButtonReleased += new System.EventHandler(this.btnFillAir_ButtonReleased);
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.BackColor = System.Drawing.Color.Transparent;
            this.label14.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label14.Location = new System.Drawing.Point(62, 99);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(102, 22);
            this.label14.TabIndex = 47;
            this.label14.Text = "Fill Solvent";
            // 
            // btnFillSolvent
            // 
            this.btnFillSolvent.BackColor = System.Drawing.Color.Transparent;
            this.btnFillSolvent.Color = DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1.ButtonColor.Gray;
            this.btnFillSolvent.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnFillSolvent.LampOn = true;
            this.btnFillSolvent.Location = new System.Drawing.Point(8, 84);
            this.btnFillSolvent.MaximumSize = new System.Drawing.Size(200, 200);
            this.btnFillSolvent.MinimumSize = new System.Drawing.Size(32, 32);
            this.btnFillSolvent.Name = "btnFillSolvent";
            this.btnFillSolvent.Size = new System.Drawing.Size(48, 48);
            this.btnFillSolvent.TabIndex = 46;
            this.btnFillSolvent.ToolTip = "";
            this.btnFillSolvent.ButtonReleased += new System.EventHandler(this.btnFillSolvent_ButtonReleased);
            // 
            // chkSelectAll
            // 
            this.chkSelectAll.AutoSize = true;
            this.chkSelectAll.BackColor = System.Drawing.Color.Transparent;
            this.chkSelectAll.Font = new System.Drawing.Font("Arial", 14.25F);
            this.chkSelectAll.Location = new System.Drawing.Point(11, 720);
            this.chkSelectAll.Name = "chkSelectAll";
            this.chkSelectAll.Size = new System.Drawing.Size(201, 26);
            this.chkSelectAll.TabIndex = 46;
            this.chkSelectAll.Text = "Select All Cartridges";
            this.chkSelectAll.UseVisualStyleBackColor = false;
            this.chkSelectAll.CheckedChanged += new System.EventHandler(this.chkSelectAll_CheckedChanged);
            // 
            // groupBox4
            // 
            this.groupBox4.BackColor = System.Drawing.Color.Transparent;
            this.groupBox4.Controls.Add(this.txtGlobalID);
            this.groupBox4.Controls.Add(this.label31);
            this.groupBox4.Controls.Add(this.txtTimesFTCleaned);
            this.groupBox4.Controls.Add(this.label27);
            this.groupBox4.Controls.Add(this.txtTimesCleaned);
            this.groupBox4.Controls.Add(this.label25);
            this.groupBox4.Controls.Add(this.txtTimesFilled);
            this.groupBox4.Controls.Add(this.label23);
            this.groupBox4.Controls.Add(this.txtLastFillTime);
            this.groupBox4.Controls.Add(this.label21);
            this.groupBox4.Controls.Add(this.txtVolume);
            this.groupBox4.Controls.Add(this.label19);
            this.groupBox4.Controls.Add(this.txtMaterial);
            this.groupBox4.Controls.Add(this.label17);
            this.groupBox4.Location = new System.Drawing.Point(317, 375);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(207, 199);
            this.groupBox4.TabIndex = 47;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Selected Cartridge:";
            // 
            // txtGlobalID
            // 
            this.txtGlobalID.AutoSize = true;
            this.txtGlobalID.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtGlobalID.Location = new System.Drawing.Point(136, 33);
            this.txtGlobalID.Name = "txtGlobalID";
            this.txtGlobalID.Size = new System.Drawing.Size(20, 16);
            this.txtGlobalID.TabIndex = 13;
            this.txtGlobalID.Text = "...";
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label31.Location = new System.Drawing.Point(6, 33);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(65, 16);
            this.label31.TabIndex = 12;
            this.label31.Text = "Global ID:";
            // 
            // txtTimesFTCleaned
            // 
            this.txtTimesFTCleaned.AutoSize = true;
            this.txtTimesFTCleaned.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtTimesFTCleaned.Location = new System.Drawing.Point(136, 165);
            this.txtTimesFTCleaned.Name = "txtTimesFTCleaned";
            this.txtTimesFTCleaned.Size = new System.Drawing.Size(20, 16);
            this.txtTimesFTCleaned.TabIndex = 11;
            this.txtTimesFTCleaned.Text = "...";
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label27.Location = new System.Drawing.Point(6, 165);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(117, 16);
            this.label27.TabIndex = 10;
            this.label27.Text = "Times FT Cleaned:";
            // 
            // txtTimesCleaned
            // 
            this.txtTimesCleaned.AutoSize = true;
            this.txtTimesCleaned.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtTimesCleaned.Location = new System.Drawing.Point(136, 143);
            this.txtTimesCleaned.Name = "txtTimesCleaned";
            this.txtTimesCleaned.Size = new System.Drawing.Size(20, 16);
            this.txtTimesCleaned.TabIndex = 9;
            this.txtTimesCleaned.Text = "...";
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label25.Location = new System.Drawing.Point(6, 143);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(98, 16);
            this.label25.TabIndex = 8;
            this.label25.Text = "Times Cleaned:";
            // 
            // txtTimesFilled
            // 
            this.txtTimesFilled.AutoSize = true;
            this.txtTimesFilled.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtTimesFilled.Location = new System.Drawing.Point(136, 121);
            this.txtTimesFilled.Name = "txtTimesFilled";
            this.txtTimesFilled.Size = new System.Drawing.Size(20, 16);
            this.txtTimesFilled.TabIndex = 7;
            this.txtTimesFilled.Text = "...";
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label23.Location = new System.Drawing.Point(6, 121);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(82, 16);
            this.label23.TabIndex = 6;
            this.label23.Text = "Times Filled:";
            // 
            // txtLastFillTime
            // 
            this.txtLastFillTime.AutoSize = true;
            this.txtLastFillTime.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtLastFillTime.Location = new System.Drawing.Point(136, 99);
            this.txtLastFillTime.Name = "txtLastFillTime";
            this.txtLastFillTime.Size = new System.Drawing.Size(20, 16);
            this.txtLastFillTime.TabIndex = 5;
            this.txtLastFillTime.Text = "...";
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label21.Location = new System.Drawing.Point(6, 99);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(82, 16);
            this.label21.TabIndex = 4;
            this.label21.Text = "LastFillTime:";
            // 
            // txtVolume
            // 
            this.txtVolume.AutoSize = true;
            this.txtVolume.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtVolume.Location = new System.Drawing.Point(136, 77);
            this.txtVolume.Name = "txtVolume";
            this.txtVolume.Size = new System.Drawing.Size(20, 16);
            this.txtVolume.TabIndex = 3;
            this.txtVolume.Text = "...";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label19.Location = new System.Drawing.Point(6, 77);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(55, 16);
            this.label19.TabIndex = 2;
            this.label19.Text = "Volume:";
            // 
            // txtMaterial
            // 
            this.txtMaterial.AutoSize = true;
            this.txtMaterial.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtMaterial.Location = new System.Drawing.Point(136, 55);
            this.txtMaterial.Name = "txtMaterial";
            this.txtMaterial.Size = new System.Drawing.Size(20, 16);
            this.txtMaterial.TabIndex = 1;
            this.txtMaterial.Text = "...";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label17.Location = new System.Drawing.Point(6, 55);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(58, 16);
            this.label17.TabIndex = 0;
            this.label17.Text = "Material:";
            // 
            // groupBox5
            // 
            this.groupBox5.BackColor = System.Drawing.Color.Transparent;
            this.groupBox5.Controls.Add(this.txtCartridge);
            this.groupBox5.Controls.Add(this.label30);
            this.groupBox5.Controls.Add(this.txtAccess);
            this.groupBox5.Controls.Add(this.label32);
            this.groupBox5.Controls.Add(this.txtType);
            this.groupBox5.Controls.Add(this.label34);
            this.groupBox5.Location = new System.Drawing.Point(317, 580);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(207, 116);
            this.groupBox5.TabIndex = 48;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Selected Address:";
            // 
            // txtCartridge
            // 
            this.txtCartridge.AutoSize = true;
            this.txtCartridge.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtCartridge.Location = new System.Drawing.Point(136, 84);
            this.txtCartridge.Name = "txtCartridge";
            this.txtCartridge.Size = new System.Drawing.Size(20, 16);
            this.txtCartridge.TabIndex = 5;
            this.txtCartridge.Text = "...";
            // 
            // label30
            // 
            this.label30.AutoSize = true;
            this.label30.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label30.Location = new System.Drawing.Point(6, 84);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(64, 16);
            this.label30.TabIndex = 4;
            this.label30.Text = "Cartridge:";
            // 
            // txtAccess
            // 
            this.txtAccess.AutoSize = true;
            this.txtAccess.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtAccess.Location = new System.Drawing.Point(136, 56);
            this.txtAccess.Name = "txtAccess";
            this.txtAccess.Size = new System.Drawing.Size(20, 16);
            this.txtAccess.TabIndex = 3;
            this.txtAccess.Text = "...";
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label32.Location = new System.Drawing.Point(6, 56);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(56, 16);
            this.label32.TabIndex = 2;
            this.label32.Text = "Access:";
            // 
            // txtType
            // 
            this.txtType.AutoSize = true;
            this.txtType.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtType.Location = new System.Drawing.Point(136, 30);
            this.txtType.Name = "txtType";
            this.txtType.Size = new System.Drawing.Size(20, 16);
            this.txtType.TabIndex = 1;
            this.txtType.Text = "...";
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label34.Location = new System.Drawing.Point(6, 30);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(39, 16);
            this.label34.TabIndex = 0;
            this.label34.Text = "Type:";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.BackColor = System.Drawing.Color.Transparent;
            this.label18.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label18.Location = new System.Drawing.Point(852, 595);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(163, 22);
            this.label18.TabIndex = 52;
            this.label18.Text = "Move Gripper Left";
            // 
            // btnMoveGripperLeft
            // 
            this.btnMoveGripperLeft.BackColor = System.Drawing.Color.Transparent;
            this.btnMoveGripperLeft.Color = DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1.ButtonColor.Gray;
            this.btnMoveGripperLeft.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnMoveGripperLeft.LampOn = true;
            this.btnMoveGripperLeft.Location = new System.Drawing.Point(798, 580);
            this.btnMoveGripperLeft.MaximumSize = new System.Drawing.Size(200, 200);
            this.btnMoveGripperLeft.MinimumSize = new System.Drawing.Size(32, 32);
            this.btnMoveGripperLeft.Name = "btnMoveGripperLeft";
            this.btnMoveGripperLeft.Size = new System.Drawing.Size(48, 48);
            this.btnMoveGripperLeft.TabIndex = 51;
            this.btnMoveGripperLeft.ToolTip = "";
            this.btnMoveGripperLeft.ButtonReleased += new System.EventHandler(this.btnMoveGripperLeft_ButtonReleased);
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.BackColor = System.Drawing.Color.Transparent;
            this.label20.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label20.Location = new System.Drawing.Point(592, 595);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(174, 22);
            this.label20.TabIndex = 50;
            this.label20.Text = "Move Gripper Right";
            // 
            // btnMoveGripperRight
            // 
            this.btnMoveGripperRight.BackColor = System.Drawing.Color.Transparent;
            this.btnMoveGripperRight.Color = DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1.ButtonColor.Gray;
            this.btnMoveGripperRight.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnMoveGripperRight.LampOn = true;
            this.btnMoveGripperRight.Location = new System.Drawing.Point(538, 580);
            this.btnMoveGripperRight.MaximumSize = new System.Drawing.Size(200, 200);
            this.btnMoveGripperRight.MinimumSize = new System.Drawing.Size(32, 32);
            this.btnMoveGripperRight.Name = "btnMoveGripperRight";
            this.btnMoveGripperRight.Size = new System.Drawing.Size(48, 48);
            this.btnMoveGripperRight.TabIndex = 49;
            this.btnMoveGripperRight.ToolTip = "";
            this.btnMoveGripperRight.ButtonReleased += new System.EventHandler(this.btnMoveGripperRight_ButtonReleased);
            // 
            // groupBox6
            // 
            this.groupBox6.BackColor = System.Drawing.Color.Transparent;
            this.groupBox6.Controls.Add(this.rbAddress);
            this.groupBox6.Controls.Add(this.rbCartridge);
            this.groupBox6.Location = new System.Drawing.Point(317, 702);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(207, 44);
            this.groupBox6.TabIndex = 53;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "BasePlate Selection Mode:";
            // 
            // rbAddress
            // 
            this.rbAddress.AutoSize = true;
            this.rbAddress.Font = new System.Drawing.Font("Arial", 9.75F);
            this.rbAddress.Location = new System.Drawing.Point(127, 19);
            this.rbAddress.Name = "rbAddress";
            this.rbAddress.Size = new System.Drawing.Size(74, 20);
            this.rbAddress.TabIndex = 1;
            this.rbAddress.Text = "Address";
            this.rbAddress.UseVisualStyleBackColor = true;
            this.rbAddress.CheckedChanged += new System.EventHandler(this.rbCartridge_CheckedChanged);
            // 
            // rbCartridge
            // 
            this.rbCartridge.AutoSize = true;
            this.rbCartridge.Checked = true;
            this.rbCartridge.Font = new System.Drawing.Font("Arial", 9.75F);
            this.rbCartridge.Location = new System.Drawing.Point(9, 19);
            this.rbCartridge.Name = "rbCartridge";
            this.rbCartridge.Size = new System.Drawing.Size(78, 20);
            this.rbCartridge.TabIndex = 0;
            this.rbCartridge.TabStop = true;
            this.rbCartridge.Text = "Cartridge";
            this.rbCartridge.UseVisualStyleBackColor = true;
            this.rbCartridge.CheckedChanged += new System.EventHandler(this.rbCartridge_CheckedChanged);
            // 
            // groupBox7
            // 
            this.groupBox7.BackColor = System.Drawing.Color.Transparent;
            this.groupBox7.Controls.Add(this.label26);
            this.groupBox7.Controls.Add(this.btnVacuumPS);
            this.groupBox7.Controls.Add(this.label24);
            this.groupBox7.Controls.Add(this.btnRemoveAir);
            this.groupBox7.Controls.Add(this.label22);
            this.groupBox7.Controls.Add(this.btnVacuum);
            this.groupBox7.Location = new System.Drawing.Point(317, 53);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(200, 299);
            this.groupBox7.TabIndex = 54;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Applicator Control";
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.BackColor = System.Drawing.Color.Transparent;
            this.label26.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label26.Location = new System.Drawing.Point(63, 101);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(104, 22);
            this.label26.TabIndex = 21;
            this.label26.Text = "VacuumPS";
            // 
            // btnVacuumPS
            // 
            this.btnVacuumPS.BackColor = System.Drawing.Color.Transparent;
            this.btnVacuumPS.Color = DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1.ButtonColor.OrangeLight;
            this.btnVacuumPS.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnVacuumPS.LampOn = false;
            this.btnVacuumPS.Location = new System.Drawing.Point(9, 86);
            this.btnVacuumPS.MaximumSize = new System.Drawing.Size(200, 200);
            this.btnVacuumPS.MinimumSize = new System.Drawing.Size(32, 32);
            this.btnVacuumPS.Name = "btnVacuumPS";
            this.btnVacuumPS.Size = new System.Drawing.Size(48, 48);
            this.btnVacuumPS.TabIndex = 20;
            this.btnVacuumPS.ToolTip = "";
            this.btnVacuumPS.ButtonReleased += new System.EventHandler(this.btnVacuumPS_ButtonReleased);
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.BackColor = System.Drawing.Color.Transparent;
            this.label24.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label24.Location = new System.Drawing.Point(63, 205);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(105, 22);
            this.label24.TabIndex = 19;
            this.label24.Text = "RemoveAir";
            // 
            // btnRemoveAir
            // 
            this.btnRemoveAir.BackColor = System.Drawing.Color.Transparent;
            this.btnRemoveAir.Color = DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1.ButtonColor.OrangeLight;
            this.btnRemoveAir.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnRemoveAir.LampOn = false;
            this.btnRemoveAir.Location = new System.Drawing.Point(9, 190);
            this.btnRemoveAir.MaximumSize = new System.Drawing.Size(200, 200);
            this.btnRemoveAir.MinimumSize = new System.Drawing.Size(32, 32);
            this.btnRemoveAir.Name = "btnRemoveAir";
            this.btnRemoveAir.Size = new System.Drawing.Size(48, 48);
            this.btnRemoveAir.TabIndex = 18;
            this.btnRemoveAir.ToolTip = "";
            this.btnRemoveAir.ButtonReleased += new System.EventHandler(this.btnRemoveAir_ButtonReleased);
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.BackColor = System.Drawing.Color.Transparent;
            this.label22.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label22.Location = new System.Drawing.Point(63, 47);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(78, 22);
            this.label22.TabIndex = 17;
            this.label22.Text = "Vacuum";
            // 
            // btnVacuum
            // 
            this.btnVacuum.BackColor = System.Drawing.Color.Transparent;
            this.btnVacuum.Color = DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1.ButtonColor.BlueDark;
            this.btnVacuum.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnVacuum.LampOn = false;
            this.btnVacuum.Location = new System.Drawing.Point(9, 32);
            this.btnVacuum.MaximumSize = new System.Drawing.Size(200, 200);
            this.btnVacuum.MinimumSize = new System.Drawing.Size(32, 32);
            this.btnVacuum.Name = "btnVacuum";
            this.btnVacuum.Size = new System.Drawing.Size(48, 48);
            this.btnVacuum.TabIndex = 16;
            this.btnVacuum.ToolTip = "";
            this.btnVacuum.ButtonReleased += new System.EventHandler(this.btnVacuum_ButtonReleased);
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.BackColor = System.Drawing.Color.Transparent;
            this.label28.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label28.Location = new System.Drawing.Point(592, 708);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(73, 22);
            this.label28.TabIndex = 56;
            this.label28.Text = "Locked";
            // 
            // btnLock
            // 
            this.btnLock.BackColor = System.Drawing.Color.Transparent;
            this.btnLock.Color = DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1.ButtonColor.BlueDark;
            this.btnLock.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnLock.LampOn = true;
            this.btnLock.Location = new System.Drawing.Point(538, 693);
            this.btnLock.MaximumSize = new System.Drawing.Size(200, 200);
            this.btnLock.MinimumSize = new System.Drawing.Size(32, 32);
            this.btnLock.Name = "btnLock";
            this.btnLock.Size = new System.Drawing.Size(48, 48);
            this.btnLock.TabIndex = 55;
            this.btnLock.ToolTip = "";
            this.btnLock.ButtonReleased += new System.EventHandler(this.btnLock_ButtonReleased);
            // 
            // handlerControl1
            // 
            this.handlerControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.handlerControl1.BackColor = System.Drawing.Color.Transparent;
            this.handlerControl1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.handlerControl1.Location = new System.Drawing.Point(12, 53);
            this.handlerControl1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.handlerControl1.Name = "handlerControl1";
            this.handlerControl1.Size = new System.Drawing.Size(299, 300);
            this.handlerControl1.TabIndex = 1;
            // 
            // basePlateControl1
            // 
            this.basePlateControl1.BackColor = System.Drawing.Color.Transparent;
            this.basePlateControl1.Location = new System.Drawing.Point(11, 375);
            this.basePlateControl1.MaximumSize = new System.Drawing.Size(300, 300);
            this.basePlateControl1.MinimumSize = new System.Drawing.Size(300, 300);
            this.basePlateControl1.Name = "basePlateControl1";
            this.basePlateControl1.Size = new System.Drawing.Size(300, 300);
            this.basePlateControl1.TabIndex = 0;
            // 
            // CBS
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(1040, 762);
            this.Controls.Add(this.label28);
            this.Controls.Add(this.btnLock);
            this.Controls.Add(this.groupBox7);
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.label18);
            this.Controls.Add(this.btnMoveGripperLeft);
            this.Controls.Add(this.label20);
            this.Controls.Add(this.btnMoveGripperRight);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.chkSelectAll);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.label16);
            this.Controls.Add(this.btnEmptyApplicator);
            this.Controls.Add(this.lblHandlerState);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.btnIntegrityCheck);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.btnResetCBSData);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.handlerControl1);
            this.Controls.Add(this.basePlateControl1);
            this.Name = "CBS";
            this.Text = "Form1";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Designer container for non-visual components. It is disposed in Dispose only when not
        /// null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Base plate grid. Its OnCartridgeSelection and OnAddressSelection events drive the
        /// selection fields, and it receives the active CBS in SetActiveCBS.
        /// </summary>
        private DRAVEVIO.Robotics.Paint.RobView.Plugin.CBS.BasePlate.BasePlateControl basePlateControl1;
        /// <summary>
        /// Handler view that receives the active CBS in SetActiveCBS.
        /// </summary>
        private DRAVEVIO.Robotics.Paint.RobView.Plugin.CBS.Handler.HandlerControl handlerControl1;
        private System.Windows.Forms.Label lbServo;
        /// <summary>
        /// Servo button. Its lamp mirrors ServoEnable and sets the direction of the Servo toggle.
        /// </summary>
        private DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1 btnServo;
        private System.Windows.Forms.Label lbBrake1;
        /// <summary>
        /// Brake button. CompactCBS_II relabels it "Angle Brake" and disables it, and its lamp
        /// mirrors BrakeAngleAxis.
        /// </summary>
        private DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1 btnBrake;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label6;
        private DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1 btnLeftClose;
        private System.Windows.Forms.Label label5;
        private DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1 btnLeftOpen;
        private System.Windows.Forms.Label label4;
        private DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1 btnRightClose;
        private System.Windows.Forms.Label label3;
        private DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1 btnRightOpen;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label2;
        private DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1 btnArmDown;
        private System.Windows.Forms.Label label1;
        private DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1 btnArmUp;
        private System.Windows.Forms.Label label10;
        private DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1 btnResetCBSData;
        private System.Windows.Forms.Label label13;
        private DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1 btnClean;
        private System.Windows.Forms.Label label15;
        private DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1 btnIntegrityCheck;
        private System.Windows.Forms.Label label12;
        /// <summary>
        /// CBS state text, set by UpdateHandlerState and reset to "..." in ClearGUIStates.
        /// </summary>
        private System.Windows.Forms.Label lblHandlerState;
        private System.Windows.Forms.Label label16;
        private DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1 btnEmptyApplicator;
        private System.Windows.Forms.GroupBox groupBox3;
        /// <summary>
        /// Material list filled by EnumerateMaterials with IMaterial items. FillPaint reads the
        /// Index of the selected item.
        /// </summary>
        private System.Windows.Forms.ComboBox cbMaterials;
        private System.Windows.Forms.Label label11;
        private DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1 btnFillPaint;
        private System.Windows.Forms.Label label9;
        private DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1 btnFillAir;
        private System.Windows.Forms.Label label14;
        private DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1 btnFillSolvent;
        /// <summary>
        /// Select-all checkbox. With it checked, cartridge commands run without a single selected
        /// cartridge.
        /// </summary>
        internal System.Windows.Forms.CheckBox chkSelectAll;
        /// <summary>
        /// Details group reused for cartridge or IFS data, and retitled in
        /// rbCartridge_CheckedChanged.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label txtLastFillTime;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label txtVolume;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label txtMaterial;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label txtTimesFTCleaned;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.Label txtTimesCleaned;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label txtTimesFilled;
        private System.Windows.Forms.Label label23;
        /// <summary>
        /// Address details group, enabled only in address mode with an address selected.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.Label txtCartridge;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.Label txtAccess;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.Label txtType;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.Label label18;
        private DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1 btnMoveGripperLeft;
        private System.Windows.Forms.Label label20;
        private DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1 btnMoveGripperRight;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.RadioButton rbAddress;
        /// <summary>
        /// The checked state of this radio button decides between cartridge mode and address mode
        /// throughout the class.
        /// </summary>
        private System.Windows.Forms.RadioButton rbCartridge;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.Label label26;
        /// <summary>
        /// VacuumPS button. Its lamp mirrors the VacuumPS flag, and pressing it queues the same
        /// vacuum toggle as btnVacuum.
        /// </summary>
        private DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1 btnVacuumPS;
        private System.Windows.Forms.Label label24;
        private DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1 btnRemoveAir;
        private System.Windows.Forms.Label label22;
        /// <summary>
        /// Vacuum button. Its lamp shows the negated Vacuum flag and decides whether the toggle
        /// sends VacuumOn or VacuumOff.
        /// </summary>
        private DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1 btnVacuum;
        /// <summary>
        /// Text next to the lock button: Locked, Unlocked or "...". It is enabled only for special
        /// stations.
        /// </summary>
        private System.Windows.Forms.Label label28;
        /// <summary>
        /// Station lock button. Its lamp holds the queried lock state, and StationLock sends the
        /// opposite state.
        /// </summary>
        private DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1 btnLock;
        private System.Windows.Forms.Label txtGlobalID;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.Label lbBrake2;
        /// <summary>
        /// Second brake button, shown only for CompactCBS_II. Its lamp mirrors BrakeVerticalAxis,
        /// and no release handler is attached.
        /// </summary>
        private DRAVEVIO.Robotics.Paint.Controls.CalreLin.CalreLin1 btnBrake2;
        #endregion
    }
}
