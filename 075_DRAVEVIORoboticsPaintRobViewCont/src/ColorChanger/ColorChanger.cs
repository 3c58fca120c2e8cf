/*
 * Wraps a WPF ColorChangerSymbol in a Windows Forms control so it can serve as a PAPControlBase.
 * An ElementHost docked to fill the control carries the symbol. ForeColor and Font changes are
 * passed on to it, and the symbol is registered as the Compact display. The data source and status
 * signal name are only stored and are given to the symbol once, when the base class calls
 * OnInitControl, so both must be set before initialization.
 */
using System;
using System.Drawing;
using System.Windows.Forms; // UserControl etc
using System.ComponentModel; // IContainer
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeEditors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using System.Windows.Forms.Integration;
using System.Drawing.Design;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.ColorChanger
{
    /// <summary>
    /// ControlInfo attaches the name, the Process group and the vendor string to this control
    /// class.
    /// </summary>
    [ControlInfo("ColorChanger", "Process", "DRAVEVIO AS, Robotics")]
    [ToolboxBitmap(typeof(ProcessControls.ColorChanger.ColorChanger), "Colorchanger16.png")]
    public class ColorChanger : PAPControlBase
    {
        private void Motor_ForeColorChanged(object sender, EventArgs e)
        {
            // ForeColor is a System.Drawing color while the WPF label needs a brush, hence the
            // conversion through the inherited CreateBrushFromColor.
            colorChangerSymbol1.label.Foreground = this.CreateBrushFromColor(this.ForeColor);
        }
        /// <summary>
        /// Occur when <see cref="PAPControlBase.Font"/> is updated 
        /// and updates the color changer symbol's font.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Motor_FontChanged(object sender, EventArgs e)
        {
            // Font changes are passed on each time, so the symbol text follows the control's font.
            colorChangerSymbol1.SetFont(this.Font);
        }

        #region Class members
        private IDataSource _dataSource;
        private string _statusSignalName;

        #endregion

        #region Public properties


        /// <summary>
        /// Plain storage; the value matters only at OnInitControl, and later changes are not passed
        /// on.
        /// </summary>
        [Category("Data")]
        [DesignerVisible(true)]
        public IDataSource DataSource
        {
            get
            {
                return _dataSource;
            }
            set
            {
                _dataSource = value;
            }
        }

        /// <summary>
        /// Edited with SignalEditor in the designer; the stored name is given to the symbol
        /// together with DataSource.
        /// </summary>
        [Category("Data")]
        [DesignerVisible(true)]
        [Editor(typeof(SignalEditor), typeof(UITypeEditor))]
        public string StatusSignal
        {
            get
            {
                return _statusSignalName;
            }
            set
            {
                _statusSignalName = value;
            }
        }
        #endregion
        #region Constructors
        public ColorChanger()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // Handlers are attached after InitializeComponent, when colorChangerSymbol1 has been
            // created.
            this.ForeColorChanged += Motor_ForeColorChanged;
            this.FontChanged += Motor_FontChanged;

            // Registers the hosted symbol under Display.Compact in the inherited display options.
            _displayOptions.Add(Display.Compact, this.colorChangerSymbol1);
        }
        #endregion

        protected override void OnInitControl()
        {
            // Uses whatever DataSource and StatusSignal hold at this moment; null values are
            // passed through unchanged.
            colorChangerSymbol1.SetupSignal(_dataSource, _statusSignalName);
        }

        #region Dispose

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the explicit Dispose(true) path touches managed members.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
            // The element host is disposed after base disposal, only when disposing is true, so
            // the hosted WPF symbol is released too.
            if (disposing)
            {
                this.elementHost1.Dispose();
            }

        }
        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost1 = new ElementHost();
            this.colorChangerSymbol1 = new ColorChangerSymbol();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = DockStyle.Fill;
            this.elementHost1.Location = new Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new Size(55, 30);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.colorChangerSymbol1;
            // 
            // ColorChanger
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.elementHost1);
            this.Size = this.elementHost1.Size;
            this.Name = "ColorChanger";
            this.ResumeLayout(false);
        }
        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        /// <summary>
        /// WPF element placed as elementHost1's Child and targeted by the color, font and signal
        /// calls.
        /// </summary>
        private ColorChangerSymbol colorChangerSymbol1;
    }
}
