/*
 * Drives a limit-alarm widget. It binds to a limit-alarm device, found by name on the current
 * machine's IPS, and copies that device's boolean alarm and warning signals and its limit
 * parameters into bindable properties. It also keeps a short rolling trend of the target device's
 * value for an OxyPlot chart. Assigning Machine runs Deinitialize and then Initialize, and the
 * DesignMode setter does the same switch. While bound, a one-shot 500 ms timer re-arms itself on
 * each tick. Each tick samples the target value into a shared point list and publishes a new
 * PlotModel. Three locks guard the shared state: _lockObject covers binding, _timerLock covers the
 * timer, and the point list is locked on itself.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using Color = System.Drawing.Color;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Media;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.Limitalarm
{
    /// <summary>
    /// Most setters raise OnPropertyChanged from BindableBase for their own name and for any string
    /// or range property computed from that value, so bindings on the derived text refresh too.
    /// </summary>
    public class LimitalarmViewModel : BindableBase
    {
        IMachine _machine;
        /// <summary>
        /// Selector whose SelectedChangedEvent drives Machine; it is attached in
        /// SetupMachineSelector and detached there or in Dispose.
        /// </summary>
        IMachineSelector _machineSelector;
        bool _alarmEnable;
        bool _alarmValWarnHi;
        bool _alarmValWarnLo;
        bool _alarmValTooHi;
        bool _alarmValTooLo;
        /// <summary>
        /// Mirrors the limit-alarm device's boolean "Value" signal.
        /// </summary>
        bool _alarmValue;
        /// <summary>
        /// Derived value, recomputed by the two warn-flag setters as ShowWarning AND (low warning
        /// OR high warning).
        /// </summary>
        bool _warnValue;
        string _deviceTooltip;
        string _targetdeviceTooltip;
        string _limitalarmTooltip;
        FontFamily _fontFamily = new FontFamily("SegoeUI");
        Color _backColor = Color.Transparent;
        /// <summary>
        /// Each public brush is built by copying the ARGB bytes of the System.Drawing color that
        /// matches its paired Color field into a WPF color.
        /// </summary>
        public Brush _backBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(Color.Transparent.A, Color.Transparent.R, Color.Transparent.G, Color.Transparent.B));
        public Brush _labelBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(Color.DimGray.A, Color.DimGray.R, Color.DimGray.G, Color.DimGray.B));
        Color _labelColor = Color.DimGray;
        public Brush _valueBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(Color.DimGray.A, Color.DimGray.R, Color.DimGray.G, Color.DimGray.B));
        Color _valueColor = Color.DimGray;
        public Brush _paramBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(Color.Gray.A, Color.Gray.R, Color.Gray.G, Color.Gray.B));
        Color _paramColor = Color.Gray;
        public Brush _alarmBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(Color.Crimson.A, Color.Crimson.R, Color.Crimson.G, Color.Crimson.B));
        Color _alarmColor = Color.Crimson;
        public Brush _warnBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(Color.Gold.A, Color.Gold.R, Color.Gold.G, Color.Gold.B));
        Color _warnColor = Color.Gold;
        Brush _textColor = new SolidColorBrush(Colors.IndianRed);
        bool _showAlarm = true;
        bool _showWarning = true;
        bool _showTrend = true;
        /// <summary>
        /// Device-supplied minimum, 0 until the MinVal parameter is read; Minimum combines it with
        /// _minimum.
        /// </summary>
        double _minVal;
        /// <summary>
        /// Serializes Initialize and Deinitialize, so a machine switch cannot interleave
        /// subscribing and unsubscribing.
        /// </summary>
        object _lockObject = new object();
        /// <summary>
        /// Numeric format strings for the String* properties; a format that ToString rejects falls
        /// back to the default formatting.
        /// </summary>
        string _valueFormat = "N2";
        string _paramFormat = "N1";
        string _device = string.Empty;
        string _label = string.Empty;
        string _unit = string.Empty;
        double _opacity = 1;
        /// <summary>
        /// These values only show before any device is bound; Deinitialize sets Value, MaxVal,
        /// MinVal, HighWarn and LowWarn to 0.
        /// </summary>
        double _value = 0.5;
        double _maxVal = 1;
        double _highWarn = 0.75;
        double _lowWarn = 0.25;
        double _tickFrequency = 0.5;
        /// <summary>
        /// Trend window length in seconds; the TrendSeconds setter keeps it within 1 to 30.
        /// </summary>
        int _trendSeconds = 5;
        /// <summary>
        /// Floors for the displayed range: Minimum is never above _minimum and Maximum never below
        /// _maximum, whatever the device reports.
        /// </summary>
        public double _minimum = -1;
        public double _maximum = 1;

        /// <summary>
        /// Only stored and notified by this class.
        /// </summary>
        bool _useGlobalMachineSelector = true;
        /// <summary>
        /// A non-null value means a binding is active; Initialize skips all lookups while it is
        /// set, so Deinitialize must run before rebinding.
        /// </summary>
        private IDevice _deviceLimitalarm;
        private IDevice _targetDevice;
        /// <summary>
        /// The target child's "Value" signal; both its ValueChanged event and the timer feed
        /// samples from it into the trend.
        /// </summary>
        private ISignal _targetDeviceValueSignal;
        private ISignal _signalEnable;
        private ISignal _signalValue;
        private ISignal _signalValTooLo;
        private ISignal _signalValTooHi;
        private ISignal _signalValWarnLo;
        private ISignal _signalValWarnHi;
        private IParameter _paramMinVal;
        private IParameter _paramMaxVal;
        private IParameter _paramLowWarn;
        private IParameter _paramHighWarn;
        /// <summary>
        /// Starts as true, so the constructor's check passes and a fresh, empty plot model exists
        /// before the view sets DesignMode.
        /// </summary>
        bool _designMode = true;
        /// <summary>
        /// Devices connected as "notify" children, listed in the device tooltip; Deinitialize
        /// clears the list.
        /// </summary>
        List<IDevice> _notifyDeviceList = new List<IDevice>();
        /// <summary>
        /// One-shot timer: period -1 turns off automatic repeats, and TimerCallback re-arms it
        /// after each tick so ticks cannot overlap.
        /// </summary>
        Timer _timer;
        const int _dueTime = 500;
        /// <summary>
        /// Guards creating and disposing _timer, and the whole body of TimerCallback.
        /// </summary>
        object _timerLock = new object();

        public LimitalarmViewModel()
        {
            // With the initial _designMode of true, this Initialize call only creates an empty
            // PlotModel, because Machine is still null.
            if (DesignMode)
            {
                Initialize(Machine);
            }
        }

        /// <summary>
        /// Trend points of the target value, locked on the list itself by AddSignalValue,
        /// InvokePlotModel and Deinitialize.
        /// </summary>
        List<Item> _items = new List<Item>();
        private PlotModel _plotModel;

        /// <summary>
        /// Replaced with a whole new model rather than edited, and set to null while the trend is
        /// hidden.
        /// </summary>
        public PlotModel PlotModel
        {
            get { return _plotModel; }
            set
            {
                _plotModel = value;
                OnPropertyChanged("PlotModel");
            }
        }

        /// <summary>
        /// Calling it again has no effect while a timer exists; the first tick comes _dueTime (500
        /// ms) after creation.
        /// </summary>
        private void StartTimer()
        {
            lock (_timerLock)
            {
                if (_timer == null)
                {
                    _timer = new Timer(TimerCallback, null, _dueTime, -1);
                }
            }
        }

        /// <summary>
        /// Waits for a running callback, since both hold _timerLock; a nulled _timer stops the
        /// callback from re-arming.
        /// </summary>
        private void StopTimer()
        {
            lock (_timerLock)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }
        
        /// <summary>
        /// Samples the current target value every tick, even when the signal has not changed, so
        /// the trend moves on with time and old points age out. It then rebuilds the plot. The next
        /// tick is scheduled only after this work, so the real interval is 500 ms plus the time the
        /// work takes. Exceptions are logged rather than thrown on the thread-pool thread.
        /// </summary>
        private void TimerCallback(object state)
        {
            try
            {
                lock (_timerLock)
                {
                    if (_targetDeviceValueSignal != null)
                    {
                        // The timer stamps its samples with the sampling time, while event-driven
                        // samples carry the signal's own timestamp.
                        AddSignalValue(_targetDeviceValueSignal, DateTime.Now);
                        InvokePlotModel();
                    }
                    if (_timer != null)
                    {
                        // Skipped when StopTimer has already nulled _timer, which ends the chain
                        // of ticks.
                        _timer.Change(_dueTime, -1);
                    }
                }
            }
            catch (Exception e)
            {
                Internal.LogException(e);
            }
        }

        /// <summary>
        /// Builds an empty chart with a hidden time axis and a visible value axis fixed to
        /// Minimum..Maximum. Setting both the normal and absolute limits, and turning off pan and
        /// zoom, stops the user from moving the range. The limits are read when the model is built,
        /// so a change to MinVal or MaxVal shows on the next timer tick.
        /// </summary>
        private PlotModel NewPlotModel()
        {
            var model = new PlotModel { IsLegendVisible = false,
                PlotAreaBorderThickness = new OxyThickness(0) };
            var dataXAxis = new DateTimeAxis
            {
                IsAxisVisible = false,
            };
            model.Axes.Add(dataXAxis);
            var dataYAxis = new LinearAxis
            {
                IsAxisVisible = true,
                IsPanEnabled = false,
                IsZoomEnabled = false,
                AbsoluteMinimum = Minimum,
                Minimum = Minimum,
                AbsoluteMaximum = Maximum,
                Maximum = Maximum,
            };
            model.Axes.Add(dataYAxis);
            return model;
        }
        
        /// <summary>
        /// Gets or sets the too high fixed/configured value.
        /// </summary>
        /// <version version="1.4.0">Added</version>
        public int FixedTooHi { get; set; }
        /// <summary>
        /// Gets or sets the too low fixed/configured value.
        /// </summary>
        /// <version version="1.4.0">Added</version>
		public int FixedTooLo { get; set; }

        public bool Hidden { get; set; }

        /// <summary>
        /// Gets/sets the opacity.
        /// </summary>
        /// <version version="1.1.0">New</version>
        public double Opacity
        {
            get
            {
                return _opacity;
            }
            set
            {
                // Set by SetOpacity from the enable state: 1 when the alarm is enabled, 0.9 when
                // it is not.
                _opacity = value;
                OnPropertyChanged("Opacity");
            }
        }

        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                // StringValue is notified as well, because it is formatted from this value.
                _value = value;
                OnPropertyChanged("Value");
                OnPropertyChanged("StringValue");
            }
        }

        /// <summary>
        /// Gets the string value for displaying.
        /// </summary>
        /// <version version="1.3.0">Added</version>
        public string StringValue
        {
            get {
                try
                {
                    // For example, 3.14159 with "N2" gives "3.14", using the current culture's
                    // separators; a format string that ToString rejects lands in the catch below.
                    return Value.ToString(ValueFormat);
                }
                catch
                {
                    return Value.ToString();
                }
            }
        }

        public double Minimum
        {
            get
            {
                // Lower end of the plotted range: the smaller of the configured floor and the
                // device MinVal. With _minimum -1, MinVal -5 gives -5 and MinVal 0 gives -1.
                return Math.Min(_minimum, _minVal);
            }
            set
            {
                _minimum = value;
                OnPropertyChanged("Minimum");
                OnPropertyChanged("StringMinimum");
            }
        }

        public string StringMinimum
        {
            get
            {
                try
                {
                    return Minimum.ToString(ParamFormat);
                }
                catch
                {
                    return Minimum.ToString();
                }
            }
        }
        public double Maximum
        {
            get
            {
                // Upper end of the plotted range: the larger of the configured ceiling and the
                // device MaxVal. With _maximum 1, MaxVal 120 gives 120 and MaxVal 0.5 gives 1.
                return Math.Max(_maximum, _maxVal);
            }
            set
            {
                _maximum = value;
                OnPropertyChanged("Maximum");
                OnPropertyChanged("StringMaximum");
            }
        }

        public string StringMaximum
        {
            get
            {
                try
                {
                    return Maximum.ToString(ParamFormat);
                }
                catch
                {
                    return Maximum.ToString();
                }
            }
        }
        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        /// <version version="1.3.0">Added</version>
        public double MinVal
        {
            get
            {
                return _minVal;
            }
            set
            {
                _minVal = value;
                OnPropertyChanged("MinVal");
                OnPropertyChanged("StringMinVal");
                // Minimum is notified because its getter reads _minVal.
                OnPropertyChanged("Minimum");
            }
        }

        /// <summary>
        /// Gets the string min value for displaying.
        /// </summary>
        /// <version version="1.3.0">Added</version>
        public string StringMinVal
        {
            get
            {
                try
                {
                    return MinVal.ToString(ParamFormat);
                }
                catch
                {
                    return MinVal.ToString();
                }
            }
        }
        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        /// <version version="1.3.0">Added</version>
        public double MaxVal
        {
            get
            {
                return _maxVal;
            }
            set
            {
                _maxVal = value;
                OnPropertyChanged("MaxVal");
                OnPropertyChanged("StringMaxVal");
                // Maximum is notified because its getter reads _maxVal.
                OnPropertyChanged("Maximum");
            }
        }
        /// <summary>
        /// Gets the string max value for displaying.
        /// </summary>
        /// <version version="1.3.0">Added</version>
		public string StringMaxVal
        {
            get
            {
                try
                {
                    return MaxVal.ToString(ParamFormat);
                }
                catch
                {
                    return MaxVal.ToString();
                }
            }
        }
        /// <summary>
        /// Gets or sets the high value.
        /// </summary>
        /// <version version="1.3.0">Added</version>
		public double HighWarn
        {
            get
            {
                return _highWarn;
            }
            set
            {
                _highWarn = value;
                OnPropertyChanged("HighWarn");
                OnPropertyChanged("StringHighWarn");
            }
        }
        /// <summary>
        /// Gets the string high warn for displaying.
        /// </summary>
        /// <version version="1.3.0">Added</version>
        public string StringHighWarn
        {
            get
            {
                try
                {
                    return HighWarn.ToString(ParamFormat);
                }
                catch
                {
                    return HighWarn.ToString();
                }
            }
        }
        /// <summary>
        /// Gets or sets the low value.
        /// </summary>
        /// <version version="1.3.0">Added</version>
        public double LowWarn
        {
            get
            {
                return _lowWarn;
            }
            set
            {
                _lowWarn = value;
                OnPropertyChanged("LowWarn");
                OnPropertyChanged("StringLowWarn");
            }
        }
        /// <summary>
        /// Gets the string low warn for displaying.
        /// </summary>
        /// <version version="1.3.0">Added</version>
		public string StringLowWarn
        {
            get
            {
                try
                {
                    return LowWarn.ToString(ParamFormat);
                }
                catch
                {
                    return LowWarn.ToString();
                }
            }
        }
        /// <summary>
        /// Gets or sets the designmode of the view model.
        /// This is set internally from the view.
        /// </summary>
        /// <version version="1.3.0">Added</version>
        public bool DesignMode {
			get
            {
                return _designMode;
            }
            // There is no equality check, so setting the same value again still runs Deinitialize
            // or Initialize.
            set
            {
                _designMode = value;
                OnPropertyChanged("DesignMode");
                // Entering design mode drops every subscription and resets the display; leaving it
                // binds to the current Machine.
                if (value)
                {
                    Deinitialize();
                }
                else
                {
                    Initialize(Machine);
                }
            }
		}

        /// <summary>
        /// Gets/sets the value of value high warning
        /// </summary>
        /// <version version="1.1.0">New</version>
        public bool AlarmValWarnHi
        {
            get
            {
                return _alarmValWarnHi;
            }set
            {
                _alarmValWarnHi = value;
                OnPropertyChanged("AlarmValWarnHi");
                // For example, high warning true, low warning false and ShowWarning true give
                // WarnValue true; with ShowWarning false the result is false.
                this.WarnValue = this.ShowWarning && (this.AlarmValWarnLo || this.AlarmValWarnHi);
            }
        }

        /// <summary>
        /// Gets/sets the value of value low warning.
        /// </summary>
        /// <version version="1.1.0">New</version>
        public bool AlarmValWarnLo
        {
            get
            {
                return _alarmValWarnLo;
            }set
            {
                _alarmValWarnLo = value;
                OnPropertyChanged("AlarmValWarnLo");
                // Same rule as in AlarmValWarnHi, so the two warn flags update WarnValue in the
                // same way whichever one changes.
                this.WarnValue = this.ShowWarning && (this.AlarmValWarnLo || this.AlarmValWarnHi);
            }
        }

        /// <summary>
        /// Gets/sets the value of value too high alarm.
        /// </summary>
        /// <version version="1.1.0">New</version>
        public bool AlarmValTooHi
        {
            get
            {
                return _alarmValTooHi;
            }set
            {
                _alarmValTooHi = value;
                OnPropertyChanged("AlarmValTooHi");
            }
        }

        public bool AlarmValTooLo
        {
            get { return _alarmValTooLo; }
            set
            {
                _alarmValTooLo = value;
                OnPropertyChanged("AlarmValTooLo");
            }
        }

        /// <summary>
        /// Gets/sets the alarm enable signal value.
        /// </summary>
        /// <version version="1.1.0">New</version>
        public bool AlarmEnable
        {
            get
            {
                return _alarmEnable;
            }set
            {
                _alarmEnable = value;
                OnPropertyChanged("AlarmEnable");
            }
        }

        public bool AlarmValue
        {
            get { return _alarmValue; }
            set
            {
                _alarmValue = value;
                OnPropertyChanged("AlarmValue");
            }
        }

        public bool WarnValue
        {
            get { return _warnValue; }
            set
            {
                _warnValue = value;
                OnPropertyChanged("WarnValue");
            }
        }

        /// <summary>
        /// Gets/sets the value of let show alarms.
        /// </summary>
        /// <version version="1.1.0">New</version>
        public bool ShowAlarm
		{
            get
            {
                return _showAlarm;
            }set
            {
                _showAlarm = value;
                OnPropertyChanged("ShowAlarm");
            }
        }

        public bool ShowWarning
        {
            get
            {
                return _showWarning;
            }
            set
            {
                _showWarning = value;
                OnPropertyChanged("ShowWarning");
            }
        }

        public IMachine Machine
        {
            get
            {
                return _machine;
            }
            // There is no equality check: assigning the same or a null machine still unbinds and
            // rebinds. With null, no device is found, but Initialize still starts the timer, which
            // then only re-arms itself.
            set
            {
                // Unsubscribing from the old machine's signals before storing the new one keeps
                // old devices from pushing values into this view.
                Deinitialize();
                _machine = value;
                Initialize(value);
                OnPropertyChanged("Machine");
            }
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name. The first match is assigned and the rest
        /// are ignored; with no match, Machine stays as it was.
        /// </summary>
        internal void SetMachine(IList<IMachine> machines, string value)
        {
            foreach (IMachine machine in machines)
            {
                if (machine.Name == value)
                {
                    this.Machine = machine;
                    return;
                }
            }
        }

        public bool UseGlobalMachineSelector
        {
            get
            {
                return _useGlobalMachineSelector;
            }
            set
            {
                _useGlobalMachineSelector = value;
                OnPropertyChanged("UseGlobalMachineSelector");
            }
        }

        /// <summary>
        /// Sets the design mode.
        /// </summary>
        /// <param name="designMode">if set to <c>true</c> [design mode].</param>
        /// <version version="1.3.0">Added</version>
        internal void SetDesignMode(bool designMode)
        {
            // Goes through the DesignMode setter, so the same unbind or rebind happens.
            this.DesignMode = designMode;
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        internal void Dispose()
        {
            try
            {
                // Deinitialize stops the timer and removes the signal handlers; the selector
                // handler is removed afterwards so no new selection can rebind.
                Deinitialize();
                if (_machineSelector != null)
                {
                    _machineSelector.SelectedChangedEvent -= machineSelector_SelectedChangedEvent;
                }
            }
            catch (Exception e)
            {
                Internal.LogException(e);
            }
        }

        /// <summary>
        /// Setups the machine selector setup.
        /// </summary>
        /// <param name="machineSelector">The machine selector.</param>
        /// <version version="1.3.0">Added</version>
		internal void SetupMachineSelector(IMachineSelector machineSelector)
        {
            // The handler is detached from the previous selector first, so replacing a selector
            // leaves no handler behind on it.
            if (_machineSelector != null)
            {
                _machineSelector.SelectedChangedEvent -= machineSelector_SelectedChangedEvent;
            }
            _machineSelector = machineSelector;
            if (_machineSelector != null)
            {
                _machineSelector.SelectedChangedEvent += machineSelector_SelectedChangedEvent;
                
            }
            // Raised at once so Machine follows the new selector's current selection; a null
            // selector sets Machine to null.
            FireMachineSelectorChanged(_machineSelector);
        }

        /// <summary>
        /// Fires the machine selector changed.
        /// </summary>
        /// <param name="selector">The selector.</param>
        /// <version version="1.3.0">Added</version>
        private void FireMachineSelectorChanged(IMachineSelector selector)
        {
            // Builds the event arguments from the selector's current selection, so the same
            // handler serves both the initial sync and real change events.
            machineSelector_SelectedChangedEvent(this, new MachineSelectorEventArgs(selector != null ? selector.Selected : null));
        }

        /// <summary>
        /// Machines the selector_ selected changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MachineSelectorEventArgs"/> instance containing the event data.</param>
        /// <version version="1.3.0">Added</version>
		private void machineSelector_SelectedChangedEvent(object sender, MachineSelectorEventArgs e)
        {
            // Each selection change reassigns Machine and so runs a full unbind and rebind.
            this.Machine = e.Machine;
        }

        /// <summary>
        /// Initializes the specified machine.
        /// </summary>
        /// <param name="machine">The machine.</param>
        /// <version version="1.3.0">Added</version>
		private void Initialize(IMachine machine)
        {
            // Binding steps, all under _lockObject. The device is looked up by the Device name,
            // and its children are sorted into target and notify devices. For each signal and
            // parameter, the handler is attached first and the current value is read after, so the
            // view starts from the device's present state. Signals count only when they hold a
            // bool, and parameters only when they hold a double.
            lock (_lockObject)
	        {
                 // In design mode nothing is bound; the chart only gets a blank model.
                 if (DesignMode)
                {
                    PlotModel = NewPlotModel();
                    return;
                }
                try
                {
                    if (_deviceLimitalarm == null)
                    {
                        if (machine != null && null != machine.IPS)
                        {
                            
                            // Device must already hold the name, because it is read only here;
                            // changing Device later has no effect until the next rebind.
                            _deviceLimitalarm = machine.IPS.FindDeviceByName(Device);
                            if (null != _deviceLimitalarm)
                            {
                                foreach (var connection in _deviceLimitalarm.Children)
                                {
                                    // Child names are compared without regard to case; children
                                    // with any other name are skipped.
                                    if (connection.Name.Equals("target", StringComparison.OrdinalIgnoreCase))
                                    {
                                        _targetDevice = connection.Device;
                                        _targetDeviceValueSignal = connection.Device.FindSignalByName("Value");
                                        if (_targetDeviceValueSignal != null)
                                        {
                                            _targetDeviceValueSignal.ValueChanged += TargetDeviceValueSignal_ValueChanged;
                                            // Seeds the trend with the signal's own timestamp when
                                            // it has one, otherwise with the current time.
                                            AddSignalValue(_targetDeviceValueSignal, _targetDeviceValueSignal.Timestamp.HasValue ? _targetDeviceValueSignal.Timestamp.Value : DateTime.Now);
                                            // A Unit that is already configured wins over the
                                            // signal's unit.
                                            if (string.IsNullOrEmpty(Unit))
                                            {
                                                Unit = _targetDeviceValueSignal.Unit;
                                            }
                                        }
                                    }
                                    else if (connection.Name.Equals("notify", StringComparison.OrdinalIgnoreCase))
                                    {
                                        _notifyDeviceList.Add(connection.Device);
                                    }
                                }
                                _signalEnable = _deviceLimitalarm.FindSignalByName("Enable");
                                if (_signalEnable != null)
                                {
                                    _signalEnable.ValueChanged += _signalEnable_ValueChanged;
                                    if (null != _signalEnable.Value)
                                    {
                                        if (_signalEnable.Value is bool)
                                        {
                                            this.AlarmEnable = (bool)_signalEnable.Value;
                                            this.SetOpacity();
                                        }
                                    }
                                }
                                _signalValue = _deviceLimitalarm.FindSignalByName("Value");
                                if (_signalValue != null)
                                {
                                    _signalValue.ValueChanged += _signalValue_ValueChanged;
                                    if (null != _signalValue.Value)
                                    {
                                        if (_signalValue.Value is bool)
                                        {
                                            this.AlarmValue = (bool)_signalValue.Value;
                                        }
                                    }
                                }
                                _signalValTooLo = _deviceLimitalarm.FindSignalByName("ValTooLo");
                                if (_signalValTooLo != null)
                                {
                                    _signalValTooLo.ValueChanged += _signalValTooLo_ValueChanged;
                                    // The initial too-low state is read only when ShowAlarm is
                                    // true; the change handler has no such check.
                                    if (this.ShowAlarm && null != _signalValTooLo.Value)
                                    {
                                        if (_signalValTooLo.Value is bool)
                                        {
                                            this.AlarmValTooLo = (bool)_signalValTooLo.Value;
                                        }
                                    }
                                }
                                _signalValTooHi = _deviceLimitalarm.FindSignalByName("ValTooHi");
                                if (_signalValTooHi != null)
                                {
                                    _signalValTooHi.ValueChanged += _signalValTooHi_ValueChanged;
                                    if (null != _signalValTooHi.Value)
                                    {
                                        if (_signalValTooHi.Value is bool)
                                        {
                                            this.AlarmValTooHi = (bool)_signalValTooHi.Value;
                                        }
                                    }
                                }
                                _signalValWarnLo = _deviceLimitalarm.FindSignalByName("ValWarnLo");
                                if (_signalValWarnLo != null)
                                {
                                    _signalValWarnLo.ValueChanged += _signalValWarnLo_ValueChanged;
                                    if (null != _signalValWarnLo.Value)
                                    {
                                        if (_signalValWarnLo.Value is bool)
                                        {
                                            this.AlarmValWarnLo = (bool)_signalValWarnLo.Value;
                                        }
                                    }
                                }
                                _signalValWarnHi = _deviceLimitalarm.FindSignalByName("ValWarnHigh");
                                if (_signalValWarnHi != null)
                                {
                                    _signalValWarnHi.ValueChanged += _signalValWarnHi_ValueChanged;
                                    if (null != _signalValWarnHi.Value)
                                    {
                                        if (_signalValWarnHi.Value is bool)
                                        {
                                            this.AlarmValWarnHi = (bool)_signalValWarnHi.Value;
                                        }
                                    }
                                }
                                _paramMaxVal = _deviceLimitalarm.FindParameterByName("MaxVal");
                                if (_paramMaxVal != null)
                                {
                                    _paramMaxVal.ValueChanged += _paramMaxVal_ValueChanged;
                                    // A parameter holding any boxed type other than double, such
                                    // as an int, is ignored and the property keeps its value.
                                    if (null != _paramMaxVal.Value && _paramMaxVal.Value is double)
                                    {
                                        this.MaxVal = (double)_paramMaxVal.Value;
                                    }
                                }
                                _paramMinVal = _deviceLimitalarm.FindParameterByName("MinVal");
                                if (_paramMinVal != null)
                                {
                                    _paramMinVal.ValueChanged += _paramMinVal_ValueChanged;
                                    if (null != _paramMinVal.Value && _paramMinVal.Value is double)
                                    {
                                        this.MinVal = (double)_paramMinVal.Value;
                                    }
                                }
                                _paramHighWarn = _deviceLimitalarm.FindParameterByName("HighWarn");
                                if (_paramHighWarn != null)
                                {
                                    _paramHighWarn.ValueChanged += _paramHighWarn_ValueChanged;
                                    if (null != _paramHighWarn.Value && _paramHighWarn.Value is double)
                                    {
                                        this.HighWarn = (double)_paramHighWarn.Value;
                                    }
                                }
                                _paramLowWarn = _deviceLimitalarm.FindParameterByName("LowWarn");
                                if (_paramLowWarn != null)
                                {
                                    _paramLowWarn.ValueChanged += _paramLowWarn_ValueChanged;
                                    if (null != _paramLowWarn.Value && _paramLowWarn.Value is double)
                                    {
                                        this.LowWarn = (double)_paramLowWarn.Value;
                                    }
                                }
                            }
                        }
                        // Runs whenever this block is entered, even when the machine, its IPS or
                        // the device was not found.
                        StartTimer();
                    }
                }
                catch (Exception e)
                {
                    Internal.LogException(e);
                }
	        }
        }

        /// <summary>
        /// Dims the widget slightly while the alarm is disabled instead of hiding it.
        /// </summary>
        private void SetOpacity()
        {
            if (AlarmEnable)
            {
                Opacity = 1;
            }
            else
            {
                Opacity = 0.9;
            }
        }
        
        private void _signalEnable_ValueChanged(IIPSSignal signal)
        {
            // Null or non-bool values are ignored, so the property keeps its last state; the other
            // bool signal handlers below follow the same rule.
            if (signal != null && signal.Value != null)
            {
                if (signal.Value is bool)
                {
                    this.AlarmEnable = (bool)signal.Value;
                    this.SetOpacity();
                }
            }
        }

        private void _signalValTooLo_ValueChanged(IIPSSignal signal)
        {
            if (signal != null && signal.Value != null)
            {
                if (signal.Value is bool)
                {
                    this.AlarmValTooLo = (bool)signal.Value;
                }
            }
        }

        private void _signalValTooHi_ValueChanged(IIPSSignal signal)
        {
            if (signal != null && signal.Value != null)
            {
                if (signal.Value is bool)
                {
                    this.AlarmValTooHi = (bool)signal.Value;
                }
            }
        }

        private void _signalValWarnLo_ValueChanged(IIPSSignal signal)
        {
            if (signal != null && signal.Value != null)
            {
                if (signal.Value is bool)
                {
                    this.AlarmValWarnLo = (bool)signal.Value;
                }
            }
        }

        private void _signalValWarnHi_ValueChanged(IIPSSignal signal)
        {
            if (signal != null && signal.Value != null)
            {
                if (signal.Value is bool)
                {
                    this.AlarmValWarnHi = (bool)signal.Value;
                }
            }
        }

        /// <summary>
        /// Undoes Initialize under the same lock. Each handler is detached before its field is
        /// nulled, so old devices stop calling in. Displayed values and flags are then reset, the
        /// tooltips cleared, the timer stopped, and the trend replaced with an empty chart. A timer
        /// tick that still runs finds _targetDeviceValueSignal null and adds no point.
        /// </summary>
        private void Deinitialize()
        {
            lock (_lockObject)
	        {
                if (_deviceLimitalarm != null)
                {
                    _deviceLimitalarm = null;
                }
                if (_targetDevice != null)
                {
                    _targetDevice = null;
                }
                if (_targetDeviceValueSignal != null)
                {
                    _targetDeviceValueSignal.ValueChanged -= TargetDeviceValueSignal_ValueChanged;
                    _targetDeviceValueSignal = null;
                }
                if (_signalEnable != null)
                {
                    _signalEnable.ValueChanged -= _signalEnable_ValueChanged;
                    _signalEnable = null;
                }
                if (_signalValue != null)
                {
                    _signalValue.ValueChanged -= _signalValue_ValueChanged;
                    _signalValue = null;
                }
                if (_signalValTooLo != null)
                {
                    _signalValTooLo.ValueChanged -= _signalValTooLo_ValueChanged;
                    _signalValTooLo = null;
                }
                if (_signalValTooHi != null)
                {
                    _signalValTooHi.ValueChanged -= _signalValTooHi_ValueChanged;
                    _signalValTooHi = null;
                }
                if (_signalValWarnLo != null)
                {
                    _signalValWarnLo.ValueChanged -= _signalValWarnLo_ValueChanged;
                    _signalValWarnLo = null;
                }
                if (_signalValWarnHi != null)
                {
                    _signalValWarnHi.ValueChanged -= _signalValWarnHi_ValueChanged;
                    _signalValWarnHi = null;
                }
                if (_paramMaxVal != null)
                {
                    _paramMaxVal.ValueChanged -= _paramMaxVal_ValueChanged;
                    _paramMaxVal = null;
                }
                if (_paramMinVal != null)
                {
                    _paramMinVal.ValueChanged -= _paramMinVal_ValueChanged;
                    _paramMinVal = null;
                }
                if (_paramHighWarn != null)
                {
                    _paramHighWarn.ValueChanged -= _paramHighWarn_ValueChanged;
                    _paramHighWarn = null;
                }
                if (_paramLowWarn != null)
                {
                    _paramLowWarn.ValueChanged -= _paramLowWarn_ValueChanged;
                    _paramLowWarn = null;
                }
                // These resets raise change notifications, and the warn-flag setters also
                // recompute WarnValue along the way.
                Value = 0;
                MaxVal = 0;
                MinVal = 0;
                HighWarn = 0;
                LowWarn = 0;
                AlarmValTooHi = false;
                AlarmValTooLo = false;
                AlarmValWarnHi = false;
                AlarmValWarnLo = false;
                AlarmValue = false;
                AlarmEnable = false;
                WarnValue = false;
                DeviceToolTip = null;
                TargetdeviceToolTip = null;
                LimitalarmTooltip = null;
                

                StopTimer();

                // AlarmEnable is false by now, so the widget is left at opacity 0.9.
                SetOpacity();

                _notifyDeviceList.Clear();

                // Taking the list lock stops an in-flight AddSignalValue from adding a point
                // between the clear and the new model.
                lock (_items)
                {
                    _items.Clear();

                    // This also gives a non-null model again when the trend was hidden and
                    // PlotModel had been set to null.
                    PlotModel = NewPlotModel();
                }
            }
        }

        private void _paramHighWarn_ValueChanged(IIPSSignal signal)
        {
            // Parameter change handlers accept only boxed doubles; any other value leaves the
            // property unchanged.
            if (signal != null && signal.Value != null && signal.Value is double)
            {
                this.HighWarn = (double)signal.Value;
            }
        }

        private void _paramLowWarn_ValueChanged(IIPSSignal signal)
        {
            if (signal != null && signal.Value != null && signal.Value is double)
            {
                this.LowWarn = (double)signal.Value;
            }
        }

        private void _paramMinVal_ValueChanged(IIPSSignal signal)
        {
            if (signal != null && null != signal.Value && signal.Value is double)
            {
                this.MinVal = (double)signal.Value;
            }
        }

        private void _paramMaxVal_ValueChanged(IIPSSignal signal)
        {
            if (signal != null && null != signal.Value && signal.Value is double)
            {
                this.MaxVal = (double)signal.Value;
            }
        }

        /// <summary>
        /// Event-driven samples only add a point; the plot itself is rebuilt on the next timer
        /// tick.
        /// </summary>
        private void TargetDeviceValueSignal_ValueChanged(IIPSSignal signal)
        {
            AddSignalValue(signal, signal.Timestamp.HasValue ? signal.Timestamp.Value : DateTime.Now);
        }

        /// <summary>
        /// Converts the sample to double: a double is taken as is, a bool becomes 1 or 0, and a
        /// float is widened. A null value sets Value to 0 without adding a point, and any other
        /// type is ignored entirely.
        /// </summary>
        private void AddSignalValue(IIPSSignal signal, DateTime timestamp)
        {
            if (signal == null)
            {
                return;
            }
            if (null == signal.Value)
            {
                Value = 0;
                return;
            }
            
            if (signal.Value is double)
            {
                Value = (double)signal.Value;
            }
            else if (signal.Value is bool)
            {
                Value = Convert.ToDouble((bool)signal.Value);
            }
            else if (signal.Value is float)
            {
                Value = Convert.ToDouble((float)signal.Value);
            }
            else
            {
                return;
            }
            // With the trend hidden, only Value is updated and no point is stored.
            if (!ShowTrend) 
            {
                /// if show trend is false, and the PlotModel is not null,
                /// the PlotModel needs to be set to null to avoid that
                /// the trend is shown in the widget after the property is set to false
                if (PlotModel != null)
                {
                    PlotModel = null;
                }
                return;
            }
            lock(_items)
            {
                _items.Add(new Item { Timestamp = timestamp, Value = Value });
                // Pruning needs at least two points, so one stale point can stay. Points older
                // than TrendSeconds before now are dropped. For example, at t=10 s with
                // TrendSeconds 5, points stamped before t=5 s go, including a just-added point
                // whose signal timestamp is that old.
                if (_items.Count > 1)
                {
                    // The list is edited in place, so every thread keeps locking the same
                    // object.
                    _items.RemoveAll(
                                          item => item.Timestamp.Value.Ticks < 
                                              DateTime.Now.AddSeconds(-TrendSeconds).Ticks);
                    // Sorting by time is needed because event samples carry the signal timestamp
                    // and timer samples carry the current time, so they can arrive out of order;
                    // the line series then draws left to right.
                    _items.Sort((a, b) => a.Timestamp.Value.Ticks.CompareTo(b.Timestamp.Value.Ticks));

                }
            }
        }

        /// <summary>
        /// Each tick a new model gets a copy of the points, so the published series never shares
        /// the live list. Nothing is published when there is no current model and the trend is
        /// hidden.
        /// </summary>
        private void InvokePlotModel()
        {
            var model = NewPlotModel();

            List<Item> points;
            lock (_items)
            {
                // The copy is taken under the list lock, so later adds and prunes do not change
                // the points being drawn.
                points = _items.ToList();
            }

            var dataseries = new LineSeries
            {
                ItemsSource = points,
                StrokeThickness = 1,
                DataFieldX = "Timestamp",
                DataFieldY = "Value"
            };
            
            var current = PlotModel;
            if (current == null && !ShowTrend)
            {
                // AddSignalValue nulls PlotModel once the trend is hidden, so this check leaves
                // the chart empty instead of bringing it back.
                return;
            }
            // The lock is taken on the old model's SyncRoot, which OxyPlot uses while rendering,
            // so the swap does not happen in the middle of a draw. Without an old model the new
            // one is locked.
            lock ((current ?? model).SyncRoot)
            {
                model.Series.Add(dataseries);
                
                // This runs on the timer's thread, so PropertyChanged for PlotModel is raised from
                // that thread.
                PlotModel = model;
            }
        }

        #region Text

        /// <summary>
        /// Gets/sets the color to be used for displaying the various text.
        /// </summary>
        /// <version version="1.3.0">Added</version>
		public Brush TextColor
        {
            get
            {
                return _textColor;
            }
            set
            {
                // The check compares brush references, so only assigning a different brush object
                // raises a notification.
                if (_textColor == value)
                {
                    return;
                }
                _textColor = value;
                OnPropertyChanged("TextColor");
            }
        }
        /// <summary>
        /// Gets/sets the value format (used in the ToString)
        /// </summary>
        /// <version version="1.3.0">Added</version>
		public string ValueFormat
        {
            get
            {
                return _valueFormat;
            }
            set
            {
                _valueFormat = value;
                // Only StringValue depends on this format, so only it is notified.
                OnPropertyChanged("StringValue");
            }
        }
        /// <summary>
        /// Gets/sets the parameter format (used when setting minvalue, maxvalue and indicator in the ToString)
        /// </summary>
        /// <version version="1.3.0">Added</version>
		public string ParamFormat
        {
            get
            {
                return _paramFormat;
            }
            set
            {
                // The string forms of the ranges and limits use this format, so their names are
                // notified again to refresh bindings.
                _paramFormat = value;
                OnPropertyChanged("ParamFormat");
                OnPropertyChanged("StringMinVal");
                OnPropertyChanged("StringMaxVal");
                OnPropertyChanged("Minimum");
                OnPropertyChanged("Maximum");
                OnPropertyChanged("HighWarn");
                OnPropertyChanged("HowWarn");
            }
        }

        /// <summary>
        /// Gets/sets the tick frequency.
        /// Default value 0.5
        /// </summary>
        /// <version version="1.3.0">Added</version>
		public double TickFrequency
        {
            get
            {
                return _tickFrequency;
            }
            set
            {
                _tickFrequency = value;
                OnPropertyChanged("TickFrequency");
            }
        }

        #endregion Text

        #region Device

        public string Device
        {
            get
            {
                return _device;
            }
            // Raises no notification and does not rebind. The Label default is copied only while
            // Label is empty, so a Label set earlier is kept.
            set
            {
                _device = value;
                if (string.IsNullOrEmpty(Label))
                {
                    Label = Device;
                }
            }
        }

        public string Label
        {
            get
            {
                return _label;
            }
            set
            {
                _label = value;
                OnPropertyChanged("Label");
            }
        }

        public string Unit
        {
            get
            {
                return _unit;
            }
            set
            {
                _unit = value;
                OnPropertyChanged("Unit");
            }
        }

        /// <summary>
        /// Gets/sets the devices tooltip.
        /// </summary>
        /// <version version="1.3.0">Added</version>
        public string DeviceToolTip
        {
            get
            {
                return _deviceTooltip;
            }
            set
            {
                _deviceTooltip = value;
                OnPropertyChanged("DeviceToolTip");
            }
        }

        /// <summary>
        /// Gets/sets the target devices tooltip.
        /// </summary>
        /// <version version="1.3.0">Added</version>
        public string TargetdeviceToolTip
        {
            get
            {
                return _targetdeviceTooltip;
            }
            set
            {
                _targetdeviceTooltip = value;
                OnPropertyChanged("TargetdeviceToolTip");
            }
        }

        /// <summary>
        /// Gets/sets the limitalarm tooltip.
        /// </summary>
        /// <version version="1.3.0">New</version>
        public string LimitalarmTooltip
        {
            get
            {
                return _limitalarmTooltip;
            }
            set
            {
                _limitalarmTooltip = value;
                OnPropertyChanged("LimitalarmTooltip");
            }
        }

        /// <summary>
        /// Builds the device tooltip: the device's problem text, a "Notify:" header, and one line
        /// per notify device. Without a bound device, the tooltip keeps its previous value.
        /// </summary>
        internal void UpdateDeviceToolTip()
        {
            if (null != _deviceLimitalarm)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine(_deviceLimitalarm.ProblemText);
                builder.AppendLine("Notify:");
                foreach( var device in _notifyDeviceList)
                {
                    builder.AppendLine(device.Name);
                }
                DeviceToolTip = builder.ToString();
            }
        }

        internal void UpdateTargetdeviceToolTip()
        {
            // Builds the target tooltip: the target device's problem text, a "Target:" header, and
            // the target's name. Without a bound target, the tooltip keeps its previous value.
            if (null != _targetDevice)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine(_targetDevice.ProblemText);
                builder.AppendLine("Target:");
                builder.AppendLine(_targetDevice.Name);
                TargetdeviceToolTip = builder.ToString();
            }
        }

        internal void UpdateLimitalarmToolTip()
        {
            // Four "name: value" lines using the default ToString rather than ParamFormat, with no
            // newline after the last. For example, limits 0, 10, 8 and 2 give "MinVal: 0",
            // "MaxVal: 10", "HighWarn: 8" and "LowWarn: 2".
            if(null != _deviceLimitalarm )
            {
                StringBuilder builder = new StringBuilder();
                builder.Append("MinVal: ");
                builder.AppendLine(this.MinVal.ToString());
                builder.Append("MaxVal: ");
                builder.AppendLine(this.MaxVal.ToString());
                builder.Append("HighWarn: ");
                builder.AppendLine(this.HighWarn.ToString());
                builder.Append("LowWarn: ");
                builder.Append(this.LowWarn.ToString());
                LimitalarmTooltip =  builder.ToString();
            }
        }
        #endregion Device

        public System.Drawing.Font Font
        {
            get;
            // Only this assembly can assign the font.
            internal set;
        }

        /// <summary>
        /// Gets/sets the font family of the font to be used.
        /// </summary>
        /// <version version="1.3.0">Added</version>
        public FontFamily FontFamily
        {
            get
            {
                return _fontFamily;
            }
            set
            {
                // No change notification is raised, so a binding does not see a later assignment.
                _fontFamily = value;
            }
        }

        public System.Drawing.Color ParamColor
        {
            get
            {
                return _paramColor;
            }
            set
            {
                // The System.Drawing color setters return early when the color is unchanged, so no
                // repeat notification is sent.
                if (_paramColor == value)
                {
                    return;
                }
                _paramColor = value;
                OnPropertyChanged("ParamColor");
            }
        }

        public Brush ParamBrush
        {
            get
            {
                return _paramBrush;
            }
            set
            {
                // The brush setters have no equality check and notify on every assignment.
                _paramBrush = value;
                OnPropertyChanged("ParamBrush");
            }
        }

        public Brush ValueBrush
        {
            get
            {
                return _valueBrush;
            }
            set
            {
                _valueBrush = value;
                OnPropertyChanged("ValueBrush");
            }
        }

        public System.Drawing.Color ValueColor
        {
            get
            {
                return _valueColor;
            }
            set
            {
                if (_valueColor == value)
                {
                    return;
                }
                _valueColor = value;
                OnPropertyChanged("ValueColor");
            }
        }

        /// <summary>
        /// Gets/sets the color off the lables.
        /// This is not used,
        /// use labelbrush instead
        /// </summary>
        /// <version version="1.3.0">Added</version>
        public System.Drawing.Color LabelColor
        {
            get
            {
                return _labelColor;
            }
            set
            {
                if (_labelColor == value)
                {
                    return;
                }
                _labelColor = value;
                OnPropertyChanged("LabelColor");
            }
        }

        public Brush LabelBrush
        {
            get
            {
                return _labelBrush;
            }
            set
            {
                _labelBrush = value;
                OnPropertyChanged("LabelBrush");
            }
        }

        public System.Drawing.Color BackColor
        {
            get
            {
                return _backColor;
            }
            set
            {
                if (_backColor == value)
                {
                    return;
                }
                _backColor = value;
                OnPropertyChanged("BackColor");
            }
        }

        public Brush BackBrush
        {
            get
            {
                return _backBrush;
            }
            set
            {
                _backBrush = value;
                OnPropertyChanged("BackBrush");
            }
        }
        
        /// <summary>
        /// Gets/sets the value of the alarm color.
        /// This is not used,
        /// use alarmbrush instead
        /// </summary>
        /// <version version="1.3.0">Added</version>
		public System.Drawing.Color AlarmColor
        {
            get
            {
                return _alarmColor;
            }
            set
            {
                if (_alarmColor == value)
                {
                    return;
                }
                _alarmColor = value;
                OnPropertyChanged("AlarmColor");
            }
        }
        /// <summary>
        /// Gets/sets the value of the warn color.
        /// This is not used,
        /// use warnbrush instead
        /// </summary>
        /// <version version="1.3.0">Added</version>
		public System.Drawing.Color WarnColor
        {
            get
            {
                return _warnColor;
            }
            set
            {
                if (_warnColor == value)
                {
                    return;
                }
                _warnColor = value;
                OnPropertyChanged("WarnColor");
            }
        }

        /// <summary>
        /// Gets/sets the brush used for the alarm indicator.
        /// </summary>
        /// <version version="1.3.0">Added</version>
		public Brush AlarmBrush
        {
            get
            {
                return _alarmBrush;
            }
            set
            {
                _alarmBrush = value;
                OnPropertyChanged("AlarmBrush");
            }
        }

        /// <summary>
        /// Gets/sets the brush used for the warn indicator.
        /// </summary>
        /// <version version="1.3.0">Added</version>
		public Brush WarnBrush
        {
            get
            {
                return _warnBrush;
            }
            set
            {
                _warnBrush = value;
                OnPropertyChanged("WarnBrush");
            }
        }

        public bool ShowTrend
        {
            get
            {
                return _showTrend;
            }
            // Setting it to false makes the next AddSignalValue set PlotModel to null. Setting it
            // back to true lets the next timer tick publish a model again.
            internal set
            {
                _showTrend = value;
                OnPropertyChanged("ShowTrend");
            }
        }

        /// <summary>
        /// Gets/sets the trend time in seconds.
        /// Min 1, Max 30.
        /// </summary>
        /// <version version="1.3.0">Added</version>
		public int TrendSeconds
        {
            get
            {
                return _trendSeconds;
            }
            set
            {
                _trendSeconds = value;
                // Clamped to the 1..30 range: 0 becomes 1 and 45 becomes 30. The notification is
                // raised even when the value was clamped.
                if (_trendSeconds < 1)
                {
                    _trendSeconds = 1;
                }
                if (_trendSeconds > 30)
                {
                    _trendSeconds = 30;
                }
                OnPropertyChanged("TrendSeconds");
            }
        }

        private void _signalValue_ValueChanged(IIPSSignal signal)
        {
            // Live updates of AlarmValue follow ShowAlarm, while the initial read in Initialize
            // does not check it.
            if (this.ShowAlarm && signal != null && null != signal.Value)
            {
                if (signal.Value is bool)
                {
                    this.AlarmValue = (bool)signal.Value;
                    
                }
            }
        }
    }
}
