/*
 * Sends exception details to a remote crash-log SOAP service through a single instance that
 * Current creates on first use. Each report runs on a thread-pool thread, so the caller never
 * waits on the network. A failed send is written to the Windows event log instead of being thrown.
 */
using System;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.WebServices.CrashLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.WebServices
{
    public class GlobalErrorLog
    {
                
        private static GlobalErrorLog m_current = null;
        private RobViewCrashService m_crashLog;
        public static GlobalErrorLog Current
        {
            get
            {
                if (m_current == null)
                {
                    m_current = new GlobalErrorLog();
                }
                return m_current;
            }
        }

        private GlobalErrorLog()
        {
            m_crashLog = new RobViewCrashService();
            if (m_crashLog == null)
            {
                Logger.Internal.LogWarningMessage("Global Error log", "Global error log is not null");
            }
            
        }

        public void LogExceptionToWebService(Exception ex)
        {
            if (m_crashLog != null)
            {
                // The timestamp and host name are taken when the queued work runs, not when the
                // exception was caught. The exception is captured by the lambda and read on the
                // pool thread.
                ThreadPool.QueueUserWorkItem((obj) =>
                    {
                        try
                        {
                            m_crashLog.LogError(DateTime.Now, System.Net.Dns.GetHostName(), ex.Source,
                            ex.Message,ex.StackTrace);
                        }
                        catch (Exception exception)
                        {
                            System.Diagnostics.EventLog.WriteEntry("RobView5", exception.Message);
                        }
                    });
            }
        }
    }
}
