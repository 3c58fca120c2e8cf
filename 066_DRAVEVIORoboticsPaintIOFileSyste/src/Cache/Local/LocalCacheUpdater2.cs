using System;
using System.Collections.ObjectModel;
using System.IO;
namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Local
{
    /// <summary>
    /// Updates the local filesystem to the remote
    /// </summary>
    internal class LocalCacheUpdater2 : CacheUpdater
    {
        /// <summary>
        /// Local folder the cache mirrors; every path built here is checked to stay under it.
        /// </summary>
        protected string _root;

        /// <summary>
        /// Used to compare between local and remote files.
        /// </summary>
        Collection<FileSystemInfo> _cacheFileInfo = null;

        /// <summary>
        /// Passed on in every change event so listeners can tell which replica produced it.
        /// </summary>
        string _replicaId;

        /// <summary>
        /// Shared with callers through LockObject so single-file edits and cache runs never touch
        /// the disk at the same moment.
        /// </summary>
        object _lockObject = new object();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="fileservice"></param>
        /// <param name="cacheFileService"></param>
        /// <param name="replicaId"></param>
        /// <param name="root"></param>
        public LocalCacheUpdater2(FileService fileservice, CacheFileService cacheFileService, string replicaId, string root)
            : base(fileservice, cacheFileService)
        {
            _replicaId = replicaId;
            _root = root;}

        /// <summary>
        /// Used to lock the local cache when we work with single changes.
        /// </summary>
        public object LockObject
        {
            get
            {
                return _lockObject;}
        }

        /// <summary>
        /// Path to cache file.
        /// </summary>
        string CachePath
        {
            get
            {
                return _root;}
        }

        /// <summary>
        /// Compare actions.
        /// </summary>
        /// <param name="remoteInfo"></param>
        /// <returns></returns>
        override protected CacheActionInfoCollection Compare(Collection<FileSystemInfo> remoteInfo)
        {
            // Builds the work list for one run: Get for new items, whatever GetActions decides for
            // known ones, and Delete for local items no longer on the remote.
            CacheActionInfoCollection actionInfoCollection = new CacheActionInfoCollection();

            // The local snapshot is read once from disk on the first run; later runs reuse the
            // remote list saved by UpdateCompleted.
            if (_cacheFileInfo == null)
            {
                SetupCacehFileInfo();}

            // Still null only if the disk scan returned nothing usable, in which case every remote
            // item is fetched and nothing is deleted.
            if (_cacheFileInfo == null)
            {
                // Everything must be downloaded/created.
                foreach (FileSystemInfo remoteFileSystemInfo in remoteInfo)
                {
                    actionInfoCollection.Add(new CacheActionInfo(remoteFileSystemInfo, CacheAction.Get));}
            }
            else
            {
                // There is a local cache.
                foreach (FileSystemInfo remoteFileSystemInfo in remoteInfo)
                {
                    actionInfoCollection.Add(GetActions(remoteFileSystemInfo, _cacheFileInfo));}

                if (_cacheFileInfo != null)
                {
                    // Handle deletes
                    foreach (FileSystemInfo localFileSystemInfo in _cacheFileInfo)
                    {
                        // Do not care if it is a directory. It either exist (fail in update) or need to be deleted.
                        if (!ExistInRemoteFileService(localFileSystemInfo, remoteInfo))
                        {
                            // Deletes are added after all Get/Update entries, so the list holds
                            // fetches first and removals last.
                            actionInfoCollection.Add(new CacheActionInfo(localFileSystemInfo, CacheAction.Delete));}
                    }
                }
            }

            return actionInfoCollection;}

        /// <summary>
        /// Deletes the file/folder.
        /// </summary>
        /// <param name="fileSystemInfo"></param>
        override protected void RunDeleteAction(FileSystemInfo fileSystemInfo)
        {
            // Directories are removed with all their contents; a missing item is skipped silently,
            // but the change event is raised either way.
            if (fileSystemInfo.IsDirectory)
            {
                string filePath = GetFullPath(fileSystemInfo.Path);

                lock (_lockObject)
                {
                    if (Directory.Exists(filePath))
                    {
                        Directory.Delete(filePath, true);
                    }
                }

                // The event is raised outside the lock so listeners cannot block other disk work
                // on this cache.
                CacheFactory.OnCacheFileChanged(this, new CacheFileChangedEventArgs(filePath, CacheAction.Delete, _replicaId, fileSystemInfo.Size));
            }
            else
            {
                string filePath = GetFullPath(fileSystemInfo.Path);

                lock (_lockObject)
                {
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }

                CacheFactory.OnCacheFileChanged(this, new CacheFileChangedEventArgs(filePath, CacheAction.Delete, _replicaId, fileSystemInfo.Size));
            }
        }

        /// <summary>
        /// Download and store the remote file or create the folder.
        /// </summary>
        /// <param name="fileSystemInfo"></param>
        override protected void RunGetAction(FileSystemInfo fileSystemInfo)
        {
            // A directory is only created, never downloaded; CreateDirectory does nothing if it
            // already exists.
            if (fileSystemInfo.IsDirectory)
            {
                // Directory
                string filePath = GetFullPath(fileSystemInfo.Path);

                lock (_lockObject)
                {
                    Directory.CreateDirectory(filePath);
                }
            }
            else
            {
                // File
                Stream remoteStream = _fileservice.GetFile(fileSystemInfo.Path);

                // This event carries the remote path, while the delete events carry the full local
                // path.
                CacheFactory.OnCacheFileChanged(this, new CacheFileChangedEventArgs(fileSystemInfo.Path, CacheAction.Get, _replicaId, fileSystemInfo.Size));

                FileStream stream = null;

                lock (_lockObject)
                {
                    try
                    {
                        // File.Create overwrites any existing file, so Update reuses this same
                        // path.
                        stream = File.Create(GetFullPath(fileSystemInfo.Path));

                        // The whole remote file is held in memory at once, sized from the stream's
                        // Length, so the stream must support Length.
                        byte[] buffer = new byte[remoteStream.Length];
                        int total = 0;
                        int read;
                        while (total < buffer.Length && (read = remoteStream.Read(buffer, total, buffer.Length - total)) > 0)
                        {
                            total += read;
                        }
                        stream.Write(buffer, 0, total);
                    }
                    finally
                    {
                        if (stream != null)
                        {
                            stream.Close();}

                        if (remoteStream != null)
                        {
                            remoteStream.Close();}
                    }

                    // Set the last write time for the file, so it will be almost exactly as on the remote FileService
                    File.SetLastWriteTime(GetFullPath(fileSystemInfo.Path), fileSystemInfo.LastModified);
                }
            }
        }

        /// <summary>
        /// Download and store the remote file.
        /// If it is a directory, we skip it.
        /// </summary>
        /// <param name="fileSystemInfo"></param>
        override protected void RunUpdateAction(FileSystemInfo fileSystemInfo)
        {
            // Directories have no content to refresh, so updating one does nothing.
            if (!fileSystemInfo.IsDirectory)
            {
                RunGetAction(fileSystemInfo);}
        }

        /// <summary>
        /// Save last updated cache information.
        /// </summary>
        /// <param name="remoteInfo"></param>
        override protected void UpdateCompleted(Collection<FileSystemInfo> remoteInfo)
        {
            // The remote list becomes the baseline for the next Compare, so the disk is not
            // scanned again.
            _cacheFileInfo = remoteInfo;}
        #region Private methods

        /// <summary>
        /// Gets the file path which will point to local disc storage.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private string GetFullPath(string path)
        {
            // Null or "/" both mean the cache root itself.
            if (path != null &&
                path != "/")
            {
                if (path.StartsWith(@"/") ||
                    path.StartsWith(@"\"))
                {
                    // A leading separator is dropped because Path.Combine would otherwise discard
                    // the root; "/a/b.txt" becomes "a/b.txt".
                    path = path.Substring(1);}

                return EnsureWithinRoot(CachePath, System.IO.Path.Combine(CachePath, path));
            }

            return CachePath;}

        private static string EnsureWithinRoot(string root, string combined)
        {
            // Both sides are made absolute and compared without case; the trailing separator is
            // trimmed so "C:\cache\" and "C:\cache" match.
            string fullRoot = System.IO.Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root)
                .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            string fullPath = System.IO.Path.GetFullPath(combined);
            if (!string.Equals(fullPath, fullRoot, StringComparison.OrdinalIgnoreCase) &&
                !fullPath.StartsWith(fullRoot + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("Path is outside the cache folder: " + combined);
            }
            return combined;
        }

        private void SetupCacehFileInfo()
        {
            _cacheFileInfo = _cacheFileService.Cache.GetDir(@"", "*.*", SearchOption.AllDirectories);}
        #endregion
    }
}
