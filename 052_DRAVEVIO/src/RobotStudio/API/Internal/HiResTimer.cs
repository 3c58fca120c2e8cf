/*
 * Fires a Tick event at a fixed period using a Windows timer-queue timer. The native callback runs
 * on a thread-pool thread; while _running is set it raises Tick there or, when a
 * SynchronizationContext was given, posts it to that context. Exceptions from Tick handlers are
 * logged, not rethrown. Start throws while a native timer exists; Stop deletes it and clears the
 * handle so Start can be called again.
 */
using DRAVEVIO.Robotics.RobotStudio.Diagnostics;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Threading;

namespace RobotStudio.API.Internal
{
    [ExcludeFromCodeCoverage]
    public class HiResTimer
    {
        private SynchronizationContext _syncCtx;

        public HiResTimer(SynchronizationContext syncCtx = null)
        {
            _syncCtx = syncCtx;
            // Holding the delegate in a field keeps it reachable as long as this object, since the
            // native timer only keeps a function pointer to it.
            _callback = TimerCallback;
        }

        public int Interval
        {
            get { return _interval; }
            set
            {
                if (this._timer != IntPtr.Zero)
                    throw new InvalidOperationException("Timer is running");
                _interval = value;
            }
        }

        public void Start(int delay = 0)
        {
            if (_timer != IntPtr.Zero)
                throw new InvalidOperationException("Already started");

            // Set to true before we create the timer, because there could be a Tick event before we return.
            _running = true;

            // A period of 0 makes the native timer fire once after the delay; otherwise it repeats
            // every Interval milliseconds.
            bool success = CreateTimerQueueTimer(out _timer, IntPtr.Zero, _callback, IntPtr.Zero, (uint)delay, (uint)_interval, 0);
            if(!success)
            {
                _running = false;
                throw new ApplicationException("Failed to create timer, error " + Marshal.GetLastWin32Error());
            }
        }

        public void Stop()
        {
            // Cleared before deletion so callbacks already in flight skip PostTick.
            _running = false;
            if (_timer != IntPtr.Zero)
            {
                // In .NET 4.0, we're allowed to pass NULL as the completion event.
                DeleteTimerQueueTimer(IntPtr.Zero, _timer, IntPtr.Zero);
                _timer = IntPtr.Zero;
            }
        }

        public bool Enabled { get { return _running; } }

        /// <summary>
        /// Can also be called directly to raise one tick on the same path the timer uses.
        /// </summary>
        public void PostTick()
        {
            if (_syncCtx == null)
                OnTick();
            else
                _syncCtx.Post(_ => OnTick(), null);
        }

        public event EventHandler Tick;

        private void OnTick()
        {
            try
            {
                Tick?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                ApplicationLogger.LogException(ex);
            }
        }

        private void TimerCallback(IntPtr lpParam, bool timerOrWaitFired)
        {
            if (_running)
                PostTick();
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CreateTimerQueueTimer(out IntPtr phNewTimer, IntPtr TimerQueue, WaitOrTimerDelegate Callback, IntPtr Parameter, uint DueTime, uint Period, uint Flags);
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool DeleteTimerQueueTimer(IntPtr TimerQueue, IntPtr Timer, IntPtr CompletionEvent);

        private delegate void WaitOrTimerDelegate(IntPtr lpParameter, bool TimerOrWaitFired);

        private IntPtr _timer = IntPtr.Zero;
        int _interval;
        WaitOrTimerDelegate _callback;
        bool _running;
    }
}
