namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.Pump
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Media;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeEditors;


    [ToolboxBitmap(typeof(Pump), "pump16.png")]
    [ControlInfo("Pump", "Process", "DRAVEVIO AS, Robotics")]
    public class Pump : PAPControlBase
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private PumpSymbol pumpSymbol1;

        public Pump()
        {
            this.InitializeComponent();

            // Update display options to use the contained control.
            this._displayOptions.Add(Display.Compact, this.pumpSymbol1);

            // Apply Foreground and Font.
            ForeColorChanged += new EventHandler(Pump_ForeColorChanged);
            FontChanged += new EventHandler(Pump_FontChanged);
        }

        private delegate void InitDelegate();

        protected override void OnInitControl()
        {
            this.pumpSymbol1.SetupSignal(this._dataSource, this._statusSignalName, this._valueSignalName);
        }

        // Apply style settings from this object to the internal controls.
        private void Pump_FontChanged(object sender, EventArgs e)
        {
            this.pumpSymbol1.SetFont(this.Font);
        }
        
        private void Pump_ForeColorChanged(object sender, EventArgs e)
        {
            this.pumpSymbol1.label.Foreground = this.CreateBrushFromColor(this.ForeColor);
            this.pumpSymbol1.valueField.Foreground = this.CreateBrushFromColor(this.ForeColor);
        }
        
        #region Data Bindings

        private IDataSource _dataSource;

        [Category("Data")]
        [DesignerVisible(true)]
        public IDataSource DataSource
        {
            get { return this._dataSource; }
            set { this._dataSource = value; }
        }

        private string _statusSignalName;

        [Category("Data")]
        [DesignerVisible(true), Editor(typeof(SignalEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string StatusSignal
        {
            get { return this._statusSignalName; }
            set { this._statusSignalName = value; }
        }

        private string _valueSignalName;
        
        [Category("Data")]
        [DesignerVisible(true), Editor(typeof(SignalEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string ValueSignal
        {
            get { return this._valueSignalName; }
            set { this._valueSignalName = value; }
        }
        #endregion
        #region Additional Properties
        // Added Pump properites:
        [DesignerVisible(true), Category("Pump")]
        public PAPControlBase.LabelLocation ValueDisplay
        {
            get
            {
                return this.pumpSymbol1.ValueLocation;
            }
            set
            {
                this.pumpSymbol1.ValueLocation = value;
            }
        }

        [DesignerVisible(true), Category("Pump")]
        public int ValueDecimals
        {
            get
            {
                return this.pumpSymbol1.ValueDecimals;
            }
            set
            {
                this.pumpSymbol1.ValueDecimals = value;
            }
        }
        #endregion

        #region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            if (disposing)
            {
                this.DisposeControl();
                // Dispose hosted element
                this.elementHost1.Dispose();
            }
        }

        private void InitializeComponent()
        {
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.pumpSymbol1 = new PumpSymbol();
            this.SuspendLayout();
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.AutoSize = true;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(45, 45);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.pumpSymbol1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.elementHost1);
            this.Name = "Pump";
            this.Size = this.elementHost1.Size;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
