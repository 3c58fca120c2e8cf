/*
 * Combines the paint cycle state and the RAPID execution state into one robot state. The first
 * handler subscribes to both sources. Each source callback stores its value and clears its skip
 * flag, and UpdateState derives and raises the combined state only after both have arrived.
 * Without subscribers, reading State pushes both current values through the same callbacks
 * synchronously.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using DRAVEVIO.Robotics.RobApi2.Paint.Rapid;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    /// <summary>
    /// A class representing the robotstate resource.
    /// </summary>
    public class Robotstate
    {
        /// <summary>
        /// Used at call time to reach Paint.CycleState and Rapid, the two sources combined here.
        /// </summary>
        RobApi2Connection _connection = null;
        CyclestateState _cyclestateState;
        DRAVEVIO.Robotics.RobApi2.Paint.Rapid.ExecutionState _executionState;
        RobotstateState _robotstateState;
        /// <summary>
        /// Both flags start true and each is cleared only by its own callback, so UpdateState
        /// derives nothing until the cycle state and the execution state have each been received at
        /// least once.
        /// </summary>
        bool _skipCycleStateChanged = true;
        bool _skipExecutionStateChanged = true;

        internal Robotstate(RwsTransport transport, RobApi2Connection connection)
        {
            _connection = connection;
        }

		/// <summary>
		/// An event raised when the robot state has changed
		/// </summary>
		private event EventHandler<RobotStateChangedEventArgs> _robotStateChanged;

        /// <summary>
        /// Returns the robot state
        /// </summary>
        /// <returns><see cref="RobotstateState">RobotState</see></returns>
        public RobotstateState State
        {
            get
            {
                // With subscribers, the subscriptions keep the cached value current, so no request
                // is made.
                if (IsSubscribed())
                {
                    return _robotstateState;
                }
                else
                {
                    // Without subscribers, the current values are read and fed through the same
                    // callbacks; their UpdateState finds no handler, so nothing is raised and only
                    // the field is refreshed.
                    CycleStateChanged(this, new CycleStateChangedEventArgs(_connection.Paint.CycleState.State));
                    ExecutionStateChanged(this, new DRAVEVIO.Robotics.RobApi2.Paint.Rapid.ExecutionStateEventArgs(_connection.Rapid.ExecutionState));
                    return _robotstateState;
                }
            }
        }

        /// <summary>
        /// Add a compare method as a changed eventhandler
        /// </summary>
        /// <param name="changed"></param>
        /// <param name="token">Optional <see cref="CancellationToken">CancellationToken</see>.</param>
        public async Task AddHandlerToChangedEvent(EventHandler<RobotStateChangedEventArgs> changed, CancellationToken token = default(CancellationToken))
        {
            if (!IsSubscribed())
            {
                // For the first handler, both sources are subscribed; the handler is attached only
                // after both awaits finish, so events raised while subscribing do not reach it.
                await _connection.Paint.CycleState.AddHandlerToChangedEvent(CycleStateChanged, default(CancellationToken));
                await _connection.Rapid.AddHandlerToChangedEvent(ExecutionStateChanged, default(CancellationToken));
            }
            else
            {
                // Later handlers get the cached state once, before being attached, so they are not
                // called twice.
                changed(this, new RobotStateChangedEventArgs(_robotstateState));
            }

            _robotStateChanged += changed;
        }

        /// <summary>
        /// Remove a compare method as a changed eventhandler
        /// </summary>
        /// <param name="changed"></param>
        /// <param name="token">Optional <see cref="CancellationToken">CancellationToken</see>.</param>
        public async Task RemoveHandlerToChangedEvent(EventHandler<RobotStateChangedEventArgs> changed, CancellationToken token = default(CancellationToken))
        {
            _robotStateChanged -= changed;

            // The handler is removed before this check, so both sources are unsubscribed as soon
            // as the last handler is gone.
            if (!IsSubscribed())
            {
                await _connection.Paint.CycleState.RemoveHandlerToChangedEvent(CycleStateChanged, default(CancellationToken));
                await _connection.Rapid.RemoveHandlerToChangedEvent(ExecutionStateChanged, default(CancellationToken));
            }
        }

        void CycleStateChanged(object sender, CycleStateChangedEventArgs e)
        {
            _cyclestateState = e.State;
            _skipCycleStateChanged = false;
            UpdateState();
        }

        void ExecutionStateChanged(object sender, DRAVEVIO.Robotics.RobApi2.Paint.Rapid.ExecutionStateEventArgs e)
        {
            _executionState = e.State;
            _skipExecutionStateChanged = false;
            UpdateState();
        }

        void FireChangedEvent()
        {
            if (_robotStateChanged != null)
            {
                _robotStateChanged(this, new RobotStateChangedEventArgs(_robotstateState));
            }
        }

        bool IsSubscribed()
        {
            return (_robotStateChanged != null) && ((_robotStateChanged.GetInvocationList().Count()) > 0);
        }

        void UpdateState()
        {
            // Example: if only the cycle state has arrived, the execution flag is still true, so
            // the method returns and no event fires.
            if (_skipExecutionStateChanged || _skipCycleStateChanged) { return; }

            // Inhibited overrides the execution state, so the robot is Disabled whatever RAPID is
            // doing.
            if (_cyclestateState == CyclestateState.Inhibited)
            {
                _robotstateState = RobotstateState.Disabled;
            }
            else
            {
                // Any execution state not listed here leaves the previous robot state unchanged,
                // yet the event below still fires.
                switch (_executionState)
                {
                    case DRAVEVIO.Robotics.RobApi2.Paint.Rapid.ExecutionState.Unkown:
                        _robotstateState = RobotstateState.Unknown;
                        break;
                    case DRAVEVIO.Robotics.RobApi2.Paint.Rapid.ExecutionState.Stopped:
                        {
                            // When stopped, the cycle state decides: Idle gives Stopped, Unknown
                            // gives Unknown, and any other cycle state gives StoppedInJob.
                            if (_cyclestateState == CyclestateState.Idle)
                            {
                                _robotstateState = RobotstateState.Stopped;
                            }
                            else if (_cyclestateState == CyclestateState.Unknown)
                            {
                                _robotstateState = RobotstateState.Unknown;
                            }
                            else
                            {
                                _robotstateState = RobotstateState.StoppedInJob;
                            }
                            break;
                        }
                    case DRAVEVIO.Robotics.RobApi2.Paint.Rapid.ExecutionState.Running:
                        {
                            // Example: cycle Idle with execution Running gives ExecutingIdle; any
                            // other non-inhibited cycle state gives ExecutingJob.
                            if (_cyclestateState == CyclestateState.Idle)
                            {
                                _robotstateState = RobotstateState.ExecutingIdle;
                            }
                            else
                            {
                                _robotstateState = RobotstateState.ExecutingJob;
                            }
                            break;
                        }
                }
            }

            // Fires on every derivation, even when the result equals the previous state.
            FireChangedEvent();
        }
    }
}
