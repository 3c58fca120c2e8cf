/*
 * Appends one text line per reported change to ChangeLog.txt in a configured folder. Every hook
 * passes an operation word to WriteChangeLog, along with the cache id read from the
 * CacheFileService stored by OnFileServiceCreated. That hook must therefore run before any other,
 * or the others throw NullReferenceException. A change set yields one line per file, renames
 * record only the old path, and cache updates write nothing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    /// <summary>
    /// Log file written to changes
    /// </summary>
    public class FileChangeLog : IVersionLog
    {
        private string _path;
        private string _fileName;
        private CacheFileService _cacheFileService;

        private readonly string CsvSeperator = ";";
        /// <summary>
        /// Static, so all instances in the process share it, and their appends to the common file
        /// do not interleave.
        /// </summary>
        private static object _lockObject = new object();

        public FileChangeLog(string path)
        {
            _path = path;
            _fileName = "ChangeLog.txt";
        }

        private string FullPath
        {
            get
            {
                // Joined with a backslash, so C:\Logs gives C:\Logs\ChangeLog.txt.
                return _path + "\\" + _fileName;
            }
        }

        #region IVersionLog Members

        public void WriteChangeLog(string fileName, string userName, string userComment, string operation ,string cacheId)       
        {
            List<string> lines = new List<string>();

            StringBuilder builder = new StringBuilder();

            // Fields are left-aligned and padded to widths of 20, 25, 15, 20 and 60, but never
            // truncated; user u1, for example, is followed by 23 spaces. The timestamp is
            // formatted with the current culture.
            builder.Append(string.Format("{0, -20}",DateTime.Now)); 
            builder.Append(CsvSeperator);

            if (userName == null || userName == string.Empty)
            {
                builder.Append(string.Format("{0, -25}", "<no user>"));
            }
            else
            {
                builder.Append(string.Format("{0, -25}", userName));
            }
            builder.Append(CsvSeperator);

            builder.Append(string.Format("{0, -15}", cacheId));
            builder.Append(CsvSeperator);

            builder.Append(string.Format("{0, -20}", operation));
            builder.Append(CsvSeperator);

            builder.Append(string.Format("{0, -60}", fileName));
            builder.Append(CsvSeperator);

            // The comment is not padded and may be empty, but its trailing separator is always
            // written, so every line has six separators.
            if (!string.IsNullOrWhiteSpace(userComment))
            {
                builder.Append(userComment);
            }

            builder.Append(CsvSeperator);

            lines.Add(builder.ToString());

            lock (_lockObject)
            {
                // AppendAllLines creates the file if it is missing but throws if the folder does
                // not exist.
                File.AppendAllLines(FullPath, lines);
            }
        }

        public void OnFileServiceCreated(CacheFileService cacheFileService)
        {
            _cacheFileService = cacheFileService;

        }

        public void OnCacheUpdateComplete(CacheUpdateCompletedEventArgs e)
        {
        }

        public void OnPut(ChangeSet changeset)
        {
            foreach(var pair in changeset.Files)
            {
                WriteChangeLog(pair.Key, changeset.UserName, changeset.UserComment, "PUT", _cacheFileService.CacheId);
            }
        }

        public void OnPut(string path, System.IO.Stream stream, string userName, string userComment)
        {
            WriteChangeLog(path, userName, userComment, "PUT", _cacheFileService.CacheId);
        }

        public void OnCreateDirectory(string path, string userName, string userComment)
        {
            //note: Put on dir or file don't know if it's file or directory...
            WriteChangeLog(path, userName, userComment, "PUT", _cacheFileService.CacheId);
        }

        public void OnDeleteDirectory(string path, string userName, string userComment)
        {
            WriteChangeLog(path, userName, userComment, "DELETE", _cacheFileService.CacheId);
        }

        public void OnDelete(string path, string userName, string userComment)
        {
            WriteChangeLog(path, userName, userComment, "DELETE", _cacheFileService.CacheId);
        }

        public void OnRename(string oldPath, string newPath, string userName, string userComment)
        {
            WriteChangeLog(oldPath, userName, userComment, "RENAME", _cacheFileService.CacheId);
        }

        public void OnRenameDir(string oldPath, string newPath, string userName, string userComment)
        {
            WriteChangeLog(oldPath, userName, userComment, "RENAME", _cacheFileService.CacheId);
        }
        #endregion
    }
}
