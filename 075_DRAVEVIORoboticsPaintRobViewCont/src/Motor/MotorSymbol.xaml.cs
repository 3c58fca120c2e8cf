#region Using Directives

using System;
using System.Linq;
using System.Windows.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System.Windows;

#endregion

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.Motor
{
    /// <summary>
    /// Implements interface IPAPControl
    /// Uses Enum Display from PAPControlBase
    /// Runs in a ElementHost
    /// </summary>
    public partial class MotorSymbol : UserControl, IPAPControl
    {
        private IDataSource _dataSource;
        private string _statusSignalName;
        private string _valueSignalName;
        /// <summary>
        /// The caption starts in the Left position (top row), while the value position starts at
        /// the enum default.
        /// </summary>
        private PAPControlBase.LabelLocation _labelLocation = PAPControlBase.LabelLocation.Left;
        private PAPControlBase.LabelLocation _valueFieldLocation;
        /// <summary>
        /// Number of decimals in the "N" format string; with 3, a value of 1234.5 is shown as
        /// "1,234.500".
        /// </summary>
        private int _valueDecimals = 3;

        /// <summary>
        /// Initializes a new instance of the Motorsymbol class
        /// </summary>
        public MotorSymbol()
        {
            //Initiate Window
            this.InitializeComponent();
        }

        public int ValueDecimals
        {
            get { return this._valueDecimals; }
            set { this._valueDecimals = value; }
        }

        #region Signalhandling
        /// <summary>
        /// Sets the current DataSource and Signal.
        /// Will remove any eventual old DataSource and Signal.
        /// </summary>
        /// <param name="dataSource">The DataSource to connect to</param>
        /// <param name="signalName">The name of the signal</param>
        /// <param name="valueSignalName">The name of the value signal</param>
        public void SetupSignal(IDataSource dataSource, string signalName, string valueSignalName)
        {
            //Remove the old signals
            RemoveSignals();

            //Store the Datasource
            this._dataSource = dataSource;

            //Store the States
            this._statusSignalName = signalName;

            //Store the value
            this._valueSignalName = valueSignalName;

            //Set the initial signals visibility
            SetValueFieldLocationAndVisibility();

            //Register OnDataUpdate event
            if (_dataSource != null) _dataSource.OnDataUpdate += _dataSource_OnDataUpdate;
        }
        #endregion Signalhandling

        #region Private methods
        /// <summary>
        /// Removes the current signal from the datasource and sets it to null.
        /// </summary>
        private void RemoveSignals()
        {
            // Unsubscribing before the source is replaced stops an old source from still calling
            // this symbol after it has been reconnected.
            if (_dataSource != null)
            {
                _dataSource.OnDataUpdate -= _dataSource_OnDataUpdate;
                _dataSource = null;
            }
        }
      
		delegate void SetTextVisibilityDelegate();

        private void SetValueFieldLocationAndVisibility()
        {
            // Data updates can arrive off the UI thread, so the work is queued to the dispatcher
            // and the method returns; it then runs again on the UI thread.
            if (!valueField.Dispatcher.CheckAccess())
            {
                valueField.Dispatcher.BeginInvoke(new SetTextVisibilityDelegate(SetValueFieldLocationAndVisibility), new object[0]);
                return;
            }
            // Left puts the value in the top row and Right in the bottom row, so it can share a
            // row with the caption when both use the same location.
            switch (ValueLocation)
            {
                case PAPControlBase.LabelLocation.Left:
                    valueField.Visibility = Visibility.Visible;
                    valueField.SetValue(Grid.RowProperty, 0);
                    break;

                case PAPControlBase.LabelLocation.Right:
                    valueField.Visibility = Visibility.Visible;
                    valueField.SetValue(Grid.RowProperty, 2);
                    break;

                case PAPControlBase.LabelLocation.None:
                    valueField.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        private void SetLabelLocationAndVisibility()
        {
            if (!label.Dispatcher.CheckAccess())
            {
                label.Dispatcher.BeginInvoke(new SetTextVisibilityDelegate(SetLabelLocationAndVisibility), new object[0]);
                return;
            }

            // An empty caption stays collapsed whatever location is set, so no blank row takes
            // space above or below the symbol.
            if (String.IsNullOrEmpty(label.Text))
            {
                label.Visibility = Visibility.Collapsed;
                return;
            }

            switch (_labelLocation)
            {
                case PAPControlBase.LabelLocation.Left:
                    label.Visibility = Visibility.Visible;
                    label.SetValue(Grid.RowProperty, 0);
                    break;

                case PAPControlBase.LabelLocation.Right:
                    label.Visibility = Visibility.Visible;
                    label.SetValue(Grid.RowProperty, 2);
                    break;

                case PAPControlBase.LabelLocation.None:
                    label.Visibility = Visibility.Collapsed;
                    break;
            }
        }
        #endregion Private Methods

        #region Datasource events

        /// <summary>
        /// Method for handling datachanges from datasource
        /// </summary>
        /// <param name="sender">The sender of the datachange</param>
        /// <param name="newValue">The new signalvalues</param>
        private void _dataSource_OnDataUpdate(IDataSource sender, IDataServerTag[] newValue)
        {
            //Find the signal that was changed
            var changedSignal = newValue.Where(x => _statusSignalName != null && x.Name == _statusSignalName.Split('@')[0]).FirstOrDefault();
            if (changedSignal != null && changedSignal.Value != null) UpdateState(changedSignal);

            // Value tags are only looked for when the value is shown, so a hidden value field is
            // never updated.
            if (_valueFieldLocation != PAPControlBase.LabelLocation.None)
            {
                changedSignal = newValue.Where(x => _valueSignalName != null && x.Name == _valueSignalName.Split('@')[0]).FirstOrDefault();
                if (changedSignal != null && changedSignal.Value != null) UpdateValue(changedSignal);
            }
        }
        #endregion Datasource events

        #region View
		delegate void UpdateDelegate(IDataServerTag tag);

		/// <summary>
		/// Runs again on the UI thread if called from another thread; the tag is passed along so
		/// the queued call uses the same update.
		/// </summary>
		private void UpdateState(IDataServerTag tag)
		{
			if (!this.canvas.Dispatcher.CheckAccess())
			{
				this.canvas.Dispatcher.BeginInvoke(new UpdateDelegate(this.UpdateState), new object[]{tag});
				return;
			}
			if (tag == null)
			{
				return;
			}
			try
			{
				bool on = false;
				// Any value that does not compare equal to true, including false, gives the error
				// colour; only a FormatException gives the unknown colour.
				on = tag.CompareValue(true);
				this.SetMotorState(on);
			}
			catch (FormatException e)
			{
				this.SetStateUnknown();
				Internal.LogWarningMessage("Motor Process Symbol", "Failed to update state, FormatException: " + e.Message);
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
				this.valueField.Dispatcher.BeginInvoke(new UpdateDelegate(this.UpdateValue), new object[]{tag});
				return;
			}
			// The format is built from the decimals setting, e.g. 2 gives "N2". It is read when
			// each update arrives, so changing the setting affects only later values.
			this.valueField.Text = tag.ValueToString("N" + _valueDecimals);
		}

		private void SetMotorState(bool state)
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
	        ChangeEachFontProperty(this.label, font);	
	        ChangeEachFontProperty(this.valueField, font);	
        }	
        	
        private void ChangeEachFontProperty(TextBlock textBlock, System.Drawing.Font font)	
        {	
	        // Only name, bold, italic and size are copied. The size is used as is, so WinForms
	        // points become WPF device-independent units without conversion.
	        textBlock.FontFamily = new System.Windows.Media.FontFamily(font.Name);	
	        textBlock.FontWeight = font.Bold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Regular;	
	        textBlock.FontStyle = font.Italic ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;	
	        textBlock.FontSize = font.Size;	
        }

        #endregion View

        #region IPAPControl Members

        /// <summary>
        /// Gets the UserControl object containing all the elements that are part of the control
        /// </summary>
        public UserControl userControl
        {
            get { return this; }
        }
        
        /// <summary>
        /// Returns the desired size of the control
        /// </summary>
        /// <param name="displayMode">Specifies what mode the control will be set to</param>
        /// <returns>Desired control size</returns>
        public System.Drawing.Size GetDesiredSize(PAPControlBase.Display displayMode)
        {
            // The same fixed size is returned for every display mode, matching the 45 x 45 canvas
            // in the markup.
            return new System.Drawing.Size(45, 45);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Detaches the data source handler so the symbol receives no more updates after it is
            // disposed.
            RemoveSignals();
        }

        /// <summary>
        /// Gets the userControl object containing all elements that are part of the MotorSymbol
        /// </summary>
        public UserControl UserControl
        {
            get { return this; }
        }

        /// <summary>
        /// Gets the ViewBox
        /// </summary>
        public Viewbox ViewBox
        {
            get { return this.viewBox; }
        }

        /// <summary>
        /// Gets or sets the current text placed in the label
        /// </summary>
        public string Label
        {
            get { return this.label.Text; }
            set 
            {
                //Set the Label
                this.label.Text = value;
                //Sets the Location of the Label
                SetLabelLocationAndVisibility();
            }
        }

        /// <summary>
        /// Implemented explicitly, so this is only reachable through IPAPControl; setting it
        /// re-applies caption placement straight away.
        /// </summary>
        PAPControlBase.LabelLocation IPAPControl.LabelLocation
        {
            get { return this._labelLocation; }
            set
            {
                this._labelLocation = value;
                SetLabelLocationAndVisibility();
            }
        }

		internal DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses.PAPControlBase.LabelLocation ValueLocation
        {
            get { return this._valueFieldLocation; }
            set
            {
                // Setting this re-applies row and visibility straight away, and it also decides
                // whether value updates are processed.
                this._valueFieldLocation = value;
                SetValueFieldLocationAndVisibility();
            }
        }
        #endregion IPAPControl Members
        
    }
}
