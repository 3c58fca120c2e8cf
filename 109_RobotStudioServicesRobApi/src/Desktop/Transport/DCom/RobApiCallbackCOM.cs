using RobotStudio.Services.RobApi.Interop;
using RobotStudio.Services.RobApi.Internal;
using System;
using System.Threading;

namespace RobotStudio.Services.RobApi.Desktop.Transport.DCom
{
    /// <summary>
    /// Handles callback for aynchronous RobAPI operations using COM.
    /// </summary>
    internal class RobApiCallbackCOM : _IRobCallback
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RobApiCallbackCOM"/> class.
        /// </summary>
        /// <param name="completeAction">Action that will be called when operation has completed.</param>
        /// <param name="timeout">Time out value in milliseconds.</param>
        /// <param name="semaphore">Semaphore limiting the number of pending operations.</param>
        public RobApiCallbackCOM(Action<RobApiResult> completeAction, int timeout, SemaphoreSlim semaphore)
        {
            if (completeAction == null)
                throw new ArgumentNullException(nameof(completeAction));

            _completeAction = completeAction;
            _semaphore = semaphore;
            // Blocks the constructing thread until a slot is free, so the number of pending
            // operations stays within the semaphore's count.
            _semaphore.Wait();
            // Fires once after timeout milliseconds; a period of -1 disables repeating.
            _timeoutTimer = new System.Threading.Timer(Timeout, null, timeout, -1);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Called when an operation has completed.
        /// </summary>
        /// <param name="prop">Output parameters for callback listener.</param>
        public void Complete(ref Interop.RobOutParams prop)
        {
            // If the timer already fired, this late reply is dropped so the action and Release run
            // only once.
            if (DisposeTimer())
                return;

            _semaphore.Release();
            string text = prop.@var as string;
            if (text != null)
                text = text.Trim('\0');
            else
                text = string.Empty;
            _completeAction(new RobApiResult(prop.status, text));
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Used when an operation times out.
        /// </summary>
        /// <param name="cont">Continue waiting if 1 (TRUE), this will call this method again. Stop waiting if 0 (FALSE).</param>
        /// <param name="timeout">Time out value when asynchronous operation was called. (milliseconds)</param>
        /// <param name="userDef">Reserved for future use.</param>
        /// <remarks>Warning! This method will never be called. Use constructor parameter.</remarks>
        public void Timeout(out int cont, ref uint timeout, uint userDef)
        {
            // Always stops waiting; the managed timer handles timeouts instead.
            cont = 0;
        }

        /// <summary>
        /// Called when an operation has timed out.
        /// </summary>
        /// <param name="state">Not used.</param>
        private void Timeout(object state)
        {
            if (DisposeTimer())
                return;

            _semaphore.Release();
            _completeAction(new RobApiResult(RobResult.RESULT_TIMEOUT, "Timeout"));
        }

        private bool DisposeTimer()
        {
            lock (_lock)
            {
                // Returns whether a result was already delivered and marks it delivered, under the
                // lock, so the reply and the timer cannot both proceed.
                bool handled = _handled;

                _handled = true;
                if (_timeoutTimer != null)
                {
                    _timeoutTimer.Dispose();
                    _timeoutTimer = null;
                }

                return handled;
            }
        }

        #endregion

        #region Private members

        /// <summary>
        /// Action that will be called when operation has completed.
        /// </summary>
        private Action<RobApiResult> _completeAction;
        private System.Threading.Timer _timeoutTimer;
        private bool _handled;
        private SemaphoreSlim _semaphore;

        /// <summary>
        /// Static, so one lock is shared by every callback instance.
        /// </summary>
        private static object _lock = new object();
        #endregion
    }
}
