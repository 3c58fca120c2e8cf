/*
 * Shows live IMS velocity and reorientation-speed signals of one machine as a scrolling OxyPlot
 * chart. Assigning Machine runs Deinitialize and then Initialize, which looks up three IPS devices
 * by name, subscribes to their signals and starts a repeating timer. Bulk-change handlers only
 * queue raw samples per channel; each timer tick, OnNewData calls MatchData to merge queued
 * samples older than 200 ms into combined rows, trims them to FifoSize and swaps in a newly built
 * PlotModel. The five lists are each locked on themselves, and _lockObject serializes setup and
 * teardown. In design mode Initialize builds a static placeholder plot and no timer is started.
 */
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using OxyPlot.Annotations;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.Ims
{
	/// <summary>
	/// Acts as the bound plot model for a view: Model is replaced as a whole on each tick, and the
	/// other properties are bindable settings and button texts.
	/// </summary>
	public class ImsViewModel : BindableBase, IPlotModel
	{
		#region Lokala variabler

		/// <summary>
		/// Assigned by Initialize in design mode and by OnNewData on every tick; Render, Update and
		/// Background dereference it, so they need a model to have been assigned.
		/// </summary>
		private PlotModel _model;
		private IPlotView _currentPlotView;
		private DateTime _startTime;

		private IMachine _machine;

		/// <summary>
		/// A non-null device makes Initialize skip its lookup, so Deinitialize clears these fields
		/// to let a new machine be looked up.
		/// </summary>
		private IDevice _deviceA1Ims;
		private IDevice _deviceA1IMSaccGyro;
		private IDevice _deviceA1IMSVibr;
		/// <summary>
		/// Kept so that Deinitialize can detach exactly the handlers Initialize attached.
		/// </summary>
		private ISignal _signalVelocityX;
		private ISignal _signalVelocityY;
		private ISignal _signalVelocityZ;
		private ISignal _signalReorientSpeed;
		private ISignal _signalSensorTemp;

		//signals/data
		private double _currX { get; set; }
		/// <summary>
		/// _currX to _currR hold the values last written by AppendDatas; the GetXValToUse family
		/// falls back to them when a channel has no queued sample for a timestamp, so a silent
		/// channel repeats its previous value.
		/// </summary>
		private double _currY { get; set; }
		private double _currZ { get; set; }
		private double _currR { get; set; }
		/// <summary>
		/// Set only by the temperature handler and shown only in the subtitle; Deinitialize resets
		/// it to 0.
		/// </summary>
		private double _currSensorTemp { get; set; }

		/// <summary>
		/// Per-channel queues of raw changes filled by the bulk-change handlers and drained by
		/// MatchData; each list is locked on itself wherever it is read or changed.
		/// </summary>
		private List<DataChange> _xData = new List<DataChange>();
		private List<DataChange> _yData = new List<DataChange>();
		private List<DataChange> _zData = new List<DataChange>();
		private List<DataChange> _rData = new List<DataChange>();

		/// <summary>
		/// Combined rows, at most one per exact timestamp, each holding x, y, z and reorientation
		/// values; OnNewData plots them and LimitDataArray keeps their count at FifoSize.
		/// </summary>
		private List<Data> _datas = new List<Data>();

		private IMachineSelector _machineSelector;

		/// <summary>
		/// Taken by Initialize and Deinitialize so setup and teardown never interleave.
		/// </summary>
		private object _lockObject = new object();

		private bool _useGlobalMachineSelector = true;
		private bool _autoscaleY = true;

		private string _title;
		private string _subtitle;

		// design mode
		private bool _designMode = true;
		private int _width = 300;
		private int _height = 300;
		private int _refreshRate = 100;// 100ms

		/// <summary>
		/// Bounds the plotted rows and sets how many zero rows FillData prefills.
		/// </summary>
		private int _fifoSize = 200;
		private double _maxY = 100.0;
		/// <summary>
		/// False until FillData has built the zero history; ClearData resets it so the next X
		/// samples rebuild that history.
		/// </summary>
		private bool _isInitDataFilled = false;
		private double _minY = 0.0;

		private string _velocityXName;
		private string _velocityYName;
		private string _velocityZName;
		private string _reorientSpeedName;

		private string _nameSensorTempUnit;
		private string _nameLinearAxisYUnit;

		/// <summary>
		/// Defaults used until translation_LanguageChanged loads translated texts.
		/// </summary>
		private string _resetMinMaxText = "Reset Max/Min";
		private string _velocityXYZText = "Velocity";
		private string _reorientSpeedText = "Reorient Speed";

		/// <summary>
		/// True while min and max still hold the reset value 0 rather than a real sample; see
		/// UpdatMinMax.
		/// </summary>
		private bool _first = true;
		private double _minReorientSpeed = 0;
		private double _maxReorientSpeed = 0;

		/// <summary>
		/// Read by OnNewData to decide which series and annotations go into the model.
		/// </summary>
		private bool _velocityEnabled = true;
		private bool _reorientSpeedEnabled = true;

		#endregion

		#region Konstruktor

		public ImsViewModel()
		{
			ClearData();
		}

		#endregion

		#region Interna

		/// <summary>
		/// Writes the fields directly, so no property-change notification is raised for the three
		/// texts.
		/// </summary>
		internal void translation_LanguageChanged(string strLanguage)
		{
			_resetMinMaxText = Translation.GetString("ResetMaxMin");
			_velocityXYZText = Translation.GetString("Velocity");
			_reorientSpeedText = Translation.GetString("ReorientSpeed");
		}

		// setup selector
		internal void SetupMachineSelector(IMachineSelector machineSelector)
		{
			// Detaching from the old selector first keeps a replaced selector from still setting
			// Machine.
			if (_machineSelector != null)
			{
				_machineSelector.SelectedChangedEvent -= machineSelector_SelectedChangedEvent;
			}

			_machineSelector = machineSelector;

			if (_machineSelector != null)
			{
				_machineSelector.SelectedChangedEvent += machineSelector_SelectedChangedEvent;
			}

			// Applies the current selection at once, which runs Deinitialize and Initialize
			// through the Machine setter; a null selector sets Machine to null.
			FireMachineSelectorChanged(_machineSelector);
		}

		// trigger machine selector change
		private void FireMachineSelectorChanged(IMachineSelector selector)
		{
			machineSelector_SelectedChangedEvent(this, new MachineSelectorEventArgs(selector != null ? selector.Selected : null));
		}

		/// <summary>
		/// Sets the Machine-property to the selected machine.
		/// </summary>
		private void machineSelector_SelectedChangedEvent(object sender, MachineSelectorEventArgs e)
		{
			// Going through the property, not the field, is what tears down and rebuilds the
			// signal subscriptions.
			Machine = e.Machine;
		}

		// Clear data
		internal void Clear()
		{
			ClearData();
		}

		/// <summary>
		/// Stops the timer and drops subscriptions via Deinitialize, then detaches from the
		/// selector; an exception from either step is logged instead of propagated.
		/// </summary>
		internal void Dispose()
		{
			try
			{
				Deinitialize();

				if (_machineSelector != null)
				{
					_machineSelector.SelectedChangedEvent -= machineSelector_SelectedChangedEvent;
				}
			}
			catch (Exception e)
			{
				PluginAPI.Logger.Internal.LogException(e);
			}
		}

		/// <summary>
		/// Undoes Initialize under _lockObject: clears buffered data, stops and disposes the timer,
		/// detaches every signal handler and resets min/max and temperature. A second call finds
		/// the fields already null and only clears data again.
		/// </summary>
		internal void Deinitialize()
		{
			lock (_lockObject)
			{
				// clear all old data
				ClearData();

				// Nulling the field lets the next Initialize create a new timer.
				if (_timerNewDataUpdate != null)
				{
					_timerNewDataUpdate.Stop();
					_timerNewDataUpdate.Elapsed -= OnNewData;
					_timerNewDataUpdate.Dispose();
					_timerNewDataUpdate = null;
				}


				// Clearing the device fields is what lets Initialize look the devices up again, as
				// it skips any device already set.
				if (_deviceA1Ims != null)
				{
					_deviceA1Ims = null;
				}
				if (_deviceA1IMSaccGyro != null)
				{
					_deviceA1IMSaccGyro = null;
				}
				if (_deviceA1IMSVibr != null)
				{
					_deviceA1IMSVibr = null;
				}

				if (_signalVelocityX != null)
				{
					_signalVelocityX.ValueBulkChanged -= signalVelocityX_ValueBulkChanged;
					_signalVelocityX = null;
				}
				if (_signalVelocityY != null)
				{
					_signalVelocityY.ValueBulkChanged -= signalVelocityY_ValueBulkChanged;
					_signalVelocityY = null;
				}
				if (_signalVelocityZ != null)
				{
					_signalVelocityZ.ValueBulkChanged -= signalVelocityZ_ValueBulkChanged;
					_signalVelocityZ = null;
				}
				if (_signalReorientSpeed != null)
				{
					_signalReorientSpeed.ValueBulkChanged -= signalReorientSpeed_ValueBulkChanged;
					_signalReorientSpeed = null;
				}
				if (_signalSensorTemp != null)
				{
					_signalSensorTemp.ValueChanged -= _signalSensorTemp_ValueChanged;
					_signalSensorTemp = null;
				}

				// Clears the title only when it was taken from the machine name, so a title set
				// through Title survives a machine change; Machine still refers to the old machine
				// here because the setter calls this first.
				if (Machine != null)
				{
					if (Machine.Name.Equals(_title))
					{
						_title = string.Empty;
					}
				}

				ResetMinMax();
				_currSensorTemp = 0;


				// Goes through the property so bindings see the change; an empty Subtitle makes
				// GetSubtitle build its default text.
				Subtitle = string.Empty;
			}
		}

		/// <summary>
		/// Each device is set up in its own try block, so a failure on one is logged and the others
		/// are still tried; devices or signals that are not found are left null.
		/// </summary>
		internal void Initialize(IMachine machine)
		{
			lock (_lockObject)
			{
				if (DesignMode)
				{
					var tmpPlotModel = new PlotModel { Title = Title };

					var tmpLinearAxis1 = new LinearAxis
					{
						AxislineStyle = LineStyle.None,
						Position = AxisPosition.Left
					};
					// With autoscale on, no bounds are set and OxyPlot fits the axis to the data.
					if (!AutoscaleY)
					{
						tmpLinearAxis1.Minimum = MinY;
						tmpLinearAxis1.Maximum = MaxY;
					}

					tmpPlotModel.Axes.Add(tmpLinearAxis1);

					Model = tmpPlotModel;
				}
				else
				{
					try
					{
						// Fills only an empty title, so a title set through Title is kept.
						if ((string.IsNullOrEmpty(_title)) && (machine != null))
						{
							_title = machine.Name;
						}

						if (machine != null && machine.IPS != null)
						{
							if (_deviceA1Ims == null)
							{
								// setup ims
								_deviceA1Ims = machine.IPS.FindDeviceByName("A1IMS");

								if (_deviceA1Ims != null)
								{
									// Temperature
									_signalSensorTemp = _deviceA1Ims.FindSignalByName("SensorTemp");

									if (_signalSensorTemp != null)
									{
										// The unit is read once here for the subtitle text.
										_nameSensorTempUnit = _signalSensorTemp.Unit;
										_signalSensorTemp.ValueChanged += _signalSensorTemp_ValueChanged;
									}
								}
							}
						}
					}
					catch (Exception e)
					{
						PluginAPI.Logger.Internal.LogException(e);
					}
					try
					{
						if (machine != null && machine.IPS != null)
						{
							if (_deviceA1IMSaccGyro == null)
							{
								// setup acc/gyro device
								_deviceA1IMSaccGyro = machine.IPS.FindDeviceByName("A1IMSaccGyro");

								if (_deviceA1IMSaccGyro != null)
								{
									// X
									_signalVelocityX = _deviceA1IMSaccGyro.FindSignalByName("VelocityX");

									if (_signalVelocityX != null)
									{
										// The signal names become the legend titles of the series
										// in OnNewData.
										_velocityXName = _signalVelocityX.Name;
										_signalVelocityX.ValueBulkChanged += signalVelocityX_ValueBulkChanged;
									}

									// Y
									_signalVelocityY = _deviceA1IMSaccGyro.FindSignalByName("VelocityY");

									if (_signalVelocityY != null)
									{
										_velocityYName = _signalVelocityY.Name;
										_signalVelocityY.ValueBulkChanged += signalVelocityY_ValueBulkChanged;
									}

									// Z
									_signalVelocityZ = _deviceA1IMSaccGyro.FindSignalByName("VelocityZ");

									if (_signalVelocityZ != null)
									{
										_velocityZName = _signalVelocityZ.Name;
										_signalVelocityZ.ValueBulkChanged += signalVelocityZ_ValueBulkChanged;
									}
								}
							}
						}
					}
					catch (Exception e)
					{
						PluginAPI.Logger.Internal.LogException(e);
					}
					try
					{
						if (machine != null && machine.IPS != null)
						{
							if (_deviceA1IMSVibr == null)
							{
								// setup vibr device
								_deviceA1IMSVibr = machine.IPS.FindDeviceByName("A1IMSVibr");

								if (_deviceA1IMSVibr != null)
								{
									_signalReorientSpeed = _deviceA1IMSVibr.FindSignalByName("ReorientSpeed");

									if (_signalReorientSpeed != null)
									{
										_reorientSpeedName = _signalReorientSpeed.Name;
										_signalReorientSpeed.ValueBulkChanged += signalReorientSpeed_ValueBulkChanged;
									}
								}
							}
						}
					}
					catch (Exception e)
					{
						PluginAPI.Logger.Internal.LogException(e);
					}
					_startTime = DateTime.Now;

					// Created even when no machine or device was found, so the chart then shows
					// only the prefill or nothing. System.Timers.Timer raises Elapsed on a
					// thread-pool thread, and its constructor throws for a RefreshRate that is not
					// positive; RefreshRate is read only here.
					_timerNewDataUpdate = new Timer(RefreshRate)
					{
						AutoReset = true
					};
					_timerNewDataUpdate.Elapsed += OnNewData;
					_timerNewDataUpdate.Start();
				}
			}
		}

		private void _signalSensorTemp_ValueChanged(IIPSSignal signal)
		{
			_currSensorTemp = Convert.ToDouble(signal.Value);
		}

		// render data
		private void OnNewData(object sender, EventArgs e)
		{
			// Everything is rebuilt from scratch each tick, so changes to AutoscaleY, MinY, MaxY
			// and the enable flags show on the next tick.
			try
			{
				MatchData();

				// Create the plot model
				var tmpPlotModel = new PlotModel { Title = Title, Subtitle = GetSubtitle() };

				// Set axes
				var tmpLinearAxis1 = new LinearAxis
				{
					AxislineStyle = LineStyle.Automatic,
					Position = AxisPosition.Left,
					Unit = NameLinearAxisYUnit
				};
				if (!AutoscaleY)
				{
					tmpLinearAxis1.Minimum = MinY;
					tmpLinearAxis1.Maximum = MaxY;
				}

				tmpPlotModel.Axes.Add(tmpLinearAxis1);

				var tmpDateTimeAxis1 = new DateTimeAxis
				{
					Position = AxisPosition.Bottom,
					StringFormat = "HH:mm:ss"
				};
				tmpPlotModel.Axes.Add(tmpDateTimeAxis1);

				try
				{
					var lineSeriesX = new LineSeries
					{
						Title = _velocityXName,
						Color = OxyColors.Red,
						StrokeThickness = 1,
					};
					var lineSeriesY = new LineSeries
					{
						Title = _velocityYName,
						Color = OxyColors.Green,
						StrokeThickness = 1,
					};
					var lineSeriesZ = new LineSeries
					{
						Title = _velocityZName,
						Color = OxyColors.Blue,
						StrokeThickness = 1,
					};
					var lineSeriesVelocity = new LineSeries
					{
						Title = _reorientSpeedName,
						Color = OxyColors.Black,
						StrokeThickness = 3,
					};

					// Holding the lock keeps ClearData, FillData, AppendDatas and LimitDataArray
					// from changing the list during the loop.
					lock (_datas)
					{
						foreach (var item in _datas)
						{
							var time = Axis.ToDouble(item.timestamp);

							if (_velocityEnabled)
							{
								lineSeriesX.Points.Add(new DataPoint(time, item.x));
								lineSeriesY.Points.Add(new DataPoint(time, item.y));
								lineSeriesZ.Points.Add(new DataPoint(time, item.z));
							}
							// Reorientation points are collected even when that series is
							// disabled; they are then simply not added.
							lineSeriesVelocity.Points.Add(new DataPoint(time, item.rot));
						}

						if (_velocityEnabled)
						{
							tmpPlotModel.Series.Add(lineSeriesX);
							tmpPlotModel.Series.Add(lineSeriesY);
							tmpPlotModel.Series.Add(lineSeriesZ);
						}

						if (_reorientSpeedEnabled)
						{
							tmpPlotModel.Series.Add(lineSeriesVelocity);

							// The two gray lines mark the running min and max of reorientation
							// speed since ResetMinMax; before any nonzero sample both are at 0.
							tmpPlotModel.Annotations.Add(new LineAnnotation
							{
								Type = LineAnnotationType.Horizontal,
								Y = _maxReorientSpeed,
								Color = OxyColors.LightGray
							});

							tmpPlotModel.Annotations.Add(new LineAnnotation
							{
								Type = LineAnnotationType.Horizontal,
								Y = _minReorientSpeed,
								Color = OxyColors.LightGray
							});
						}
					}
				}
				catch (Exception e2)
				{
					PluginAPI.Logger.Internal.LogException(e2);
				}

				Model = tmpPlotModel;
			}
			catch (Exception ex)
			{
				PluginAPI.Logger.Internal.LogException(ex);
			}
		}

		/// <summary>
		/// Resetting the flag makes the next MatchData rebuild the zero history.
		/// </summary>
		private void ClearData()
		{
			lock (_datas)
			{
				_datas.Clear();
			}

			lock (_xData)
			{
				_xData.Clear();
			}
			lock (_yData)
			{
				_yData.Clear();
			}
			lock (_zData)
			{
				_zData.Clear();
			}
			lock (_rData)
			{
				_rData.Clear();
			}

			_isInitDataFilled = false;
		}

		/// <summary>
		/// Drains samples older than 200 ms from each queue, oldest first, into rows; newer ones
		/// wait for a later tick. For each sample of one channel, the other three values come from
		/// the GetXValToUse family, which takes the first queued sample not after it or falls back
		/// to the last value. Example: X at 1.0 s and 1.1 s, Y at 0.95 s; X at 1.0 s consumes Y at
		/// 0.95 s, and X at 1.1 s finds no Y left, so it uses _currY, just set to that same Y
		/// value.
		/// </summary>
		private void MatchData()
		{
			DataChange x = null;
			DataChange y = null;
			DataChange z = null;
			DataChange r = null;
			DataChange[] items;

			var nowMinus200ms = DateTime.Now.Subtract(new TimeSpan(0, 0, 0, 0, 200));

			lock (_xData)
			{
				items = _xData
					.Where(d => (d.Timestamp < nowMinus200ms))	// only data older than 200ms
					.OrderBy(d => d.Timestamp)	// oldest first
					.ToArray();

				// Needs two X samples, since the gap between the two oldest sets the step FillData
				// uses.
				if (!_isInitDataFilled && (items != null) && (items.Count() >= 2))
				{
					// fill data
					this.FillData(items.First().Timestamp, items.Skip(1).First().Timestamp);
				}
			}

			foreach (var item in items)
			{
				y = GetYValToUse(item);
				z = GetZValToUse(item);
				r = GetRValToUse(item);

				// AppendDatas also updates _currX to _currR, so later fallbacks in this pass use
				// these values.
				AppendDatas(Convert.ToDouble(item.Value), Convert.ToDouble(y.Value), Convert.ToDouble(z.Value), Convert.ToDouble(r.Value), item.Timestamp);

				// This sample came from the snapshot array rather than a GetXValToUse call, so it
				// is removed separately here.
				lock (_xData)
				{
					_xData.Remove(item);
				}
			}

			lock (_yData)
			{
				items = _yData
					.Where(d => (d.Timestamp < nowMinus200ms))	// only data older than 200ms
					.OrderBy(d => d.Timestamp)	// oldest first
					.ToArray();
			}

			// Only Y samples not already consumed while pairing X samples remain, so none is
			// emitted twice.
			foreach (var item in items)
			{
				x = GetXValToUse(item);
				z = GetZValToUse(item);
				r = GetRValToUse(item);

				AppendDatas(Convert.ToDouble(x.Value), Convert.ToDouble(item.Value), Convert.ToDouble(z.Value), Convert.ToDouble(r.Value), item.Timestamp);

				lock (_yData)
				{
					_yData.Remove(item);
				}
			}

			lock (_zData)
			{
				items = _zData
					.Where(d => (d.Timestamp < nowMinus200ms))	// only data older than 200ms
					.OrderBy(d => d.Timestamp)	// oldest first
					.ToArray();
			}

			foreach (var item in items)
			{
				x = GetXValToUse(item);
				y = GetYValToUse(item);
				r = GetRValToUse(item);

				AppendDatas(Convert.ToDouble(x.Value), Convert.ToDouble(y.Value), Convert.ToDouble(item.Value), Convert.ToDouble(r.Value), item.Timestamp);

				lock (_zData)
				{
					_zData.Remove(item);
				}
			}

			lock (_rData)
			{
				items = _rData
					.Where(d => (d.Timestamp < nowMinus200ms))	// only data older than 200ms
					.OrderBy(d => d.Timestamp)	// oldest first
					.ToArray();
			}

			foreach (var item in items)
			{
				x = GetXValToUse(item);
				y = GetYValToUse(item);
				z = GetZValToUse(item);

				AppendDatas(Convert.ToDouble(x.Value), Convert.ToDouble(y.Value), Convert.ToDouble(z.Value), Convert.ToDouble(item.Value), item.Timestamp);

				lock (_rData)
				{
					_rData.Remove(item);
				}
			}

			// Trims the oldest rows so at most FifoSize remain, counting the prefilled rows.
			LimitDataArray(_fifoSize);
		}


		/// <summary>
		/// Replaces _datas with FifoSize + 1 zero rows stepping backward from the oldest sample.
		/// Example: samples at 10:00:00.000 and 10:00:00.100 with FifoSize 200 give rows from
		/// 09:59:59.900 back to 09:59:39.900. If the two timestamps are equal, every row gets the
		/// oldest timestamp.
		/// </summary>
		private void FillData(DateTime oldest, DateTime newest)
		{
			var timespan = newest.Subtract(oldest);
			var t = oldest;

			var data = new List<Data>(_fifoSize);

			for (int i = 0; i <= _fifoSize; i++)
			{
				t = t.Subtract(timespan);
				data.Add(new Data() { x = 0, y = 0, z = 0, rot = 0, timestamp = t });
			}

			lock (_datas)
			{
				_datas = data.OrderBy(d => d.timestamp).ToList();
			}

			_isInitDataFilled = true;
		}


		/// <summary>
		/// Removes the sample it returns, so each raw sample feeds at most one row; when none
		/// qualifies it builds one at item's timestamp from _currX, so the result is never null.
		/// </summary>
		private DataChange GetXValToUse(DataChange item)
		{
			DataChange x = null;

			lock (_xData)
			{
				x = _xData.FirstOrDefault(d => (d.Timestamp.Ticks <= item.Timestamp.Ticks));

				if (x != null)
				{
					_xData.Remove(x);
				}
				else
				{
					x = new DataChange(item.Timestamp, _currX);
				}
			}

			return x;
		}

		private DataChange GetYValToUse(DataChange item)
		{
			DataChange y = null;

			lock (_yData)
			{
				y = _yData.FirstOrDefault(d => (d.Timestamp.Ticks <= item.Timestamp.Ticks));

				if (y != null)
				{
					_yData.Remove(y);
				}
				else
				{
					y = new DataChange(item.Timestamp, _currY);
				}
			}

			return y;
		}

		private DataChange GetZValToUse(DataChange item)
		{
			DataChange z = null;

			lock (_zData)
			{
				z = _zData.FirstOrDefault(d => (d.Timestamp.Ticks <= item.Timestamp.Ticks));

				if (z != null)
				{
					_zData.Remove(z);
				}
				else
				{
					z = new DataChange(item.Timestamp, _currZ);
				}
			}

			return z;
		}

		private DataChange GetRValToUse(DataChange item)
		{
			DataChange r = null;

			lock (_rData)
			{
				r = _rData.FirstOrDefault(d => (d.Timestamp.Ticks <= item.Timestamp.Ticks));

				if (r != null)
				{
					_rData.Remove(r);
				}
				else
				{
					r = new DataChange(item.Timestamp, _currR);
				}
			}

			return r;
		}

		/// <summary>
		/// Removes from the front, the earliest-added rows. Example: 215 rows with limit 200 drops
		/// the first 15.
		/// </summary>
		private void LimitDataArray(int limit)
		{
			lock (_datas)
			{
				if (_datas.Count > limit)
				{
					_datas.RemoveRange(0, _datas.Count - limit);
				}
			}
		}

		/// <summary>
		/// A row with the exact same timestamp is overwritten, otherwise a new row is appended;
		/// either way the values become the current fallbacks and r feeds the min/max tracking.
		/// </summary>
		private void AppendDatas(double x, double y, double z, double r, DateTime t)
		{
			lock (_datas)
			{
				var item = _datas.FirstOrDefault(d => d.timestamp == t);

				if (item == null)
				{
					item = new Data() { x = x, y = y, z = z, rot = r, timestamp = t };
					_datas.Add(item);
				}

				// fill the curr values
				_currX = item.x = x;
				_currY = item.y = y;
				_currZ = item.z = z;
				_currR = item.rot = r;

				UpdatMinMax(r);
			}
		}

		internal void SetDesignMode(bool designMode)
		{
			DesignMode = designMode;
		}

		/// <summary>
		/// With _first set, the next nonzero sample becomes both min and max.
		/// </summary>
		internal void ResetMinMax()
		{
			_first = true;
			_minReorientSpeed = 0;
			_maxReorientSpeed = 0;
		}

		/// <summary>
		/// While _first is set, the first value on either side of 0 sets both bounds, and 0 leaves
		/// _first set. Example after reset: 5 sets max then min to 5; then 3 lowers min to 3 and 7
		/// raises max to 7.
		/// </summary>
		private void UpdatMinMax(double value)
		{
			// add to Min/Max
			if (_minReorientSpeed > value)
			{
				_minReorientSpeed = value;
				if (_first)
				{
					_first = false;
					_maxReorientSpeed = value;
				}
			}
			if (_maxReorientSpeed < value)
			{
				_maxReorientSpeed = value;
				if (_first)
				{
					_first = false;
					_minReorientSpeed = value;
				}
			}
		}

		/// <summary>
		/// Flips without raising property change, unlike the VelocityEnabled setter; OnNewData uses
		/// the new state on its next tick.
		/// </summary>
		public void ToggleVelocityEnabled()
		{
			_velocityEnabled = !_velocityEnabled;
		}

		public void ToggleReorientSpeedEnabled()
		{
			_reorientSpeedEnabled = !_reorientSpeedEnabled;
		}

		/// <summary>
		/// Handlers only queue changes; merging happens on the timer tick in MatchData.
		/// </summary>
		private void signalReorientSpeed_ValueBulkChanged(IIPSSignal signal, IList<DataChange> changes)
		{
			lock (_rData)
			{
				_rData.AddRange(changes);
			}
		}

		private void signalVelocityZ_ValueBulkChanged(IIPSSignal signal, IList<DataChange> changes)
		{
			lock (_zData)
			{
				_zData.AddRange(changes);
			}
		}

		private void signalVelocityY_ValueBulkChanged(IIPSSignal signal, IList<DataChange> changes)
		{
			lock (_yData)
			{
				_yData.AddRange(changes);
			}
		}

		private void signalVelocityX_ValueBulkChanged(IIPSSignal signal, IList<DataChange> changes)
		{
			lock (_xData)
			{
				_xData.AddRange(changes);
			}
		}

		private void UpdatMinMaxY(double value)
		{
			if (AutoscaleY)
			{
				// add to Min/Max
				if (_minY > value)
				{
					_minY = value;
				}
				if (_maxY < value)
				{
					_maxY = value;
				}
			}
		}

		/// <summary>
		/// A Subtitle that is set wins; otherwise shows temperature and unit, then reorientation
		/// min/max. Example: 36.24, unit deg, min -1.04 and max 12.96 give "36.2 deg, [min:-1,
		/// max:13]".
		/// </summary>
		private string GetSubtitle()
		{
			// return default subtitle
			if (!string.IsNullOrEmpty(Subtitle))
			{
				return Subtitle;
			}

			string dlg;

			if (_deviceA1Ims != null)
			{
				try
				{
					dlg = string.Format("[min:{0}, max:{1}]", _minReorientSpeed.ToString("0.#"), _maxReorientSpeed.ToString("0.#"));

					return string.Format("{0} {1}, {2}", _currSensorTemp.ToString("0.#"), _nameSensorTempUnit, dlg);
				}
				catch (Exception e)
				{
					PluginAPI.Logger.Internal.LogException(e);
					return string.Empty;
				}
			}
			else
			{
				// Depends only on the temperature device, so this shows even when the velocity
				// devices were found.
				return "No imsdevice found!";
			}
		}

		/// <summary>
		/// Picks the first machine whose name matches exactly; with no match, Machine stays as it
		/// was.
		/// </summary>
		internal void SetMachine(IList<IMachine> machines, string value)
		{
			foreach (var item in machines)
			{
				if (item.Name == value)
				{
					Machine = item;
					return;
				}
			}
		}

		#endregion

		#region Publika egenskaper

		/// <summary>
		///   Gets the Background.
		/// </summary>
		public OxyColor Background
		{
			// Read from the current model, which is replaced on every tick.
			get { return _model.Background; }
		}

		/// <summary>
		///   Gets or sets the model.
		/// </summary>
		public PlotModel Model
		{
			get { return _model; }
			// OnNewData sets this on every tick, so the notification is raised on the timer's
			// thread.
			set
			{
				_model = value;
				OnPropertyChanged("Model");
			}
		}

		public string Title
		{
			get { return _title; }
			set
			{
				_title = value;
				OnPropertyChanged("Title");
			}
		}

		public int Height
		{
			get { return _height; }
			set
			{
				_height = value;
				OnPropertyChanged("Height");
			}
		}

		public int Width
		{
			get { return _width; }
			set
			{
				_width = value;
				OnPropertyChanged("Width");
			}
		}

		public string Subtitle
		{
			get { return _subtitle; }
			set
			{
				_subtitle = value;
				OnPropertyChanged("Subtitle");
			}
		}
		

		public string ResetMinMaxText
		{
			get { return _resetMinMaxText; }
			set
			{
				_resetMinMaxText = value;
				OnPropertyChanged("ResetMinMaxText");
			}
		}

		public string VelocityXYZText
		{
			get { return _velocityXYZText; }
			set
			{
				_velocityXYZText = value;
				OnPropertyChanged("VelocityXYZText");
			}
		}

		public string ReorientSpeedText
		{
			get { return _reorientSpeedText; }
			set
			{
				_reorientSpeedText = value;
				OnPropertyChanged("ReorientSpeedText");
			}
		}

		public IMachine Machine
		{
			get { return _machine; }
			// Always tears down and rebuilds, even for the same machine, which also clears the
			// history and restarts the timer.
			set
			{
				// clear/deinit old ips subs
				Deinitialize();

				_machine = value;

				// setup new ips subs
				Initialize(value);

				OnPropertyChanged("Machine");
			}
		}

		public bool UseGlobalMachineSelector
		{
			get { return _useGlobalMachineSelector; }
			set
			{
				_useGlobalMachineSelector = value;
				OnPropertyChanged("UseGlobalMachineSelector");
			}
		}

		/// <summary>
		/// Takes effect only when Initialize next creates the timer.
		/// </summary>
		public int RefreshRate
		{
			get { return _refreshRate; }
			set
			{
				_refreshRate = value;
				OnPropertyChanged("RefreshRate");
			}
		}

		/// <summary>
		/// Read on each tick by MatchData and FillData, so a change applies on the next tick.
		/// </summary>
		public int FifoSize
		{
			get { return _fifoSize; }
			set
			{
				_fifoSize = value;
				OnPropertyChanged("FifoSize");
			}
		}

		/// <summary>
		/// Used as the fixed axis maximum, together with MinY, only when AutoscaleY is false.
		/// </summary>
		public double MaxY
		{
			get { return _maxY; }
			set
			{
				_maxY = value;
				OnPropertyChanged("MaxY");
			}
		}

		public double MinY
		{
			get { return _minY; }
			set
			{
				_minY = value;
				OnPropertyChanged("MinY");
			}
		}

		public bool AutoscaleY
		{
			get { return _autoscaleY; }
			set
			{
				_autoscaleY = value;
				OnPropertyChanged("AutoscaleY");
			}
		}

		/// <summary>
		/// Checked only in Initialize; a change has no effect until Machine is set again.
		/// </summary>
		public bool DesignMode
		{
			get { return _designMode; }
			set
			{
				_designMode = value;
				OnPropertyChanged("DesignMode");
			}
		}

		public bool VelocityEnabled
		{
			get { return _velocityEnabled; }
			set
			{
				_velocityEnabled = value;
				OnPropertyChanged("VelocityEnabled");
			}
		}

		public bool ReorientSpeedEnabled
		{
			get { return _reorientSpeedEnabled; }
			set
			{
				_reorientSpeedEnabled = value;
				OnPropertyChanged("ReorientSpeedEnabled");
			}
		}

		/// <summary>
		/// Joins the distinct non-empty units of the subscribed signals with ", " and caches the
		/// result; an empty result is rebuilt on each read. Example: m/s, m/s, m/s and deg/s give
		/// "m/s, deg/s". The cache is kept across machine changes.
		/// </summary>
		private string NameLinearAxisYUnit
		{
			get
			{
				if (string.IsNullOrEmpty(_nameLinearAxisYUnit))
				{
					StringBuilder sb = new StringBuilder();


					var list = new List<string> {
						_signalVelocityX != null ? _signalVelocityX.Unit : string.Empty,
						_signalVelocityY != null ? _signalVelocityY.Unit : string.Empty,
						_signalVelocityZ != null ? _signalVelocityZ.Unit : string.Empty,
						_signalReorientSpeed != null ? _signalReorientSpeed.Unit : string.Empty
					}.Where(s => s.Length > 0);

					var noNulls = from d in list
								  select d;

					var separatedUnits = noNulls.Distinct();

					_nameLinearAxisYUnit = string.Join(", ", separatedUnits);

				}
				return _nameLinearAxisYUnit;
			}
		}
		#endregion
		

		#region IPlotModel

		/// <summary>
		/// Attaches the specified plot view.
		/// </summary>
		/// <param name="plotView">The plot view.</param>
		public void AttachPlotView(IPlotView plotView)
		{
			// Stored only; nothing else in this class reads it.
			_currentPlotView = plotView;
		}

		/// <summary>
		///   Renders the model on the specified render context.
		/// </summary>
		/// <param name = "rc">The rendering context to use.</param>
		/// <param name = "rect">The area to render.</param>
		public void Render(IRenderContext rc, OxyRect rect)
		{
			// Ignores rc and rect and only invalidates the current model, updating its data.
			_model.InvalidatePlot(true);
		}

		/// <summary>
		///   Updates axes and series according to the data.
		/// </summary>
		/// <param name = "updateData">If set to <c>true</c> update all data from sources.</param>
		public void Update(bool updateData)
		{
			_model.InvalidatePlot(updateData);
		}

		#endregion

		#region Timer

		// Timer
		private Timer _timerNewDataUpdate;

		#endregion
	}
}
