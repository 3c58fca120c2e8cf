/*
 * Shows a gun's status by filling its body shape in the OK, error or unknown state colour, with an
 * optional label above or below. SetupSignal attaches a handler to an IDataSource. Each update
 * batch is scanned for the tag matching the status signal, and that tag's value compared with true
 * picks the fill. Work that arrives off the UI thread is re-queued on the canvas or label
 * dispatcher. The Label and LabelLocation setters both re-run the label layout, and Dispose
 * detaches the handler.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.Gun
{
	/// <summary>
	/// Interaction logic for GunSymbol.xaml
	/// </summary>
	public partial class GunSymbol : UserControl, IPAPControl
	{
		/// <summary>
		/// Null when no subscription is active; RemoveSignals relies on this to skip detaching.
		/// </summary>
		IDataSource _dataSource;
		String _statusSignalName;
		private PAPControlBase.LabelLocation _labelLocation;

		public GunSymbol()
		{
			this.InitializeComponent();
		}

		#region private methods

		/// <summary>
		/// Clearing the previous subscription first means repeated calls never leave a handler
		/// attached to an old source. A null source leaves the symbol unsubscribed.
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
			// A tag matches when its name equals the configured signal name without its '@' server
			// part; the first match is used.
			IDataServerTag tag = newValue.Where(x => _statusSignalName != null && x.Name == _statusSignalName.Split('@')[0]).FirstOrDefault();
			// A missing tag or a null value is ignored, so the last shown state stays.
			if (tag != null && tag.Value != null)
			{
				UpdateState(tag);
			}
		}

		private delegate void UpdateDelegate(IDataServerTag tag);

		private void UpdateState(IDataServerTag tag)
		{
			// Handlers may run on a non-UI thread, so the same call is posted to the canvas
			// dispatcher with the tag and this invocation ends. Only the UI-thread pass reaches
			// the fill code.
			if (!canvas.Dispatcher.CheckAccess())
			{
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
				// A FormatException from this comparison is handled below: the body is set to the
				// unknown colour and a warning is logged rather than rethrown.
				state = tag.CompareValue(true);

				SetBellState(state);
			}
			catch (FormatException e)
			{
				SetStateUnknown();
				Logger.Internal.LogWarningMessage("Gun Process Symbol", "Failed to update state, FormatException: " + e.Message);
			}
		}

		private void SetStateUnknown()
		{
			this.gunBody.Fill = PAPControlBase.STATECOLOR_UNKNOWN;
		}

		private void SetBellState(bool state)
		{
			if (state)
			{
				this.gunBody.Fill = PAPControlBase.STATECOLOR_OK;
			}
			else
			{
				this.gunBody.Fill = PAPControlBase.STATECOLOR_ERROR;
			}
		}

		internal void SetFont(System.Drawing.Font font)
		{
			this.ChangeEachFontProperty(this.label, font);
		}

		/// <summary>
		/// Bold and italic map to only two WPF values each, and the drawing font's Size is assigned
		/// directly as the WPF FontSize.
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

			// An empty or null label is collapsed before the location is looked at, so no row is
			// set for it.
			if (string.IsNullOrEmpty(label.Text))
			{
				this.label.Visibility = Visibility.Collapsed;
				return;
			}
			else
			{
				this.label.Visibility = Visibility.Visible;
			}

			// Top places the label in grid row 0, Bottom in row 2, and None collapses it. Other
			// values change neither row nor visibility.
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
		/// The display mode is ignored, and the result is always 45 by 20.
		/// </summary>
		public System.Drawing.Size GetDesiredSize(PAPControlBase.Display displayMode)
		{
			// this is just a constant value which makes the symbol look good
			return new System.Drawing.Size(45, 20); 
		}

		/// <summary>
		/// Detaching the handler releases the data source's reference to this symbol.
		/// </summary>
		public void Dispose()
		{
			this.RemoveSignals();
		}

		#endregion
	}
}
