/*
 * Creates and exposes one typed event object per kind of controller event, each constructed with
 * this server. It also runs a process-wide queue that hands raw event data to sinks on a
 * background thread. Producers call QueueAsyncEvent, which enqueues a sink and its data under the
 * queue's lock and wakes the dispatcher, starting the thread on first use. The dispatcher takes
 * one item at a time and calls its sink outside the lock, so sinks run one after another in queue
 * order. The queue and thread are static and are therefore shared by every EventServer instance.
 */
using System;
using DRAVEVIO.Robotics.Controllers.EventLogDomain;
using Adapters = DRAVEVIO.Robotics.Controllers.EventLogDomain.Adapters;
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;
using System.Threading;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.Discovery;
using DRAVEVIO.Robotics.Controllers.MotionDomain.Adapters;
using DRAVEVIO.Robotics.Controllers.Virtual;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class EventServer : ControllerBoundObject
	{		
        /// <summary>
        /// Pending sink and data pairs in arrival order; the queue object also serves as the lock
        /// and as the monitor the dispatcher waits on.
        /// </summary>
        private static Queue<Sink> _events = new Queue<Sink>();
        /// <summary>
        /// The single dispatcher thread, null until the first event is queued.
        /// </summary>
        private static Thread _dispatcher;

        private AutoConditionChangedEvent _autoConditionsChanged;
        private BackupCompletedEvent _backupCompleted;
        private ConfigMastershipChangedEvent _cfgMasterChanged;
        private ConnectionChangedEvent _connectionChanged;
        private EventLogMessageWrittenEvent _eventLogMessageWritten;
        private ExecutionCycleChangedEvent _execCycleChanged;
        private ExecutionStatusChangedEvent _execStatusChanged;
        private IOSignalChangedEvent _ioSignalChanged;
        private MechUnitModeChangedEvent _mechUnitModeChanged;
        private MotionPointerChangedEvent _motionPtrChanged;
        private OperatingModeChangedEvent _operatingModeChanged;
        private ProgramPointerChangedEvent _programPtrChanged;
        private RapidDataChangedEvent _rapidDataChanged;
        private RapidMastershipChangedEvent _rapidMasterChanged;
        private StateChangedEvent _stateChanged;
        private ExecutionChangedEvent _execChanged;
        private IOUnitStateChangedEvent _unitChanged;
        private IOUnitSignalChangedEvent _unitSignalChanged;
        private UIInstructionInternalChangedEvent _uiInstructionChanged;
        private EnabledChangedEvent _enabledChanged;

        public EventServer(Controller controller) : base (controller) 
        {
            // Every event object is created here, so the properties below return non-null values
            // as soon as the constructor returns.
            CreateEventObjects();
        }

        internal AutoConditionChangedEvent AutoConditionsChanged
        {
            get { return _autoConditionsChanged; }
        }

        internal BackupCompletedEvent BackupCompleted
        {
            get { return _backupCompleted; }
        }

        internal ConfigMastershipChangedEvent ConfigMasterChanged
        {
            get { return _cfgMasterChanged; }
        }

        internal ConnectionChangedEvent ConnectionChanged
        {
            get { return _connectionChanged; }
        }

        internal EventLogMessageWrittenEvent EventLogMessageWritten
        {
            get { return _eventLogMessageWritten; }
        }

        internal ExecutionCycleChangedEvent ExecutionCycleChanged
        {
            get { return _execCycleChanged; }
        }

        /// <summary>
        /// Exposed as the generic base type Event rather than the concrete event class, as are
        /// RapidDataChanged and ExecutionChanged.
        /// </summary>
        internal Event<Adapters.Rapid, ExecutionStatusChangedEventArgs> ExecutionStatusChanged
        {
            get { return _execStatusChanged; }
        }

        internal IOSignalChangedEvent IOSignalChanged
        {
            get { return _ioSignalChanged; }
        }

        internal MechUnitModeChangedEvent MechUnitModeChanged
        {
            get { return _mechUnitModeChanged; }
        }

        internal MotionPointerChangedEvent MotionPointerChanged
        {
            get { return _motionPtrChanged; }
        }

        internal OperatingModeChangedEvent OperatingModeChanged
        {
            get { return _operatingModeChanged; }
        }

        internal ProgramPointerChangedEvent ProgramPointerChanged
        {
            get { return _programPtrChanged; }
        }

        internal Event<Adapters.Data, DataValueChangedEventArgs> RapidDataChanged
        {
            get { return _rapidDataChanged; }
        }

        internal RapidMastershipChangedEvent RapidMasterChanged
        {
            get { return _rapidMasterChanged; }
        }

        internal StateChangedEvent StateChanged
        {
            get { return _stateChanged; }
        }

		internal Event<Adapters.Rapid, ExecutionChangedEventArgs> ExecutionChanged
		{
			get { return _execChanged; }
		}

		internal IOUnitStateChangedEvent IOUnitChanged
		{
			get { return _unitChanged; }
		}

		internal IOUnitSignalChangedEvent IOUnitSignalChanged
		{
			get { return _unitSignalChanged; }
		}

		internal UIInstructionInternalChangedEvent UIInstructionChanged
		{
			get { return _uiInstructionChanged; }
		}

		internal EnabledChangedEvent TaskEnabledChanged
		{
			get { return _enabledChanged; }
		}

        /// <summary>
        /// Pairs a sink with the raw data it must process, so both travel through the queue as one
        /// item.
        /// </summary>
        private struct Sink
        {
            private IEventSink _sink;
            private RawEventData _data;

            public Sink(IEventSink sink, RawEventData data)
            {
                _sink = sink;
                _data = data;
            }

            public void Process()
            {
                _sink.Process(_data);
            }
        }

        #region Methods

        public static void QueueAsyncEvent(IEventSink sink, RawEventData eventData)
        {
            lock (_events)
            {
                _events.Enqueue(new Sink(sink, eventData));
                // SignalDispatcher runs while the lock is held, which Monitor.Pulse requires.
                SignalDispatcher();
            }
        }

        /// <summary>
        /// Subscription by URL is not supported here and always throws NotSupportedException, as
        /// does UnSubscribe.
        /// </summary>
        public void Subscribe(Url url, MulticastDelegate @delegate)
        {
            throw new NotSupportedException();
        }

        public void UnSubscribe(Url url, MulticastDelegate @delegate)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region Utility Methods

        private static void CreateDispatcher()
        {
            _dispatcher = new Thread(EventDispatcher);
            // A background thread does not keep the process running on its own; this one runs in
            // the MTA at the highest thread priority.
            _dispatcher.IsBackground = true;
            _dispatcher.SetApartmentState(ApartmentState.MTA);
            _dispatcher.Priority = ThreadPriority.Highest;
            _dispatcher.Start();
        }

        private void CreateEventObjects()
        {
            _eventLogMessageWritten = new EventLogMessageWrittenEvent(this);
			_execStatusChanged = new ExecutionStatusChangedEvent(this);
			_rapidDataChanged = new RapidDataChangedEvent(this);
            _motionPtrChanged = new MotionPointerChangedEvent(this);
            _programPtrChanged = new ProgramPointerChangedEvent(this);
            _cfgMasterChanged = new ConfigMastershipChangedEvent(this);
            _rapidMasterChanged = new RapidMastershipChangedEvent(this);
            _connectionChanged = new ConnectionChangedEvent(this);
            _operatingModeChanged = new OperatingModeChangedEvent(this);
            _stateChanged = new StateChangedEvent(this);
            _backupCompleted = new BackupCompletedEvent(this);
            _ioSignalChanged = new IOSignalChangedEvent(this);
            _mechUnitModeChanged = new MechUnitModeChangedEvent(this);
			_autoConditionsChanged = new AutoConditionChangedEvent(this);
			_execCycleChanged = new ExecutionCycleChangedEvent(this);
			_execChanged = new ExecutionChangedEvent(this);
			_unitChanged = new IOUnitStateChangedEvent(this);
			_unitSignalChanged = new IOUnitSignalChangedEvent(this);
			_uiInstructionChanged = new UIInstructionInternalChangedEvent(this);
			_enabledChanged = new EnabledChangedEvent(this);
        }

        private static void DispatchEvents()
        {
            while (true)
            {
                Sink sink;
                lock (_events)
                {
                    // Monitor.Wait releases the lock while the queue is empty and reacquires it
                    // when a producer pulses after enqueuing.
                    if (_events.Count == 0)
                        Monitor.Wait(_events);

                    sink = _events.Dequeue();
                }

                // Process runs after the lock is released, so producers can keep enqueuing while a
                // sink works; an exception from it leaves DispatchEvents, and the dequeued item is
                // not retried.
                sink.Process();
            }
        }

        private static void EventDispatcher()
        {
            while (true)
            {
                // Traces each exception and restarts the dispatch loop, so one failing sink does
                // not end the thread and later items are still processed.
                try { DispatchEvents(); }
                catch (Exception e) { CapiDebug.TraceException(e, "[EventServer.EventDispatcher]"); }
            }
        }

        private static void SignalDispatcher()
        {
            // Callers hold the queue lock, so the null check and thread creation cannot race and
            // at most one dispatcher thread is started.
            if (_dispatcher == null)
                CreateDispatcher();

            Monitor.Pulse(_events);
        }

        #endregion
	}
}
