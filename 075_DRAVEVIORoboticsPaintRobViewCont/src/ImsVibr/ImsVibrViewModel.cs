/*
 * Plots vibration data for the selected machine. The view model finds the A1IMS, A1IMSVibr and
 * A1Atom devices through the machine's IPS and subscribes to their signals. Frequency and
 * amplitude changes are buffered, and a System.Timers.Timer drains them on each tick: the timer's
 * Elapsed handler pairs frequency with amplitude, folds each pair into min/max frequency buckets,
 * and assigns a freshly built OxyPlot model. Setting Machine runs Deinitialize before Initialize,
 * so subscriptions and the timer are torn down before new ones are made. Signal handlers and the
 * timer share the buffers and buckets, and each of these collections is locked on itself.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.ImsVibr
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Timers;

  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
  using OxyPlot;
  using OxyPlot.Axes;
  using OxyPlot.Annotations;
  using OxyPlot.Series;


  /// <summary>
  /// View-model class for the ImsVibr control.
  /// </summary>
  public class ImsVibrViewModel : BindableBase, IPlotModel
  {
    /// <summary>
    /// Replaced as a whole on every timer tick or by design-mode setup. It is never mutated in
    /// place, and Render and Update only invalidate it.
    /// </summary>
    private PlotModel _model;
    private IPlotView _currentPlotView;

    private IMachine _machine;
    private IDevice _deviceA1Ims;
    private IDevice _deviceA1IMSVibr;
    private IDevice _deviceA1Atom;

    private ISignal _signalSensorTemp;
    private ISignal _signalFrequency;
    private ISignal _signalAmplitude;
    private ISignal _signalActual;

    private IParameter _paramLowerCutFreq;
    private IParameter _paramUpperCutFreq;
    private IParameter _paramSamplingFreq;

    /// <summary>
    /// Filled with the machine name by Initialize when empty, and cleared by Deinitialize only
    /// while it still equals that name.
    /// </summary>
    private string _title;
    private string _subtitle;
    /// <summary>
    /// Width in Hz of one bucket, computed by ClearBuckets and used by AppendDatas to snap a
    /// frequency onto a bucket start.
    /// </summary>
    private int _freqIncrements;
    private string _nameAmplitudeUnit;
    private string _nameFrequencyUnit;
    private string _nameActualUnit;
    private string _nameSensorTempUnit;

    private Timer _timerNewDataUpdate;

    private IMachineSelector _machineSelector;

    private string _textClear;
    private string _textMaxMin;
    private string _textAverage;

    /// <summary>
    /// Latest frequency and amplitude accepted by AppendDatas. They position the live bar and
    /// amplitude line and fill in for a missing partner in MatchData.
    /// </summary>
    private double _currFreq { get; set; }
    private double _currAmp { get; set; }
    /// <summary>
    /// Derived from the A1Atom Actual signal: the raw value is kept for the label and a scaled
    /// value is kept for the vertical line's position.
    /// </summary>
    private double _currActualHz;
    private double _currActualRpm;
    private double _currSensorTemp { get; set; }

    /// <summary>
    /// Raw frequency and amplitude changes appended by the bulk-change handlers and drained by
    /// MatchData. Each list is locked on itself.
    /// </summary>
    private List<DataChange> _fData = new List<DataChange>();
    private List<DataChange> _aData = new List<DataChange>();
    /// <summary>
    /// One entry per frequency bucket holding the min and max amplitude seen. A bucket with Min and
    /// Max both zero counts as empty.
    /// </summary>
    private List<Data> _datas = new List<Data>();

    /// <summary>
    /// Serializes Initialize and Deinitialize. OnNewData does not take this lock.
    /// </summary>
    private readonly object _lockObject = new object();

    private bool _useGlobalMachineSelector = true;

    private bool _designMode = true;

    private int _width = 300;
    private int _height = 300;

    /// <summary>
    /// Timer interval, read only when Initialize creates the timer.
    /// </summary>
    private int _refreshRate = 500; //ms
    /// <summary>
    /// Defaults for the plotted frequency window and bucket layout. Initialize overwrites them from
    /// device parameters, and Deinitialize does not reset them.
    /// </summary>
    private int _lowerCutFreq = 55;
    private int _upperCutFreq = 1205;
    private int _samplingFreq = 6666;

    ///<summary>
    ///Initializes a new instance of the <see cref="ImsVibrViewModel"/> class.
    ///</summary>
    public ImsVibrViewModel()
    {
      // Because _designMode starts as true, construction builds the placeholder plot until
      // SetDesignMode switches it off and a machine is assigned.
      if (this.DesignMode)
      {
        Initialize(null);
      }
    }

    /// <summary>
    /// Updates the series titles used on the next tick. The fields are written directly, so no
    /// PropertyChanged is raised for TextClear.
    /// </summary>
    internal void translation_LanguageChanged(string strLanguage)
    {
      this._textClear = Translation.GetString("Clear");
      this._textMaxMin = Translation.GetString("MaxMin");
      this._textAverage = Translation.GetString("Average");
    }

    internal void Clear()
    {
      this.ClearBuckets();
    }

    /// <summary>
    /// Disposes this instance and releases all resources.
    /// </summary>
    internal void Dispose()
    {
      try
      {
        // Stops the timer and drops the subscriptions before the selector handler is removed. Any
        // exception is logged rather than thrown to the caller.
        this.Deinitialize();

        //Remove the machine selector subscription (if subscribed)
        if (_machineSelector != null)
        {
          _machineSelector.SelectedChangedEvent -= new EventHandler<MachineSelectorEventArgs>(this.machineSelector_SelectedChangedEvent);
        }

      }
      catch (Exception ex)
      {
        Logger.Internal.LogException(ex);
      }
    }

    /// <summary>
    ///  Deinitializes the view by unsubscribing from the signal events.
    /// </summary>
    private void Deinitialize()
    {
      lock (_lockObject)
      {
        // The timer is stopped and detached first so that no further ticks are started while the
        // signal fields are being released.
        if (this._timerNewDataUpdate != null)
        {
          this._timerNewDataUpdate.Stop();
          this._timerNewDataUpdate.Elapsed -= this.OnNewData;
          this._timerNewDataUpdate.Dispose();
          this._timerNewDataUpdate = null;
        }

        //Release the device device A1IMS
        if (_deviceA1Ims != null)
        {
          _deviceA1Ims = null;
        }

        //Release the device device A1Atom
        if (_deviceA1Atom != null)
        {
          _deviceA1Atom = null;
        }
        //Release the device device A1IMSVibr
        if (_deviceA1IMSVibr != null)
        {
          _deviceA1IMSVibr = null;
        }

        //Release the signal Frequency
        if (_signalFrequency != null)
        {
          ((IIPSSignal)_signalFrequency).ValueBulkChanged -= signalFrequency_ValueBulkChanged;
          _signalFrequency = null;
        }

        //Release the signal Actual
        if (_signalActual != null)
        {
          ((IIPSSignal)_signalActual).ValueBulkChanged -= signalA1Atom_ValueBulkChanged;
          _signalActual = null;
        }

        //Release the signal Amplitude
        if (_signalAmplitude != null)
        {
          ((IIPSSignal)_signalAmplitude).ValueBulkChanged -= signalAmplitude_ValueBulkChanged;
          _signalAmplitude = null;
        }

        //Release the signal SensorTemp
        if (_signalSensorTemp != null)
        {
          ((IIPSSignal)_signalSensorTemp).ValueChanged -= _signalSensorTemp_ValueChanged;
          _signalSensorTemp = null;
        }

        if (_paramLowerCutFreq != null)
        {
          _paramLowerCutFreq = null;
        }
        if (_paramUpperCutFreq != null)
        {
          _paramUpperCutFreq = null;
        }
        if (_paramSamplingFreq != null)
        {
          _paramSamplingFreq = null;
        }

        //Clear Title and Subtitle
        if (this.Machine != null && this.Machine.Name.Equals(this._title))
        {
          _title = string.Empty;
        }
        // Clearing Subtitle means a subtitle set explicitly is lost on every machine change, and
        // GetSubtitle falls back to the temperature text.
        this.Subtitle = string.Empty;

        // Resets the live readings so the next plot does not show values from the previous
        // machine.
        this._currFreq = 0;
        this._currAmp = 0;
        this._currActualHz = 0;
        this._currActualRpm = 0;
        this._currSensorTemp = 0;
      }
    }

    /// <summary>
    /// Initializes the specified machine.
    /// </summary>
    /// <param name="machine">The machine.</param>
    private void Initialize(IMachine machine)
    {
      lock (this._lockObject)
      {
        // In design mode only an empty plot with one left axis is shown, and no devices, buckets
        // or timer are set up.
        if (this.DesignMode)
        {
          var plotModel = new PlotModel { Title = Title };
          var valueAxis = new LinearAxis { AxislineStyle = LineStyle.None, Position = AxisPosition.Left };
          plotModel.Axes.Add(valueAxis);
          Model = plotModel;
          return;
        }

        try
        {
          // Each device lookup sits in its own try block, so a failure on one device still lets
          // the others and the timer be set up.
          if (string.IsNullOrEmpty(_title) && machine != null)
          {
            this._title = machine.Name;
          }

          // The null check never skips the lookup when called from the Machine setter, because
          // Deinitialize has already cleared the device.
          if (this._deviceA1Ims == null && machine != null && machine.IPS != null)
          {
            this._deviceA1Ims = machine.IPS.FindDeviceByName("A1IMS");
            if (this._deviceA1Ims != null)
            {
              this._signalSensorTemp = this._deviceA1Ims.FindSignalByName("SensorTemp");
              if (this._signalSensorTemp != null)
              {
                this._nameSensorTempUnit = this._signalSensorTemp.Unit;
                this._signalSensorTemp.ValueChanged += this._signalSensorTemp_ValueChanged;
              }
            }
          }
        }
        catch (Exception ex)
        {
          Logger.Internal.LogException(ex);
        }

        try
        {
          if (machine != null && 
              machine.IPS != null && 
              this._deviceA1IMSVibr == null)
          {
            this._deviceA1IMSVibr = machine.IPS.FindDeviceByName("A1IMSVibr");
            if (this._deviceA1IMSVibr != null)
            {
              this._signalFrequency = this._deviceA1IMSVibr.FindSignalByName("Frequency");
              if (this._signalFrequency != null)
              {
                this._nameFrequencyUnit = this._signalFrequency.Unit;
                this._signalFrequency.ValueBulkChanged += signalFrequency_ValueBulkChanged;
              }

              this._signalAmplitude = this._deviceA1IMSVibr.FindSignalByName("Amplitude");
              if (this._signalAmplitude != null)
              {
                this._nameAmplitudeUnit = this._signalAmplitude.Unit;
                this._signalAmplitude.ValueBulkChanged += signalAmplitude_ValueBulkChanged;
              }
              this._paramLowerCutFreq = this._deviceA1IMSVibr.FindParameterByName("LowerCutFreq");
              if (this._paramLowerCutFreq != null)
              {
                // Pads the configured band by 10 Hz on each side. For example, LowerCutFreq 65 and
                // UpperCutFreq 1195 give an axis and buckets from 55 to 1205.
                this._lowerCutFreq = (int)Convert.ToDouble(_paramLowerCutFreq.Value) - 10;
              }
              this._paramUpperCutFreq = this._deviceA1IMSVibr.FindParameterByName("UpperCutFreq");
              if (this._paramUpperCutFreq != null)
              {
                this._upperCutFreq = (int)Convert.ToDouble(_paramUpperCutFreq.Value) + 10;
              }
			  this._paramSamplingFreq = this._deviceA1IMSVibr.FindParameterByName("SamplingFreq");
              if (this._paramSamplingFreq != null)
              {
                // The truncated value feeds the bucket width computed in ClearBuckets.
                this._samplingFreq = (int)Convert.ToDouble(_paramSamplingFreq.Value);
              }
            }
          }
        }
        catch (Exception ex)
        {
          Logger.Internal.LogException(ex);
        }

        try
        {
          if (machine != null &&
              machine.IPS != null &&
              this._deviceA1Atom == null)
          {
            this._deviceA1Atom = machine.IPS.FindDeviceByName("A1Atom");
            if (this._deviceA1Atom != null)
            {
              this._signalActual = this._deviceA1Atom.FindSignalByName("Actual");
              if (this._signalActual != null)
              {
                this._nameActualUnit = this._signalActual.Unit;
                this._signalActual.ValueBulkChanged += signalA1Atom_ValueBulkChanged;
              }
            }
          }
        }
        catch (Exception ex)
        {
          Logger.Internal.LogException(ex);
        }

        // Rebuilds the buckets using the cut and sampling values just read, and empties the raw
        // buffers.
        ClearBuckets();

        // The timer is started even when the machine is null or has no devices. Ticks then plot
        // only empty buckets, and GetSubtitle reports that no IMS device was found.
        this._timerNewDataUpdate = new Timer(this._refreshRate);
        this._timerNewDataUpdate.AutoReset = true;
        this._timerNewDataUpdate.Elapsed += this.OnNewData;
        this._timerNewDataUpdate.Start();
      }
    }

    /// <summary>
    /// Runs on each timer tick on a thread-pool thread. It drains the buffers into buckets and then
    /// publishes a new model, which raises PropertyChanged on that thread.
    /// </summary>
    private void OnNewData(object sender, EventArgs e)
    {
      try
      {
        MatchData();

        var plotModel = new PlotModel { Title = Title, Subtitle = GetSubtitle() };
        // Despite its name, this axis takes the default left position and carries amplitude. The
        // bottom axis carries frequency.
        var xAxis = new LinearAxis { AxislineStyle = LineStyle.Automatic, Unit = _nameAmplitudeUnit };
        plotModel.Axes.Add(xAxis);
        var yAxis = new LinearAxis { AxislineStyle = LineStyle.Automatic, Position = AxisPosition.Bottom, Unit = _nameFrequencyUnit };

        // The frequency range is fixed to the padded cut window, so it does not rescale with the
        // data.
        yAxis.Minimum = _lowerCutFreq;
        yAxis.Maximum = _upperCutFreq;

        plotModel.Axes.Add(yAxis);

        try
        {
          var series2 = new LineSeries
          {
            Title = _textAverage,
            DataFieldX = "Value",
            DataFieldY = "Value",
            Color = OxyColors.SteelBlue,
            StrokeThickness = 1,
            CanTrackerInterpolatePoints = true
          };

          var series = new AreaSeries
          {
            Fill = OxyColors.LightBlue,
            StrokeThickness = 0,
            Color = OxyColors.LightBlue,
            Title = _textMaxMin
          };

          lock (_datas)
          {
            // Min and max form the lower and upper edges of the area band. Empty buckets
            // contribute points at zero to the band.
            foreach (var data in _datas)
            {
              series.Points.Add(new DataPoint(data.Freq, data.Min));
              series.Points2.Add(new DataPoint(data.Freq, data.Max));
              // The midpoint is drawn only where the bucket has a spread. For example, min 2 and
              // max 6 give 4, while a bucket with a single sample (min equal to max) is skipped.
              if (data.Max - data.Min > 0)
              {
                series2.Points.Add(new DataPoint(data.Freq, data.Max - (data.Max - data.Min) / 2));
              }
            }

            plotModel.Series.Add(series);
            plotModel.Series.Add(series2);
          }
        }
        catch (Exception ex)
        {
          Logger.Internal.LogException(ex);
        }

        try
        {
          var series = new LinearBarSeries { FillColor = OxyColors.DarkBlue };
          // A single bar marks the most recent accepted frequency and amplitude pair.
          series.Points.Add(new DataPoint(_currFreq, _currAmp));

          var textRpm = string.Format("{0} {1}", _currActualRpm.ToString("0.##"), _nameActualUnit);
          var textAmp = string.Format("{0}", _currAmp.ToString("0.##"));

          // The horizontal line marks the current amplitude, with its label anchored at x = 60
          // near the low end of the default frequency window.
          plotModel.Annotations.Add(new LineAnnotation()
          {
            Type = LineAnnotationType.Horizontal,
            Y = _currAmp,
            Color = OxyColors.DarkBlue,
            Text = textAmp,
            TextHorizontalAlignment = HorizontalAlignment.Left,
            TextVerticalAlignment = VerticalAlignment.Bottom,
            TextPosition = new DataPoint(60, _currAmp),
          });

          // The vertical line sits at the frequency derived from the A1Atom signal and is labeled
          // with the unscaled value and its unit.
          plotModel.Annotations.Add(new LineAnnotation()
          {
            Type = LineAnnotationType.Vertical,
            X = _currActualHz,
            Color = OxyColors.DarkBlue,
            Text = textRpm,
            TextOrientation = AnnotationTextOrientation.Horizontal,
            TextHorizontalAlignment = HorizontalAlignment.Left,
            TextPadding = 2,
          });


          plotModel.Series.Add(series);
        }
        catch (Exception ex)
        {
          Logger.Internal.LogException(ex);
        }


        Model = plotModel;
      }
      catch (Exception ex)
      {
        Logger.Internal.LogException(ex);
      }
    }

    private void _signalSensorTemp_ValueChanged(IIPSSignal signal)
    {
      // Only stores the value. It appears on the next tick's subtitle through GetSubtitle.
      this._currSensorTemp = Convert.ToDouble(signal.Value);
    }

    private void ClearBuckets()
    {
      lock (_datas)
      {
		  _datas.Clear();
        // The step is the integer quotient. With the defaults, 6666 / (1205 − 55) = 5, giving
        // buckets at 55, 60, …, 1200 (230 buckets). The loop only advances when the sampling
        // frequency is at least the span.
        _freqIncrements = _samplingFreq / (_upperCutFreq - _lowerCutFreq);
		  for (var frequency = _lowerCutFreq; frequency < _upperCutFreq; frequency += _freqIncrements)
		  {
			  _datas.Add(new Data
			  {
				  Freq = frequency
			  });
		  }
      }

      // The raw buffers are emptied after the buckets, each under its own lock, so stale changes
      // are not matched against the new layout.
      lock (_aData)
      {
        _aData.Clear();
      }
      lock (_fData)
      {
        _fData.Clear();
      }
    }

    private void MatchData()
    {
      DataChange[] fData = null;
      lock (_fData)
      {
        // Only changes older than 200 ms are taken, ordered by timestamp. Younger entries stay for
        // a later tick, so amplitude changes that arrive late can still be paired.
        fData = _fData.Where(x => x.Timestamp < DateTime.Now.Subtract(new TimeSpan(0, 0, 0, 0, 200)))
          .OrderBy(x => x.Timestamp).ToArray();
      }

      foreach (var fitem in fData)
      {
        lock (_aData)
        {
          // Pairs the frequency change with the first buffered amplitude change, in arrival order,
          // whose timestamp is not later than it. That amplitude entry is then consumed so it is
          // not reused.
          var aitem = _aData.FirstOrDefault(x => x.Timestamp.Ticks <= fitem.Timestamp.Ticks);
          if (aitem != null)
          {
            AppendDatas(Convert.ToDouble(fitem.Value), Convert.ToDouble(aitem.Value));
            _aData.Remove(aitem);
          }
          else
          {
            // With no earlier amplitude available, the last accepted amplitude is reused so the
            // frequency still lands in a bucket.
            AppendDatas(Convert.ToDouble(fitem.Value), Convert.ToDouble(_currAmp));
          }
        }

        lock (_fData)
          _fData.Remove(fitem);
      }

      DataChange[] aData = null;
      lock (_aData)
      {
        // Amplitude changes left unpaired after aging past 200 ms are plotted at the last accepted
        // frequency.
        aData = _aData.Where(x => x.Timestamp < DateTime.Now.Subtract(new TimeSpan(0, 0, 0, 0, 200)))
          .OrderBy(x => x.Timestamp).ToArray();
      }
      foreach (var aitem in aData)
      {
        AppendDatas(Convert.ToDouble(_currFreq), Convert.ToDouble(aitem.Value));
        lock (_aData)
          _aData.Remove(aitem);
      }
    }

    private void AppendDatas(double frequency, double amplitude)
    {
      // Truncates to whole hertz for the range check and bucketing. Out-of-window samples return
      // early and leave _currFreq and _currAmp unchanged.
      var freq = (int)frequency;
      if (freq > _upperCutFreq || freq < _lowerCutFreq)
      {
        return;
      }

      _currFreq = frequency;
      _currAmp = amplitude;
      lock (_datas)
      {
        // Snaps down to the bucket start. With the defaults, 1003 gives (1003 − 55) / 5 = 189, and
        // 55 + 189 × 5 = 1000. A value that snaps to 1205 matches no bucket and is dropped.
        freq = _lowerCutFreq + (freq - _lowerCutFreq) / _freqIncrements * _freqIncrements;
        var data = _datas.FirstOrDefault(x => x.Freq == freq);
        if (data != null)
        {
          // A bucket still at 0/0 is treated as empty, so the first sample seeds both bounds
          // instead of being compared with zero.
          if (data.Min == 0 && data.Max == 0)
          {
            data.Min = data.Max = amplitude;
          }

          if (amplitude < data.Min) data.Min = amplitude;
          if (amplitude > data.Max) data.Max = amplitude;
        }
      }
    }

    /// <summary>
    /// Sets up the machine selector.
    /// </summary>
    /// <param name="machineSelector">The machine selector.</param>
    internal void SetupMachineSelector(IMachineSelector machineSelector)
    {
      //Remove any event subscribtions
      if (_machineSelector != null)
      {
        _machineSelector.SelectedChangedEvent -= new EventHandler<MachineSelectorEventArgs>(this.machineSelector_SelectedChangedEvent);
      }

      //Set the private variables
      _machineSelector = machineSelector;

      //Add subscribe event handlers
      if (_machineSelector != null)
      {
        // Handler removal and addition use the same method, so repeated setup keeps a single
        // subscription on the current selector.
        _machineSelector.SelectedChangedEvent += new EventHandler<MachineSelectorEventArgs>(this.machineSelector_SelectedChangedEvent);
      }

      //Update the graph to reflect the machine selector
      this.FireMachineSelectorChanged(_machineSelector);
    }

    private void FireMachineSelectorChanged(IMachineSelector selector)
    {
      this.machineSelector_SelectedChangedEvent(this, new MachineSelectorEventArgs(selector != null ? selector.Selected : null));
    }

    private void machineSelector_SelectedChangedEvent(object sender, MachineSelectorEventArgs e)
    {
      // Going through the Machine property triggers a full Deinitialize and Initialize cycle.
      this.Machine = e.Machine;
    }

    private void signalA1Atom_ValueBulkChanged(IIPSSignal signal, IList<DataChange> changes)
    {
      var lastChange = changes.LastOrDefault();
      if (lastChange != null)
      {
        // The cast unboxes, so Value must be a boxed double. The line position is the value × 1000
        // / 60; for example, 30 gives 500 on the frequency axis.
        _currActualRpm = (double)lastChange.Value;
        _currActualHz = _currActualRpm * 1000 / 60;
      }
    }

    internal void SetDesignMode(bool designMode)
    {
      // Only stores the flag. The plot setup changes on the next Initialize, for example when
      // Machine is next assigned.
      DesignMode = designMode;
    }

    private void signalAmplitude_ValueBulkChanged(IIPSSignal signal, IList<DataChange> changes)
    {
      lock (_aData)
      {
        // Bulk handlers only buffer the changes. Matching and bucketing happen later in MatchData
        // on the timer thread.
        _aData.AddRange(changes);
      }
    }

    private void signalFrequency_ValueBulkChanged(IIPSSignal signal, IList<DataChange> changes)
    {
      lock (_fData)
      {
        _fData.AddRange(changes);
      }
    }

    private string GetSubtitle()
    {
      // An explicitly set subtitle takes precedence over the temperature text.
      if (!string.IsNullOrEmpty(this.Subtitle))
        return this.Subtitle;

      string subTitle;

      if (this._deviceA1Ims != null)
      {
        try
        {
          subTitle = string.Format("{0} {1}", this._currSensorTemp.ToString("0.#"),
            this._nameSensorTempUnit);
        }
        catch (Exception ex)
        {
          Logger.Internal.LogException(ex);
          subTitle = string.Empty;
        }
      }
      else
      {
        // Shown when the machine has no A1IMS device, including when no machine is set.
        return "No imsdevice found!";
      }

      return subTitle;
    }

    internal void SetMachine(IList<IMachine> machines, string value)
    {
      // Selects the first machine whose name matches. If none matches, Machine is left unchanged
      // and no reinitialization happens.
      foreach (IMachine machine in machines)
      {
        if (machine.Name == value)
        {
          this.Machine = machine;
          break;
        }
      }
    }
    /// <summary>
    /// Gets the background color of the plot model.
    /// </summary>
    public OxyColor Background
    {
      // Reads from the current model, so a model must have been assigned first.
      get { return this._model.Background; }
    }
    ///<summary>Chart model.</summary>
    public PlotModel Model
    {
      get { return this._model; }
      set
      {
        this._model = value;
        OnPropertyChanged("Model");
      }
    }

    /// <summary>
    /// Gets or sets the title.
    /// </summary>
    public string Title
    {
      get { return this._title; }

      set
      {
        this._title = value;
        OnPropertyChanged("Title");
      }
    }

    /// <summary>
    /// Gets or sets the height.
    /// </summary>
    public int Height
    {
      get { return this._height; }
      set
      {
        this._height = value;
        OnPropertyChanged("Height");
      }
    }

    /// <summary>
    /// Gets or sets the width.
    /// </summary>
    public int Width
    {
      get { return this._width; }
      set
      {
        this._width = value;
        OnPropertyChanged("Width");
      }
    }

    public string Subtitle
    {
      get { return this._subtitle; }

      set
      {
        this._subtitle = value;
        OnPropertyChanged("Subtitle");
      }
    }

    /// <summary>
    /// Gets or sets the clear text.
    /// </summary>
    public string TextClear
    {
      get { return this._textClear; }

      set
      {
        this._textClear = value;
        OnPropertyChanged("TextClear");
      }
    }

    /// <summary>
    /// Gets or sets the machine.
    /// </summary>
    public IMachine Machine
    {
      get { return this._machine; }

      set
      {
        // Deinitialize runs while the old machine is still set, because its title check compares
        // against the old machine's name.
        this.Deinitialize();
        this._machine = value;
        this.Initialize(value);

        this.OnPropertyChanged("Machine");
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to use the global machine selector or not.
    /// </summary>  
    public bool UseGlobalMachineSelector
    {
      get { return _useGlobalMachineSelector; }
      set
      {
        _useGlobalMachineSelector = value;
        this.OnPropertyChanged("UseGlobalMachineSelector");
      }
    }

    public int RefreshRate
    {
      // A new value takes effect only when the timer is recreated, which happens on the next
      // machine assignment.
      get { return this._refreshRate; }
      set
      {
        this._refreshRate = value;
        OnPropertyChanged("RefreshRate");
      }
    }

    /// <summary>
    /// Sets a value indicating whether the control is in design-mode or not.
    /// </summary>
    public bool DesignMode
    {
      get { return this._designMode; }

      set
      {
        this._designMode = value;
        this.OnPropertyChanged("DesignMode");
      }
    }

    /// <summary>
    /// Attach a PlotFactoryView.
    /// </summary>
    /// <param name="plotView">PlotFactoryView to attach.</param>
    public void AttachPlotView(IPlotView plotView)
    {
      _currentPlotView = plotView;
    }

    /// <summary>
    /// Renders the plot model.
    /// </summary>
    /// <param name="rc">Visual representation of plot.</param>
    /// <param name="width">Width of plot model.</param>
    /// <param name="height">Height of plot model.</param>
    public void Render(IRenderContext rc, OxyRect rect)
    {
      // The render context and rectangle are not used. The method only asks the model to refresh,
      // including its data.
      this._model.InvalidatePlot(true);
    }

    /// <summary>
    /// Updates the plot model.
    /// </summary>
    /// <param name="updateData">If set to <c>true</c>, data will be updated.</param>
    public void Update(bool updateData)
    {
      this._model.InvalidatePlot(updateData);
    }
  }
}
