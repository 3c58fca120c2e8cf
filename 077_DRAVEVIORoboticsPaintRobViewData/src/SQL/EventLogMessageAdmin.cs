/*
 * Creates a nonclustered, ascending index named IX_EventLogMessage on the TimeStamp column of the
 * EventLogMessage table. It runs a fixed T-SQL script on a connection taken from the RobView
 * connection broker.
 */
using System.Data.SqlClient;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.SQL
{
	/// <summary>
	/// Administrates the RobView message store table.
	/// </summary>
	internal class EventLogMessageAdmin :IEventLogMessageAdmin
	{
		/// <summary>
		/// Adds a index on the EventLogMessage table regarding the time stamp.
		/// </summary>
		public void AddEventLogMessageTimeStampIndex()
		{
			SqlConnection connection = null;
			try
            {
                using (connection = ConnectionBrokerFactory.Current.RobView.GetConnection(300))
                {
                    connection.Open();
                    SqlCommand cmd = new SqlCommand(m_timestampIndexScript, connection);
                    // The script sets DROP_EXISTING = OFF, so SQL Server raises an error if an
                    // index with this name already exists, and that error propagates to the
                    // caller.
                    cmd.ExecuteNonQuery();
                }
            }
			finally
			{
				// The null check covers GetConnection throwing before the variable is assigned.
				if (connection != null)
				{
					connection.Close();
				}
			}
        }

        private string m_timestampIndexScript = "CREATE NONCLUSTERED INDEX [IX_EventLogMessage] ON [dbo].[EventLogMessage] ( [TimeStamp] ASC)WITH (PAD_INDEX  = OFF, STATISTICS_NORECOMPUTE  = OFF, SORT_IN_TEMPDB = OFF, IGNORE_DUP_KEY = OFF, DROP_EXISTING = OFF, ONLINE = OFF, ALLOW_ROW_LOCKS  = ON, ALLOW_PAGE_LOCKS  = ON) ON [PRIMARY]";
    }
}
