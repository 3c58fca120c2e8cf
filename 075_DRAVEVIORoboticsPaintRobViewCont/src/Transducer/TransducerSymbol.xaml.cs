namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.Transducer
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

    /// <summary>
    /// Transducer process symbol: a box split by a diagonal with the input quantity's letter above
    /// it and the output quantity's letter below (e.g. I/P), its fill showing the status signal, and
    /// the input and output values shown beside it where chosen.
    /// </summary>
    public partial class TransducerSymbol : UserControl, IPAPControl
    {
        public enum TransducerType
        {
            Square,
            Round
        }

        private delegate void UpdateDelegate(IDataServerTag tag);
        private delegate void SetTextVisibilityDelegate();

        private IDataSource _dataSource;
        private string _statusSignalName;
        private string _inputSignalName;
        private string _outputSignalName;
        private PAPControlBase.LabelLocation _labelLocation = PAPControlBase.LabelLocation.Top;
        private PAPControlBase.ValueLocationExtended _inputValueLocation;
        private PAPControlBase.ValueLocationExtended _outputValueLocation;
        private TransducerType _type;
        private int _valueDecimals = 3;

        #region Constructor
        public TransducerSymbol()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Letter of the input quantity, drawn above the diagonal.
        /// </summary>
        public string Input
        {
            get { return this.inputChar.Text; }
            set { this.inputChar.Text = value; }
        }

        /// <summary>
        /// Letter of the output quantity, drawn below the diagonal.
        /// </summary>
        public string Output
        {
            get { return this.outputChar.Text; }
            set { this.outputChar.Text = value; }
        }

        /// <summary>
        /// Number of displayed decimals
        /// </summary>
        public int ValueDecimals
        {
            get { return this._valueDecimals; }
            set { this._valueDecimals = value; }
        }

        public PAPControlBase.ValueLocationExtended InputValueLocation
        {
            get { return this._inputValueLocation; }
            set
            {
                this._inputValueLocation = value;
                this.SetValueFieldLocationAndVisibility();
            }
        }

        public PAPControlBase.ValueLocationExtended OutputValueLocation
        {
            get { return this._outputValueLocation; }
            set
            {
                this._outputValueLocation = value;
                this.SetValueFieldLocationAndVisibility();
            }
        }

        public TransducerType Type
        {
            get { return this._type; }
            set
            {
                this._type = value;
                this.rectangle.Visibility = value == TransducerType.Square ? Visibility.Visible : Visibility.Hidden;
                this.ellipse.Visibility = value == TransducerType.Round ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public void SetupSignal(IDataSource dataSource, string statusSignalName, string inputSignalName, string outputSignalName)
        {
            // Detaches from any earlier data source first, so calling setup again does not leave a
            // second handler subscribed.
            this.RemoveSignals();

            this._dataSource = dataSource;
            this._statusSignalName = statusSignalName;
            this._inputSignalName = inputSignalName;
            this._outputSignalName = outputSignalName;

            this.SetValueFieldLocationAndVisibility();

            if (this._dataSource != null)
            {
                this._dataSource.OnDataUpdate += new DataUpdateEventHandler(_dataSource_OnDataUpdate);
            }
        }

        private void RemoveSignals()
        {
            if (this._dataSource != null)
            {
                this._dataSource.OnDataUpdate -= new DataUpdateEventHandler(_dataSource_OnDataUpdate);
                this._dataSource = null;
            }
        }

        private void SetValueFieldLocationAndVisibility()
        {
            if (!this.inputValue.Dispatcher.CheckAccess())
            {
                this.inputValue.Dispatcher.BeginInvoke(new SetTextVisibilityDelegate(this.SetValueFieldLocationAndVisibility));
            }
            else
            {
                PlaceValueField(this.inputValue, this._inputValueLocation);
                PlaceValueField(this.outputValue, this._outputValueLocation);
            }
        }

        private static void PlaceValueField(TextBlock field, PAPControlBase.ValueLocationExtended location)
        {
            switch (location)
            {
                case PAPControlBase.ValueLocationExtended.Top:
                    field.Visibility = Visibility.Visible;
                    field.SetValue(Grid.RowProperty, 0);
                    field.SetValue(Grid.ColumnProperty, 1);
                    break;

                case PAPControlBase.ValueLocationExtended.Bottom:
                    field.Visibility = Visibility.Visible;
                    field.SetValue(Grid.RowProperty, 2);
                    field.SetValue(Grid.ColumnProperty, 1);
                    break;

                case PAPControlBase.ValueLocationExtended.Left:
                    field.Visibility = Visibility.Visible;
                    field.SetValue(Grid.RowProperty, 1);
                    field.SetValue(Grid.ColumnProperty, 0);
                    break;

                case PAPControlBase.ValueLocationExtended.Right:
                    field.Visibility = Visibility.Visible;
                    field.SetValue(Grid.RowProperty, 1);
                    field.SetValue(Grid.ColumnProperty, 2);
                    break;

                case PAPControlBase.ValueLocationExtended.None:
                    field.Visibility = Visibility.Hidden;
                    break;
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
        private void _dataSource_OnDataUpdate(IDataSource sender, IDataServerTag[] newValue)
        {
            IDataServerTag signalStateTag = FindTag(newValue, this._statusSignalName);
            if (signalStateTag != null && signalStateTag.Value != null)
            {
                this.UpdateState(signalStateTag);
            }

            if (this._inputValueLocation != PAPControlBase.ValueLocationExtended.None)
            {
                IDataServerTag tag = FindTag(newValue, this._inputSignalName);
                if (tag != null && tag.Value != null)
                {
                    this.UpdateInputValue(tag);
                }
            }

            if (this._outputValueLocation != PAPControlBase.ValueLocationExtended.None)
            {
                IDataServerTag tag = FindTag(newValue, this._outputSignalName);
                if (tag != null && tag.Value != null)
                {
                    this.UpdateOutputValue(tag);
                }
            }
        }

        private static IDataServerTag FindTag(IDataServerTag[] tags, string signalName)
        {
            if (String.IsNullOrEmpty(signalName))
            {
                return null;
            }
            return tags.Where(x => x.Name == signalName.Split('@')[0]).FirstOrDefault();
        }

        private void UpdateState(IDataServerTag tag)
        {
            if (!this.canvas.Dispatcher.CheckAccess())
            {
                this.canvas.Dispatcher.BeginInvoke(new UpdateDelegate(this.UpdateState), new Object[] { tag });
                return;
            }

            try
            {
                Brush fill = tag.CompareValue(true) ? PAPControlBase.STATECOLOR_OK : PAPControlBase.STATECOLOR_ERROR;
                this.rectangle.Fill = fill;
                this.ellipse.Fill = fill;
            }
            catch (FormatException exception)
            {
                this.rectangle.Fill = PAPControlBase.STATECOLOR_UNKNOWN;
                this.ellipse.Fill = PAPControlBase.STATECOLOR_UNKNOWN;

                Internal.LogWarningMessage("Transducer Process Symbol",
                    "Failed to update state, FormatException: " + exception.Message);
            }
        }

        private void UpdateInputValue(IDataServerTag tag)
        {
            if (!this.inputValue.Dispatcher.CheckAccess())
            {
                this.inputValue.Dispatcher.BeginInvoke(new UpdateDelegate(this.UpdateInputValue), new Object[] { tag });
                return;
            }
            this.inputValue.Text = tag.ValueToString("N" + this._valueDecimals);
        }

        private void UpdateOutputValue(IDataServerTag tag)
        {
            if (!this.outputValue.Dispatcher.CheckAccess())
            {
                this.outputValue.Dispatcher.BeginInvoke(new UpdateDelegate(this.UpdateOutputValue), new Object[] { tag });
                return;
            }
            this.outputValue.Text = tag.ValueToString("N" + this._valueDecimals);
        }

        internal void SetFont(System.Drawing.Font font)
        {
            ChangeEachFontProperty(this.label, font);
            ChangeEachFontProperty(this.inputValue, font);
            ChangeEachFontProperty(this.outputValue, font);
        }

        private void ChangeEachFontProperty(TextBlock textBlock, System.Drawing.Font font)
        {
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
            return new System.Drawing.Size(40, 40);
        }

        public void Dispose()
        {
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
