using DRAVEVIO.Robotics.Paint.RobView.Configuration;
using DRAVEVIO.Robotics.Paint.RobView.Database.ChangeLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.ChangeLog;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace DRAVEVIO.Robotics.Paint.RobView
{
    /// <summary>
    /// Helper class for Change Logging
    /// </summary>
    class ChangeLog
    {
        private IChangeLogBroker m_changeLogBroker;

        /// <summary>
        /// Completes the task once after the given milliseconds; a period of -1 stops the timer
        /// from firing again.
        /// </summary>
        private static Task Delay(int milliseconds)
        {
            var tcs = new TaskCompletionSource<object>();
            Timer timer = null;
            timer = new Timer(_ => { tcs.SetResult(null); timer.Dispose(); });
            timer.Change(milliseconds, -1);
            return tcs.Task;
        }

        internal ChangeLog()
        {
            // The broker is fetched on a continuation 8000 ms after construction. Until then it
            // stays null and LogUserChange saves nothing.
            Task task = Delay(8000);
            task.ContinueWith(delegate {
                m_changeLogBroker = ChangeLogBrokerFactory.GetBroker();
                if (m_changeLogBroker == null)
                {
                    DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Operator.LogErrorMessage(true, "Change log", "Change logger could not be started. Please look in internal log for more details");
                }
            });
        }

        /// <summary>
        /// Logs the user ChangeLog 
        /// </summary>
        /// <param name="entries">the entries to log about that user did.</param>
        internal void LogUserChange(List<ChangeLogEntry> entries)
        {
            if (m_changeLogBroker != null)
            {
                foreach (ChangeLogEntry entry in entries)
                {
                    // With diff logging off, File entries are saved without old and new values.
                    // Other change types keep theirs.
                    if (!Config.LogDiff && entry.ChangeType == ChangeType.File)
                    {
                        entry.OldValue = null;
                        entry.NewValue = null;
                    }
                    m_changeLogBroker.Save(entry);
                }
            }
        }
    }
}
