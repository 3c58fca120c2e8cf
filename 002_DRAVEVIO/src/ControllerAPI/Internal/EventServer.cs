/*
 * Bridges notifications from the RobApi controller connection into listener lists, with one
 * Subscription object for each kind of event. Each SubscribeX method adds a listener to that
 * subscription's WeakEvent. Only when the listener count becomes 1 does it make the blocking
 * controller registration and store the returned cookie. Each UnsubscribeX removes a listener and
 * calls the subscription's Unsubscribe once the count drops to 0. Controller callbacks turn raw
 * RobApi values into this library's event-args types and raise them to every listener. Data-value
 * and I/O-signal subscriptions are kept per URL or signal name in dictionaries, and Dispose
 * releases every subscription, keyed ones included.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics;
using Adapters;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Controllers.Virtual;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.EventLogDomain;
using RobotStudio.Services.RobApi;
using ArgusExecutionState = RobotStudio.Services.RobApi.RobControllerExecutionState;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>
    /// Holds every subscription for one controller connection. The fixed-kind subscriptions are
    /// created up front in the constructor, while keyed ones are created on demand. Each Subscribe
    /// call must be paired with its matching Unsubscribe so the listener counts can reach zero.
    /// </summary>
    internal class EventServer : ControllerBoundObject
    {
        /// <summary>
        /// One Subscription per event kind. Some args types appear twice (connection changed,
        /// mastership, program position) because each field keeps its own listener count and
        /// cookie. That way the two streams are added and removed independently of each other.
        /// </summary>
        private Subscription<OperatingModeChangeEventArgs> _operatingModeChanged;
        private Subscription<ConnectionChangedEventArgs> _connectionChanged;
        private Subscription<ConnectionChangedEventArgs> _connectionChangedInternal;
        private Subscription<StateChangedEventArgs> _stateChanged;
        private Subscription<BackupEventArgs> _backupEvent;
        private Subscription<AutoConditionsChangedEventArgs> _autoConditionChanged;
        private Subscription<MastershipChangedEventArgs> _masterRapidChanged;
        private Subscription<MastershipChangedEventArgs> _masterCfgChanged;
        private Subscription<MessageWrittenEventArgs> _messageWritten; 
        private Subscription<ExecutionStatusChangedEventArgs> _executionStatusChanged; 
        private Subscription<ExecutionChangedEventArgs> _executionChanged;
        private Subscription<TaskEnabledChangedEventArgs> _taskEnabledChanged;
        private Subscription<ProgramPositionEventArgs> _programPointerChanged;
        private Subscription<ProgramPositionEventArgs> _motionPointerChanged;
        /// <summary>
        /// Data-value subscriptions keyed by data URL, so each watched variable has its own
        /// listener list and cookie. An entry is added on the first subscribe for a URL and removed
        /// when its last listener leaves.
        /// </summary>
        private Dictionary<string, Subscription<DataValueChangedEventArgs>> _dataValueChangedSubscriptions = new Dictionary<string, Subscription<DataValueChangedEventArgs>>();
        private Subscription<UIInstructionChangedInternalEventArgs> _uiInstructionChanged;
        private Subscription<MechUnitModeChangedEventArgs> _mechUnitModeChanged;
        private Subscription<UnitSignalChangedEventArgs> _ioUnitBitChanged;
        private Subscription<UnitStateChangedEventArgs> _ioUnitStateChanged;
        /// <summary>
        /// Same keyed scheme as the data-value map, here keyed by I/O signal name.
        /// </summary>
        private Dictionary<string, Subscription<SignalChangedEventArgs>> _ioSignalChangedSubscriptions = new Dictionary<string, Subscription<SignalChangedEventArgs>>();
	    private Subscription<EventArgs> _executionCycleChanged;

        /// <summary>
        /// Every fixed-kind subscription, filled by the constructor. Dispose appends the keyed ones
        /// here before releasing them all, so this list is the one place teardown walks.
        /// </summary>
        private List<SubscriptionBase> _subscriptions = new List<SubscriptionBase>();
        /// <summary>
        /// Set at the end of Dispose so that a second Dispose returns at once instead of
        /// unsubscribing everything again.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Rejects a controller without a connection, since every subscription below is bound to
        /// that connection and all later controller calls go through it. Nothing is registered with
        /// the controller here; that waits until a listener subscribes.
        /// </summary>
        internal EventServer(ControllerInternal controller) : base(controller)
        {
            if (controller.Connection == null)
            {
                throw new ArgumentException("controller.Connection may not be null", "controller");
            }

            // Each assignment both stores the field and adds it to _subscriptions. A new event
            // kind therefore needs a field and a line here, or Dispose will not release it.
            _subscriptions.Add(_operatingModeChanged = new Subscription<OperatingModeChangeEventArgs>(ControllerInternal.Connection));
            _subscriptions.Add(_connectionChanged = new Subscription<ConnectionChangedEventArgs>(ControllerInternal.Connection));
            _subscriptions.Add(_connectionChangedInternal = new Subscription<ConnectionChangedEventArgs>(ControllerInternal.Connection));
            _subscriptions.Add(_stateChanged = new Subscription<StateChangedEventArgs>(ControllerInternal.Connection));
            _subscriptions.Add(_backupEvent = new Subscription<BackupEventArgs>(ControllerInternal.Connection));
            _subscriptions.Add(_autoConditionChanged = new Subscription<AutoConditionsChangedEventArgs>(ControllerInternal.Connection));
            _subscriptions.Add(_masterRapidChanged = new Subscription<MastershipChangedEventArgs>(ControllerInternal.Connection));
            _subscriptions.Add(_masterCfgChanged = new Subscription<MastershipChangedEventArgs>(ControllerInternal.Connection));
            _subscriptions.Add(_messageWritten = new Subscription<MessageWrittenEventArgs>(ControllerInternal.Connection));
            _subscriptions.Add(_executionStatusChanged = new Subscription<ExecutionStatusChangedEventArgs>(ControllerInternal.Connection));
            _subscriptions.Add(_executionChanged = new Subscription<ExecutionChangedEventArgs>(ControllerInternal.Connection));
            _subscriptions.Add(_taskEnabledChanged = new Subscription<TaskEnabledChangedEventArgs>(ControllerInternal.Connection));
            _subscriptions.Add(_programPointerChanged = new Subscription<ProgramPositionEventArgs>(ControllerInternal.Connection));
            _subscriptions.Add(_motionPointerChanged = new Subscription<ProgramPositionEventArgs>(ControllerInternal.Connection));
            _subscriptions.Add(_uiInstructionChanged = new Subscription<UIInstructionChangedInternalEventArgs>(ControllerInternal.Connection));
            _subscriptions.Add(_mechUnitModeChanged = new Subscription<MechUnitModeChangedEventArgs>(ControllerInternal.Connection));
            _subscriptions.Add(_ioUnitBitChanged = new Subscription<UnitSignalChangedEventArgs>(ControllerInternal.Connection));
            _subscriptions.Add(_ioUnitStateChanged = new Subscription<UnitStateChangedEventArgs>(ControllerInternal.Connection));
            _subscriptions.Add(_executionCycleChanged = new Subscription<EventArgs>(ControllerInternal.Connection));
        }
                
        /// <summary>
        /// Only the call that brings the listener count to 1 contacts the controller. Later
        /// listeners just join the existing list and share the cookie already stored.
        /// </summary>
        internal void SubscribeMasterCfgChanged(object sender, EventHandler<MastershipChangedEventArgs> handler)
        {
            if (_masterCfgChanged.WeakEvent.Subscribe(sender, handler, false) == 1)
            {
                try
                {
                    // Mastership.Subscribe takes an array of resources and its result is indexed
                    // as an array. Only CFG is requested, so element 0 is taken as the cookie.
                    // Blocking on .Result makes this method synchronous for the caller.
                    _masterCfgChanged.Cookie = ControllerInternal.Connection.Mastership.Subscribe(new RobMastershipResource[] { RobMastershipResource.CFG },
                    (RobMastershipResource r, RobMastershipStatus s, uint u, bool h) =>
                    {
                        // Runs on the controller's callback path. All current listeners receive
                        // the same args object, built from the raw resource, status and held flag.
                        _masterCfgChanged.WeakEvent.Raise(CreateMasterShipEventArgs(r, s, u, h));
                    }).Result[0];
                }
                catch (Exception ex)
                {
                    // Failures from the blocking .Result call, including AggregateException, are
                    // converted into this library's exception type. The listener added above is
                    // removed again when this happens.
                    _masterCfgChanged.WeakEvent.Unsubscribe(handler);
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
        }

        /// <summary>
        /// Shared by the CFG and RAPID mastership callbacks. The status and heldByMe values are
        /// turned into a RobMastershipInfo through the connection, and the resource is passed
        /// through unchanged.
        /// </summary>
        private MastershipChangedEventArgs CreateMasterShipEventArgs(RobMastershipResource resource, RobMastershipStatus status, uint uid, bool heldByMe)
        {
            return new MastershipChangedEventArgs(resource, RobMastershipInfo.FromStatus(ControllerInternal.Connection, status, heldByMe));
        }
        
        /// <summary>
        /// A count of 0 after removal means no listeners remain, so the shared subscription is
        /// closed with its own Unsubscribe. While any listener is left, the controller registration
        /// stays in place for the others.
        /// </summary>
        internal void UnsubscribeMasterCfgChanged(EventHandler<MastershipChangedEventArgs> handler)
        {
            if (_masterCfgChanged.WeakEvent.Unsubscribe(handler) == 0)
            {
                _masterCfgChanged.Unsubscribe();
            }
        }

        /// <summary>
        /// Same first-listener pattern as the mastership methods. The mode callback is registered
        /// once, and each reported RobControllerOperatingMode is fanned out to all listeners.
        /// </summary>
        internal void SubscribeOperatingModeChanged(object sender, EventHandler<OperatingModeChangeEventArgs> handler)
        {
            if (_operatingModeChanged.WeakEvent.Subscribe(sender, handler, false) == 1)
            {
                try
                {
                    _operatingModeChanged.Cookie = ControllerInternal.Connection.Controller.SubscribeOnModeChange(
                    (RobControllerOperatingMode mode) =>
                    {
                        _operatingModeChanged.WeakEvent.Raise(new OperatingModeChangeEventArgs(mode));
                    }).Result;
                }
                catch (Exception ex)
                {
                    // Removes the listener just added, so the count goes back to 0. A later
                    // subscribe is then again treated as the first one and retries the controller
                    // call.
                    _operatingModeChanged.WeakEvent.Unsubscribe(handler);
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
        }

        internal void UnsubscribeOperatingModeChanged(EventHandler<OperatingModeChangeEventArgs> handler)
        {
            if (_operatingModeChanged.WeakEvent.Unsubscribe(handler) == 0)
            {
                _operatingModeChanged.Unsubscribe();
            }
        }
        
        /// <summary>
        /// Connection state comes from a .NET event on the connection rather than a cookie-based
        /// controller registration. The first listener attaches Connection_ConnectionStateChanged,
        /// and no Cookie is stored.
        /// </summary>
        internal void SubscribeConnectionChanged(object sender, EventHandler<ConnectionChangedEventArgs> handler)
        {
            if (_connectionChanged.WeakEvent.Subscribe(sender, handler, false) == 1)
            {
                try
                {
                    ControllerInternal.Connection.ConnectionStateChanged += Connection_ConnectionStateChanged;
                }
                catch (Exception ex)
                {
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
        }

        /// <summary>
        /// Parallel to SubscribeConnectionChanged but with its own subscription and handler method.
        /// Internal listeners can come and go without detaching the public handler from
        /// ConnectionStateChanged, and the other way round.
        /// </summary>
        internal void SubscribeConnectionChangedInternal(object sender, EventHandler<ConnectionChangedEventArgs> handler)
        {
            if (_connectionChangedInternal.WeakEvent.Subscribe(sender, handler, false) == 1)
            {
                try
                {
                    ControllerInternal.Connection.ConnectionStateChanged += Connection_ConnectionStateChangedInternal;
                }
                catch (Exception ex)
                {
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
        }
        
        /// <summary>
        /// Casts the event's sender to RobControllerConnection and reads IsConnected from it. It
        /// then raises one ConnectionChangedEventArgs carrying that flag.
        /// </summary>
        void Connection_ConnectionStateChanged(object sender, EventArgs e)
        {
            RobControllerConnection connection = sender as RobControllerConnection;
            _connectionChanged.WeakEvent.Raise(new ConnectionChangedEventArgs(connection.IsConnected));
        }

        void Connection_ConnectionStateChangedInternal(object sender, EventArgs e)
        {
            RobControllerConnection connection = sender as RobControllerConnection;
            _connectionChangedInternal.WeakEvent.Raise(new ConnectionChangedEventArgs(connection.IsConnected));
        }

        /// <summary>
        /// Removing through a new EventHandler works because delegates for the same target and
        /// method compare equal. This detaches the handler that SubscribeConnectionChanged attached
        /// from the method group.
        /// </summary>
        internal void UnsubscribeConnectionChanged(EventHandler<ConnectionChangedEventArgs> handler)
        {
            if (_connectionChanged.WeakEvent.Unsubscribe(handler) == 0)
            {
                ControllerInternal.Connection.ConnectionStateChanged -= new EventHandler(Connection_ConnectionStateChanged);
            }
        }

        internal void UnsubscribeConnectionChangedInternal(EventHandler<ConnectionChangedEventArgs> handler)
        {
            if (_connectionChangedInternal.WeakEvent.Unsubscribe(handler) == 0)
            {
                ControllerInternal.Connection.ConnectionStateChanged -= new EventHandler(Connection_ConnectionStateChangedInternal);
            }
        }

        /// <summary>
        /// Registers the state-change callback for the first listener. Each RobControllerState the
        /// controller reports becomes one StateChangedEventArgs.
        /// </summary>
        internal void SubscribeStateChanged(object sender, EventHandler<StateChangedEventArgs> handler)
        {
            if (_stateChanged.WeakEvent.Subscribe(sender, handler, false) == 1)
            {
                try
                {
                    // SubscribeOnStateChange returns a task. Reading .Result blocks the caller
                    // until the registration completes and the cookie is available.
                    _stateChanged.Cookie = ControllerInternal.Connection.Controller.SubscribeOnStateChange(
                    (RobControllerState state) =>
                    {
                        _stateChanged.WeakEvent.Raise(new StateChangedEventArgs(state));
                    }).Result;
                }
                catch (Exception ex)
                {
                    _stateChanged.WeakEvent.Unsubscribe(handler);
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
        }

        internal void UnsubscribeStateChanged(EventHandler<StateChangedEventArgs> handler)
        {
            if (_stateChanged.WeakEvent.Unsubscribe(handler) == 0)
            {
                _stateChanged.Unsubscribe();
            }
        }

        internal void SubscribeBackupEvents(object sender, EventHandler<BackupEventArgs> handler)
        {
            if (_backupEvent.WeakEvent.Subscribe(sender, handler, false) == 1)
            {
                try
                {
                    _backupEvent.Cookie = ControllerInternal.Connection.BackupRestore.SubscribeOnBackupEvents(
                    (RobBackupEvent be, uint seq) =>
                    {
                        // Only RobBackupEvent.BackupFinished maps to true; any other backup event
                        // is raised as false. The sequence number is passed on unchanged.
                        _backupEvent.WeakEvent.Raise(new BackupEventArgs(be == RobBackupEvent.BackupFinished, seq));
                    }).Result;
                }
                catch (Exception ex)
                {
                    _backupEvent.WeakEvent.Unsubscribe(handler);
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
        }

        internal void UnsubscribeBackupEvents(EventHandler<BackupEventArgs> handler)
        {
            if (_backupEvent.WeakEvent.Unsubscribe(handler) == 0)
            {
                _backupEvent.Unsubscribe();
            }
        }
        
        internal void SubscribeAutoConditionChanged(object sender, EventHandler<AutoConditionsChangedEventArgs> handler)
        {
            if (_autoConditionChanged.WeakEvent.Subscribe(sender, handler, false) == 1)
            {
                try
                {
                    _autoConditionChanged.Cookie = ControllerInternal.Connection.Controller.SubscribeOnAutoConditionEvent(
                    (bool b, RobAutoCondition[] cds) =>
                    {
                        // Uses a fresh factory for each notification, so conditions from an
                        // earlier event never carry into this one. Every RobAutoCondition in the
                        // array is added, then the factory's list is raised.
                        var conditionFactory = new ControllerAutoConditionFactory();
                        foreach (var condition in cds)
                        {
                            conditionFactory.AddCondition(condition);
                        }
                        _autoConditionChanged.WeakEvent.Raise(
                            new AutoConditionsChangedEventArgs(
                                conditionFactory.ToList()));
                    }).Result;
                }
                catch (Exception ex)
                {
                    _autoConditionChanged.WeakEvent.Unsubscribe(handler);
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
        }
        
        internal void UnsubscribeAutoconditionChanged(EventHandler<AutoConditionsChangedEventArgs> handler)
        {
            if (_autoConditionChanged.WeakEvent.Unsubscribe(handler) == 0)
            {
                _autoConditionChanged.Unsubscribe();
            }
        }
        
        /// <summary>
        /// Mirror of SubscribeMasterCfgChanged for the RAPID resource. Both share
        /// CreateMasterShipEventArgs but hold separate cookies and listener counts.
        /// </summary>
        internal void SubscribeMasterRapidChanged(object sender, EventHandler<MastershipChangedEventArgs> handler)
        {
            if (_masterRapidChanged.WeakEvent.Subscribe(sender, handler, false) == 1)
            {
                try
                {
                    _masterRapidChanged.Cookie = ControllerInternal.Connection.Mastership.Subscribe(new RobMastershipResource[] { RobMastershipResource.RAPID },
                        (RobMastershipResource r, RobMastershipStatus s, uint u, bool h) =>
                        {
                            _masterRapidChanged.WeakEvent.Raise(CreateMasterShipEventArgs(r, s, u, h));
                        }).Result[0];
                }
                catch (Exception ex)
                {
                    _masterRapidChanged.WeakEvent.Unsubscribe(handler);
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
        }
        
        internal void UnsubscribeMasterRapidChanged(EventHandler<MastershipChangedEventArgs> handler)
        {
            if (_masterRapidChanged.WeakEvent.Unsubscribe(handler) == 0)
            {
                _masterRapidChanged.Unsubscribe();
            }
        }

        internal void SubscribeEventLogMessageWritten(object sender, string commonLogUrl, EventHandler<MessageWrittenEventArgs> handler)
        {
            if (_messageWritten.WeakEvent.Subscribe(sender, handler, false) == 1)
            {
                try
                {
                    _messageWritten.Cookie = ControllerInternal.Connection.EventLog.Subscribe(
                    (uint entry) =>
                    {
                            var messageWritten = new MessageWrittenEventArgs();
                            // The entry number arrives as a uint and is cast to int under C#'s
                            // default unchecked conversion, so values above int.MaxValue wrap. For
                            // example, 4294967295 becomes -1 and 2147483648 becomes -2147483648.
                            // Only the number is set; the second argument is null.
                            messageWritten.SetMessage((int)entry, null);
                            _messageWritten.WeakEvent.Raise(messageWritten);
                    }).Result;
                }
                catch (Exception ex)
                {
                    _messageWritten.WeakEvent.Unsubscribe(handler);
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
        }
        
        internal void UnsubscribeEventLogMessageWritten(EventHandler<MessageWrittenEventArgs> handler)
        {
            if (_messageWritten.WeakEvent.Unsubscribe(handler) == 0)
            {
                _messageWritten.Unsubscribe();
            }
        }

        internal void SubscribeExecutionStatusChanged(object sender, EventHandler<ExecutionStatusChangedEventArgs> handler)
        {
            if (_executionStatusChanged.WeakEvent.Subscribe(sender, handler, false) == 1)
            {
                try
                {
                    _executionStatusChanged.Cookie = ControllerInternal.Connection.Rapid.SubscribeOnControllerExecutionState(
                    (RobControllerConnection c, ArgusExecutionState s) =>
                    {
                        // Each reported state, imported under the ArgusExecutionState alias for
                        // RobControllerExecutionState, is wrapped in one
                        // ExecutionStatusChangedEventArgs.
                        _executionStatusChanged.WeakEvent.Raise(new ExecutionStatusChangedEventArgs(s));
                    }).Result;
                }
                catch (Exception ex)
                {
                    _executionStatusChanged.WeakEvent.Unsubscribe(handler);
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
        }
        
        internal void UnsubscribeExecutionStatusChanged(EventHandler<ExecutionStatusChangedEventArgs> handler)
        {
            if (_executionStatusChanged.WeakEvent.Unsubscribe(handler) == 0)
            {
                _executionStatusChanged.Unsubscribe();
            }
        }
	
        internal void SubscribeExecutionChanged(object sender, EventHandler<ExecutionChangedEventArgs> handler)
        {
            if (_executionChanged.WeakEvent.Subscribe(sender, handler, false) == 1)
            {
                try
                {
                    _executionChanged.Cookie = ControllerInternal.Connection.Rapid.SubscribeOnExecutionEvents(
                        (RobExecutionEventData ed) =>
                        {
                            // The whole RobExecutionEventData is passed as is to the args
                            // constructor, once per controller notification.
                            _executionChanged.WeakEvent.Raise(new ExecutionChangedEventArgs(ed));
                        }).Result;
                }
                catch (Exception ex)
                {
                    _executionChanged.WeakEvent.Unsubscribe(handler);
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
        }
        
        internal void UnsubscribeExecutionChanged(EventHandler<ExecutionChangedEventArgs> handler)
        {
            if (_executionChanged.WeakEvent.Unsubscribe(handler) == 0)
            {
                _executionChanged.Unsubscribe();
            }
        }
        
        internal void SubscribeTaskEnabledChanged(object sender, EventHandler<TaskEnabledChangedEventArgs> handler)
        {
            if (_taskEnabledChanged.WeakEvent.Subscribe(sender, handler, false) == 1)
            {
                try
                {
                    _taskEnabledChanged.Cookie = ControllerInternal.Connection.Rapid.SubscribeOnTaskPanelState(
                        (RobControllerConnection cIgnore) =>
                        {
                            // The notification carries no task data, so the full task panel is
                            // read again with a blocking .Result inside the callback. One event is
                            // raised per item, so a panel of 3 tasks yields 3
                            // TaskEnabledChangedEventArgs for every notification. A failure in
                            // this read happens on the callback path, outside this method's try
                            // block.
                            RobTaskPanelItem[] items = ControllerInternal.Connection.Rapid.GetTaskPanel().Result;
                            foreach (RobTaskPanelItem item in items)
                            {
                                _taskEnabledChanged.WeakEvent.Raise(new TaskEnabledChangedEventArgs(item));
                            }
                        }).Result;
                }
                catch (Exception ex)
                {
                    _taskEnabledChanged.WeakEvent.Unsubscribe(handler);
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
        }

        internal void UnsubscribeTaskEnabledChanged(EventHandler<TaskEnabledChangedEventArgs> handler)
        {
            if (_taskEnabledChanged.WeakEvent.Unsubscribe(handler) == 0)
            {
                _taskEnabledChanged.Unsubscribe();
            }
        }

        /// <summary>
        /// taskName takes effect only when the first listener registers. Later listeners join that
        /// registration whatever taskName they pass, because only the call that brings the count to
        /// 1 reaches the controller.
        /// </summary>
        internal void SubscribeProgramPointerChanged(object sender, string taskName, EventHandler<ProgramPositionEventArgs> handler)
        {
            if (_programPointerChanged.WeakEvent.Subscribe(sender, handler, false) == 1)
            {
                try
                {
                    _programPointerChanged.Cookie = ControllerInternal.Connection.Rapid.SubscribeOnPCPChange(taskName,
                        (RobPCP pp) =>
                        {
                            // A null position is dropped rather than raised, so listeners only
                            // ever see a ProgramPositionEventArgs built from an actual RobPCP.
                            if (pp != null)
                            {
                                _programPointerChanged.WeakEvent.Raise(new ProgramPositionEventArgs(pp));
                            }
                        }
                    ).Result;
                }
                catch (Exception ex)
                {
                    _programPointerChanged.WeakEvent.Unsubscribe(handler);
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
        }
        
        internal void UnsubscribeProgramPointerChanged(EventHandler<ProgramPositionEventArgs> handler)
        {
            if (_programPointerChanged.WeakEvent.Unsubscribe(handler) == 0)
            {
                _programPointerChanged.Unsubscribe();
            }
        }
        
        /// <summary>
        /// Same shape as SubscribeProgramPointerChanged, but uses the motion-pointer subscription
        /// and its own cookie. Both pointers can therefore be watched at the same time.
        /// </summary>
        internal void SubscribeMotionPointerChanged(object sender, string taskName, EventHandler<ProgramPositionEventArgs> handler)
        {
            if (_motionPointerChanged.WeakEvent.Subscribe(sender, handler, false) == 1)
            {
                try
                {
                    _motionPointerChanged.Cookie = ControllerInternal.Connection.Rapid.SubscribeOnMotionPointerChange(taskName,
                        (RobPCP pp) =>
                        {
                            if (pp != null)
                            {
                                _motionPointerChanged.WeakEvent.Raise(new ProgramPositionEventArgs(pp));
                            }
                        }
                    ).Result;
                }
                catch (Exception ex)
                {
                    _motionPointerChanged.WeakEvent.Unsubscribe(handler);
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
        }
        
        internal void UnsubscribeMotionPointerChanged(EventHandler<ProgramPositionEventArgs> handler)
        {
            if (_motionPointerChanged.WeakEvent.Unsubscribe(handler) == 0)
            {
                _motionPointerChanged.Unsubscribe();
            }
        }

        /// <summary>
        /// Looks up or creates the per-URL subscription before adding the listener. Two listeners
        /// for the same URL then share one controller registration and one cookie.
        /// </summary>
        internal void SubscribeDataValueChanged(object sender, string dataUrl, EventHandler<DataValueChangedEventArgs> handler, EventPriority priority)
        {
            Subscription<DataValueChangedEventArgs> subscription;
            
            if (!_dataValueChangedSubscriptions.TryGetValue(dataUrl, out subscription))
            {
                subscription = new Subscription<DataValueChangedEventArgs>(ControllerInternal.Connection);
                subscription.Tag = dataUrl;
                // The entry is stored before the controller call. If that call throws, the
                // listener is removed but the entry stays in the map without a cookie. The next
                // subscribe for this URL reuses that entry as its first listener.
                _dataValueChangedSubscriptions.Add(dataUrl, subscription);
            }
            
            if (subscription.WeakEvent.Subscribe(sender, handler, true) == 1)
            {
                try
                {
                    // EventPriority.High maps to true and every other priority to false. Only the
                    // first listener's priority reaches the controller.
                    subscription.Cookie = ControllerInternal.Connection.Rapid.SubscribeOnPersistentVariable(dataUrl, priority == EventPriority.High,
                        () =>
                        {
                            // The lambda captures this URL's own subscription local, so each URL's
                            // callback raises only to its own listeners. The args are constructed
                            // empty, with no data value in them.
                            subscription.WeakEvent.Raise(new DataValueChangedEventArgs());
                        }).Result;
                }
                catch (Exception ex)
                {
                    subscription.WeakEvent.Unsubscribe(handler);
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
        }
        
        /// <summary>
        /// A URL with no entry is ignored. When the last listener goes, the subscription is closed
        /// and the map entry removed, so a later subscribe for that URL starts fresh with a new
        /// Subscription object.
        /// </summary>
        internal void UnsubscribeDataValueChanged(string dataUrl, EventHandler<DataValueChangedEventArgs> handler)
        {
            Subscription<DataValueChangedEventArgs> subscription;
            if (_dataValueChangedSubscriptions.TryGetValue(dataUrl, out subscription))
            {
                if (subscription.WeakEvent.Unsubscribe(handler) == 0)
                {
                    subscription.Unsubscribe();
                    _dataValueChangedSubscriptions.Remove(dataUrl);
                }
            }
        }

        internal void SubscribeUIInstructionEvent(object sender, EventHandler<UIInstructionChangedInternalEventArgs> handler)
        {
            if (_uiInstructionChanged.WeakEvent.Subscribe(sender, handler, false) == 1)
            {
                try
                {
                    _uiInstructionChanged.Cookie = ControllerInternal.Connection.Rapid.SubscribeOnUIInstruction(
                        (RobUIInstructionEvent uiEvent) =>
                        {
                            // Each RobUIInstructionEvent is wrapped in the internal args type and
                            // raised to all listeners of the single shared subscription.
                            _uiInstructionChanged.WeakEvent.Raise(new UIInstructionChangedInternalEventArgs(uiEvent));
                        }).Result;
                }
                catch (Exception ex)
                {
                    _uiInstructionChanged.WeakEvent.Unsubscribe(handler);
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
        }
        
        internal void UnsubscribeUIInstructionEvent(EventHandler<UIInstructionChangedInternalEventArgs> handler)
        {
            if (_uiInstructionChanged.WeakEvent.Unsubscribe(handler) == 0)
            {
                _uiInstructionChanged.Unsubscribe();
            }
        }

        internal void SubscribeMechUnitModeChanged(object sender, EventHandler<MechUnitModeChangedEventArgs> handler)
        {
            if (_mechUnitModeChanged.WeakEvent.Subscribe(sender, handler, false) == 1)
            {
                try
                {
                    _mechUnitModeChanged.Cookie = ControllerInternal.Connection.Motion.SubscribeOnMechUnitsModeChanged(
                        () =>
                        {
                            // The controller callback has no parameters, so
                            // MechUnitModeChangedEventArgs is built with no arguments for every
                            // notification.
                            _mechUnitModeChanged.WeakEvent.Raise(new MechUnitModeChangedEventArgs());
                        }).Result;
                }
                catch (Exception ex)
                {
                    _mechUnitModeChanged.WeakEvent.Unsubscribe(handler);
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
        }
        
        internal void UnsubscribeMechUnitModeChanged(EventHandler<MechUnitModeChangedEventArgs> handler)
        {
            if (_mechUnitModeChanged.WeakEvent.Unsubscribe(handler) == 0)
            {
                _mechUnitModeChanged.Unsubscribe();
            }
        }
        
        /// <summary>
        /// busName, unitName and prio take effect only for the first listener, as in the other
        /// single-subscription methods. The callback closes over those first values.
        /// </summary>
        internal void SubscribeIOUnitBit(object sender, string busName, string unitName, EventPriority prio, EventHandler<UnitSignalChangedEventArgs> handler)
        {
            if (_ioUnitBitChanged.WeakEvent.Subscribe(sender, handler, false) == 1)
            {
                try
                {
                    _ioUnitBitChanged.Cookie = ControllerInternal.Connection.IO.SubscribeOnIOUnitStateAndBitValues(
                        busName,
                        unitName,
                        prio == EventPriority.High,
                        (RobIOUnitProperties properties) =>
                        {
                            // The notification supplies only unit properties, so each event
                            // triggers two further blocking reads, inputs first and then outputs.
                            // Any failure there is converted by ExceptionManager but thrown on the
                            // callback path, outside this method's try block.
                            List<IOUnitData> inputData = ReadInputData(busName, unitName);
                            List<IOUnitData> outputData = ReadOutputData(busName, unitName);
                            _ioUnitBitChanged.WeakEvent.Raise(new UnitSignalChangedEventArgs(properties, inputData, outputData));
                        }).Result;
                }
                catch (Exception ex)
                {
                    _ioUnitBitChanged.WeakEvent.Unsubscribe(handler);
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
        }

        internal void UnsubscribeIOUnitBit(EventHandler<UnitSignalChangedEventArgs> handler)
        {
            if (_ioUnitBitChanged.WeakEvent.Unsubscribe(handler) == 0)
            {
                _ioUnitBitChanged.Unsubscribe();
            }
        }
        
        internal void SubscribeIOUnitState(object sender, string busName, string unitName, EventPriority prio, EventHandler<UnitStateChangedEventArgs> handler)
        {
            if (_ioUnitStateChanged.WeakEvent.Subscribe(sender, handler, false) == 1)
            {
                try
                {
                    // Unlike SubscribeIOUnitBit, no extra reads happen here; only the unit
                    // properties from the controller are forwarded.
                    _ioUnitStateChanged.Cookie = ControllerInternal.Connection.IO.SubscribeOnIOUnitState(busName, unitName, prio == EventPriority.High,
                        (RobIOUnitProperties properties) =>
                        {
                            _ioUnitStateChanged.WeakEvent.Raise(new UnitStateChangedEventArgs(properties));
                        }).Result;
                }
                catch (Exception ex)
                {
                    _ioUnitStateChanged.WeakEvent.Unsubscribe(handler);
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
        }

        internal void UnubscribeIOUnitState(EventHandler<UnitStateChangedEventArgs> handler)
        {
            if (_ioUnitStateChanged.WeakEvent.Unsubscribe(handler) == 0)
            {
                _ioUnitStateChanged.Unsubscribe();
            }
        }

        /// <summary>
        /// Blocks on the controller read and feeds each RobIOUnitData to a new IOUnitDataFactory,
        /// then returns the factory's ToList. Any failure, including the AggregateException from
        /// .Result, is rethrown through ExceptionManager. SubscribeIOUnitBit calls this helper on
        /// every notification.
        /// </summary>
        public List<IOUnitData> ReadOutputData(string busName, string unitName)
        {
            try
            {
                RobIOUnitData[] robclass = ControllerInternal.Connection.IO.ReadOutputData(busName, unitName).Result;
                IOUnitDataFactory factory = new IOUnitDataFactory();
                foreach (RobIOUnitData data in robclass)
                {
                    factory.Create(data);
                }
                return factory.ToList();
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }

        /// <summary>
        /// Same as ReadOutputData but reads the unit's inputs. SubscribeIOUnitBit calls this one
        /// before the output read.
        /// </summary>
        public List<IOUnitData> ReadInputData(string busName, string unitName)
        {
            try
            {
                RobIOUnitData[] robclass = ControllerInternal.Connection.IO.ReadInputData(busName, unitName).Result;
                IOUnitDataFactory factory = new IOUnitDataFactory();
                foreach (RobIOUnitData data in robclass)
                {
                    factory.Create(data);
                }
                return factory.ToList();
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }

        /// <summary>
        /// Keyed by signal name in the same way that SubscribeDataValueChanged is keyed by URL: one
        /// Subscription and cookie per signal, shared by all of its listeners.
        /// </summary>
        internal void SubscribeIOSignal(object sender, string signalName, EventPriority prio, EventHandler<SignalChangedEventArgs> handler)
        {
            Subscription<SignalChangedEventArgs> subscription;

            if (!_ioSignalChangedSubscriptions.TryGetValue(signalName, out subscription))
            {
                subscription = new Subscription<SignalChangedEventArgs>(ControllerInternal.Connection);
                subscription.Tag = signalName;
                _ioSignalChangedSubscriptions.Add(signalName, subscription);
            }

            // If the controller call below throws, the dictionary keeps an entry with no cookie,
            // and the listener is removed again.
            if (subscription.WeakEvent.Subscribe(sender, handler, true) == 1)
            {
                try
                {
                    subscription.Cookie = ControllerInternal.Connection.IO.SubscribeOnIOSignal(signalName, prio == EventPriority.High,
                        (string name, RobIOSignalValue val, RobIOSignalLogicalState state) =>
                        {
                            // Forwards the name, value and logical state that the controller
                            // reported, so listeners get the values carried by the notification
                            // rather than a fresh read.
                            subscription.WeakEvent.Raise(new SignalChangedEventArgs(name, val, state));
                        }).Result;
                }
                catch (Exception ex)
                {
                    subscription.WeakEvent.Unsubscribe(handler);
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
        }

        /// <summary>
        /// Mirrors UnsubscribeDataValueChanged: an unknown name does nothing, and the last listener
        /// to leave closes the subscription and drops its entry.
        /// </summary>
        internal void UnsubscribeIOSignal(string signalName, EventHandler<SignalChangedEventArgs> handler)
        {
            Subscription<SignalChangedEventArgs> subscription;

            if (_ioSignalChangedSubscriptions.TryGetValue(signalName, out subscription))
            {
                if (subscription.WeakEvent.Unsubscribe(handler) == 0)
                {
                    subscription.Unsubscribe();
                    _ioSignalChangedSubscriptions.Remove(signalName);
                }
            }
        }

	    internal void SubscribeExecutionCycleChanged(object sender, string signalName, EventPriority prio, EventHandler<EventArgs> handler) 
	    {
            // Registers the execution-cycle callback for the first listener. Each notification
            // raises a plain EventArgs, so the cycle number never reaches listeners.
            if (_executionCycleChanged.WeakEvent.Subscribe(sender, handler, false) == 1)
            {
                try
                {
                    _executionCycleChanged.Cookie = ControllerInternal.Connection.Rapid.SubscribeOnControllerExecutionCycle(
                        (int cycle) =>
                        {
                            _executionCycleChanged.WeakEvent.Raise(new EventArgs());
                        }).Result;
                }
                catch (Exception ex)
                {
                    _executionCycleChanged.WeakEvent.Unsubscribe(handler);
                    throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
                }
            }
	    }

	    internal void UnsubscribeExecutionCycleChanged(EventHandler<EventArgs> handler) 
	    {
            if (_executionCycleChanged.WeakEvent.Unsubscribe(handler) == 0)
            {
                _executionCycleChanged.Unsubscribe();
            }
	    }

        /// <summary>
        /// Moving the keyed subscriptions into _subscriptions first lets one loop release
        /// everything. Clearing the maps means later Unsubscribe calls for a URL or signal find no
        /// entry and do nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            _subscriptions.AddRange(_ioSignalChangedSubscriptions.Values);
            _ioSignalChangedSubscriptions.Clear();

            _subscriptions.AddRange(_dataValueChangedSubscriptions.Values);
            _dataValueChangedSubscriptions.Clear();

            foreach (SubscriptionBase sb in _subscriptions)
            {
                // Every subscription, fixed or keyed, is closed here, however many listeners it
                // still has.
                sb.Unsubscribe();
            }
            _subscriptions.Clear();

            // The flag is set before base.Dispose, so a repeat call stops at the guard above even
            // if the base call throws.
            _disposed = true;
            base.Dispose(disposing);
        }
    }
}
