/*
 * Wraps a WPF ImsSymbol inside a Windows Forms control so the host can place it like any other
 * process control. InitializeComponent creates an ElementHost docked to fill the control, with the
 * symbol as its child, and the constructor then registers that symbol as the Compact display. The
 * designer properties keep no value of their own: each getter and setter reads or writes the
 * symbol's ViewModel, so the view model holds all shared state. The machine comes either from
 * MachineName, looked up in the plant structure, or from the global machine selector when
 * UseGlobalMachineSelector is true. Resizing copies the control's width and height into the view
 * model.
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
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeConverters;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeEditors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using System.Windows.Forms.Integration;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.Ims
{
    [ControlInfo("Ims", "Process", "DRAVEVIO AS, Robotics")]
    [ToolboxBitmap(typeof(ImsSymbol), "Ims.png")]
    public class Ims : PAPControlBase, IMachineTypeConverterUser, IActiveMachineUser
    {
        /// <summary>
        /// Dispose releases this only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private ImsSymbol imsSymbol;

        public Ims()
        {
            // Must run first, because it creates imsSymbol. Before this call the field is null,
            // and the Compact display would be registered with nothing.
            InitializeComponent();
            this._displayOptions.Add(Display.Compact, imsSymbol);
        }

        public override void OnTranslation(string language)
        {
            // Passes the new language to the symbol's view model, which does the translation.
            imsSymbol.ViewModel.translation_LanguageChanged(language);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // ImsSymbol.ViewModel follows its DataContext through an "as" cast, so it is null
            // whenever the DataContext is not an ImsViewModel.
            if (imsSymbol.ViewModel != null)
            {
                // The ElementHost fills the control, so the control size is the plot size. For
                // example, the default 500x300 control gives the view model a Width of 500 and a
                // Height of 300.
                imsSymbol.ViewModel.Width = Width;
                imsSymbol.ViewModel.Height = Height;
            }
        }

        #region Public properties

        /// <summary>
        /// This property and the ones below are straight pass-throughs. Whatever the designer sets
        /// is stored only in the view model.
        /// </summary>
        [Description("Autoscale Y axis if true."),
         Category("Signal Setup")]
        [DesignerVisible(true)]
        public bool AutoscaleY
        {
            get
            {
                return imsSymbol.ViewModel.AutoscaleY;
            }
            set
            {
                imsSymbol.ViewModel.AutoscaleY = value;
            }
        }

        [Category("Signal Setup")]
        [DesignerVisible(true)]
        [Editor(typeof(SignalEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public double MaxY
        {
            get
            {
                return imsSymbol.ViewModel.MaxY;
            }
            set
            {
                imsSymbol.ViewModel.MaxY = value;
            }
        }

        [Category("Signal Setup")]
        [DesignerVisible(true)]
        [Editor(typeof(SignalEditor), typeof(UITypeEditor))]
        public double MinY
        {
            get
            {
                return imsSymbol.ViewModel.MinY;
            }
            set
            {
                imsSymbol.ViewModel.MinY = value;
            }
        }

        [Category("Display")]
        [DesignerVisible(true)]
        [Editor(typeof(SignalEditor), typeof(UITypeEditor))]
        public string Title
        {
            get
            {
                return imsSymbol.ViewModel.Title;
            }
            set
            {
                imsSymbol.ViewModel.Title = value;
            }
        }

        [Category("Signal Setup")]
        [DesignerVisible(true)]
        [Editor(typeof(SignalEditor), typeof(UITypeEditor))]
        public int RefreshRate
        {
            get
            {
                return imsSymbol.ViewModel.RefreshRate;
            }
            set
            {
                imsSymbol.ViewModel.RefreshRate = value;
            }
        }

        [Category("Signal Setup")]
        [DesignerVisible(true)]
        [Editor(typeof(SignalEditor), typeof(UITypeEditor))]
        public int FifoSize
        {
            get
            {
                return imsSymbol.ViewModel.FifoSize;
            }
            set
            {
                imsSymbol.ViewModel.FifoSize = value;
            }
        }
        #endregion
        /// <summary>
        /// Shown as an empty string when no machine is set or when the global selector is in use,
        /// so a fixed machine name is reported only when it actually decides the machine.
        /// </summary>
        [TypeConverter(typeof(IMachineTypeConverter))]
        [Category("Signal Setup")]
        [DesignerVisible(true)]
        public string MachineName
        {
            get
            {
                if (imsSymbol.ViewModel.Machine == null || UseGlobalMachineSelector)
                    return "";
                else
                    return imsSymbol.ViewModel.Machine.Name;
            }
            set
            {
                try
                {
                    // With no plant structure available the value is dropped, not kept for later.
                    if (API.PlantStructure != null)
                    {
                        // The design-mode flag is given to the view model before SetMachine
                        // receives every IMachine in the plant structure together with the
                        // requested name. Matching the name to a machine is left to the view
                        // model.
                        imsSymbol.ViewModel.SetDesignMode(DesignMode);
                        imsSymbol.ViewModel.SetMachine(API.PlantStructure.GetAllElements<IMachine>(), value);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while resolving the machine is logged and swallowed, so it does
                    // not propagate out of the property setter.
                    DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(ex);
                }

            }
        }

        [Description("Set this to True if it should be possible to change machine using the machine selector.\nIf set to False, it is not possible to change machine in runmode, and the machine is then set by the MachineName property.")]
        [Category("Signal Setup")]
        [DesignerVisible(true)]
        public bool UseGlobalMachineSelector
        {
            get
            {
                return imsSymbol.ViewModel.UseGlobalMachineSelector;
            }
            set
            {
                // The flag is always stored. Only at run time does setting it to true connect the
                // view model to the selector that ShowMachineSelector returns for this control.
                // Setting it to false just stores the flag.
                imsSymbol.ViewModel.UseGlobalMachineSelector = value;
                if (value && !DesignMode)
                {
                    imsSymbol.ViewModel.SetupMachineSelector(API.PlantStructure.Selector.ShowMachineSelector(this));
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
            this.imsSymbol = new DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.Ims.ImsSymbol();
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
            this.elementHost1.Child = this.imsSymbol;
            // 
            // Ims
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.elementHost1);
            this.Size = elementHost1.Size;
            this.Name = "Plot";
            this.ResumeLayout(false);

        }
        #endregion

        #region IActiveMachineUser Members

        public IMachine ActiveMachine
        {
            get
            {
                // Returns the view model's machine even while the global selector is active,
                // whereas MachineName reports an empty string in that case.
                return imsSymbol.ViewModel.Machine;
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

        protected override void SetDefaultFontSize(float size)
        {
            // Ignores the requested size and always uses 16.
            base.SetDefaultFontSize(16.0f);
        }
    }
}
