using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogCommon
{
    /// <summary>
    /// Typed data set behind the event grids: one table, EventLogMessage, with the columns of the
    /// event database's table, keyed by EventLogMessageId. A live message has no id yet (0): the
    /// table gives it its own, counting down from -1, so it never meets a database id.
    /// </summary>
    public class EventLogTDS : DataSet
    {
        public EventLogTDS()
        {
            DataSetName = "EventLogTDS";
            EventLogMessage = new EventLogMessageDataTable();
            Tables.Add(EventLogMessage);
        }

        public EventLogMessageDataTable EventLogMessage { get; }

        public class EventLogMessageDataTable : TypedTableBase<EventLogMessageRow>
        {
            public EventLogMessageDataTable() : base()
            {
                TableName = "EventLogMessage";
                DataColumn id = Columns.Add("EventLogMessageId", typeof(int));
                id.AutoIncrement = true;
                id.AutoIncrementSeed = -1;
                id.AutoIncrementStep = -1;
                Columns.Add("TimeStamp", typeof(DateTime));
                Columns.Add("Source", typeof(string));
                Columns.Add("Title", typeof(string));
                Columns.Add("Number", typeof(int));
                Columns.Add("Category", typeof(int));
                Columns.Add("Severity", typeof(int));
                Columns.Add("Body", typeof(string));
                Columns.Add("Status", typeof(int));
                PrimaryKey = new[] { id };
            }

            public int Count => Rows.Count;

            public EventLogMessageRow this[int index] => (EventLogMessageRow)Rows[index];

            public EventLogMessageRow FindByEventLogMessageId(int eventLogMessageId)
            {
                return (EventLogMessageRow)Rows.Find(eventLogMessageId);
            }

            /// <summary>
            /// Adds the messages as rows; a null list (nothing read) adds nothing.
            /// </summary>
            public void AddToTable(IList<IEventLogMessage> messages)
            {
                if (messages == null)
                {
                    return;
                }
                foreach (IEventLogMessage message in messages)
                {
                    ConvertToRowAndAddToTDS(message);
                }
            }

            public EventLogMessageRow ConvertToRowAndAddToTDS(IEventLogMessage message)
            {
                return (EventLogMessageRow)Rows.Add(message.EventLogMessageId == 0 ? null : (object)message.EventLogMessageId, message.TimeStamp, message.Source, message.Title,
                    message.Number, message.Category, message.Severity, message.Body, message.Status);
            }

            /// <summary>
            /// Removes the oldest rows until at most maxEntries are left.
            /// </summary>
            public void LimitTableEntries(int maxEntries)
            {
                foreach (EventLogMessageRow row in this.OrderBy(r => r.TimeStamp).Take(Count - maxEntries).ToList())
                {
                    Rows.Remove(row);
                }
            }

            public void MarkAsRead()
            {
                foreach (EventLogMessageRow row in this)
                {
                    row.Status = (int)EventLogMessageState.Read;
                }
            }

            protected override Type GetRowType() => typeof(EventLogMessageRow);

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new EventLogMessageRow(builder);
        }

        public class EventLogMessageRow : DataRow
        {
            internal EventLogMessageRow(DataRowBuilder builder) : base(builder)
            {
            }

            public DateTime TimeStamp => (DateTime)this["TimeStamp"];

            public int Number => (int)this["Number"];

            public string Body => (string)this["Body"];

            public int Status
            {
                get { return (int)this["Status"]; }
                set { this["Status"] = value; }
            }
        }
    }
}
