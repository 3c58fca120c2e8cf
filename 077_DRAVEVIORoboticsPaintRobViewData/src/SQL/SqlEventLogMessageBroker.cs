/*
 * Implements the event log message broker by forwarding every call to one of two table objects.
 * Message operations go to the shared EventLogMessageTable.Current, and custom error operations go
 * to a CustomErrorTable the broker creates for itself. No method adds logic beyond choosing the
 * target, passing a null filter for the unfiltered Get, and casting the top-message list for
 * GetTop.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Data.SqlClient;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.SQL
{
  internal class SqlEventLogMessageBroker : IEventLogMessageBroker
  {
    /// <summary>
    /// Read once from EventLogMessageTable.Current in the constructor; later changes to Current do
    /// not reach this broker.
    /// </summary>
    private EventLogMessageTable m_eventLogMessageTable;
    /// <summary>
    /// Owned by this broker; each broker creates its own instance.
    /// </summary>
    private CustomErrorTable m_customErrorTable;

    public SqlEventLogMessageBroker()
    {
			this.m_eventLogMessageTable = EventLogMessageTable.Current;
      m_customErrorTable = new CustomErrorTable();
    }

    #region IEventLogMessageBroker Members

    public void Save(IEventLogMessage eventLogMessage)
    {
			this.m_eventLogMessageTable.Save(eventLogMessage);
    }

    public IList<string> GetSources()
    {
			return this.m_eventLogMessageTable.GetSources();
    }

    public bool Exist(string source, DateTime timestamp, int number)
    {
			return this.m_eventLogMessageTable.Exist(source, timestamp, number);
    }

    public IList<IEventLogMessage> GetTopEventLogMessages(int topCount)
    {
			return this.m_eventLogMessageTable.GetTopEventLogMessages(topCount);
    }

    /// <summary>
    /// Sets the status for all EventLogMessages recorded between <paramref name="from"/> and <paramref name="to"/>
    /// </summary>
    public int SetStatus(DateTime from, DateTime to, EventLogMessageState newState)
    {
			return this.m_eventLogMessageTable.SetStatus(from, to, newState);
    }

		/// <summary>
		/// Multiple IEventLogMessages from <paramref name="from"/> to <paramref name="to"/> with
		/// the specified <paramref name="filter"/>. 
		/// </summary>
    public int Delete(DateTime from, DateTime to, string filter)
    {
			return this.m_eventLogMessageTable.Delete(from, to, filter);
    }

    public IList<IEventLogMessage> Get(DateTime from, DateTime to)
    {
			// A null filter makes this the unfiltered form of the three-argument Get.
			return this.Get(from, to, null);
    }

		/// <summary>
		/// Multiple IEventLogMessages from <paramref name="from"/> to <paramref name="to"/> with
		/// the specified <paramref name="filter"/>. 
		/// </summary>
    public IList<IEventLogMessage> Get(DateTime from, DateTime to, string filter)
    {
			return this.m_eventLogMessageTable.Get(from, to, filter);
    }

    public ICustomError GetCustomErrorByErrorNumber(int errorNumber)
    {
      // Custom error lookup, deletion and saving all go to the broker's own CustomErrorTable,
      // never the shared message table.
      return m_customErrorTable.GetCustomErrorByErrorNumber(errorNumber);
    }

    public int Delete(ICustomError customError)
    {
      return m_customErrorTable.Delete(customError);
    }

    public void Save(ICustomError customError)
    {
      m_customErrorTable.Save(customError);
    }

    public int GetCount(DateTime from, DateTime to)
    {
			return m_eventLogMessageTable.GetCount(from, to);
    }

    public int GetCount(DateTime from, DateTime to, List<string> sources)
    {
			return m_eventLogMessageTable.GetCount(from, to, sources);
    }

    public int Delete(DateTime to)
    {
			return m_eventLogMessageTable.Delete(to);
    }

    public int Delete(DateTime from, DateTime to)
    {
			return m_eventLogMessageTable.Delete(from, to);
    }
    #endregion

    #region IRobViewTableBroker Members

    public ITableStatus GetStatus()
    {
			// Only the message table is asked for status; the custom error table is not consulted.
			return this.m_eventLogMessageTable.GetEventLogStatus();
    }

    public IList GetTop(int number)
    {
      // The explicit cast succeeds only when the returned object also implements the non-generic
      // IList, as List<T> and arrays do; otherwise it throws InvalidCastException.
      return (IList)GetTopEventLogMessages(number);
    }

    #endregion
  }	
}
