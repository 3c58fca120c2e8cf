using System;
using System.Collections.ObjectModel;
using System.IO;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Local
{
    /// <summary>
    /// This class will handle synchronization of the CacheDatabase.
    /// It acts as a file cache, so it will update the .Net cache with it´s files.
    /// </summary>
    internal class LocalCacheUpdater2 : CacheUpdater
    {
        protected string _root;
        private Collection<FileSystemInfo> _cacheFileInfo;
        private string _replicaId;

        public LocalCacheUpdater2(FileService fileservice, CacheFileService cacheFileService,string replicaId, string root)
            : base(fileservice, cacheFileService)
        {
            _replicaId = replicaId;
            _root = root;
        }

        /// <summary>
        /// Rootdirectory.
        /// </summary>
        private string CachePath
        {
            get
            {
                return _root;
            }
        }

        /// <summary>
        /// This method will be run once to get the content in the cache at that time.
        /// </summary>
        private void SetupCacehFileInfo()
        {
            // Reads the whole cache tree recursively from the root; this is the baseline the first
            // comparison is made against.
            _cacheFileInfo = _cacheFileService.Cache.GetDir("","*.*",System.IO.SearchOption.AllDirectories);
        }

        /// <summary>
        /// Delets the file/directory from the cache.
        /// </summary>
        /// <param name="fileSystemInfo"></param>        
        protected override void RunDeleteAction(FileSystemInfo fileSystemInfo)
        {
            string fullPath;
            if (fileSystemInfo.IsDirectory)
            {
                // Get feedback at directory level.
                fullPath = GetFullPath(fileSystemInfo.Path);

                if (Directory.Exists(fullPath))
                {
                    // Recursive delete, so any files still below the directory go with it.
                    Directory.Delete(fullPath, true);
                }

                // The event is raised even when the directory was already gone, so listeners see
                // every planned delete.
                CacheFactory.OnCacheFileChanged(this, new CacheFileChangedEventArgs(fullPath, CacheAction.Delete, _replicaId, fileSystemInfo.Size));
            }
            else
            {
                string completePath = GetFullPath(fileSystemInfo.Path);

                if (File.Exists(completePath))
                {
                    File.Delete(completePath);
                    
                }

                CacheFactory.OnCacheFileChanged(this, new CacheFileChangedEventArgs(completePath, CacheAction.Delete, _replicaId, fileSystemInfo.Size));
            }
        }

        /// <summary>
        /// Updates the files.
        /// </summary>
        /// <param name="fileSystemInfo"></param>
        protected override void RunUpdateAction(FileSystemInfo fileSystemInfo)
        {
            // Directories are left alone on update; a changed file is fetched again as a fresh
            // get.
            if (!fileSystemInfo.IsDirectory)
            {
                RunGetAction(fileSystemInfo);
            }
        }

        /// <summary>
        /// Actions for Get. Adds files, updates directories.
        /// </summary>
        /// <param name="fileSystemInfo"></param>
        protected override void RunGetAction(FileSystemInfo fileSystemInfo)
        {
            if (fileSystemInfo.IsDirectory)
            {
                string completePath = GetFullPath(fileSystemInfo.Path);
                Directory.CreateDirectory(completePath);
            }
            else
            {
                using (Stream fileStream = _fileservice.GetFile(fileSystemInfo.Path))
                { 
                    // The change event is raised before the local file is written.
                    CacheFactory.OnCacheFileChanged(this, new CacheFileChangedEventArgs(fileSystemInfo.Path, CacheAction.Get, _replicaId, fileSystemInfo.Size));
                    // Get a stream for the file.
                    // Write to the database.                                            
                    using (FileStream fileStreamLocal = File.Create(GetFullPath(fileSystemInfo.Path)))
                    { 
                        // The buffer is sized from the stream length, so the source stream has to
                        // report its length.
                        byte[] buffer = new byte[fileStream.Length];
                        int total = 0;
                        int read;
                        while (total < buffer.Length && (read = fileStream.Read(buffer, total, buffer.Length - total)) > 0)
                        {
                            total += read;
                        }
                        fileStreamLocal.Write(buffer, 0, total);
                    }
                }
                // The local timestamp is set to the remote modification time, so both sides keep
                // the same time.
                File.SetLastWriteTime(GetFullPath(fileSystemInfo.Path), fileSystemInfo.LastModified);
            }

            
        }

        /// <summary>
        /// Compares the remote fileinfo against the local cache content.
        /// </summary>
        /// <param name="remoteInfo"></param>
        /// <returns>List of CacheActionInfo's</returns>
        protected override CacheActionInfoCollection Compare(Collection<FileSystemInfo> remoteInfo)
        {
            // The cache baseline is loaded lazily on the first comparison.
            if (_cacheFileInfo == null)
            {
                SetupCacehFileInfo();
            }

            CacheActionInfoCollection ret = new CacheActionInfoCollection();

            // If the baseline could not be loaded, every remote entry becomes a get.
            if (_cacheFileInfo == null) // First time sync...
            {
                foreach (FileSystemInfo remoteInfoItems in remoteInfo)
                {
                    ret.Add(new CacheActionInfo(remoteInfoItems, CacheAction.Get));
                }
            }
            else 
            {

                foreach (FileSystemInfo fileSystemInfo in remoteInfo)
                {
                    ret.Add(GetActions(fileSystemInfo, _cacheFileInfo));
                }
                //items not in remoteInfo and in cacheFileInfo should be deleted                
                if (_cacheFileInfo != null)
                {
                    // An entry that is in the cache but not in the remote list is planned as a
                    // delete.
                    foreach (FileSystemInfo fileSystemInfo in _cacheFileInfo)
                    {
                        if (!ExistInRemoteFileService(fileSystemInfo, remoteInfo))
                        {
                            ret.Add(new CacheActionInfo(fileSystemInfo, CacheAction.Delete));
                        }
                    }
                }
            }
           

           
            
            
            return ret;
        }

        /// <summary>
        /// Save info after cache update has completed.
        /// </summary>
        /// <param name="remoteInfo"></param>
        protected override void UpdateCompleted(Collection<FileSystemInfo> remoteInfo)
        {
            // The remote list becomes the baseline for the next comparison, so later deletes are
            // found against what was synced last.
            _cacheFileInfo = remoteInfo;
        }

        /// <summary>
        /// returns the complete path with the rootdirectory and the relative path.
        /// </summary>
        /// <param name="path">Path from the root directory path</param>
        /// <returns></returns>
        private string GetFullPath(string path)
        {
            // A null path or "/" maps to the root itself.
            if ((path != null) && (path != "/"))
            {
                //Remove the root part of the path
                if (path.StartsWith("/") || path.StartsWith("\\"))
                {
                    // One leading separator is dropped, because Path.Combine would treat a rooted
                    // second part as absolute and ignore the root.
                    path = path.Substring(1);
                }
                string combinedPath = System.IO.Path.Combine(CachePath, path);
                if (!IsInsideCachePath(combinedPath))
                {
                    // Rejects paths such as "../x" that resolve outside the root.
                    throw new IOException("Path is outside the cache directory: " + path);
                }
                return combinedPath;
            }
            else
            {
                return CachePath;
            }
        }

        /// <summary>
        /// Checks that the given path resolves to the root directory or a location below it.
        /// </summary>
        /// <param name="combinedPath">Path combined from the root directory and a relative path.</param>
        /// <returns>True if the path lies within the root directory.</returns>
        private bool IsInsideCachePath(string combinedPath)
        {
            // An empty root resolves to the current directory, just as Path.GetFullPath would
            // resolve a relative path.
            string rootPath = string.IsNullOrEmpty(CachePath)
                ? Directory.GetCurrentDirectory()
                : System.IO.Path.GetFullPath(CachePath);
            // Trailing separators are trimmed so that "C:\c\" and "C:\c" compare as equal.
            rootPath = rootPath.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            string targetPath = System.IO.Path.GetFullPath(combinedPath)
                .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);

            if (string.Equals(targetPath, rootPath, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            // The separator is appended so a sibling such as "C:\cache2" does not match the root
            // "C:\cache".
            return targetPath.StartsWith(rootPath + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }
    }
}
