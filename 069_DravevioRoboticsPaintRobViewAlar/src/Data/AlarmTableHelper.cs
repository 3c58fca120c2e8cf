/*
 * Reads and writes alarm state history through AlarmContext, shared through the lazily created
 * Current instance. After a database failure, SetDbError raises a database alarm, and the next ten
 * calls to the public methods skip the database and return neutral results. The call after those
 * tries again, and if it succeeds, ClearDbError clears both the flag and the alarm. A successful
 * save also starts a background clean of old events and unused descriptions, at most every two
 * hours.
 */
using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Model;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Data
{
	internal class AlarmTableHelper
	{
		private static AlarmTableHelper _current;
		private bool _dbError;
		private int _retryDbInCount = 10;
		private bool _dbCleanupRunning;
		/// <summary>
		/// MinValue makes the first successful save start a clean.
		/// </summary>
		private DateTime _lastDbClean = DateTime.MinValue;
		/// <summary>
		/// Replaces the shared instance; the public methods are virtual, so a subclass can be put
		/// in place here.
		/// </summary>
		internal static void SetCurrent(AlarmTableHelper current)
		{
			AlarmTableHelper._current = current;
		}
		public static AlarmTableHelper Current
		{
			get
			{
				if (AlarmTableHelper._current == null)
				{
					AlarmTableHelper._current = new AlarmTableHelper();
				}
				return AlarmTableHelper._current;
			}
		}
		public virtual AlarmState GetPreviousStateForAlarm(int alarmDescriptionId, out DateTime receivedTime)
		{
			AlarmState result = AlarmState.Normal;
			receivedTime = DateTime.MinValue;
			// While calls are being skipped, the state is Unkown and receivedTime stays MinValue.
			if (this._dbError && this._retryDbInCount > 0)
			{
				this._retryDbInCount--;
				return AlarmState.Unkown;
			}
			try
			{
				using (AlarmContext context = AlarmContext.GetContext())
				{
					AlarmEvent alarmEvent = (from x in context.AlarmEvents
					where x.AlarmDescriptionId == alarmDescriptionId
					orderby x.TimeStamp descending
					select x).FirstOrDefault<AlarmEvent>();
					// With no event the alarm counts as Normal. receivedTime is set only for
					// states above Normal: for example, if the newest event is Acknowledge at
					// 10:05, the result is Acknowledge with the time of the newest event above
					// Normal, here 10:05.
					if (alarmEvent != null)
					{
						result = alarmEvent.State;
						if (alarmEvent.State == AlarmState.Unacknowledged)
						{
							receivedTime = alarmEvent.TimeStamp;
						}
						else if (alarmEvent.State > AlarmState.Normal)
						{
							AlarmEvent lastActiveEvent = (from x in context.AlarmEvents
							where x.AlarmDescriptionId == alarmDescriptionId && x.AlarmStateId > (int)AlarmState.Normal
							orderby x.TimeStamp descending
							select x).FirstOrDefault<AlarmEvent>();
							if (lastActiveEvent != null)
							{
								receivedTime = lastActiveEvent.TimeStamp;
							}
						}
					}
					// A successful read ends the error state and clears the database alarm, as in
					// the other methods.
					if (this._dbError)
					{
						this.ClearDbError();
					}
				}
			}
			catch (Exception data)
			{
				Internal.LogExceptionAsDebug(data);
				result = AlarmState.Unkown;
				this.SetDbError(data);
			}
			return result;
		}
		public virtual void SaveNewAlarmState(int alarmDescriptionId, AlarmState state, DateTime logTime)
		{
			// A skipped save is dropped, not queued, so that state change never reaches the
			// history.
			if (this._dbError && this._retryDbInCount > 0)
			{
				this._retryDbInCount--;
			}
			else
			{
				try
				{
					using (AlarmContext context = AlarmContext.GetContext())
					{
						// Events logged with no signed-in user carry NoUser.
						string user = "NoUser";
						if (DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView.API.UAS.CurrentUser != null)
						{
							user = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView.API.UAS.CurrentUser.Name;
						}
						AlarmEvent entity = new AlarmEvent
						{
							AlarmDescriptionId = alarmDescriptionId,
							AlarmStateId = (int)state,
							TimeStamp = logTime,
							User = user
						};
						context.AlarmEvents.Add(entity);
						context.SaveChanges();
						if (this._dbError)
						{
							this.ClearDbError();
						}
					}
					// Cleanup is considered only after a save has succeeded.
					this.RunHistoryCleanIfNeeded();
				}
				catch (Exception data)
				{
					this.SetDbError(data);
					Internal.LogExceptionAsDebug(data);
				}
			}
		}
		public virtual IEnumerable<AlarmEvent> GetHistory(int maxRows)
		{
			IQueryable<AlarmEvent> queryable = null;
			// Like the other methods, a skipped call counts down and returns an empty history.
			if (this._dbError && this._retryDbInCount > 0)
			{
				this._retryDbInCount--;
				return Enumerable.Empty<AlarmEvent>();
			}
			try
			{
				using (AlarmContext context = AlarmContext.GetContext())
				{
					queryable = (from x in context.AlarmEvents
					orderby x.TimeStamp descending
					select x).Take(maxRows);
					if (this._dbError)
					{
						this.ClearDbError();
					}
					return queryable.ToList<AlarmEvent>();
				}
			}
			catch (Exception data)
			{
				this.SetDbError(data);
				Internal.LogExceptionAsDebug(data);
			}
			// Reached only on failure; returns an empty history.
			return Enumerable.Empty<AlarmEvent>();
		}
		private void RunHistoryCleanIfNeeded()
		{
			if (this._dbCleanupRunning)
			{
				return;
			}
			// Runs at most once per two hours after the last successful clean; a failed clean
			// leaves _lastDbClean unchanged, so the next save tries again.
			if ((DateTime.Now - this._lastDbClean).TotalHours < 2)
			{
				return;
			}
			// Set before the task starts so that saves arriving in the meantime return early; the
			// finally block releases it whether the clean succeeds or fails.
			this._dbCleanupRunning = true;
			System.Threading.Tasks.Task.Run(delegate
			{
				try
				{
					using (AlarmContext context = AlarmContext.GetContext())
					{
						// The cutoff is today's midnight minus 30 days, so kept events can be up
						// to 30 days old plus the hours since midnight.
						DateTime cutoff = DateTime.Today - new TimeSpan(30, 0, 0, 0);
						context.Database.ExecuteSqlCommand("delete  from  [AlarmHistory].[dbo].[AlarmEvents] where [TimeStamp] < @p0", new object[]
						{
							cutoff
						});
					}
					using (AlarmContext context2 = AlarmContext.GetContext())
					{
						// Descriptions not used by any alarm AlarmManager currently holds are
						// removed, but only when no event row still refers to them.
						List<int> currentAlarmIds = AlarmManager.Instance.Alarms.Select((IAlarm x) => x.AlarmDescription.AlarmDescriptionId).ToList<int>();
						List<AlarmDescription> alarmDescs = (from x in context2.AlarmDescription
						where !currentAlarmIds.Contains(x.AlarmDescriptionId)
						select x).ToList<AlarmDescription>();
						foreach (AlarmDescription unusedDescription in alarmDescs)
						{
							int eventCount = (from x in context2.AlarmEvents
							where x.AlarmDescriptionId == unusedDescription.AlarmDescriptionId
							select x).Count<AlarmEvent>();
							if (eventCount == 0)
							{
								context2.AlarmDescription.Remove(unusedDescription);
								context2.SaveChanges();
							}
						}
					}
					// Recorded only when both steps succeed.
					this._lastDbClean = DateTime.Now;
				}
				catch (Exception data)
				{
					Internal.LogExceptionAsDebug(data);
					this.SetDbError(data);
				}
				finally
				{
					this._dbCleanupRunning = false;
				}
			});
		}
		public virtual DateTime GetLastClearedTime(int alarmDescriptionId)
		{
			DateTime result = DateTime.MinValue;
			if (this._dbError && this._retryDbInCount > 0)
			{
				this._retryDbInCount--;
				return result;
			}
			try
			{
				using (AlarmContext context = AlarmContext.GetContext())
				{
					// The newest ReturnUnacknowledged event gives the cleared time; the result is
					// MinValue when there is no such event or the call was skipped.
					AlarmEvent alarmEvent = (from x in context.AlarmEvents
					where x.AlarmDescriptionId == alarmDescriptionId && x.AlarmStateId == (int)AlarmState.ReturnUnacknowledged
					orderby x.TimeStamp descending
					select x).FirstOrDefault<AlarmEvent>();
					if (alarmEvent != null)
					{
						result = alarmEvent.TimeStamp;
					}
					if (this._dbError)
					{
						this.ClearDbError();
					}
				}
			}
			catch (Exception data)
			{
				Internal.LogExceptionAsDebug(data);
				this.SetDbError(data);
			}
			return result;
		}
		private void ClearDbError()
		{
			this._dbError = false;
			AlarmManager.Instance.ClearDatabaseAlarm();
		}
		/// <summary>
		/// Each failure restarts the count at 10 and reports the exception through AlarmManager's
		/// database alarm.
		/// </summary>
		private void SetDbError(Exception ex)
		{
			this._dbError = true;
			this._retryDbInCount = 10;
			AlarmManager.Instance.AddDatabaseAlarm(ex);
		}
	}
}
