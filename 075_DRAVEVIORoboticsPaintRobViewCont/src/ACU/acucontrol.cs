/*
 * Hosts two WPF views of an ACU display, a full one and a compact one, inside a Windows Forms
 * ElementHost and connects them to plant signals. The constructor registers both views in
 * _displayOptions by Display value and switches to Full. At run time OnInitControl gets the
 * machine in one of two ways: from the global machine selector, whose change event drops the
 * channels and builds them again, or from MachineName, which SetMachine looks up in the plant
 * structure. SetupSignals then creates three channels on the view that DisplayMode selects, using
 * the PS value, IP setpoint and PS range tag names.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.ACU {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeConverters;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;

    /// <summary>
    /// IMachineTypeConverterUser is implemented through the PlantStructure property, which returns
    /// the API's plant structure.
    /// </summary>
    [ToolboxBitmap(typeof (ACUcontrol), "acu16.png")]
    public class ACUcontrol : PAPControlBase, IMachineTypeConverterUser {
        public const string ACU_FS1_SIGNAL_VALUE_TAGNAME = "ObjectModel.ACU/FS1.Signal.Value";

        private const string ACU_FS2_SIGNAL_VALUE_TAGNAME = "ObjectModel.ACU/FS2.Signal.Value";

        private const string ACU_FS3_SIGNAL_VALUE_TAGNAME = "ObjectModel.ACU/FS3.Signal.Value";

        private const string ACU_REG1_SIGNAL_SETPOINT_TAGNAME = "ObjectModel.ACU/reg1.Signal.SetPoint";

        private const string ACU_REG2_SIGNAL_SETPOINT_TAGNAME = "ObjectModel.ACU/reg2.Signal.SetPoint";

        private const string ACU_REG3_SIGNAL_SETPOINT_TAGNAME = "ObjectModel.ACU/reg3.Signal.SetPoint";

        private const string ACU_FS1_MAXVAL_TAGNAME = "ObjectModel.ACU/FS1.Param.MaxVal";

        private const string ACU_FS1_MINVAL_TAGNAME = "ObjectModel.ACU/FS1.Param.MinVal";

        private const string ACU_FS2_MAXVAL_TAGNAME = "ObjectModel.ACU/FS2.Param.MaxVal";

        private const string ACU_FS2_MINVAL_TAGNAME = "ObjectModel.ACU/FS2.Param.MinVal";

        private const string ACU_FS3_MAXVAL_TAGNAME = "ObjectModel.ACU/FS3.Param.MaxVal";

        private const string ACU_FS3_MINVAL_TAGNAME = "ObjectModel.ACU/FS3.Param.MinVal";

        /// <summary>
        /// SetupSignals uses only the PS and IP tags. The full view gets each PS value with its IP
        /// setpoint and PS min/max range, and the compact view gets only the PS values. Index n
        /// always goes to channel n.
        /// </summary>
        private const string ACU_PS1_SIGNAL_VALUE_TAGNAME = "ObjectModel.ACU/PS1.Signal.Value";

        private const string ACU_PS2_SIGNAL_VALUE_TAGNAME = "ObjectModel.ACU/PS2.Signal.Value";

        private const string ACU_PS3_SIGNAL_VALUE_TAGNAME = "ObjectModel.ACU/PS3.Signal.Value";

        private const string ACU_IP1_SIGNAL_SETPOINT_TAGNAME = "ObjectModel.ACU/ip1.Signal.SetPoint";

        private const string ACU_IP2_SIGNAL_SETPOINT_TAGNAME = "ObjectModel.ACU/ip2.Signal.SetPoint";

        private const string ACU_IP3_SIGNAL_SETPOINT_TAGNAME = "ObjectModel.ACU/ip3.Signal.SetPoint";

        private const string ACU_PS1_MAXVAL_TAGNAME = "ObjectModel.ACU/PS1.Param.MaxVal";

        private const string ACU_PS1_MINVAL_TAGNAME = "ObjectModel.ACU/PS1.Param.MinVal";

        private const string ACU_PS2_MAXVAL_TAGNAME = "ObjectModel.ACU/PS2.Param.MaxVal";

        private const string ACU_PS2_MINVAL_TAGNAME = "ObjectModel.ACU/PS2.Param.MinVal";

        private const string ACU_PS3_MAXVAL_TAGNAME = "ObjectModel.ACU/PS3.Param.MaxVal";

        private const string ACU_PS3_MINVAL_TAGNAME = "ObjectModel.ACU/PS3.Param.MinVal";

        /// <summary>
        /// The machine whose signals the channels read. SetMachine sets it from _machineName, or
        /// the selector handler sets it from the selection. It stays null until one of them assigns
        /// it.
        /// </summary>
        private IMachine _machine;

        private string _machineName;

        private IMachineSelector _machineSelector;

        /// <summary>
        /// The size handed to the base font setting, whatever size is requested.
        /// </summary>
        private float _acuFontSize = 16f;

        /// <summary>
        /// Read only in OnInitControl and SetupMachineSelector, so a change after initialisation
        /// has no effect until the control is initialised again.
        /// </summary>
        private bool _useGlobalMachineSelector;

        private IContainer components;

        private System.Windows.Forms.Integration.ElementHost elementHost1;

        private ACUcontrolFull ACUcontrolFull;

        private ACUcontrolCompact ACUcontrolCompact;

        /// <summary>
        /// Creates a Prime Application Paint (PAP) Control.
        /// </summary>
        public ACUcontrol() {
            // InitializeComponent must run first, because it creates the two views registered
            // below. The DisplayMode assignment then goes through the property setter, so
            // ChangeDisplay runs for Full straight after construction.
            this.InitializeComponent();

            // Populate the DisplayOptions-list with the different control options
            this._displayOptions.Add(Display.Compact, this.ACUcontrolCompact);
            this._displayOptions.Add(Display.Full, this.ACUcontrolFull);

            // Set display mode to full
            this.DisplayMode = Display.Full;
        }

        protected override void SetDefaultFontSize(float size) {
            // The requested size is ignored: the base always receives _acuFontSize, which is 16
            // unless the field is changed.
            base.SetDefaultFontSize(this._acuFontSize);
        }

        /// <summary>
        /// Method that's called when the control has been added to a form or when the 
        /// process viewer has been opened.
        /// </summary>
        protected override void OnInitControl() {
            base.OnInitControl();

            // Only set up when not in design mode
            if (!this.DesignMode) {
                // With the global selector, the channels are built by the selector's event
                // handler. Otherwise SetupSignals uses whatever _machine MachineName left, which
                // is still null if no machine of that name was found.
                if (this._useGlobalMachineSelector) {
                    // Set up the TrackingControl
                    this.SetupMachineSelector();
                }
                else {
                    // Link signals to the control
                    this.SetupSignals();
                }

                // If add-in has already been initialised, update the control with new parameter values 
                this.Invalidate();
            }
        }

        /// <summary>
        /// Takes the first machine in the plant structure whose Name equals _machineName exactly.
        /// If none matches, or PlantStructure is null, _machine keeps its earlier value. Exceptions
        /// from the lookup are logged and swallowed, so the MachineName setter never throws from
        /// here.
        /// </summary>
        private void SetMachine() {
            if (this.DesignMode) {
                return;
            }
            try {
                if (this.API.PlantStructure != null) {
                    foreach (IMachine machine in this.API.PlantStructure.GetAllElements<IMachine>()) {
                        if (machine.Name == this._machineName) {
                            this._machine = machine;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex) {
                Logger.Internal.LogException(ex);
            }
        }

        private void SetupMachineSelector() {
            if (this.DesignMode || !this._useGlobalMachineSelector) {
                return;
            }
            // Drops the earlier subscription before taking a new one, so repeated initialisation
            // does not hook the handler twice and rebuild the channels twice per change.
            if (this._machineSelector != null) {
                this._machineSelector.SelectedChangedEvent -= this._machineSelector_SelectedChangedEvent;
            }
            this._machineSelector = this.API.PlantStructure.Selector.ShowMachineSelector(this);
            this._machineSelector.SelectedChangedEvent += this._machineSelector_SelectedChangedEvent;
            // Calls the handler once directly with the current selection, so channels exist before
            // the first change event arrives.
            this._machineSelector_SelectedChangedEvent(
                this, new MachineSelectorEventArgs(this._machineSelector.Selected));
        }

        /// <summary>
        /// Change machine using the machine selector
        /// </summary>
        private void _machineSelector_SelectedChangedEvent(
            object sender, MachineSelectorEventArgs e) {
            // Old channels must be removed before the machine is replaced. The compact view
            // numbers each new channel from the count of channels it still holds, so without this
            // the new channels would be numbered 4 to 6.
            this.RemoveSignals();
            this._machine = e.Machine;
            this.SetupSignals();
        }

        private void SetupSignals() {
            // Only the view that DisplayMode selects gets channels. For channel 2, the full view
            // gets the PS2 value, the ip2 setpoint and the PS2 min/max, while the compact view
            // gets only the PS2 value.
            if (this._displayMode == Display.Full) {
                this.ACUcontrolFull.CreateChannel(
                    this._machine, // machine
                    "ACU Test Signals CH1 (IPS)@",
                    ACU_PS1_SIGNAL_VALUE_TAGNAME,
                    ACU_IP1_SIGNAL_SETPOINT_TAGNAME,
                    ACU_PS1_MINVAL_TAGNAME,
                    ACU_PS1_MAXVAL_TAGNAME);
                this.ACUcontrolFull.CreateChannel(
                    this._machine, // machine
                    "ACU Test Signals CH2 (IPS)@",
                    ACU_PS2_SIGNAL_VALUE_TAGNAME,
                    ACU_IP2_SIGNAL_SETPOINT_TAGNAME,
                    ACU_PS2_MINVAL_TAGNAME,
                    ACU_PS2_MAXVAL_TAGNAME);
                this.ACUcontrolFull.CreateChannel(
                    this._machine, // machine
                    "ACU Test Signals CH3 (IPS)@",
                    ACU_PS3_SIGNAL_VALUE_TAGNAME,
                    ACU_IP3_SIGNAL_SETPOINT_TAGNAME,
                    ACU_PS3_MINVAL_TAGNAME,
                    ACU_PS3_MAXVAL_TAGNAME);
            }
            else if (this._displayMode == Display.Compact) {
                this.ACUcontrolCompact.CreateChannel(
                    this._machine, // machine
                    "ACU Compact Test Signals CH1 (IPS)@",
                    ACU_PS1_SIGNAL_VALUE_TAGNAME);
                this.ACUcontrolCompact.CreateChannel(
                    this._machine, // machine
                    "ACU Compact Test Signals CH2 (IPS)@",
                    ACU_PS2_SIGNAL_VALUE_TAGNAME);
                this.ACUcontrolCompact.CreateChannel(
                    this._machine, // machine
                    "ACU Compact Test Signals CH3 (IPS)@",
                    ACU_PS3_SIGNAL_VALUE_TAGNAME);
            }
        }

        /// <summary>
        /// DisposeControl comes from the base class. RemoveSignals is the only place this class
        /// calls it, from the selector handler and from Dispose.
        /// </summary>
        private void RemoveSignals() {
            // Unhook from signals, events etc.
            this.DisposeControl();
        }


        #region Properties

        /// <summary>
        /// The plant object name, to use this control with (see also ::MachineSelector)
        /// </summary>
        [TypeConverter(typeof(IMachineTypeConverter))]
        [DesignerVisible(true)]
        public string MachineName {
            get {
                return this._machineName;
            }

            set {
                this._machineName = value;
                // The lookup runs at once, so the machine is found only if the API's plant
                // structure is available when the name is set. In design mode only the name is
                // stored.
                this.SetMachine();
            }
        }

        /// <summary>
        /// Set this to True if it should be possible to change machine using the machine selector.
        /// If set to False, it is not possible to change machine in runmode, and the machine is then set by the ::MachineName property.
        /// </summary>
        [DesignerVisible(true)]
        [Description("Set this to True if it should be possible to change machine using the machine selector.\nIf set to False, it is not possible to change machine in runmode, and the machine is then set by the MachineName property.")]
        public bool UseGlobalMachineSelector {
            get { return this._useGlobalMachineSelector; }
            // Only stored here. OnInitControl reads it, so a change takes effect at the next
            // initialisation.
            set { this._useGlobalMachineSelector = value; }
        }

        [DesignerVisible(true)]
        [Category("ACU")]
        public Display DisplayMode {
            get {
                return this._displayMode;
            }

            set {
                this._displayMode = value;
                // The setter only records the mode and calls ChangeDisplay with elementHost1.
                // Signals for the mode are created in SetupSignals, not here.
                this.ChangeDisplay(this, this.elementHost1, this._displayMode);
            }
        }

        [Description("Number of signal values to keep in history, for displaying high/low values.")]
        [DesignerVisible(true)]
        [Category("ACU")]
        public int HistoryLength {
            get {
                // Like Resolution below, this passes straight through to the full view, so the
                // compact view is not affected.
                return this.ACUcontrolFull.HistoryLength;
            }
            set {
                this.ACUcontrolFull.HistoryLength = value;
            }
        }

        [Description("Resolution of visual value representation.")]
        [DesignerVisible(true)]
        [Category("ACU")]
        public int Resolution {
            get {
                return this.ACUcontrolFull.Resolution;
            }

            set {
                this.ACUcontrolFull.Resolution = value;
            }
        }

        public IPlantStructure PlantStructure {
            get {
                return this.API.PlantStructure;
            }
        }
        #endregion

        protected override void Dispose(bool disposing) {
            // Signals are removed and the selector is unhooked even when disposing is false. Only
            // components and elementHost1 wait for disposing.
            this.RemoveSignals();
            if (this._machineSelector != null) {
                this._machineSelector.SelectedChangedEvent -= this._machineSelector_SelectedChangedEvent;
                this._machineSelector = null;
            }

            // Clean up any resources being used.
            if (disposing && this.components != null) {
                this.components.Dispose();
            }
            if (disposing) {
                this.elementHost1.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.ACUcontrolFull = new ACUcontrolFull();
            this.ACUcontrolCompact = new ACUcontrolCompact();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.ACUcontrolCompact;
            this.elementHost1.Size = new System.Drawing.Size(0, 0);
            // 
            // ACUcontrol
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.elementHost1);
            this.Name = "ACUcontrol";
            this.Size = this.elementHost1.Size;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
