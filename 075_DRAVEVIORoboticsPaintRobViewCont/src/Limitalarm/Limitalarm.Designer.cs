using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeConverters;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeEditors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System.Windows.Forms.Integration;
using System.Reflection;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using BrushConverter = System.Windows.Media.BrushConverter;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.Limitalarm
{
    public class Item
    {
        public DateTime? Timestamp { get; set; }
        public double Value { get; set; }
    }

    /// <summary>
    /// Represents the visual representation of the limit alarm control, including its appearance, behavior, and user
    /// interactions.
    /// </summary>
    /// <remarks>The <c>Limitalarm</c> class extends <see cref="ControlBase"/> and provides properties for configuring the
    /// alarm's appearance, such as colors, trend visibility, and label display. It also implements interfaces for machine
    /// selection and type conversion, allowing for dynamic configuration based on the associated machine. The control is
    /// designed to be visually integrated using WPF components.</remarks>
    [ControlInfo("Limitalarm", "Process", "DRAVEVIO AS, Robotics")]
    [ToolboxBitmap(typeof(Limitalarm), "Limitalarm32.gif")]
    public class Limitalarm : ControlBase, IMachineTypeConverterUser, IActiveMachineUser
    {
        /// <summary>
        /// Initializes a new instance of the Limitalarm class.
        /// </summary>
        /// <remarks>This constructor sets up the initial state of the Limitalarm control by initializing its
        /// components and configuring its font size. It subscribes to the BackColorChanged event to ensure that the
        /// control's appearance is updated accordingly.</remarks>
        public Limitalarm()
        {
            this.InitializeComponent();
            this.SetDefaultFontSize(this._defaultFontSize);
            this.BackColorChanged += this.Limitalarm_BackColorChanged;
        }

        /// <summary>
        /// Handles the BackColorChanged event to update the background color of the limit alarm symbol based on the new
        /// color setting.
        /// </summary>
        /// <remarks>This method is triggered when the background color of the control changes. It translates the
        /// specified background color into a brush and applies it to the limit alarm symbol's background property.</remarks>
        /// <param name="sender">The source of the event, typically the control whose background color has changed.</param>
        /// <param name="e">The event data associated with the background color change.</param>
        private void Limitalarm_BackColorChanged(object sender, EventArgs e)
        {
            this.limitalarmsymbol.Background = (Brush)this.CreateBrushFromColor(this.BackColor);
        }

        /// <summary>
        /// Sets the default font size for the control while preserving its current size and properties.
        /// </summary>
        /// <remarks>This method updates the font of the control to the specified size, ensuring that the control's
        /// size remains unchanged. It is useful for dynamically adjusting the font size in response to user preferences or
        /// layout changes.</remarks>
        /// <param name="size">The desired font size. Must be a positive floating-point value.</param>
        protected virtual void SetDefaultFontSize(float size)
        {
            Size size2 = base.Size;
            base.SuspendLayout();
            base.Font = new Font(base.Font.FontFamily, size, base.Font.Style, base.Font.Unit, base.Font.GdiCharSet, base.Font.GdiVerticalFont);
            base.Size = size2;
            base.ResumeLayout();
        }

        /// <summary>
        /// Initializes the control and prepares it for interaction with the machine.
        /// </summary>
        /// <remarks>If invoked on a non-UI thread, this method will marshal the call to the UI thread to ensure
        /// thread safety. The method also updates the design mode settings of the associated view model based on the
        /// current design mode status.</remarks>
        protected override void OnInitControl()
        {
            if (base.InvokeRequired)
            {
                base.BeginInvoke(new MethodInvoker(OnInitControl));
                return;
            }
            limitalarmsymbol.ViewModel.DesignMode = DesignMode;
        }

        /// <summary>
        /// Creates a <see cref="SolidColorBrush"/> from the specified <see cref="Color"/> value.
        /// </summary>
        /// <remarks>This method attempts to convert the specified <see cref="Color"/> to a <see cref="SolidColorBrush"/>.
        /// If the conversion is unsuccessful, the method returns <see cref="Brushes.DarkGray"/> as a fallback
        /// color.</remarks>
        /// <param name="color">The color to convert into a <see cref="SolidColorBrush"/>. The alpha component of the color is ignored.</param>
        /// <returns>A <see cref="SolidColorBrush"/> representing the specified color, or <see cref="Brushes.DarkGray"/> if the
        /// conversion fails.</returns>
        protected SolidColorBrush CreateBrushFromColor(Color color)
        {
            BrushConverter brushConverter = new BrushConverter();
            string text = "#" + (color.ToArgb() & 0xFFFFFF).ToString("X6");
            SolidColorBrush solidColorBrush = brushConverter.ConvertFromString(text) as SolidColorBrush;
            if (solidColorBrush == null)
            {
                return Brushes.DarkGray;
            }
            return solidColorBrush;
        }

        /// <summary>
        /// Handles language translation events.
        /// </summary>
        /// <remarks>This implementation does nothing.</remarks>
        /// <param name="language">The language code to translate to.</param>
        public override void OnTranslation(string language)
        {
        }

        /// <summary>
        /// Gets the currently active machine associated with the view model.
        /// </summary>
        /// <remarks>The returned value represents the machine that the user or system has marked as active based on
        /// the current state of the view model. Ensure that the view model is properly initialized before accessing this
        /// property to avoid null reference exceptions.</remarks>
        public IMachine ActiveMachine
        {
            get
            {
                return this.limitalarmsymbol.ViewModel.Machine;
            }
        }

        /// <summary>
        /// Gets the plant structure associated with the current API context.
        /// </summary>
        /// <remarks>This property is read-only and returns the <see cref="IPlantStructure"/> object representing the
        /// structural model of the plant.</remarks>
        public IPlantStructure PlantStructure
        {
            get
            {
                return base.API.PlantStructure;
            }
        }

        /// <summary>
        /// Gets or sets the name of the machine associated with the current configuration.
        /// </summary>
        /// <remarks>If no machine is assigned or global machine selection is enabled, the getter returns an empty
        /// string. Setting a valid machine name updates the configuration to reflect the specified machine.</remarks>
        [DesignerVisible(true)]
        [TypeConverter(typeof(IMachineTypeConverter))]
        [Category("Setup")]
        public string MachineName
        {
            get
            {
                if (this.limitalarmsymbol.ViewModel.Machine == null || this.UseGlobalMachineSelector)
                {
                    return "";
                }
                return this.limitalarmsymbol.ViewModel.Machine.Name;
            }
            set
            {
                try
                {
                    if (base.API.PlantStructure != null)
                    {
                        this.limitalarmsymbol.ViewModel.SetDesignMode(base.DesignMode);
                        this.limitalarmsymbol.ViewModel.SetMachine(base.API.PlantStructure.GetAllElements<IMachine>(), value);
                    }
                }
                catch (Exception exp)
                {
                    PluginAPI.Logger.Internal.LogException(exp);
                }
            }
        }

        [DesignerVisible(true)]
        [Category("Setup")]
        [Description("Set this to True if it should be possible to change machine using the machine selector.\nIf set to False, it is not possible to change machine in runmode, and the machine is then set by the MachineName property.")]
        public bool UseGlobalMachineSelector
        {
            get
            {
                return this.limitalarmsymbol.ViewModel.UseGlobalMachineSelector;
            }
            set
            {
                limitalarmsymbol.ViewModel.UseGlobalMachineSelector = value;
                if (value && !DesignMode)
                {
                    limitalarmsymbol.ViewModel.SetupMachineSelector(API.PlantStructure.Selector.ShowMachineSelector(this));
                }
            }
        }

        [DesignerVisible(true)]
        [Editor(typeof(LimitalarmDeviceEditor), typeof(UITypeEditor))]
        [Category("Device")]
        public string Device
        {
            get
            {
                return this.limitalarmsymbol.ViewModel.Device;
            }
            set
            {
                this.limitalarmsymbol.ViewModel.Device = value;
            }
        }

        [DesignerVisible(true)]
        [Category("Display")]
        public string ValueFormat
        {
            get
            {
                return this.limitalarmsymbol.ViewModel.ValueFormat;
            }
            set
            {
                this.limitalarmsymbol.ViewModel.ValueFormat = value;
            }
        }

        [DesignerVisible(true)]
        [Category("Display")]
        public string ParamFormat
        {
            get
            {
                return this.limitalarmsymbol.ViewModel.ParamFormat;
            }
            set
            {
                this.limitalarmsymbol.ViewModel.ParamFormat = value;
            }
        }

        [DesignerVisible(true)]
        [Category("Display")]
        public Color ParamColor
        {
            get
            {
                return this.limitalarmsymbol.ViewModel.ParamColor;
            }
            set
            {
                this.limitalarmsymbol.ViewModel.ParamColor = value;
                this.limitalarmsymbol.ViewModel.ParamBrush = this.CreateBrushFromColor(value);
            }
        }

        [DesignerVisible(true)]
        [Category("Display")]
        public Color ValueColor
        {
            get
            {
                return this.limitalarmsymbol.ViewModel.ValueColor;
            }
            set
            {
                this.limitalarmsymbol.ViewModel.ValueColor = value;
                this.limitalarmsymbol.ViewModel.ValueBrush = this.CreateBrushFromColor(value);
            }
        }

        [DesignerVisible(true)]
        [Category("Display")]
        public string Label
        {
            get
            {
                return this.limitalarmsymbol.ViewModel.Label;
            }
            set
            {
                this.limitalarmsymbol.ViewModel.Label = value;
            }
        }

        [DesignerVisible(true)]
        [Category("Display")]
        public Color LabelColor
        {
            get
            {
                return this.limitalarmsymbol.ViewModel.LabelColor;
            }
            set
            {
                this.limitalarmsymbol.ViewModel.LabelColor = value;
                this.limitalarmsymbol.ViewModel.LabelBrush = this.CreateBrushFromColor(value);
            }
        }

        [Category("Display")]
        [DesignerVisible(true)]
        public string Unit
        {
            get
            {
                return this.limitalarmsymbol.ViewModel.Unit;
            }
            set
            {
                this.limitalarmsymbol.ViewModel.Unit = value;
            }
        }

        [Category("Display")]
        [DesignerVisible(true)]
        public Color BackgroundColor
        {
            get
            {
                return this.limitalarmsymbol.ViewModel.BackColor;
            }
            set
            {
                this.limitalarmsymbol.ViewModel.BackColor = value;
                this.limitalarmsymbol.ViewModel.BackBrush = this.CreateBrushFromColor(value);
            }
        }

        [Category("Display")]
        [DesignerVisible(true)]
        public Color AlarmColor
        {
            get
            {
                return this.limitalarmsymbol.ViewModel.AlarmColor;
            }
            set
            {
                this.limitalarmsymbol.ViewModel.AlarmColor = value;
                this.limitalarmsymbol.ViewModel.AlarmBrush = this.CreateBrushFromColor(value);
            }
        }

        [Category("Display")]
        [DesignerVisible(true)]
        public Color WarnColor
        {
            get
            {
                return this.limitalarmsymbol.ViewModel.WarnColor;
            }
            set
            {
                this.limitalarmsymbol.ViewModel.WarnColor = value;
                this.limitalarmsymbol.ViewModel.WarnBrush = this.CreateBrushFromColor(value);
            }
        }

        [Category("Display")]
        [DesignerVisible(true)]
        public double TickFrequency
        {
            get
            {
                return this.limitalarmsymbol.ViewModel.TickFrequency;
            }
            set
            {
                this.limitalarmsymbol.ViewModel.TickFrequency = value;
            }
        }

        [DesignerVisible(true)]
        [Category("Display")]
        public bool ShowAlarm
        {
            get
            {
                return this.limitalarmsymbol.ViewModel.ShowAlarm;
            }
            set
            {
                this.limitalarmsymbol.ViewModel.ShowAlarm = value;
            }
        }

        [Category("Display")]
        [DesignerVisible(true)]
        public bool ShowWarning
        {
            get
            {
                return this.limitalarmsymbol.ViewModel.ShowWarning;
            }
            set
            {
                this.limitalarmsymbol.ViewModel.ShowWarning = value;
            }
        }

        [DesignerVisible(true)]
        [Category("Display")]
        public bool ShowTrend
        {
            get
            {
                return this.limitalarmsymbol.ViewModel.ShowTrend;
            }
            set
            {
                this.limitalarmsymbol.ViewModel.ShowTrend = value;
            }
        }

        [DesignerVisible(true)]
        [Category("Display")]
        public int TrendTime
        {
            get
            {
                return this.limitalarmsymbol.ViewModel.TrendSeconds;
            }
            set
            {
                this.limitalarmsymbol.ViewModel.TrendSeconds = value;
            }
        }

        /// <summary>
        /// Releases the resources used by the <see cref="Limitalarm"/> instance.
        /// </summary>
        /// <remarks>This method overrides the base class implementation to release additional resources specific
        /// to the <see cref="Limitalarm"/> type. If <paramref name="disposing"/> is <see langword="true"/>, it disposes of
        /// any child elements and releases managed resources.</remarks>
        /// <param name="disposing">A value indicating whether the method is called by the <see cref="Component.Dispose()"/> method (<see
        /// langword="true"/>) or the finalizer (<see langword="false"/>).</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.elementHost1.Dispose();
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method initializes the components of the Limitalarm symbol.
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost1 = new ElementHost();
            this.limitalarmsymbol = new LimitalarmSymbol();
            base.SuspendLayout();
            this.elementHost1.Dock = DockStyle.Fill;
            this.elementHost1.Location = new Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new Size(150, 250);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.limitalarmsymbol;
            base.AutoScaleDimensions = new SizeF(96f, 96f);
            this.BackgroundColor = Color.Transparent;
            this.BackColor = Color.Transparent;
            base.AutoScaleMode = AutoScaleMode.Dpi;
            base.Controls.Add(this.elementHost1);
            base.Name = "Limitalarm";
            base.Size = this.elementHost1.Size;
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        private IContainer components;

        private ElementHost elementHost1;

        private LimitalarmSymbol limitalarmsymbol;

        /// <summary>
        /// The default font size for the control.
        /// </summary>
        protected float _defaultFontSize = 20f;
    }
}
