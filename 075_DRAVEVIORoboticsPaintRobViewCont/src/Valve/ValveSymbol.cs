using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.Valve
{
	public class ValveSymbol : UserControl, IPAPControl, IComponentConnector
	{
		public ValveSymbol.ValveOrientation Orientation
		{
			get
			{
				return this._orientation;
			}
			set
			{
				this._orientation = value;
				this.SetOrientation();
			}
		}

		public ValveSymbol.ValvePorts Ports
		{
			get
			{
				return this._valvePorts;
			}
			set
			{
				this._valvePorts = value;
				this.SetValvePortsSymbol();
			}
		}

		public ValveSymbol.ValvePaintMode PaintMode
		{
			get
			{
				return this._paintMode;
			}
			set
			{
				this._paintMode = value;
			}
		}

		private void SetupTransform()
		{
			this._transfromGroup = new TransformGroup();
			this._rotateTransform = new RotateTransform();
			this._rotateTransform.Angle = 0.0;
			this._transfromGroup.Children.Add(this._rotateTransform);
			this._transfromGroup.Children.Add(this.CanvasTranslateTransform);
			this.canvas.RenderTransform = this._transfromGroup;
			this.canvas.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
		}

		public void SetupSignal(IDataSource dataSource, string signalName)
		{
			this.RemoveSignals();
			this._dataSource = dataSource;
			this._statusSignalName = signalName;
			this._statusSignalIndex = -1;
			this._statusSignalTag = null;
			if (this._dataSource != null)
			{
				this._dataSource.OnDataUpdate += this._dataSource_OnDataUpdate;
			}
		}

		private void RemoveSignals()
		{
			if (this._dataSource != null)
			{
				this._dataSource.OnDataUpdate -= this._dataSource_OnDataUpdate;
			}
			this._dataSource = null;
		}

		private void _dataSource_OnDataUpdate(IDataSource sender, IDataServerTag[] newValue)
		{
			if (string.IsNullOrEmpty(this._statusSignalName) || newValue == null)
			{
				return;
			}
			if (this._statusSignalIndex < 0)
			{
				this.SetValveSignalIndex();
			}
			if (this._statusSignalIndex >= 0 && this._statusSignalIndex < newValue.Length)
			{
				this._statusSignalTag = newValue[this._statusSignalIndex];
			}
			this.SetValveState(this._statusSignalTag);
		}

		private void SetValveState(IDataServerTag tag)
		{
			if (tag == null)
			{
				return;
			}
			try
			{
				bool valveState = false;
				valveState = tag.CompareValue(true);
				if (valveState != this._valveState || !this._initialized)
				{
					this._initialized = true;
					this._valveState = valveState;
					this.UpdateValveState();
				}
			}
			catch (FormatException ex)
			{
				this.SetStateUnknown();
				DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogWarningMessage("Valve Process Symbol", "Failed to update state, FormatException: " + ex.Message);
			}
		}

		private void UpdateValveState()
		{
			if (!this.canvas.Dispatcher.CheckAccess())
			{
				this.canvas.Dispatcher.BeginInvoke(new ValveSymbol.UpdateValveVisualDelegate(this.UpdateValveState), new object[0]);
				return;
			}
			this.UpdateValveDisplay();
		}

		private void SetStateUnknown()
		{
			if (!this.canvas.Dispatcher.CheckAccess())
			{
				this.canvas.Dispatcher.BeginInvoke(new ValveSymbol.UpdateValveVisualDelegate(this.StateUnknown), new object[0]);
				return;
			}
			this.StateUnknown();
		}

		private void StateUnknown()
		{
			Brush stateUnknown = PAPControlBase.STATECOLOR_UNKNOWN;
			switch (this._paintMode)
			{
			case ValveSymbol.ValvePaintMode.Border:
				this.FillPolygons(this._valvePorts, Brushes.Transparent);
				this.PaintPolygonBorders(this._valvePorts, stateUnknown);
				this.ShowInnerBorders(true, this._valvePorts);
				return;
			case ValveSymbol.ValvePaintMode.Fill:
				this.FillPolygons(this._valvePorts, stateUnknown);
				this.PaintPolygonBorders(this._valvePorts, stateUnknown);
				this.ShowInnerBorders(false, this._valvePorts);
				return;
			default:
				return;
			}
		}

		public void UpdateValveDisplay()
		{
			Brush brush = new SolidColorBrush();
			if (this._valveState)
			{
				brush = PAPControlBase.STATECOLOR_OK;
			}
			else
			{
				brush = PAPControlBase.STATECOLOR_ERROR;
			}
			switch (this._paintMode)
			{
			case ValveSymbol.ValvePaintMode.Border:
				this.FillPolygons(this._valvePorts, Brushes.Transparent);
				this.PaintPolygonBorders(this._valvePorts, brush);
				this.ShowInnerBorders(true, this._valvePorts);
				return;
			case ValveSymbol.ValvePaintMode.Fill:
				this.FillPolygons(this._valvePorts, brush);
				this.PaintPolygonBorders(this._valvePorts, brush);
				this.ShowInnerBorders(false, this._valvePorts);
				return;
			default:
				return;
			}
		}

		private void SetValveSignalIndex()
		{
			if (string.IsNullOrEmpty(this._statusSignalName))
			{
				this._statusSignalIndex = -1;
				return;
			}
			if (this._dataSource != null && this._dataSource.MetaData != null && this._dataSource.MetaData.Tags != null)
			{
				this._statusSignalIndex = this._dataSource.MetaData.Tags.IndexOf(this._statusSignalName);
			}
		}

		public void SetValvePortsSymbol()
		{
			if (this._valvePorts == ValveSymbol.ValvePorts.Two)
			{
				this.SetValveTypeTwoPort();
				this.SetOrientation();
				return;
			}
			if (this._valvePorts != ValveSymbol.ValvePorts.Three)
			{
				return;
			}
			this.SetValveTypeThreePort();
			this.SetOrientation();
		}

		private void SetValveTypeTwoPort()
		{
			this.NormalBorder.Visibility = Visibility.Visible;
			this.ShowTopPolygon(false);
			this.canvas.Height = this._twoPortTypeHeight;
			this.SetCanvasTopPadding(this._threePortTopPadding);
		}

		private void SetValveTypeThreePort()
		{
			this.NormalBorder.Visibility = Visibility.Collapsed;
			this.ShowTopPolygon(true);
			this.canvas.Height = this._threePortTypeHeight;
			this.SetCanvasTopPadding(double.NaN);
		}

		private void SetCanvasTopPadding(double value)
		{
			foreach (object obj in this.canvas.Children)
			{
				FrameworkElement frameworkElement = obj as FrameworkElement;
				if (frameworkElement != null)
				{
					System.Windows.Controls.Canvas.SetTop(frameworkElement, value);
				}
			}
		}

		private void SetCanvasLeftPadding(double value)
		{
			foreach (object obj in this.canvas.Children)
			{
				FrameworkElement frameworkElement = obj as FrameworkElement;
				if (frameworkElement != null)
				{
					System.Windows.Controls.Canvas.SetLeft(frameworkElement, value);
				}
			}
		}

		public void SetOrientation()
		{
			double height = 0.0;
			double width = 0.0;
			double topPadding = double.NaN;
			double leftPadding = double.NaN;
			double angle = double.NaN;
			this.SetVariablesAccordingToOrientation(this._orientation, ref height, ref width, ref topPadding, ref leftPadding, ref angle);
			this.canvas.Width = width;
			this.canvas.Height = height;
			this._rotateTransform.Angle = angle;
			this.SetCanvasTopPadding(topPadding);
			this.SetCanvasLeftPadding(leftPadding);
		}

		private void SetVariablesAccordingToOrientation(ValveSymbol.ValveOrientation orientation, ref double height, ref double width, ref double topPadding, ref double leftPadding, ref double angle)
		{
			if (orientation == ValveSymbol.ValveOrientation.Horizontal)
			{
				angle = 0.0;
				width = this._initCanvasWidth;
				if (this._valvePorts == ValveSymbol.ValvePorts.Two)
				{
					height = this._twoPortTypeHeight;
					topPadding = this._threePortTopPadding;
					leftPadding = double.NaN;
				}
				else if (this._valvePorts == ValveSymbol.ValvePorts.Three)
				{
					height = this._threePortTypeHeight;
					topPadding = double.NaN;
					leftPadding = double.NaN;
				}
			}
			else if (orientation == ValveSymbol.ValveOrientation.Vertical)
			{
				angle = 90.0;
				height = this._initCanvasWidth;
				if (this._valvePorts == ValveSymbol.ValvePorts.Two)
				{
					width = this._twoPortTypeHeight;
					topPadding = -this._threePortTopPadding;
					leftPadding = this._twoPortTypeHeight - this._initCanvasWidth - this.CanvasTranslateTransform.X;
				}
				else if (this._valvePorts == ValveSymbol.ValvePorts.Three)
				{
					width = this._threePortTypeHeight;
					topPadding = this._initCanvasWidth - this._twoPortTypeHeight;
					leftPadding = this._threePortTopPadding - this.CanvasTranslateTransform.X;
				}
			}
			this.SetLabelLocation();
		}

		private void ShowTopPolygon(bool visible)
		{
			Visibility visibility;
			if (visible)
			{
				visibility = Visibility.Visible;
			}
			else
			{
				visibility = Visibility.Collapsed;
			}
			this.topPolygon.Visibility = visibility;
			this.topPolygonInnerBorder.Visibility = visibility;
			this.fullBorder.Visibility = visibility;
		}

		private void ShowInnerBorders(bool visible, ValveSymbol.ValvePorts valveType)
		{
			Visibility visibility;
			if (visible)
			{
				visibility = Visibility.Visible;
			}
			else
			{
				visibility = Visibility.Collapsed;
			}
			this.leftPolygonInnerBorder.Visibility = visibility;
			this.rightPolygonInnerBorder.Visibility = visibility;
			if (valveType == ValveSymbol.ValvePorts.Three)
			{
				this.topPolygonInnerBorder.Visibility = visibility;
			}
		}

		private void PaintPolygonBorders(ValveSymbol.ValvePorts valveType, Brush colorBrush)
		{
			this.leftSidePolygon.Stroke = colorBrush;
			this.rightSidePolygon.Stroke = colorBrush;
			if (valveType == ValveSymbol.ValvePorts.Three)
			{
				this.topPolygon.Stroke = colorBrush;
			}
		}

		private void FillPolygons(ValveSymbol.ValvePorts valveType, Brush colorBrush)
		{
			this.leftSidePolygon.Fill = colorBrush;
			this.rightSidePolygon.Fill = colorBrush;
			if (valveType == ValveSymbol.ValvePorts.Three)
			{
				this.topPolygon.Fill = colorBrush;
			}
		}

		private void SetLabelLocation()
		{
			if (!this.label.Dispatcher.CheckAccess())
			{
				this.label.Dispatcher.BeginInvoke(new ValveSymbol.UpdateValveVisualDelegate(this.SetLabelLocation), new object[0]);
				return;
			}
			int row = -1;
			int column = -1;
			if (this._orientation == ValveSymbol.ValveOrientation.Horizontal)
			{
				column = 1;
				row = ((this._labelLocation == PAPControlBase.LabelLocation.Top) ? 0 : ((this._labelLocation == PAPControlBase.LabelLocation.Bottom) ? 2 : 1));
			}
			else if (this._orientation == ValveSymbol.ValveOrientation.Vertical)
			{
				row = 1;
				column = ((this._labelLocation == PAPControlBase.LabelLocation.Top) ? 2 : ((this._labelLocation == PAPControlBase.LabelLocation.Bottom) ? 0 : 1));
			}
			this.label.Margin = ((this._labelLocation == PAPControlBase.LabelLocation.Top) ? new Thickness(0.0, 0.0, 0.0, 2.0) : ((this._labelLocation == PAPControlBase.LabelLocation.Bottom) ? new Thickness(0.0, 2.0, 0.0, 0.0) : new Thickness(0.0, 0.0, 0.0, 0.0)));
			this.label.SetValue(Grid.RowProperty, row);
			this.label.SetValue(Grid.ColumnProperty, column);
			this.SetLabelVisibility();
		}

		private void SetLabel()
		{
			if (!this.label.Dispatcher.CheckAccess())
			{
				this.label.Dispatcher.BeginInvoke(new ValveSymbol.UpdateValveVisualDelegate(this.SetLabel), new object[0]);
				return;
			}
			this.label.Text = this._label;
			this.SetLabelVisibility();
		}

		private void SetLabelVisibility()
		{
			if (string.IsNullOrEmpty(this._label) || this._labelLocation == PAPControlBase.LabelLocation.None)
			{
				this.label.Visibility = Visibility.Collapsed;
				return;
			}
			this.label.Visibility = Visibility.Visible;
		}

		internal void SetFont(System.Drawing.Font font)
		{
			this.ChangeEachFontProperty(this.label, font);
		}

		private void ChangeEachFontProperty(TextBlock textBlock, System.Drawing.Font font)
		{
			textBlock.FontFamily = new System.Windows.Media.FontFamily(font.Name);
			textBlock.FontWeight = (font.Bold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Regular);
			textBlock.FontStyle = (font.Italic ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal);
			textBlock.FontSize = (double)font.Size;
		}

		public System.Windows.Controls.UserControl UserControl
		{
			get
			{
				return this;
			}
		}

		public System.Drawing.Size GetDesiredSize(PAPControlBase.Display displayMode)
		{
			return new System.Drawing.Size(45, 36);
		}

		public void Dispose()
		{
			this.RemoveSignals();
		}

		public System.Windows.Controls.Viewbox ViewBox
		{
			get
			{
				return this.viewBox;
			}
		}

		public string Label
		{
			get
			{
				return this._label;
			}
			set
			{
				this._label = value;
				this.SetLabel();
			}
		}

		PAPControlBase.LabelLocation IPAPControl.LabelLocation
		{
			get
			{
				return this._labelLocation;
			}
			set
			{
				this._labelLocation = value;
				this.SetLabelLocation();
			}
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (this._contentLoaded)
			{
				return;
			}
			this._contentLoaded = true;
			System.Windows.Application.LoadComponent(this, new System.Uri("/DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls;component/valve/valvesymbol.xaml", UriKind.Relative));
		}

		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[DebuggerNonUserCode]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				this.viewBox = (System.Windows.Controls.Viewbox)target;
				return;
			case 2:
				this.canvas = (System.Windows.Controls.Canvas)target;
				return;
			case 3:
				this.CanvasTranslateTransform = (TranslateTransform)target;
				return;
			case 4:
				this.leftSidePolygon = (Polygon)target;
				return;
			case 5:
				this.rightSidePolygon = (Polygon)target;
				return;
			case 6:
				this.topPolygon = (Polygon)target;
				return;
			case 7:
				this.fullBorder = (System.Windows.Shapes.Path)target;
				return;
			case 8:
				this.NormalBorder = (System.Windows.Shapes.Path)target;
				return;
			case 9:
				this.leftPolygonInnerBorder = (System.Windows.Shapes.Path)target;
				return;
			case 10:
				this.rightPolygonInnerBorder = (System.Windows.Shapes.Path)target;
				return;
			case 11:
				this.topPolygonInnerBorder = (System.Windows.Shapes.Path)target;
				return;
			case 12:
				this.label = (System.Windows.Controls.TextBlock)target;
				return;
			default:
				this._contentLoaded = true;
				return;
			}
		}

		private double _threePortTypeHeight;

		private double _twoPortTypeHeight;

		private double _threePortTopPadding;

		private double _initCanvasWidth;

		private ValveSymbol.ValveOrientation _orientation;

		private ValveSymbol.ValvePaintMode _paintMode;

		private ValveSymbol.ValvePorts _valvePorts;

		private TransformGroup _transfromGroup;

		private RotateTransform _rotateTransform;

		private IDataSource _dataSource;

		private IDataServerTag _statusSignalTag;

		private string _statusSignalName;

		private bool _valveState;

		private string _label;

		private PAPControlBase.LabelLocation _labelLocation = PAPControlBase.LabelLocation.Top;

		private bool _initialized;

		private int _statusSignalIndex = -1;

		internal System.Windows.Controls.Viewbox viewBox;

		internal System.Windows.Controls.Canvas canvas;

		internal TranslateTransform CanvasTranslateTransform;

		internal Polygon leftSidePolygon;

		internal Polygon rightSidePolygon;

		internal Polygon topPolygon;

		internal System.Windows.Shapes.Path fullBorder;

		internal System.Windows.Shapes.Path NormalBorder;

		internal System.Windows.Shapes.Path leftPolygonInnerBorder;

		internal System.Windows.Shapes.Path rightPolygonInnerBorder;

		internal System.Windows.Shapes.Path topPolygonInnerBorder;

		internal System.Windows.Controls.TextBlock label;

		private bool _contentLoaded;

		public ValveSymbol()
		{
			this.InitializeComponent();
			this._initCanvasWidth = this.canvas.Width;
			this._threePortTypeHeight = this.canvas.Height;
			this._twoPortTypeHeight = 116.0;
			this._threePortTopPadding = this._twoPortTypeHeight - this._threePortTypeHeight + 0.5;
			this.SetupTransform();
			this.SetValvePortsSymbol();
			this.SetLabelLocation();
		}

		public enum ValveOrientation
		{
			Horizontal,
			Vertical
		}

		public enum ValvePaintMode
		{
			Border,
			Fill
		}

		public enum ValvePorts
		{
			Two,
			Three
		}

		private delegate void UpdateValveVisualDelegate();
	}
}
