using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using PluginAPI = DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.Controls.Trend;
using System.Drawing;
using System.Threading;


namespace DRAVEVIO.Robotics.Paint.RobView.Controls
{
    /// <summary>
    /// User Control that displays Signal monitoring
    /// </summary>
    public partial class DeviceTrend : PluginAPI.Controls.ControlBase
    {
        #region Variables
        /// <summary> Name of the device </summary>
        private string m_deviceName;
        /// <summary> Colors used for the trend signals</summary>
        Color[] trendColor = new Color[] { Color.Violet, 
                                          Color.Red, 
                                          Color.Green, 
                                          Color.Indigo, 
                                          Color.LawnGreen, 
                                          Color.Aqua, 
                                          Color.Black, 
                                          Color.Lime, 
                                          Color.Brown, 
                                          Color.DarkSalmon,
                                          Color.Gold, 
                                          Color.Fuchsia,
                                          Color.SteelBlue, 
                                          Color.Orchid, 
                                          Color.MediumSeaGreen,
                                          Color.LightCyan,
                                          Color.Indigo,
                                          Color.Aquamarine, 
                                          Color.DeepSkyBlue, 
                                          Color.MediumPurple,
                                          Color.SaddleBrown, 
                                          Color.Sienna, 
                                          Color.Thistle, 
                                          Color.SteelBlue, 
                                          Color.OliveDrab, 
                                          Color.HotPink, 
                                          Color.AliceBlue, 
                                          Color.DarkBlue, 
                                          Color.DarkCyan, 
                                          Color.DarkGreen, 
                                          Color.DarkKhaki, 
                                          Color.DarkMagenta, 
                                          Color.DarkOliveGreen, 
                                          Color.DarkOrange, 
                                          Color.DarkOrchid, 
                                          Color.DarkRed, 
                                          Color.DarkSalmon, 
                                          Color.DarkSeaGreen, 
                                          Color.DarkSlateBlue, 
                                          Color.DarkSlateGray, 
                                          Color.DarkTurquoise, 
                                          Color.DarkViolet, 
                                          Color.DeepPink};
        /// <summary> Member Variable colorIndex</summary>
        private int m_colorIndex = 0;
        /// <summary> Reference to controller</summary>
        private PluginAPI.Servers.IDataServer m_server;
        /// <summary> Reference to datasignalgroup</summary>
        private PluginAPI.Servers.IDataServerGroup m_signalGroup;
        private PluginAPI.Servers.IDataServerGroup m_trendSignalGroup;
        private System.Threading.Timer m_timer;
        private int signalResolution = 100;
        private GraphSignalSetup m_signalSetup;
        #endregion


        /// <summary>Constructor</summary>
        public DeviceTrend(GraphSignalSetup signalSetup)
            : this()
        {
            m_signalSetup = signalSetup;
        }

        /// <summary>Constructor</summary>
        public DeviceTrend()
        {
            InitializeComponent();
            analogGraph.Text = "Signal monitoring";
            legendIps.Text = "Signal List"; 
            // The 20-second trend window and 10 Y grid lines replace the designer values of 10 and
            // 5.
            analogGraph.TrendTime = 20;
            analogGraph.GridLinesY = 10;
            //Send pointer to document to the graph able to get physical limits of the sginals from the legend's menu
            analogGraph.AnalogDocument = legendIps.AnalogDocument;

            // The timer starts right away and fires every 100 ms on a thread-pool thread.
            // UpdateSignalData can therefore run before any group is set, and at the same time as
            // UI changes to the signal list.
            m_timer = new System.Threading.Timer(UpdateSignalData, null, 0, signalResolution);
        }

        /// <summary>
        /// This function is called when the robot is in auto
        /// and the live data should not be shown. 
        /// It hides the logging controls and logs a warning
        /// </summary>
        public void CheckForDatabaseAndAddMenu()
        {
            //Disable everything that should not be used or seen
            this.bottomPanel.Visible = false;
            PluginAPI.Logger.Operator.LogWarningMessage(PluginAPI.Localization.Translation.GetString("Database", "Database"),
                PluginAPI.Localization.Translation.GetString("Tried to get connection to database, but failed, is it there???. Some options will not be available",
                                                            "Tried to get connection to database, but failed, is it there???. Some options will not be available"));
        }

        ~DeviceTrend()
        {
            Dispose(false);
        }

        /// <summary>
        /// Disposes the resources
        /// </summary>
        /// <param name="disposing">True, to dispose managed and unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing && m_timer != null)
            {
                m_timer.Dispose();
            }
            base.Dispose(disposing);
            if (disposing && legendIps != null)
            {
                this.legendIps.Dispose();
            }

            if (disposing && analogGraph != null)
            {
                this.analogGraph.Dispose();
            }

            // The trend group is removed only when a server is set. m_server stays assigned after
            // this, so a second Dispose call reaches the same code again.
            if (disposing && m_server != null)
            {
                m_trendSignalGroup.RemoveAllTags();
                m_server.RemoveServerGroup(m_trendSignalGroup);
            }
            // Dispose(bool) suppresses finalization itself, so the finalizer path calls it as
            // well.
            GC.SuppressFinalize(this);
        }


        #region Public Properties

        public PluginAPI.Servers.IDataServer Server
        {
            get { return m_server; }
            protected set
            {
                if (m_server != value)
                {
                    if (m_server != null)
                    {
                        m_trendSignalGroup.RemoveAllTags();
                        m_server.RemoveServerGroup(m_trendSignalGroup);
                    }
                    m_server = value;
                    if (m_server != null)
                    {
                        // Every server change creates a fresh trend group. The old one is emptied
                        // and removed first, so only one group exists per server.
                        m_trendSignalGroup = m_server.AddServerGroup("TrendSignalGroup");
                        m_trendSignalGroup.Active = true;
                        // Trend tags refresh every 40 ms, while the timer reads signals every 100
                        // ms.
                        m_trendSignalGroup.UpdateRate = 40;
                    }
                }
            }
        }

        /// <summary>
        /// Sets or get The current signal group handled by this control
        /// </summary>
        public PluginAPI.Servers.IDataServerGroup SignalGroup
        {
            get { return m_signalGroup; }
            protected set
            {
                // Both views are suspended while signals and axes are rebuilt, and resumed in the
                // reverse order at the end.
                analogGraph.SuspendUpdate();
                legendIps.SuspendUpdate();
                if (m_signalGroup != null)
                {
                    // The old signals are unbound and the trend tags dropped before the group is
                    // replaced. Otherwise stale handlers would keep adding tags to the trend
                    // group.
                    RemoveSignals();
                    // m_trendSignalGroup is dereferenced here with no null check. This relies on
                    // Server having been set whenever a signal group is present.
                    m_trendSignalGroup.RemoveAllTags();
                }
                m_signalGroup = value;
                m_deviceName = "";
                if (m_signalGroup != null)
                {
                    // The device name is the part of the group name before the first '.'. For
                    // "Robot1.Signals" it is "Robot1". If the name has no '.', IndexOf returns -1
                    // and Substring throws.
                    m_deviceName = m_signalGroup.Name.Substring(0, m_signalGroup.Name.IndexOf('.'));
                    splitContainer1.Panel1.VerticalScroll.Value = 0;
                    legendIps.Text = m_deviceName;
                    LoadSignalSetupAxis();
                    AddSignals();
                }
                legendIps.ResumeUpdate();
                analogGraph.ResumeUpdate();
            }
        }
        #endregion

        public void SetNewSignalGroup(PluginAPI.Servers.IDataServerGroup signalGroup, GraphSignalSetup signalSetup, PluginAPI.Servers.IDataServer server)
        {
            analogGraph.StartDrawing();

            // If the same group is passed again, nothing happens, and the new signalSetup and
            // server are ignored.
            if (signalGroup != m_signalGroup)
            {
                // The current selection is written back into the old setup before m_signalSetup is
                // replaced. Otherwise the operator's choices for the previous group would be lost.
                SaveSignalSetup();
                m_signalSetup = signalSetup;
                // The server must be set before the group. The group setter calls AddSignals,
                // which needs m_server for the device prefix, and it also needs the trend group
                // that the Server setter creates.
                this.Server = server;
                this.SignalGroup = signalGroup;
            }
        }

        public void StartLogging(string logName)
        {
        }

        public void StopLogging()
        {
        }

        /// <summary>
        /// Retrieve the filtered signallist
        /// </summary>
        /// <returns></returns>
        private List<string> CreateSignalList()
        {
            List<string> signalList = new List<string>();
            foreach (AnalogSignal signal in legendIps.AnalogDocument.Signals)
            {
                if (signal.Show)
                {
                    signalList.Add(signal.Name);
                }
            }
            return signalList;
        }


        public void ForceRefresh()
        {
            // Assigning the group to itself goes through the setter again, which rebuilds axes and
            // signals from the current setup.
            this.SignalGroup = this.SignalGroup;
        }

        private void LoadSignalSetupAxis()
        {
            if (m_signalSetup == null)
            {
                return;
            }
            foreach (AnalogAxis axis in m_signalSetup.Axes)
            {
                // Min and Max are cast to int, so fractional limits are cut toward zero, e.g. 2.7
                // becomes 2.
                analogGraph.AnalogDocument.AddAxis(new AnalogAxis(axis.Label, (int)axis.Min, (int)axis.Max, axis.AutoScale, axis.AutoScaleFactor));
            }
        }

        /// <summary>
        /// Fetch all selected and deselected signals from the legend
        /// and Save them.
        /// </summary>
        private void SaveSignalSetup()
        {
            if (m_signalSetup != null)
            {
                m_signalSetup.Update(analogGraph.AnalogDocument);
            }
        }

        /// <summary>
        /// This function is called when user press the button and use the gain tab
        /// It Enables signals in the trend not used by other task, since the GUI is not being updated for all users
        /// when one user is active
        /// </summary>
        public void ControlGainFocus()
        {
            if (m_trendSignalGroup != null)
            {
                m_trendSignalGroup.Active = true;
            }
        }
        /// <summary>
        /// Function that adds the signals of the current signal group
        /// </summary>
        private void AddSignals()
        {
            // The colour index restarts for each group, so the same tag order gives the same
            // colours.
            m_colorIndex = 0;
            foreach (PluginAPI.Servers.IDataServerTag tag in this.m_signalGroup.TagList)
            {
                AnalogSignal ana;
                ana = new IServerTagSignal(tag.Name);
                // The handler is attached before the signal is added to the document and before
                // Show is set. When CheckIfSignalPartOfOldSetup later changes Show, the tag joins
                // the trend group through this handler.
                ana.OnSignalStateChanged += m_ana_OnSignalStateChanged; //Bind signal up with tag in live view to get data from server
                legendIps.AnalogDocument.AddSignal(ana);
                // The start index skips the device prefix and the one separator after it. With
                // prefix "IPS" found at 4, index is 4 + 3 + 1 = 8. If the prefix is not found,
                // IndexOf gives -1 and the start becomes the prefix length.
                int index = tag.Name.IndexOf(IpsStringConstants.GetDevicePrefix(m_server)) + IpsStringConstants.GetDevicePrefix(m_server).Length + 1;
                // The display name joins the segment after the prefix with the last segment of the
                // tag name, e.g. "X.IPS.Pump.Sub.Flow" gives "Pump.Flow". Saved setups are matched
                // against this name, so changing the format breaks that matching.
                ana.Name = tag.Name.Substring(index, tag.Name.IndexOf('.', index) - index) + "." + tag.Name.Substring(tag.Name.LastIndexOf('.') + 1);
                ana.Color = GetColorFromArray(m_colorIndex++); //Get a new color from the array
                // This runs after the default colour is set, so a colour from the saved setup
                // replaces the palette colour.
                CheckIfSignalPartOfOldSetup(ana);
            }
        }

        /// <summary>
        /// Get a new color from a local array, the index is used
        /// </summary>
        /// <param name="index">index in the array of colors</param>
        /// <returns>Color</returns>
        private Color GetColorFromArray(int index)
        {
            // The modulo wraps the index, so a group larger than the palette reuses colours. The
            // 44th signal, index 43, gets colour 0.
            return trendColor[index % trendColor.Length];
        }

        /// <summary>
        /// Setup availability of the signal in the legend menu (show or hide)
        /// </summary>
        /// <param name="serverTagSignal">The signal in the analog document of the legend</param>
        private void CheckIfSignalPartOfOldSetup(AnalogSignal serverTagSignal)
        {
            if (m_signalSetup == null)
            {
                // Without a saved setup, every signal starts hidden, which also keeps it out of
                // the trend group.
                serverTagSignal.Show = false;
                return;
            }
            foreach (Signal signal in m_signalSetup.Signals)
            {
                // Only entries marked as shown are applied. A hidden entry leaves the signal at
                // its defaults.
                if (signal.Show && signal.Name == serverTagSignal.Name)
                {
                    // The axis is looked up among the graph's axes. That is why
                    // LoadSignalSetupAxis must run before AddSignals. If no axis carries this
                    // label, Show and Color stay at their defaults.
                    serverTagSignal.Axis = FindGraphAxis(signal.AxisLabel);
                    if (serverTagSignal.Axis != null)
                    {
                        serverTagSignal.Show = signal.Show;
                        serverTagSignal.Color = signal.Color;
                    }
                }
            }
        }

        /////// Graph Document Setups ///////

        /// <summary>
        /// Find the axis to the users graph
        /// </summary>
        /// <param name="axisLabel">al</param>
        /// <returns>AnalogAxis</returns>
        private AnalogAxis FindGraphAxis(string axisLabel)
        {
            foreach (AnalogAxis axis in analogGraph.AnalogDocument.Axes)
            {
                if (axis.Label == axisLabel)
                {
                    return axis;
                }
            }
            return null;
        }

        /// <summary>
        /// Setup callback for the local signal object
        /// If signal is set to show, add it to the players signallist
        /// else remove the signal from local list
        /// </summary>
        private void m_ana_OnSignalStateChanged(object sender, SignalChangedEventArgs e)
        {
            if (e.SignalStatus == SignalStatus.ShowChanged)
            {
                IServerTagSignal ana = (e.Signal as IServerTagSignal);
                if (ana != null)
                {
                    if (ana.Show)
                    {
                        // The returned tag is stored on the signal so the timer can read it.
                        // Showing the same signal twice adds its tag twice.
                        ana.ServerTag = m_trendSignalGroup.AddTag(ana.ServerTagName); //Add tag to local trend group
                    }
                    else
                    {
                        PluginAPI.Servers.IDataServerTag tag = FindServerTag(ana);
                        if (tag != null)
                        {
                            m_trendSignalGroup.RemoveTag(tag); //Remove tag from local trend group
                        }
                    }
                }
            }
        }

        private PluginAPI.Servers.IDataServerTag FindServerTag(IServerTagSignal signal)
        {
            foreach (PluginAPI.Servers.IDataServerTag tag in m_trendSignalGroup.TagList)
            {
                if (tag.Name == signal.ServerTagName)
                {
                    return tag;
                }
            }
            return null;
        }

        private void RemoveSignals()
        {
            foreach (Signal signal in analogGraph.AnalogDocument.Signals)
            {
                signal.OnSignalStateChanged -= m_ana_OnSignalStateChanged;
            }
            analogGraph.ClearAllSignals();
            this.analogGraph.AnalogDocument.ResetFilter();
        }

        private void UpdateSignalData(object obj)
        {
            // This enumerates the legend's signal collection from the timer thread. A rebuild on
            // the UI thread during the loop can change the collection while it is being read.
            try
            {
                foreach (Signal analogSignal in legendIps.AnalogDocument.Signals)
                {
                    IServerTagSignal signal = analogSignal as IServerTagSignal;
                    if (signal != null)
                    {
                        signal.UpdateSignalFromTimer();
                    }
                }
            }
            catch (InvalidOperationException)
            {
                // The collection changed during this tick; the next tick reads it again.
            }
        }

        #region Context menu
        /// <summary>
        /// Open the FileDialog for trend setup and try to
        /// save a trend setup based upon in the filename selected
        /// </summary>
        private void mnuSave_Click(object sender, EventArgs e)
        {
            try
            {
                if (legendIps.AnalogDocument != null)
                {
                    SaveTrendSetupForm trendSetup = new SaveTrendSetupForm();

                    // The current filter and the legend document are wrapped into a setup that is
                    // saved under this control's path and the device name.
                    trendSetup.DataBind(this.ControlPath, new DeviceTrendSetup(legendIps.AnalogDocument.SignalFilter, legendIps.AnalogDocument), m_deviceName);
                    trendSetup.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                PluginAPI.Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Open the FileDialog for trend setup and try to
        /// load the trend setup based upon the filename selected
        /// </summary>
        private void mnuLoad_Click(object sender, EventArgs e)
        {
            try
            {
                LoadTrendSetupForm dlg = new LoadTrendSetupForm();
                dlg.DataBind(m_deviceName);

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    DeviceTrendSetup setup = DeviceTrendSetup.Load(this.ControlPath, dlg.SelectedFileName);

                    if (setup != null)
                    {
                        if (m_signalGroup != null)
                        {
                            RemoveSignals();
                            m_trendSignalGroup.RemoveAllTags();
                        }

                        // The filter is cleared before the loaded entries are added, so the result
                        // holds only what the file lists.
                        legendIps.AnalogDocument.ResetFilter(); //Clear filter
                        foreach (string sig in setup.SignalFilter)
                        {
                            legendIps.AnalogDocument.AddSignalToFilter(sig); //Add Load Filter
                        }
                        // The existing setup object is updated rather than replaced, so later
                        // saves write to the same instance. Without one yet, the loaded setup is
                        // taken as it is.
                        if (m_signalSetup == null)
                        {
                            m_signalSetup = setup.GraphSignalSetup;
                        }
                        else
                        {
                            m_signalSetup.Update(setup.GraphSignalSetup); //Call update instead of create new Signal Setup to avoid loading
                        }
                        LoadSignalSetupAxis(); // Setup Axis, now it will be updated since its referensing the same object
                        AddSignals(); // Setup Signals, now it will be updated since its referensing the same object
                        legendIps.UpdateBackground();
                    }
                }

            }
            catch (Exception ex)
            {
                PluginAPI.Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Clears the signalfilter
        /// </summary>
        private void mnuReset_Click(object sender, EventArgs e)
        {
            legendIps.AnalogDocument.ResetFilter();
            // Only the legend filter is cleared here. The tags in the trend group and the graph
            // signals stay as they are.
            legendIps.UpdateBackground();
        }
        #endregion

        #region Context Menu Logging
        private void mnuStartNew_Click(object sender, EventArgs e)
        {
            List<string> ips_signals = new List<string>();
            foreach (AnalogSignal signal in analogGraph.AnalogDocument.Signals)
            {
                if (signal.Show)
                {
                    IServerTagSignal tmpSig = signal as IServerTagSignal;
                    // tmpSig is used without a null check, so this needs every shown signal to be
                    // an IServerTagSignal.
                    ips_signals.Add(tmpSig.ServerTagName);
                }
            }
            // ips_signals is always created above, so only the count check matters.
            if (ips_signals == null || ips_signals.Count == 0)
            {
                PluginAPI.Logger.Operator.LogWarningMessage(PluginAPI.Localization.Translation.GetString("IPS Monitor", "IPS Monitor"), PluginAPI.Localization.Translation.GetString("No signals selected", "No signals selected"));
            }
        }

        private void mnuLoadLog_Click(object sender, EventArgs e)
        {

        }
        #endregion
    }
}
