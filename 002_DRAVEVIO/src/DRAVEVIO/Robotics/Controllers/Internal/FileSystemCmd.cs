using System;
using System.Threading;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>
    /// Provides a template for calling host file system commands.
    /// </summary>
    internal abstract partial class FileSystemCmd : IAsyncResult
    {
        #region Public methods
        /// <summary>
        /// Initializes a new instance of the FileSystemCmd class.
        /// </summary>
        protected FileSystemCmd()
        {
            _waitHandle = new CmdWaitHandle(this);

            // The context is captured at creation time so that Execute can later run in the
            // caller's context through CallerScope.
            _callerContext = ControllerContext.Current;
        }
        /// <summary>
        ///–When the command is completed, the Callback 
        /// delegate will be called, if specified.
        /// </summary>
        public AsyncCallback Callback
        {
            get { return _callback; }
            set { _callback = value; }
        }

        /// <summary>
        /// An exception caught by the command upon execution.
        /// </summary>
        public Exception Exception
        {
            get { return _exception; }
        }
        /// <summary>
        /// For use by the caller to maintian command state.
        /// </summary>
        public object State
        {
            get { return _state; }
            set { _state = value; }
        }

        /// <summary>
        /// Command dispatcher
        /// </summary>
        /// <remarks>
        /// For internal used only. The stored exception is passed to the callback.
        /// </remarks>
        /// <param name="ex"></param>
        public void RaiseCallback(System.Exception ex)
        {
            _exception = ex;
            // Set after the exception is stored, so a caller that sees IsCompleted also sees the
            // outcome.
            _completed = true;
            if (_callback != null)
            {
                // The callback runs before waiters are woken.
                _callback(this);
            }
            lock (this)
            {
                // Wakes every thread that is blocked in CmdWaitHandle.WaitOne on this command.
                Monitor.PulseAll(this);
            }
        }

        #endregion
        #region Protected methods

        /// <summary>
        /// A constant that wraps the filesystem command wildcard character '*'.
        /// </summary>
        protected const string WildCard = "*";
        #endregion
        #region IAsyncResult members
        /// <summary>
        /// Gets a user defined object containing information about this asynchronous operation.
        /// </summary>
        /// <value>The state.</value>
        object IAsyncResult.AsyncState
        {
            get { return _state; }
        }

        /// <summary>
        /// Gets a WaithHandle that may be used to block this thread until the this operation has completed.
        /// </summary>
        /// <value></value>
        public WaitHandle AsyncWaitHandle
        {
            get { return _waitHandle; }
        }

        /// <summary>
        /// This property always returns false.
        /// </summary>
        /// <value></value>
        bool IAsyncResult.CompletedSynchronously
        {
            get { return false; }
        }

        /// <summary>
        /// IsComplete is true if the command has finished.
        /// </summary>
        public bool IsCompleted
        {
            get { return _completed; }
            set { _completed = value; }
        }
        #endregion

        #region Private classes
        /// <summary>
        /// This class allows a synchronous caller to wait on command completion.
        /// </summary>
        private class CmdWaitHandle : WaitHandle
        {
            /// <summary>
            /// Initializes a new instance of the CmdWaitHandle class.
            /// </summary>
            /// <param name="cmd"></param>
            public CmdWaitHandle(FileSystemCmd cmd)
            {
                _cmd = cmd;
            }
            /// <summary>
            /// Blocks the current thread until the current WaitHandle receives a signal.
            /// </summary>
            /// <returns>
            /// true if the current instance receives a signal. 
            /// If the current instance is never signaled, 
            /// WaitOne never returns.
            /// </returns>
            public override bool WaitOne()
            {
                return this.WaitOne(Timeout.Infinite, false);
            }
            /// <summary>
            /// Blocks the current thread until the current WaitHandle receives a signal, 
            /// using a 32-bit signed integer to specify the time interval in milliseconds 
            /// and specifying whether to exit the synchronization domain 
            /// before the wait.
            /// </summary>
            /// <param name="millisecondsTimeout"></param>
            /// <param name="exitContext">
            /// true to exit the synchronization domain for the context
            /// before the wait (if in a synchronized context), and 
            /// reacquire it; otherwise, false.</param>
            /// <returns>
            /// true if the current instance receives a signal; 
            /// otherwise, false.
            /// </returns>
            public override bool WaitOne(int millisecondsTimeout, bool exitContext)
            {
                bool signaled = true;
                // IsCompleted is checked under the same lock that RaiseCallback pulses, so a
                // completion that happens before the wait begins is not missed. If the command is
                // already completed, the method returns true without waiting.
                lock (_cmd)
                {
                    if (!_cmd.IsCompleted)
                    {
                        signaled = Monitor.Wait(_cmd, millisecondsTimeout, exitContext);
                    }
                }
                return signaled;
            }
            /// <summary>
            /// Blocks the current thread until the current WaitHandle receives a signal, 
            /// using a TimeSpan to measure the time interval and specifying whether to exit 
            /// the synchronization domain before the wait.
            /// </summary>
            /// <param name="timeout">
            /// A TimeSpan that represents the number of milliseconds to wait, 
            /// or a TimeSpan that represents -1 milliseconds to wait indefinitely.
            /// </param>
            /// <param name="exitContext">
            /// true to exit the synchronization domain for the context
            /// before the wait (if in a synchronized context), and 
            /// reacquire it; otherwise, false.
            /// </param>
            /// <returns>
            /// true if the current instance receives a signal; 
            /// otherwise, false.
            /// </returns>
            public override bool WaitOne(TimeSpan timeout, bool exitContext)
            {
                // A timeout of -1 milliseconds waits without limit.
                return this.WaitOne((int)timeout.TotalMilliseconds, exitContext);
            }

            private FileSystemCmd _cmd;
        }

        #endregion
        /// <summary>
        /// A struct that allows temporary setting of the controller context
        /// with fast disposal.
        /// </summary>
        public struct CallerScope : IDisposable
        {
            /// <summary>
            /// Initializes a new instance of the CallerScope class.
            /// </summary>
            /// <param name="cmd">The command that implies its caller's context.</param>
            public CallerScope(FileSystemCmd cmd)
            {
                // CallerScope is meant for a using block; disposing it restores the context that
                // was current before the scope began.
                _prev = ControllerContext.Current;
                ControllerContext.Use(cmd._callerContext);
            }

            /// <summary>
            /// Restores the controller context to its previously setting.
            /// </summary>
            void IDisposable.Dispose()
            {
                ControllerContext.Use(_prev);
            }

            // Member variables.
            private ControllerContext _prev;

        }

        // Member variables.
        private AsyncCallback _callback;
        private Exception _exception;
        private volatile bool _completed;
        private object _state;
        private CmdWaitHandle _waitHandle;
        private ControllerContext _callerContext;
    }
}
