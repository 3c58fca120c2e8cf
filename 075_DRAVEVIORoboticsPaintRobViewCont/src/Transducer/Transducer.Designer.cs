namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.Transducer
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


    [ControlInfo("Transducer", "Process", "DRAVEVIO AS, Robotics")]
    [ToolboxBitmap(typeof(Transducer), "transducer16.png")]
    public class Transducer : PAPControlBase
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private TransducerSymbol transducerSymbol;

        public Transducer()
        {
            this.InitializeComponent();

            // Update display options to use the contained control.
            this._displayOptions.Add(Display.Compact, this.transducerSymbol);

            // Apply Foreground and Font.
            ForeColorChanged += new EventHandler(Transducer_ForeColorChanged);
            FontChanged += new EventHandler(Transducer_FontChanged);
        }

        protected override void OnInitControl()
        {
            this.transducerSymbol.SetupSignal(this._dataSource, this._statusSignalName, this._inputSignalName, 
                this._outputSignalName);
        }
        
        // Apply style settings from this object to the internal controls.
        private void Transducer_FontChanged(object sender, EventArgs e)
        {
            this.transducerSymbol.SetFont(this.Font);
        }
        
        private void Transducer_ForeColorChanged(object sender, EventArgs e)
        {
            this.transducerSymbol.label.Foreground = this.CreateBrushFromColor(this.ForeColor);
            this.transducerSymbol.inputValue.Foreground = this.CreateBrushFromColor(this.ForeColor);
            this.transducerSymbol.outputValue.Foreground = this.CreateBrushFromColor(this.ForeColor);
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

        private string _inputSignalName;

        [Category("Data")]
        [DesignerVisible(true), Editor(typeof(SignalEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string InputSignal
        {
            get { return this._inputSignalName; }
            set { this._inputSignalName = value; }
        }

        private string _outputSignalName;

        [Category("Data")]
        [DesignerVisible(true), Editor(typeof(SignalEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string OutputSignal
        {
            get { return this._outputSignalName; }
            set { this._outputSignalName = value; }
        }
        #endregion
        #region Additional Properties
        // Added Process Symbol properites:
        [DesignerVisible(true), Category("Transducer")]
        public string InputChar
        {
            get
            {
                return this.transducerSymbol.Input;
            }
            set
            {
                this.transducerSymbol.Input = value;
            }
        }

        [DesignerVisible(true), Category("Transducer")]
        public string OutputChar
        {
            get
            {
                return this.transducerSymbol.Output;
            }
            set
            {
                this.transducerSymbol.Output = value;
            }
        }
        
        [DesignerVisible(true), Category("Transducer")]
        public int ValueDecimals
        {
            get
            {
                return this.transducerSymbol.ValueDecimals;
            }
            set
            {
                this.transducerSymbol.ValueDecimals = value;
            }
        }
        
        [DesignerVisible(true), Category("Transducer")]
        public PAPControlBase.ValueLocationExtended InputValueDisplay
        {
            get
            {
                return this.transducerSymbol.InputValueLocation;
            }
            set
            {
                this.transducerSymbol.InputValueLocation = value;
            }
        }
        
        [DesignerVisible(true), Category("Transducer")]
        public PAPControlBase.ValueLocationExtended OutputValueDisplay
        {
            get
            {
                return this.transducerSymbol.OutputValueLocation;
            }
            set
            {
                this.transducerSymbol.OutputValueLocation = value;
            }
        }
        
        [DesignerVisible(true), Category("Transducer")]
        public TransducerSymbol.TransducerType Type
        {
            get
            {
                return this.transducerSymbol.Type;
            }
            set
            {
                this.transducerSymbol.Type = value;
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
        }

        private void InitializeComponent()
        {
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.transducerSymbol = new TransducerSymbol();
            this.SuspendLayout();
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(40, 40);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.transducerSymbol;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.elementHost1);
            this.Name = "PAPControl";
            this.Size = this.elementHost1.Size;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
