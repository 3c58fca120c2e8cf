/*
 * Wraps the event log service of a controller connection. The EventLogMessageFactory constructor
 * always throws, so instances of it cannot be created. EventLog picks its controller from the
 * second '/'-separated URL segment. It then clears logs, reads messages converted into
 * EventLogMessage objects, and subscribes to written-message notifications. Every failure is
 * rethrown as an exception that ExceptionManager builds from an HResult.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using DRAVEVIO.Robotics.Controllers;
using RobotStudio.Services.RobApi;
using RobotException = RobotStudio.Services.RobApi.RobApiException;

namespace Adapters
{
	public class EventLogMessageFactory
	{
        private List<EventLogMessage> _list;
        private static List<EventLogMessageArgument> _empty = new List<EventLogMessageArgument>();

		public EventLogMessageFactory()
		{
			throw new NotImplementedException("Not Implemented. It is a skeleton for 64bit Implementation.");
		}

		public List<EventLogMessage> ToList()
		{
			return _list;
		}
	}

	/// <summary>
	/// Summary description for EventLog.
	/// </summary>
	/// 
	[CLSCompliant(false)]
	public class EventLog: Adapter
    {
        private RobotStudio.Services.RobApi.RobControllerConnection _robControllerConnection;
        /// <summary>
		/// Event Constructor. Inherits from Adapter
		/// </summary>
		/// <param name="url"></param>
		public EventLog(Url url)
			: base(url)
		{
            _url = url;
			// Index 1 of the split is the controller, e.g. "x/ctrl1/elog/3" gives "ctrl1". A URL
			// without a '/' throws IndexOutOfRangeException here.
			_robControllerConnection = CreateControllerObject(url.ToString().Split('/')[1]);
		}

		/// <summary>
		/// Clears all Event log
		/// </summary>
		public void ClearAll()
        {
            try
            {
                _robControllerConnection.EventLog.ClearAllLogs();
            }
            catch (System.Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }

		/// <summary>
		/// Clears a specific Event log
		/// </summary>
		public void Clear() {
            try
            {
                // Wait blocks until the call completes. A failure then arrives as an
                // AggregateException, and its InnerException carries the HResult passed to
                // ExceptionManager.
                _robControllerConnection.EventLog.ClearLog(0).Wait();
            }
            catch (System.Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
		}

		/// <summary>
		/// Retrieves a list of Event log message in sequence order
		/// </summary>
		/// <param name="startSequenceNumber">The start sequence number</param>
		/// <returns>A list of Event messages</returns>
        public System.Collections.Generic.List<EventLogMessage> GetMessages(int startSequenceNumber)
        {
            try
            {
                List<EventLogMessage> list = new List<EventLogMessage>();
                // The log category comes from the last URL segment, e.g. ".../elog/3" gives 3, and
                // Convert.ToInt32 throws on a non-numeric name. A negative start number wraps when
                // cast to uint, e.g. -1 becomes 4294967295. Result blocks until the messages
                // arrive.
                RobEventLogMessage[] messages = _robControllerConnection.EventLog.GetMessages(Convert.ToInt32(_url.LastPartAsName), (uint)startSequenceNumber, RobEventLogRetrievalMode.Replace, -1).Result;
                foreach (RobEventLogMessage objMessage in messages)
                {
                    EventLogMessage message = new EventLogMessage();
                    // Always assigned, so a message with no arguments gets an empty list rather
                    // than null.
                    message.Arguments = new List<EventLogMessageArgument>();
                    if (objMessage.Arguments != null)
                    {
                        foreach (string objArguments in objMessage.Arguments)
                        {
                            message.Arguments.Add(new EventLogMessageArgument(objArguments));
                        }
                    }
                    message.Id = objMessage.Domain;
                    message.Number = objMessage.Number;
                    // The controller's unsigned sequence number is narrowed to int.
                    message.SequenceNumber = (int)objMessage.SeqNo;
                    message.Timestamp = objMessage.TimeStamp;
                    message.MessageType = (int)objMessage.Type;
                    list.Add(message);
                }
                return list;
            }
            catch (System.Exception e)
            {
                // A conversion error from Convert.ToInt32 happens before any task runs, so it has
                // no InnerException. The fallback to e lets that case still yield an HResult.
                throw ExceptionManager.Create((e.InnerException ?? e).HResult);
            }
		}

        /// <summary>
        /// Only EventLogMessageWritten is subscribed. The uint passed to the callback is dropped,
        /// and the handler receives empty EventArgs.
        /// </summary>
        public uint Subscribe(EventId eventID, object sender, EventHandler handler)
        {
            try
            {
                if (eventID == EventId.EventLogMessageWritten)
                {
                    return _robControllerConnection.EventLog.Subscribe(new Action<uint>(delegate(uint message)
                        {
                            handler.Invoke(sender, new EventArgs());
                        })).Result;
                }
            }
            catch (System.Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
			// Reached only for event ids other than EventLogMessageWritten, which create no
			// subscription.
			return 0;
        }
	}
}
