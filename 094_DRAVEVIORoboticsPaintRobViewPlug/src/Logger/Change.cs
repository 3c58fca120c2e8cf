using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.ChangeLog;
namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger
{
    /// <summary>
    /// Used to log changes made in RobView, this is differentiated into two different categories 
    /// data and configuration and file.
    /// </summary>
    public static class Change
    {
        /// <summary>
        /// Any non static class that Logs a change inside the static class will be transmitted to the 
        /// internal of RobView so it can inform other plugins or initiate some task
        /// </summary>
        public static event ChangeLogOccured OnChangeLog;
        /// <summary>
        /// Any non static class that Logs a change inside the static class will be transmitted to the 
        /// internal of RobView so it can inform other plugins or initiate some task
        /// </summary>
        public static event FileChangeDelegate OnFileChange;
        /// <summary>
        /// Logs a data change made in RobView
        /// </summary>
        /// <param name="signalName">Name of Change</param>
        /// <param name="description">Description of change</param>
        public static void LogDataChange(string signalName, string description)
        {
            // Without a source, the source becomes the active plugin's name, or "No Active Plugin"
            // when none is active, via the four-argument overload.
            LogDataChange(signalName, description, null, null);
        }
        /// <summary>
        /// Logs a data change made in RobView
        /// </summary>
        /// <param name="source">change source</param>
        /// <param name="signalName">Name of Change</param>
        /// <param name="description">Description of change</param>
        public static void LogDataChange(string source, string signalName, string description)
        {
            LogDataChange(source, signalName, description, null, null);
        }

        /// <summary>
        /// Logs a data change made in RobView 
        /// </summary>
        /// <param name="signalName">Name of Change</param>
        /// <param name="description">Description of change</param>
        /// <param name="oldValue">Original value before change</param>
        /// <param name="newValue">Changed value after change</param>
        public static void LogDataChange(string signalName, string description, object oldValue, object newValue)
        {
            // The active plugin is resolved on the calling thread at the moment of logging, not
            // when the entry is dispatched later on the background task.
            var plugin = RobView.API.Plugins.GetActivePlugin();
            var source = plugin != null ? plugin.Name : "No Active Plugin";
            LogDataChange(source, signalName, description, oldValue, newValue, null);
        }

        /// <summary>
        /// Logs a data change made in RobView 
        /// </summary>
        /// <param name="source">change source</param>
        /// <param name="signalName">Name of Change</param>
        /// <param name="description">Description of change</param>
        /// <param name="oldValue">Original value before change</param>
        /// <param name="newValue">Changed value after change</param>
        public static void LogDataChange(string source, string signalName, string description, object oldValue, object newValue)
        {
            var plugin = RobView.API.Plugins.GetActivePlugin();
            // The active plugin name is appended to the caller's description even though an
            // explicit source was given, so callers of this overload always get a " plugin <name>"
            // suffix.
            description += " plugin " + (plugin != null ? plugin.Name : "No Active Plugin");
            LogDataChange(source, signalName, description, oldValue, newValue, null);
        }

        /// <summary>
        /// Logs the data change with reason given why the change was made.
        /// </summary>
        /// <param name="source">change source</param>
        /// <param name="signalName">Name of Change</param>
        /// <param name="description">Description of change</param>
        /// <param name="oldValue">Original value before change</param>
        /// <param name="newValue">Changed value after change</param>
        /// <param name="reason">reason why the change was made</param>
        public static void LogDataChange(string source, string signalName, string description, object oldValue, object newValue, string reason)
        {
            // Data and file changes share one queue and differ only by ChangeType; the signal name
            // is stored as the entry's ResourceName.
            LogUserChange(ChangeType.Data, source, signalName, description, oldValue, newValue, reason);
        }

        /// <summary>
        /// Logs a file change made in RobView
        /// </summary>
        /// <param name="filename">filename with the file path</param>
        /// <param name="description">description of the change</param>
        public static void LogFileChange(string filename, string description)
        {
            // This overload passes no source; the four-argument overload fills it from the active
            // plugin.
            LogFileChange(filename, description, null, null);
        }

        /// <summary>
        /// Logs a file change made in RobView
        /// </summary>
        /// <param name="source">source of the change</param>
        /// <param name="filename">filename with the file path</param>
        /// <param name="description">description of the change</param>
        public static void LogFileChange(string source, string filename, string description)
        {
            LogFileChange(source, filename, description, null, null);
        }

        /// <summary>
        /// Logs a file change made in RobView
        /// </summary>
        /// <param name="filename">filename with the file path</param>
        /// <param name="description">description of the change</param>
        /// <param name="oldValue">Original value before change</param>
        /// <param name="newValue">Changed value after change</param>
        public static void LogFileChange(string filename, string description, object oldValue, object newValue)
        {
            // Unlike the data variant, the description is left unchanged when the source comes
            // from the active plugin.
            var plugin = RobView.API.Plugins.GetActivePlugin();
            var source = plugin != null ? plugin.Name : "No Active Plugin";
            LogFileChange(source, filename, description, oldValue, newValue);
        }

        /// <summary>
        /// Logs a file change made in RobView
        /// </summary>
        /// <param name="source">source of the change</param>
        /// <param name="filename">filename with the file path</param>
        /// <param name="description">description of the change</param>
        /// <param name="oldValue">Original value before change</param>
        /// <param name="newValue">Changed value after change</param>
        public static void LogFileChange(string source, string filename, string description, object oldValue, object newValue)
        {
            LogFileChange(source, filename, description, oldValue, newValue, null);
        }

        /// <summary>
        /// Logs the file change with reason given why the change was made.
        /// </summary>
        /// <param name="source">source of the change</param>
        /// <param name="filename">filename with the file path</param>
        /// <param name="description">description of the change</param>
        /// <param name="oldValue">Original value before change</param>
        /// <param name="newValue">Changed value after change</param>
        /// <param name="reason">reason the change was made</param>
        public static void LogFileChange(string source, string filename, string description, object oldValue, object newValue, string reason)
        {
            LogUserChange(ChangeType.File, source, filename, description, oldValue, newValue, reason);
        }

        /// <summary>
        /// Raises OnFileChange synchronously on the calling thread; it does not go through the
        /// change log queue.
        /// </summary>
        internal static void LogFileChange(FileChangeArgs args)
        {
            try
            {
                // Checking for subscribers first avoids a NullReferenceException when no
                // subscriber is attached.
                if (OnFileChange != null)
                {
                    OnFileChange(args);
                }
            }
            catch (Exception ex)
            {
                // A subscriber exception is logged and swallowed, so later subscribers in the
                // invocation list are skipped but the caller is not interrupted.
                Internal.LogException(ex);
            }
        }
        /// <summary>
        /// Logs a user change made in the drawings that the
        /// users NameSpace is to be set to the ChangeType NameSpace
        /// </summary>
        /// <param name="changeType">Type of change. Dataname for instance</param>
        /// <param name="source">change source</param>
        /// <param name="resourceName">Name of resource that has been changed</param>
        /// <param name="description">Description of the change that has been made</param>
        /// <param name="oldValue">The original value before change</param>
        /// <param name="newValue">The value after change</param>
        private static void LogUserChange(ChangeType changeType, string source, string resourceName, string description, object oldValue, object newValue, string reason)
        {
            try
            {
                // Until the host internals exist, changes are dropped silently rather than queued.
                if (RobView.Internals != null)
                {
                    // The timestamp is taken when the change is logged, before the entry waits in
                    // the queue, so it stays accurate however late the task dispatches it.
                    DateTime time = DateTime.Now;

                    string userName = "No User";
                    if (RobView.API.UAS.CurrentUser != null)
                    {
                        userName = RobView.API.UAS.CurrentUser.Name;
                        // A remote user is appended after a comma, for example "Operator, Host2".
                        if (RobView.API.UAS.CurrentUser.RemoteUser != null)
                        {
                            userName += ", " + RobView.API.UAS.CurrentUser.RemoteUser;
                        }
                    }

                    try
                    {
                        ChangeLogEntry entry = new ChangeLogEntry();
                        entry.ChangeType = changeType;
                        entry.Source = source;
                        entry.ResourceName = resourceName;
                        entry.TimeStamp = time;
                        entry.UserName = userName;
                        entry.Description = description;
                        // Null values are stored as empty strings, which ToString treats as "no
                        // value" and leaves out of the diff section.
                        entry.OldValue = oldValue != null ? oldValue.ToString() : "";
                        entry.NewValue = newValue != null ? newValue.ToString() : "";
                        entry.Reason = reason;

                        // The list is shared with the background task in ReceiveEntries, so every
                        // access must hold this lock.
                        lock (_entries)
                        {
                            _entries.Add(entry);
                        }
                        // The event is set after the entry is added so the task never wakes to
                        // find an empty list for this entry; several Sets before a wait collapse
                        // into one wake-up, and that batch drains everything queued.
                        _newChangeLogsEvent.Set();
                  
                    }
                    catch (Exception ex)
                    {
                        Internal.LogException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }
        /// <summary>
        /// Used to receive the entries in the ChangeLog system
        /// and commit them to the Saver and Handler classes
        /// </summary>
        internal static List<ChangeLogEntry> ReceiveEntries()
        {
            // Returns null on timeout and a batch of one or more entries otherwise.
            var entries = new List<ChangeLogEntry>();

            // Waits at most 3000 ms so the task loop keeps cycling even when nothing is logged.
            if (_newChangeLogsEvent.WaitOne(3000, false))
            {
                lock (_entries)
                {
                    entries.AddRange(_entries);
                    // The list is copied and cleared under one lock, so each entry is handed out
                    // exactly once.
                    _entries.Clear();
                }
                return entries;
            }
            else
                return null;
        }

        /// <summary>A task thread</summary>
        public abstract class Task
        {
            /// <summary>
            /// The thread is created and started in the constructor, so Main may run before a
            /// derived constructor body has finished.
            /// </summary>
            public Thread t;

            public Task(string name)
            {
                t = new Thread(this.Main);
                t.Name = name;
                // Background threads do not keep the process alive at exit.
                t.IsBackground = true;
                t.Start();
            }
            public Task()
                : this("Logging Task")
            {
            }
            ~Task()
            {
            }


            public ThreadPriority Priority
            {
                get { return t.Priority; }
                set { t.Priority = value; }
            }
            public abstract void Main();
        }


        /// <summary>
        /// A helper task class that will run in its own thread and wait for
        /// entries in the change log to be handled by the change log 
        /// handler and Saver. If there are any entries the handler and saver will be called
        /// and the entries will be re-dispached to plugins.
        /// </summary>
        private class ChangeLogTask : Task
        {
            public ChangeLogTask()
                : base("ChangeLog Task")
            {
            }

            /// <summary>
            /// Runs forever; every failure is caught so one bad batch cannot stop later
            /// dispatching.
            /// </summary>
            public override void Main()
            {
                while (true)
                {
                    try
                    {
                        List<ChangeLogEntry> entries = ReceiveEntries();

                        if (entries != null)
                        {
                            // Locking on the task instance keeps host logging and subscriber
                            // notification of one batch together.
                            lock (this)
                            {
                                // The host records the batch before plugins are notified, so
                                // subscribers see entries that are already stored.
                                RobView.Internals.LogUserChange(entries);

                                if (OnChangeLog != null)
                                    OnChangeLog(entries);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The failure goes to the internal log and a forced operator warning;
                        // entries in the failed batch are not retried.
                        Internal.LogException(ex);
                        Operator.LogWarningMessage(true, "Change log",
                            Translation.GetString("Unable to log change log message to database, see internal log for details"));
                    }

                    // The pause lets more entries accumulate, so changes arrive in batches of up
                    // to about half a second.
                    Thread.Sleep(500);
                }

            }
        }

        /// <summary>
        /// Static initialization starts the task thread the first time the Change class is used.
        /// </summary>
        private static ChangeLogTask _changeLogTask = new ChangeLogTask();

        private static List<ChangeLogEntry> _entries = new List<ChangeLogEntry>();
        private static AutoResetEvent _newChangeLogsEvent = new AutoResetEvent(false);

        public delegate void ChangeLogOccured(List<ChangeLogEntry> entries);
        public delegate void FileChangeDelegate(FileChangeArgs args);
    }
}
