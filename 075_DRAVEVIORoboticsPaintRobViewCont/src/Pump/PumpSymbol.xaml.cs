/*
 * A WPF symbol that shows a pump's state as the fill colour of an ellipse, a numeric value in a
 * text field and an optional label. SetupSignal subscribes to a data source's update event. Each
 * batch of tags is searched for the status and value signal names, and matches are passed on to
 * the UI dispatcher before the colour or text changes. The label and value field are placed in
 * grid row 0 or 2, or hidden, by their location settings. The placement methods re-post themselves
 * to the dispatcher when called from another thread. Dispose drops the event subscription.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.Pump
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;


    public partial class PumpSymbol : UserControl, IPAPControl
    {
        /// <summary>
        /// Used with Dispatcher.BeginInvoke to re-enter UpdateState/UpdateValue or the placement
        /// methods on the UI thread.
        /// </summary>
        private delegate void UpdateDelegate(IDataServerTag tag);
        private delegate void SetTextVisibilityDelegate();

        private IDataSource _dataSource;
        private string _statusSignalName;
        private string _valueSignalName;
        private PAPControlBase.LabelLocation _labelLocation = PAPControlBase.LabelLocation.Top;
        /// <summary>
        /// Has no initializer, so it holds the enum's default value until ValueLocation is set.
        /// </summary>
        private PAPControlBase.LabelLocation _valueFieldLocation;
        /// <summary>
        /// Appended to "N" to build the format string given to ValueToString, so 3 yields "N3".
        /// </summary>
        private int _valueDecimals = 3;

        #region Constructor
        public PumpSymbol()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Number of displayed decimals
        /// </summary>
        public int ValueDecimals
        {
            get { return this._valueDecimals; }
            set { this._valueDecimals = value; }
        }

        internal PAPControlBase.LabelLocation ValueLocation
        {
            get { return this._valueFieldLocation; }
            set
            {
                this._valueFieldLocation = value;
                // Placement is reapplied at once, so a designer change shows without waiting for
                // data.
                this.SetValueFieldLocationAndVisibility();
            }
        }

        public void SetupSignal(IDataSource dataSource, string signalName, string valueSignalName)
        {
            // Detaching first means calling SetupSignal again does not leave the handler on an
            // earlier source, where it would keep receiving updates.
            this.RemoveSignals();

            this._dataSource = dataSource;
            this._statusSignalName = signalName;
            this._valueSignalName = valueSignalName;
            
            this.SetValueFieldLocationAndVisibility();

            // With a null source the signal names are still stored, but no updates arrive and the
            // symbol keeps its current look.
            if (this._dataSource != null)
            {
                // Connect event handler.
                this._dataSource.OnDataUpdate += new DataUpdateEventHandler(_dataSource_OnDataUpdate);
            }
        }

        private void RemoveSignals()
        {
            if (this._dataSource != null)
            {
                // A fresh delegate instance still unsubscribes, because delegate equality compares
                // target and method, not identity.
                this._dataSource.OnDataUpdate -= new DataUpdateEventHandler(_dataSource_OnDataUpdate);

                // Release DataSource
                this._dataSource = null;
            }
        }

        private void SetValueFieldLocationAndVisibility()
        {
            // Off the UI thread the call is queued asynchronously and returns; the placement then
            // runs later on the dispatcher thread.
            if (!this.valueField.Dispatcher.CheckAccess())
            {
                this.valueField.Dispatcher.BeginInvoke(new SetTextVisibilityDelegate(this.SetValueFieldLocationAndVisibility));
            }
            else
            {
                // Top maps to row 0 and Bottom to row 2. None sets Hidden, which keeps the field's
                // layout space, unlike Collapsed, and leaves its row unchanged.
                switch (this.ValueLocation)
                {
                    case PAPControlBase.LabelLocation.Top:
                        this.valueField.Visibility = Visibility.Visible;
                        this.valueField.SetValue(Grid.RowProperty, 0);
                        break;

                    case PAPControlBase.LabelLocation.Bottom:
                        this.valueField.Visibility = Visibility.Visible;
                        this.valueField.SetValue(Grid.RowProperty, 2);
                        break;

                    case PAPControlBase.LabelLocation.None:
                        this.valueField.Visibility = Visibility.Hidden;
                        break;
                }
            }
        }

        private void SetLabelLocationAndVisibility()
        {
            if (!this.label.Dispatcher.CheckAccess())
            {
                this.label.Dispatcher.BeginInvoke(new SetTextVisibilityDelegate(this.SetLabelLocationAndVisibility));
            }
            else
            {
                // Null or empty text hides the label whatever its location, so an unnamed pump
                // shows no blank caption.
                if (String.IsNullOrEmpty(this.label.Text))
                {
                    this.label.Visibility = Visibility.Hidden;
                }
                else
                {
                    switch (this._labelLocation)
                    {
                        case PAPControlBase.LabelLocation.Top:
                            this.label.Visibility = Visibility.Visible;
                            this.label.SetValue(Grid.RowProperty, 0);
                            break;

                        case PAPControlBase.LabelLocation.Bottom:
                            this.label.Visibility = Visibility.Visible;
                            this.label.SetValue(Grid.RowProperty, 2);
                            break;

                        case PAPControlBase.LabelLocation.None:
                            this.label.Visibility = Visibility.Hidden;
                            break;
                    }
                }
            }
        }
        #endregion

        #region Private help methods
        /// <summary>
        /// Only the part of a signal name before the first '@' is compared with tag names, so
        /// "PumpRun@Robot1" matches a tag named "PumpRun"; the first match wins.
        /// </summary>
        private void _dataSource_OnDataUpdate(IDataSource sender, IDataServerTag[] newValue)
        {
            // Update state
            IDataServerTag signalStateTag = this._statusSignalName == null ? null : newValue.Where(x => x.Name == this._statusSignalName.Split('@')[0]).FirstOrDefault();

            // A missing tag or a null value leaves the ellipse at its last colour, since batches
            // need not carry every signal.
            if (signalStateTag != null && signalStateTag.Value != null)
            {
                this.UpdateState(signalStateTag);
            }

            // Update Value
            if (this._valueFieldLocation != PAPControlBase.LabelLocation.None)
            {
                // Same name rule as for the state tag; tags are only looked up while the
                // value field is shown, so a hidden field keeps its last text.
                IDataServerTag signalValTag = this._valueSignalName == null ? null : newValue.Where(x => x.Name == this._valueSignalName.Split('@')[0]).FirstOrDefault();

                if (signalValTag != null && signalValTag.Value != null)
                {
                    this.UpdateValue(signalValTag);
                }
            }
        }

        private void UpdateState(IDataServerTag tag)
        {
            // The tag is passed as the BeginInvoke argument, so the queued call receives the same
            // instance.
            if (!this.canvas.Dispatcher.CheckAccess())
            {
                this.canvas.Dispatcher.BeginInvoke(new UpdateDelegate(this.UpdateState), new Object[] { tag });
                return;
            }

            // Checked after dispatching, so a null tag is dropped on the UI thread without
            // touching the ellipse.
            if (tag == null)
            {
                return;
            }

            try
            {
                // CompareValue(true) picks the colour: true shows STATECOLOR_OK and false
                // STATECOLOR_ERROR. A FormatException shows the unknown colour and logs a warning;
                // other exceptions are not caught here.
                bool isActive = false;

                // Check that it has the correct value.
                isActive = tag.CompareValue(true);

                this.SetPumpState(isActive);
            }
            catch (FormatException exception)
            {
                this.SetStateUnknown();

                Internal.LogWarningMessage("Pump Process Symbol",
                    "Failed to update state, FormatException: " + exception.Message);
            }
        }
        
        private void SetStateUnknown()
        {
            this.ellipse.Fill = PAPControlBase.STATECOLOR_UNKNOWN;
        }

        private void UpdateValue(IDataServerTag tag)
        {
            if (!this.valueField.Dispatcher.CheckAccess())
            {
                this.valueField.Dispatcher.BeginInvoke(new UpdateDelegate(this.UpdateValue), new Object[] { tag });
                return;
            }

            // With the default of 3 decimals the format string is "N3".
            this.valueField.Text = tag.ValueToString("N" + this._valueDecimals);
        }

        private void SetPumpState(bool state)
        {
            if (state)
            {
                ellipse.Fill = PAPControlBase.STATECOLOR_OK;
            }
            else
            {
                ellipse.Fill = PAPControlBase.STATECOLOR_ERROR;
            }
        }

        internal void SetFont(System.Drawing.Font font)
        {
            // Both text blocks get the same font, so the label and value always match.
            ChangeEachFontProperty(this.label, font);
            ChangeEachFontProperty(this.valueField, font);
        }

        private void ChangeEachFontProperty(TextBlock textBlock, System.Drawing.Font font)
        {
            // Only the name, bold, italic and size carry over; the size number is copied
            // unchanged, so a Font of size 9 gives FontSize 9.
            textBlock.FontFamily = new FontFamily(font.Name);
            textBlock.FontWeight = font.Bold ? FontWeights.Bold : FontWeights.Regular;
            textBlock.FontStyle = font.Italic ? FontStyles.Italic : FontStyles.Normal;
            textBlock.FontSize = font.Size;
        }
        #endregion

        #region IPAPControl Members
        public UserControl UserControl
        {
            get { return this; }
        }

        public System.Drawing.Size GetDesiredSize(PAPControlBase.Display displayMode)
        {
            // Returns 45×45 for every display mode, the same size the hosting Pump gives its
            // element host.
            return new System.Drawing.Size(45, 45);
        }

        public void Dispose()
        {
            // Only the data-source subscription is released; the visual elements are left to their
            // owner.
            this.RemoveSignals();
        }

        public Viewbox ViewBox
        {
            get { return this.viewBox; }
        }

        public string Label
        {
            get { return this.label.Text; }
            set
            {
                this.label.Text = value;
                this.SetLabelLocationAndVisibility();
            }
        }

        /// <summary>
        /// Explicit interface implementation, so the label location can only be set through an
        /// IPAPControl reference; setting it re-runs label placement.
        /// </summary>
        PAPControlBase.LabelLocation IPAPControl.LabelLocation
        {
            get { return this._labelLocation; }
            set
            {
                this._labelLocation = value;
                this.SetLabelLocationAndVisibility();
            }
        }
        #endregion
    }
}
