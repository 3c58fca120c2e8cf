/*
 * Sends batches of log messages to the ErrorLog table through the broker that
 * ErrorLogBrokerFactory supplies, acting as one Logging.Log output. Database logging is switched
 * off in the constructor when the factory reports an error or anything throws, and in Show after
 * the first failed save, and it then stays off for the life of the instance.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.ErrorLog
{
    public class DatabaseErrorLog : Logging.Log
    {
        private IErrorLogBroker m_errorLogBroker;

        private bool m_logToDatabase;

        public DatabaseErrorLog(bool logToDatabase)
        {
            try
            {
                m_logToDatabase = logToDatabase;

                if (m_logToDatabase)
                {
                    // Error is checked before asking for a broker, because the factory leaves its
                    // broker null when the database status is Error.
                    if (ErrorLogBrokerFactory.Current.Error)
                    {
                        m_logToDatabase = false;
                    }
                    else
                    {
                        m_errorLogBroker = ErrorLogBrokerFactory.Current.GetErrorLogBroker();
                    }
                }
            }
            catch (Exception) 
            {
                // Covers exceptions raised while the factory singleton is being built, such as
                // database checks that throw.
                m_logToDatabase = false;
            }
        }

        public override void Show(List<Logging.MsgType> messages)
        {
            if (m_logToDatabase && m_errorLogBroker != null)
            {
                try
                {
                    List<IErrorLogMessage> msgs = new List<IErrorLogMessage>();
                    foreach (Logging.MsgType message in messages)
                    {
                        msgs.Add(new ErrorLogMessage(message));
                    }
                    // Save(List) inserts one row at a time, so a failure part way through can
                    // leave the earlier messages of this batch stored.
                    m_errorLogBroker.Save(msgs);
                }
                catch (Exception e) // no exception should be propigated from here
                {
                    PluginAPI.Logger.Internal.LogException(e);
                    m_logToDatabase = false;
                }
            }
        }
    }
}
