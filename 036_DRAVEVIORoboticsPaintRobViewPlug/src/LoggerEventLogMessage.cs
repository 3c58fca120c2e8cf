/*
 * Turns a controller event log message or an IPS event log message into an EventLogMessage. It
 * copies the header fields into the inherited members and builds an XML-like Body string from the
 * text fields. Both constructors catch any exception, report it to the internal logger and leave
 * the fields not yet assigned at their defaults.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.SQL;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using IElogMessage = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog.IElogMessage;
using System.Text;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog;


namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLog
{
    internal class LoggerEventLogMessage : EventLogMessage
    {
        public LoggerEventLogMessage(IElogMessage msg)
        {
            try
            {
                m_timeStamp = msg.TimeStamp;
                m_source = msg.Source;
                m_title = msg.Title;
                // Number is text on the controller message; if it is not an integer, int.Parse
                // throws here, so category, severity and body stay unset.
                m_number = int.Parse(msg.Number);
                m_category = (int) msg.Category;
                m_severity = (int) msg.Severity;
                CreateBody(msg.Title, msg.Severity.ToString(), msg.Category.ToString(), msg.Number, msg.Description, msg.Consequences, msg.Causes, msg.Actions);
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
            
        }

        public LoggerEventLogMessage(IIPS sender, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS.IElogMessage msg)
        {
            try
            {
                m_timeStamp = msg.TimeStamp;
                // The source is taken from the name of the IPS's parent machine rather than from
                // the message.
                m_source = sender.ParentMachine.Name;
                m_title = msg.Message;
                m_number = msg.Code;
                m_category = -1000;
                m_severity = (int)msg.Severity;
                // The category text is fixed to "IPS", and the description, consequences, causes
                // and actions elements are written empty.
                CreateBody(msg.Message, msg.Severity.ToString(), "IPS", msg.Code.ToString(), "", "", "", "");
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        private void CreateBody(string title, string severity, string category, string number, string description, string consequences, string causes, string actions)
        {
    		StringBuilder sb = new StringBuilder();
            sb.Append("<Body>");
            sb.Append(string.Format("<Title>{0}</Title>" ,title));
            sb.Append(string.Format("<Severity>{0}</Severity>" ,severity));
            sb.Append(string.Format("<CategoryType>{0}</CategoryType>" ,category));
            sb.Append(string.Format("<Code>{0}</Code>" ,number));
            sb.Append(string.Format("<Description>{0}</Description>" ,description));
            sb.Append(string.Format("<Consequences>{0}</Consequences>",consequences));
            sb.Append(string.Format("<Causes>{0}</Causes>" ,causes));
            sb.Append(string.Format("<Actions>{0}</Actions>" ,actions));
            sb.Append("</Body>");
            // Elements always appear in the same fixed order, and the final replace collapses each
            // "\n\r\n" sequence to "\n"; for example "a\n\r\nb" becomes "a\nb".
            m_body = sb.ToString().Replace("\n\r\n", "\n");
        }
    }
}
