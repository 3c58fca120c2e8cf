/*
 * Wraps one category of the controller event log: it clears logs, counts events and reads
 * messages, turning each returned record into an EventLogMessage. The category number is parsed
 * from the last part of the URL. Each call blocks on its task and rethrows failures through
 * ExceptionManager.Create.
 */
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers.Internal;
using System;
using System.Collections.Generic;

namespace Adapters
{


    internal class EventLogAdapter : Adapter
    {
        internal EventLogAdapter(ControllerInternal ctrl, Url url) : base(ctrl, url)
        {
        }

        public void ClearAll()
        {
            try
            {
                Connection.EventLog.ClearAllLogs();
            }
            catch(Exception e)
            {
                throw ExceptionManager.Create(e);
            }
        }
       
        public void Clear()
        {
            try
            {
                // Clears only the log numbered 0, whatever category the URL names.
                Connection.EventLog.ClearLog(0).Wait();
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e);
            }
        }

        public List<EventLogMessage> GetMessages(int startSequenceNumber, int maxNumberOfEvents = -1)
        {
            try
            {
                List<EventLogMessage> msgs = new List<EventLogMessage>();
                // The URL's last part must parse as an integer category, e.g. "1" selects category
                // 1, while text such as "abc" raises a FormatException that the catch below
                // rethrows. The start sequence number is cast to uint, and maxNumberOfEvents, -1
                // when omitted, is passed on unchanged.
                foreach (var m in Connection.EventLog.GetMessages(System.Convert.ToInt32(_url.LastPartAsName), (uint)startSequenceNumber, maxNumberOfEvents).Result)
                {
                    EventLogMessage msg = new EventLogMessage();
                    msg.Arguments = new List<string>();
                    // A null argument array still yields an empty Arguments list, so messages
                    // built here always carry a non-null list.
                    if (m.Arguments != null)
                    {
                        msg.Arguments.AddRange(m.Arguments);
                    }

                    msg.Id = m.Domain;
                    msg.Number = m.Number;
                    msg.SequenceNumber = (int)m.SeqNo;
                    msg.Timestamp = m.TimeStamp;
                    msg.MessageType = (int)m.Type;
                    msgs.Add(msg);
                }
                return msgs;
            }
            catch(Exception e)
            {
                throw ExceptionManager.Create(e);
            }
        }

        internal int EventCount
        {
            get
            {
                try
                {
                    // Uses the same integer category parsed from the URL's last part as
                    // GetMessages, so a non-numeric last part fails here too.
                    return Connection.EventLog.GetEventCount(System.Convert.ToInt32(_url.LastPartAsName)).Result;
                }
                catch (Exception e)
                {
                    throw ExceptionManager.Create(e);
                }
            }
        }
    }
}
