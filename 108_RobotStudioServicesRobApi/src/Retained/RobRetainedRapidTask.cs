/*
 * Retains the state of one RAPID task: its program name, execution state, program and motion
 * pointers, and task properties. The constructor blocks on each initial read and subscribes to
 * execution state changes. It also subscribes to pointer and task changes unless the connection is
 * low bandwidth. Each callback stores the new value and then raises the matching event. Dispose
 * starts an unsubscribe in the background and drops most event handlers.
 */
using System;
using System.Collections.Generic;

namespace RobotStudio.Services.RobApi.Retained {
    public sealed class RobRetainedRapidTask : IDisposable {
        private RobControllerConnection _conn;
        private List<uint> _subscriptions = new List<uint>();

        internal RobRetainedRapidTask(RobControllerConnection conn, string taskName) {
            _conn = conn;
            Name = taskName;
            using (conn.BlockRestart()) {
                // Each .Result blocks the constructing thread until its read finishes. A failure
                // surfaces to the caller as an AggregateException.
                ExecutionState = conn.Rapid.GetTaskExecutionState(taskName).Result;
                ProgramName = conn.Rapid.GetProgramName(taskName).Result;
                TaskProperties = conn.Rapid.GetTaskProperties(taskName).Result;
                _subscriptions.Add(conn.Rapid.SubscribeOnTaskExecutionStateChange(taskName, ExecutionStateChangeCallback).Result);
                // On a low-bandwidth connection, PCP and MotionPointer keep their default values
                // until UpdatePointers is called, and TaskChanged is never raised.
                if (!conn.LowBandwidthConnection) {
                    _subscriptions.Add(_conn.Rapid.SubscribeOnPCPChange(taskName, PCPChangeCallback).Result);
                    _subscriptions.Add(_conn.Rapid.SubscribeOnMotionPointerChange(taskName, MotionPointerChangeCallback).Result);
                    _subscriptions.Add(_conn.Rapid.SubscribeOnTaskChange(taskName, TaskChangeCallback).Result);
                }
            }
        }

        public event EventHandler PCPChanged;
        public event EventHandler MotionPointerChanged;
        public event EventHandler ExecutionStateChanged;
        public event Action<RobRetainedRapidTask, RobRapidChangeData> TaskChanged;

        public void Dispose() {
            TryUnsubscribe();
            ExecutionStateChanged = null;
            MotionPointerChanged = null;
            PCPChanged = null;
        }

        /// <summary>
        /// This is async void with an empty catch, so a failed unsubscribe is ignored and Dispose
        /// returns right away.
        /// </summary>
        private async void TryUnsubscribe() {
            try {
                await _conn.TryUnsubscribe(_subscriptions);
            } catch { }
        }

        /// <summary>
        /// Reads the program pointer and then the motion pointer on demand. Both go through the
        /// same callbacks as pushed updates, so PCPChanged and MotionPointerChanged fire just as
        /// they would for a notification.
        /// </summary>
        public async System.Threading.Tasks.Task UpdatePointers() {
            PCPChangeCallback(await _conn.Rapid.GetProgramPointerPosition(Name));
            MotionPointerChangeCallback(await _conn.Rapid.GetMotionPointer(Name));
        }

        private void ExecutionStateChangeCallback(string task, RobExecutionState state) {
            ExecutionState = state;
            if (ExecutionStateChanged != null) {
                ExecutionStateChanged(this, EventArgs.Empty);
            }
        }

        private void PCPChangeCallback(RobPCP pcp) {
            PCP = pcp;
            if (PCPChanged != null) {
                PCPChanged(this, EventArgs.Empty);
            }
        }

        private void MotionPointerChangeCallback(RobPCP pcp) {
            MotionPointer = pcp;
            if (MotionPointerChanged != null) {
                MotionPointerChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// For a program-name change, the name is re-read, and if it has not changed the event is
        /// suppressed. If the read fails, ProgramName keeps its old value and TaskChanged still
        /// fires; a RobApiException is ignored, while other exceptions are reported first. Every
        /// other change type is forwarded unchanged.
        /// </summary>
        private async void TaskChangeCallback(RobRapidChangeData data) {
            if (data.ChangeType == RobRapidChangeType.ProgramName) {
                try {
                    string programName = await _conn.Rapid.GetProgramName(data.TaskName);
                    if (this.ProgramName != programName) {
                        this.ProgramName = programName;
                    } else {
                        return;
                    }
                } catch (RobApiException) {
                } catch (Exception ex) {
                    RobHostServices.OnInternalException(ex);
                }
            }

            try {
                if (TaskChanged != null) {
                    TaskChanged(this, data);
                }
            } catch (Exception ex) {
                RobHostServices.OnInternalException(ex);
            }
        }

        public string Name { get; private set; }
        public string ProgramName { get; private set; }
        public RobExecutionState ExecutionState { get; private set; }
        public RobPCP PCP { get; private set; }
        public RobPCP MotionPointer { get; private set; }
        public RobTaskProperties TaskProperties { get; private set; }
    }
}
