using System;
using System.Threading;

using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>
    /// Base for queued file operations. The object itself serves as both the IAsyncResult and the
    /// monitor that waiters block on.
    /// </summary>
    internal abstract class FileSystemCmd : IAsyncResult
    {
        protected const string WildCard = "*";

//> Construction

        protected FileSystemCmd()
        {
            _waitHandle = new CmdWaitHandle(this);
            // Captures the creating thread's controller context so the worker can later execute in
            // it.
            _callerContext = ControllerContext.Current;
        }

        public abstract void Execute(FileSystemInternal filesystem);

//> Public Members

        public AsyncCallback Callback
        {
            get { return _callback; }
            set { _callback = value; }
        }

        public Exception Exception
        {
            get { return _exception; }
        }

        public Object State
        {
            get { return _state; }
            set { _state = value; }
        }

        /// <summary>
        /// The callback runs before waiters are woken. The exception is stored before IsCompleted
        /// is set, and both before the callback, so a caller that sees IsCompleted also sees the
        /// outcome, and a waiter that checks it does not block until its timeout.
        /// </summary>
        public void RaiseCallback(Exception ex)
        {
            _exception = ex;
            _completed = true;
            if (_callback != null)
            {
                _callback(this);
            }
            lock (this)
            {
                // Wakes every thread blocked in CmdWaitHandle.WaitOne, because several may wait on
                // the same command.
                Monitor.PulseAll(this);
            }
        }

//> IAsyncResult

        Object IAsyncResult.AsyncState
        {
            get { return _state; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return _waitHandle; }
        }

        bool IAsyncResult.CompletedSynchronously
        {
            get { return false; }
        }

        public bool IsCompleted
        {
            get { return _completed; }
            set { _completed = value; }
        }

//> Nested Types

        /// <summary>
        /// Wait handle that waits on the command until it has completed.
        /// </summary>
        class CmdWaitHandle : WaitHandle
        {
            public CmdWaitHandle(FileSystemCmd cmd)
            {
                _cmd = cmd;
            }

            public override bool WaitOne()
            {
                return WaitOne(-1, false);
            }

            /// <summary>
            /// Checks IsCompleted and waits under the same monitor that RaiseCallback pulses, so a
            /// completion between the check and the wait is not lost. A timeout of -1 waits
            /// forever.
            /// </summary>
            public override bool WaitOne(int millisecondsTimeout, bool exitContext)
            {
                bool signaled = true;
                Monitor.Enter(_cmd);
                if (!_cmd.IsCompleted)
                {
                    signaled = Monitor.Wait(_cmd, millisecondsTimeout, exitContext);
                }
                Monitor.Exit(_cmd);
                return signaled;
            }

            public override bool WaitOne(TimeSpan timeout, bool exitContext)
            {
                // Timeouts above int.MaxValue milliseconds overflow in this cast.
                return WaitOne((int)timeout.TotalMilliseconds, exitContext);
            }

            FileSystemCmd _cmd;
        }

        /// <summary>
        /// Runs in the controller context of the caller that created the command.
        /// </summary>
        public struct CallerScope : IDisposable
        {
            /// <summary>
            /// Swaps in the caller's context and restores the previous one on Dispose, so a pooled
            /// worker thread never keeps a foreign context.
            /// </summary>
            public CallerScope(FileSystemCmd cmd)
            {
                _prev = ControllerContext.Current;
                ControllerContext.Use(cmd._callerContext);
            }

            void IDisposable.Dispose()
            {
                ControllerContext.Use(_prev);
            }

            ControllerContext _prev;
        }

//> Data Members

        private AsyncCallback _callback;
        private Exception _exception;
        private volatile bool _completed;
        private Object _state;
        private CmdWaitHandle _waitHandle;
        private ControllerContext _callerContext;
    }
}
