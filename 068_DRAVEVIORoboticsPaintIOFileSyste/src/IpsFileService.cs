using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.IPS
{
    /// <summary>
    /// Cached file service of type IPS. This file service is same as CacheFileService but always calls cache by full IPS path but returns files by relative path.
    /// All actions are recorded.
    /// </summary>
    public class IpsFileService : CacheFileService
    {
        /// <summary>
        /// Private field to store an instance of CacheFileService 
        /// </summary>
        private CacheFileService _cacheFileService;
        /// <summary>
        /// UniqueId of this instance of CacheFileService. Used for saving file index.
        /// </summary>
        private string _cacheId;

        /// <summary>
        /// Private event handler for CacheFileUpdateComplete
        /// </summary>
        private EventHandler<CacheFileUpdateCompleteEventArgs> _cacheFileUpdateComplete;

        /// <summary>
        /// Private event handler for CacheUpdateCompleted
        /// </summary>
        private EventHandler<CacheUpdateCompletedEventArgs> _cacheUpdateComplete;

        /// <summary>
        /// Event is raised when file update is complete. Only fiels which eqauls IPS path starting from /ipsdata/node1 is returned when raising this event.
        /// </summary>
        public override event EventHandler<CacheUpdateCompletedEventArgs> CacheUpdateComplete
        {
            add
            {
                // The inner event is subscribed only when the first subscriber arrives. All
                // subscribers then share one forwarding handler, so the inner service holds a
                // single reference to this wrapper however many callers subscribe.
                if (_cacheUpdateComplete == null || _cacheUpdateComplete.GetInvocationList().Length == 0)
                {
                    _cacheFileService.CacheUpdateComplete += _cacheFileService_CacheUpdateComplete;
                }

                _cacheUpdateComplete += value;
            }
            remove
            {
                // This is captured before the removal so the detach below runs only on the
                // transition from some subscribers to none. Removing a handler that was never
                // added does not detach the inner handler.
                bool hasSubscribers = (_cacheUpdateComplete != null && _cacheUpdateComplete.GetInvocationList().Length != 0);

                _cacheUpdateComplete -= value;

                // When the last subscriber leaves, the field becomes null. Detaching the
                // forwarding handler then stops the inner service from raising into an empty
                // wrapper.
                if (hasSubscribers && _cacheUpdateComplete == null)
                {
                    _cacheFileService.CacheUpdateComplete -= _cacheFileService_CacheUpdateComplete;
                }
            }
        }

        /// <summary>
        /// Event is raised when folder is ignoed and not scanned. This event is raised if folder does not exists or when user tries to acquire complete file index while there is a folder exclusion filter set.
        /// </summary>
        public override event EventHandler<IgnoreFolderEventArgs> FolderIgnored
        {
            add
            {
                // Subscribers are attached directly to the inner service, so the sender and any
                // folder paths in these events are the inner service's, not relative ones.
                _cacheFileService.FolderIgnored += value;
            }
            remove
            {
                _cacheFileService.FolderIgnored -= value;
            }
        }

        /// <summary>
        /// Event is raised when file update is complete, Action is either Added or Modified. Only fiels which eqauls IPS path starting from /ipsdata/node1 is returned when raising this event.
        /// </summary>
        public override event EventHandler<CacheFileUpdateCompleteEventArgs> CacheFileUpdateComplete
        {
            add
            {
                // The forwarding handler is attached once, on the first subscription. Later
                // subscribers are only combined into the private delegate.
                if (_cacheFileUpdateComplete == null)
                {
                    _cacheFileService.CacheFileUpdateComplete += new EventHandler<CacheFileUpdateCompleteEventArgs>(IpsFileService_CacheFileUpdateComplete);
                }

                _cacheFileUpdateComplete += value;
            }
            remove
            {
                _cacheFileUpdateComplete -= value;

                if (_cacheFileUpdateComplete == null)
                {
                    // A new delegate over the same target and method compares equal. This removes
                    // the instance added on subscribe.
                    _cacheFileService.CacheFileUpdateComplete -= new EventHandler<CacheFileUpdateCompleteEventArgs>(IpsFileService_CacheFileUpdateComplete);
                }
            }
        }

        /// <summary>
        /// Event handler for CacheUpdateComplete. This event handler returns IPS files only
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">CacheUpdateCompletedEventArgs</param>
        private void _cacheFileService_CacheUpdateComplete(object sender, CacheUpdateCompletedEventArgs e)
        {
            // Without subscribers the filtering work is skipped entirely.
            if (_cacheUpdateComplete != null)
            {
                // Exceptions from the filter or from subscribers are logged and swallowed. One
                // failing subscriber then does not propagate into the inner service's update loop.
                try
                {
                    CacheActionInfoCollection actionInfoCollection = new CacheActionInfoCollection();
                    // Only actions whose full path starts with the data root pass. The matched
                    // infos are forwarded with their full paths unchanged, unlike the per-file
                    // event below, which rewrites them to relative paths.
                    var list = e.CachActionInfos.Where(x => x.FileSystemInfo.Path.StartsWith(_ipsPath));

                    // A batch with no matching entries raises nothing, so subscribers never see an
                    // empty collection.
                    if (list.Count() > 0)
                    {
                        actionInfoCollection.AddRange(list);
                        // The original timing values are copied so subscribers see the same run
                        // statistics as the inner service.
                        _cacheUpdateComplete(this, new CacheUpdateCompletedEventArgs(e.TimeSinceLastRun, actionInfoCollection, e.TimeToRun));
                    }

                }
                catch (Exception ex)
                {
                    // Ignore exceptions
                    Log.DebugMessage(nameof(IpsFileService), ex.Message);
                }
            }

        }

        /// <summary>
        /// CacheFileUpdateComplete event handler. Only updates from /ipsdata/node1 are returned as relative paths to the caller
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">CacheFileUpdateCompleteEventArgs</param>
        private void IpsFileService_CacheFileUpdateComplete(object sender, CacheFileUpdateCompleteEventArgs e)
        {
            // Notifications outside the data root are dropped. For example "/other/x.txt" is
            // ignored, while "/ipsdata/node1/jobs/a.job" is forwarded as "/jobs/a.job".
            if (e.FileSystemInfo.Path.StartsWith(_ipsPath))
            {
                // A new FileSystemInfo is built instead of changing the path in place, so the
                // object seen by other subscribers of the inner service keeps its full path.
                CacheFileUpdateCompleteEventArgs eventArgs = new CacheFileUpdateCompleteEventArgs(
                new FileSystemInfo(e.FileSystemInfo.Size, e.FileSystemInfo.Name, GetIpsRelativePath(e.FileSystemInfo.Path), e.FileSystemInfo.LastModified, e.FileSystemInfo.IsDirectory),
                e.CacheAction, e.RunTime);

                // This handler is attached only while the private delegate has subscribers.
                _cacheFileUpdateComplete(this, eventArgs);
            }
        }


        /// <summary>
        /// Root path of IPS data
        /// </summary>
        private readonly string _ipsPath = @"/ipsdata/node1/";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cacheFileService">Any cache file service</param>
        /// <param name="cacheId">Id of this cache</param>
        public IpsFileService(CacheFileService cacheFileService, string cacheId)
        {

            // The cache id is kept separately from the inner service, so this wrapper reports its
            // own id for the index file.
            _cacheId = cacheId;
            _cacheFileService = cacheFileService;
        }

        /// <summary>
        /// Turns relative path into full ips path
        /// </summary>
        /// <param name="path">Relative path</param>
        /// <returns>Full Ips Path</returns>
        private string GetIpsFullPath(string path)
        {
            // Paths that already contain the root are passed through, so callers may give either
            // relative or full paths. For example, "/ipsdata/node1/a.txt" stays unchanged.
            if (path.Contains(_ipsPath))
            {
                return path;
            }
            // The leading slash is trimmed because Path.Combine returns the second argument alone
            // when it is rooted. For example, "/jobs/a.job" becomes "jobs/a.job", which becomes
            // "/ipsdata/node1/jobs/a.job". Because the root ends with '/', Combine adds no
            // separator.
            return Path.Combine(_ipsPath, path.TrimStart('/'));
        }

        /// <summary>
        /// Truns full ips path into relative patah
        /// </summary>
        /// <param name="path">Full IPS path</param>
        /// <returns>Returns relative path</returns>
        private string GetIpsRelativePath(string path)
        {
            if (path.StartsWith(_ipsPath))
            {
                // The root is replaced with "/" so the result stays rooted. For example,
                // "/ipsdata/node1/jobs/a.job" becomes "/jobs/a.job". Paths outside the root are
                // returned unchanged.
                path = path.Replace(_ipsPath, "/");
            }
            return path;
        }

        /// <summary>
        /// Loops trough a collection and turns all paths into ips relative paths. 
        /// </summary>
        /// <param name="fileInfos">A collection of FileSystemInfo</param>
        /// <returns>A collection of FileSystemInfo with ips relative paths</returns>
        private Collection<FileSystemInfo> ChangeToIpsRelativePaths(Collection<FileSystemInfo> fileInfos)
        {
            if (fileInfos == null)
            {
                // A null listing from the inner service is passed through as null rather than as
                // an empty collection.
                return null;
            }

            foreach (FileSystemInfo fileSystemInfo in fileInfos)
            {
                // Paths are changed in place on the items the inner service returned. The same
                // collection instance is handed back to the caller.
                fileSystemInfo.ChangePath(GetIpsRelativePath(fileSystemInfo.Path));
            }

            return fileInfos;
        }

        /// <summary>
        /// IPS - Communication type of the file service
        /// </summary>
        public override string CommunicationType
        {
            get
            {
                // The result reads, for example, "IPS - FTP" when the inner type is "FTP".
                return $"{nameof(IPS)} - {_cacheFileService.CommunicationType}";
            }
        }

        /// <summary>
        /// True if a file service is connected
        /// </summary>
        public override bool Connected
        {
            get
            {
                return _cacheFileService.Connected;
            }
        }

        /// <summary>
        /// See <see cref="FileService.GetDir"/>
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public override Collection<FileSystemInfo> GetDir(string path)
        {
            return ChangeToIpsRelativePaths(_cacheFileService.GetDir(GetIpsFullPath(path)));
        }

        /// <summary>
        /// See <see cref="FileService.GetDir"/>
        /// </summary>
        /// <param name="path"></param>
        /// <param name="searchPattern"></param>
        /// <returns></returns>
        public override Collection<FileSystemInfo> GetDir(string path, string searchPattern)
        {
            return ChangeToIpsRelativePaths(_cacheFileService.GetDir(GetIpsFullPath(path), searchPattern));
        }

        /// <summary>
        /// See <see cref="FileService.GetDir"/>
        /// </summary>
        /// <param name="path"></param>
        /// <param name="searchPattern"></param>
        /// <param name="searchOption"></param>
        /// <returns></returns>
        public override Collection<FileSystemInfo> GetDir(string path, string searchPattern, SearchOption searchOption)
        {
            return ChangeToIpsRelativePaths(_cacheFileService.GetDir(GetIpsFullPath(path), searchPattern, searchOption));
        }

        /// <summary>
        /// Gets all files in a directory 
        /// </summary>
        /// <param name="path">A directory to scan</param>
        /// <param name="getCachedVersion">If true - index from file system cache is returned immediately if it exists in cache. Otherwise a new index is built synchronously</param>
        /// <returns>Collection of file info in directory</returns>
        public override Collection<FileSystemInfo> GetDir(string path, bool getCachedVersion = false)
        {
            // Every listing goes out with a full path and comes back with relative paths. The
            // cached-version flag is passed through unchanged.
            return ChangeToIpsRelativePaths(_cacheFileService.GetDir(GetIpsFullPath(path), getCachedVersion));
        }

        /// <summary>
        /// Gets the names and modified date of all files in a directory
        /// </summary>
        /// <param name="path">Directory to scan</param>
        /// <param name="searchPattern">Wild card character(*) to search for any files matching the wild card character</param>
        /// <param name="getCachedVersion">If true - index from file system cache is returned immediately if it exists in cache. Otherwise a new index is built synchronously</param>
        /// <returns>Collection of file info in directory</returns>
        public override Collection<FileSystemInfo> GetDir(string path, string searchPattern, bool getCachedVersion = false)
        {
            return ChangeToIpsRelativePaths(_cacheFileService.GetDir(GetIpsFullPath(path), searchPattern, getCachedVersion));
        }

        /// <summary>
        /// Gets the names and modified date of all files in a directory and its sub-directories, except those on the FileFilter list.
        /// </summary>
        /// <param name="path">Directory to scan</param>
        /// <param name="searchPattern">Wild card character(*) to search for any files matching the wild card character</param>
        /// <param name="searchOption">Pass SearchOption.AllDirectories for complete file info</param>
        /// <param name="getCachedVersion">If true - index from file system cache is returned immediately if it exists in cache. Otherwise a new index is built synchronously</param>
        /// <param name="ignoreFolders">A list of folders that can be ignored if you don't want to include them in this call.</param>
        /// <returns>Collection of file info in directory</returns>
        public override Collection<FileSystemInfo> GetDir(string path, string searchPattern, SearchOption searchOption, bool getCachedVersion = false, List<string> ignoreFolders = null)
        {
            // The ignore-folder list is passed through as given and is not expanded to full paths.
            return ChangeToIpsRelativePaths(_cacheFileService.GetDir(GetIpsFullPath(path), searchPattern, searchOption, getCachedVersion, ignoreFolders));
        }

        /// <summary>
        /// Gets the names all files in a directory
        /// </summary>
        /// <param name="path">Directory to scan</param>
        /// <returns>Collection of file info in directory</returns>
        public override Collection<FileSystemInfo> GetDirLight(string path)
        {
            return ChangeToIpsRelativePaths(_cacheFileService.GetDirLight(GetIpsFullPath(path)));
        }

        /// <summary>
        /// Gets the names and modified date of all files in a directory
        /// </summary>
        /// <param name="path">Directory to scan</param>
        /// <param name="searchPattern">Wild card character(*) to search for any files matching the wild card character</param>
        /// <returns>Collection of file info in directory</returns>
        public override Collection<FileSystemInfo> GetDirLight(string path, string searchPattern)
        {
            return ChangeToIpsRelativePaths(_cacheFileService.GetDirLight(GetIpsFullPath(path), searchPattern));
        }

        /// <summary>
        /// Gets the names and modified date of all files in a directory and its sub-directories, except those on the FileFilter list.
        /// </summary>
        /// <param name="path">Directory to scan</param>
        /// <param name="searchPattern">Wild card character(*) to search for any files matching the wild card character</param>
        /// <param name="searchOption">Pass SearchOption.AllDirectories for complete file info</param>
        /// <param name="ignoreFolders">A list of folders that can be ignored if you don't want to include them in this call.</param>
        /// <returns>Collection of file info in directory</returns>
        public override Collection<FileSystemInfo> GetDirLight(string path, string searchPattern, SearchOption searchOption, List<string> ignoreFolders = null)
        {
            // As with GetDir, the ignore-folder list is not prefixed with the data root.
            return ChangeToIpsRelativePaths(_cacheFileService.GetDirLight(GetIpsFullPath(path), searchPattern, searchOption, ignoreFolders));
        }

        /// <summary>
        /// Delete a file.
        /// </summary>
        /// <param name="path">File path</param>
        public override void DeleteFile(string path)
        {
            _cacheFileService.DeleteFile(GetIpsFullPath(path));
        }

        /// <summary>
        /// True if file exists
        /// </summary>
        /// <param name="path">File path</param>
        /// <returns>True if file exists</returns>
        public override bool FileExists(string path)
        {
            return _cacheFileService.FileExists(GetIpsFullPath(path));
        }

        /// <summary>
        /// Creates a folder
        /// </summary>
        /// <param name="path">Directory path</param>
        public override void CreateDirectory(string path)
        {
            _cacheFileService.CreateDirectory(GetIpsFullPath(path));
        }

        /// <summary>
        /// Deletes a directory
        /// </summary>
        /// <param name="path">A directory to delete</param>
        public override void DeleteDirectory(string path)
        {
            _cacheFileService.DeleteDirectory(GetIpsFullPath(path));
        }

        /// <summary>
        /// Checks if a directory exists
        /// </summary>
        /// <param name="path">Directory path</param>
        /// <returns>True if directory exists</returns>
        public override bool DirectoryExists(string path)
        {
            return _cacheFileService.DirectoryExists(GetIpsFullPath(path));
        }

        /// <summary>
        /// Renames a file
        /// </summary>
        /// <param name="oldPath">Old file path</param>
        /// <param name="newPath">New file path</param>
        public override void Rename(string oldPath, string newPath)
        {
            // Both paths are expanded separately, so a rename always stays under the data root
            // unless a full path is given.
            _cacheFileService.Rename(GetIpsFullPath(oldPath), GetIpsFullPath(newPath));
        }

        /// <summary>
        /// Renames a directory
        /// </summary>
        /// <param name="oldPath">Old directory path</param>
        /// <param name="newPath">New directory path</param>
        public override void RenameDir(string oldPath, string newPath)
        {
            _cacheFileService.RenameDir(GetIpsFullPath(oldPath), GetIpsFullPath(newPath));
        }

        /// <summary>
        /// Gets a file.
        /// </summary>
        /// <param name="path">Path of the file</param>
        /// <returns>File as a stream</returns>
        public override Stream GetFile(string path)
        {
            return _cacheFileService.GetFile(GetIpsFullPath(path));
        }

        /// <summary>
        /// Puts a file at a remote location.
        /// </summary>
        /// <param name="path">Target path</param>
        /// <param name="stream">Stream of the file</param>
        public override void Put(string path, Stream stream)
        {
            // The stream is passed on as is. Positioning and disposal stay with the caller and the
            // inner service.
            _cacheFileService.Put(GetIpsFullPath(path), stream);
        }

        // The forms with user and comment hand both on, so the version log of the inner service
        // records them.

        // ReSharper disable once CSharpWarnings::CS1591
        public override void DeleteFile(string path, string userName, string userComment)
        {
            _cacheFileService.DeleteFile(GetIpsFullPath(path), userName, userComment);
        }

        // ReSharper disable once CSharpWarnings::CS1591
        public override void CreateDirectory(string path, string userName, string userComment)
        {
            _cacheFileService.CreateDirectory(GetIpsFullPath(path), userName, userComment);
        }

        // ReSharper disable once CSharpWarnings::CS1591
        public override void DeleteDirectory(string path, string userName, string userComment)
        {
            _cacheFileService.DeleteDirectory(GetIpsFullPath(path), userName, userComment);
        }

        // ReSharper disable once CSharpWarnings::CS1591
        public override void Rename(string oldPath, string newPath, string userName, string userComment)
        {
            _cacheFileService.Rename(GetIpsFullPath(oldPath), GetIpsFullPath(newPath), userName, userComment);
        }

        // ReSharper disable once CSharpWarnings::CS1591
        public override void RenameDir(string oldPath, string newPath, string userName, string userComment)
        {
            _cacheFileService.RenameDir(GetIpsFullPath(oldPath), GetIpsFullPath(newPath), userName, userComment);
        }

        // ReSharper disable once CSharpWarnings::CS1591
        public override void Put(string path, Stream stream, string userName, string userComment)
        {
            _cacheFileService.Put(GetIpsFullPath(path), stream, userName, userComment);
        }

        /// <summary>
        /// The listing from the inner cache only; its entries keep the full IPS paths.
        /// </summary>
        public override Collection<FileSystemInfo> GetDirCached(string path)
        {
            return _cacheFileService.GetDirCached(GetIpsFullPath(path));
        }

        // ReSharper disable once CSharpWarnings::CS1591
        public override Stream GetFileFromCache(string path)
        {
            return _cacheFileService.GetFileFromCache(GetIpsFullPath(path));
        }

        /// <summary>
        /// Gets exlcusion filter. This can be used to ignore folder during index built. 
        /// </summary>
        public override List<string> GetExclusionFilter { get { return _cacheFileService.GetExclusionFilter; } set { } }

        /// <summary>
        /// True to show debug messages in events. 
        /// </summary>
        public override bool ShowDebugMessages { get { return false; } set { } }

        /// <summary>
        /// Used to store index file in index directory.
        /// </summary>
        public override string CacheId
        {
            get
            {
                return _cacheId;
            }
        }

        /// <summary>
        /// Time to run of the underlying cache file service.
        /// </summary>
        public override TimeSpan TimeToRun { get { return _cacheFileService.TimeToRun; } }

        // ReSharper disable once CSharpWarnings::CS1591
        public override bool IsCacheValid()
        {
            // Cache validity, online state and update timing all come from the inner service,
            // because this wrapper keeps no cache of its own.
            return _cacheFileService.IsCacheValid();
        }

        // ReSharper disable once CSharpWarnings::CS1591
        public override void UpdateCache()
        { }

        // ReSharper disable once CSharpWarnings::CS1591
        public override void Start()
        { }

        // ReSharper disable once CSharpWarnings::CS1591
        public override void Stop()
        { }

        // ReSharper disable once CSharpWarnings::CS1591
        public override void Pause()
        { }

        // ReSharper disable once CSharpWarnings::CS1591
        public override void DeleteCache()
        { }

        // ReSharper disable once CSharpWarnings::CS1591
        public override bool IsFileServiceStateOnline()
        {
            return _cacheFileService.IsFileServiceStateOnline();
        }

        // ReSharper disable once CSharpWarnings::CS1591
        public override void AddExclusionFilter(string directory)
        {
            // The directory is passed through without adding the data root.
            _cacheFileService.AddExclusionFilter(directory);
        }

        /// <summary>
        /// True if update is in progress
        /// </summary>
        public override bool IsUpdating { get { return _cacheFileService.IsUpdating; } }

        /// <summary>
        /// Time to next update in ms.
        /// </summary>
        public override int NextUpdate { get { return _cacheFileService.NextUpdate; } }
        
        /// <summary>
        /// Dispose pattern.
        /// </summary>
        public override void Dispose()
        {
            if (_cacheFileService != null)
            {
                // Only the file-update forwarding handler is detached here. Removing it when it
                // was never attached has no effect.
                _cacheFileService.CacheFileUpdateComplete -= new EventHandler<CacheFileUpdateCompleteEventArgs>(IpsFileService_CacheFileUpdateComplete);
            }
        }

        // ReSharper disable once CSharpWarnings::CS1591
        public override Task WaitForOnline()
        {
            // The returned task is the inner service's, so awaiting it waits on the shared
            // connection.
            return _cacheFileService.WaitForOnline();
        }
    }
}
