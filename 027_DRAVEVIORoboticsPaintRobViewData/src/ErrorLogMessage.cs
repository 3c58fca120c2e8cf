/*
 * Holds one log entry with an id, timestamp, source, severity and message, implementing
 * IErrorLogMessage with settable virtual properties. Entries built from a Logging MsgType keep id
 * 0, since the insert never sends an id. Entries read back from the table receive every field, id
 * included, through the five-argument constructor.
 */
using DRAVEVIO.Robotics.Paint.Logging;
using System;
using System.Text;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.ErrorLog
{
    class ErrorLogMessage : IErrorLogMessage
    {
        private int m_errorLogMessageId;
        private DateTime m_timeStmap;
        private string m_source;
        private string m_message;
        private int m_severity;

        public ErrorLogMessage()
        {
        }

        public ErrorLogMessage(MsgType msg)
        {
            // The MsgType severity is cast to its underlying int value for the Severity column.
            Severity = (int)msg.severity;
            Message = msg.message;
            Source = msg.source;
            TimeStamp = msg.timestamp;
        }

        /// <summary>
        /// Argument order is source, then message, then severity, which differs from the table's
        /// column order.
        /// </summary>
        public ErrorLogMessage(int errorLogMessageId, DateTime timeStmap, string source, string message, int severity)
        {
            m_errorLogMessageId = errorLogMessageId;
            m_message = message;
            m_severity = severity;
            m_source = source;
            m_timeStmap = timeStmap;
        }

        public virtual int ErrorLogMessageId
        {
            get { return m_errorLogMessageId;  }
            set { m_errorLogMessageId = value; }
        }

        public virtual DateTime TimeStamp
        {
            get { return m_timeStmap; }
            set { m_timeStmap = value; }
        }
        public virtual string Source
        {
            get { return m_source;    }
            set { m_source = value;   }
        }
        public virtual string Message
        {
            get { return m_message;   }
            set { m_message = value;  }
        }
        public virtual int Severity
        {
            get { return m_severity;   }
            set { m_severity= value;   }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Produces timestamp, severity, source and message separated by tabs, with two tabs
            // before the message; a null Source or Message appends nothing.
            sb.Append(TimeStamp);
            sb.Append("\t");
            sb.Append(Severity);
            sb.Append("\t");
            sb.Append(Source);
            sb.Append("\t\t");
            sb.Append(Message);
            return sb.ToString();
        }
    }
}
