/*
 * Runs all SQL against the ChangeLog table through long-lived SqlCommand objects built once in the
 * constructor. Each public operation locks its own command, fills in the parameters, attaches a
 * fresh connection from the connection broker, executes and closes the connection. Two calls on
 * the same command are serialized by the lock, while different commands can run at the same time.
 * Rows are read back into ChangeLogEntry objects by column position. Table size comes from the
 * sp_spaceused procedure, and two cleanup statements delete the oldest rows by timestamp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.ChangeLog;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.ChangeLog.SQL
{
	internal class ChangeLogTable
	{
		private SqlCommand m_insertCommand;
		private SqlCommand m_getCountCommand;
		private SqlCommand m_deleteToFromCommand;
		private SqlCommand m_deleteToCommand;
		private SqlCommand m_getToFromCommand;
		private SqlCommand m_changeLogSizeCommand;
		private SqlCommand m_selectTopChangeLogMessageCommand;
		private SqlCommand m_deleteCommand;
		private SqlCommand m_delete10KCommand;
		/// <summary>
		/// The row limit is formatted straight into the SQL text by GetTop; it is not sent as a
		/// parameter.
		/// </summary>
		private readonly string m_selecTopChangeLogCommandText = "Select TOP {0} * from ChangeLog order by Timestamp desc";
		/// <summary>
		/// The number of newest rows that DeleteOldest keeps.
		/// </summary>
		private readonly int MAX_ROWS = 15000;
		
		public ChangeLogTable()
		{
			SetupDeleteToCommand();
			SetupInsertCommand();
			SetupSizeCommand();
			SetupGetToFromCommand();
			SetupGetCountCommand();
			SetupDeleteToFromCommand();
			SetupSelectTopChangeLogMessageCommand();
			SetupCleanCommands();
		}
     
		internal void Save(ChangeLogEntry changeLogEntry)
		{
			SqlConnection conn = null;

			try
			{
				// The lock is needed because parameter values and the Connection property live on
				// the shared command, and two threads interleaving here could insert a mix of two
				// entries.
				lock (m_insertCommand)
				{
					m_insertCommand.Parameters["@ChangeType"].Value = (int) changeLogEntry.ChangeType;
					m_insertCommand.Parameters["@Description"].Value = changeLogEntry.Description;
					m_insertCommand.Parameters["@ResourceName"].Value = changeLogEntry.ResourceName;
					m_insertCommand.Parameters["@Source"].Value = changeLogEntry.Source;
					m_insertCommand.Parameters["@TimeStamp"].Value = changeLogEntry.TimeStamp;
					m_insertCommand.Parameters["@UserName"].Value = changeLogEntry.UserName;
					// Null optional text is stored as an empty string, so rows written here never
					// hold NULL in these three columns, although older rows may.
					m_insertCommand.Parameters["@oldValue"].Value = changeLogEntry.OldValue==null?"":changeLogEntry.OldValue;
					m_insertCommand.Parameters["@newValue"].Value = changeLogEntry.NewValue==null?"":changeLogEntry.NewValue;
					m_insertCommand.Parameters["@reason"].Value = changeLogEntry.Reason==null?"":changeLogEntry.Reason;

					// The using block disposes the connection, and the finally also closes it;
					// calling Close on a disposed connection has no effect.
					using (conn = ConnectionBrokerFactory.Current.RobView.GetConnection())
					{
						conn.Open();
						m_insertCommand.Connection = conn;
						m_insertCommand.ExecuteNonQuery();
					}
				}
			}
			finally
			{
				if (conn!=null)conn.Close();
			}

		}

		/// <summary>
		/// Both bounds are exclusive, because the SQL uses &gt; and &lt;, so an entry stamped
		/// exactly at from or to is not returned. The list is empty when nothing matches.
		/// </summary>
		internal IList<ChangeLogEntry> Get(DateTime from, DateTime to)
		{
			SqlConnection conn = null;
			SqlDataReader reader = null;
			IList<ChangeLogEntry> retVal = new List<ChangeLogEntry>();
			ChangeLogEntry entry;

			try
			{
				lock (m_getToFromCommand)
				{
					m_getToFromCommand.Parameters["@from"].Value = from;
					m_getToFromCommand.Parameters["@to"].Value = to;
					// The argument passed to GetConnection varies per operation: 120 for reads,
					// 240 for deletes.
					using (conn = ConnectionBrokerFactory.Current.RobView.GetConnection(120))
					{
						m_getToFromCommand.Connection = conn;
						conn.Open();
						reader = m_getToFromCommand.ExecuteReader();
						while (reader.Read())
						{
							entry = ReadAndCreateChangeLogObject(reader);
							if(entry!=null) retVal.Add(entry);
						}
					}
				}
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
				if (conn!=null)
				{
					conn.Close();
				}
			}
			return retVal;
		}

		/// <summary>
		/// Returns the count from the first row, or -1 if the reader returns no row. Like Get, the
		/// time range is exclusive at both ends.
		/// </summary>
		internal int GetCount(DateTime from, DateTime to)
		{
			SqlConnection conn = null;
			SqlDataReader reader = null;
			try
			{
				lock (m_getCountCommand)
				{
					using (conn = ConnectionBrokerFactory.Current.RobView.GetConnection())
					{
						m_getCountCommand.Connection = conn;
						conn.Open();
						m_getCountCommand.Parameters["@From"].Value = from;
						m_getCountCommand.Parameters["@to"].Value = to;
						reader = m_getCountCommand.ExecuteReader();
						while (reader.Read())
						{
							// Returning inside the loop exits after the first row, and the finally
							// still closes the reader and the connection.
							return reader.GetInt32(0);
						}
					}
				}
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
				if (conn!=null)
				{
					conn.Close();
				}
			}
			return -1;
		}

		/// <summary>
		/// Deletes every entry strictly older than to and returns the number of rows affected.
		/// </summary>
		internal int Delete(DateTime to)
		{
			SqlConnection conn = null;
			try
			{
				lock (m_deleteToCommand)
				{
					m_deleteToCommand.Parameters["@to"].Value = to;
					Internal.LogDebugMessage("EventLogMessageTable", m_deleteToCommand.CommandText + " to: {0}", to.ToShortDateString());
					using (conn = ConnectionBrokerFactory.Current.RobView.GetConnection(240))
					{
						m_deleteToCommand.Connection = conn;
						conn.Open();
						return m_deleteToCommand.ExecuteNonQuery();
					}
				}
			}
			finally
			{
				if (conn != null)
				{
					conn.Close();
				}
			}
		}

		internal int Delete(DateTime from, DateTime to)
		{
			SqlConnection conn = null;
			try
			{
				lock (m_deleteToFromCommand)
				{
					m_deleteToFromCommand.Parameters["@From"].Value = from;
					m_deleteToFromCommand.Parameters["@to"].Value = to;
					using (conn = ConnectionBrokerFactory.Current.RobView.GetConnection(240))
					{
						m_deleteToFromCommand.Connection = conn;
						conn.Open();
						return m_deleteToFromCommand.ExecuteNonQuery();
					}
				}
			}
			finally
			{
				if (conn != null)
				{
					conn.Close();
				}
			}
		}

		internal IList GetTop(int number)
		{
			SqlConnection conn = null;
			SqlDataReader reader = null;
			IList retVal = new List<ChangeLogEntry>();
			ChangeLogEntry entry;

			try
			{
				lock (m_selectTopChangeLogMessageCommand)
				{
					// The statement text is rebuilt on every call under the lock, so the text and
					// the execution stay together. For example, number 50 gives "Select TOP 50 *
					// ... order by Timestamp desc", the newest 50 entries.
					m_selectTopChangeLogMessageCommand.CommandText = string.Format(m_selecTopChangeLogCommandText, number);
					using (conn = ConnectionBrokerFactory.Current.RobView.GetConnection(120))
					{
						m_selectTopChangeLogMessageCommand.CommandTimeout = 120;
						m_selectTopChangeLogMessageCommand.Connection = conn;
						conn.Open();
						reader = m_selectTopChangeLogMessageCommand.ExecuteReader();
						while (reader.Read())
						{
							entry = ReadAndCreateChangeLogObject(reader);
							if (entry != null) retVal.Add(entry);
						}
					}
				}
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
				if (conn != null)
				{
					conn.Close();
				}
			}
			return retVal;
		}

		/// <summary>
		/// Runs sp_spaceused for the ChangeLog table and reads the first result row. Column 1 holds
		/// the row count as text, and column 3 holds the data size as text with a KB suffix.
		/// Returns null on an SqlException or when no row comes back; parse errors are not caught
		/// and propagate.
		/// </summary>
		public ChangeLogStatus GetChangeLogStatus()
		{
			SqlConnection conn = null;
			SqlDataReader reader = null;
			try
			{
				using (conn = ConnectionBrokerFactory.Current.RobView.GetConnection("GetChangeLogStatus"))
				{
					// Unlike the other methods, this takes the connection before the lock, so the
					// connection is opened only inside the lock.
					lock (m_changeLogSizeCommand)
					{
                       
						m_changeLogSizeCommand.Connection = conn;
						conn.Open();
						reader = m_changeLogSizeCommand.ExecuteReader();
						while (reader.Read())
						{
							int rows = int.Parse(reader.GetString(1));
							string kb = reader.GetString(3);
							// Strips the suffix before parsing; for example, "1234 KB" gives 1234.
							decimal size = decimal.Parse(kb.Replace("KB", "").Trim());
							return new ChangeLogStatus(rows, size);
						}
					}
				}
			}
			catch (SqlException ex)
			{
				Internal.LogException(ex);
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
				if (conn != null)
				{
					conn.Close();
				}
			}

			return null;
		}

		/// <summary>
		/// Maps one result row to an entry by column position: 0 id, 1 description, 2 resource
		/// name, 3 user name, 4 source, 5 change type, 6 timestamp, and 7 to 9 old value, new value
		/// and reason. The table's column order must match this.
		/// </summary>
		private ChangeLogEntry ReadAndCreateChangeLogObject(SqlDataReader reader)
		{
			// A result with fewer than 10 columns, such as a table from before the three added
			// columns, yields null, and callers then skip the row.
			if (reader.FieldCount < 10) return null;

			int id = reader.GetInt32(0);
			int changeType = reader.GetInt32(5);
			string description = reader.GetString(1);
			string resourceName = reader.GetString(2);
			string source = reader.GetString(4);
			DateTime timeStamp = reader.GetDateTime(6);
			string userName = reader.GetString(3);

			string oldValue = null;
			string newValue = null;
			string reason = null;

			// The three columns added by AfterCheck are nullable, so NULL stays null here instead
			// of throwing in GetString.
			if (!reader.IsDBNull(7)) 
				oldValue = reader.GetString(7);
			if (!reader.IsDBNull(8)) 
				newValue = reader.GetString(8);
			if (!reader.IsDBNull(9)) 
				reason = reader.GetString(9);

			return new ChangeLogEntry((ChangeType) changeType, description, resourceName,
									source, timeStamp, userName, oldValue, newValue, reason);
		}

		private void SetupDeleteToCommand()
		{
			m_deleteToCommand = new SqlCommand();
			m_deleteToCommand.CommandText = "Delete from ChangeLog where Timestamp < @To";
			m_deleteToCommand.Parameters.Add("@To", SqlDbType.DateTime);
			m_deleteToCommand.CommandTimeout = 240;
		}

		private void SetupGetToFromCommand()
		{
			m_getToFromCommand = new SqlCommand();
			m_getToFromCommand.CommandText = "Select * from ChangeLog where [TimeStamp] > @from and [TimeStamp] < @to";
			m_getToFromCommand.Parameters.Add(new SqlParameter("@from", SqlDbType.DateTime));
			m_getToFromCommand.Parameters.Add(new SqlParameter("@to", SqlDbType.DateTime));
		}

		private void SetupSizeCommand()
		{
			// The connection given here is replaced in GetChangeLogStatus before each run.
			m_changeLogSizeCommand = new SqlCommand("sp_spaceused", ConnectionBrokerFactory.Current.RobView.GetConnection());
			m_changeLogSizeCommand.CommandType = CommandType.StoredProcedure;
			m_changeLogSizeCommand.Parameters.Add("@objname", SqlDbType.NVarChar);
			m_changeLogSizeCommand.Parameters["@objname"].Value = "ChangeLog";
		}

		private void SetupInsertCommand()
		{
			m_insertCommand = new SqlCommand();
            // Column types and sizes follow the parameters below. NVarChar values longer than the
            // declared size are cut to fit by SqlParameter, and NText allows any length.
            m_insertCommand.CommandText =
				"INSERT INTO [ChangeLog] ([ChangeType], [Description], [ResourceName], [Source], [TimeStamp], [UserName], [oldValue],[newValue],[reason]) "
				+ "VALUES (@ChangeType, @Description, @ResourceName, @Source, @TimeStamp, @UserName, @oldValue, @newValue, @reason)";
			m_insertCommand.Parameters.Add(new SqlParameter("@ChangeType", SqlDbType.Int));
			m_insertCommand.Parameters.Add(new SqlParameter("@Description", SqlDbType.NText, Int32.MaxValue));
			m_insertCommand.Parameters.Add(new SqlParameter("@ResourceName", SqlDbType.NVarChar, 250));
			m_insertCommand.Parameters.Add(new SqlParameter("@Source", SqlDbType.NVarChar, 200));
			m_insertCommand.Parameters.Add(new SqlParameter("@TimeStamp", SqlDbType.DateTime));
			m_insertCommand.Parameters.Add(new SqlParameter("@UserName", SqlDbType.NVarChar, 150));
			m_insertCommand.Parameters.Add(new SqlParameter("@oldValue", SqlDbType.NText, Int32.MaxValue));
			m_insertCommand.Parameters.Add(new SqlParameter("@newValue", SqlDbType.NText, Int32.MaxValue));
			m_insertCommand.Parameters.Add(new SqlParameter("@reason", SqlDbType.NText, Int32.MaxValue));
		}

		private void SetupGetCountCommand()
		{
			m_getCountCommand = new SqlCommand();
			m_getCountCommand.CommandText = "Select count(*) from ChangeLog where Timestamp > @From AND Timestamp < @To";
			m_getCountCommand.Parameters.Add("@From", SqlDbType.DateTime);
			m_getCountCommand.Parameters.Add("@To", SqlDbType.DateTime);
		}

		private void SetupDeleteToFromCommand()
		{
			m_deleteToFromCommand = new SqlCommand();
			m_deleteToFromCommand.CommandText = "Delete from ChangeLog where Timestamp > @From AND Timestamp < @To";
			m_deleteToFromCommand.Parameters.Add("@From", SqlDbType.DateTime);
			m_deleteToFromCommand.Parameters.Add("@To", SqlDbType.DateTime);
			m_deleteToFromCommand.CommandTimeout = 240;
		}

		private void SetupCleanCommands()
		{
			m_deleteCommand = new SqlCommand();
			// Keeps the MAX_ROWS newest rows by timestamp and deletes everything else in one
			// statement.
			m_deleteCommand.CommandText = string.Format("delete from ChangeLog WHERE ChangeLogId NOT IN (select TOP {0} ChangeLogId from ChangeLog ORDER BY [Timestamp] DESC)", MAX_ROWS);
			m_delete10KCommand = new SqlCommand();
			// Deletes at most 10000 of the oldest rows by timestamp per run. The broker repeats it
			// until the count falls low enough.
			m_delete10KCommand.CommandText = "delete from ChangeLog WHERE ChangeLogId IN (select TOP 10000 ChangeLogId from ChangeLog ORDER BY [Timestamp] ASC)";
		}

		private void SetupSelectTopChangeLogMessageCommand()
		{
			m_selectTopChangeLogMessageCommand = new SqlCommand();			
		}


		internal void DeleteOldest()
		{
			SqlConnection conn = null;
			try
			{
				lock (m_deleteCommand)
				{
					using (conn = ConnectionBrokerFactory.Current.RobView.GetConnection(240))
					{
						// The command timeout is copied from the connection's ConnectionTimeout,
						// because deleting many rows may take longer than the default.
						m_deleteCommand.CommandTimeout = conn.ConnectionTimeout;
						m_deleteCommand.Connection = conn;
						conn.Open();
						m_deleteCommand.ExecuteNonQuery();
					}
				}
			}
			finally
			{
				if (conn != null)
				{
					conn.Close();
				}
			}
		}

		/// <summary>
		/// No command timeout is set here, so the command keeps its default.
		/// </summary>
		internal void Delete10KOldest()
		{
			SqlConnection conn = null;
			try
			{
				lock (m_delete10KCommand)
				{
					using (conn = ConnectionBrokerFactory.Current.RobView.GetConnection(240))
					{
						m_delete10KCommand.Connection = conn;
						conn.Open();
						m_delete10KCommand.ExecuteNonQuery();
					}
				}
			}
			finally
			{
				if (conn != null)
				{
					conn.Close();
				}
			}
		}
	}
}
