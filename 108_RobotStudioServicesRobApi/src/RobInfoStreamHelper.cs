/*
 * Manages one controller connection's info stream. Callers register named subscribers for IO
 * signals and motion (Moc) signals, and the helper defines one controller stream per distinct
 * signal, shared by every subscriber asking for it, and undefines streams left without
 * subscribers. Incoming data reaches Callback, which updates each stream's current value, stamps
 * events with process time, appends them to capped queues drained by GetIOEvents and GetMocEvents,
 * and raises IOEvent, MocEvent and EndOfSlice. A one-slot semaphore serialises the operations that
 * change controller-side state. A reconnect re-creates the streams and restarts streaming if it
 * was running.
 */
namespace RobotStudio.Services.RobApi
{
    using RobotStudio.Services.RobApi.Internal;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Holds per-connection stream bookkeeping. Subscriber records outlive a disconnect, while
    /// stream maps are keyed by controller channel ids and are rebuilt on reconnect.
    /// </summary>
    public sealed class RobInfoStreamHelper : IDisposable
	{
		#region Private fields

		private RobControllerConnection _conn;
		/// <summary>
		/// Id returned by the single callback subscription; uint.MaxValue means Connect has not
		/// subscribed yet, so Callback is registered at most once per helper.
		/// </summary>
		private uint _cookie = uint.MaxValue;
		/// <summary>
		/// Maps controller channel id to the IO stream defined for it; Callback looks channels up
		/// here, so an entry must exist before data for that channel is useful.
		/// </summary>
		private ConcurrentDictionary<uint, IOStreamData> _ioStreams = new ConcurrentDictionary<uint, IOStreamData>();
		/// <summary>
		/// Signals each subscriber id asked for; UpdateIOSubscriptions rebuilds stream membership
		/// from this map, so it is the source of truth across reconnects.
		/// </summary>
		private Dictionary<string, IOSubscriberData> _ioSubscribers = new Dictionary<string, IOSubscriberData>();
		private ConcurrentDictionary<uint, MocStreamData> _mocStreams = new ConcurrentDictionary<uint, MocStreamData>();
		private Dictionary<string, MocSubscriberData> _mocSubscribers = new Dictionary<string, MocSubscriberData>();
		private ConcurrentQueue<RobMocStreamData> _mocEvents = new ConcurrentQueue<RobMocStreamData>();
		private ConcurrentQueue<RobIOStreamData> _ioEvents = new ConcurrentQueue<RobIOStreamData>();
		/// <summary>
		/// Channel of the end-of-slice event stream, or uint.MaxValue when none is defined.
		/// </summary>
		private uint _endOfSliceId = uint.MaxValue;
		/// <summary>
		/// Highest timestamp seen since the last Connect; ResetTime uses it as the new zero point.
		/// </summary>
		private uint _lastTime;
		private bool _processTimerEnabled;
		private uint _startTime;
		private uint _currentTime;
		/// <summary>
		/// SemaphoreSlim is not reentrant, so code holding it must call only the private helpers
		/// (StartInternal, StopInternal, Update*), never the locking public methods.
		/// </summary>
		private SemaphoreSlim _semaphore = new SemaphoreSlim(1);
		/// <summary>
		/// Cap per queue: once a 5001st event is enqueued, the oldest is dropped so at most 5000
		/// remain for GetIOEvents or GetMocEvents.
		/// </summary>
		private const int MaxQueuedEvents = 5000;
		private bool _started;
		/// <summary>
		/// Non-null only when CheckVersion(5,16,0) fails; holds the last segment-change text per
		/// signal so GetMocEvents can drop repeats. StartInternal clears it, so the first segment
		/// change after each start passes.
		/// </summary>
		private Dictionary<RobInfoStreamMocSignal, string> _rw5xLastSegmentChangeData;

		#endregion

		#region Constructors and Destructors

		internal RobInfoStreamHelper(RobControllerConnection conn)
		{
			this._conn = conn;
			this._conn.ConnectionStateChanged += _conn_ConnectionStateChanged;
			if (this._conn.IsConnected)
			{
				// Connect runs without being awaited; TaskUtils.Observe takes the task so the
				// constructor can return while the controller calls continue.
				TaskUtils.Observe(this.Connect(), false);
			}

			if(!this._conn.CheckVersion(5,16,0))
			{
				// Workaround for RW5.12-15
				this._rw5xLastSegmentChangeData = new Dictionary<RobInfoStreamMocSignal, string>();
			}

		}

		/// <summary>
		/// Takes the semaphore so no locked operation is mid-flight, then detaches the field before
		/// releasing and disposing the semaphore object.
		/// </summary>
		public async void Dispose()
		{
			await this._semaphore.WaitAsync().ConfigureAwait(false);
			var semaphore = this._semaphore;
			this._semaphore = null;
			semaphore.Release();
			semaphore.Dispose();
		}

		#endregion

		#region Public methods

		/// <summary>
		/// With clearEvents the queues are replaced by new instances rather than emptied, so events
		/// not yet drained are discarded. The reconnect path passes false to keep them.
		/// </summary>
		public async Task TryStartInfostream(bool clearEvents = true)
		{
			await this._semaphore.WaitAsync().ConfigureAwait(false);
			try
			{
				if (clearEvents)
				{
					this._mocEvents = new ConcurrentQueue<RobMocStreamData>();
					this._ioEvents = new ConcurrentQueue<RobIOStreamData>();
				}
				await this.StartInternal().ConfigureAwait(false);
			}
			catch (RobApiException e) when (e.RobHResult == RobHResult.SYS_CTRL_E_SYSFAIL_REJECT)
			{
				// don't report controllers in system failure
			}
			catch (Exception e)
			{
				RobHostServices.OnInternalException(e, true);
			}
			finally
			{
				this._semaphore.Release();
			}

		}

		public async Task StopInfoStream()
		{
            await this._semaphore.WaitAsync().ConfigureAwait(false);
            try
			{
				await this.StopInternal().ConfigureAwait(false);
			}
			finally
			{
				this._semaphore.Release();
			}
		}

		/// <summary>
		/// Stops only when nothing still needs data: no MocEvent or IOEvent handler is attached and
		/// the process timer is off. It returns false both when refused and when the stop throws.
		/// </summary>
		public async Task<bool> TryStopInfoStream()
		{
			if((this.MocEvent != null && this.MocEvent.GetInvocationList().Any()) 
				|| (this.IOEvent != null && this.IOEvent.GetInvocationList().Any())
				|| this._processTimerEnabled)
			{
				return false;
			}

			try
			{
				await this.StopInfoStream().ConfigureAwait(false);
				return true;
			}
			catch (Exception e)
			{
				RobHostServices.OnInternalException(e, false);
			}
			
			return false;
		}

		internal async Task TryDisconnect()
		{
            await this._semaphore.WaitAsync().ConfigureAwait(false);
            try
			{
				// Errors here are ignored so disconnecting a connection that is already failing
				// does not throw to the caller.
				if (this._conn.IsConnected) await this._conn.InfoStream.Disconnect().ConfigureAwait(false);
			}
			catch
			{
			}
			finally
			{
				this._semaphore.Release();
			}
		}

		/// <summary>
		/// Clearing the segment-change cache before starting means duplicate filtering in
		/// GetMocEvents applies only within one run.
		/// </summary>
		private async Task StartInternal()
		{
			this._rw5xLastSegmentChangeData?.Clear();

			await this._conn.InfoStream.Start().ConfigureAwait(false);
			// Set only after Start succeeds, so Callback ignores data until then and a failed
			// start leaves the flag false.
			this._started = true;
		}

		private async Task StopInternal()
		{
			// Cleared before Stop so Callback drops any data that arrives while the stop is in
			// progress, even if Stop throws.
			this._started = false;
			await this._conn.InfoStream.Stop().ConfigureAwait(false);
		}

		#endregion

		#region Handling of time since start


		/// <summary>
		/// Turns on process-time stamping and sets the zero point to the latest timestamp seen, so
		/// ProcessTime starts at 0.
		/// </summary>
		public void StartProcessTimer()
		{
			this._processTimerEnabled = true;
			this.ResetTime();
		}

		private void ResetTime()
		{
			if(RobApiSettings.TraceInfoStream)
			{
				InternalLoggerHelper.AddToRobApiLog(string.Format("{0} InfoStream:ResetTime from={1} to={2}", this._conn.ControllerInfo.Name, this._startTime, this._lastTime));
			}

			// After this, ProcessTime is 0; Callback then advances _currentTime as later
			// timestamps arrive.
			this._startTime = this._currentTime = this._lastTime;
		}

		/// <summary>
		/// When enabled, the process timer is reset to the timestamp of the first event received.
		/// </summary>
		public bool ResetTimeOnFirstData { get; set; }

		public void StopProcessTimer()
		{
			this._processTimerEnabled = false;
		}

		/// <summary>
		/// Difference of controller timestamps; e.g. a reset at 1000 followed by data stamped 1250
		/// gives 250.
		/// </summary>
		public uint ProcessTime
		{
			get { return this._currentTime - this._startTime; }
		}

		#endregion

		#region Events
		public event EventHandler<IEnumerable<RobMocStreamData>> MocEvent;
		public event EventHandler<IEnumerable<RobIOStreamData>> IOEvent;
		public event Action EndOfSlice;

		/// <summary>
		/// Lazy iterator that dequeues as it is enumerated, so each event is returned once and
		/// stopping early leaves the rest queued.
		/// </summary>
		public IEnumerable<RobIOStreamData> GetIOEvents()
		{
			while (this._ioEvents.TryDequeue(out var ioStreamData))
			{
				yield return ioStreamData;
			}
		}

		public IEnumerable<RobMocStreamData> GetMocEvents()
		{
			while (this._mocEvents.TryDequeue(out var mocStreamData))
			{
				// Filter repeated segment change events firing after every restart
				bool eligible = true;
				// Repeat filtering runs only when the version cache exists and only for
				// SegmentChange; for example, receiving "A", "A", "B" for one signal yields "A"
				// and "B".
				if (_rw5xLastSegmentChangeData != null && mocStreamData.Signal.Type == RobInfoStreamMocSignalType.SegmentChange)
				{
					var segmentData = mocStreamData.Value as string;
					if (_rw5xLastSegmentChangeData.TryGetValue(mocStreamData.Signal, out var lastSegmentMove) && segmentData == lastSegmentMove)
					{
						eligible = false;
					}
					else
					{
						_rw5xLastSegmentChangeData[mocStreamData.Signal] = segmentData;
					}
				}

				if (eligible)
				{
					yield return mocStreamData;
				}
			}
		}

		public bool GetCurrentMocValue(RobInfoStreamMocSignal signal, out object value, out uint timestamp)
		{
			// Linear scan over defined streams; returns false both when the signal has no stream
			// and when no value has arrived yet, with value null and timestamp 0.
			var stream = this._mocStreams.Values.FirstOrDefault(m => m.Signal == signal);
			if(stream != null && stream.CurrentValue != null)
			{
				value = stream.CurrentValue;
				timestamp = stream.TimeStamp;
				return true;
			}

			value = null;
			timestamp = 0;

			return false;
		}

		public bool GetCurrentIOValue(string signal, out object value, out uint timestamp)
		{
			var stream = this._ioStreams.Values.FirstOrDefault(m => m.Signal == signal);
			if (stream != null && stream.CurrentValue != null)
			{
				value = stream.CurrentValue;
				timestamp = stream.TimeStamp;
				return true;
			}

			value = null;
			timestamp = 0;

			return false;
		}

		#endregion

		#region Stream management

		/// <summary>
		/// Per-channel IO state: Digital chooses integer or double parsing of string values, and
		/// Subscribers decides whether the stream survives the next update.
		/// </summary>
		private class IOStreamData
		{
			public string Signal;
			public bool Digital;
			public object CurrentValue;
			public uint TimeStamp;
			public List<string> Subscribers = new List<string>();
		}

		private class IOSubscriberData
		{
			public string[] Signals;
		}

		private class MocStreamData
		{
			public RobInfoStreamMocSignal Signal;
			public object CurrentValue;
			public uint TimeStamp;
			public List<string> Subscribers = new List<string>();
		}

		private class MocSubscriberData
		{
			public RobInfoStreamMocSignal[] Signals;
		}

		/// <summary>
		/// Replaces the signal list for one subscriber id; an empty or null list removes the
		/// subscriber. Statuses are returned only for this subscriber's signals, and the
		/// end-of-slice stream is redefined afterwards.
		/// </summary>
		public async Task<Tuple<string, RobInfoStreamSubscriptionStatus>[]> SubscribeIOSignals(string subscriberId, IEnumerable<string> signals)
		{
            await this._semaphore.WaitAsync().ConfigureAwait(false);
            try
			{
				// remove subscriber
				foreach (IOStreamData stream in this._ioStreams.Values)
				{
					// Membership is cleared for every stream, not just this subscriber's, because
					// UpdateIOSubscriptions rebuilds it from all records; streams left empty are
					// then undefined.
					stream.Subscribers.Clear();
				}

				if (signals != null && signals.Any())
				{
					this._ioSubscribers[subscriberId] = new IOSubscriberData() { Signals = signals.ToArray() };
				}
				else if (this._ioSubscribers.ContainsKey(subscriberId))
				{
					this._ioSubscribers.Remove(subscriberId);
				}

				var statuses = await this.UpdateIOSubscriptions(true, subscriberId).ConfigureAwait(false);
				await UpdateEndOfSliceSubscription().ConfigureAwait(false);

				return statuses;
			}
			finally
			{
				this._semaphore.Release();
			}
		}


		/// <summary>
		/// Same replace-or-remove flow as SubscribeIOSignals, applied to motion signals.
		/// </summary>
		public async Task<Tuple<RobInfoStreamMocSignal, RobInfoStreamSubscriptionStatus>[]> SubscribeMocSignals(string subscriberId, IEnumerable<RobInfoStreamMocSignal> signals)
		{
            await this._semaphore.WaitAsync().ConfigureAwait(false);
            try
			{
				// remove subscriber
				foreach (MocStreamData stream in this._mocStreams.Values)
				{
					stream.Subscribers.Clear();
				}

				if (signals != null && signals.Any())
				{
					this._mocSubscribers[subscriberId] = new MocSubscriberData() { Signals = signals.ToArray() };
				}
				else if (this._mocSubscribers.ContainsKey(subscriberId))
				{
					this._mocSubscribers.Remove(subscriberId);
				}

				var statuses = await this.UpdateMocSubscriptions(true, subscriberId).ConfigureAwait(false);
				await UpdateEndOfSliceSubscription().ConfigureAwait(false);

				return statuses;
			}
			finally
			{
				this._semaphore.Release();
			}
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Async void event handler, so its exceptions are caught here. Timeouts and not-connected
		/// errors during reconnect are treated as expected and ignored.
		/// </summary>
		private async void _conn_ConnectionStateChanged(object sender, EventArgs e)
		{
			if (this._conn.IsConnected)
			{
				try
				{
					await this.Connect().ConfigureAwait(false);
					if(this._started)
					{
						// Restarts only if streaming was running before the drop, keeping queued
						// events.
						await this.TryStartInfostream(false).ConfigureAwait(false);
					}
				}
				catch (RobApiException ex) when (ex.RobHResult == RobHResult.ROB_E_TIMEOUT || ex.RobHResult == RobHResult.ROB_E_NOTCONNECTED)
				{
					// consider these errors as expected network glitches
				}
				catch (Exception ex)
				{
					RobHostServices.OnInternalException(ex, true);
				}
			}
			else
			{
				// Channel ids belong to the lost session, so the stream maps are emptied;
				// subscriber records remain and Connect defines the streams again.
				this._ioStreams.Clear();
				this._mocStreams.Clear();
			}
		}

		private async Task Connect()
		{
            await this._semaphore.WaitAsync().ConfigureAwait(false);
            try
			{
				// Checked first because the stream service is stopped in system failure, and every
				// later call here would fail.
				var controllerState = await this._conn.Controller.GetControllerState().ConfigureAwait(false);
				if (controllerState == RobControllerState.SystemFailure)
				{
					// InfoStream service is stopped in system failure
					return;
				}

				try
				{
					// ROB_E_SRVWIL_RCV_FAIL is read as already connected; other connect errors are
					// reported but the setup continues.
					await this._conn.InfoStream.Connect(2000).ConfigureAwait(false);
				}
				catch (RobApiException e) when (e.RobHResult == RobHResult.ROB_E_SRVWIL_RCV_FAIL)
				{
					// already connected (no way to test)
				}
				catch (Exception ex)
				{
					RobHostServices.OnInternalException(ex, true);
				}

				if (this.UseProtoBuf)
				{
					await this._conn.InfoStream.SetProtocol(RobInfoStreamProtocol.Protobuf).ConfigureAwait(false);
				}
				else
				{
					await this._conn.InfoStream.SetProtocol(RobInfoStreamProtocol.String).ConfigureAwait(false);
				}

				// Restart is not requested here and the empty subscriber id matches no subscriber,
				// so no statuses are collected; the calls only re-create streams from stored
				// records.
				var ioStatuses = await this.UpdateIOSubscriptions(false, "").ConfigureAwait(false);
				var mocStatuses = await this.UpdateMocSubscriptions(false, "").ConfigureAwait(false);
				await UpdateEndOfSliceSubscription().ConfigureAwait(false);

				if (this._cookie == uint.MaxValue)
				{
					this._cookie = await this._conn.InfoStream.Subscribe(this.Callback, null).ConfigureAwait(false);
				}

				// Timestamps from the new session start a fresh maximum.
				this._lastTime = 0;
			}
			finally
			{
				this._semaphore.Release();
			}
		}

		private bool UseProtoBuf
		{
			get
			{
				// Protobuf is used only when the controller passes the 6.4.0 version check and the
				// setting allows it; otherwise the string protocol is selected.
				return this._conn.CheckVersion(6, 4, 0) && RobApiSettings.UseProtoBuf;
			}
		}

		private async Task<Tuple<string, RobInfoStreamSubscriptionStatus>[]> UpdateIOSubscriptions(bool restartInfoStream, string forSubscriber)
		{
			var isStarted = this._started;
			// Defining or undefining channels happens with the stream stopped when it was running;
			// the same condition below restarts it afterwards.
			if (isStarted && restartInfoStream && this._conn.GetRetained().State.ControllerState != RobControllerState.SystemFailure && this._conn.IsConnected)
			{
				try
				{
					await this.StopInternal().ConfigureAwait(false);
				}
				catch (Exception ex)
				{
                    RobHostServices.OnInternalException(ex, true);
                }
			}

			var result = new List<Tuple<string, RobInfoStreamSubscriptionStatus>>();
			var iocfg = await this._conn.GetRetained().IOConfiguration.ConfigureAwait(false);
			foreach (var kvp in this._ioSubscribers)
			{
				foreach (var signal in kvp.Value.Signals)
				{
					var stream = this._ioStreams.Values.FirstOrDefault(s => s.Signal == signal);

					// only create a stream if it doesn't exist
					if (stream == null)
					{
						var sig = iocfg.GetSignal(signal);
						if (sig == null)
						{
							if (kvp.Key == forSubscriber)
							{
								result.Add(Tuple.Create(signal, RobInfoStreamSubscriptionStatus.InvalidIOSignalName));
							}
							continue;
						}

						// DI, DO, GI and GO are streamed as binary; all other types count as
						// analog, which needs the 5.11 version check and otherwise returns
						// InvalidIOSignalType.
						var digital = sig.Type == RobIOSignalType.DI || sig.Type == RobIOSignalType.DO || sig.Type == RobIOSignalType.GI || sig.Type == RobIOSignalType.GO;
						var tolerance = 0.0;
						RobInfoStreamEioSigType sigType;
						if (digital)
						{
							sigType = RobInfoStreamEioSigType.Binary;
						}
						else if (this._conn.CheckVersion(5, 11, 0))
						{
							if (this._conn.ControllerInfo.Type == RobCtrlType.RC)
							{
								// Tolerance is one percent of the signal range, falling back to a
								// range of 10 when Max is not above Min. Example: Min 0, Max 250
								// gives 2.5, then floor(log10 2.5) = 0 and 10^0 × 0.99 = 0.99; Min
								// = Max gives 0.1 and then 0.099.
								tolerance = (((float)sig.Max > (float)sig.Min) ? (float)sig.Max - (float)sig.Min : 10f) * 0.01;
								tolerance = Math.Pow(10, Math.Floor(Math.Log10(tolerance))) * 0.99;
							}
							else
							{
								// minimum ROB value of ci_infstream_define_eio
								tolerance = 0.0001;
							}

							sigType = RobInfoStreamEioSigType.Analog;
						}
						else
						{
							if (kvp.Key == forSubscriber)
							{
								result.Add(Tuple.Create(signal, RobInfoStreamSubscriptionStatus.InvalidIOSignalType));
							}
							continue;
						}

						try
						{
							var channel = await this._conn.InfoStream.DefineEio(signal, sigType, tolerance).ConfigureAwait(false);
							// Any DefineEio failure is reported as
							// MaximumNumberOfSubscriptionsExceeded, and the signal is left without
							// a stream.
							this._ioStreams.TryAdd(channel, stream = new IOStreamData() { Signal = signal, Digital = digital });
						}
						catch
						{
							if (kvp.Key == forSubscriber)
							{
								result.Add(Tuple.Create(signal, RobInfoStreamSubscriptionStatus.MaximumNumberOfSubscriptionsExceeded));
							}
						}
					}

					if (stream != null)
					{
						if (kvp.Key == forSubscriber)
						{
							result.Add(Tuple.Create(signal, RobInfoStreamSubscriptionStatus.Succeeded));
						}
						// Both existing and newly created streams gain this subscriber, which
						// keeps them out of the undefine pass below.
						stream.Subscribers.Add(kvp.Key);
					}

				}
			}

			// undefine stream
			foreach (var stream in this._ioStreams.Where(kvp => kvp.Value.Subscribers.Count == 0).ToArray())
			{
				try
				{
					await this._conn.InfoStream.UndefineStream(stream.Key).ConfigureAwait(false);
				}
				catch
				{
				}

				// Undefine errors are ignored and the local entry is removed anyway, so the map
				// never keeps a stream that has no subscribers.
				this._ioStreams.TryRemove(stream.Key, out var removed);
			}

			if (isStarted && restartInfoStream && this._conn.GetRetained().State.ControllerState != RobControllerState.SystemFailure && this._conn.IsConnected)
			{
				await this.StartInternal().ConfigureAwait(false);
			}

			return result.ToArray();
		}

		private async Task<Tuple<RobInfoStreamMocSignal, RobInfoStreamSubscriptionStatus>[]> UpdateMocSubscriptions(bool restartInfoStream, string forSubscriber)
		{
			var result = new List<Tuple<RobInfoStreamMocSignal, RobInfoStreamSubscriptionStatus>>();
			var isStarted = this._started;
			if (isStarted && restartInfoStream && this._conn.GetRetained().State.ControllerState != RobControllerState.SystemFailure)
			{
                try
                {
					await this.StopInternal().ConfigureAwait(false);
				}
                catch (Exception ex)
				{
					RobHostServices.OnInternalException(ex, true);
                }
			}

			// Stays null when the list cannot be read; the Contains check below then allows every
			// mechanical unit.
			string[] mechUnits = null;

			try
			{
				var mechUnitsData = await this._conn.Motion.GetMechanicalUnitsData().ConfigureAwait(false);
				mechUnits = mechUnitsData.Select(unit => unit.name).ToArray();
			}
			catch
			{
				// no list of available mech units, all signals are attempted
			}

			foreach (var kvp in this._mocSubscribers)
			{
				foreach (var signal in kvp.Value.Signals)
				{
					// Stays Undefined when the mechanical unit is not in the controller's list,
					// since no define is attempted.
					var status = RobInfoStreamSubscriptionStatus.Undefined;
					var stream = _mocStreams.Values.FirstOrDefault(s => s.Signal.Equals(signal));

					// only create a stream if it doesn't exist
					if (stream == null)
					{
						if (mechUnits == null || mechUnits.Contains(signal.MechUnit, StringComparer.OrdinalIgnoreCase))
						{
							var robotTypeData = await this._conn.GetConfigRobotType(signal.MechUnit);
							var signalAxis = signal.Axis;
							// For the four joint-level types on a palletizer, axis 3 is mapped to
							// 5 and other axes pass unchanged; an axis of -1 is sent as 0.
							if((signal.Type == RobInfoStreamMocSignalType.CalculatedMechanicalJointAxisLoad
								|| signal.Type == RobInfoStreamMocSignalType.CalculatedMechanicalJointSpeedRef
								|| signal.Type == RobInfoStreamMocSignalType.MechanicalJointSpeed
								|| signal.Type == RobInfoStreamMocSignalType.MechanicalJointTorque) 
								&& robotTypeData.Item1 == RobControllerConnectionExtensions.RobotType.Palletizer)
							{
								// Skip the palletizer-specific depth axis
								signalAxis = (signal.Axis == 3) ? 5 : signal.Axis; 
							}

							uint? channel = null;
							try
							{
								channel = await this._conn.InfoStream.DefineMoc(0, signal.Type, signal.MechUnit, ( signalAxis == -1 ? 0 : signalAxis ), signal.SampleRate, signal.LogPeriod ).ConfigureAwait( false );
							}
							catch
							{
							}

							// The fallback runs only for JointStream, only when the unit is not a
							// TcpRobot, and only outside system failure.
							if (!channel.HasValue && signal.Type == RobInfoStreamMocSignalType.JointStream && this._conn.GetRetained().State.ControllerState != RobControllerState.SystemFailure)
							{
								// If JointStream fails on a non-TCP mechanical unit, try JointPos
								try
								{
									var mechUnitType = await this._conn.Motion.GetMechUnitType(signal.MechUnit).ConfigureAwait(false);
									if (mechUnitType != RobMechUnitType.TcpRobot)
									{
										// The Type change is made on the signal object itself, so
										// the stream, the returned status and the subscriber's
										// stored signal all carry JointPos from here on.
										signal.Type = RobInfoStreamMocSignalType.JointPos;
										channel = await this._conn.InfoStream.DefineMoc(0, signal.Type, signal.MechUnit, (signalAxis == -1 ? 0 : signalAxis), signal.SampleRate, signal.LogPeriod).ConfigureAwait(false);
									}
								}
								catch
								{ }
							}

							if(channel != null)
							{
								this._mocStreams.TryAdd(channel.Value, stream = new MocStreamData() { Signal = signal });
							}
							else
							{
								status = RobInfoStreamSubscriptionStatus.MaximumNumberOfSubscriptionsExceeded;
							}
						}
					}
					
					if (stream != null)
					{ 
						status = RobInfoStreamSubscriptionStatus.Succeeded;
						stream.Subscribers.Add(kvp.Key);
					}

					if(kvp.Key == forSubscriber)
					{
						result.Add(Tuple.Create(signal, status));
					}
				}
			}

			// undefine stream
			foreach (var stream in this._mocStreams.Where(kvp => kvp.Value.Subscribers.Count == 0).ToArray())
			{
				try
				{
					await this._conn.InfoStream.UndefineStream(stream.Key).ConfigureAwait(false);
				}
				catch
				{
				}

				this._mocStreams.TryRemove(stream.Key, out var removed);
			}

			if (isStarted && restartInfoStream && this._conn.GetRetained().State.ControllerState != RobControllerState.SystemFailure)
			{
				await this.StartInternal().ConfigureAwait(false);
			}

			return result.ToArray();
		}

		private async Task UpdateEndOfSliceSubscription()
		{
			// End-of-slice events are defined only for controllers whose type is not RC. Each call
			// undefines any earlier one and defines a fresh one, and failures leave the id at
			// uint.MaxValue.
			if (this._conn.ControllerInfo.Type != RobCtrlType.RC)
			{
				if (this._endOfSliceId != uint.MaxValue)
				{
					try
					{
						await this._conn.InfoStream.UndefineStream(this._endOfSliceId).ConfigureAwait(false);
					}
					catch
					{
					}

					this._endOfSliceId = uint.MaxValue;
				}

				try
				{
					this._endOfSliceId = await this._conn.InfoStream.DefineEvent(RobInfoStreamEventType.EndOfSlice).ConfigureAwait(false);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Batch handler for stream data, running only while _started is set. Whether MocEvent and
		/// IOEvent are raised for this batch depends on handlers attached at entry, and all events
		/// of the batch go out together after the loop.
		/// </summary>
		private void Callback(IEnumerable<IRobInfoStreamData> datas)
		{
			if(!this._started)
			{
				return;
			}

			List<RobMocStreamData> mocEvents = (this.MocEvent != null) ? new List<RobMocStreamData>() : null;
			List<RobIOStreamData> ioEvents = (this.IOEvent != null) ? new List<RobIOStreamData>() : null;
            foreach (var item in datas)
            {
				var timestamp = item.TimeStamp;
				// Timestamps above 4000000000 are replaced by the last good timestamp so they
				// neither advance _lastTime nor produce a huge process time.
				if (timestamp > 4000000000) // wrap around error
				{
					timestamp = this._lastTime; // should really be ctrlStart but we don't know this...
				}

				var strValue = item as RobInfoStreamData<string>;

				// _lastTime only grows, so out-of-order items do not move the clock backwards.
				if (timestamp> this._lastTime)
				{
					this._lastTime = timestamp;
				}
				if (this._processTimerEnabled)
				{
					this._currentTime = this._lastTime;
				}

				// One-shot flag: the first item after it is set becomes the process-time zero, and
				// the flag is cleared.
				if (this.ResetTimeOnFirstData)
				{
					this.ResetTimeOnFirstData = false;
					this.ResetTime();
				}

				if (item.Channel == this._endOfSliceId)
				{
					this.EndOfSlice?.Invoke();
				}
				else  if (this._ioStreams.TryGetValue(item.Channel, out var stream))
				{
					object value;
					// Non-string payloads are used as they are. String payloads are parsed with
					// the invariant culture, as int for digital signals and double for analog, so
					// "1.5" parses the same on every locale.
					if (strValue == null)
					{
						value = item.ObjValue;
					}
					else if (stream.Digital)
					{
                        value = int.Parse(strValue.Value, CultureInfo.InvariantCulture);
					}
					else
					{
						value = double.Parse(strValue.Value, CultureInfo.InvariantCulture);
					}

					stream.CurrentValue = value;
					stream.TimeStamp = timestamp;

					var eventData = new RobIOStreamData();
					if(this._processTimerEnabled)
					{
						eventData.ProcessTime = timestamp - this._startTime;
					}

					eventData.Signal = stream.Signal;
					eventData.Value = value;

					this._ioEvents.Enqueue(eventData);
					// Drops the oldest entries until the queue is back at MaxQueuedEvents.
					while(this._ioEvents.Count > MaxQueuedEvents)
					{
						this._ioEvents.TryDequeue(out _);
					}

					if(ioEvents != null)
					{
						ioEvents.Add(eventData);
					}
				}
				else if (this._mocStreams.TryGetValue(item.Channel, out var stream2))
				{
					object value;
					if(strValue == null)
					{
						value = item.ObjValue;
					}
					else if (stream2.Signal.Type == RobInfoStreamMocSignalType.JointStream || stream2.Signal.Type == RobInfoStreamMocSignalType.JointPos)
					{
						value = float.Parse(strValue.Value, CultureInfo.InvariantCulture);
					}
					else 
					{
						value = strValue.Value;
					}

					stream2.CurrentValue = value;
					stream2.TimeStamp = timestamp;

					var eventData = new RobMocStreamData();
					if (this._processTimerEnabled)
					{
						eventData.ProcessTime = timestamp - this._startTime;
					}

					eventData.Signal = stream2.Signal;
					eventData.Value = value;

					// Null motion values update the stream but are neither queued nor sent to
					// handlers.
					if (eventData.Value != null)
					{
						this._mocEvents.Enqueue(eventData);

						if (mocEvents != null)
						{
							mocEvents.Add(eventData);
						}
					}

					while (this._mocEvents.Count > MaxQueuedEvents)
					{
						this._mocEvents.TryDequeue(out eventData);
					}
				}
			}

			if (ioEvents != null)
			{
				this.IOEvent?.Invoke(this, ioEvents);
			}

			if (mocEvents != null)
			{
				this.MocEvent?.Invoke(this, mocEvents);
			}
		}

		#endregion

		#region Help functions for parsing of segment data

		public static async Task<string> GetSegmentEventData(RobControllerConnection conn, string data)
		{
			var m = Regex.Match(data, @"/(?<task>\w+)/(?<mod1>\w+)/(?<sl1>\d+),(?<sc1>\d+):(?<el1>\d+),(?<ec1>\d+)/(?<mod2>\w+)/(?<sl2>\d+),(?<sc2>\d+):(?<el2>\d+),(?<ec2>\d+)");
			if (!m.Success)
			{
				// Falls back to the single-position form, which has no callee, so mod2 and sl2 are
				// unmatched and the else branch below runs.
				m = Regex.Match(data, @"/(?<task>\w+)/(?<mod1>\w+)/(?<sl1>\d+),(?<sc1>\d+):(?<el1>\d+),(?<ec1>\d+)");
			}

			if (m.Success)
			{
				try
				{
					var task = m.Groups["task"].Value;
					var module1 = m.Groups["mod1"].Value;
					var module2 = "";
					if (m.Groups["mod2"].Success)
					{
						module2 = m.Groups["mod2"].Value;
					}
					var sym1Pos = new RobPos(int.Parse(m.Groups["sl1"].Value), int.Parse(m.Groups["sc1"].Value));
					var caller = await conn.Rapid.GetRoutine(task, module1, sym1Pos).ConfigureAwait(false);
					if (m.Groups["sl2"].Success && m.Groups["sc2"].Success)
					{          
						var sym2Pos = new RobPos(int.Parse(m.Groups["sl2"].Value), int.Parse(m.Groups["sc2"].Value));
						var callee = await conn.Rapid.GetRoutine(task, module2, sym2Pos).ConfigureAwait(false);
						// Column -1 in the end position is passed to GetTextRange for the line
						// el2, so the text runs from the start column to that line.
						var pos2 = new RobPosExt(sym2Pos, new RobPos(int.Parse(m.Groups["el2"].Value), -1));
						var calleeStmt = await conn.Rapid.GetTextRange(task, module2, pos2).ConfigureAwait(false);
						return string.Format("{0}/{1}|{2}/{3}|{4}|{5}", callee.Url.Substring(callee.Url.IndexOf('/', 1) + 1), sym2Pos.Line, caller.Url.Substring(caller.Url.IndexOf('/', 1) + 1), sym1Pos.Line, calleeStmt, data);
					}
					else
					{
						var pos1 = new RobPosExt(sym1Pos, new RobPos(int.Parse(m.Groups["el1"].Value), -1));
						var stmt = await conn.Rapid.GetTextRange(task, module1, pos1).ConfigureAwait(false);
						return string.Format("{0}/{1}|{2}/{3}|{4}|{5}", caller.Url.Substring(caller.Url.IndexOf('/', 1) + 1), sym1Pos.Line, "", "", stmt, data);
					}
				}
				catch (Exception e)
				{
					RobHostServices.OnInternalException(e, false);
				}
			}
			// Used when neither pattern matches or a lookup throws: leading slashes are removed
			// and the text before the first comma is returned, e.g. "/T/M1/12,5:12,20" gives
			// "T/M1/12".
			return data.TrimStart(new char[] { '/' }).Split(',')[0];
		}
		#endregion
	}
}
