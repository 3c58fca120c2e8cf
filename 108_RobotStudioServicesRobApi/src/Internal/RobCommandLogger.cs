/*
 * Forwards log messages to a user callback posted on a chosen SynchronizationContext, and keeps
 * any exception raised while posting so that logging does not throw into the caller. Until
 * SetCallback supplies a callback, LogMessage does nothing. Dispose routes to the overridable
 * DisposeInternal hook.
 */
using System;
using System.Threading;

namespace RobotStudio.Services.RobApi.Internal
{
    public delegate void RobApiCommandLoggerCallback(RobCommandLogger sender, string msg);

    public partial class RobCommandLogger : IDisposable
    {
        protected RobApiCommandLoggerCallback m_userCallback;
        private SynchronizationContext m_synchronizationContext;
        /// <summary>
        /// Each caught exception replaces the previous one, so only the latest is kept.
        /// </summary>
        private Exception m_lastException;

        public Exception GetLastException() => m_lastException;

        public void SetCallback(RobApiCommandLoggerCallback callback, SynchronizationContext synchronizationContext)
        {
            m_userCallback = callback;
            m_synchronizationContext = synchronizationContext;
        }

        public void LogMessage(string message)
        {
            if (m_userCallback != null)
            {
                try
                {
                    // The lambda reads m_userCallback when it runs, not when it is posted, so a
                    // callback swapped in by SetCallback in between receives the message.
                    m_synchronizationContext.TryPost(_ => m_userCallback(this, message));
                }
                catch (Exception e)
                {
                    // we dont want to kill the whole thing if an exception ends up being raised from user code here
                    m_lastException = e;
                }
            }
        }

        /// <summary>
        /// When disposing is false, nothing is released.
        /// </summary>
        internal void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeInternal();
            }
        }

        protected virtual void DisposeInternal()
        {
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
