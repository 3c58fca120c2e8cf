namespace DRAVEVIO.Robotics.Paint.RobView.Controls
{
    using DRAVEVIO.Robotics.Paint.RobView.Controls.Properties;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeConverters;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
    using System;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Control to be used for commands usually used during production
    /// </summary>
    [ControlInfo("DRAVEVIO CommandPanel", "Controller Related", "DRAVEVIO AS, Robotics")]
    [ToolboxBitmap(typeof(CommandPanelControl), "window_gear.ico")]
    public class CommandPanelControl : ControlBase, IMachineTypeConverterUser
    {
        /// <summary>
        /// Controller selector
        /// </summary>
        private IMachineSelector m_machineSelector = null;

        /// <summary>
        /// Sending command
        /// </summary>
        private bool m_sendingCommand = false;

        /// <summary>
        /// The machine whose paint process the panel drives; replaced only through the Machine
        /// setter so its event subscriptions stay paired.
        /// </summary>
        private IMachine m_machine = null;
        /// <summary>
        /// Starts as Cancel and is written only by rabCancelHome_CheckedChanged from the sender's
        /// Tag.
        /// </summary>
        private StartupMode m_startupMode = StartupMode.Cancel;

        /// <summary>
        /// The name of the controller to use in the machine selection feature, if not using the IO group
        /// that is set by the machine selector
        /// </summary>
        private string m_machineName = null;
        /// <summary>
        /// Paint process of m_machine, or null while the machine has none; re-queried when the
        /// machine raises ProcessCreated.
        /// </summary>
        private IPaint paintProcess = null;
        /// <summary>
        /// Status object of paintProcess, set by SetupProcessStatus once the process is
        /// initialized; every enable decision in UpdateRobotStateButtons reads it.
        /// </summary>
        private IProcessStatus m_processStatus = null;
        /// <summary>
        /// Read by the MachineName setter and by OnInitControl; storing a new value triggers
        /// nothing by itself.
        /// </summary>
        private bool _useGlobalMachineSelector = false;

        /// <summary>
        /// Owns the image lists and tooltip; disposed in Dispose when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Its Tag carries the StartupMode the next start sends; StartProduction_CheckedChanged
        /// writes it and DoStartWork reads it.
        /// </summary>
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.Button btnStop;
        /// <summary>
        /// Its Tag is a bool set by UpdateRobotStateButtons: true means a click disables material
        /// supply, false means it enables it.
        /// </summary>
        private System.Windows.Forms.Button btnMaterial;
        /// <summary>
        /// Its Tag is a bool with the same meaning as on btnMaterial, for the first applicator.
        /// </summary>
        private System.Windows.Forms.Button btnApplicator;
        private System.Windows.Forms.Button btnResetError;
        private System.Windows.Forms.ImageList imageListProduction;
        private System.Windows.Forms.CheckBox chkUnloadJob;
        private System.Windows.Forms.CheckBox chkMoveHome;
        private System.Windows.Forms.Label lblUnloadJob;
        private System.Windows.Forms.Label lblMoveHome;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ImageList imageListAppAndMtrl;
        private System.Windows.Forms.Button btnWarmStart;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandPanelControl"/> class.
        /// </summary>
        public CommandPanelControl()
        {
            // Must run first, because SetRadioButtons writes Tags on check boxes this call
            // creates.
            InitializeComponent();

            try
            {
                // Tags must be in place before any CheckedChanged event copies them into
                // btnStart.Tag.
                SetRadioButtons();
                // Starts with every command control disabled and m_sendingCommand true, until a
                // process status is attached and EndPaintOperation enables them.
                StartPaintOperation();
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Gets or sets the name of machine
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(IMachineTypeConverter))]
        [DesignerVisible(true)]
        public string MachineName
        {
            // Returns only the stored name, not the name of the machine currently in Machine.
            get
            {
                return m_machineName;
            }

            set
            {
                // With the global selector on, the name is only stored and the selector decides
                // the machine.
                m_machineName = value;
                if (!_useGlobalMachineSelector)
                {
                    // Looks the name up at once in the plant structure; if nothing matches, the
                    // current Machine is kept.
                    this.MachineChanged();
                }
            }
        }


        /// <summary>
        /// If this field is true then the Machine selector is used. If it is set to false the machine is determined by the MachineName property.
        /// </summary>
        [DesignerVisible(true)]
        [System.ComponentModel.Description("Set this to True if it should be possible to change machine using the machine selector.\nIf set to False, it is not possible to change machine in runmode, and the machine is then set by the MachineName property.")]
        public bool UseGlobalMachineSelector
        {
            get
            {
                return _useGlobalMachineSelector;
            }
            set
            {
                // Takes effect when OnInitControl runs, which is where the selector is fetched;
                // the current Machine is left as it is.
                _useGlobalMachineSelector = value;
            }
        }


        /// <summary>
        /// Gets or sets the machine
        /// </summary>
        public IMachine Machine
        {
            // May be null before a selector or name has produced a machine.
            get
            {
                return m_machine;
            }

            set
            {
                // Remove the event handling from the existing machine if any, to make sure we do not get
                // memory leaks if the events are not removed before Dispose
                if (m_machine != null)
                {
                    // Detaches the old machine first, so events from it can no longer reach this
                    // panel after the swap.
                    m_machine.ConnectionChanged -= this.m_machine_ConnectionChanged;
                    m_machine.ProcessCreated -= this.m_machine_ProcessCreated;
                }

                if (paintProcess != null)
                {
                    // A pending initialization wait on the old process is dropped here;
                    // paintProcess_PaintProcessInitialized also ignores a stale process itself.
                    paintProcess.PaintProcessInitialized -= paintProcess_PaintProcessInitialized;
                }

                if (m_processStatus != null)
                {
                    m_processStatus.OperationModeChanged -= this.m_processStatus_OperationModeChanged;
                    // Cleared so UpdateRobotStateButtons keeps everything but WarmStart disabled
                    // until the new process status is attached.
                    m_processStatus = null;
                }

                m_machine = value;
                // Reset even when value is the same machine, so the process is always queried
                // again.
                paintProcess = null;
                if (m_machine != null)
                {
                    // If the machine already has a paint process it is used directly; otherwise
                    // the panel waits for ProcessCreated.
                    paintProcess = m_machine.GetProcess<IPaint>();
                    if (paintProcess == null)
                    {
                        m_machine.ProcessCreated += this.m_machine_ProcessCreated;
                    }

                    // Subscribed for any non-null machine; a null value leaves the panel with no
                    // machine and no subscriptions.
                    m_machine.ConnectionChanged += this.m_machine_ConnectionChanged;
                }

                // Disables the controls and sets m_sendingCommand until the refresh finishes.
                this.SetControlsEnabled(false);
                // Queues DoRefreshCommandPanelWork, which attaches the process status and, through
                // SetupProcessStatus, re-enables the controls.
                this.RefreshCommandPanel();
            }
        }

        /// <summary>
        /// Does the remove binding actions.
        /// </summary>
        private void RemoveEvents()
        {
            // Called from Dispose; it only unsubscribes and leaves the fields set.
            if (m_machine != null)
            {
                m_machine.ProcessCreated -= this.m_machine_ProcessCreated;
                m_machine.ConnectionChanged -= this.m_machine_ConnectionChanged;
            }

            if (paintProcess != null)
            {
                paintProcess.PaintProcessInitialized -= paintProcess_PaintProcessInitialized;
            }

            if (m_processStatus != null)
            {
                m_processStatus.OperationModeChanged -= this.m_processStatus_OperationModeChanged;
            }
        }

        /// <summary>
        /// Gets or sets the machine selector
        /// </summary>
        public IMachineSelector MachineSelector
        {
            // May be null, either before OnInitControl has run or when the global selector is not
            // used.
            get
            {
                return m_machineSelector;
            }

            set
            {
                // Remove the event handling from the existing selector if any, to make sure we do not get
                // memory leaks if the events are not removed before Dispose
                if (m_machineSelector != null)
                {
                    // Unsubscribes the old selector before replacing it, so a selector is never
                    // subscribed twice.
                    m_machineSelector.SelectedChangedEvent -= this.m_machineSelector_SelectedMachineChangedEvent;
                }

                // A null value leaves Machine unchanged, because ControllerSelectorChanged then
                // does nothing.
                m_machineSelector = value;
                // Subscribes to the new selector and immediately pushes its current selection into
                // Machine.
                this.ControllerSelectorChanged();
            }
        }

        /// <summary>
        /// Searches every IMachine in the plant structure for one whose element Name equals
        /// m_machineName.
        /// </summary>
        private void MachineChanged()
        {
            // At design time there is no plant structure to search, so nothing happens.
            if (!this.DesignMode)
            {
                try
                {
                    if (this.API.PlantStructure != null)
                    {
                        // Get all the controllers and find the controller with the specified name
                        foreach (IMachine machine in (this.API.PlantStructure as IElement).GetAllElements<IMachine>())
                        {
                            // An ordinal, case-sensitive string comparison; with duplicate names
                            // every match is assigned in turn, so the last one enumerated wins.
                            if ((machine as IElement).Name == this.m_machineName)
                            {
                                // Replacement of the machine
                                this.Machine = machine;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Internal.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Occurs when [OnINitControl].
        /// </summary>
        protected override void OnInitControl()
        {
            // At design time nothing is bound, so the control stays as the designer drew it.
            if (!this.DesignMode)
            {
                // OnInitControl may be called off the UI thread; it re-posts itself, and the rest
                // runs on the UI thread.
                if (this.InvokeRequired)
                {
                    this.BeginInvoke(
                        new MethodInvoker(this.OnInitControl));
                    return;
                }

                if (this._useGlobalMachineSelector && !this.DesignMode)
                {
                    // Assigning the selector subscribes to it and immediately sets Machine from
                    // its current selection.
                    this.MachineSelector = API.PlantStructure.Selector.ShowMachineSelector(this);
                }

                // With no machine the panel stays disabled; with one, controls follow the process
                // status, or only WarmStart is enabled while there is no status yet.
                this.SetControlsEnabled(Machine != null);
            }
        }

        /// <summary>
        /// Sets the radio button tags to signify what the command is
        /// </summary>
        private void SetRadioButtons()
        {
            // These Tags are what StartProduction_CheckedChanged copies into btnStart.Tag: Unload
            // job gives Cancel and Move Home gives CancelHome.
            chkUnloadJob.Tag = StartupMode.Cancel;
            chkMoveHome.Tag = StartupMode.CancelHome;
        }

        /// <summary>
        /// Text for the appKey and materialSupply buttons and radiobuttons
        /// </summary>
        private void ConfigureTextOnControls()
        {
            // Re-posts itself to the UI thread when called from another thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(this.ConfigureTextOnControls));
                return;
            }
            btnMaterial.Text = Translation.GetString("CommandPanel.Button.EnableMaterial");
            btnApplicator.Text = Translation.GetString("CommandPanel.Button.EnableApplicator");
        }

        /// <summary>
        /// When the controller selector value has changed
        /// </summary>
        private void ControllerSelectorChanged()
        {
            if (m_machineSelector != null)
            {
                // Subscribed here and removed either in the MachineSelector setter or in Dispose.
                m_machineSelector.SelectedChangedEvent += this.m_machineSelector_SelectedMachineChangedEvent;

                // Force an update with the new selector
                this.m_machineSelector_SelectedMachineChangedEvent(
                    this,
                    new MachineSelectorEventArgs(m_machineSelector.Selected));
            }
        }

        /// <summary>
        /// The client has changed selecetd controller
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void m_machineSelector_SelectedMachineChangedEvent(
            object sender,
            MachineSelectorEventArgs e)
        {
            // All selector changes go through the Machine setter, so rebinding events and
            // refreshing happen in one place; a null selection clears the machine.
            this.Machine = e.Machine;
        }

        /// <summary>
        /// A plugin has been added to the controller Application or the job the controller is running is changed
        /// </summary>
        /// <param name="element">
        /// The element.
        /// </param>
        /// <param name="content">
        /// The content.
        /// </param>
        private void m_machine_ProcessCreated(IMachine element, IProcess content)
        {
            // Fires for any created process; if that process is not a paint process, paintProcess
            // stays null and the refresh logs a missing-paint warning.
            paintProcess = m_machine.GetProcess<IPaint>();
            RefreshCommandPanel();
        }

        /// <summary>
        /// Occurs when [m_controller_ConnectionChanged].
        /// </summary>
        private void m_machine_ConnectionChanged(IMachine sender, object content, bool connected)
        {
            // BeginInvoke needs a window handle, and a disposed control must not be touched, so
            // such events are dropped.
            if (m_machine == null || IsDisposed || !IsHandleCreated)
            {
                return;
            }

            // Runs on the UI thread: connecting enables and disconnecting disables the controls,
            // and with them m_sendingCommand follows.
            BeginInvoke(new MethodInvoker(() =>
                {
                    if (connected)
                    {
                        SetControlsEnabled(true);
                    }
                    else
                    {
                        SetControlsEnabled(false);
                    }
                }));
        }

        /// <summary>
        /// ThreadPool handler
        /// </summary>
        private void RefreshCommandPanel()
        {
            // Runs the refresh off the caller's thread, because it may call into the paint
            // process.
            ThreadPool.QueueUserWorkItem(this.DoRefreshCommandPanelWork);
        }

        /// <summary>
        /// The do refresh command panel work.
        /// </summary>
        /// <param name="obj">
        /// The obj.
        /// </param>
        private void DoRefreshCommandPanelWork(object obj)
        {
            // Place holder for the delegate method to be invoked on the UIThread
            MethodInvoker uiInvokerMethod = null;

            try
            {
                // Both must be set; with no machine the work only re-runs the start-button update
                // below.
                if (m_machine != null && paintProcess != null)
                {
                    this.UpdateProcessStatus(paintProcess);
                }
                else if (m_machine != null && paintProcess == null)
                    {
                        // The machine exists but has no paint process, so the operator log gets
                        // the translated warning.
                        this.SetStatus("Controller.Missing.Paint");
                    }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }

            // Skipped when the control is disposed or has no handle yet, because BeginInvoke would
            // fail.
            if (!IsDisposed && IsHandleCreated)
            {
                if (uiInvokerMethod == null)
                {
                    uiInvokerMethod = new MethodInvoker(
                        () =>
                        {
                            // Recomputes btnStart.Tag and its tooltip on the UI thread from the
                            // current check boxes, so DoStartWork sends the shown mode.
                            this.StartProduction_CheckedChanged(this, new EventArgs());
                        });
                }

                this.BeginInvoke(uiInvokerMethod);
            }
        }

        /// <summary>
        /// Attaches the process status now if the process is initialized, or waits for its
        /// PaintProcessInitialized event.
        /// </summary>
        private void UpdateProcessStatus(IPaint paintProcess)
        {
            // Remove the event binding
            if (m_processStatus != null)
            {
                // Prevents a second subscription on the same status object when the refresh runs
                // again; the field itself is replaced later in SetupProcessStatus.
                m_processStatus.OperationModeChanged -= this.m_processStatus_OperationModeChanged;
            }

            // Initialize event Handlers
            if (paintProcess.Initialized)
            {
                SetupProcessStatus(paintProcess);
            }
            else
            {
                paintProcess.PaintProcessInitialized += paintProcess_PaintProcessInitialized;
            }
        }

        /// <summary>
        /// Unsubscribes itself on the first call, so it handles at most one initialization per
        /// subscription.
        /// </summary>
        private void paintProcess_PaintProcessInitialized(IPaint paint)
        {
            paint.PaintProcessInitialized -= paintProcess_PaintProcessInitialized;
            // The machine may have changed while the process was initializing; a process that is
            // no longer current is ignored.
            if (paint != this.paintProcess)
            {
                return;
            }

            SetupProcessStatus(paint);
        }

        private void SetupProcessStatus(IPaint paintProcess)
        {
            // Must be set before EndPaintOperation, because UpdateRobotStateButtons enables
            // nothing while m_processStatus is null.
            this.m_processStatus = paintProcess.ProcessStatus;
            this.m_processStatus.OperationModeChanged += this.m_processStatus_OperationModeChanged;
            // Clears m_sendingCommand and draws the buttons from the new status.
            this.EndPaintOperation();
        }

        private void m_processStatus_OperationModeChanged(object sender, ProcessStatusEventArgs e)
        {
            // While a command is in flight the buttons stay disabled; EndPaintOperation redraws
            // them from the latest status when the command ends.
            if (!this.m_sendingCommand)
            {
                UpdateRobotStateButtons(true);
            }
        }

        /// <summary>
        /// Update the states of the buttons based on the robot state
        /// </summary>
        private void UpdateRobotStateButtons(bool value)
        {
            // Uses btnStart's thread as the UI thread and re-posts the call with the same flag
            // through UpdateRobotStateButtonsDelegate.
            if (this.btnStart.InvokeRequired)
            {
                this.btnStart.BeginInvoke(
                    new UpdateRobotStateButtonsDelegate(this.UpdateRobotStateButtons),
                    new object[] { value });

                return;
            }
            
            // Default setup for all the buttons
            this.btnWarmStart.Enabled = value;
            // Every button but WarmStart is cleared first, so each branch below only has to switch
            // on what its state allows.
            this.btnResetError.Enabled = false;

            this.chkMoveHome.Enabled = false;
            this.chkUnloadJob.Enabled = false;
            this.btnStart.Enabled = false;
            this.btnStop.Enabled = false;

            this.btnApplicator.Enabled = false;
            this.btnMaterial.Enabled = false;

            // With no status or while disabled, WarmStart follows value and everything else stays
            // off.
            if (this.m_processStatus == null || !value)
            {
                return;
            }

            // An error on the robot or the process turns Reset Error on whatever the robot state
            // is.
            if (this.m_processStatus.RobotError || this.m_processStatus.ProcessError)
            {
                this.btnResetError.Enabled = true;
            }

            // While a job runs or the robot is homing, Stop is the only start/stop control
            // offered.
            if ((this.m_processStatus.RobotState == Status.ExecutingJob) ||
                (this.m_processStatus.RobotState == Status.Homing))
            {
                this.btnStart.Enabled = false;
                this.chkMoveHome.Enabled = false;
                this.chkUnloadJob.Enabled = false;
                this.btnStop.Enabled = true;
            }
            else if ((this.m_processStatus.RobotState == Status.Resetting) ||
                (this.m_processStatus.RobotState == Status.Unknown))
            {
                this.btnStart.Enabled = true;
                this.chkMoveHome.Enabled = true;
                this.chkUnloadJob.Enabled = true;
            }
            else
            {
                // Any other robot state turns on every start/stop control, and Reset Error too
                // even without an error flag.
                this.btnResetError.Enabled = true;
                this.btnStart.Enabled = true;
                this.btnStop.Enabled = true;
                this.chkMoveHome.Enabled = true;
                this.chkUnloadJob.Enabled = true;
            }
            

            // Applicator exist in the PathSet -> Fully featured Paint program
            if (this.m_processStatus.ApplicatorExist)
            {
                // The button offers the opposite of the current state; Tag true makes the next
                // click disable the applicator. Image 2 is keyed Applicator-Disabled.png and image
                // 1 Applicator.png.
                if (this.m_processStatus.ApplicatorEnable)
                {
                    this.btnApplicator.Enabled = true;
                    this.btnApplicator.ImageIndex = 2;
                    this.btnApplicator.Text =
                        Translation.GetString("Disable");
                    this.btnApplicator.Tag = true;
                }
                else
                {
                    this.btnApplicator.Enabled = true;
                    this.btnApplicator.ImageIndex = 1;
                    this.btnApplicator.Text =
                        Translation.GetString("Enable");
                    this.btnApplicator.Tag = false;
                }
            }

            // Sealer
            if ((this.m_processStatus.ProcessState == RapidState.Seal) ||
                (this.m_processStatus.ProcessState == RapidState.ModifiedSeal))
            {
                this.btnMaterial.Enabled = true;
                this.btnMaterial.ImageIndex = 3;
                this.btnMaterial.Text =
                    Translation.GetString("Enable");
                this.btnMaterial.Tag = false;
            }
            else
            {
                this.btnMaterial.Enabled = true;
                this.btnMaterial.ImageIndex = 0;
                this.btnMaterial.Text =
                    Translation.GetString("Disable");
                this.btnMaterial.Tag = true;
            }        
        }

        /// <summary>
        /// Log a message in the operator log
        /// </summary>
        /// <param name="resourceIndex">
        /// The resource index.
        /// </param>
        private void SetStatus(string resourceIndex)
        {
            try
            {
                // resourceIndex is a translation key; the translated text goes to the operator log
                // as a warning from "Command Panel".
                string statusMessage = Translation.GetString(resourceIndex);
                Operator.LogWarningMessage("Command Panel", statusMessage);
            }
            catch (Exception ex)
            {
                // Failures are logged internally and not rethrown, so pool-thread workers can call
                // this without their own handling.
                Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Occurs when [btn start click].
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btnStart_Click(object sender, EventArgs e)
        {
            // Disables the panel before queuing, so a second click cannot send another command
            // while this one runs; DoStartWork re-enables it.
            this.StartPaintOperation();
            ThreadPool.QueueUserWorkItem(this.DoStartWork);
        }

        /// <summary>
        /// Occurs when [btn stop click].
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btnStop_Click(object sender, EventArgs e)
        {
            // Same disable, queue and re-enable pattern as Start, using DoStopWork.
            this.StartPaintOperation();
            ThreadPool.QueueUserWorkItem(this.DoStopWork);
        }

        /// <summary>
        /// Occurs when [btn cancel click].
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Same disable, queue and re-enable pattern, sending a Cancel start through
            // DoCancelWork.
            this.StartPaintOperation();
            ThreadPool.QueueUserWorkItem(this.DoCancelWork);
        }

        #region ThreadPool

        /// <summary>
        /// The do start work.
        /// </summary>
        /// <param name="obj">
        /// The obj.
        /// </param>
        private void DoStartWork(object obj)
        {
            try
            {
                if (paintProcess != null)
                {
                    // btnStart.Tag holds a StartupMode once StartProduction_CheckedChanged has
                    // run; for example, with both boxes ticked it is CancelHome.
                    if (this.btnStart.Tag is StartupMode)
                    {
                        // Start with rapid start
                        StartupMode startMode = (StartupMode)this.btnStart.Tag;
                        if (!paintProcess.PaintCommands.Start(startMode))
                        {
                            this.SetStatus("CommandPanel.Message.StartWorkError");
                        }
                    }
                    else
                    {
                        // If no mode was ever stored in the Tag, the start uses Continue.
                        if (!paintProcess.PaintCommands.Start(StartupMode.Continue))
                        {
                            this.SetStatus("CommandPanel.Message.StartWorkError");
                        }
                    }
                    // Reached after any start attempt that did not throw, even a failed one;
                    // unticking the boxes fires CheckedChanged and resets the Tag to Continue.
                    ClearCheckBoxes();
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
            finally
            {
                // In finally, so the controls come back even when Start throws.
                this.EndPaintOperation();
            }
        }

        private void ClearCheckBoxes()
        {
            // Called from a pool thread by DoStartWork, so it re-posts itself to chkMoveHome's
            // thread.
            if (this.chkMoveHome.InvokeRequired)
            {
                this.chkMoveHome.BeginInvoke(new MethodInvoker(this.ClearCheckBoxes));
                return;
            }

            this.chkMoveHome.Checked = false;
            this.chkUnloadJob.Checked = false;
        }

        /// <summary>
        /// The do stop work.
        /// </summary>
        /// <param name="obj">
        /// The obj.
        /// </param>
		private void DoStopWork(object obj)
        {
            try
            {
                if (paintProcess != null)
                {
                    // A false result goes to the operator log; exceptions go only to the internal
                    // log.
                    if (!paintProcess.PaintCommands.Stop())
                    {
                        this.SetStatus("CommandPanel.Message.StopError");
                    }
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
            finally
            {
                this.EndPaintOperation();
            }
        }

        /// <summary>
        /// The do cancel work.
        /// </summary>
        /// <param name="obj">
        /// The obj.
        /// </param>
        private void DoCancelWork(object obj)
        {
            try
            {
                if (paintProcess != null)
                {
                    // Cancel is sent as a Start with StartupMode.Cancel, not as a separate
                    // command.
                    if (!paintProcess.PaintCommands.Start(StartupMode.Cancel))
                    {
                        this.SetStatus("CommandPanel.Message.CancelWorkError");
                    }
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
            finally
            {
                this.EndPaintOperation();
            }
        }

        /// <summary>
        /// Occurs when [btn applicator click].
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btnApplicator_Click(object sender, EventArgs e)
        {
            // The button is enabled only by the branch of UpdateRobotStateButtons that also stores
            // a bool in Tag, so this cast has one to read.
            bool disable = (bool)this.btnApplicator.Tag;

            this.StartPaintOperation();

            if (disable)
            {
                // Tag true means the applicator is enabled now, so the click turns it off.
                ThreadPool.QueueUserWorkItem(this.DisableApplicatorWork);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(this.EnableApplicatorWork);
            }
        }

        /// <summary>
        /// Occurs when [btn material click].
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btnMaterial_Click(object sender, EventArgs e)
        {
            // Both material branches of UpdateRobotStateButtons set a bool Tag whenever they
            // enable the button.
            bool disable = (bool)this.btnMaterial.Tag;
            this.StartPaintOperation();

            if (disable)
            {
                ThreadPool.QueueUserWorkItem(this.DisableMaterialWork);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(this.EnableMaterialWork);
            }
        }

        /// <summary>
        /// The enable applicator work.
        /// </summary>
        /// <param name="obj">
        /// The obj.
        /// </param>
        private void EnableApplicatorWork(object obj)
        {
            try
            {
                // Only the first applicator is switched; with no applicators the work does nothing
                // but re-enable the controls.
                if (paintProcess != null && paintProcess.Applicators != null && paintProcess.Applicators.Count > 0)
                {
                    paintProcess.Applicators[0].Enable = true;
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
                // Failures reach both logs: the exception goes to the internal log and a
                // translated message to the operator.
                this.SetStatus("CommandPanel.Message.ErrorMessage");
            }

            // Reached on success and after the catch alike, because SetStatus does not throw.
            this.EndPaintOperation();
        }

        /// <summary>
        /// The disable applicator work.
        /// </summary>
        /// <param name="obj">
        /// The obj.
        /// </param>
        private void DisableApplicatorWork(object obj)
        {
            try
            {
                if (paintProcess != null && paintProcess.Applicators != null && paintProcess.Applicators.Count > 0)
                {
                    paintProcess.Applicators[0].Enable = false;
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
                this.SetStatus("CommandPanel.Message.ErrorMessage");
            }

            this.EndPaintOperation();
        }

        /// <summary>
        /// The enable material work.
        /// </summary>
        /// <param name="obj">
        /// The obj.
        /// </param>
        private void EnableMaterialWork(object obj)
        {
            try
            {
                if (paintProcess != null)
                {
                    // Material supply is switched for the whole paint process, with no applicator
                    // index.
                    paintProcess.MaterialSupply.Enable();
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
                this.SetStatus("CommandPanel.Message.ErrorMessage");
            }

            this.EndPaintOperation();
        }

        /// <summary>
        /// The disable material work.
        /// </summary>
        /// <param name="obj">
        /// The obj.
        /// </param>
        private void DisableMaterialWork(object obj)
        {
            try
            {
                if (paintProcess != null)
                {
                    paintProcess.MaterialSupply.Disable();
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
                this.SetStatus("CommandPanel.Message.ErrorMessage");
            }

            this.EndPaintOperation();
        }
        #endregion

        /// <summary>
        /// The set buttons before start operation.
        /// </summary>
        private void StartPaintOperation()
        {
            // Click handlers call this on the UI thread; from other threads it re-posts itself.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(
                    new MethodInvoker(this.StartPaintOperation));
                return;
            }

            this.SetControlsEnabled(false);
        }

        /// <summary>
        /// The set buttons on close operation.
        /// </summary>
        private void EndPaintOperation()
        {
            // Called at the end of pool-thread work, so it usually takes the re-post path.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(
                    new MethodInvoker(this.EndPaintOperation));
                return;
            }

            this.SetControlsEnabled(true);
        }

        /// <summary>
        /// Enables or disables all controls
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        private void SetControlsEnabled(bool value)
        {
            // m_sendingCommand is always the inverse of the enabled state, and
            // m_processStatus_OperationModeChanged checks it.
            this.m_sendingCommand = !value;

            // Update robot state buttons
            this.UpdateRobotStateButtons(value);
        }

        /// <summary>
        /// The btn reset error_ button click.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btnResetError_Click(object sender, EventArgs e)
        {
            this.StartPaintOperation();

            ThreadPool.QueueUserWorkItem(this.ResetErrorWork);
        }

        /// <summary>
        /// The reset error work.
        /// </summary>
        /// <param name="obj">
        /// The obj.
        /// </param>
        private void ResetErrorWork(object obj)
        {
            try
            {
                if (paintProcess != null)
                {
                    // An exception from ResetError is logged here without an operator message; the
                    // outer catch adds that message only for failures outside this call.
                    try
                    {
                        if (!paintProcess.PaintCommands.ResetError())
                        {
                            this.SetStatus("CommandPanel.Message.ResetErrorWorkError");
                        }
                    }
                    catch (Exception ex)
                    {
                        Internal.LogException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
                this.SetStatus("CommandPanel.Message.ResetErrorWorkError");
            }

            // Re-enables the controls however the reset ended.
            this.EndPaintOperation();
        }

        /// <summary>
        /// The rab cancel / other home_ checked changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void rabCancelHome_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton checkedButton = (RadioButton)sender;

            // The Tag is unboxed as a StartupMode, so the sender's Tag must hold one.
            this.m_startupMode = (StartupMode)checkedButton.Tag;
        }

        private void StartProduction_CheckedChanged(object sender, EventArgs e)
        {
            // The tooltip is built from the front: each ticked option is put before the text so
            // far.
            string tooltipTextForStartButton = Translation.GetString("Start production", "Start production");
            // Continue is the mode when no box is ticked.
            btnStart.Tag = StartupMode.Continue;

            // Unload job alone gives the tooltip "Unload job, Start production" and the Tag
            // Cancel.
            if (chkUnloadJob.Checked == true)
            {
                tooltipTextForStartButton = Translation.GetString("Unload job, ", "Unload job, ") + tooltipTextForStartButton;
                btnStart.Tag = chkUnloadJob.Tag;
            }

            // Move Home wins over Unload job for the start mode. With both ticked the tooltip
            // reads "Move Home, Unload job, Start production" and Tag is StartupMode.CancelHome.
            if (chkMoveHome.Checked == true)
            {
                // If Unload job was unticked, ticking it raises CheckedChanged and runs this
                // handler nested; that run computes the same tooltip and Tag that this run then
                // sets again.
                chkUnloadJob.Checked = true;
                tooltipTextForStartButton = Translation.GetString("Move Home, ", "Move Home, ") + tooltipTextForStartButton;
                btnStart.Tag = chkMoveHome.Tag;
            }

            // The tooltip is the only visible sign of which start mode is chosen.
            toolTip.SetToolTip(btnStart, tooltipTextForStartButton);
        }

        private void chkUnloadJob_Click(object sender, EventArgs e)
        {
            // Click is raised after the box has toggled and CheckedChanged has run; if Move Home
            // is on, that handler ticks Unload job again, so both are seen ticked here and both
            // are cleared.
            if (chkMoveHome.Checked == true && chkUnloadJob.Checked == true)
            {
                chkMoveHome.Checked = false;
                chkUnloadJob.Checked = false;
            }
        }

        private void chkIPS_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Gets the PlantStructure interface.
        /// </summary>
        public IPlantStructure PlantStructure
        {
            get
            {
                return this.API.PlantStructure;
            }
        }

        /// <summary>
        /// Asks for confirmation and sends a warmstart command to the controller.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void btnWarmStart_Click(object sender, EventArgs e)
        {
            try
            {
                // Warm start needs only a machine with a controller, not a paint process, and it
                // does not pass through StartPaintOperation.
                if (m_machine != null && m_machine.Controller != null)
                {
                    // Button2 makes No the default answer, so pressing Enter does not restart the
                    // controller.
                    DialogResult answer = MessageBox.Show(
                        Translation.GetString("Are you sure you want to warmstart the controller ?", "Are you sure you want to warmstart the controller ?"),
                        Translation.GetString("Restart Controller ?", "Restart Controller ?"),
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Exclamation,
                        MessageBoxDefaultButton.Button2);

                    if (answer == DialogResult.Yes)
                    {
                        // The machine is captured now, so the restart targets the confirmed
                        // machine even if Machine changes before the work item runs.
                        IMachine machine = m_machine;
                        ThreadPool.QueueUserWorkItem(
                            (object obj) =>
                            {
                                try
                                {
                                    // Runs on the thread pool; a false result gives an operator
                                    // warning under this control's Name, and exceptions go to the
                                    // internal log.
                                    if (!machine.Controller.Restart())
                                    {
                                        Operator.LogWarningMessage(true, this.Name, "Failed to warmstart the controller. See internal log for details.");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Internal.LogException(ex);
                                }
                            });
                    }
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Dispose the form
        /// </summary>
        /// <param name="disposing">
        /// The disposing.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Detaches the machine, paint-process and status events first, so none of them can
            // reach a control that is being disposed.
            this.RemoveEvents();

            // Dispose designed visual bindings
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Remove the event handling from the existing selector if any, to make sure we do not get
            // memory leaks if the events are not removed before Dispose
            if (m_machineSelector != null)
            {
                // The selector subscription is removed separately, because RemoveEvents does not
                // touch it.
                m_machineSelector.SelectedChangedEvent -= this.m_machineSelector_SelectedMachineChangedEvent;
            }

            // Called last, after every subscription has been removed.
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Initializes component
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommandPanelControl));
            this.imageListProduction = new System.Windows.Forms.ImageList(this.components);
            this.lblUnloadJob = new System.Windows.Forms.Label();
            this.lblMoveHome = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.chkUnloadJob = new System.Windows.Forms.CheckBox();
            this.btnStop = new System.Windows.Forms.Button();
            this.chkMoveHome = new System.Windows.Forms.CheckBox();
            this.btnMaterial = new System.Windows.Forms.Button();
            this.imageListAppAndMtrl = new System.Windows.Forms.ImageList(this.components);
            this.btnApplicator = new System.Windows.Forms.Button();
            this.btnResetError = new System.Windows.Forms.Button();
            this.btnWarmStart = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnStart = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageListProduction
            // 
            this.imageListProduction.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListProduction.ImageStream")));
            this.imageListProduction.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListProduction.Images.SetKeyName(0, "delete2.png");
            this.imageListProduction.Images.SetKeyName(1, "media_play_green.png");
            this.imageListProduction.Images.SetKeyName(2, "media_stop.png");
            // 
            // lblUnloadJob
            // 
            this.lblUnloadJob.AutoSize = true;
            this.lblUnloadJob.Location = new System.Drawing.Point(57, 37);
            this.lblUnloadJob.Name = "lblUnloadJob";
            this.lblUnloadJob.Size = new System.Drawing.Size(58, 13);
            this.lblUnloadJob.TabIndex = 33;
            this.lblUnloadJob.Text = "Unload job";
            // 
            // lblMoveHome
            // 
            this.lblMoveHome.AutoSize = true;
            this.lblMoveHome.Location = new System.Drawing.Point(57, 91);
            this.lblMoveHome.Name = "lblMoveHome";
            this.lblMoveHome.Size = new System.Drawing.Size(65, 13);
            this.lblMoveHome.TabIndex = 34;
            this.lblMoveHome.Text = "Move Home";
            // 
            // chkUnloadJob
            // 
            this.chkUnloadJob.BackgroundImage = global::DRAVEVIO.Robotics.Paint.RobView.Controls.Properties.Resources.JobQueue_unloadJob;
            this.chkUnloadJob.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.chkUnloadJob.Location = new System.Drawing.Point(6, 19);
            this.chkUnloadJob.Name = "chkUnloadJob";
            this.chkUnloadJob.Size = new System.Drawing.Size(48, 48);
            this.chkUnloadJob.TabIndex = 31;
            this.toolTip.SetToolTip(this.chkUnloadJob, "Unload the current job when you start robot");
            this.chkUnloadJob.UseVisualStyleBackColor = true;
            this.chkUnloadJob.CheckedChanged += new System.EventHandler(this.StartProduction_CheckedChanged);
            this.chkUnloadJob.Click += new System.EventHandler(this.chkUnloadJob_Click);
            // 
            // btnStop
            // 
            this.btnStop.BackColor = System.Drawing.Color.Transparent;
            this.btnStop.ImageKey = "media_stop.png";
            this.btnStop.ImageList = this.imageListProduction;
            this.btnStop.Location = new System.Drawing.Point(60, 129);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(48, 48);
            this.btnStop.TabIndex = 29;
            this.toolTip.SetToolTip(this.btnStop, "Stop the robot");
            this.btnStop.UseVisualStyleBackColor = false;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // chkMoveHome
            // 
            this.chkMoveHome.BackgroundImage = global::DRAVEVIO.Robotics.Paint.RobView.Controls.Properties.Resources.home;
            this.chkMoveHome.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.chkMoveHome.Location = new System.Drawing.Point(6, 75);
            this.chkMoveHome.Name = "chkMoveHome";
            this.chkMoveHome.Size = new System.Drawing.Size(48, 48);
            this.chkMoveHome.TabIndex = 32;
            this.toolTip.SetToolTip(this.chkMoveHome, "Send the robot to home possiton when you start robot");
            this.chkMoveHome.UseVisualStyleBackColor = true;
            this.chkMoveHome.CheckedChanged += new System.EventHandler(this.StartProduction_CheckedChanged);
            // 
            // btnMaterial
            // 
            this.btnMaterial.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnMaterial.ImageKey = "MaterialSupply40.png";
            this.btnMaterial.ImageList = this.imageListAppAndMtrl;
            this.btnMaterial.Location = new System.Drawing.Point(162, 100);
            this.btnMaterial.Name = "btnMaterial";
            this.btnMaterial.Size = new System.Drawing.Size(115, 39);
            this.btnMaterial.TabIndex = 24;
            this.btnMaterial.Text = "Enable";
            this.btnMaterial.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.toolTip.SetToolTip(this.btnMaterial, "Send enable material supply command to robot");
            this.btnMaterial.UseVisualStyleBackColor = true;
            this.btnMaterial.Click += new System.EventHandler(this.btnMaterial_Click);
            // 
            // imageListAppAndMtrl
            // 
            this.imageListAppAndMtrl.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListAppAndMtrl.ImageStream")));
            this.imageListAppAndMtrl.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListAppAndMtrl.Images.SetKeyName(0, "Material-Supply-disabled.png");
            this.imageListAppAndMtrl.Images.SetKeyName(1, "Applicator.png");
            this.imageListAppAndMtrl.Images.SetKeyName(2, "Applicator-Disabled.png");
            this.imageListAppAndMtrl.Images.SetKeyName(3, "MaterialSupply40.png");
            this.imageListAppAndMtrl.Images.SetKeyName(4, "nav_refresh_red.png");
            // 
            // btnApplicator
            // 
            this.btnApplicator.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnApplicator.ImageKey = "Applicator.png";
            this.btnApplicator.ImageList = this.imageListAppAndMtrl;
            this.btnApplicator.Location = new System.Drawing.Point(162, 55);
            this.btnApplicator.Name = "btnApplicator";
            this.btnApplicator.Size = new System.Drawing.Size(115, 39);
            this.btnApplicator.TabIndex = 23;
            this.btnApplicator.Text = "Enable";
            this.btnApplicator.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.toolTip.SetToolTip(this.btnApplicator, "Send enable applicator command to robot");
            this.btnApplicator.UseVisualStyleBackColor = true;
            this.btnApplicator.Click += new System.EventHandler(this.btnApplicator_Click);
            // 
            // btnResetError
            // 
            this.btnResetError.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.btnResetError.Image = global::DRAVEVIO.Robotics.Paint.RobView.Controls.Properties.Resources.RobotError32;
            this.btnResetError.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnResetError.Location = new System.Drawing.Point(162, 10);
            this.btnResetError.Name = "btnResetError";
            this.btnResetError.Size = new System.Drawing.Size(115, 39);
            this.btnResetError.TabIndex = 5;
            this.btnResetError.Text = "Reset Error";
            this.btnResetError.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnResetError.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.toolTip.SetToolTip(this.btnResetError, "Reset the error flag on robot");
            this.btnResetError.UseVisualStyleBackColor = true;
            this.btnResetError.Click += new System.EventHandler(this.btnResetError_Click);
            // 
            // btnWarmStart
            // 
            this.btnWarmStart.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnWarmStart.ImageKey = "nav_refresh_red.png";
            this.btnWarmStart.ImageList = this.imageListAppAndMtrl;
            this.btnWarmStart.Location = new System.Drawing.Point(162, 164);
            this.btnWarmStart.Name = "btnWarmStart";
            this.btnWarmStart.Size = new System.Drawing.Size(115, 39);
            this.btnWarmStart.TabIndex = 36;
            this.btnWarmStart.Text = "WarmStart";
            this.btnWarmStart.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.toolTip.SetToolTip(this.btnWarmStart, "Send a warmstart command to the controller");
            this.btnWarmStart.UseVisualStyleBackColor = true;
            this.btnWarmStart.Click += new System.EventHandler(this.btnWarmStart_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkUnloadJob);
            this.groupBox1.Controls.Add(this.lblMoveHome);
            this.groupBox1.Controls.Add(this.lblUnloadJob);
            this.groupBox1.Controls.Add(this.btnStop);
            this.groupBox1.Controls.Add(this.btnStart);
            this.groupBox1.Controls.Add(this.chkMoveHome);
            this.groupBox1.Location = new System.Drawing.Point(3, 5);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(153, 198);
            this.groupBox1.TabIndex = 35;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Start production";
            // 
            // btnStart
            // 
            this.btnStart.BackColor = System.Drawing.Color.Transparent;
            this.btnStart.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.btnStart.ImageKey = "media_play_green.png";
            this.btnStart.ImageList = this.imageListProduction;
            this.btnStart.Location = new System.Drawing.Point(6, 129);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(48, 48);
            this.btnStart.TabIndex = 30;
            this.btnStart.UseVisualStyleBackColor = false;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // CommandPanelControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnWarmStart);
            this.Controls.Add(this.btnMaterial);
            this.Controls.Add(this.btnApplicator);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnResetError);
            this.MaximumSize = new System.Drawing.Size(285, 215);
            this.MinimumSize = new System.Drawing.Size(285, 215);
            this.Name = "CommandPanelControl";
            this.Size = new System.Drawing.Size(285, 215);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Lets UpdateRobotStateButtons pass its bool argument through Control.BeginInvoke when it
        /// re-posts itself to the UI thread.
        /// </summary>
        private delegate void UpdateRobotStateButtonsDelegate(bool value);

    }
}
