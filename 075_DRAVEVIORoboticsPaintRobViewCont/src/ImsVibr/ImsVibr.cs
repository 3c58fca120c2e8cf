/*
 * Defines a small Data holder for a frequency with its max and min values, and the ImsVibr Windows
 * Forms control. ImsVibr hosts a WPF ImsVibrSymbol in an ElementHost docked to fill it. The
 * constructor registers the symbol as the Compact display after InitializeComponent has created
 * it. Title, RefreshRate, MachineName and UseGlobalMachineSelector keep no value of their own and
 * read or write the symbol's view model. Resizes copy the control size into that view model, and
 * language changes are forwarded to it for translation.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Timers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses;
using System.ComponentModel.Design;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer;
using DRAVEVIO.Robotics.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeConverters;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeEditors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using System.Windows.Forms.Integration;
using System.Windows.Forms;



using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.ImsVibr
{
    /// <summary>
    /// Plain mutable holder. ToString formats the numbers with the current culture, for example
    /// "freq:50, max:1.5, min:-1.5".
    /// </summary>
    public class Data
    {
        int _freq;
        double _max;
        double _min;

        public int Freq
        {
            get { return _freq; }
            set { _freq = value; }
        }
        public double Max
        {
            get { return _max; }
            set { _max = value; }
        }
        public double Min
        {
            get { return _min; }
            set { _min = value; }
        }
        public override string ToString()
        {
            return string.Format("freq:{0}, max:{1}, min:{2}", Freq, Max, Min);
        }
    }

    [ControlInfo("ImsVibr", "Process", "DRAVEVIO AS, Robotics")]
    [ToolboxBitmap(typeof(ImsVibrSymbol), "ImsVibr.png")]
    public class ImsVibr : PAPControlBase, IMachineTypeConverterUser, IActiveMachineUser
    {
        /// <summary>
        /// Dispose releases this only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private ImsVibrSymbol imsVibrSymbol;

        public ImsVibr()
        {
            // Must come before the display registration, because imsVibrSymbol is null until
            // InitializeComponent creates it.
            InitializeComponent();
            this._displayOptions.Add(Display.Compact, imsVibrSymbol);
        }

        public override void OnTranslation(string language)
        {
            imsVibrSymbol.ViewModel.translation_LanguageChanged(language);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // ImsVibrSymbol.ViewModel is set by an "as" cast of its DataContext, so it is null
            // whenever the DataContext is not an ImsVibrViewModel.
            if (imsVibrSymbol.ViewModel != null)
            {
                // The ElementHost fills the control, so the default 500x300 control gives the view
                // model a Width of 500 and a Height of 300.
                imsVibrSymbol.ViewModel.Width = Width;
                imsVibrSymbol.ViewModel.Height = Height;
            }
        }

        #region IActiveMachineUser Members

        public IMachine ActiveMachine
        {
            get
            {
                // Returns the view model's machine even when the global selector is active.
                // MachineName reports an empty string in that case.
                return imsVibrSymbol.ViewModel.Machine;
            }
        }

        public IPlantStructure PlantStructure
        {
            get
            {
                return API.PlantStructure;
            }
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Like RefreshRate, this is a pass-through, so the designer's value is stored only in the
        /// view model.
        /// </summary>
        [Category("Display")]
        [DesignerVisible(true)]
        [Editor(typeof(SignalEditor), typeof(UITypeEditor))]
        public string Title
        {
            get
            {
                return imsVibrSymbol.ViewModel.Title;
            }
            set
            {
                imsVibrSymbol.ViewModel.Title = value;
            }
        }

        [Category("Setup")]
        [DesignerVisible(true)]
        [Editor(typeof(SignalEditor), typeof(UITypeEditor))]
        public int RefreshRate
        {
            get
            {
                return imsVibrSymbol.ViewModel.RefreshRate;
            }
            set
            {
                imsVibrSymbol.ViewModel.RefreshRate = value;
            }
        }
        #endregion
        [TypeConverter(typeof(IMachineTypeConverter))]
        [Category("Setup")]
        [DesignerVisible(true)]
        public string MachineName
        {
            get
            {
                // An empty string marks either no machine or selector-driven choice. Only a fixed
                // machine is reported by name.
                if (imsVibrSymbol.ViewModel.Machine == null || UseGlobalMachineSelector)
                    return "";
                else
                    return imsVibrSymbol.ViewModel.Machine.Name;
            }
            set
            {
                try
                {
                    // With no plant structure available the value is dropped, not remembered for
                    // later.
                    if (API.PlantStructure != null)
                    {
                        // The design-mode flag is handed over before SetMachine receives every
                        // IMachine in the plant structure and the requested name. The name lookup
                        // is left to the view model.
                        imsVibrSymbol.ViewModel.SetDesignMode(DesignMode);
                        imsVibrSymbol.ViewModel.SetMachine(API.PlantStructure.GetAllElements<IMachine>(), value);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed so that they do not propagate out of the
                    // setter.
                    DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(ex);
                }
            }
        }

        [Description("Set this to True if it should be possible to change machine using the machine selector.\nIf set to False, it is not possible to change machine in runmode, and the machine is then set by the MachineName property.")]
        [Category("Setup")]
        [DesignerVisible(true)]
        public bool UseGlobalMachineSelector
        {
            get
            {
                return imsVibrSymbol.ViewModel.UseGlobalMachineSelector;
            }
            set
            {
                // Always stores the flag. Only at run time does setting it to true connect the
                // view model to the selector that ShowMachineSelector returns for this control.
                // Setting it to false just stores the flag.
                imsVibrSymbol.ViewModel.UseGlobalMachineSelector = value;
                if (value && !DesignMode)
                {
                    imsVibrSymbol.ViewModel.SetupMachineSelector(API.PlantStructure.Selector.ShowMachineSelector(this));
                }
            }
        }
        /// <summary>
        /// Releases the unmanaged resources used by the Control and its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.imsVibrSymbol = new DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.ImsVibr.ImsVibrSymbol();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(500, 300);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.imsVibrSymbol;
            // 
            // ImsVibr
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.elementHost1);
            this.Size = elementHost1.Size;
            this.Name = "Plot";
            this.ResumeLayout(false);

        }
        #endregion

        protected override void SetDefaultFontSize(float size)
        {
            // Ignores the requested size and always uses 16.
            base.SetDefaultFontSize(16.0f);
        }
    }
    
}
