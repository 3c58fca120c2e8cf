/*
 * WPF view for the Ims control. It creates an ImsViewModel as its DataContext, and its ViewModel
 * property tracks whatever DataContext is set afterwards. The command handlers for reset, velocity
 * and reorient speed each forward to the view model. SetFont converts a Windows Forms font for the
 * plot view, and Dispose disposes the view model.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System.Drawing;
using System.Windows;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.Ims
{
    /// <summary>
    /// Interaction logic for ImsSymbol.xaml
    /// </summary>
    public partial class ImsSymbol : UserControl, IPAPControl
    {
        #region Private fields

        /// <summary>
        /// Assigned only from OnPropertyChanged when the DataContext changes, never directly by the
        /// constructor.
        /// </summary>
        private ImsViewModel _viewModel;
        private PAPControlBase.LabelLocation _labelLocation;

        #endregion Private fields

        #region Constructors

        public ImsSymbol()
        {
            InitializeComponent();
            // Setting DataContext raises OnPropertyChanged, and that is what fills ViewModel.
            // Without this line ViewModel would stay null.
            DataContext = new ImsViewModel();
        }

        #endregion Constructors

        #region Public properties

        public ImsViewModel ViewModel
        {
            get { return _viewModel; }
            private set { _viewModel = (ImsViewModel)value; }
        }

        #endregion Public properties

        #region Protected methods

        /// <summary>
        /// Implements the OnPropertyChanged method to notify forms that the
        /// property value has changed.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // DataContext changed
            if (e.Property == DataContextProperty)
            {
                // For a DataContext of any other type, "as" yields null, and ViewModel becomes
                // null.
                ViewModel = e.NewValue as ImsViewModel;
            }
        }

        #endregion Protected methods

        #region Internal methods

        internal void SetFont(System.Drawing.Font font)
        {
            // Only the family name, bold and italic are carried over. Other font styles such as
            // underline are not applied.
            oxyPlotView.FontFamily = new System.Windows.Media.FontFamily(font.Name);
            oxyPlotView.FontWeight = font.Bold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Regular;
            oxyPlotView.FontStyle = font.Italic ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
            // Windows Forms sizes are in points, while WPF FontSize is in units of 1/96 inch, so
            // the size is scaled by 96/72. For example, 12 pt becomes 16.
            oxyPlotView.FontSize = (font.SizeInPoints * 96f / 72f);
        }
        #endregion Internal methods

        private delegate void UpdateDelegate(IDataServerTag tag);
        private delegate void UpdateVisualDelegate();

        /// <summary>
        /// The command handlers call the view model without a null check, so they rely on the
        /// DataContext being an ImsViewModel.
        /// </summary>
        private void ResetMinMax_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.ResetMinMax();
        }

        private void VelocityXYZ_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.ToggleVelocityEnabled();
        }
        private void ReorientSpeed_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.ToggleReorientSpeedEnabled();
        }
        # region UserControl
        public UserControl UserControl
        {
            get
            {
                return this;
            }
        }
        #endregion UserControl
        #region ViewBox
        public Viewbox ViewBox
        {
            get
            {
                // The viewBox element created by InitializeComponent.
                return viewBox;
            }
        }
        #endregion ViewBox
        #region Label
        /// <summary>
        /// The label which will be painted with the symbol.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// The location to place the label
        /// </summary>
        public PAPControlBase.LabelLocation LabelLocation
        {
            get { return _labelLocation; }
            set { _labelLocation = value; }
        }

        #endregion Label

        /// <summary>
        /// Reports 200 by 200 for every display mode and does not use its argument.
        /// </summary>
        public System.Drawing.Size GetDesiredSize(PAPControlBase.Display displayMode)
        {
            return new System.Drawing.Size(200, 200);
        }
        #region IDisposable Members

        public void Dispose()
        {
            // Disposing the symbol disposes whichever view model is current at that moment.
            ViewModel.Dispose();
        }
        #endregion
    }
}
