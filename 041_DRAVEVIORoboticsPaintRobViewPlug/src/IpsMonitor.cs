/*
 * Drives a plugin panel for monitoring and adjusting IPS signals and parameters for the applicator
 * device groups selected by the radio buttons. When the plant-structure machine selection changes,
 * a thread-pool worker picks the machine's IPS data server, or the device server matching
 * SERVER_DATA_PROG_ID, and browses its tags once. OnTagSearchComplete then sorts the tags into
 * per-device signal and parameter groups inside a cached Server wrapper. SetDevice binds the
 * selected device's groups to the signal, parameter and trend controls, and the tab handler marks
 * only the group for the visible tab active. UI updates from background threads go through
 * BeginInvokeCheckDisposed.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsMonitor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
    using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
    using System.Threading;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
    using System.Windows.Forms;
    using DRAVEVIO.Robotics.Paint.RobView.Controls;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
    using DRAVEVIO.Robotics.Paint.Controls.Trend;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS.Attributes;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

    [PluginInfo("IPS Monitor", "IPS", "Resources.IpsMonitor24.png", "Ips.png")]
    [PluginIcon("IPS Monitor", "IPS Monitor", "Resources.IpsMonitor32.png")]
    [UASFunction("Change IPS Param", "Allow users to change ips parameters")]
    [UASFunction("Change IPS Signals", "Allow users to change ips Signals")]
    public partial class IpsMonitor : PluginBase
    {
        /// <summary>
        /// Cache of Server wrappers, one per IDataServer instance. A server found here is reused,
        /// so its tags are browsed only the first time it is selected.
        /// </summary>
        private List<Server> m_servers = new List<Server>();

        /// <summary>
        /// Matched against IDataServer.DataProgId to pick the device server when the machine has no
        /// IPS.
        /// </summary>
        private readonly string SERVER_DATA_PROG_ID = "DRAVEVIO.IPS.OPC.Server";
        /// <summary>
        /// Holds one of the APPLICATOR, FLUID, ATOM, SHAPE or HV constants; FindSelectedDevice
        /// compares it against them to choose a Device.
        /// </summary>
        private string m_selectedDevice;
        /// <summary>
        /// Server of the current machine, or null when none was found; ForceRefresh enables the
        /// controls only when this is set.
        /// </summary>
        private IDataServer m_selectedServer;

        private IMachine m_machine;
        private IMachineSelector m_machineSelector;
        /// <summary>
        /// Time of the last progress text shown while browsing tags; starts at DateTime.MinValue,
        /// so the first tag found is always shown.
        /// </summary>
        DateTime lastUpdate;

        /// <summary>
        /// True while panel2 contains tabControlIps; lets ShowTabControl and ShowStartLogControl
        /// skip clearing the panel when it already shows the wanted content.
        /// </summary>
        private bool tabControlShow = true;
        
        public IpsMonitor()
        {
            // CheckForDatabase and the radio button setup touch designer controls, so
            // InitializeComponent has to run first.
            InitializeComponent();
            CheckForDatabase();
            m_selectedDevice = APPLICATOR;
            rbApplicator.Checked = true;
            // Stays disabled until ForceRefresh finds a selected server.
            SetControlsEnabled(false);
            IpsRequired = true;
        }

        protected override void OnPluginActivate(object sender, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.ActivationData activationdata)
        {
            // Key is compared case-insensitively with each tab page's Name, so "tabtrend" selects
            // the Trend tab; a key that matches no page leaves the selection unchanged.
            base.OnPluginActivate(sender, activationdata);

            if (activationdata == null)
            {
                return;
            }
            string key = activationdata.UserData as string;
            //Focus tab page
            if (key != null)
            {
                for (int i = 0; i < tabControlIps.TabPages.Count; i++)
                {
                    TabPage tabPage = tabControlIps.TabPages[i];
                    if (tabPage.Name.Equals(key, StringComparison.OrdinalIgnoreCase))
                    {
                        tabControlIps.SelectedTab = tabPage;
                        break;
                    }
                }
            }
        }

        private void UAS_OnUserLoginChanged()
        {
            UpdateUASAccess();
        }

        private void UpdateUASAccess()
        {
            // BeginInvoke needs a window handle, so without one the access update is skipped;
            // OnPluginInit calls this method again after subscribing.
            if (!IsDisposed && IsHandleCreated)
            {
                this.BeginInvokeCheckDisposed(() =>
                {
                    // Any access level other than FullAccess disables the control, so read-only
                    // users can still see the tabs but not edit them.
                    if (API.UAS.GetAccessLevel(Plugin, "Change IPS Signals") == AccessLevel.FullAccess)
                    {
                        this.deviceSignalIps.Enabled = true;
                    }
                    else
                    {
                        this.deviceSignalIps.Enabled = false;
                    }
                    if (API.UAS.GetAccessLevel(Plugin, "Change IPS Param") == AccessLevel.FullAccess)
                    {
                        this.deviceParamIps.Enabled = true;
                    }
                    else
                    {
                        this.deviceParamIps.Enabled = false;
                    }
                });
            }
        }

        /// <summary>
        /// Calls Dispose(false) from the finalizer.
        /// </summary>
        ~IpsMonitor()
        {
            Dispose(false);
        }

        protected override void OnPluginInit()
        {
            // Subscribes first, so login changes after init also update the enabled state of the
            // signal and parameter controls.
            API.UAS.OnUserLoginChanged += UAS_OnUserLoginChanged;
            UpdateUASAccess();
            
            //Observes what is selected on right side in Plant structure, e.g. A1, A1Pump, controller...
            m_machineSelector = API.PlantStructure.Selector.ShowMachineSelector(this);
            m_machineSelector.SelectedChangedEvent += new EventHandler<MachineSelectorEventArgs>(m_machineSelector_SelectedMachineChangedEvent);
            // Calls the handler directly with the current selection so the initial machine is
            // loaded without waiting for a selection change.
            m_machineSelector_SelectedMachineChangedEvent(this, new MachineSelectorEventArgs(m_machineSelector.Selected));
        }

        private void SetIPSVersion()
        {
            // Each link of m_machine.IPS.Version is null-checked; if any is missing the label
            // shows the not-connected text instead.
            if (m_machine != null && m_machine.IPS != null && m_machine.IPS.Version != null)
            {
                string iPSVersion = m_machine.IPS.Version.ToString();
                lbIPSVersion.BeginInvokeCheckDisposed(delegate
                {
                    lbIPSVersion.Text = Translation.GetString("IPS Version: ", "IPS Version: ") + iPSVersion;
                });
            }
            else
            {
                lbIPSVersion.BeginInvokeCheckDisposed(delegate
                {
                    lbIPSVersion.Text = Translation.GetString("Not connected to any IPS", "Not connected to any IPS");
                });
            }            
        }

        /// <summary>
        /// Hides the start log button and removes its tab; nothing shown here adds them back, so
        /// the tab control normally has three pages.
        /// </summary>
        private void CheckForDatabase()
        {
            rbStartLog.Visible = false;
            tabControlIps.Controls.Remove(tabStartLog);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Removes a new delegate instance; this works because delegate equality compares
            // target and method, not the instance.
            if (m_machineSelector != null)
            {
                m_machineSelector.SelectedChangedEvent -= new EventHandler<MachineSelectorEventArgs>(m_machineSelector_SelectedMachineChangedEvent);
            }
            if (deviceTrendIps != null)
            {
                deviceTrendIps.Dispose();
            }
            GC.SuppressFinalize(this);

            // Clears the signals held by every cached Server wrapper.
            foreach (Server server in m_servers)
            {
                server.RemoveAllSignals();
            }
            API.UAS.OnUserLoginChanged -= UAS_OnUserLoginChanged;
        }

        /// <summary>
        /// Shows or hides the host's progress overlay for this plugin; server_onTagFound replaces
        /// its text while tags are browsed.
        /// </summary>
        private void LoadingScreen(bool show)
        {
            if (show)
            {
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView.API.GUI.ShowProgress(Translation.GetString("Scanning Server....", "Scanning Server...."), Plugin, this);
            }
            else
            {
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView.API.GUI.HideProgress(Plugin);
            }
        }

        void m_machineSelector_SelectedMachineChangedEvent(object sender, MachineSelectorEventArgs e)
        {
            m_machine = e.Machine;
            // Runs the server lookup and any tag browse off the UI thread; m_machine is read later
            // by the worker.
            ThreadPool.QueueUserWorkItem(DoSelectedObjectsChangedWork);
        }

        /// <summary>
        /// Runs on a thread pool thread, so UI work is passed to the controls'
        /// BeginInvokeCheckDisposed. When a new server needs browsing it returns early with the
        /// progress overlay still showing; server_OnTagSearchComplete then refreshes and hides it.
        /// Otherwise it refreshes and hides it itself. If the IPS is found but not connected and
        /// not cached, m_selectedServer stays set without a Server wrapper, so the controls are
        /// enabled but bound to nothing.
        /// </summary>
        private void DoSelectedObjectsChangedWork(object obj)
        {
            LoadingScreen(true);
            m_selectedServer = null;
            Server server = null;
            SetIPSVersion();
            if (m_machine != null)
            {
                if (m_machine.IPS != null)
                {
                    //Use IPS Server
                    try
                    {
                        m_selectedServer = m_machine.IPS.DataServer;
                        server = FindServer(m_machine.IPS.DataServer);
                        if (server == null)
                        {
                            //Scan new server
                            if (m_machine.IPS.Connected)
                            {
                                m_machine.IPS.DataServer.BrowseTags(server_onTagFound, server_OnTagSearchComplete);
                                return;
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        // The exception is logged and control falls through to ForceRefresh with
                        // whatever m_selectedServer was set to.
                        Internal.LogException(exp);
                        //Exception with ips controller, ips not running
                    }

                }
                //Use Device Servers     
                else
                {
                    // Only the first server whose DataProgId matches is used; the loop breaks once
                    // a cached wrapper is found.
                    foreach (IDataServer iServer in m_machine.Servers)
                    {
                        try
                        {
                            if (iServer.DataProgId == SERVER_DATA_PROG_ID)
                            {
                                server = FindServer(iServer);
                                m_selectedServer = iServer;
                                if (server == null)
                                {
                                    //Scan new server
                                    iServer.BrowseTags(server_onTagFound, server_OnTagSearchComplete);
                                    // Returns before ForceRefresh and LoadingScreen(false); the
                                    // search-complete callback runs them.
                                    return;
                                }
                                break;
                            }
                        }
                        catch (Exception exp)
                        {
                            Internal.LogException(exp);
                        }  
                    }
                }
            }
            ForceRefresh();
            LoadingScreen(false);
        }

        private void AddNewServer(IDataServer iDataServer)
        {
            FindAndCreateServer(iDataServer);
        }

        /// <summary>
        /// Holds the lock on m_servers while searching and adding, so two calls for the same
        /// IDataServer add only one wrapper; an existing wrapper is returned unchanged.
        /// </summary>
        private Server FindAndCreateServer(IDataServer iServer)
        {
            lock (m_servers)
            {
                foreach (Server server in m_servers)
                {
                    if (server.IDataServer == iServer)
                    {
                        return server;
                    }
                }
                Server newServer = new Server(iServer);
                m_servers.Add(newServer);
                return newServer;
            }
        }

        //Searches for the correct group to add a tag to.
        private Device FindOrCreateDevice(string deviceName, Server server)
        {
            // Returns one of the server's fixed Device groups and never adds one. Names ending in
            // "lim" in any case are dropped first. Checks go in order, so the first match wins:
            // exact "A1", then atom, fluid/needle/pump, shape and HV. Example: "A1Pump" lowercases
            // to contain "a1pump" and maps to A1Fluid; "A1AtomLim" returns null.
            if (deviceName == null || deviceName.ToLower().EndsWith("lim"))
            {
                return null;
            }
            else if (deviceName == APPLICATOR)
            {
                return server.A1;
            }
            else if (deviceName.Contains(ATOM))
            {
                return server.A1Atom;
            }
            else if (deviceName.Contains(FLUID) || deviceName.Contains(NEEDLE) || deviceName.ToLower().Contains(PUMP.ToLower()))
            {
                return server.A1Fluid;
            }
            else if (deviceName.Contains(SHAPE))
            {
                return server.A1Shape;
            }
            else if (deviceName.ToLower().Contains(HV.ToLower()) || deviceName.ToLower().Contains(HV2.ToLower()))
            {
                return server.A1HV;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Only updates the progress text; tags are sorted once the whole search completes.
        /// </summary>
        void server_onTagFound(IDataServer iserver, TagMetadata tag)
        {
            SetLodingScreenText(tag.TagName);
        }

        private void SetLodingScreenText(string tagName)
        {
            // Throttles updates to one every 250 ms. Example: tags found at 0, 100 and 300 ms
            // update the overlay at 0 and 300 ms only.
            TimeSpan span = DateTime.Now.Subtract(lastUpdate);
            if (span.TotalMilliseconds >= 250)
            {
                lastUpdate = DateTime.Now;
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView.API.GUI.ShowProgress("Found: " + (tagName != null ? tagName : ""), Plugin, this);
            }
        }

        void server_OnTagSearchComplete(IDataServer iserver, IEnumerable<TagMetadata> tags, SearchResult result)
        {
            // Creates the wrapper here because this is the first point where a browsed server has
            // tags to store.
            Server server = FindAndCreateServer(iserver);

            IEnumerable<string> tagList = from x in tags select x.TagName;

            foreach (string tag in tagList)
            {
                // Only tags containing "A1" are kept.
                if (tag.Contains("A1"))
                {
                    // Skips the device prefix and one separator character after it. Example:
                    // "<prefix>.A1Atom.Signal.Speed" leaves "A1Atom.Signal.Speed", which the next
                    // step cuts to "A1Atom".
                    string deviceName = tag.Substring(tag.IndexOf(IpsStringConstants.GetDevicePrefix(iserver)) + IpsStringConstants.GetDevicePrefix(iserver).Length + 1);
                    //Only part of A1 
                    if (deviceName.IndexOf('.') > 0)
                    {
                        //Hack to show signals in A1. Later version of IPS need this part to be removed or changed.
                        deviceName = deviceName.Substring(0, deviceName.IndexOf('.'));

                        Device group = FindOrCreateDevice(deviceName, server);
                        if (group != null)
                        {
                            // Runs before the normal sort, so an actual-value signal can be added
                            // both to A1 and to its own device.
                            HackToGetActualSignalsInsideA1(server, tag);
                            //Find signal or param
                            if (tag.IndexOf("Signal") >= 0)
                            {
                                group.SignalGroup.AddTag(tag);
                            }
                            else if (tag.IndexOf("Param") >= 0)
                            {
                                group.ParamGroup.AddTag(tag);
                            }
                        }
                    }
                }
            }
            // Runs after all tags are added so the controls bind to the filled groups.
            ForceRefresh();
            LoadingScreen(false);
        }

        
        /// <summary>
        /// Hack to colect data inside A1.actual signal from IPS 4.+ controller.
        /// IPS controller splits signal into .pumptip, but we want to show it under A1 in Signals page.
        /// </summary>
        private void HackToGetActualSignalsInsideA1(Server server, string path)
        {
            try
            {
                // Any exception while adding is logged and swallowed so one bad tag does not stop
                // the rest of the sort.
                if (IsActualSignal(path))
                {
                    // Looks up the A1 device through the exact "A1" branch of FindOrCreateDevice.
                    Device group = FindOrCreateDevice("A1", server);
                    group.SignalGroup.AddTag(path);
                }
            }
            catch (Exception e)
            {
                Internal.LogException(e);
            }
        }

        private bool IsActualSignal(string path)
        {
            // The path is lowercased before any test.
            path = path.ToLower();
            if (path.EndsWith(".signal.actual"))
            {
                if (path.Contains(ATOM))
                {
                    return true;
                }
                else if (path.Contains(FLUID) || path.Contains(NEEDLE) || path.ToLower().Contains(PUMP.ToLower()))
                {
                    return true;
                }
                else if (path.Contains(SHAPE))
                {
                    return true;
                }
                else if (path.ToLower().Contains(HV.ToLower()) || path.ToLower().Contains(HV2.ToLower()))
                {
                    return true;
                }
            }
            // Explicit lowercase suffixes for atom, shape, fluid and HV actual signals; any other
            // path returns false.
            if (path.EndsWith("a1atom.signal.actual") || path.EndsWith("a1shape.signal.actual")
                    || path.EndsWith("a1fluid.signal.actual") || path.EndsWith("a1hv.signal.actual"))
            {
                return true;
            }
            return false;
        }

        private void ForceRefresh()
        {
            // Marshals to the UI thread through deviceTrendIps, since callers include the thread
            // pool worker and the tag search callback.
            this.deviceTrendIps.BeginInvokeCheckDisposed(delegate{
                SetDevice();
                if (m_selectedServer != null)
                {
                    SetControlsEnabled(true);
                }
                else
                {
                    SetControlsEnabled(false);
                }
                deviceParamIps.ForceRefresh();
                deviceSignalIps.ForceRefresh();
                deviceTrendIps.ForceRefresh();
            });
        }


        #region Radiobuttons

        /// <summary>
        /// CheckedChanged fires both on the button being unchecked and on the one being checked, so
        /// each handler acts only on the checked one.
        /// </summary>
        private void rbApplicator_CheckedChanged(object sender, EventArgs e)
        {
            if (rbApplicator.Checked)
            {
                // Runs before m_selectedDevice changes, so it deactivates the groups of the
                // previously selected device.
                SetAllGroupsToInactive();
                m_selectedDevice = APPLICATOR;
                SetDevice();
                ShowTabControl();
            }
        }

        private void rbFluid_CheckedChanged(object sender, EventArgs e)
        {
            if (rbFluid.Checked)
            {
                SetAllGroupsToInactive();
                m_selectedDevice = FLUID;
                SetDevice();
                ShowTabControl();
            }
        }

        private void rbAtom_CheckedChanged(object sender, EventArgs e)
        {
            if (rbAtom.Checked)
            {
                SetAllGroupsToInactive();
                m_selectedDevice = ATOM;
                SetDevice();
                ShowTabControl();
            }
        }

        private void rbShape_CheckedChanged(object sender, EventArgs e)
        {
            if (rbShape.Checked)
            {
                SetAllGroupsToInactive();
                m_selectedDevice = SHAPE;
                SetDevice();
                ShowTabControl();
            }
        }

        private void rbHV_CheckedChanged(object sender, EventArgs e)
        {
            if (rbHV.Checked)
            {
                SetAllGroupsToInactive();
                m_selectedDevice = HV;
                SetDevice();
                ShowTabControl();
            }
        }

        private void rbStartLog_CheckedChanged(object sender, EventArgs e)
        {
            // Does not change m_selectedDevice, so the device bound before stays as it was.
            if (rbStartLog.Checked)
            {
                SetAllGroupsToInactive();
                ShowStartLogControl();
            }
        }

        #endregion

        private void ShowTabControl()
        {
            if (!tabControlShow)
            {
                // Controls.Clear removes the current content without disposing it, so the tab
                // control can be added back later.
                this.panel2.Controls.Clear();
                this.panel2.Controls.Add(this.tabControlIps);
                tabControlShow = true;
            }
        }

        private void ShowStartLogControl()
        {
            if (tabControlShow)
            {
                this.panel2.Controls.Clear();
                tabControlShow = false;
            }
        }

        private void SetDevice()
        {
            // Marshaled to the UI thread because it is also called from ForceRefresh and the radio
            // button handlers.
            this.tabControlIps.BeginInvokeCheckDisposed(delegate
            {
                Device deviceGroup = FindSelectedDevice(m_selectedServer);
                if (deviceGroup != null)
                {
                    deviceParamIps.Databind(deviceGroup.ParamGroup, deviceGroup.Server, m_selectedDevice);
                    deviceSignalIps.Databind(deviceGroup.SignalGroup, deviceGroup.Server, m_selectedDevice);
                    deviceTrendIps.SetNewSignalGroup(deviceGroup.SignalGroup, deviceGroup.SignalSetup, deviceGroup.Server);
                    // Activates the group that matches the visible tab for the newly bound device.
                    tabControlIps_TabIndexChanged(this, null);
                }
                else
                {
                    // With no device found, all three controls are unbound so no stale data from
                    // another server stays visible.
                    deviceParamIps.Databind(null, null, null);
                    deviceSignalIps.Databind(null, null, null);
                    deviceTrendIps.SetNewSignalGroup(null, null, null);
                } 
            });
        }

        /// <returns>Returns a device group with signals and parameters</returns>
        private Device FindSelectedDevice(IDataServer iServer)
        {
            // Returns null when there is no wrapper for the server, including when iServer is
            // null, or when m_selectedDevice matches none of the five constants.
            Server server = FindServer(iServer);
            if (server != null)
            {
                if (m_selectedDevice == APPLICATOR)
                {
                    return server.A1;
                }
                if (m_selectedDevice == ATOM)
                {
                    return server.A1Atom;
                }
                if (m_selectedDevice == FLUID)
                {
                    return server.A1Fluid;
                }
                if (m_selectedDevice == SHAPE)
                {
                    return server.A1Shape;
                }
                if (m_selectedDevice == HV)
                {
                    return server.A1HV;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares by reference, so only the same IDataServer instance matches. Unlike
        /// FindAndCreateServer, this search does not take the lock on m_servers.
        /// </summary>
        private Server FindServer(IDataServer iDataServer)
        {
            foreach (Server server in m_servers)
            {
                if (server.IDataServer == iDataServer)
                {
                    return server;
                }
            }
            return null;
        }

        private void SetControlsEnabled(bool value)
        {
            tabControlIps.Enabled = value;
            panelDevices.Enabled = value;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Panel width is one eighth of the form width, clamped to 100..190. Example: width
            // 1127 gives 140, so buttons are 120 wide.
            int width = Width / 8;
            if (width < 100)
            {
                width = 100;
            }
            else if (width > 190)
            {
                width = 190;
            }
            panelDevices.Width = width;

            // Button height is one fourteenth of the form height, clamped to 25..55. Example:
            // height 744 gives 53.
            int height = Height / 14;
            if (height < 25)
            {
                height = 25;
            }
            else if (height > 55)
            {
                height = 55;
            }
            rbApplicator.Width = panelDevices.Width - 20;
            rbFluid.Width = panelDevices.Width - 20;
            rbAtom.Width = panelDevices.Width - 20;
            rbShape.Width = panelDevices.Width - 20;
            rbHV.Width = panelDevices.Width - 20;
            rbStartLog.Width = panelDevices.Width - 20;

            rbApplicator.Height = height;
            rbFluid.Height = height;
            rbAtom.Height = height;
            rbShape.Height = height;
            rbHV.Height = height;
            rbStartLog.Height = height;

            // Stacks the device buttons below APPLICATOR with a 6 px gap; the start log button is
            // pinned 5 px above the panel's bottom.
            rbFluid.Top = rbApplicator.Top + height + 6;
            rbAtom.Top = rbFluid.Top + height + 6;
            rbShape.Top = rbAtom.Top + height + 6;
            rbHV.Top = rbShape.Top + height + 6;
            rbStartLog.Top = panelDevices.Height - height - 5;
        }

        /// <summary>
        /// Acts on the device currently named by m_selectedDevice, so callers run it before
        /// changing that field.
        /// </summary>
        private void SetAllGroupsToInactive()
        {
            Device deviceGroup = FindSelectedDevice(m_selectedServer);
            if (deviceGroup != null)
            {
                deviceGroup.SignalGroup.Active = false;
                deviceGroup.ParamGroup.Active = false;
            }
        }

        private void tabControlIps_TabIndexChanged(object sender, EventArgs e)
        {
            // Also called from SetDevice and by the tab events; off the UI thread it re-queues
            // itself on the UI thread and returns.
            if (tabControlIps.InvokeRequired)
            {
                this.tabControlIps.BeginInvokeCheckDisposed(delegate
                {
                    tabControlIps_TabIndexChanged(sender, e);
                });
                return;
            }
            Device deviceGroup = FindSelectedDevice(m_selectedServer);
            if (deviceGroup == null)
            {
                return;
            }

            // Only the group of the visible tab is active: index 0 is signals, 1 is parameters, 2
            // is trend with neither group active, and 3 is the start log page.
            switch (tabControlIps.SelectedIndex)
            {
                case 0:
                    deviceGroup.SignalGroup.Active = true;
                    deviceGroup.ParamGroup.Active = false;
                    break;
                case 1:
                    deviceGroup.SignalGroup.Active = false;
                    deviceGroup.ParamGroup.Active = true;
                    break;
                case 2:
                    deviceGroup.SignalGroup.Active = false;
                    deviceGroup.ParamGroup.Active = false;
                    deviceTrendIps.ControlGainFocus();
                    break;
                case 3:
                    deviceGroup.SignalGroup.Active = false;
                    deviceGroup.ParamGroup.Active = false;
                    break;
            }
        }
    }
}
