/*
 * Wraps a WPF MotorSymbol in a WinForms control by hosting it in an ElementHost that fills the
 * control. The data source and signal names set in the designer are kept in fields and handed to
 * the symbol in OnInitControl, so setting them afterwards does not reach the symbol until that
 * runs again. Fore color and font changes on the WinForms side are copied onto the symbol's label
 * and value text. ValueDisplay and ValueDecimals read and write the symbol directly.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using System.Windows.Forms.Integration;
using System.Drawing;

#endregion

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.Motor
{
    #region Using Directives

    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
	using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeEditors;
	using System.ComponentModel;

    #endregion

    /// <summary>
    /// Inherits from PAPControlBase
    /// Inherits Display enum from PAPControlBase
    /// Runs in a winform
    /// </summary>
	[ToolboxBitmap(typeof(Motor), "motor16.png")]
    [ControlInfo("Motor", "Process", "DRAVEVIO AS, Robotics")]
    public class Motor : PAPControlBase
    {
        /// <summary>
        /// Held here until OnInitControl passes them on; the setters below do not touch the symbol.
        /// </summary>
        private IDataSource _dataSource;
        private string _statusSignalName;
        private string _valueSignalName;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private MotorSymbol motorSymbol1;

        /// <summary>
        /// Initializes a new instance of the Motor class
        /// </summary>
        public Motor()
        {
            // Must run first, because the lines below use motorSymbol1, which is created here.
            this.InitializeComponent();

            //Add all displaymodes
            _displayOptions.Add(Display.Compact, this.motorSymbol1);

            //Subscribe to Themechanged
            this.ForeColorChanged += Motor_ForeColorChanged;
            this.FontChanged += Motor_FontChanged;
        }

        protected override void OnInitControl()
        {
            // SetupSignal first detaches any previous data source, so calling this again replaces
            // the update handler rather than adding a second one.
            motorSymbol1.SetupSignal(_dataSource, _statusSignalName, _valueSignalName);
        }

        private void Motor_ForeColorChanged(object sender, EventArgs e)
        {
            // Only the two text blocks follow the fore color; the motor ellipse fill is set by
            // state updates.
            this.motorSymbol1.label.Foreground = CreateBrushFromColor(this.ForeColor);
            this.motorSymbol1.valueField.Foreground = CreateBrushFromColor(this.ForeColor);
        }

        private void Motor_FontChanged(object sender, EventArgs e)	
        {	
	        // Only the family, bold, italic and size are carried over to the WPF text.
	        this.motorSymbol1.SetFont(this.Font);	
        }  

 		/// <summary>
		/// Sets or Gets the DataSource component
		/// </summary>
		[DesignerVisible(true), Category("Data")]
		public IDataSource DataSource
		{
			get { return _dataSource; }
			set { _dataSource = value; }
		}

		[DesignerVisible(true), Category("Data"),
		Editor(typeof(SignalEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string StatusSignal
		{
			get { return _statusSignalName; }
			set { _statusSignalName = value; }
		}

		[DesignerVisible(true), Category("Data"),
		Editor(typeof(SignalEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string ValueSignal
		{
			get { return _valueSignalName; }
			set { _valueSignalName = value; }
		}

		[DesignerVisible(true), Category("Motor")]
		public LabelLocation ValueDisplay
	    {	
		  // The symbol's setter moves or collapses the value text at once.
		  get { return this.motorSymbol1.ValueLocation; }	
		  set { this.motorSymbol1.ValueLocation = value; }
	    }

		[DesignerVisible(true), Category("Motor")]
        public int ValueDecimals
        {
            // Used as the precision of the N format, so with 3 the value 12.5 shows as 12.500.
            get { return this.motorSymbol1.ValueDecimals; }
            set { this.motorSymbol1.ValueDecimals = value; }
        }

        #region ElementHost events

        /// <summary>
        /// Overrides the Dispose method to dispose the ElementHost component
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

		delegate void InitDelegate();
		/// <summary>
		/// elementHost1 fills the control and holds motorSymbol1 as its WPF child. The control
		/// starts at the host's 45x45 size, which is the size the symbol's GetDesiredSize returns.
		/// </summary>
		private void InitializeComponent()
        {
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.motorSymbol1 = new DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.Motor.MotorSymbol();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(45, 45);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.motorSymbol1;
            // 
            // Motor
            // 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.elementHost1);
			this.Size = elementHost1.Size;
			this.Name = "Motor";
			this.ResumeLayout(false);

        }

        #endregion ElementHost events
    }
}
