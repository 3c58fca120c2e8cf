using System;
using System.Collections;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.ChangeLog;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.ChangeLog
{
	/// <summary>
	/// A chnage log broker is an helper class that handles opertaions on a change log table in the database.
	/// A Change Log Broker can be accessed by the <see cref="ChangeLogBrokerFactory.GetBroker"/>
	/// </summary>
	public interface IChangeLogBroker : IRobViewTableBroker
	{
		/// <summary>
		/// Saves the specified change log entry to the database
		/// </summary>
		/// <param name="changeLogEntry">The change log entry.</param>
		void Save(ChangeLogEntry changeLogEntry);

		/// <summary>
		/// Gets a collection of change log entries from the database with a timestamp property between <paramref name="from"/> and <paramref name="to"/>
		/// </summary>
		/// <param name="from">The form timestamp.</param>
		/// <param name="to">The to timestamp.</param>
		/// <returns>A collection of the change log entries</returns>
		IList<ChangeLogEntry> Get(DateTime from, DateTime to);

		/// <summary>
		/// Gets the number of change log entries in the database with a timestamp between <paramref name="from"/> and <paramref name="to"/>.
		/// </summary>
		/// <param name="from">The timestamp from when to start counting.</param>
		/// <param name="to">The timestamp from when to stop counting.</param>
		/// <returns>Number of count log entries</returns>
		int GetCount(DateTime from, DateTime to);
	}
}
