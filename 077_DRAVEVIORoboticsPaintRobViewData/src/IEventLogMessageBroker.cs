using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog
{
  /// <summary>
  /// Storage contract for event log messages and custom error texts. It extends IRobViewTableBroker
  /// with queries by time range.
  /// </summary>
  public interface IEventLogMessageBroker : IRobViewTableBroker
  {
    void Save(IEventLogMessage eventLogMessage);
    IList<string> GetSources();
    /// <summary>
    /// Checks by source, timestamp and number together, so callers can skip messages that are
    /// already stored.
    /// </summary>
    bool Exist(string source, DateTime timestamp, int number);
    IList<IEventLogMessage> GetTopEventLogMessages(int topCount);
    IList<IEventLogMessage> Get(DateTime from, DateTime to);
		
    /// <summary>
		/// Multiple IEventLogMessages from <paramref name="from"/> to <paramref name="to"/> with
		/// the specified <paramref name="filter"/>. 
		/// </summary>
		IList<IEventLogMessage> Get(DateTime from, DateTime to, string filter);

    /// <summary>
    /// Sets the status for all EventLogMessages recorded between <paramref name="from"/> and <paramref name="to"/>
    /// </summary>
    int SetStatus(DateTime from, DateTime to, EventLogMessageState newState);

    /// <summary>
		/// Multiple IEventLogMessages from <paramref name="from"/> to <paramref name="to"/> with
		/// the specified <paramref name="filter"/>. 
		/// </summary>
    int Delete(DateTime from, DateTime to, string filter);
    /// <summary>
    /// Custom error texts are looked up by ErrorNumber, not by Id.
    /// </summary>
    ICustomError GetCustomErrorByErrorNumber(int errorNumber);
    int Delete(ICustomError m_customError);
    void Save(ICustomError m_customError);
    int GetCount(DateTime from, DateTime to);
    /// <summary>
    /// Counts only messages in the time range that come from the listed sources.
    /// </summary>
    int GetCount(DateTime from, DateTime to, List<string> sources);
  }
}
