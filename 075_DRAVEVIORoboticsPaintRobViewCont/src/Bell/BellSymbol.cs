using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.Bell
{
    /// <summary>
    /// Interaction logic for BellSymbol.xaml
    /// </summary>
    // Implementation of bell
    public partial class BellSymbol : UserControl, IPAPControl
    {
        private PAPControlBase.LabelLocation _labelLocation;
        private IDataSource _dataSource;
        private string _statusSignalName;

        /// <summary>
        /// Used to update the state on the UI thread
        /// </summary>
        /// <param name="tag"></param>
        private delegate void UpdateDelegate(IDataServerTag tag);

        /// <summary>
        /// Used to update the label on the UI thread
        /// </summary>
        private delegate void UpdateVisualDelegate();

        /// <summary>
        /// Constructor for Bell Symbol
        /// </summary>
        public BellSymbol()
        {
            InitializeComponent();
        }

        #region Boolean Signal status

        /// <summary>
        /// Setup the Boolean signal for status reading
        /// </summary>
        /// <param name="dataSource">IDataSource containing the Boolean Signal</param>
        /// <param name="statusSignalName">Name of BooleanSignal</param>
        internal void SetupSignal(IDataSource dataSource, string statusSignalName)
        {
            //Remove old event handler
            RemoveSignals();
            _dataSource = dataSource;
            _statusSignalName = statusSignalName;

            //Add new event handler
            if (_dataSource != null)
            {
                // A null data source leaves the control unsubscribed; the bell then keeps its
                // current colour.
                _dataSource.OnDataUpdate += _dataSource_OnDataUpdate;
            }
        }

        /// <summary>
        /// Removes the data update event handler
        /// </summary>
        private void RemoveSignals()
        {
            if (_dataSource != null)
            {
                _dataSource.OnDataUpdate -= _dataSource_OnDataUpdate;
                // Cleared so a repeated RemoveSignals or Dispose does nothing.
                _dataSource = null;
            }
        }

        /// <summary>
        /// Handles data updates from the data source
        /// </summary>
        /// <param name="sender">IDataSource</param>
        /// <param name="newValue">Signal(s)</param>
        private void _dataSource_OnDataUpdate(IDataSource sender, IDataServerTag[] newValue)
        {
            // Matching is by exact name: a tag is taken only when its name equals the tag part of
            // _statusSignalName (before '@', the server the data server group adds). Only the
            // first match in this update is used.
            var status =
                newValue.Where(x => _statusSignalName != null && x.Name == _statusSignalName.Split('@')[0]).
                    FirstOrDefault();
            // Updates with no matching tag, or with a null value, are ignored, so the bell keeps
            // its last colour (initially the Gray fill from the XAML) rather than turning to
            // unknown.
            if (status != null && status.Value != null)
            {
                UpdateState(status);
            }
        }

        /// <summary>
        /// Updates bell color according to the status signals value
        /// </summary>
        /// <param name="tag">Status signal of IDataServerTag type</param>
        private void UpdateState(IDataServerTag tag)
        {
            // Data updates can arrive on a non-UI thread; the call is re-queued on the canvas
            // dispatcher and this invocation returns, so the colour is only ever set on the UI
            // thread.
            if (!canvas.Dispatcher.CheckAccess())
            {
                canvas.Dispatcher.BeginInvoke(new UpdateDelegate(UpdateState), new object[] { tag });
                return;
            }

            if (tag != null)
            {
                try
                {
                    bool status = false;
                    // A true value gives the OK colour; any other readable value gives the error
                    // colour.
                    status = tag.CompareValue(true);
                    SetBellState(status);
                }
                catch (System.FormatException ex)
                {
                    SetStateUnknown();
                    DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogWarningMessage(
                        "Bell Process Symbol", 
                        "Failed to update state, FormatException: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Sets color for unknown state
        /// </summary>
        private void SetStateUnknown()
        {
            bellBodyBorder.Fill = PAPControlBase.STATECOLOR_UNKNOWN;
        }

        /// <summary>
        /// Sets color for state
        /// </summary>
        /// <param name="state">State for bell</param>
        private void SetBellState(bool state)
        {
            if (state)
            {
                bellBodyBorder.Fill = PAPControlBase.STATECOLOR_OK;
            }
            else
            {
                bellBodyBorder.Fill = PAPControlBase.STATECOLOR_ERROR;
            }
        }
        #endregion

        /// <summary>
        /// Sets font for label
        /// </summary>
        /// <param name="font">Font for label</param>
        internal void SetFont(System.Drawing.Font font)
        {
            ChangeEachFontProperty(label, font);
        }

        /// <summary>
        /// Changes each property manually since FontFamily, FontStyle and FontWeight are immutable
        /// </summary>
        /// <param name="textBlock">TextBlock for label</param>
        /// <param name="font">Font for label</param>
        private void ChangeEachFontProperty(TextBlock textBlock, System.Drawing.Font font)
        {
            // System.Drawing.Font (Windows Forms) is mapped to the WPF text properties by name,
            // bold and italic flags. Underline and strikeout are not carried over, and Size is
            // taken as is, in the font's own unit, as WPF device-independent units.
            textBlock.FontFamily = new FontFamily(font.Name);
            textBlock.FontWeight = font.Bold ? FontWeights.Bold : FontWeights.Regular;
            textBlock.FontStyle = font.Italic ? FontStyles.Italic : FontStyles.Normal;
            textBlock.FontSize = font.Size;
        }

        #region IPAPControl Members

        /// <summary>
        /// Sets labels position
        /// </summary>
        private void SetLabelLocationAndVisibility()
        {
            // Label and LabelLocation setters can be called off the UI thread; the layout update
            // is re-queued on the label's dispatcher.
            if (!label.Dispatcher.CheckAccess())
            {
                label.Dispatcher.BeginInvoke(new UpdateVisualDelegate(SetLabelLocationAndVisibility), new object[0]);
                return;
            }

            // An empty or null caption hides the label whatever location is chosen.
            if (string.IsNullOrEmpty(label.Text))
            {
                label.Visibility = Visibility.Collapsed;
            }
            else
            {
                label.Visibility = Visibility.Visible;
                // Row 0 and row 2 are the Auto rows above and below the canvas in row 1. A
                // location value not listed here leaves the row and visibility unchanged from the
                // Visible set above.
                switch (_labelLocation)
                {
                    case PAPControlBase.LabelLocation.Top:
                        label.SetValue(Grid.RowProperty, 0);
                        break;
                    case PAPControlBase.LabelLocation.Bottom:
                        label.SetValue(Grid.RowProperty, 2);
                        break;
                    case PAPControlBase.LabelLocation.None:
                        label.Visibility = Visibility.Collapsed;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets user control
        /// </summary>
        public System.Windows.Controls.UserControl UserControl
        {
            get { return this; }
        }

        public Viewbox ViewBox
        {
            get { return viewBox; }
        }

        /// <summary>
        /// Gets / Sets Label
        /// </summary>
        public string Label
        {
            get { return label.Text; }
            set
            {
                label.Text = value;
                SetLabelLocationAndVisibility();
            }
        }

        /// <summary>
        /// Gets / Sets Label Location
        /// </summary>
        public PAPControlBase.LabelLocation LabelLocation
        {
            get { return _labelLocation; ; }
            set
            {
                _labelLocation = value;
                SetLabelLocationAndVisibility();
            }
        }

        /// <summary>
        /// Gets the desired size
        /// </summary>
        /// <param name="displayMode">Display mode</param>
        /// <returns>Size</returns>
        public System.Drawing.Size GetDesiredSize(PAPControlBase.Display displayMode)
        {
            // Matches the 45 by 25 canvas; the same size is returned for every display mode, and
            // the label row is not included.
            return new System.Drawing.Size(45, 25);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Only detaches the data source handler; dispatcher calls already queued may still run
            // afterwards.
            RemoveSignals();
        }

        #endregion
    }
}
