/*
 * Reports file replication actions to a remote logging web service through one instance that
 * Current creates on first use. The client and the local host name are set up once in the
 * constructor. If that setup throws, the client stays null and every LogMessage call returns at
 * once.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.WebServices.ReplicatorLog;

namespace DRAVEVIO.Robotics.Paint.RobView.WebServices
{
    public class GlobalReplicatorLog
    {

        private static GlobalReplicatorLog m_current = null;
        private ReplicatorLog.ReplicatorLog m_replicatorLog;
        private string host;

        public static GlobalReplicatorLog Current
        {
            get
            {
                if (m_current == null)
                {
                    m_current = new GlobalReplicatorLog();
                }
                return m_current;
            }
        }

        private GlobalReplicatorLog()
        {
            try
            {
                m_replicatorLog = new DRAVEVIO.Robotics.Paint.RobView.WebServices.ReplicatorLog.ReplicatorLog();
                host = System.Net.Dns.GetHostName();
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
            }
        }

        /// <summary>
        /// Calls are synchronous. The first call that throws logs the error and drops the client,
        /// so all later messages in the process are skipped without notice.
        /// </summary>
        public void LogMessage(DateTime updated, string fileChangeAction, string path, string fileName, DateTime modified, long fileSize)
        {
            if (m_replicatorLog == null)
                return;

            try
            {
                m_replicatorLog.LogReplicatorAction(host,updated, fileChangeAction, path, fileName, modified, fileSize);
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
                Logger.Internal.LogInformationMessage("GlobalReplicatorLog", "Turning of global logging");
                m_replicatorLog = null;
            }
        }

    }
}
