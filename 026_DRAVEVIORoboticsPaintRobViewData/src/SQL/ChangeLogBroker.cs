/*
 * Wraps ChangeLogTable for callers of IChangeLogBroker and keeps the table's row count within
 * bounds. Most reads, writes and deletes pass straight through to the table. On every tenth Save,
 * a thread-pool work item reads the row count from sp_spaceused and deletes old rows once the
 * count is above 16000. ChangeLogStatus carries the row count and data size that the table
 * reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.ChangeLog;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.ChangeLog.SQL
{
	internal class ChangeLogBroker : IChangeLogBroker, IRobViewTableBroker
	{
		private readonly ChangeLogTable m_changeLogTable = new ChangeLogTable();
		/// <summary>
		/// Starts at 1 and is post-incremented in Save, so the cleanup check passes on the 10th,
		/// 20th and later saves made through this broker instance.
		/// </summary>
		private int m_insertCount = 1;
		private readonly int MAX_ROWS = 15000;
		private readonly int MAX_ROWS_BUFFER = 1000;
		private readonly int CHECK_ON_EVERY = 10;
		private bool m_runningCleanUP;

		public void Save(ChangeLogEntry changeLogEntry)
		{
			m_changeLogTable.Save(changeLogEntry);

			// Cleanup is skipped if this instance still has a cleanup running. The insert itself
			// is always done synchronously first.
			if (m_insertCount++ % CHECK_ON_EVERY == 0 && !m_runningCleanUP)
			{
				DoChangeLogCleanUp();
			}
		}

		public IList<ChangeLogEntry> Get(DateTime from, DateTime to)
		{
			return m_changeLogTable.Get(from, to);
		}

		public int GetCount(DateTime from, DateTime to)
		{
			return m_changeLogTable.GetCount(from, to);
		}


		private void DoChangeLogCleanUp()
		{
			m_runningCleanUP = true;
			// Runs in the background so that Save returns without waiting for statistics or
			// deletes. A null status counts as zero rows, which skips the cleanup.
			ThreadPool.QueueUserWorkItem(obj =>
			{
				ChangeLogStatus initialStatus = m_changeLogTable.GetChangeLogStatus();
				int count = initialStatus == null ? 0 : initialStatus.RowCount;
				Internal.LogInformationMessage("ChangeLog", "Found {0} number of ChangeLog rows", count);
				if (count > MAX_ROWS + MAX_ROWS_BUFFER)
				{
					// Large backlog. With more than 45000 rows, the 10000 oldest are deleted
					// repeatedly until at most 30000 remain. For example, 50000 rows become 40000
					// and then 30000, and the loop stops there.
					if (count > MAX_ROWS*3)
					{
						Internal.LogInformationMessage("ChangeLog", "Started to delete oldChangeLog rows");
						try
						{
							while (count > MAX_ROWS*2)
							{
								m_changeLogTable.Delete10KOldest();
								ChangeLogStatus status = m_changeLogTable.GetChangeLogStatus();
								// A null status ends the loop, since the count becomes 0.
								count = status == null ? 0 : status.RowCount;
							}
						}
						catch (Exception exception)
						{
							Internal.LogWarningMessage("ChangeLog", "Error while deleting oldChangeLog rows");
							Internal.LogException(exception);
						}
					}
					else
					{
						Internal.LogInformationMessage("ChangeLog", "Started to delete oldChangeLog rows");
						try
						{
							// Between 16001 and 45000 rows, one statement keeps only the newest
							// 15000 rows by timestamp; for example, 20000 rows become 15000.
							m_changeLogTable.DeleteOldest();
						}
						catch (Exception exception)
						{
							Internal.LogWarningMessage("ChangeLog", "Error while deleting oldChangeLog rows");
							Internal.LogException(exception);
						}
					}
				}
				// Reset even after a failed delete, because both delete paths catch their
				// exceptions. An exception from the status query skips this line and leaves the
				// flag set.
				m_runningCleanUP = false;
			});
		}

		public IList GetTop(int number)
		{
			return m_changeLogTable.GetTop(number);
		}

		public int Delete(DateTime from, DateTime to)
		{
			return m_changeLogTable.Delete(from, to);
		}

		public int Delete(DateTime to)
		{
			return m_changeLogTable.Delete(to);
		}

		public ITableStatus GetStatus()
		{
			return m_changeLogTable.GetChangeLogStatus();
		}
	}

	internal class ChangeLogStatus : ITableStatus
	{
		private int m_rowCount;
		private decimal m_sizeKb;

		public ChangeLogStatus()
		{
		}

		public ChangeLogStatus(int rowCount, decimal sizeKb)
		{
			m_rowCount = rowCount;
			m_sizeKb = sizeKb;
		}

		public int RowCount
		{
			get { return m_rowCount; }
		}

		public decimal SizeKb
		{
			get { return m_sizeKb; }
		}
	}
}
