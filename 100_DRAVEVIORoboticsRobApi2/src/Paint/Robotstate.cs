/*
 * Derives one combined robot state from the paint cycle state and the RAPID execution state. While
 * at least one handler is attached, it listens to change events from both sources and recomputes
 * on every change. With no handlers attached, reading State pulls both current values and
 * recomputes on demand. No derived value is produced until both sources have reported at least
 * once. The first subscriber triggers the two source subscriptions, later subscribers get the
 * current state at once, and removing the last subscriber drops both source subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using DRAVEVIO.Robotics.RobApi2.Rapid;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    /// <summary>
    /// Class methods  for robotstate
    /// </summary>
    public class Robotstate 
    {
        #region Private Fields


        /// <summary>
        /// Last derived state; it keeps its default value until UpdateState has seen both inputs.
        /// </summary>
        private RobotstateState _robotstateState;

        private CyclestateState _cyclestateState;

        private DRAVEVIO.Robotics.RobApi2.Rapid.ExecutionState _executionState;

        /// <summary>
        /// Backing delegate for the private event; FireChangedEvent and IsSubscribed read it
        /// directly rather than going through the event.
        /// </summary>
        private EventHandler<RobotStateChangedEventArgs> _robotStateChangedHandlers;

        private event EventHandler<RobotStateChangedEventArgs> _robotStateChanged
        {
            // Compare-and-swap loop: read the current delegate, build the combined one, and retry
            // if another thread replaced the field in between, so concurrent adds are not lost.
            add
            {
                EventHandler<RobotStateChangedEventArgs> handler = null;
                EventHandler<RobotStateChangedEventArgs> oldHandler;
                do
                {
                    oldHandler = _robotStateChangedHandlers;
                    handler =
                        (EventHandler<RobotStateChangedEventArgs>)System.Delegate.Combine(oldHandler, value);
                }
                while (Interlocked.CompareExchange(
                    ref _robotStateChangedHandlers, handler, oldHandler) != oldHandler);
            }
            // Same retry loop as add, using Delegate.Remove instead of Combine.
            remove
            {
                EventHandler<RobotStateChangedEventArgs> handler = null;
                EventHandler<RobotStateChangedEventArgs> oldHandler;
                do
                {
                    oldHandler = _robotStateChangedHandlers;
                    handler =
                        (EventHandler<RobotStateChangedEventArgs>)System.Delegate.Remove(oldHandler, value);
                }
                while (Interlocked.CompareExchange(
                    ref _robotStateChangedHandlers, handler, oldHandler) != oldHandler);
            }
        }

        private RobApi2Connection _connection;

        /// <summary>
        /// Both flags start true so UpdateState waits until each source has reported once; they are
        /// only ever cleared, never set back.
        /// </summary>
        bool _skipExecutionStateChanged = true;

        bool _skipCycleStateChanged = true;

        #endregion

        #region Construction

        internal Robotstate(RwsTransport transport, RobApi2Connection connection)
        {
            this._connection = connection;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Robot state
        /// </summary>
        public RobotstateState State
        {
            get
            {
                // Without subscribers the cached inputs are not kept current, so the getter feeds
                // fresh values through the same handlers; this also clears both skip flags so a
                // value is computed before it is returned.
                if (!IsSubscribed())
                {
                    CycleStateChanged(this, new CycleStateChangedEventArgs(_connection.Paint.CycleState.State));
                    ExecutionStateChanged(this, new ExecutionStateEventArgs(this._connection.Rapid.ExecutionState));
                }
                return _robotstateState;
            }
        }

        /// <summary>
        /// Add a handler to the monitering Robotstate state changed Event . It fires updates on the State property.
        /// </summary>
        /// <param name="changed">RobotstateChanged event</param>
        public async Task AddHandlerToChangedEvent(EventHandler<RobotStateChangedEventArgs> changed, CancellationToken token = default(CancellationToken))
        {
            // Source subscriptions are made only for the first handler; when tracking is already
            // live, the new handler is called once with the current derived state instead.
            if (!IsSubscribed())
            {
                await _connection.Paint.CycleState.AddHandlerToChangedEvent(CycleStateChanged);
                await _connection.Rapid.AddHandlerToChangedEvent(ExecutionStateChanged);
            }
            else
            {
                changed(this, new RobotStateChangedEventArgs(_robotstateState));

            }
            // Attached after the awaits, so the subscriptions are already in place by the time
            // this handler joins.
            _robotStateChanged += changed;
        }

        /// <summary>
        ///  Removes a handler from the monitoring Robotstate state changed event.
        /// </summary>
        /// <param name="changed"> RobotState changed Event</param>
        public async Task RemoveHandlerToChangedEvent(EventHandler<RobotStateChangedEventArgs> changed, CancellationToken token = default(CancellationToken))
        {
            // Removed first so that IsSubscribed reports whether this was the last handler.
            _robotStateChanged -= changed;

            if (!IsSubscribed())
            {
                await _connection.Paint.CycleState.RemoveHandlerToChangedEvent(CycleStateChanged);
                await _connection.Rapid.RemoveHandlerToChangedEvent(ExecutionStateChanged);

            }
        }

        #endregion

        #region Private Methods


        //ExecutionState Changed Event 
        private void ExecutionStateChanged(object sender, ExecutionStateEventArgs e)
        {
            // Stores the new input and marks the execution source as reported.
            _executionState = e.State;
            _skipExecutionStateChanged = false;
            UpdateState();

        }


        //CycleState Changed Event 
        private void CycleStateChanged(object sender, CycleStateChangedEventArgs e)
        {
            // Stores the new input and marks the cycle source as reported.
            _cyclestateState = e.State;
            _skipCycleStateChanged = false;
            UpdateState();
        }


        //update Robotstate when events Changed
        private void UpdateState()
        {
            //do not update state if not all events triggered once
            if (_skipExecutionStateChanged || _skipCycleStateChanged)
                return;


            // Inhibited takes precedence over every execution state and ends in Disabled.
            if (_cyclestateState == CyclestateState.Inhibited)
            {
                _robotstateState = RobotstateState.Disabled;
                FireChangedEvent();
                return;
            }

            // Example: Stopped with Idle gives Stopped, Stopped with Unknown gives Unknown,
            // Stopped with any other cycle state gives StoppedInJob; Running with Idle gives
            // ExecutingIdle, otherwise ExecutingJob. Execution values not listed here keep the
            // previous derived state, and the event still fires with it.
            switch (_executionState)
            {
                case ExecutionState.Unkown: _robotstateState = RobotstateState.Unknown; break;
                case ExecutionState.Stopped:
                    if (_cyclestateState == CyclestateState.Idle) _robotstateState = RobotstateState.Stopped;
                    else if (_cyclestateState == CyclestateState.Unknown) _robotstateState = RobotstateState.Unknown;
                    else _robotstateState = RobotstateState.StoppedInJob;
                    break;
                case ExecutionState.Running:
                    if (_cyclestateState == CyclestateState.Idle) _robotstateState = RobotstateState.ExecutingIdle;
                    else _robotstateState = RobotstateState.ExecutingJob;
                    break;
            }
            FireChangedEvent();

        }

        //call event handler if not null
        private void FireChangedEvent()
        {
            // Handlers run synchronously on whichever thread raised the source event or read
            // State.
            if (_robotStateChangedHandlers != null)
                _robotStateChangedHandlers(this, new RobotStateChangedEventArgs(_robotstateState));
        }

        //Checks if the _robotStateChanged Event an Handler is subscribed
        private bool IsSubscribed()
        {
            // True as soon as at least one handler is attached.
            return _robotStateChangedHandlers != null && _robotStateChangedHandlers.GetInvocationList().Count() > 0;
        }




        #endregion
    }
}
