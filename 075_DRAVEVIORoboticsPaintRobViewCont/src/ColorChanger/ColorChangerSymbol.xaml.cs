/*
 * Shows a colour changer's status as the fill of a rectangle, with an optional text label above or
 * below it. SetupSignal subscribes to an IDataSource, and each batch of updates is searched for
 * the tag named by the status signal. That tag's value is compared with true, and the result
 * selects the OK, error or unknown fill. Updates and label changes that arrive off the UI thread
 * are re-posted through the Dispatcher before any element is touched. Label and LabelLocation
 * together decide the label's grid row and visibility, and Dispose unsubscribes from the data
 * source.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;


namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.ColorChanger
{
	/// <summary>
	/// Interaction logic for ColorChangerSymbol.xaml
	/// </summary>
	public partial class ColorChangerSymbol : UserControl, IPAPControl
	{
		/// <summary>
		/// The source currently subscribed to, or null when there is none, so RemoveSignals can
		/// tell whether a handler needs detaching.
		/// </summary>
		private IDataSource _dataSource = null;
		private string _statusSignalName;
		private PAPControlBase.LabelLocation _labelLocation;


		public ColorChangerSymbol()
		{
			this.InitializeComponent();
		}

		#region private methods

		/// <summary>
		/// Detaching first keeps the handler from staying on an earlier source when this is called
		/// again; passing a null source just stops updates.
		/// </summary>
		internal void SetupSignal(IDataSource dataSource, string statusSignalName)
		{
			RemoveSignals();

			_dataSource = dataSource;
			_statusSignalName = statusSignalName;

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
				_dataSource = null;
			}
		}

		private void _dataSource_OnDataUpdate(IDataSource sender, IDataServerTag[] newValue)
		{
			// Matches when the tag name equals the configured signal name without its '@' server
			// part; the first such tag wins.
			IDataServerTag tag = newValue.Where(x => _statusSignalName != null && x.Name == _statusSignalName.Split('@')[0]).FirstOrDefault();
			// If the tag is absent from the batch or its value is null, the current fill is left
			// unchanged.
			if (tag != null && tag.Value != null)
			{
				UpdateState(tag);
			}
		}

		private delegate void UpdateDelegate(IDataServerTag tag);
		
		private void UpdateState(IDataServerTag tag)
		{
			// Data updates may arrive on a worker thread, so the call is queued asynchronously on
			// the rectangle's dispatcher and this pass returns. The code below then only runs on
			// the UI thread.
			if (!rectangle.Dispatcher.CheckAccess())
			{
				rectangle.Dispatcher.BeginInvoke(new UpdateDelegate(UpdateState), tag);
				return;
			}

			if (tag == null)
			{
				return;
			}

			try
			{
				bool state = false;
				// A FormatException thrown by the comparison is caught below. The fill becomes the
				// unknown colour and a warning is logged, so the exception does not escape to the
				// dispatcher.
				state = tag.CompareValue(true);

				SetColorchangerState(state);
			}
			catch (FormatException e)
			{
				SetStateUnknown();
				Logger.Internal.LogWarningMessage("ColorChanger Process Symbol", "Failed to update state, FormatException: " + e.Message);
			}
		}

		private void SetStateUnknown()
		{
			this.rectangle.Fill = PAPControlBase.STATECOLOR_UNKNOWN;
		}

		private void SetColorchangerState(bool state)
		{
			if(state)
			{
				this.rectangle.Fill = PAPControlBase.STATECOLOR_OK;
			}
			else
			{
				this.rectangle.Fill = PAPControlBase.STATECOLOR_ERROR;
			}
		}

		internal void SetFont(System.Drawing.Font font)
		{
			this.ChangeEachFontProperty(this.label, font);
		}

		/// <summary>
		/// Maps a System.Drawing font onto WPF properties. Weight becomes only Bold or Regular and
		/// style only Italic or Normal, and Size is copied without converting its unit.
		/// </summary>
		private void ChangeEachFontProperty(TextBlock textBlock, System.Drawing.Font font)
		{
			textBlock.FontFamily = new FontFamily(font.Name);
			textBlock.FontWeight = font.Bold ? FontWeights.Bold : FontWeights.Regular;
			textBlock.FontStyle = font.Italic ? FontStyles.Italic : FontStyles.Normal;
			textBlock.FontSize = font.Size;
		}

		private delegate void UpdateVisualDelegate();
		private void SetLabelLocationAndVisibility()
		{
			if (!label.Dispatcher.CheckAccess())
			{
				label.Dispatcher.BeginInvoke(new UpdateVisualDelegate(SetLabelLocationAndVisibility));
				return;
			}

			// Null or empty text hides the label whatever the location, and the row placement is
			// skipped.
			if (string.IsNullOrEmpty(label.Text))
			{
				this.label.Visibility = Visibility.Collapsed;
				return;
			}
			else
			{
				this.label.Visibility = Visibility.Visible;
			}

			// Top puts the label in grid row 0 and Bottom in row 2, while None hides it. Any other
			// value keeps the current row.
			switch (_labelLocation)
			{
				case PAPControlBase.LabelLocation.Top:
					this.label.SetValue(Grid.RowProperty, 0);
					break;
				case PAPControlBase.LabelLocation.Bottom:
					this.label.SetValue(Grid.RowProperty, 2);
					break;
				case PAPControlBase.LabelLocation.None:
					this.label.Visibility = Visibility.Collapsed;
					break;
				default:
					break;
			}

		}
		#endregion

		#region IPAPControl Members
		public UserControl UserControl
		{
			//Returns the proper usercontrol of the PAPControl
			get { return this; }
		}

		public Viewbox ViewBox
		{
			get { return this.viewBox; }
		}

		public string Label
		{
			get
			{
				return this.label.Text;
			}

			set
			{
				this.label.Text = value;
				SetLabelLocationAndVisibility();
			}
		}

		public PAPControlBase.LabelLocation LabelLocation
		{
			get
			{
				return _labelLocation;
			}

			set
			{
				_labelLocation = value;
				SetLabelLocationAndVisibility();
			}
		}

		/// <summary>
		/// displayMode is not consulted, so every mode gets the same 55 by 30 size.
		/// </summary>
		public System.Drawing.Size GetDesiredSize(PAPControlBase.Display displayMode)
		{
			// this is just a constant value which makes the symbol look good
			return new System.Drawing.Size(55, 30);
		}

		/// <summary>
		/// Unsubscribing here removes the data source's reference to this control's handler.
		/// </summary>
		public void Dispose()
		{
			RemoveSignals();
		}
		#endregion
	}
}
