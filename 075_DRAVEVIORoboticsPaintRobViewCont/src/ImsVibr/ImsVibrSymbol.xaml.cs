using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System.Drawing;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using OxyPlot.Wpf;
using OxyPlot.Axes;
using OxyPlot.Series;


namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.ImsVibr
{
    /// <summary>
    /// Interaction logic for ImsVibrSymbol.xaml
    /// </summary>
    public partial class ImsVibrSymbol : UserControl, IPAPControl
    {
        ImsVibrViewModel _viewModel;

        private PAPControlBase.LabelLocation _labelLocation;
        

        /// <summary>
        /// Initializes a new instance of the <see cref="ImsVibrSymbol"/> class.
        /// </summary>
        public ImsVibrSymbol()
        {
            InitializeComponent();
            // Setting DataContext raises OnPropertyChanged, which assigns ViewModel before the
            // constructor returns.
            DataContext = new ImsVibrViewModel();
        }

        /// <summary>
        /// The ViewModel
        /// </summary>
        public ImsVibrViewModel ViewModel
        {
            get { return _viewModel; }
            private set { _viewModel = (ImsVibrViewModel)value; }
        }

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
                // The as cast leaves ViewModel null if the DataContext is not an ImsVibrViewModel.
                ViewModel = e.NewValue as ImsVibrViewModel;
            }
        }

        /// <summary>
        /// Does nothing, so font settings have no effect on this plot.
        /// </summary>
        internal void SetFont(System.Drawing.Font font)
        {
        }

        private delegate void UpdateDelegate(IDataServerTag tag);
        private delegate void UpdateVisualDelegate();

        #region UserControl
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
                // Returns a new, empty Viewbox on every call, not the viewBox declared in the
                // XAML, so changes made through this property never reach the displayed plot.
                return new Viewbox();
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

        public System.Drawing.Size GetDesiredSize(PAPControlBase.Display displayMode) 
        { 
            return new System.Drawing.Size(200, 200); 
        }

        private void Clear_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Clear is the only context-menu command on this chart, and it goes to the view model.
            ViewModel.Clear();
        }
        #region IDisposable Members

        public void Dispose()
        {
            // Fails if ViewModel is null after a DataContext change.
            ViewModel.Dispose();
        }

        #endregion
    }
}
