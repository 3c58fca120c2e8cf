/*
 * Builds a DataTable of file versions for the history view by asking the replica's version control
 * for the history of a file or directory on a thread-pool thread, then turning each reported
 * version into a row. GetHistory resets the shared static state, creates the table and subscribes
 * git_FoundFile to the replica's found-file event before it queues the request. Each callback
 * fills a row under a lock and passes it to the form's SafeInsertRow through Invoke. Reaching the
 * row limit calls Cancel. Once the history call returns, Finished detaches the handler, sets Ready
 * and raises FinishedLoadingData with a null sender. All state is static, so only one load can be
 * tracked at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using System.Windows.Forms;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.VersionControl;
using System.Threading;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.VersionControlEditor
{
    /// <summary>
    /// DataSourceManager handles the datasource for the diff- and history view by running commands towards the VCS.
    /// </summary>
    internal static class DataSourceManager
    {
        /// <summary>
        /// Event for updating if the manager has loaded all needed files.
        /// </summary>
        internal static event EventHandler<DataSourceUpdateEventArgs> FinishedLoadingData;

        /// <summary>
        /// Cancel and Finished use this replica to detach the handler, so GetHistory must set it
        /// before either runs.
        /// </summary>
        private static IReplica _replica;
        private static VersionControlEditor _form;
        /// <summary>
        /// Counts rows inserted into the form during the current load; git_FoundFile compares it
        /// with NumberOfCommitsHistory to stop gathering.
        /// </summary>
        private static int _receivedVersions;
        /// <summary>
        /// Counts every row built in the current load, including one whose insert fails; rows
        /// numbered 100 and above get no images in the table.
        /// </summary>
        private static int _counter;

        internal static void GetHistory(IReplica replica, string path, VersionControlEditor form, bool directory)
        {
            // Reset flags
            _ready = false;
            _receivedVersions = 0;
            _counter = 0;

            _form = form;

            _replica = replica;

            // The deleted-file list is taken from the form at each load, so git_FoundFile matches
            // against the list current at that moment.
            deletedFiles = _form.GetListOfDeletedFiles();

            // Without a running VCS, Main is left as it was and the load is reported finished at
            // once.
            if (!API.Config.VersionControlRunning)
            {
                _ready = true;

                if (FinishedLoadingData != null)
                {
                    FinishedLoadingData(null, new DataSourceUpdateEventArgs(true));
                }
                return;
            }

            // Each load gets a fresh table, so rows from an earlier load are not carried over.
            CreateNewTableAndColumns();

            // The handler is attached before the work item is queued, so early versions are not
            // missed; Finished and Cancel remove it again.
            _replica.VersionControlFoundFileInHistory += new EventHandler<PluginAPI.Replicator.VersionControl.VersionControlFoundFileInHistoryEventArgs>(git_FoundFile);

            // The directory flag is passed through as the second argument; the two branches are
            // otherwise identical.
            if (directory)
            {
                ThreadPool.QueueUserWorkItem((object obj) =>
                {
                    // This blocks the pool thread while versions arrive through git_FoundFile.
                    // Finished then runs on this same thread, so FinishedLoadingData handlers are
                    // not on the UI thread.
                    _replica.VersionControlGetHistory(path, true);
                    Finished();
                });
            }
            else
            {
                ThreadPool.QueueUserWorkItem((object obj) =>
                {
                    _replica.VersionControlGetHistory(path, false);
                    Finished();
                });
            }
        }

        /// <summary>
        /// Get or set the number of shown commits in history view
        /// </summary>
        internal static int? NumberOfCommitsHistory
        {
            // Null means no limit, and git_FoundFile then never calls Cancel.
            get { return _numberOfCommitsHistory; }
            set { _numberOfCommitsHistory = value; }
        }

        internal static int DefaultNumberOfCommitsHistory
        {
            get { return _defaultNumberOfCommitsHistory; }
        }

        /// <summary>
        /// Ready flag
        /// </summary>
        internal static bool Ready
        {
            get
            {
                // Set false at the start of GetHistory and true again by Finished or by the path
                // taken when no VCS is running.
                return _ready;
            }
        }

        /// <summary>
        /// Gets the main table.
        /// </summary>
        internal static DataTable Main { get; set; }

        /// <summary>
        /// Stops the gathering of versions.
        /// </summary>
        internal static void Cancel()
        {
            // Before the first GetHistory, _replica is null and Cancel does nothing.
            if (_replica != null)
            {
                _replica.VersionControlCancelFileHistory();
                _replica.VersionControlFoundFileInHistory -= new EventHandler<PluginAPI.Replicator.VersionControl.VersionControlFoundFileInHistoryEventArgs>(git_FoundFile);
            }
        }

        internal static void Finished()
        {
            _replica.VersionControlFoundFileInHistory -= new EventHandler<PluginAPI.Replicator.VersionControl.VersionControlFoundFileInHistoryEventArgs>(git_FoundFile);
            _ready = true;
            if (FinishedLoadingData != null)
            {
                FinishedLoadingData(null, new DataSourceUpdateEventArgs(true));
            }
        }
        #region Private methods

        /// <summary>
        /// Creates the main table and the columns.
        /// </summary>
        private static void CreateNewTableAndColumns()
        {
            Main = new System.Data.DataTable();

            // Source and Restore hold images; the other columns are added without a type and so
            // default to string.
            Main.Columns.Add(SourceColumnName, typeof(System.Drawing.Image));
            Main.Columns.Add(UserColumnName);
            Main.Columns.Add(DateColumnName);
            Main.Columns.Add(PathColumnName);
            Main.Columns.Add(CommentColumnName);
            Main.Columns.Add(RestoreColumnName, typeof(System.Drawing.Image));
            Main.Columns.Add(ShaColumnName);
            // Deleted holds the text "True" or "False", and VersionControlDataGridView compares it
            // as a string.
            Main.Columns.Add(DeletedColumnName);
        }

        private static bool _ready = true;
        private static int? _numberOfCommitsHistory = 100;
        private static readonly int _defaultNumberOfCommitsHistory = 100;

        /// <summary>
        /// VersionControlDataGridView reads these same column names to find its cells.
        /// </summary>
        internal static string SourceColumnName = "Source";
        internal static string UserColumnName = "User";
        internal static string DateColumnName = "Date";
        internal static string PathColumnName = "Path";
        internal static string CommentColumnName = "Comment";
        internal static string RestoreColumnName = "Restore";
        internal static string ShaColumnName = "SHA";
        internal static string DeletedColumnName = "Deleted";
        private static IList<string> deletedFiles;
        /// <summary>
        /// Serialises git_FoundFile callbacks so the counters and row inserts do not interleave.
        /// </summary>
        private static object lockObject = new object();

        private static void git_FoundFile(object sender, PluginAPI.Replicator.VersionControl.VersionControlFoundFileInHistoryEventArgs e)
        {
            lock (lockObject)
            {
                DataRow dsNewRow = Main.NewRow();

                dsNewRow[UserColumnName] = e.VersionControlFile.AuthorName;
                dsNewRow[DateColumnName] = e.VersionControlFile.LastModified.LocalDateTime.ToString();
                dsNewRow[PathColumnName] = e.VersionControlFile.FilePath;
                dsNewRow[CommentColumnName] = e.VersionControlFile.Comment;

                // A case-insensitive path match against the form's deleted-file list chooses
                // between the Restore icon and the Deleted flag.
                if (deletedFiles.Any(x => x.ToLowerInvariant() == e.VersionControlFile.FilePath.ToLowerInvariant()))
                {
                    // Only the first 100 rows of a load (counter values 0 to 99) get images. For
                    // example, the 150th row has empty Restore and Source cells, which the grid's
                    // OnRowsAdded then fills from Deleted and User.
                    if (_counter < _defaultNumberOfCommitsHistory)
                    {
                        dsNewRow[RestoreColumnName] = Properties.Resources.undo;
                    }
                    dsNewRow[DeletedColumnName] = "True";
                }
                else
                {
                    if (_counter < _defaultNumberOfCommitsHistory)
                    {
                        dsNewRow[RestoreColumnName] = Properties.Resources.save32;
                    }
                    dsNewRow[DeletedColumnName] = "False";
                }

                dsNewRow[ShaColumnName] = e.VersionControlFile.VersionId;

                if (_counter < _defaultNumberOfCommitsHistory)
                {
                    if (e.VersionControlFile.AuthorName == "External" || e.VersionControlFile.AuthorName == "Initial")
                    {
                        dsNewRow[SourceColumnName] = Properties.Resources.Robot;
                    }
                    else if (e.VersionControlFile.AuthorName == "Unknown")
                    {
                        dsNewRow[SourceColumnName] = Properties.Resources.question32;
                    }
                    else if (e.VersionControlFile.AuthorName == "No User")
                    {
                        dsNewRow[SourceColumnName] = Properties.Resources.nouser32;
                    }
                    else
                    {
                        dsNewRow[SourceColumnName] = Properties.Resources.user32;
                    }
                }

                // The counter is incremented before the insert, so a row lost to a disposed form
                // is still counted.
                _counter++;
                try
                {
                    // Invoke runs SafeInsertRow on the UI thread and waits for it, with lockObject
                    // held throughout.
                    _form.Invoke(new VersionControlEditor.SafeInsertRowDelegate(_form.SafeInsertRow), new object[] { dsNewRow });
                    // With the limit at 100, the 100th successful insert brings _receivedVersions
                    // to 100 and calls Cancel, which also detaches this handler.
                    if (_numberOfCommitsHistory.HasValue)
                    {
                        _receivedVersions++;
                        if (_receivedVersions >= _numberOfCommitsHistory.GetValueOrDefault() && _numberOfCommitsHistory.HasValue)
                        {
                            Cancel();
                        }
                    }
                }
                catch (ObjectDisposedException)
                {
                    // Form was probably closed, do nothing
                    return;
                } 
            }
        }
        #endregion
    }
}
