/*
 * Reports file-service changes to an external program by starting one process per change. Each
 * hook turns its arguments into a CmdVersionLogInfo for StartProcess. StartProcess passes the data
 * as quoted command-line switches or as an XML file in the temp folder, waits up to five seconds,
 * then removes temporary data. Put hooks first copy the written content into a numbered changeSet
 * folder under the temp path for the program to read, and that folder is deleted after the process
 * ends. OnFileServiceCreated must run first, because it supplies the cache id sent as the server
 * value.
 */
using LibGit2Sharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    internal class CmdVersionLog : IVersionLog
    {
        private CacheFileService _cacheFileService;
        private string _cacheId;
        /// <summary>
        /// Static, so all instances share the folder numbers, which start again at 1 in each
        /// process; the first put writes to changeSet1.
        /// </summary>
        private static int _changeSetId = 0;

        public CmdVersionLog(string pathToProcess, bool useFile)
        {
            PathToProcess = pathToProcess;
            UseFile = useFile;
        }

        public string PathToProcess { get; private set; }

        public bool UseFile { get; private set; }

        /// <summary>
        /// Fixed name in the system temp folder: every file-mode call overwrites the same file, and
        /// cleanup deletes it.
        /// </summary>
        private string FILE_CMD_NAME = "CmdChangeLogInfo.xml";


        #region IVersionLog Members

        public void OnCacheUpdateComplete(CacheUpdateCompletedEventArgs e)
        {
            // Reported as user System with no path or comment; the event arguments are not passed
            // on.
            CmdVersionLogInfo info = new CmdVersionLogInfo("System", "", CmdVersionLogOperation.CacheUpdate);
            StartProcess(info);
        }

        public void OnCreateDirectory(string path, string userName, string userComment)
        {
            CmdVersionLogInfo info = new CmdVersionLogInfo(userName, userComment, CmdVersionLogOperation.CREATE);
            info.FileServicePath = path;
            StartProcess(info);
        }

        public void OnDelete(string path, string userName, string userComment)
        {
            CmdVersionLogInfo info = new CmdVersionLogInfo(userName, userComment, CmdVersionLogOperation.DELETE);
            info.FileServicePath = path;
            StartProcess(info);

        }

        public void OnDeleteDirectory(string path, string userName, string userComment)
        {
            // Shares the DELETE operation with OnDelete, so the program cannot tell files from
            // directories.
            CmdVersionLogInfo info = new CmdVersionLogInfo(userName, userComment, CmdVersionLogOperation.DELETE);
            info.FileServicePath = path;
            StartProcess(info);
        }

        public void OnFileServiceCreated(CacheFileService cacheFileService)
        {
            _cacheId = cacheFileService.CacheId;
            _cacheFileService = cacheFileService;
        }

        public void OnPut(ChangeSet changeset)
        {
            // The content is copied before the process starts; a path that SaveFile rejects throws
            // here, outside StartProcess's catch, so the exception reaches the caller.
            string tempPath = SaveFileToTemp(changeset);
            CmdVersionLogInfo info = new CmdVersionLogInfo(changeset.UserName, changeset.UserComment, CmdVersionLogOperation.PUT, tempPath);
            // A change set sends only its file count, not individual paths; the single-file
            // overload below leaves FilesInChangeSet at -1, and the value is then omitted.
            info.FilesInChangeSet = changeset.Files.Count;
            StartProcess(info);

        }

        public void OnPut(string path, Stream stream, string userName, string userComment)
        {
            string tempPath = SaveFileToTemp(path, stream);
            CmdVersionLogInfo info = new CmdVersionLogInfo(userName, userComment, CmdVersionLogOperation.PUT, tempPath);
            info.FileServicePath = path;
            StartProcess(info);
        }

        public void OnRename(string oldPath, string newPath, string userName, string userComment)
        {
            CmdVersionLogInfo info = new CmdVersionLogInfo(userName, userComment, CmdVersionLogOperation.RENAME);
            info.FileServicePath = newPath;
            info.FileServiceOldPath = oldPath;
            StartProcess(info);
        }

        public void OnRenameDir(string oldPath, string newPath, string userName, string userComment)
        {
            CmdVersionLogInfo info = new CmdVersionLogInfo(userName, userComment, CmdVersionLogOperation.RENAME);
            info.FileServicePath = newPath;
            info.FileServiceOldPath = oldPath;
            StartProcess(info);
        }

        #endregion

        private void StartProcess(CmdVersionLogInfo info)
        {
            try
            {

                string args = string.Empty;
                var scriptArgs = GetScriptArgs();                

                if (UseFile)
                {
                    XElement cmdChangeLogInfo = new XElement("CmdChangeLogInfo");
                    cmdChangeLogInfo.Add(new XElement("Server", _cacheId));
                    foreach(var e in info.GetAsXElements())
                    {
                        cmdChangeLogInfo.Add(e);
                    }
                    var doc = new XDocument(cmdChangeLogInfo);
                    var filePath = Path.Combine(Path.GetTempPath(), FILE_CMD_NAME);

                    if(File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    using (var stream = File.Create(filePath))
                    {
                        doc.Save(stream);
                    }
                    // The program gets only the file location, with quotes doubled like every
                    // other quoted value.
                    args = $"-File '{CmdVersionLogInfo.EscapeArg(filePath)}'";
                }
                else
                {                    
                    StringBuilder builder = new StringBuilder();
                    // Command-line form: cache id A'B, a delete of /x and user u give -server
                    // 'A''B' -operation DELETE -FileServicePath '/x' -UserName 'u'. A null cache
                    // id gives -server '', because EscapeArg returns null and appending null adds
                    // nothing.
                    builder.Append("-server '");
                    builder.Append(CmdVersionLogInfo.EscapeArg(_cacheId));
                    builder.Append("' ");
                    builder.Append(info.GetAsCmdArgs());

                    args = builder.ToString();
                }
                
                // The script path, or an empty string, goes before the data switches with one
                // space between. With script S the line starts S -server; without a script it
                // starts with a space.
                var psi = new System.Diagnostics.ProcessStartInfo(PathToProcess, scriptArgs + " " + args);

                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;

                Process p = System.Diagnostics.Process.Start(psi);

                // A process still running after 5000 ms is killed; the catch covers a process that
                // exits between the wait and the kill.
                bool waitSuccess = p.WaitForExit(5000);
                if (!waitSuccess)
                {
                    try { p.Kill(); } catch (InvalidOperationException) { }
                }

                string res = p.StandardOutput.ReadToEnd();
                
                // Cleanup runs only after the wait, so the program can still read the temp files
                // while it runs.
                CleanUpChangeSetFolder(info.TempPath);
            }
            catch (Exception ex)
            {
                // Any failure here, from writing the XML to starting the process, is logged and
                // not rethrown, so the hook that triggered it completes normally.
                Logging.Log.Exception(ex);
                // eat all exceptions.
            }
        }

        private void CleanUpChangeSetFolder(string tempPath)
        {
            try
            {
                // TempPath is null for hooks other than put; Directory.Exists then returns false,
                // so only the XML file is removed.
                if (Directory.Exists(tempPath))
                {
                    Directory.Delete(tempPath, true);
                }

                var fileCmdLogPath = Path.Combine(Path.GetTempPath(), FILE_CMD_NAME);

                if(File.Exists(fileCmdLogPath))
                {
                    File.Delete(fileCmdLogPath);
                }
            }
            catch (Exception ex)
            {
                Log.ErrorMessage("CmdVersionLog", "Error cleaning up temp folder", ex);
            }
        }

        private object GetScriptArgs()
        {
            // Read from the factory's current settings on every call, so a later Configure takes
            // effect for the next process.
            if (!string.IsNullOrWhiteSpace(VersionLogFactory.Current.Settings.CmdScriptPath))
            {
                return VersionLogFactory.Current.Settings.CmdScriptPath;
            }
            return string.Empty;
        }

        private string SaveFileToTemp(string path, Stream stream)
        {
            string changeSetPath =  Path.Combine(GetTempPath(), "changeSet" + GetNextChangeSetNumber());
            Directory.CreateDirectory(changeSetPath);
            SaveFile(path, stream, changeSetPath);

            return changeSetPath;
        }

        private string SaveFileToTemp(ChangeSet changeset)
        {
            string changeSetPath = Path.Combine(GetTempPath(), "changeSet" + GetNextChangeSetNumber());
            Directory.CreateDirectory(changeSetPath);

            foreach (var pair in changeset.Files)
            {
                SaveFile(pair.Key, pair.Value,changeSetPath);
            }

            return changeSetPath;
        }

        /// <summary>
        /// Writes one stream beneath the change set folder. Leading separators are stripped so
        /// Path.Combine does not treat the path as rooted. The full target must still start with
        /// the folder plus a separator, which turns away paths such as /../x with an IOException.
        /// </summary>
        private static void SaveFile(string path, Stream stream, string changeSetPath)
        {
            string relativePath = path.TrimStart(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            string basePath = Path.GetFullPath(changeSetPath).TrimEnd(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string targetPath = Path.GetFullPath(Path.Combine(changeSetPath, relativePath));
            if (!targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Path is outside the change set folder: " + path);
            }

            // Creates each parent prefix in turn; for a/b/c.txt that is a, then a/b, and a bare
            // file name skips the loop.
            var parts = relativePath.Split(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            if (parts.Length > 1)
            {
                for(int i = 0; i < parts.Length -1 ; i++)
                {
                    Directory.CreateDirectory(Path.Combine(changeSetPath, string.Join(Path.DirectorySeparatorChar.ToString(), parts, 0, i + 1)));
                }
            }

            // Copies from the stream's current position; the stream is neither rewound nor
            // disposed here.
            using (Stream destination = File.Create(targetPath))
                stream.CopyTo(destination);
        }

        private static int GetNextChangeSetNumber()
        {
            return ++_changeSetId;
        }


        private string GetTempPath()
        {
            return Path.GetTempPath();
        }
    }
}
