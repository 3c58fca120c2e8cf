/*
 * Logs file changes made through the replica layer by handling its before and after events for
 * put, delete and rename, showing save progress in the main window and writing change log entries.
 * For a put with diff logging on, BeforePut snapshots the cached file into a dictionary, and
 * AfterPut queues a thread-pool job that takes that snapshot, reads the new file, diffs the two
 * texts and logs the removed and inserted parts. The dictionary is shared between the event thread
 * and pool threads, so every access is locked. Dispose must be called to detach the handlers the
 * constructor attaches.
 */
using DRAVEVIO.Robotics.Paint.IO.FileSystem;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache;
using DRAVEVIO.Robotics.Paint.RobView.Configuration;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using DRAVEVIO.Robotics.Paint.RobView.Replica;
using DRAVEVIO.Robotics.Paint.RobView.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Controls;

namespace DRAVEVIO.Robotics.Paint.RobView
{
    class ReplicaChangeLog : IDisposable
    {
        /// <summary>
        /// Pre-put snapshots keyed by CreateKey; BeforePut adds or overwrites an entry and
        /// WriteToChangeLog removes it when it uses it.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.IO.MemoryStream> beforePutStreams = new Dictionary<string, MemoryStream>();
        /// <summary>
        /// 512,000 bytes; files of this size or larger get no snapshot, so their later AfterPut
        /// logs a change without a diff.
        /// </summary>
        long fileSize500KB = 1024 * 500;
        
        public ReplicaChangeLog()
        {
            // The events are static, so the factory keeps this instance reachable and calling it
            // until Dispose removes the same handlers.
            RobViewReplicaFactory.AfterPut += new EventHandler<ReplicaUpdateEventArgs>(RobViewReplicaFactory_AfterPut);
            RobViewReplicaFactory.BeforePut += new EventHandler<ReplicaUpdateEventArgs>(RobViewReplicaFactory_BeforePut);
            RobViewReplicaFactory.BeforeDelete += new EventHandler<ReplicaUpdateEventArgs>(RobViewReplicaFactory_BeforeDelete);
            RobViewReplicaFactory.AfterDelete += new EventHandler<ReplicaUpdateEventArgs>(RobViewReplicaFactory_AfterDelete);
            RobViewReplicaFactory.BeforeRename += new EventHandler<ReplicaUpdateEventArgs>(RobViewReplicaFactory_BeforeRename);
            RobViewReplicaFactory.AfterRename += new EventHandler<ReplicaUpdateRenameEventArgs>(RobViewReplicaFactory_AfterRename);
        }

        private void RobViewReplicaFactory_BeforePut(object sender, ReplicaUpdateEventArgs e)
        {
            if (Config.LogDiff)
            {
                // With diff logging on, a directory put returns before the progress indicator is
                // set; with it off, directories still show progress.
                if (e.IsDir) { return; }
                // Strict comparison: a file of exactly 512,000 bytes is skipped with a warning.
                if (e.StreamSize < fileSize500KB)
                {
                    try
                    {
                        // Only ReplicaException is caught here; on that failure no snapshot is
                        // stored and the later diff falls back to a no-diff entry.
                        MemoryStream snapshot = GetStream(e);
                        lock (beforePutStreams)
                        {
                            beforePutStreams[CreateKey(e)] = snapshot;
                        }

                    }
                    catch (ReplicaException ex)
                    {
                        Logger.Internal.LogException(ex);
                    }
                }
                else
                {
                    Logger.Internal.LogWarningMessage("ReplicaChangeLog", String.Format("Could not put {0} in to dictonary the file is to large size: {1}", CreateKey(e), e.StreamSize));
                }
            }
            SetSaveProgress(true, "Started saving file " + e.Name + " to " + e.CacheId);
        }

        private void RobViewReplicaFactory_AfterPut(object sender, ReplicaUpdateEventArgs e)
        {
            SetSaveProgress(false, e.Name + " have been saved to " + e.CacheId);
            if (Config.LogDiff)
            {
                if (e.IsDir) { return; }
                // The diff runs on a pool thread so the event caller is not held up; the snapshot
                // must already be in the dictionary from BeforePut.
                ThreadPool.QueueUserWorkItem((obj) => WriteToChangeLog(e));
            }
            else
            {
                // Without diff logging, a put only gets a generic entry with no old or new values.
                Change.LogFileChange(e.CacheId, e.Path, "The file has been changed");
            }
        }

        /// <summary>
        /// Returns an empty string for a null stream; closing the reader also closes the stream
        /// passed in.
        /// </summary>
        private string GetText(MemoryStream stream)
        {
            if (stream == null) { return ""; }
            StreamReader reader = null;
            try
            {
                reader = new StreamReader(stream); 
                return reader.ReadToEnd();

            }
            finally
            {
                if( reader != null)
                    reader.Close();
            }
        }



        private string[] GetTextLines(string text)
        {
            // Splits on '\n' only, so Windows line ends keep their '\r': "a\r\nb" gives "a\r" and
            // "b".
            return text.Split(new char[] { '\n' });
        }

        private static MemoryStream GetStream(ReplicaUpdateEventArgs e)
        {
            CacheFileService deviceCache = CacheFactory.Current.GetCacheFileService(e.CacheId);
            // The cast throws InvalidCastException if the cache returns a stream that is not a
            // MemoryStream.
            MemoryStream stream = (MemoryStream)deviceCache.GetFile(e.Path);
            return stream;
        }

        private void RobViewReplicaFactory_BeforeDelete(object sender, ReplicaUpdateEventArgs e)
        {
            SetSaveProgress(true, "Started deleting file " + e.Name + " on " +e.CacheId);
           
        }
        private void RobViewReplicaFactory_AfterDelete(object sender, ReplicaUpdateEventArgs e)
        {
            SetSaveProgress(false, "Finished deleting file " + e.Name +" on " + e.CacheId);
            Change.LogFileChange(e.CacheId, e.Path, "The file has been deleted by the current user");
        }

        private void RobViewReplicaFactory_AfterRename(object sender, ReplicaUpdateRenameEventArgs e)
        {
            SetSaveProgress(false, "Finished renaming file " + e.Name + " on " +e.CacheId);
            // For a rename, the old path and the new path are logged as the old and new values.
            Change.LogFileChange(e.CacheId, e.Path, "The file has been renamed by the current user", e.OldPath, e.Path);
        }

        private void RobViewReplicaFactory_BeforeRename(object sender, ReplicaUpdateEventArgs e)
        {
            SetSaveProgress(true, "Started renaming file " + e.Name + " on " + e.CacheId);
        }

        private void SetSaveProgress(bool visible, string toolTip)
        {
            // Updates the main window indicator and also records the same text as an operator
            // information message.
            MainForm.theApp.SetSaveProgress(visible, toolTip);
            Operator.LogInformationMessage("Change Log", toolTip);
        }

        public void Dispose()
        {
            RobViewReplicaFactory.AfterPut -= RobViewReplicaFactory_AfterPut;
            RobViewReplicaFactory.BeforePut -= RobViewReplicaFactory_BeforePut;
            RobViewReplicaFactory.BeforeDelete -= RobViewReplicaFactory_BeforeDelete;
            RobViewReplicaFactory.AfterDelete -= RobViewReplicaFactory_AfterDelete;
            RobViewReplicaFactory.BeforeRename -= RobViewReplicaFactory_BeforeRename;
            RobViewReplicaFactory.AfterRename -= RobViewReplicaFactory_AfterRename;
        }

        private void WriteToChangeLog(ReplicaUpdateEventArgs e)
        {

            bool hasSnapshot;
            lock (beforePutStreams)
            {
                // A snapshot can be missing when the file was too large, its read failed, or diff
                // logging was switched on between the two events.
                hasSnapshot = beforePutStreams.ContainsKey(CreateKey(e));
            }
            if (!hasSnapshot)
            {
                Logger.Internal.LogWarningMessage("ReplicaChangeLog", String.Format("could not find {0} in dictonary diff not possible", CreateKey(e)));
                Change.LogFileChange(e.CacheId,e.Path, "The file has been changed by the current user, but there was no diff");
                return;
            }
            MemoryStream beforeStream = null;
            MemoryStream afterStream = null;
            string beforeText = null;
            string afterText = null;
            try
            {
                lock (beforePutStreams)
                {
                    // Taking the snapshot also removes it, so a stream is used once and not kept
                    // after the put.
                    beforeStream = beforePutStreams[CreateKey(e)];
                    beforePutStreams.Remove(CreateKey(e));
                }
                afterStream = GetStream(e);
                beforeText = GetText(beforeStream);
                afterText = GetText(afterStream);
            }
            catch (Exception ex)
            {
                // Any failure leaves one or both texts null, which the check below turns into a
                // no-diff entry.
                Logger.Internal.LogException(ex);
                string path = e != null && e.Path != null ? e.Path : "";
                Operator.LogErrorMessage("Change Log", "Exception occured while trying to log changes on path: {0}, see internal log for more details", new object[] { path });
            }
           
            finally
            {
                // Both streams are closed here whether or not reading them succeeded.
                if (beforeStream != null)
                {
                    beforeStream.Close();
                }
                if(afterStream != null)
                {
                    afterStream.Close();
                }
                
            }
            if (beforeText == null || afterText == null)
            {
                Logger.Internal.LogWarningMessage("ReplicaChangeLog", String.Format("one of the text to be compared was null, beforeText == null:{0} || afterText == null:{1}", beforeText == null , afterText ==null));
                Change.LogFileChange(e.CacheId,e.Path, "The file has been changed by the current user, but there was no diff");
                return;
            }
            // Item1 holds the removed text and Item2 the inserted text, logged as old and new
            // values.
            Tuple<string, string> logs = DoGoogleDiff(beforeText, afterText);
            Change.LogFileChange(e.CacheId, e.Path, "The file has been changed by the current user", logs.Item1, logs.Item2);
        }


        private Tuple<string, string> DoGoogleDiff(string beforeText, string afterText) 
        {
            // diff_main gives a character-level diff; diff_cleanupSemantic merges small fragments
            // into larger readable chunks before the remove and insert logs are built.
            diff_match_patch diffObj = new diff_match_patch();
            List<PluginAPI.Util.Diff> diff = diffObj.diff_main(beforeText, afterText);
            diffObj.diff_cleanupSemantic(diff);
            
            string beforeLog = diffObj.CreateRemoveLog(diff);
            string afterLog = diffObj.CreateInsertLog(diff);
            return new Tuple<string, string>(beforeLog, afterLog);
        }

        private MutableTuple<StringBuilder, StringBuilder> DoDiff(string beforeText, string afterText)
        {
            Util.Diff.Item[] d = Util.Diff.DiffText(beforeText, afterText, false, false, false);
            string[] beforeLines = GetTextLines(beforeText);
            string[] afterLines = GetTextLines(afterText);

            StringBuilder beforeResult = new StringBuilder();
            StringBuilder afterResult = new StringBuilder();
            int updateAfterPart = 0;
            for(int q = 0; q < d.Length; q++)
            {
                Util.Diff.Item item = d[q];
                
                // Skip unchanged lines
                for(;updateAfterPart < item.StartB && updateAfterPart < afterLines.Length; updateAfterPart++)
                {
                }

                // Write deleted and changed lines
                for(int i = 0; updateAfterPart < item.StartB + item.insertedB || i < item.deletedA; ++updateAfterPart)
                {
                    if( i < item.deletedA)
                    {
                        // Indexes are zero-based but the printed numbers are one-based, so index
                        // StartA+i is printed as StartA+i+1.
                        beforeResult.AppendLine("L" + (item.StartA + i + 1) + "\t" + beforeLines[item.StartA + i]);
                        ++i;
                    }

                    // Write inserted and changed lines
                    if (updateAfterPart < afterLines.Length) 
                    {
                        afterResult.AppendLine("L" + (updateAfterPart + 1) + "\t" + afterLines[updateAfterPart]);
                    }
                }
            }

            return new MutableTuple<StringBuilder, StringBuilder>(beforeResult, afterResult);
        }

        private static string CreateKey(ReplicaUpdateEventArgs e)
        {
            // Combining path and cache id keeps a separate snapshot per device: path "a/b.txt" on
            // cache "R1" gives "a/b.txt@R1".
            return e.Path + "@" + e.CacheId;
        }
    }
}
