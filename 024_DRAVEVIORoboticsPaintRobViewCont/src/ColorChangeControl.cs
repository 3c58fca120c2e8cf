namespace DRAVEVIO.Robotics.Paint.RobView.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;

    using DRAVEVIO.Robotics.Paint.RobView.GUILibrary;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeConverters;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

    [System.Drawing.ToolboxBitmapAttribute(typeof(ColorChangeControl), @"ProcessStatus.Resources.cavityStatus.png")]
    [ControlInfo("Cavity status", "Process", "DRAVEVIO AS, Robotics")]
    public partial class ColorChangeControl : ControlBase, IMachineTypeConverterUser
    {
        private string m_machineName;

        private IMachine m_machine;

        private IPaint m_paint;

        private IMachineSelector m_machineSelector;

        /// <summary>
        /// Defaults to false, so MachineName picks the machine unless this is set.
        /// </summary>
        private bool _useGlobalMachineSelector;

        private delegate void UpdateGUIDelegate();

        /// <summary>
        /// Initializes a new instance of the ColorChangeControl class.
        /// </summary>
        public ColorChangeControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the reference to the machine selector that determines the target machine, which is used when UseGlobalMachineSelector is true.
        /// </summary>
        public IMachineSelector MachineSelector
        {
            get
            {
                return this.m_machineSelector;
            }

            set
            {
                // Detach from the previous selector so the control never follows two selectors.
                // Setting null only detaches and leaves Machine as it was.
                if (this.m_machineSelector != null)
                {
                    this.m_machineSelector.SelectedChangedEvent -= this.m_machineSelector_SelectedMachineChangedEvent;
                }

                this.m_machineSelector = value;
                if (this.m_machineSelector == null)
                {
                    return;
                }

                this.ControllerSelectorChanged();
            }
        }

        /// <summary>
        /// Overridden to set the machine selector when it's initialized
        /// </summary>
        protected override void OnInitControl()
        {
            // A selector is requested only if none was assigned, the global selector is wanted,
            // and the control is running outside the designer.
            if (this.m_machineSelector == null && this._useGlobalMachineSelector && !this.DesignMode)
            {
                this.MachineSelector = this.API.PlantStructure.Selector.ShowMachineSelector(this);
            }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether it should be possible to change machine using the machine selector.
        /// If set to false, the machine is chosen using the MachineName property.
        /// </summary>
        [Description("Set this to True if it should be possible to change machine using the machine selector.\nIf set to False, it is not possible to change machine in runmode, and the machine is then set by the MachineName property.")]
        [DesignerVisible(true)]
        public bool UseGlobalMachineSelector
        {
            get
            {
                return this._useGlobalMachineSelector;
            }

            set
            {
                this._useGlobalMachineSelector = value;
            }
        }

        /// <summary>
        /// Hide or show the commands.
        /// </summary>
        [Description("Set to false to hide commands")]
        [DesignerVisible(true)]
        [Category("Appearance")]
        public bool ShowCommands
        {
            get
            {
                return this.panel1.Visible;
            }

            set
            {
                // Hides the Clean, Cancel and Resume buttons together.
                this.panel1.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets name of the machine
        /// </summary>
        [TypeConverter(typeof(IMachineTypeConverter))]
        [DesignerVisible(true)]
        public string MachineName
        {
            get
            {
                return this.m_machineName;
            }

            set
            {
                this.m_machineName = value;
                // With the global selector in use, the name is stored but does not select a
                // machine.
                if (!this._useGlobalMachineSelector)
                {
                    this.MachineChanged();
                }
            }
        }

        /// <summary>
        /// gets or sets the machine that the control uses
        /// </summary>
        public IMachine Machine
        {
            get
            {
                return this.m_machine;
            }
            
            set
            {
                // Unhook the previous machine so only the current machine's connection state
                // drives the buttons.
                if (m_machine != null)
                    m_machine.ConnectionChanged -= new ConnectionChangedDelegate(m_machine_ConnectionChanged);

                m_machine = value;
                if (m_machine != null)
                {
                    m_machine.ConnectionChanged += new ConnectionChangedDelegate(m_machine_ConnectionChanged);
                    IPaint paint = value.GetProcess<IPaint>();
                    // Old handlers must be removed while m_paint still points at the previous
                    // paint process. Assigning first would leave the old cavities and status still
                    // calling into this control.
                    this.RemoveOldEvents();
                    this.m_paint = paint;
                    // If the process is already initialized, hook up now. Otherwise wait for
                    // PaintProcessInitialized, whose handler unsubscribes itself so setup runs
                    // once.
                    if (this.m_paint.Initialized)
                    {
                        Logger.Internal.LogDebugMessage("ColorChangeControl", "MachineChanged: m_paint.Initialized");
                        this.SetupNewPaintProcess();
                    }
                    else
                    {
                        Logger.Internal.LogDebugMessage("ColorChangeControl", "MachineChanged: PaintProcessInitialized");
                        this.m_paint.PaintProcessInitialized += new PaintProcessInializedDelegate(this.m_paint_PaintProcessInitialized);
                    }
                }
                else
                {
                    this.RemoveOldEvents();
                    this.m_paint = null;
                    // This setter can run on a thread-pool thread (from the selector handler or
                    // the name lookup), so the grid is cleared through BeginInvoke, and only once
                    // a handle exists to invoke on.
                    if (this.grvCavities.IsHandleCreated)
                    {
                        this.BeginInvoke(new MethodInvoker(delegate
                        {
                            this.grvCavities.DataSource = null;
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// called when the the machine is changed. trys to find the machine where name is equal to MachineName
        /// </summary>
        private void MachineChanged()
        {
            if (this.DesignMode)
            {
                return;
            }

            // Looking up the plant structure runs on a background task. Failures are logged, not
            // rethrown. If no machine has a matching name, Machine keeps its current value.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    if (this.API.PlantStructure != null)
                    {
                        foreach (IMachine machine in this.API.PlantStructure.GetAllElements<IMachine>())
                        {
                            if (machine.Name == this.m_machineName)
                            {
                                this.Machine = machine;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                }
            });
        }

        /// <summary>
        /// Called when connection to machine is changed. enables/disables the control
        /// </summary>
        /// <param name="sender">machine that changed</param>
        /// <param name="content">unused</param>
        /// <param name="connected">connection status</param>
        private void m_machine_ConnectionChanged(IMachine sender, object content, bool connected)
        {
            // Connection events may come from any thread. EnableControls marshals to the UI.
            this.EnableControls(connected);
        }

        /// <summary>
        /// Get machine controller based on the selected controller in the controller selector. If the machine is controlled
        /// using controller selector, then the MachineName property is ignored.
        /// </summary>
        private void ControllerSelectorChanged()
        {
            // Subscribe, then raise the handler once with the current selection so the machine
            // matches the selector immediately instead of after the next change.
            this.m_machineSelector.SelectedChangedEvent += this.m_machineSelector_SelectedMachineChangedEvent;
            this.m_machineSelector_SelectedMachineChangedEvent(this, new MachineSelectorEventArgs(this.m_machineSelector.Selected));
        }

        /// <summary>
        /// called when the selected machine has changed
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event parameters</param>
        private void m_machineSelector_SelectedMachineChangedEvent(object sender, MachineSelectorEventArgs e)
        {
            // The Machine setter queries the paint process and subscribes to events, so it is kept
            // off the UI thread.
            System.Threading.ThreadPool.QueueUserWorkItem(obj =>
            {
                this.Machine = e.Machine;
            });
        }

        /// <summary>
        /// Removes events on the paint process 
        /// </summary>
        private void RemoveOldEvents()
        {
            if (this.m_paint != null)
            {
                m_paint.PaintProcessInitialized -= new PaintProcessInializedDelegate(this.m_paint_PaintProcessInitialized);
                if (this.m_paint.MaterialChange != null)
                {
                    this.m_paint.ProcessStatus.OperationModeChanged -= this.ProcessStatus_OperationModeChanged;
                    foreach (ICavity cavity in m_paint.MaterialChange.Cavities)
                    {
                        cavity.MtrlIndexChanged -= this.cavity_MtrlIndexChanged;
                        cavity.SequenceChanged -= this.cavity_SequenceChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Called when the operation mode is changed
        /// </summary>  
        /// <param name="sender">sender</param>
        /// <param name="e">event args</param>
        private void ProcessStatus_OperationModeChanged(object sender, ProcessStatusEventArgs e)
        {
            this.EnableResume();
        }

        /// <summary>
        /// Enables the resume button if it's allowed
        /// </summary>
        private void EnableResume()
        {
            // Same guard as EnableControls: without a handle there is nothing to invoke on.
            if (this.btnResume.IsHandleCreated && !this.btnResume.IsDisposed)
            {
                this.btnResume.BeginInvoke(new MethodInvoker(() =>
                {
                    // Resume is allowed only while the material change state is Suspended. With no
                    // paint process or no status it stays disabled.
                    this.btnResume.Enabled = (this.m_paint != null && this.m_paint.ProcessStatus != null) ? this.m_paint.ProcessStatus.MaterialChangeState == MaterialChangeState.Suspended : false;
                }));
            }
        }

        /// <summary>
        /// hooks up events on the new paint process
        /// </summary>
        private void SetupNewPaintProcess()
        {
            Logger.Internal.LogDebugMessage("ColorChangeControl", "SetupNewPaintProcess");
            if (this.m_paint != null)
            {
                if (this.m_paint.ProcessStatus != null)
                {
                    this.m_paint.ProcessStatus.OperationModeChanged += this.ProcessStatus_OperationModeChanged;
                }

                // The state column gets this process's materials list before UpdateGUI binds the
                // rows.
                this.stateDataGridViewTextBoxColumn.Materials = this.m_paint.Materials;
                if (this.m_paint.MaterialChange != null)
                {
                    foreach (ICavity cavity in this.m_paint.MaterialChange.Cavities)
                    {
                        cavity.MtrlIndexChanged += this.cavity_MtrlIndexChanged;
                        cavity.SequenceChanged += this.cavity_SequenceChanged;
                    }
                }

                this.UpdateGUI();
            }
        }

        /// <summary>
        /// Called when the paint process has been initialized
        /// </summary>
        /// <param name="paint">Paint process</param>
        private void m_paint_PaintProcessInitialized(IPaint paint)
        {
            Logger.Internal.LogDebugMessage("ColorChangeControl", "m_paint_PaintProcessInitialized");
            this.m_paint.PaintProcessInitialized -= new PaintProcessInializedDelegate(this.m_paint_PaintProcessInitialized);
            this.SetupNewPaintProcess();
        }

        /// <summary>
        /// called when the sequence i set
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="value">Sequence</param>
        private void cavity_SequenceChanged(ICavity sender, string value)
        {
            // The rows are bound to the cavity objects, so a repaint is enough to show the new
            // value. Nothing is re-added.
            this.grvCavities.Invalidate();
        }

        /// <summary>
        /// called when the state has changed
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="value">state</param>
        private void cavity_MtrlIndexChanged(ICavity sender, int value)
        {
            // Same as for the sequence: repaint so the bound MtrlIndex is read again.
            this.grvCavities.Invalidate();
        }

        /// <summary>
        /// Update GUI
        /// </summary>
        private void UpdateGUI()
        {
            this.BeginInvokeCheckDisposed(() =>
            {
                if (this.m_paint != null && this.m_paint.MaterialChange != null)
                {
                    try
                    {
                        // A fresh BindingSource typed as ICavity drops the previous process's rows
                        // and lets the Name, Sequence and MtrlIndex columns bind before any items
                        // are added.
                        iCavityBindingSource = new BindingSource();
                        iCavityBindingSource.DataSource = typeof(ICavity);
                        this.grvCavities.DataSource = iCavityBindingSource;
                        Logger.Internal.LogDebugMessage("ColorChangeControl", "Found " + this.m_paint.MaterialChange.Cavities.Count + " cavities");
                        // Layout is suspended while rows are added one by one.
                        this.grvCavities.SuspendLayout();
                        foreach (ICavity cavity in this.m_paint.MaterialChange.Cavities)
                        {
                            iCavityBindingSource.Add(cavity);
                        }

                        this.grvCavities.ResumeLayout();
                    }
                    catch (ArgumentException ex)
                    {
                        Logger.Internal.LogException(ex);
                    }
                }
            });
        }

        /// <summary>
        /// Called when the clean button is clicked
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event args</param>
        private void btnClean_Click(object sender, EventArgs e)
        {
            // The sending overlay is shown first. The command then runs on the thread pool so the
            // UI stays responsive. Each worker hides the overlay when it finishes, whatever the
            // outcome.
            this.SetSendingScreen(true);
            ThreadPool.QueueUserWorkItem(this.CleanMaterialChange);
        }

        /// <summary>
        /// Called when the cancel button is clicked
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event args</param>
        private void btnCancle_Click(object sender, EventArgs e)
        {
            this.SetSendingScreen(true);
            ThreadPool.QueueUserWorkItem(this.CancelMaterialChange);
        }

        /// <summary>
        /// Enables/disables the control
        /// </summary>
        /// <param name="value">state</param>
        private void EnableControls(bool value)
        {
            // BeginInvoke needs a live handle, so connection events that arrive before creation or
            // after disposal are dropped.
            if (this.IsDisposed || !this.IsHandleCreated)
            {
                return;
            }

            this.BeginInvoke(new MethodInvoker(() =>
            {
                // Everything is switched on or off first. When connected, EnableClean and
                // EnableResume then narrow it: Clean needs exactly one selected row, and Resume
                // needs the UnSynced state. Reversing the order would let the blanket enable
                // override them.
                this.btnCancle.Enabled = value;
                this.btnResume.Enabled = value;
                this.btnClean.Enabled = value;
                if (value)
                {
                    this.EnableClean();
                    this.EnableResume();
                }
            }));
        }

        /// <summary>
        /// Visible/hide sending screen
        /// </summary>
        /// <param name="value">display sending screen</param>
        private void SetSendingScreen(bool value)
        {
            // Always marshalled through BeginInvoke, so the workers can call this.
            this.BeginInvoke(new MethodInvoker(() => { this.sendingCommandControl.Visible = value; }));
        }

        /// <summary>
        /// Sends a clean to the machine
        /// </summary>
        /// <param name="obj">Unused</param>
        private void CleanMaterialChange(object obj)
        {
            // MultiSelect is off, so the count is 0 or 1. Zero is logged as "No cavity selected".
            if (this.grvCavities.SelectedRows.Count == 1)
            {
                ICavity cavity = this.grvCavities.SelectedRows[0].DataBoundItem as ICavity;
                // The machine may have been cleared since Clean was pressed.
                IPaint paint = this.m_paint;
                if (cavity != null && paint != null)
                {
                    // A false result is logged as an operator warning that mentions material
                    // supply.
                    if (paint.PaintCommands.LoadMaterial(0, true, cavity.Index))
                    {
                        Logger.Operator.LogInformationMessage(false, Translation.GetString("Color change"), Translation.GetString("Clean was forced on cavity ") + cavity.Name);
                    }
                    else
                    {
                        Logger.Operator.LogWarningMessage(true, Translation.GetString("Color change"), Translation.GetString("A problem occured while sending clean to cavity ") + cavity.Name + Translation.GetString(" is material supply enabled?"));
                    }
                }
            }
            else
            {
                Logger.Operator.LogWarningMessage(true, Translation.GetString("Color change"), Translation.GetString("No cavity selected"));
            }

            this.SetSendingScreen(false);
        }

        /// <summary>
        /// Called when the cavity selection is changed
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event args</param>
        private void grvCavities_SelectionChanged(object sender, EventArgs e)
        {
            this.EnableClean();
        }

        /// <summary>
        /// Enables/disables the Clean button
        /// </summary>
        private void EnableClean()
        {
            if (!this.btnCancle.IsDisposed)
            {
                // Clean is allowed only with exactly one row selected, the same rule
                // CleanMaterialChange checks.
                if (this.grvCavities.SelectedRows.Count == 1)
                {
                    this.btnClean.Enabled = true;
                }
                else
                {
                    this.btnClean.Enabled = false;
                }
            }
        }

        /// <summary>
        /// sends a cancel materialchange to the machine
        /// </summary>
        /// <param name="obj">Unused</param>
        private void CancelMaterialChange(object obj)
        {
            // With no paint process or no material change, nothing is sent or logged. The overlay
            // is still hidden below.
            if (this.m_paint != null)
            {
                if (this.m_paint.MaterialChange != null)
                {
                    // Cancel applies to all cavities, not just the selected row.
                    if (this.m_paint.MaterialChange.CancelMaterialChange())
                    {
                        Logger.Operator.LogInformationMessage(false, Translation.GetString("Color change"), Translation.GetString("Material change was canceled"));
                    }
                    else
                    {
                        Logger.Operator.LogWarningMessage(true, Translation.GetString("Color change"), Translation.GetString("A problem occured while trying to cancel material change"));
                    }
                }
            }

            this.SetSendingScreen(false);
        }

        /// <summary>
        /// Called when the resume material change button is clicked
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event args</param>
        private void btnResume_Click(object sender, EventArgs e)
        {
            this.SetSendingScreen(true);
            ThreadPool.QueueUserWorkItem(this.ResumeMaterialChange);
        }

        /// <summary>
        /// Resume the material change
        /// </summary>
        /// <param name="obj">Unused</param>
        private void ResumeMaterialChange(object obj)
        {
            if (this.m_paint != null)
            {
                if (this.m_paint.MaterialChange != null)
                {
                    // The outcome goes to the operator log as information or warning, and the
                    // overlay is hidden below in both cases.
                    if (this.m_paint.MaterialChange.ResumeMaterialChange())
                    {
                        Logger.Operator.LogInformationMessage(false, Translation.GetString("Color change"), Translation.GetString("Material change was resumed"));
                    }
                    else
                    {
                        Logger.Operator.LogWarningMessage(true, Translation.GetString("Color change"), Translation.GetString("A problem occured while trying to resume material change"));
                    }
                }
            }

            this.SetSendingScreen(false);
        }

        /// <summary>
        /// Gets the plant structure
        /// </summary>
        public IPlantStructure PlantStructure
        {
            get
            {
                return this.API.PlantStructure;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            // Unhook the selector, the machine and the paint events so these sources stop calling
            // into a disposed control.
            if (this.m_machineSelector != null)
            {
                this.m_machineSelector.SelectedChangedEvent -= this.m_machineSelector_SelectedMachineChangedEvent;
            }

            if (this.m_machine != null)
            {
                this.m_machine.ConnectionChanged -= this.m_machine_ConnectionChanged;
            }

            this.RemoveOldEvents();
            base.Dispose(disposing);
        }
    }
}
