/*
 * Tracks a requested controller state change as an IAsyncResult. The constructor records the
 * current state and subscribes to StateChanged. When a matching state arrives, the handler marks
 * the request complete, signals the wait handle, calls the callback and unsubscribes, all under
 * one lock.
 */
using System;
using System.Threading;

namespace DRAVEVIO.Robotics.Controllers
{
    internal class VirtualPanelAsyncResult : IAsyncResult
    {
        #region Constructor

        internal VirtualPanelAsyncResult(Controller controller, AsyncCallback callback, ControllerState newState)
        {
            _callback = callback;

            _controller = controller;

            // An AutoResetEvent returns to unsignaled after it releases one waiter, so each Set
            // releases only one wait on AsyncWaitHandle.
            _event = new AutoResetEvent(false);

            _controller.StateChanged += OnStateChanged;

            _newState = newState;

            _oldState = controller.State;
        }

        #endregion

        #region SetModeChangeComplete

        /// <summary>
        /// Marks the request complete directly, without checking any state and without removing the
        /// StateChanged handler.
        /// </summary>
        internal void SetModeChangeComplete()
        {
            lock (_lock)
            {
                _completed = true;
                _event.Set();
                var callback = _callback;
                if (callback != null)
                {
                    callback(this);
                }
            }
        }

        #endregion

        internal void OnStateChanged(object sender, StateChangedEventArgs args)
        {
            lock (_lock)
            {
                // Completes once the requested state is reported, or, when leaving EmergencyStopReset
                // towards MotorsOn, once MotorsOff is reported; the _completed check makes
                // completion fire once.
                if (!_completed && ((args.NewState == _newState) || ((_oldState == ControllerState.EmergencyStopReset)
                    && (_newState == ControllerState.MotorsOn) && (args.NewState == ControllerState.MotorsOff))))
                {
                    // For example, starting in EmergencyStopReset with MotorsOn as the target, a
                    // MotorsOff report completes the request even though MotorsOn was never
                    // reported.
                    _completed = true;
                    _event.Set();
                    if (_callback != null)
                    {
                        _callback(this);
                    }
                    _controller.StateChanged -= OnStateChanged;
                }
            }
        }

        #region IAsyncResult Members

        /// <summary>
        /// This is always null because the constructor takes no state object.
        /// </summary>
        public object AsyncState
        {
            get { return null; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        public System.Threading.WaitHandle AsyncWaitHandle
        {
            get { return _event; }
        }

        public bool IsCompleted
        {
            get { return _completed; }
            private set
            {
                _completed = value;
                _event.Set();
            }
        }

        #endregion

        #region Member

        private AsyncCallback _callback;

        private bool _completed;

        private Controller _controller;

        private AutoResetEvent _event;

        private ControllerState _newState;

        private ControllerState _oldState;
        private object _lock = new object();
        #endregion
    }
}
