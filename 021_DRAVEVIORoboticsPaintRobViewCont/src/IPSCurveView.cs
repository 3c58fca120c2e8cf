using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeConverters;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeEditors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;


namespace DRAVEVIO.Robotics.Paint.RobView.Controls.IPSCurveView
{

    [ToolboxBitmap(typeof(IPSCurveView), "chart_line.png")]
    [ControlInfo("IPS Curve View", "Process", "DRAVEVIO AS, Robotics")]
	public class IPSCurveView : ControlBase, IMachineTypeConverterUser, IActiveMachineUser
    {

		private double _XMin = 0;
		private double _XMax = 1;
		private double _YMin = 0;
		private double _YMax = 1;
		private double _XDelta = 1;
		private double _YDelta = 1;

		private double _spacing = 40;

		private double _XAxisMinorScaleIncrements = 0.02;
		private double _YAxisMinorScaleIncrements = 0.02;
		private double _XAxisMajorScaleIncrements = 0.1;
		private double _YAxisMajorScaleIncrements = 0.1;

		private string _XAxisLabel = "X-axis";
		private string _YAxisLabel = "Y-axis";

		private string _header = "";

		private bool _showHeader = true;
		private bool _showXAxisLabel = true;
		private bool _showYAxisLabel = true;
        private bool _autoScale = true;

		/// <summary>Pen Black.</summary>
		private Pen _pen = new Pen(Color.Black, 1);
		/// <summary>Pen Black.</summary>
		private Pen _penBlack = new Pen(Color.Black, 1);
		/// <summary>Pen LightGrey.</summary>
		private Pen _penLightGray = new Pen(Color.LightGray, 1);
		/// <summary>Brush Black.</summary>
		private Brush _brushBlack = new SolidBrush(Color.Black);

        private IMachine _machine;
        private IDevice _device;
        private IMachineSelector _machineSelector;

        private bool _useGlobalMachineSelector = false;

        private bool _showWarningLimit = false;

        private IParameter _relLim = null;
        private IParameter _absLim = null;
        private IParameter _warnLim = null;

        private PointF[] _absLimitPoints = null;
        private PointF[] _relLimitPoints = null;
        private PointF[] _warnLimitPoints = null;

        private string _deviceName = null;
        private IPSCurve _calibratedCurve = null;
        private IPSCurve _dynamicCurve = null;
        private List<IPSCurve> _ipsCurves = null;

        private Grid _grid = null;

        private System.ComponentModel.IContainer components;

        private object _lockObject = new object();

        public IPSCurveView()
		{
            InitializeComponent();
            InitializeVariables();
        }
        private void InitializeVariables()
        {
            // The scale, spacing, shown texts and autoscale are settings: they are set only on the
            // first call, from the constructor, so ClearView keeps what was set on the control.
            if (_ipsCurves == null)
            {
                _XMin = 0;
                _XMax = 1;
                _XDelta = 1;
                _YMin = 0;
                _YMax = 1;
                _YDelta = 1;

                _spacing = 40;

                _XAxisMinorScaleIncrements = 0.02;
                _YAxisMinorScaleIncrements = 0.02;
                _XAxisMajorScaleIncrements = 0.1;
                _YAxisMajorScaleIncrements = 0.1;
            }

            _XAxisLabel = "X-axis";
            _YAxisLabel = "Y-axis";

            _header = "";

            if (_ipsCurves == null)
            {
                _showHeader = true;
                _showXAxisLabel = true;
                _showYAxisLabel = true;
                _autoScale = true;
            }

            // Pen Black.
            _pen = new Pen(Color.Black, 1);
            // Pen Black.
            _penBlack = new Pen(Color.Black, 1);
            // Pen LightGrey.
            _penLightGray = new Pen(Color.LightGray, 1);
            // Brush Black.
            _brushBlack = new SolidBrush(Color.Black);

            _relLim = null;
            _absLim = null;
            _warnLim = null;

            _relLimitPoints = null;
            _absLimitPoints = null;
            _warnLimitPoints = null;

            _calibratedCurve = null;
            _dynamicCurve = null;

            _device = null;
            _ipsCurves = new List<IPSCurve>();

            _grid = new Grid();

        }
        
        /// <summary>
		/// The minimum value of the X-axis.
		/// </summary>
		public double XMin
		{
			get { return _XMin; }
			// Setting any bound re-runs both scale picks, so the stored value can be rounded or
			// widened away from the value assigned.
			set 
			{ 
				_XMin = value;
				PickScaleX();
                PickScaleY();
            }
		}
		/// <summary>
		/// The maximum value of the X-axis.
		/// </summary>
		public double XMax
		{
			get { return _XMax; }
			set 
			{ 
				_XMax = value;
                PickScaleX();
                PickScaleY();
            }
		}
		/// <summary>
		/// The minimum value of the Y-axis.
		/// </summary>
		public double YMin
		{
			get { return _YMin; }
			set 
			{ 
				_YMin = value;
				PickScaleX();
                PickScaleY();
            }
		}
		/// <summary>
		/// The maximum value of the Y-axis.
		/// </summary>
		public double YMax
		{
			get { return _YMax; }
			set 
			{ 
				_YMax = value;
				PickScaleX();
                PickScaleY();
            }
		}
        /// <summary>
        /// Spacing around the chart area.
        /// </summary>
        public double Spacing
        {
			get { return _spacing;	}
			set { _spacing = value;	}
		}
		/// <summary>
		/// Header string.
		/// </summary>
		public string  Header
		{
			get	{ return _header; }
			set	{ _header = value; }
		}
        /// <summary>
        /// ShowHeader boolean.
        /// </summary>
        public bool ShowHeader
        {
            get { return _showHeader; }
            set { _showHeader = value; }
        }
        /// <summary>
        /// X-axis label string.
        /// </summary>
        public string XAxisLabel
        {
			get { return _XAxisLabel; }
			set { _XAxisLabel = value; }
		}
		/// <summary>
		/// Show X-axis label boolean.
		/// </summary>
		public bool ShowXAxisLabel
		{
			get { return _showXAxisLabel; }
			set { _showXAxisLabel = value; }
		}
		/// <summary>
		/// Y-axis label string.
		/// </summary>
		public string  YAxisLabel
		{
			get	{ return _YAxisLabel; }
			set	{ _YAxisLabel = value; }
		}
		/// <summary>
		/// Show Y-axis label boolean.
		/// </summary>
		public bool ShowYAxisLabel
		{
			get { return _showYAxisLabel; }
			set { _showYAxisLabel = value; }
		}
        /// <summary>
        /// Auto scale boolean.
        /// </summary>
        public bool AutoScale
        {
            get { return _autoScale; }
            set { _autoScale = value; }
        }
        /// <summary>
        /// Set of IPSCurve objects to draw on the View.
        /// </summary>
        public List<IPSCurve> IPSCurves
        {
            get
            {
                return _ipsCurves;
            }
        }

        protected override void OnInitControl()
        {
            base.OnInitControl();

            if (this.DesignMode == false)
            {
                // In run mode, either the global machine selector drives the machine, or the
                // machine fixed by MachineName is used directly.
                if (_useGlobalMachineSelector == true)
                {
                    SetupMachineSelector();
                }
                else
                {
                    SetupView();
                }
            }
        }

        /// <summary>
        /// Set up the machine selector.
        /// </summary>
        private void SetupMachineSelector()
        {
            if (!this.DesignMode)
            {
                if (_useGlobalMachineSelector == true)
                {
                    // Set up machine selector
                    _machineSelector = this.API.PlantStructure.Selector.ShowMachineSelector(this);
                    // Register to machine selector events
                    _machineSelector.SelectedChangedEvent += new EventHandler<MachineSelectorEventArgs>(_machineSelector_SelectedChangedEvent);
                    // Also update immediately to actually handle the initially selected machine.
                    _machineSelector_SelectedChangedEvent(this, new MachineSelectorEventArgs(_machineSelector.Selected));
                }
            }
        }

        /// <summary>
        /// Event handler for changed machine in the machine selector.
        /// </summary>
        ///<param name="sender">Consumer of the event.</param>
        ///<param name="e">Event args.</param>
        private void _machineSelector_SelectedChangedEvent(object sender, MachineSelectorEventArgs e)
        {
            // The old machine is cleared and the new one set under the lock, so a work item still
            // queued for an earlier selection cannot look up a device between the two.
            lock (_lockObject)
            {
                ClearView();

                _machine = e.Machine;
            }

            SetupView();
        }

        /// <summary>
        /// Initializes the view with active device reference, header, labels and draws the curve.
        /// </summary>
        private void SetupView()
        {
            // Device lookup and curve setup run on a thread-pool thread, not on the UI thread.
            // Shared state is guarded by _lockObject, and repainting is requested through
            // BeginInvoke.
            System.Threading.ThreadPool.QueueUserWorkItem(obj =>
            {
                lock (_lockObject)
                {
                    SetActiveDevice();
                    SetHeader();
                }
                InvalidateControl();
            });
        }

        /// <summary>
        /// Invalidates control to update.
        /// </summary>
        private void InvalidateControl()
        {
            MethodInvoker invalidate = null;
            // A repaint is only posted when called off the UI thread after the handle exists. A
            // call from the UI thread, or one made before the handle is created, does not
            // invalidate anything here.
            if (this.IsHandleCreated && this.InvokeRequired)
            {
                if (invalidate == null)
                {
                    invalidate = () => { this.Invalidate(); };
                }
                this.BeginInvoke(invalidate);
            }
        }

        /// <summary>
        /// Clears the curve and associated objects.
        /// </summary>
        private void ClearView()
        {
            // Handlers are removed before InitializeVariables nulls the device and parameter
            // references. Otherwise those references would be lost and the old device would keep
            // calling into this view.
            lock (_lockObject)
            {
                RemoveDeviceEvents();

                InitializeVariables();
            }
        }
        /// <summary>
        /// Removes device event handler.
        /// </summary>
        private void RemoveDeviceEvents()
        {
            if (_device != null)
            {
                _device.Curve.CurveChanged -= new CurveChangedDelegate(Curve_CurveChanged);
            }
            if (_relLim != null)
            {
                _relLim.ValueChanged -= new SignalChangedDelegate(IPSCurveView_ValueChanged);
            }
            if (_absLim != null)
            {
                _absLim.ValueChanged -= new SignalChangedDelegate(IPSCurveView_ValueChanged);
            }
            if (_warnLim != null)
            {
                _warnLim.ValueChanged -= new SignalChangedDelegate(IPSCurveView_ValueChanged);
            }
        }

        /// <summary>
        /// Sets the header depending on device and machine selection.
        /// </summary>
        private void SetHeader()
        {
            // The branches are checked in order. A device without curves still gets a header that
            // names both the device and the machine.
            if (_machine != null && _device != null && IPSCurves.Count > 0)
            {
                Header = _device.Name + " - " + _machine.Name;
            }
            else if (_machine != null && _device != null)
            {
                Header = "No curves found for device " + _device.Name + " on machine " + _machine.Name;
            }
            else if (_machine != null && _device == null && String.IsNullOrEmpty(_deviceName) == false)
            {
                Header = "Could not find device " + _deviceName + " on machine " + _machine.Name;
            }
            else if (_machine == null)
            {
                Header = "No machine selected";
            }
            else if (_device == null)
            {
                Header = "No device selected";
            }
            else
            {
                Header = "";
            }
        }

        /// <summary>
        /// Clears the axis labels.
        /// </summary>
        private void ClearLabels()
        {
            XAxisLabel = "";
            YAxisLabel = "";
        }

        /// <summary>
        /// Gets the IPS curves and points of the selected device and add it to the custome chart.
        /// </summary>
        private void AddIPSCurves()
        {
            lock (_lockObject)
            {
                if (_device != null && DesignMode == false)
                {
                    try
                    {
                        // Runs only once per device selection. ClearView nulls both curves, so a
                        // machine change re-subscribes, but a repeated call does not subscribe
                        // twice.
                        if (_calibratedCurve == null || _dynamicCurve == null)
                        {
                            _device.Curve.CurveChanged += new CurveChangedDelegate(Curve_CurveChanged);
                            // The limit parameters must be looked up before
                            // CreateCalibrationCurve, which reads their current values.
                            _relLim = _device.FindParameterByName("CompRelLim");
                            _absLim = _device.FindParameterByName("CompAbsLim");
                            _warnLim = _device.FindParameterByName("CompWarnLim");

                            CreateCalibrationCurve();
                            CreateDynamicCurve();

                            if (_relLim != null)
                            {
                                _relLim.ValueChanged += new SignalChangedDelegate(IPSCurveView_ValueChanged);
                            }
                            else
                            {
                                Logger.Internal.LogWarningMessage("IPSCurveView", "Parameter 'CompRelLim' not found on device " + _device.Name);
                            }
                            if (_absLim != null)
                            {
                                _absLim.ValueChanged += new SignalChangedDelegate(IPSCurveView_ValueChanged);
                            }
                            else
                            {
                                Logger.Internal.LogWarningMessage("IPSCurveView", "Parameter 'CompAbsLim' not found on device " + _device.Name);
                            }
                            if (_warnLim != null)
                            {
                                _warnLim.ValueChanged += new SignalChangedDelegate(IPSCurveView_ValueChanged);
                            }
                            else
                            {
                                Logger.Internal.LogWarningMessage("IPSCurveView", "Parameter 'CompWarnLim' not found on device " + _device.Name);
                            }

                            // Set X and Y axis labels
                            SetXYAxisLabels();

                            // Get calibrated and dynamic points from plc and set to curve objects
                            RefreshCurvePoints();

                            // Add curves to the curve list
                            _ipsCurves.Add(_calibratedCurve);
                            _ipsCurves.Add(_dynamicCurve);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Internal.LogException(ex);
                        // On any failure, the view is reset to an empty chart with no device
                        // subscriptions.
                        ClearView();
                    }
                }
            }
        }

        /// <summary>
        /// Creates dynamic ips curve object.
        /// </summary>
        private void CreateDynamicCurve()
        {
            _dynamicCurve = new IPSCurve();
            _dynamicCurve.Name = "Dynamic";
            _dynamicCurve.Color = Color.Red;
            _dynamicCurve.RelLimit.Enable = false;
            _dynamicCurve.AbsLimit.Enable = false;
            _dynamicCurve.WarnLimit.Enable = false;
            _dynamicCurve.Plot.Enable = true;
        }

        /// <summary>
        /// Creates calibration ips curve object.
        /// </summary>
        private void CreateCalibrationCurve()
        {
            _calibratedCurve = new IPSCurve();
            _calibratedCurve.Name = "Calibrated";
            _calibratedCurve.Color = Color.Blue;

            // A missing parameter gives -1, which marks that band as disabled. The value is parsed
            // from text, so any value type whose ToString parses as a double is accepted.
            _calibratedCurve.RelLimit.Value = (float)(_relLim != null ? double.Parse(_relLim.Value.ToString()) : -1);
            _calibratedCurve.RelLimit.Enable = _calibratedCurve.RelLimit.Value != -1;

            _calibratedCurve.AbsLimit.Value = (float)(_absLim != null ? double.Parse(_absLim.Value.ToString()) : -1);
            _calibratedCurve.AbsLimit.Enable = _calibratedCurve.AbsLimit.Value != -1;

            _calibratedCurve.WarnLimit.Value = (float)(_warnLim != null ? double.Parse(_warnLim.Value.ToString()) : -1);
            // The warning band is shown only when the parameter exists and ShowWarningLimit is
            // set.
            _calibratedCurve.WarnLimit.Enable = _calibratedCurve.WarnLimit.Value != -1 ? _showWarningLimit : false;

            _calibratedCurve.Plot.Enable = true;
        }

        #region Read only properties

        /// <summary>
		/// Name of the machine to fetch the curve from.
		/// </summary>
		[DesignerVisible(true)]
		[TypeConverter(typeof(IMachineTypeConverter))]
        public string MachineName
        {
            get
            {
                if (_machine == null)
                {
                    return "";
                }
                else
                {
                    return _machine.Name;
                }
            }
            set
            {
                try
                {
                    if (this.API.PlantStructure != null)
                    {
                        foreach (IMachine machine in this.API.PlantStructure.GetAllElements<IMachine>())
                        {
                            if (machine.Name == value)
                            {
                                // The device name is cleared only when switching from one named
                                // machine to another. An unknown machine name leaves the current
                                // machine unchanged.
                                if (_machine != null && _machine.Name != value)
                                {
                                    _deviceName = "";
                                }
                                _machine = machine;
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Sets the device based on the device name set in the control properties Device.
        /// </summary>
        private void SetActiveDevice()
        {
            try
            {
                if (_machine != null && _machine.IPS != null)
                {
                    // No break: if several devices share the name, the last one matched is kept.
                    foreach (IDevice device in _machine.IPS.Devices)
                    {
                        if (device.Name == _deviceName)
                        {
                            _device = device;
                            AddIPSCurves();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }
        #endregion

        #region Paint Methods

        /// <summary>
        /// OnPaint override of Control. Overrides bas Control OnPaint.
        /// </summary>
        /// <param name="e">PaintEventArgs containing the graphics for redraw.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            lock (_lockObject)
            {
                // Autoscaling runs first because every following draw call converts coordinates
                // through the min, max and delta fields.
                UpdateXYMinMax();

                // The bands are clipped to the plot area, so edges that lie beyond the autoscaled
                // range do not paint over the margins.
                e.Graphics.Clip = new Region(new Rectangle((int)this.Spacing, (int)this.Spacing, 
                    this.Width-(int)(2*this.Spacing), 
                    this.Height-(int)(2*this.Spacing)));
                DrawBackground(e.Graphics);

				DrawAbsLimit(e.Graphics);
				DrawRelLimit(e.Graphics);
				DrawWarningLimit(e.Graphics);

                // The outlines reuse the point arrays filled by the fill calls above, so they must
                // come after them.
                DrawAbsLimitOutline(e.Graphics);
				DrawRelLimitOutline(e.Graphics);
				DrawWarnLimitOutline(e.Graphics);

				// The clip is lifted before the axes and text are drawn, because scale labels, the
				// header and the axis labels sit in the margins.
				e.Graphics.ResetClip();

		      	DrawGrid(e.Graphics);
				DrawXYAxis(e.Graphics);
				DrawXAxisScale(e.Graphics);
				DrawYAxisScale(e.Graphics);

				DrawHeader(e.Graphics);
				DrawXAxisLabel(e.Graphics);
				DrawYAxisLabel(e.Graphics);

				// The curves and plot markers are drawn last so they stay on top of the bands and
				// the grid.
				DrawCurves(e.Graphics);
				DrawPlot(e.Graphics);
            }
        }

        /// <summary>
        /// Draws custom background color.
        /// </summary>
        /// <param name="g">The graphics used to paint.</param>
        private void DrawBackground(Graphics g)
        {
          g.FillRectangle(_grid.Brush,
              this.ClientRectangle.Left + (int)this.Spacing,
              this.ClientRectangle.Top + (int)this.Spacing,
              this.Width - (int)(2 * this.Spacing),
              this.Height - (int)(2 * this.Spacing));
        }

        /// <summary>
        /// Draws the filled abs limit area of the curve.
        /// </summary>
        /// <param name="g">The graphics used to paint.</param>
        private void DrawAbsLimit(Graphics g)
        {
            foreach (IPSCurve ipsCurve in IPSCurves)
            {
                if (ipsCurve.AbsLimit.Enable == true && ipsCurve.Points.Count > 0)
                {
                    FillAbsLimitPoints(ipsCurve);
                    g.FillPolygon(ipsCurve.AbsLimit.Brush, UserToScreen(_absLimitPoints));
                }
            }
        }
        /// <summary>
        /// Fills the points used to draw the abs limit polygon.
        /// </summary>
        /// <param name="ipsCurve">The IPSCurve to draw.</param>
        private void FillAbsLimitPoints(IPSCurve ipsCurve)
        {
            // Builds a closed polygon with twice as many points as the curve. The upper edge (Y +
            // limit) runs forward from index 0, and the lower edge (Y - limit) runs backward from
            // the last index, so FillPolygon traces around the band without crossing itself.
            _absLimitPoints = new PointF[ipsCurve.Points.Count * 2];
            int ix = _absLimitPoints.Length - 1;
            for (int i = 0; i < ipsCurve.Points.Count; i++)
            {
                _absLimitPoints[i] = ipsCurve.Points[i];
                _absLimitPoints[i].Y += ipsCurve.AbsLimit.Value;
                _absLimitPoints[ix] = ipsCurve.Points[i];
                _absLimitPoints[ix].Y -= ipsCurve.AbsLimit.Value;
                ix--;
            }
        }
        /// <summary>
        /// Draws the filled rel limit area of the curve.
        /// </summary>
        /// <param name="g">The graphics used to paint.</param>
        private void DrawRelLimit(Graphics g)
        {
            foreach (IPSCurve ipsCurve in IPSCurves)
            {
                if (ipsCurve.RelLimit.Enable == true && ipsCurve.Points.Count > 0)
                {
                    FillRelLimitPoints(ipsCurve);
                    g.FillPolygon(ipsCurve.RelLimit.Brush, UserToScreen(_relLimitPoints));
                }
            }
        }
        /// <summary>
        /// Fills the 'relative limit' points used to draw the rel limit polygon.
        /// </summary>
        private void FillRelLimitPoints(IPSCurve ipsCurve)
        {
            // The relative band is a percentage of each point's own Y. A point at 10 with a limit
            // of 5 gives 10.5 above and 9.5 below, so the band narrows towards Y = 0. The polygon
            // layout is the same as for the absolute band.
            _relLimitPoints = new PointF[ipsCurve.Points.Count * 2];
            int ix = _relLimitPoints.Length - 1;
            for (int i = 0; i < ipsCurve.Points.Count; i++)
            {
                _relLimitPoints[i] = ipsCurve.Points[i];
                // The percentage is taken from the copied Y before it is changed, so the upper and
                // lower offsets are equal.
                _relLimitPoints[i].Y += (float)(_relLimitPoints[i].Y * ipsCurve.RelLimit.Value / 100.0);
                _relLimitPoints[ix] = ipsCurve.Points[i];
                _relLimitPoints[ix].Y -= (float)(_relLimitPoints[ix].Y * ipsCurve.RelLimit.Value / 100.0);
                ix--;
            }
        }
        /// <summary>
        /// Draws the warning limit areas of the curve.
        /// </summary>
        /// <param name="g">The graphics used to paint.</param>
        private void DrawWarningLimit(Graphics g)
        {
            try
            {
                int ix;
                foreach (IPSCurve ipsCurve in IPSCurves)
                {
                    if (ipsCurve.WarnLimit.Enable == true && ipsCurve.Points.Count > 0)
                    {
                        _pen.Color = ipsCurve.WarnLimit.OutlineColor;
                        _pen.DashStyle = ipsCurve.WarnLimit.DashStyle;
                        _pen.Width = (float)ipsCurve.Width;

                        _warnLimitPoints = new PointF[ipsCurve.Points.Count * 2];
                        // The band arrays are normally still filled from DrawAbsLimit and
                        // DrawRelLimit earlier in the same paint, so that call order in OnPaint
                        // matters. They are only built here if no earlier band has produced them.
                        if (_absLimitPoints == null)
                        {
                            FillAbsLimitPoints(ipsCurve);
                        }
                        if (_relLimitPoints == null)
                        {
                            FillRelLimitPoints(ipsCurve);
                        }

                        ix = _warnLimitPoints.Length - 1;
                        for (int i = 0; i < ipsCurve.Points.Count; i++)
                        {
                            //CALC FOR HIGH READING
                            //GET THE HIGHEST DEVIATION IN X POINT
                            if (_absLimitPoints[i].Y > _relLimitPoints[i].Y)
                            {
                                _warnLimitPoints[i] = _absLimitPoints[i];
                            }
                            else
                            {
                                _warnLimitPoints[i] = _relLimitPoints[i];
                            }
                            // FIND THE WARNING LIMIT IN Y POINT
                            _warnLimitPoints[i].Y = (float)((_warnLimitPoints[i].Y - ipsCurve.Points[i].Y) * ipsCurve.WarnLimit.Value / 100.0) + ipsCurve.Points[i].Y;

                            //CALC FOR LOW READING
                            //GET THE HIGHEST DEVIATION IN X POINT
                            if (_absLimitPoints[ix].Y < _relLimitPoints[ix].Y)
                            {
                                _warnLimitPoints[ix] = _absLimitPoints[ix];
                            }
                            else
                            {
                                _warnLimitPoints[ix] = _relLimitPoints[ix];
                            }
                            // FIND THE WARNING LIMIT IN Y POINT
                            _warnLimitPoints[ix].Y = (float)(ipsCurve.Points[i].Y - (ipsCurve.Points[i].Y - _warnLimitPoints[ix].Y) * ipsCurve.WarnLimit.Value / 100.0);
                            ix--;
                        }
                        g.FillPolygon(ipsCurve.WarnLimit.Brush, UserToScreen(_warnLimitPoints));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Draws the filled abs limit area outline of the curve.
        /// </summary>
        /// <param name="g">The graphics used to paint.</param>
        private void DrawAbsLimitOutline(Graphics g)
        {
            foreach (IPSCurve ipsCurve in IPSCurves)
            {
                if (ipsCurve.AbsLimit.Enable == true && ipsCurve.Points.Count > 0)
                {
                    _pen.Color = ipsCurve.AbsLimit.OutlineColor;
                    _pen.DashStyle = ipsCurve.AbsLimit.DashStyle;
                    _pen.Width = 1;
                    g.DrawLines(_pen, UserToScreen(_absLimitPoints));
                }
            }
        }
        /// <summary>
        /// Draws the filled rel limit area outline of the curve.
        /// </summary>
        /// <param name="g">The graphics used to paint.</param>
        private void DrawRelLimitOutline(Graphics g)
        {
            foreach (IPSCurve ipsCurve in IPSCurves)
            {
                if (ipsCurve.RelLimit.Enable == true && ipsCurve.Points.Count > 0)
                {
                    _pen.Color = ipsCurve.RelLimit.OutlineColor;
                    _pen.DashStyle = ipsCurve.RelLimit.DashStyle;
                    _pen.Width = 1;
                    g.DrawLines(_pen, UserToScreen(_relLimitPoints));
                }
            }
        }
        /// <summary>
        /// Draws the filled warning limit area outline of the curve.
        /// </summary>
        /// <param name="g">The graphics used to paint.</param>
        private void DrawWarnLimitOutline(Graphics g)
        {
            foreach (IPSCurve ipsCurve in IPSCurves)
            {
                if (ipsCurve.WarnLimit.Enable == true && ipsCurve.Points.Count > 0)
                {
                    _pen.Color = ipsCurve.WarnLimit.OutlineColor;
                    _pen.DashStyle = ipsCurve.WarnLimit.DashStyle;
                    _pen.Width = 1;
                    g.DrawLines(_pen, UserToScreen(_warnLimitPoints));
                }
            }
        }

        /// <summary>
        /// Draw the grid lines of the graphic representation.
        /// </summary>
        /// <param name="g">The graphics used to paint.</param>
        private void DrawGrid(Graphics g)
        {
          _pen.Color = _grid.PenColor;
          _pen.Width = _grid.PenWidth;
          _pen.DashStyle = _grid.DashStyle;

          // create the vertical grid lines
          for (double x = _XMin; x <= _XMax; x += _XAxisMajorScaleIncrements)
          {
            g.DrawLine(_pen, UserToScreenX(x), UserToScreenY(_YMin), UserToScreenX(x), UserToScreenY(_YMax));
          }

          // create the horisontal grid lines
          for (double y = _YMin; y <= _YMax; y += _YAxisMajorScaleIncrements)
          {
            g.DrawLine(_pen, UserToScreenX(_XMin), UserToScreenY(y), UserToScreenX(_XMax), UserToScreenY(y));
          }
        }

        /// <summary>
        /// Draws the X and Y axis.
        /// </summary>
        /// <param name="g">The graphics used to paint.</param>
        private void DrawXYAxis(Graphics g)
        {
            _pen.Color = Color.Black;
            _pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            _pen.Width = 1;

            int xAxis;
            int yAxis;

            // The axis goes through zero when the range includes negative values. Otherwise it
            // sits on the lower or left edge of the plot.
            if (_YMin < 0)
            {
                yAxis = UserToScreenY(0);
            }
            else
            {
                yAxis = UserToScreenY(_YMin);
            }
            if (_XMin < 0)
            {
                xAxis = UserToScreenX(0);
            }
            else
            {
                xAxis = UserToScreenX(_XMin);
            }

            g.DrawLine(_pen, UserToScreenX(_XMin), yAxis, UserToScreenX(_XMax), yAxis);
            g.DrawLine(_pen, xAxis, UserToScreenY(_YMin), xAxis, UserToScreenY(_YMax));
        }

        /// <summary>
        /// Draws the X-axis scale.
        /// </summary>
        /// <param name="g">The graphics used to paint.</param>
        private void DrawXAxisScale(Graphics g)
        {
            int delta = 2;

            _pen.Color = Color.Black;
            _pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            _pen.Width = 1;

            int yAxis;

            if (_YMin < 0)
            {
                yAxis = UserToScreenY(0);
            }
            else
            {
                yAxis = UserToScreenY(_YMin);
            }

            // Draw minor scale
            for (double x = _XMin; x <= _XMax; x += _XAxisMinorScaleIncrements)
            {
                g.DrawLine(_pen, UserToScreenX(x), yAxis - delta, UserToScreenX(x), yAxis + delta);
            }

            // Draw major scale
            delta = 5;
            for (double x = _XMin; x <= _XMax; x += _XAxisMajorScaleIncrements)
            {
                g.DrawLine(_pen, UserToScreenX(x), yAxis - delta, UserToScreenX(x), yAxis + delta);
                // Tick labels are centred under their tick and placed just below the major tick
                // mark.
                g.DrawString(x.ToString(), Font, _brushBlack,
                    (float)(UserToScreenX(x) - (g.MeasureString(x.ToString(), Font).Width / 2.0)), (float)(yAxis + delta / 2 + 1));
            }
        }

        /// <summary>
        /// Draws the Y-axis scale.
        /// </summary>
        /// <param name="g">The graphics used to paint.</param>
        private void DrawYAxisScale(Graphics g)
        {
            _pen.Color = Color.Black;
            _pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            _pen.Width = 1;

            int xAxis;

            if (_XMin < 0)
            {
                xAxis = UserToScreenX(0);
            }
            else
            {
                xAxis = UserToScreenX(_XMin);
            }
            int delta = 2;

            //Draw minor scale
            for (double y = _YMin; y <= _YMax; y += _YAxisMinorScaleIncrements)
            {
                g.DrawLine(_pen, xAxis - delta, UserToScreenY(y), xAxis + delta, UserToScreenY(y));
            }

            //Draw major scale
            delta = 5;
            for (double y = _YMin; y <= _YMax; y += _YAxisMajorScaleIncrements)
            {
                g.DrawLine(_pen, xAxis - delta, UserToScreenY(y), xAxis + delta, UserToScreenY(y));
                // Y labels are right-aligned against the axis, with a gap of one tick length, and
                // centred vertically on their tick.
                g.DrawString(y.ToString(), Font, _brushBlack,
                    (float)(xAxis - (g.MeasureString(y.ToString(), Font).Width + delta)), UserToScreenY(y) - g.MeasureString(y.ToString(), Font).Height / 2);
            }
        }

        /// <summary>
        /// Draws the header.
        /// </summary>
        /// <param name="g">The graphics used to paint.</param>
        private void DrawHeader(Graphics g)
        {
            if (!_showHeader)
            {
                return;
            }

            // The header sits about one and a half text lines above the top of the plot, using the
            // Y-label font height as the line height.
            g.DrawString(_header, Font, _brushBlack, ClientRectangle.Right / 2 - g.MeasureString(_header, Font).Width / 2,
                        (float)(UserToScreenY(_YMax) - (g.MeasureString(_YAxisLabel, Font).Height * 1.5)));
        }

        /// <summary>
        /// Draws the x axis label.
        /// </summary>
        /// <param name="g">The graphics used to paint.</param>
        private void DrawXAxisLabel(Graphics g)
        {
            if (!_showXAxisLabel)
            {
                return;
            }

            g.DrawString(_XAxisLabel, Font, _brushBlack, ClientRectangle.Right / 2 - g.MeasureString(_XAxisLabel, Font).Width / 2,
                        ClientRectangle.Bottom - g.MeasureString(_XAxisLabel, Font).Height);
        }

        /// <summary>
        /// Draws the y axis label.
        /// </summary>
        /// <param name="g">The graphics used to paint.</param>
        private void DrawYAxisLabel(Graphics g)
        {
            if (!_showYAxisLabel)
            {
                return;
            }

            g.DrawString(_YAxisLabel, Font, _brushBlack, (float)(UserToScreenX(_XMin) - g.MeasureString(_YAxisLabel, Font).Width / 2.0), 
                (float)(UserToScreenY(_YMax)-(g.MeasureString(_YAxisLabel, Font).Height*1.5)));
        }

        /// <summary>
        /// Draw the added IPSCurves.
        /// </summary>
        /// <param name="g">The graphics used to paint.</param>
        private void DrawCurves(Graphics g)
        {
            // i counts every curve, including disabled ones, so each curve keeps a fixed legend
            // row.
            int i = 0;
            foreach (IPSCurve curve in IPSCurves)
            {
                if (curve.Enable == true && curve.Points.Count > 0)
                {
                    _pen.Color = curve.Color;
                    _pen.Width = (float)curve.Width;
                    _pen.DashStyle = curve.DashStyle;
                    g.DrawLines(_pen, UserToScreen(curve.Points.ToArray()));

                    if (curve.ShowName == true)
                    {
                        int h = (int)g.MeasureString(curve.Name, Font).Height;
                        // The legend swatch is centred vertically on its text row, which is h
                        // pixels tall, starting at the top-left corner of the plot.
                        g.DrawLine(_pen, UserToScreenX(_XMin) + 10, UserToScreenY(_YMax) + h / 2 + h*i, UserToScreenX(_XMin) + 20, UserToScreenY(_YMax) + h / 2 + h*i);
                        g.DrawString(curve.Name, Font, curve.Brush, (float)(UserToScreenX(_XMin) + 25), (float)(UserToScreenY(_YMax)+(h*i)));
                    }
                }
                i++;
            }            
        }


        /// <summary>
        /// Draw the plot point for the curves, if set.
        /// </summary>
        /// <param name="g">The graphics used to paint.</param>
        private void DrawPlot(Graphics g)
        {
            int plotSize;

            foreach (IPSCurve curve in IPSCurves)
            {
                if (curve.Enable == true && curve.Plot.Enable == true)
                {                    
                    plotSize = (int)curve.Plot.Size;
                    foreach (PointF point in curve.Points)
                    {
                        g.FillEllipse(curve.Plot.Brush, this.UserToScreenX(point.X) - (plotSize / 2), this.UserToScreenY(point.Y) - (plotSize / 2), plotSize, plotSize);
                    }
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds IPSCurve to chart.
        /// </summary>
        /// <param name="ipsCurve">The curve to add to chart.</param>
        /// <returns>The index for the added curve.</returns>
        public int AddCurve(IPSCurve ipsCurve)
        {
            // The returned index is only valid until ClearView replaces the list.
            IPSCurves.Add(ipsCurve);
            return IPSCurves.Count - 1;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Updates the Xmin, Xmax, Ymin and Ymax dimensions.
        /// </summary>
        private void UpdateXYMinMax()
        {
            // With AutoScale off, the XMin, XMax, YMin and YMax values set through the properties
            // are kept as they are.
            if (_autoScale == false)
            {
                return;
            }

            if (IPSCurves.Count == 0)
            {
                return;
            }

            // The extremes start inverted, so the first point seen sets both the minimum and the
            // maximum.
            double xmax = Double.MinValue;
            double xmin = Double.MaxValue;
            double ymax = Double.MinValue;
            double ymin = Double.MaxValue;

            foreach (IPSCurve curve in IPSCurves)
            {
                foreach (PointF point in curve.Points)
                {
                    if (point.X > xmax)
                    {
                        xmax = point.X;
                    }
                    if (point.X < xmin)
                    {
                        xmin = point.X;
                    }

                    if (point.Y > ymax)
                    {
                        ymax = point.Y;
                    }
                    if (point.Y < ymin)
                    {
                        ymin = point.Y;
                    }
                }
            }
            // Still inverted when no curve has a point yet: the range set before is kept.
            if (xmin > xmax)
            {
                return;
            }
            // Writes the fields directly instead of going through the setters, so the scale is
            // chosen once per paint rather than four times.
            _XMax = xmax;
            _XMin = xmin;
            _YMax = ymax;
            _YMin = ymin;

            PickScaleX();
            PickScaleY();
        }

        /// <summary>
        /// Calculate the bounded step size.
        /// </summary>
        /// <param name="range">Scale range.</param>
        /// <param name="maxSteps">Max steps.</param>
        /// <returns>The bounded step size.</returns>
        protected double CalcBoundedStepSize(double range, double maxSteps)
        {
            // Like CalcStepSize, but rounds the leading digit up with Ceiling, so the step is
            // never smaller than range / maxSteps. For range 7.3 and maxSteps 5: 1.46 gives
            // magnitude 1 and digit 2, so the step is 2.
            double tempStep = range / maxSteps;
            double log10 = Math.Floor(Math.Log10(tempStep));
            double magnitude = Math.Pow(10.0, log10);
            double magMsd = Math.Ceiling(tempStep / magnitude);

            if (magMsd > 5.0)
                magMsd = 10.0;
            else if (magMsd > 2.0)
                magMsd = 5.0;
            else if (magMsd > 1.0)
                magMsd = 2.0;
            return magMsd * magnitude;
        }

        /// <summary>
        /// Calculate the step size.
        /// </summary>
        /// <param name="range">Scale range.</param>
        /// <param name="targetSteps">Target steps.</param>
        /// <returns>The step size.</returns>
        protected static double CalcStepSize(double range, double targetSteps)
        {
            // Calculate an initial guess at step size
            double tempStep = range / targetSteps;

            // Get the magnitude of the step size
            double mag = Math.Floor(Math.Log10(tempStep));
            double magPow = Math.Pow(10.0, mag);

            // Calculate most significant digit of the new step size
            double magMsd = (int)(tempStep / magPow + 0.5);

            // promote the MSD to either 1, 2, or 5
            if (magMsd > 5.0)
                magMsd = 10.0;
            else if (magMsd > 2.0)
                magMsd = 5.0;
            else if (magMsd > 1.0)
                magMsd = 2.0;

            return magMsd * magPow;
        }

		private void PickScaleX()
		{
            // A zero or negative span would divide by zero in the scaling and the step
            // calculation. Each end is pushed out by 20 % of its own size, or by 0.2 when it is
            // zero. For example, 3..3 becomes 2.4..3.6, and 0..0 becomes -0.2..0.2.
            if (_XMax - _XMin < 1e-30)
            {
                _XMax += 0.2 * (_XMax == 0 ? 1 : Math.Abs(_XMax));
                _XMin -= 0.2 * (_XMin == 0 ? 1 : Math.Abs(_XMin));
            }

            // determine range between points
            if (_XMin > 0 && _XMin / (_XMax - _XMin) < Default.ZeroLever)
            {
                _XMin = 0;
            }

            // This is the mirror case for all-negative data lying close to zero: the axis is
            // extended up to 0.
            if (_XMax < 0 && Math.Abs(_XMax / (_XMax - _XMin)) < Default.ZeroLever)
            {
                _XMax = 0;
            }

            double TargetSteps = Default.TargetXSteps;
			_XAxisMajorScaleIncrements = CalcStepSize(_XMax - _XMin, TargetSteps);
            // The minor tick step is derived from the major step, which gives about two minor
            // ticks per major tick. For a major step of 2, CalcStepSize(2, 2) gives 1.
            _XAxisMinorScaleIncrements = CalcStepSize(_XAxisMajorScaleIncrements, Default.TargetMinorXSteps);

            // XMin is rounded down and XMax rounded up to whole major steps, so the grid starts
            // and ends on a labelled tick. For 0..9 with step 2, XMax becomes 9 + 2 - 1 = 10.
            // _XDelta must be recomputed after this because the screen mapping divides by it.
            _XMin -= MyMod(_XMin, _XAxisMajorScaleIncrements);
			_XMax = MyMod(_XMax, _XAxisMajorScaleIncrements) == 0 ? _XMax : _XMax + _XAxisMajorScaleIncrements - MyMod(_XMax, _XAxisMajorScaleIncrements);
            _XDelta = _XMax - _XMin;
		}

        private void PickScaleY()
        {
            // Same rules as PickScaleX, applied to the Y range. The comments there hold here with
            // X replaced by Y.
            if (_YMax - _YMin < 1e-30)
            {
                _YMax += 0.2 * (_YMax == 0 ? 1 : Math.Abs(_YMax));
                _YMin -= 0.2 * (_YMin == 0 ? 1 : Math.Abs(_YMin));
            }
			
            // determine range between points
            if (_YMin > 0 && _YMin / (_YMax - _YMin) < Default.ZeroLever)
            {
                _YMin = 0;
            }

            if (_YMax < 0 && Math.Abs(_YMax / (_YMax - _YMin)) < Default.ZeroLever)
            {
                _YMax = 0;
            }

            double TargetSteps = Default.TargetYSteps;
            _YAxisMajorScaleIncrements = CalcStepSize(_YMax - _YMin, TargetSteps);
            _YAxisMinorScaleIncrements = CalcStepSize(_YAxisMajorScaleIncrements, Default.TargetMinorYSteps);

            // Snaps YMin down and YMax up to whole major steps, so _YDelta covers the rounded
            // range.
            _YMin -= MyMod(_YMin, _YAxisMajorScaleIncrements);
			_YMax = MyMod(_YMax, _YAxisMajorScaleIncrements) == 0 ? _YMax : _YMax + _YAxisMajorScaleIncrements - MyMod(_YMax, _YAxisMajorScaleIncrements);
            _YDelta = _YMax - _YMin;
		}


		protected double MyMod(double x, double y)
		{
            // A zero divisor returns 0, so the callers leave the bound unchanged instead of
            // producing NaN.
            if (y == 0)
                return 0;
			// This is a floor-based remainder, always between 0 and y, even for negative x, unlike
			// the % operator. MyMod(-3, 2) gives 1, so an XMin of -3 rounds down to -4, not up to
			// -2.
			double intPart = x / y;
			return y * (intPart - Math.Floor(intPart));
		}

        /// <summary>
        /// Conversion from user to screen coordinates for X- and Y-axis.
        /// </summary>
        /// <param name="points"></param>
        /// <returns>Screen points.</returns>
        private PointF[] UserToScreen(PointF[] points)
        {
            PointF[] screenPoints = new PointF[points.Length];

            for (int i = 0; i < points.Length; i++)
            {
                screenPoints[i] = UserToScreen(points[i]);
            }
            return screenPoints;
        }
        /// <summary>
        /// Conversion from user to screen coordinates for X- and Y-axis.
        /// </summary>
        /// <param name="point"></param>
        /// <returns>Screen point.</returns>
        private PointF UserToScreen(PointF point)
        {
            return new PointF(UserToScreenX(point.X), UserToScreenY(point.Y));
        }
        /// <summary>
		/// Conversion from user to screen coordinates for X-axis.
		/// </summary>
		/// <param name="x"></param>
		/// <returns>Screen X coordinate.</returns>
		private int UserToScreenX(double x)
		{
			// Maps [_XMin, _XMax] linearly onto the pixel span between the two spacing margins.
			// Values outside the range fall outside the margins. The result is truncated to whole
			// pixels.
			return (int)((x - _XMin) * (this.Width - 2 * _spacing) / _XDelta + _spacing);
		}
		/// <summary>
		/// Conversion from user to screen coordinates for Y-axis.
		/// </summary>
		/// <param name="y"></param>
		/// <returns>Screen Y coordinate.</returns>
		private int UserToScreenY(double y)
		{
			// Screen Y grows downwards, so the value is flipped: _YMin lands on Height - spacing
			// and _YMax on spacing. For Height 334 and spacing 40, the midpoint of the range maps
			// to pixel 167.
			return (int)((this.Height - 2 * _spacing) * (1 - (y - _YMin) / _YDelta) + _spacing);
		}

        #endregion

        #region IMachineUser Members

        public IPlantStructure PlantStructure
        {
            get
            {
                return this.API.PlantStructure;
            }
        }

        private void IPSCurveView_ValueChanged(IIPSSignal signal)
        {
            try
            {
                if (_calibratedCurve != null)
                {
                    // Read as in CreateCalibrationCurve: a missing parameter gives -1, and the
                    // value is parsed from text, whatever number type the IPS gives it as.
                    _calibratedCurve.RelLimit.Value = (float)(_relLim != null ? double.Parse(_relLim.Value.ToString()) : -1);
                    _calibratedCurve.AbsLimit.Value = (float)(_absLim != null ? double.Parse(_absLim.Value.ToString()) : -1);
                    _calibratedCurve.WarnLimit.Value = (float)(_warnLim != null ? double.Parse(_warnLim.Value.ToString()) : -1);
                    RefreshCurvePoints();
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }
        #endregion

        /// <summary>
        /// Sets the units on X and Y label axes.
        /// </summary>
        private void SetXYAxisLabels()
        {
            if (_device != null)
            {
                string xLabel = "n/a";
                string yLabel = "n/a";

                // The X-axis unit comes from the SetPoint signal and the Y-axis unit from
                // CompAbsLim. Whichever is missing stays "n/a".
                ISignal signalSetPoint = _device.FindSignalByName("SetPoint");
                if (signalSetPoint != null)
                {
                    xLabel = signalSetPoint.Unit;
                }
                else
                {
                    Logger.Internal.LogWarningMessage("IPSCurveView", "Signal 'SetPoint' not found on device " + _device.Name);
                }

                IParameter parCompAbsLim = _device.FindParameterByName("CompAbsLim");
                if (parCompAbsLim != null)
                {
                    yLabel = parCompAbsLim.Unit;
                }
                else
                {
                    Logger.Internal.LogWarningMessage("IPSCurveView", "Parameter 'CompAbsLim' not found on device " + _device.Name);
                }

                // SetHeader can run before the curves are added. An empty header is filled here
                // once the device data is available.
                if (String.IsNullOrEmpty(this.Header))
                {
                    //Could not set the header before because the labels where not yet initialized.
                    SetHeader();
                }

                XAxisLabel = xLabel;
                YAxisLabel = yLabel;
            }
        }

        /// <summary>
        /// Triggered when a new set of curve points errived from plc.
        /// </summary>
        /// <param name="curve"></param>
        private void Curve_CurveChanged(ICurve curve)
        {
            RefreshCurvePoints();
        }

        /// <summary>
        /// Get active points from device on plc and update curve with points.
        /// </summary>
        private void RefreshCurvePoints()
        {
            try
            {
                if (_device != null)
                {
                    // Points are built outside the lock and only swapped in under it, so a paint
                    // never sees a half-filled list. X is MinX + index * Step: MinX 0 and Step 0.5
                    // give X values 0, 0.5, 1 and so on.
                    List<PointF> calPoints = new List<System.Drawing.PointF>();
                    foreach (float calPoint in _device.Curve.CalPoints)
                    {
                        float point = (float)calPoint;
                        calPoints.Add(new PointF(_device.Curve.MinX + (calPoints.Count * _device.Curve.Step), point));
                    }
                    List<PointF> dynPoints = new List<System.Drawing.PointF>();
                    foreach (float dynPoint in _device.Curve.DynPoints)
                    {
                        float point = (float)dynPoint;
                        dynPoints.Add(new PointF(_device.Curve.MinX + (dynPoints.Count * _device.Curve.Step), point));
                    }

                    lock (_lockObject)
                    {
                        // Placeholders are created if a change event arrives before AddIPSCurves
                        // has made the curves.
                        if (_calibratedCurve == null)
                        {
                            _calibratedCurve = new IPSCurve();
                        }
                        _calibratedCurve.Points = calPoints;

                        if (_dynamicCurve == null)
                        {
                            _dynamicCurve = new IPSCurve();
                        }
                        _dynamicCurve.Points = dynPoints;
                    }
                }
                // A repaint is requested even without a device, so the header text still updates.
                InvalidateControl();
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }
        #region IActiveMachineUser Members

        /// <summary>
        /// Active machine in the selector or selected in machine names property.
        /// </summary>
        public IMachine ActiveMachine
        {
            get
            {
                return _machine;
            }
        }

        #endregion
        #region TypeEditor

        /// <summary>
        /// Name of the IPS device that has the curve to be shown in the chart.
        /// </summary>
		[Description("Name of the IPS device that has the curve to be shown in the chart.")]
		[DesignerVisible(true)]
        [Editor(typeof(IPSCurveDeviceEditor), typeof(UITypeEditor))]
        public string Device
        {
            get
            {
                return _deviceName;
            }
            set
            {
                _deviceName = value;
            }
        }

        /// <summary>
        /// Title of the curve diagram. Usually "DeviceName - MachineName".
        /// </summary>
        [DesignerVisible(true)]
        public string Title
        {
            get
            {
                return this.Header;
            }
            set
            {
                this.Header = value;
            }
        }

        [DesignerVisible(true)]
        public bool ShowWarningLimit
        {
            get
            {
                return _showWarningLimit;
            }
            set
            {
                _showWarningLimit = value;
            }
        }

		/// <summary>
		/// Set this to True if it should be possible to change machine using the machine selector.
		/// If set to False, it is not possible to change machine in runmode, and the machine is then set by the MachineName property.
		/// </summary>
		[Description("Set this to True if it should be possible to change machine using the machine selector.\nIf set to False, it is not possible to change machine in runmode, and the machine is then set by the MachineName property.")]
		[DesignerVisible(true)]
        public bool UseGlobalMachineSelector
        {
            get
            {
                return _useGlobalMachineSelector;
            }
            set
            {
                _useGlobalMachineSelector = value;
            }
        }
        #endregion

        #region Explicit Code

        /// <summary>
        /// Tuning constants for autoscaling. ZeroLever is the ratio of distance-from-zero to span
        /// below which an axis is anchored at zero. The step targets set the number of major steps
        /// and the number of minor steps per major step.
        /// </summary>
        private class Default
        {
            #region Public Fields

            public static double ZeroLever = 0.25;
            public static double TargetXSteps = 5;
            public static double TargetYSteps = 5;
            public static double TargetMinorXSteps = 2;
            public static double TargetMinorYSteps = 2;
            #endregion
        }
		#endregion

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            try
            {
                if (_machineSelector != null)
                {
                    // Unsubscribing from the selector keeps a disposed control from being called
                    // on later machine changes.
                    _machineSelector.SelectedChangedEvent -= new EventHandler<MachineSelectorEventArgs>(_machineSelector_SelectedChangedEvent);
                }
                if (_device != null)
                {
                    if (_device != null)
                    {
                        _device.Curve.CurveChanged -= new CurveChangedDelegate(Curve_CurveChanged);
                    }
                    if (_relLim != null)
                    {
                        _relLim.ValueChanged -= new SignalChangedDelegate(IPSCurveView_ValueChanged);
                    }
                    if (_absLim != null)
                    {
                        _absLim.ValueChanged -= new SignalChangedDelegate(IPSCurveView_ValueChanged);
                    }
                    if (_warnLim != null)
                    {
                        _warnLim.ValueChanged -= new SignalChangedDelegate(IPSCurveView_ValueChanged);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // IPSCurveView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "IPSCurveView";
            this.Size = new System.Drawing.Size(472, 334);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
