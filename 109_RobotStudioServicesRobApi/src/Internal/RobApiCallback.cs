/*
 * Connects one native callback to either a TaskCompletionSource or a completion delegate, and
 * finishes whichever of completion and timeout comes first. Complete and the timer's Timeout both
 * start with DisposeTimer. DisposeTimer marks the callback handled under a lock and returns the
 * earlier flag, so only the first caller reports an outcome. When a delegate is given, every
 * outcome goes to it and the task source is left untouched. Otherwise a negative status becomes an
 * exception if throwing is enabled, and any other outcome sets default(T).
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using RobotStudio.Services.RobApi.Internal;
using RobotStudio.Services.RobApi.Interop;

namespace RobotStudio.Services.RobApi.Internal
{
    class RobApiCallback<T> : _IRobCallback
    {
        public RobApiCallback(TaskCompletionSource<T> tcs, Action<RobApiResult> completeAction, int timeout)
        {
            if (RobApiSettings.TraceCommands)
                _stackTrace = Environment.StackTrace;

            _tcs            = tcs;
            _completeAction = completeAction;
            _throwOnFail    = true;
            // A period of -1 makes the timer fire only once, after timeout milliseconds.
            _timeoutTimer   = new Timer(Timeout, null, timeout, -1);
        }

        /// <summary>
        /// This constructor creates no timer, so only Complete can finish the callback, and
        /// _completeAction stays null.
        /// </summary>
        public RobApiCallback(TaskCompletionSource<T> tcs, bool throwOnFail, string stackTrace=null)
        {
            _tcs = tcs;
            _throwOnFail = throwOnFail;
            _stackTrace = stackTrace;
        }
        /// <summary>
        /// The lock is static, so one lock is shared by every callback instance of every T.
        /// </summary>
        static Object _lock = new Object();
        public void Complete(ref RobOutParams prop)
        {
            if (DisposeTimer())
                return;

            // A non-string value becomes empty, and a string loses its leading and trailing null
            // characters before it is reported.
            string var = prop.var as String;
            if (var != null)
                var = var.Trim('\0');
            else
                var = String.Empty;

            if (_completeAction != null)
                _completeAction(new RobApiResult(prop.status, var));
            else
            {
                if (prop.status < 0 && _throwOnFail)
                {
                    if (_tcs != null)
                        _tcs.TrySetException(new RobApiException(prop.status, var, _stackTrace));
                }
                else
                {
                    // This branch is also reached for a negative status when _throwOnFail is
                    // false, so such a failure completes the task normally.
                    if (_tcs != null)
                        _tcs.TrySetResult(default(T));
                }
            }
        }

        public void Timeout(out int cont, ref uint timeout, uint userDef)
        {
            // Reports 0 through cont and ignores the other arguments.
            cont = 0;
        }

        private void Timeout(object state)
        {
            if (DisposeTimer())
                return;

            Int32 error = -1073478653;

            if (_completeAction != null)
            {
                _completeAction(new RobApiResult(error, null));
            }
            else
            {
                if (_tcs != null)
                _tcs.TrySetException(new RobApiException(error, "Timeout",_stackTrace, null));
            }
        }

        private bool DisposeTimer()
        {
            lock (_lock)
            {
                var wasHandled = _handled;
                _handled = true;

                if (_timeoutTimer != null)
                {
                    _timeoutTimer.Dispose();
                    _timeoutTimer = null;
                }
                return wasHandled;
            }
        }


        private TaskCompletionSource<T> _tcs;
        private Action<RobApiResult> _completeAction;
        private string _stackTrace;
        private bool _throwOnFail;
        private Timer _timeoutTimer;
        private bool _handled;
    }
}
