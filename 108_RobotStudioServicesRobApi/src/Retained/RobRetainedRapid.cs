/*
 * Mirrors the RAPID execution state of one controller connection: its tasks, the controller
 * execution state, the execution cycle and the task panel. The constructor sets default values and
 * starts InitializeAsync. That method reads the current values, builds one retained task per RAPID
 * task and subscribes to change notifications. The callbacks then update the properties and raise
 * events. A system failure or an error during initialization puts the object back into the default
 * state with no tasks. Dispose clears the event handlers, disposes the tasks, and unsubscribes
 * once initialization has finished.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Retained {
    public sealed class RobRetainedRapid : IDisposable {
        /// <summary>
        /// Callers can await this to know when the initial values and subscriptions are in place.
        /// InitializeAsync catches its own exceptions instead of letting them escape.
        /// </summary>
        public Task InitializeTask { get; private set; }

        private readonly RobControllerConnection _conn;
        private bool _isDisposed;
        /// <summary>
        /// Holds the ids of every subscription made during initialization, so Dispose can release
        /// them as a batch.
        /// </summary>
        private List<uint> _subscriptions = new List<uint>();
        private RobRetainedRapidTaskCollection _tasks = new RobRetainedRapidTaskCollection();

        internal RobRetainedRapid(RobControllerConnection conn) {
            _conn = conn;
            // These defaults match SetFallbackState, so the properties can be read before
            // initialization completes.
            ExecutionCycle = 1;
            ControllerExecutionState = RobControllerExecutionState.Unknown;
            TaskPanel = new ReadOnlyCollection<RobTaskPanelItem>(Array.Empty<RobTaskPanelItem>());
            InitializeTask = InitializeAsync();
        }

        private async Task InitializeAsync() {
            if (_isDisposed) {
                return;
            }

            try {
                using (_conn.BlockRestart()) {
                    // If the controller reports a system failure, the object keeps the fallback
                    // values and makes no subscriptions.
                    if (await _conn.Controller.GetControllerState() == RobControllerState.SystemFailure) {
                        SetFallbackState();
                        return;
                    }

                    var taskInfos = await _conn.Rapid.GetTasks();
                    // Tasks made after a Dispose would never be disposed, nor their subscriptions
                    // released.
                    if (_isDisposed) {
                        return;
                    }
                    foreach (var task in taskInfos) {
                        // Each task constructor blocks on its own reads and subscriptions, so an
                        // error there ends the whole initialization in the catch below.
                        _tasks.Add(new RobRetainedRapidTask(_conn, task.Name));
                    }

                    ControllerExecutionState = await _conn.Rapid.GetControllerExecutionState();
                    var cycle = await _conn.Rapid.GetExecutionCycle();
                    ExecutionCycle = cycle;
                    var taskPanel = await _conn.Rapid.GetTaskPanel();
                    TaskPanel = new ReadOnlyCollection<RobTaskPanelItem>(taskPanel);

                    foreach (var task in _tasks) {
                        // The callback only forwards the task name through
                        // TaskExecutionStateChanged. Each retained task also subscribes separately
                        // for its own ExecutionState.
                        _subscriptions.Add(await _conn.Rapid.SubscribeOnTaskExecutionStateChange(task.Name, TaskExecutionStateChangeCallback));
                    }

                    _subscriptions.Add(await _conn.Rapid.SubscribeOnControllerExecutionState(ExecutionStateChangeCallback));
                    // The cycle subscription is made only when CheckVersion(5, 9) passes.
                    // Otherwise ExecutionCycle keeps the value that was read once above.
                    if (_conn.CheckVersion(5, 9)) {
                        _subscriptions.Add(await _conn.Rapid.SubscribeOnControllerExecutionCycle((int c) => { ExecutionCycle = c; }));
                    }
                    _subscriptions.Add(await _conn.Rapid.SubscribeOnTaskPanelState(TaskPanelStateChangeCallback));
                    _subscriptions.Add(await _conn.Rapid.SubscribeOnChange(RapidChangeCallback));
                }
            } catch (ObjectDisposedException) {
                SetFallbackState();
            } catch (Exception ex) {
                SetFallbackState();

                // Not-connected and timeout results are expected when the controller goes away, so
                // they only reset the state. Every other error is also passed to the host handler.
                if (ex is RobApiException apiException && (apiException.RobHResult == RobHResult.ROB_E_NOTCONNECTED || apiException.RobHResult == RobHResult.ROB_E_TIMEOUT)) {
                } else {
                    RobHostServices.OnInternalException(ex);
                }
            }
        }

        /// <summary>
        /// Uses the same defaults as the constructor and replaces _tasks with an empty collection,
        /// so Tasks then enumerates nothing.
        /// </summary>
        private void SetFallbackState() {
            ExecutionCycle = 1;
            ControllerExecutionState = RobControllerExecutionState.Unknown;
            TaskPanel = new ReadOnlyCollection<RobTaskPanelItem>(Array.Empty<RobTaskPanelItem>());
            _tasks = new RobRetainedRapidTaskCollection();
        }

        public void Dispose() {
            _isDisposed = true;
            // The unsubscribe runs asynchronously after this method returns and waits for the
            // initialization, so the subscriptions it still makes are unsubscribed too.
            TryUnsubscribeAsync(_subscriptions);

            foreach (var task in _tasks) {
                task.Dispose();
            }

            ControllerExecutionStateChanged = null;
            TaskExecutionStateChanged = null;
            RapidChanged = null;
        }

        /// <summary>
        /// This is async void, so failures cannot reach Dispose. They are passed to the host
        /// handler along with a false flag.
        /// </summary>
        private async void TryUnsubscribeAsync(IEnumerable<uint> subscriptions) {
            try {
                await InitializeTask;
                await _conn.TryUnsubscribe(subscriptions);
            } catch (Exception ex) {
                RobHostServices.OnInternalException(ex, false);
            }
        }

        private void ExecutionStateChangeCallback(RobControllerConnection conn, RobControllerExecutionState state) {
            ControllerExecutionState = state;
            if (ControllerExecutionStateChanged != null) {
                ControllerExecutionStateChanged(this, EventArgs.Empty);
            }
        }

        private void RapidChangeCallback(RobControllerConnection conn, RobRapidChangeData data) {
            if (RapidChanged != null) {
                RapidChanged(conn, data);
            }
        }

        public event EventHandler ControllerExecutionStateChanged;
        public event Action<RobControllerConnection, string> TaskExecutionStateChanged;
        public event Action<RobControllerConnection, RobRapidChangeData> RapidChanged;

        /// <summary>
        /// The new state is not forwarded, so listeners receive only the connection and the task
        /// name.
        /// </summary>
        private void TaskExecutionStateChangeCallback(string task, RobExecutionState state) {
            TaskExecutionStateChanged?.Invoke(_conn, task);
        }

        /// <summary>
        /// Re-reads the task panel after each change. A system failure, or any exception from the
        /// reads, leaves an empty panel; the exception is swallowed because this async void method
        /// has no caller to receive it.
        /// </summary>
        private async void TaskPanelStateChangeCallback(RobControllerConnection conn) {
            try {
                if (await _conn.Controller.GetControllerState() != RobControllerState.SystemFailure) {
                    var taskPanel = await conn.Rapid.GetTaskPanel();
                    TaskPanel = new ReadOnlyCollection<RobTaskPanelItem>(taskPanel);
                } else {
                    TaskPanel = new ReadOnlyCollection<RobTaskPanelItem>(Array.Empty<RobTaskPanelItem>());
                }
            } catch {
                TaskPanel = new ReadOnlyCollection<RobTaskPanelItem>(Array.Empty<RobTaskPanelItem>());
            }
        }

        /// <summary>
        /// Returns whichever collection is current. After SetFallbackState this is a new instance,
        /// so a reference taken earlier stays on the old collection.
        /// </summary>
        public RobRetainedRapidTaskCollection Tasks { get { return _tasks; } }
        public RobControllerExecutionState ControllerExecutionState { get; private set; }
        public int ExecutionCycle { get; private set; }
        public ReadOnlyCollection<RobTaskPanelItem> TaskPanel { get; private set; }
    }
}
