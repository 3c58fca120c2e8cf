/*
 * WPF user control that draws the limit alarm. Its state lives in a LimitalarmViewModel used as
 * the DataContext, and the ViewModel property is kept in step with that DataContext. Label,
 * Dispose and the mouse-enter tooltip handlers all forward to that view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

#pragma warning disable CS1591

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.Limitalarm
{
    /// <summary>
    /// Interaction logic for LimitalarmSymbol.xaml
    /// </summary>
    public partial class LimitalarmSymbol : UserControl, PluginAPI.Controls.IPAPControl
    {
        public LimitalarmSymbol()
        {
            this.InitializeComponent();
            // Setting DataContext raises OnPropertyChanged for DataContextProperty, and that is
            // what fills ViewModel, so ViewModel is set by the time the constructor returns.
            this.DataContext = new LimitalarmViewModel();
        }
        private LimitalarmViewModel _viewModel = null;

        public LimitalarmViewModel ViewModel
        {
            get { return _viewModel; }
            private set { _viewModel = value; }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == FrameworkElement.DataContextProperty)
            {
                // Any DataContext that is not a LimitalarmViewModel leaves ViewModel null, and
                // members that use ViewModel then throw NullReferenceException.
                ViewModel = e.NewValue as LimitalarmViewModel;
            }
        }

        internal void SetFont(System.Drawing.Font font)
        {
            ViewModel.Font = font;
        }

        #region IPAPControl IMPLEMENTATION
        private PluginAPI.BaseClasses.PAPControlBase.LabelLocation _labelLocation;

        private delegate void UpdateDelegate(IDataServerTag tag);
        private delegate void UpdateVisualDelegate();

        /// <summary>
        /// Bold maps to Bold and anything else to Regular; the size is copied unconverted, in the
        /// GDI font's own unit.
        /// </summary>
        private void ChangeEachFontProperty(TextBlock textBlock, System.Drawing.Font font)
        {
            textBlock.FontFamily = new FontFamily(font.Name);
            textBlock.FontWeight = font.Bold == true ? FontWeights.Bold : FontWeights.Regular;
            textBlock.FontStyle = font.Italic == true ? FontStyles.Italic : FontStyles.Normal;
            textBlock.FontSize = font.Size;
        }

        public System.Windows.Controls.UserControl UserControl
        {
            get { return this; }
        }

        public Viewbox ViewBox
        {
            // Each read builds a new, empty Viewbox that has no parent.
            get { return new System.Windows.Controls.Viewbox(); }
        }

        public string Label
        {
            get
            {
                return ViewModel.Label;
            }
            set
            {
                ViewModel.Label = value;
            }
        }

        public PluginAPI.BaseClasses.PAPControlBase.LabelLocation LabelLocation
        {
            get
            {
                return _labelLocation;
            }
            set
            {
                _labelLocation = value;
            }
        }

        public System.Drawing.Size GetDesiredSize(PluginAPI.BaseClasses.PAPControlBase.Display displayMode)
        {
            // The same 90 by 210 size is returned for every display mode.
            return new System.Drawing.Size(90, 210);
        }

        public void Dispose()
        {
            // Only the view model is disposed here; the control itself is not torn down.
            ViewModel.Dispose();
        }

        #endregion

        /// <summary>
        /// Each handler asks the view model to rebuild its tooltip text every time the mouse enters
        /// the text block.
        /// </summary>
        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            ViewModel.UpdateDeviceToolTip();
        }

        private void TextBlock_MouseEnter_1(object sender, MouseEventArgs e)
        {
            ViewModel.UpdateTargetdeviceToolTip();
        }

        private void TextBlock_MouseEnter_2(object sender, MouseEventArgs e)
        {
            ViewModel.UpdateLimitalarmToolTip();
        }
    }
}
