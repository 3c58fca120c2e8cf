/*
 * Shows a mixer's status as the background colour of a WPF canvas, with an optional text label
 * above or below it. SetupSignal subscribes to a data source's update event, dropping any earlier
 * subscription first. Each update picks the tag whose name matches the configured status signal
 * and passes it to UpdateState. UpdateState moves the work onto the canvas's dispatcher thread,
 * then sets the OK, ERROR or UNKNOWN colour. The Label and LabelLocation setters both re-run the
 * label layout, and Dispose detaches the event handler.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.Mixer
{
    public partial class MixerSymbol : IPAPControl
    {
        // Delegate used to update the canvas background through a dispatcher
        private delegate void UpdateDelegate(IDataServerTag tag);
        // Delegate used to update the symbols label
        private delegate void UpdateVisualDelegate();

        /// <summary>
        /// Holds the one source whose OnDataUpdate event is currently subscribed; null means
        /// nothing is subscribed, which RemoveSignals relies on.
        /// </summary>
        private IDataSource _dataSource;
        /// <summary>
        /// May carry an '@' server part; only the text before the first '@' is compared, so
        /// "Mix1@Srv" matches a tag named "Mix1".
        /// </summary>
        private string _statusSignalName;
        private PAPControlBase.LabelLocation _labelLocation;

        public MixerSymbol()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Calling this again replaces the earlier subscription, so the handler is never attached
        /// twice. A null source stores the name but leaves the symbol unsubscribed.
        /// </summary>
        internal void SetupSignal(IDataSource dataSource, string statusSignalName)
        {
            // First safely remove any old signals
            RemoveSignals();
            _dataSource = dataSource;
            _statusSignalName = statusSignalName;
            // Setup new signal
            if (_dataSource != null)
            {
                _dataSource.OnDataUpdate += _dataSource_OnDataUpdate;
            }
        }

        private void RemoveSignals()
        {
            if (_dataSource != null)
            {
                _dataSource.OnDataUpdate -= _dataSource_OnDataUpdate;
                // Clearing the field makes a second call, such as Dispose after SetupSignal, do
                // nothing.
                _dataSource = null;
            }
        }

        /// <summary>
        /// A tag matches when its name equals the configured signal name without its '@' server
        /// part, and the first such tag in the array wins. Tags with a null value are
        /// ignored, so the colour stays as it was.
        /// </summary>
        private void _dataSource_OnDataUpdate(IDataSource sender, IDataServerTag[] newValue)
        {
            // Find the status signal
            IDataServerTag tag = newValue.Where(x => _statusSignalName != null && x.Name == _statusSignalName.Split('@')[0]).FirstOrDefault();
            // Update the symbol
            if (tag != null && tag.Value != null)
            {
                UpdateState(tag);
            }
        }

        /// <summary>
        /// Updates the canvas background, might be running from another thread so use the dispatcher
        /// </summary>
        private void UpdateState(IDataServerTag tag)
        {
            // BeginInvoke queues the call and returns at once, so the colour changes later. The
            // queued call passes this check because it runs on the dispatcher thread.
            if (!canvas.Dispatcher.CheckAccess())
            {
                // Run in the correct thread
                canvas.Dispatcher.BeginInvoke(new UpdateDelegate(UpdateState), tag);
                return;
            }

            if (tag == null)
            {
                return;
            }

            try
            {
                bool state = false;

                // A true comparison gives the OK colour and false gives ERROR. If it throws a
                // FormatException, the colour becomes UNKNOWN and a warning is logged.
                state = tag.CompareValue(true);

                SetMixerState(state);
            }
            catch (FormatException e)
            {
                SetStateUnknown();
                Logger.Internal.LogWarningMessage("Mixer Process Symbol", "Failed to update state, FormatException: " + e.Message);
            }
        }

        private void SetStateUnknown()
        {
            canvas.Background = PAPControlBase.STATECOLOR_UNKNOWN;
        }

        private void SetMixerState(bool state)
        {
            if (state)
            {
                canvas.Background = PAPControlBase.STATECOLOR_OK;
            }
            else
            {
                canvas.Background = PAPControlBase.STATECOLOR_ERROR;
            }
        }

        internal void SetFont(Font font)
        {
            ChangeEachFontProperty(label, font);
        }

        private void ChangeEachFontProperty(TextBlock textBlock, Font font)
        {
            // Only the name, bold, italic and size are carried over from the drawing font. Other
            // styling such as underline is not applied.
            textBlock.FontFamily = new System.Windows.Media.FontFamily(font.Name);
            textBlock.FontWeight = font.Bold ? FontWeights.Bold : FontWeights.Regular;
            textBlock.FontStyle = font.Italic ? FontStyles.Italic : FontStyles.Normal;
            textBlock.FontSize = font.Size;
        }

        private void SetLabelLocationAndVisibility()
        {
            // The Label and LabelLocation setters may be called from any thread, so the work is
            // marshalled the same way as UpdateState.
            if (!label.Dispatcher.CheckAccess())
            {
                label.Dispatcher.BeginInvoke(new UpdateVisualDelegate(SetLabelLocationAndVisibility));
                return;
            }

            // Empty text hides the label whatever the chosen location.
            if (string.IsNullOrEmpty(label.Text))
            {
                label.Visibility = Visibility.Collapsed;
                return;
            }

            label.Visibility = Visibility.Visible;

            // Rows 0 and 2 of the grid place the label above or below. A location value not listed
            // here keeps the label visible in its current row.
            switch (_labelLocation)
            {
                case PAPControlBase.LabelLocation.Bottom:
                    label.SetValue(Grid.RowProperty, 2);
                    break;
                case PAPControlBase.LabelLocation.Top:
                    label.SetValue(Grid.RowProperty, 0);
                    break;
                case PAPControlBase.LabelLocation.None:
                    label.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        public System.Windows.Controls.UserControl UserControl
        {
            get { return this; }
        }

        public Viewbox ViewBox
        {
            get { return viewBox; }
        }

        public string Label
        {
            get { return label.Text; }
            set
            {
                label.Text = value;
                SetLabelLocationAndVisibility();
            }
        }

        public PAPControlBase.LabelLocation LabelLocation
        {
            get { return _labelLocation; }
            set
            {
                _labelLocation = value;
                SetLabelLocationAndVisibility();
            }
        }

        public System.Drawing.Size GetDesiredSize(PAPControlBase.Display displayMode)
        {
            // The same 75 by 20 size is returned for every display mode.
            return new System.Drawing.Size(75, 20);
        }

        public void Dispose()
        {
            // Only detaches the event handler. Colour updates already queued on the dispatcher can
            // still run afterwards.
            RemoveSignals();
        }
    }
}
