/*
 * Builds alarm history records from stored AlarmEvent entries, either into the bindable
 * AlarmEvents collection or into a CSV file. Both paths group events by AlarmDescriptionId and
 * look up the matching IAlarm in the AlarmManager given to the constructor. They then split each
 * group's events, in time order, into records that each start at an Unacknowledged event.
 * UpdateAlarmHistoryList reads from AlarmTableHelper.Current.GetHistory(1000), while ExportToFile
 * reads every event from a new AlarmContext. The Async variants run the synchronous method on a
 * thread pool thread and report failures through the returned task.
 */
namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Vm
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Data;
    using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Model;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

    #endregion

    internal class AlarmManagerHistoryVm : BindableBase
    {
        #region Fields

        /// <summary>
        /// Only changed inside the BeginInvoke callback of UpdateAlarmHistoryList, where it is
        /// cleared and refilled as a whole.
        /// </summary>
        private ObservableCollection<AlarmHistoryVm> _alarmEvents = new ObservableCollection<AlarmHistoryVm>();
        /// <summary>
        /// Supplies the AlarmDescription for each history group; events whose id matches no alarm
        /// here are logged and left out of both the list and the export.
        /// </summary>
        private AlarmManager alarmManager;

        #endregion

        #region Constructors and Destructors

        public AlarmManagerHistoryVm(AlarmManager alarmManager)
        {
            this.alarmManager = alarmManager;
        }

        #endregion

        #region Properties

        public ObservableCollection<AlarmHistoryVm> AlarmEvents
        {
            get
            {
                return _alarmEvents;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// File.Create replaces any existing file, so each export starts from an empty file. The
        /// header row is written first, followed by one row for each history record.
        /// </summary>
        public void ExportToFile(string fileName)
        {
            using (StreamWriter fileStream = new StreamWriter(File.Create(fileName)))
            {
                using (var alarmContext = AlarmContext.GetContext())
                {
                    // The column order here must match the order of the fields in WriteAlarm, or
                    // values land under the wrong headings.
                    fileStream.Write("Name");
                    fileStream.Write(",");
                    fileStream.Write("ReceivedTime");
                    fileStream.Write(",");
                    fileStream.Write("ClearedTime");
                    fileStream.Write(",");
                    fileStream.Write("AcknowledgeTime");
                    fileStream.Write(",");
                    fileStream.Write("Duration");
                    fileStream.Write(",");
                    fileStream.Write("Title");
                    fileStream.Write(",");
                    fileStream.Write("Source");
                    fileStream.WriteLine();

                    // Group by AlarmDescription
                    foreach (IGrouping<int, AlarmEvent> group in alarmContext.AlarmEvents.OrderByDescending(x => x.TimeStamp).GroupBy(h => h.AlarmDescriptionId))
                    {
                        // A group from GroupBy always has at least one element, so first is not
                        // null here.
                        AlarmEvent first = group.FirstOrDefault();
                        // A linear search of the manager's alarms is made once for each group.
                        IAlarm alarm = this.alarmManager.Alarms.FirstOrDefault(x => x.AlarmDescription.AlarmDescriptionId == first.AlarmDescriptionId);
                        if (alarm != null)
                        {
                            AlarmHistoryVm alarmDescriptionHistory = null;
                            // Events are replayed oldest first. Each Unacknowledged event closes
                            // the open record and opens a new one, and events before the first
                            // Unacknowledged event are dropped because no record is open. Example:
                            // Acknowledge, Unacknowledged, Acknowledge, Normal, Unacknowledged
                            // gives two rows, one for the middle three events and one for the
                            // last.
                            foreach (AlarmEvent alarmHistoryEvent in group.OrderBy(x => x.TimeStamp))
                            {
                                if (alarmHistoryEvent.State == AlarmState.Unacknowledged)
                                {
                                    if (alarmDescriptionHistory != null)
                                    {
                                        WriteAlarm(fileStream, alarmDescriptionHistory);
                                    }

                                    // The opening event is passed to the constructor here and is
                                    // then also passed to AddEvent just below in the same loop
                                    // pass.
                                    alarmDescriptionHistory = new AlarmHistoryVm(alarmHistoryEvent, alarm.AlarmDescription);
                                }

                                if (alarmDescriptionHistory != null)
                                {
                                    alarmDescriptionHistory.AddEvent(alarmHistoryEvent);
                                }
                            }

                            // the last alarm is maybe not written so do that now.
                            if (alarmDescriptionHistory != null)
                            {
                                // Records are written only when the next Unacknowledged event
                                // closes them, so the record still open at the end of the group
                                // has to be written here.
                                WriteAlarm(fileStream, alarmDescriptionHistory);
                            }
                        }
                        else
                        {
                            // The group is skipped. The export continues with the next description
                            // id.
                            Internal.LogDebugMessage("Alarm History", "AlarmDescription is missing for alarm id: " + first.AlarmDescriptionId.ToString());
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// The TaskCompletionSource result is always null, so callers can only await completion.
        /// Any exception thrown by ExportToFile faults the returned task instead of being lost on
        /// the pool thread.
        /// </summary>
        public Task ExportToFileAsync(string fileName)
        {
            TaskCompletionSource<Task> tcs = new TaskCompletionSource<Task>();
            Task.Run(() =>
            {
                try
                {
                    this.ExportToFile(fileName);
                    tcs.SetResult(null);
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });

            return tcs.Task;
        }

        public void UpdateAlarmHistoryList()
        {
            List<AlarmHistoryVm> alarmEvents = new List<AlarmHistoryVm>();
            
            // A null result leaves the list empty, so the callback below still clears the
            // displayed history.
            IEnumerable<AlarmEvent> alarmHistoryEvents = AlarmTableHelper.Current.GetHistory(1000);
            if (alarmHistoryEvents != null)
            {
                // Group by AlarmDescription
                foreach (IGrouping<int, AlarmEvent> group in alarmHistoryEvents.GroupBy(h => h.AlarmDescriptionId))
                {
                    AlarmEvent first = group.FirstOrDefault();
                    IAlarm alarm = this.alarmManager.Alarms.FirstOrDefault(x => x.AlarmDescription.AlarmDescriptionId == first.AlarmDescriptionId);
                    if (alarm != null)
                    {
                        AlarmHistoryVm alarmDescriptionHistory = null;
                        foreach (AlarmEvent alarmHistoryEvent in group.OrderBy(x => x.TimeStamp))
                        {
                            if (alarmHistoryEvent.State == AlarmState.Unacknowledged)
                            {
                                if (alarmDescriptionHistory != null)
                                {
                                    alarmEvents.Add(alarmDescriptionHistory);
                                }

                                alarmDescriptionHistory = new AlarmHistoryVm(alarmHistoryEvent, alarm.AlarmDescription);
                            }

                            if (alarmDescriptionHistory != null)
                            {
                                alarmDescriptionHistory.AddEvent(alarmHistoryEvent);
                            }
                        }

                        // the last alarm is maybe not added so do that now.
                        if (alarmDescriptionHistory != null)
                        {
                            // The record still open when the group ends has not yet been added, so
                            // it is added here.
                            alarmEvents.Add(alarmDescriptionHistory);
                        }
                    }
                    else
                    {
                        Internal.LogDebugMessage("Alarm History", "AlarmDescription is missing for alarm id: " + first.AlarmDescriptionId.ToString());
                    }
                }
            }

            // The records are built on the calling thread. Only the swap into the bound collection
            // goes through BeginInvoke, ordered with the newest ReceivedTime first.
            BindableBase.BeginInvoke(() =>
                                     {
                                         _alarmEvents.Clear();
                                         foreach (AlarmHistoryVm alarmHistoryVm in alarmEvents.OrderByDescending(x => x.ReceivedTime))
                                         {
                                             _alarmEvents.Add(alarmHistoryVm);
                                         }
                                     });

        }

        /// <summary>
        /// This uses the same wrapper pattern as ExportToFileAsync: the refresh runs on the thread
        /// pool, and its exceptions surface on the returned task.
        /// </summary>
        public Task UpdateAlarmHistoryListAsync()
        {
            TaskCompletionSource<Task> tcs = new TaskCompletionSource<Task>();
            Task.Run(() =>
                     {
                         try
                         {
                             this.UpdateAlarmHistoryList();
                             tcs.SetResult(null);
                         }
                         catch (Exception e)
                         {
                             tcs.SetException(e);
                         }
                     });

            return tcs.Task;
        }
        #endregion

        #region Methods

        /// <summary>
        /// The text fields go through CsvField so that commas or quotes in them cannot split a row.
        /// The time and duration values are written without that escaping.
        /// </summary>
        private static void WriteAlarm(StreamWriter fileStream, AlarmHistoryVm alarmHistoryVm)
        {
            fileStream.Write(CsvField(alarmHistoryVm.Name));
            fileStream.Write(",");
            fileStream.Write(alarmHistoryVm.ReceivedTime);
            fileStream.Write(",");
            fileStream.Write(alarmHistoryVm.ClearedTime);
            fileStream.Write(",");
            fileStream.Write(alarmHistoryVm.AcknowledgeTime);
            fileStream.Write(",");
            fileStream.Write(alarmHistoryVm.AlarmDuration);
            fileStream.Write(",");
            fileStream.Write(CsvField(alarmHistoryVm.Title));
            fileStream.Write(",");
            fileStream.Write(CsvField(alarmHistoryVm.Source));
            fileStream.WriteLine();
        }

        /// <summary>
        /// A value is quoted only if it contains a comma, a quote or a line break, and inner quotes
        /// are doubled. Example: a,"b becomes "a,""b". Convert.ToString turns a null object into an
        /// empty string.
        /// </summary>
        private static string CsvField(object value)
        {
            string text = Convert.ToString(value);
            if (text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
            {
                return text;
            }

            return "\"" + text.Replace("\"", "\"\"") + "\"";
        }

        #endregion
    }
}
