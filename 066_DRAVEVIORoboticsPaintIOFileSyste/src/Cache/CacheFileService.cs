/*
 * Wraps a remote file service with a local replica cache so that reads can still be answered when
 * the connection drops. The live reads first refuse paths under the exclusion filter. They then
 * ask the wrapped service while it reports Connected, and fall back to the cache when it does not,
 * or when the call throws FileServiceOfflineException. That fallback is used only if the cache has
 * finished at least one update; otherwise the exception reaches the caller. Writes go to the
 * wrapped service first, then to the version log, and then mark the cache invalid and raise
 * CacheInvalidated. The cache's updater reports its progress back through the protected internal
 * On... methods, which raise this class's events.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    public class CacheFileService : FileService
    {
        /// <summary>
        /// Holds the subscribers of ByteTransferred; the wrapped service's event is joined only
        /// while at least one subscriber exists.
        /// </summary>
        private event EventHandler<ByteTransferredEventArgs> m_byteTransferred;
        /// <summary>
        /// Number of add calls minus remove calls, changed under lock(this); the forwarding handler
        /// is attached on the step from 0 to 1 and detached on the step from 1 to 0, so it is
        /// attached at most once.
        /// </summary>
        private int connectedToEventCount = 0;
        /// <summary>
        /// Path of the GetFile or Put in progress; wrapped-service progress is forwarded only while
        /// this is non-null, that is, during this class's own transfers.
        /// </summary>
        private string m_fileBeingTransferred = null;
        protected FileService m_fileService;
        private ICache m_cache;
        protected string m_ReplicaId;
        /// <summary>
        /// When true, IsOffline always reports online, whatever the wrapped service's Connected
        /// says.
        /// </summary>
        private bool _test;
        /// <summary>
        /// Told of construction, of each write made through this class and of each finished update
        /// pass.
        /// </summary>
        private IVersionLog _versionLog;

        public override event EventHandler<ByteTransferredEventArgs> ByteTransferred
        {
            add {
                m_byteTransferred += value;
                lock (this)
                {
                    if (connectedToEventCount == 0)
                        m_fileService.ByteTransferred += new EventHandler<ByteTransferredEventArgs>(m_fileService_ByteTransferred);

                    connectedToEventCount++;
                }
            }
            remove {
                m_byteTransferred -= value;
                lock (this)
                {
                    connectedToEventCount--;
                    if (connectedToEventCount == 0)
                        m_fileService.ByteTransferred -= new EventHandler<ByteTransferredEventArgs>(m_fileService_ByteTransferred);
                }
            }
        }

        /// <summary>
        /// Raised by Invalidate after every write made through this class and after a root change,
        /// with the affected path and a short reason.
        /// </summary>
        public event EventHandler<CacheInvalidatedEventArgs> CacheInvalidated; 

        void m_fileService_ByteTransferred(object sender, ByteTransferredEventArgs e)
        {   
            // Progress events that arrive while no GetFile or Put of this class is running are
            // dropped.
            if (m_byteTransferred != null && m_fileBeingTransferred != null)
            {
                m_byteTransferred(sender, e);
            }
        }

        public event EventHandler<CacheUpdateExceptionEventArgs> CacheUpdateException;
        public event EventHandler<CacheBeforeStartEventArgs> CacheUpdateBeforeStart;
        public event EventHandler<CacheUpdateStartEventArgs> CacheUpdateStart;
        public virtual event EventHandler<CacheUpdateCompletedEventArgs> CacheUpdateComplete;
        public event EventHandler<CacheFileUpdateStartEventArgs> CacheFileUpdateStart;
        public virtual event EventHandler<CacheFileUpdateCompleteEventArgs> CacheFileUpdateComplete;

        /// <summary>
        /// The On... methods are called by the cache updater during a pass, so these events are
        /// raised synchronously on whichever thread runs that pass.
        /// </summary>
        protected internal void OnCacheUpdateException(CacheUpdateExceptionEventArgs e)
        {
            if (CacheUpdateException != null)
            {
                this.CacheUpdateException(this, e);
            }
        }

        protected internal void OnCacheFileUpdateComplete(CacheFileUpdateCompleteEventArgs e)
        {
            if (this.CacheFileUpdateComplete != null)
            {
                this.CacheFileUpdateComplete(this, e);
            }
        }

        protected internal void OnCacheFileUpdateStart(CacheFileUpdateStartEventArgs e)
        {
            if (CacheFileUpdateStart != null)
            {
                this.CacheFileUpdateStart(this, e);
            }
        }

        protected internal void OnCacheUpdateComplete(CacheUpdateCompletedEventArgs e)
        {
            // The version log is told first, and is told even when no handler is subscribed.
            _versionLog.OnCacheUpdateComplete(e);

            if (CacheUpdateComplete != null)
            {
                this.CacheUpdateComplete(this,e);
            }
        }

        protected internal void OnCacheUpdateStart(CacheUpdateStartEventArgs e)
        {
            if (this.CacheUpdateStart != null)
            {
                this.CacheUpdateStart(this,e);
            }
        }

        protected internal void OnCacheUpdateBeforeStart(CacheBeforeStartEventArgs e)
        {
            if (this.CacheUpdateBeforeStart != null)
            {
                CacheUpdateBeforeStart(this, e);
            }
        }

        private List<string> m_exclusionFilter = new List<string>();
        private object lockCacheUpdate = new object();

        /// <summary>
        /// m_fileService, m_ReplicaId and m_root must be set before CreateCache, because the cache
        /// is built from them. CheckArguments throws ArgumentException for a null service or a null
        /// or empty replica id. With start true, the cache is scheduled for updates at once.
        /// </summary>
        internal CacheFileService(FileService fileService, string replicaId, string root, CacheType cacheType, bool start, IVersionLog versionLog, bool test)
        {
            _test = test;
            m_root = root;
            
            m_ReplicaId = replicaId;
            
            CheckArguments(fileService, replicaId);

            m_fileService = fileService;
            _versionLog = versionLog;

            // Only CacheType.Local creates a cache here; for any other type m_cache stays null
            // unless a subclass overrides CreateCache or sets Cache.
            CreateCache(cacheType);

            // A root change on the wrapped service invalidates the whole cache, and the event
            // carries the new root as its path.
            m_fileService.RootChanged += new EventHandler<RootChangedEventArgs>(m_fileService_RootChanged);
            // Every constructor hands in a version log (VersionLogFactory picks the configured one).
            _versionLog.OnFileServiceCreated(this);
            
            if (start)
                m_cache.Start();
        }

        /// <summary>
        /// Stacks a cache on top of another cache, always starting it, outside test mode, with the
        /// version log chosen by the current factory.
        /// </summary>
        internal CacheFileService(CacheFileService fileService, string replicaId, string root, CacheType cacheType) :
            this(fileService, replicaId, root, cacheType, true, VersionLogFactory.Current.GetVersionLog(), false)
        {
        }

        internal CacheFileService(FileService fileService, string replicaId, string root, CacheType cacheType, bool start, bool test) :
            this(fileService, replicaId, root, cacheType, start, VersionLogFactory.Current.GetVersionLog(), test)
        {
        }

        /// <summary>
        /// Leaves every field unset, including the cache and the version log.
        /// </summary>
        protected CacheFileService()
        {
        }

        internal object GetCacheLockObject()
        {
            return m_cache.GetCacheLockObject();
        }

        internal string Root
        {
            get
            {
                return m_root;
            }
        }

        /// <summary>
        /// The wrapped file service.
        /// </summary>
        internal FileService FileService
        {
            get { return m_fileService; }
        }

        internal bool Test
        {
            get { return _test; }
        }

        /// <summary>
        /// The setter replaces only this class's list and passes nothing to m_cache, unlike
        /// AddExclusionFilter, so entries set here do not reach the cache's own filter.
        /// </summary>
        public virtual List<string> GetExclusionFilter
        {
            get
            {
                return this.m_exclusionFilter;
            }
            set
            {
                this.m_exclusionFilter = value;
            }
        }

        public virtual bool ShowDebugMessages
        {
            get
            {
                return Log.ShowDebugMessages;
            }
            set
            {
                Log.ShowDebugMessages = value;
            }
        }

        internal virtual ICache Cache
        {
            get
            {
                return m_cache;
            }
            set
            {
                m_cache = value;
            }
        }

        internal virtual void CreateCache(CacheType cacheType)
        {
            if(cacheType == CacheType.Local)
                m_cache = new Local.LocalCache(m_fileService, this, m_ReplicaId, m_root);
        }

        /// <summary>
        /// Comes from the cache, so it is the id used in every debug message of this class.
        /// </summary>
        public virtual string CacheId
        {
            get { return m_cache.ReplicaId; }
        }

        public virtual TimeSpan TimeToRun
        {
            get { return m_cache.TimeToRun; }
        }

        public override void SetUserAndPassword(string userName, string password)
        {
            m_fileService.SetUserAndPassword(userName, password);
        }

        private static void CheckArguments(FileService fileService, string replicaId)
        {
            if (fileService == null)
            {
                throw new System.ArgumentException("fileService argument can not be null");
            }

            if (replicaId == null || replicaId.Length == 0)
            {
                throw new System.ArgumentException("replicaId argument can not be null or empty");
            }
        }

        void m_fileService_RootChanged(object sender, RootChangedEventArgs e)
        {
            Invalidate("Root changed", e.NewRoot);
        }

        public override string CommunicationType
        {
            // For example, a wrapped type "FTP" is reported as "Replica - FTP".
            get { return "Replica - " + m_fileService.CommunicationType; }
        }

        public override bool Connected
        {
            get { return m_fileService.Connected; }
        }

        /// <summary>
        /// Answers only from the cache, even while online; the validity check feeds the debug log
        /// alone and does not stop a stale listing from being returned.
        /// </summary>
        public virtual Collection<FileSystemInfo> GetDirCached(string path)
        {
            if (InExclusionFilter(path))
            {
                return new Collection<FileSystemInfo>();
            }

            // isValid is only logged; the choice between the live service and the cache depends on
            // IsOffline.
            bool isValid = IsCacheValid(path);
            Log.DebugMessage(CacheId, "GetDir({0}) on cacheId: {1}, CacheValid = {2}",path, CacheId, isValid);

            return m_cache.GetDir(path);
        }


        public override Collection<FileSystemInfo> GetDir(string path)
        {
            if (InExclusionFilter(path))
            {
                return new Collection<FileSystemInfo>();
            }

            bool isValid = IsCacheValid(path);
            Log.DebugMessage(CacheId, "GetDir({0}) on cacheId: {1}, CacheValid = {2}", path, CacheId, isValid);

            // IsOffline is checked before the call, and the catch below covers a connection that
            // is lost during the call.
            if (IsOffline)
            {
                return m_cache.GetDir(path);
            }
            else
            {
                try
                {
                    return m_fileService.GetDir(path);
                }
                catch (FileServiceOfflineException)
                {
                    // A cache that has never finished an update is not used as a fallback, so the
                    // caller gets the offline exception instead.
                    if (m_cache.IsUpdateCompletedOnce)
                    {
                        return m_cache.GetDir(path);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same exclusion, offline and fallback steps as GetDir(path), with the search
        /// pattern passed to both sources.
        /// </summary>
        public override Collection<FileSystemInfo> GetDir(string path, string searchPattern)
        {
            if (InExclusionFilter(path))
            {
                return new Collection<FileSystemInfo>();
            }

            bool isValid = IsCacheValid(path);
            Log.DebugMessage(CacheId, "GetDir({0}, {1}) on cacheId: {2}, CacheValid = {3}", path, searchPattern, CacheId, isValid);

            if (IsOffline)
            {
                return m_cache.GetDir(path, searchPattern);
            }
            else
            {
                try
                {
                    return m_fileService.GetDir(path,searchPattern);
                }
                catch (FileServiceOfflineException)
                {
                    if (m_cache.IsUpdateCompletedOnce)
                    {
                        return m_cache.GetDir(path, searchPattern);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Runs job; on FileServiceOfflineException it stops the cache's updates and runs cacheJob,
        /// but only once an update has finished, otherwise it rethrows.
        /// </summary>
        private object RunAction(Func<object> job, Func<object> cacheJob)
        {
            try
            {
                return job();
            }
            catch (FileServiceOfflineException)
            {
                Stop();

                if (m_cache.IsUpdateCompletedOnce)
                {
                    return cacheJob();
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Follows the same steps as the other GetDir overloads; the cache is asked with the same
        /// pattern and search option.
        /// </summary>
        public override Collection<FileSystemInfo> GetDir(string path, string searchPattern, SearchOption searchOption)
        {
            if (InExclusionFilter(path))
            {
                return new Collection<FileSystemInfo>();
            }

            bool isValid = IsCacheValid(path);
            Log.DebugMessage(CacheId, "GetDir({0}, {1}, {2}) on cacheId: {3}, CacheValid = {4}", path, searchPattern,searchOption, CacheId, isValid);

            if (IsOffline)
            {
                return m_cache.GetDir(path, searchPattern, searchOption);
            }
            else
            {
                try
                {
                    return m_fileService.GetDir(path, searchPattern, searchOption);
                }
                catch (FileServiceOfflineException)
                {
                    if (m_cache.IsUpdateCompletedOnce)
                    {
                        return m_cache.GetDir(path, searchPattern, searchOption);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Writes throw CacheException for excluded paths, whereas reads return empty or false.
        /// </summary>
        public override void DeleteFile(string path, string userName = "", string userComment = "")
        {
            if (InExclusionFilter(path))
            {
                throw new CacheException(String.Format("Path:{0} is in the exclusion filter, operation is not allowed", path));
            }

            Log.DebugMessage(CacheId, "DeleteFile({0}) on cacheId:{1}", path, CacheId);
            // The wrapped delete runs first; if it throws, neither the version log nor the cache
            // is touched.
            m_fileService.DeleteFile(path,userName,userComment);
            _versionLog.OnDelete(path,userName,userComment);
            Invalidate("Delete file", path);
        }

        /// <summary>
        /// Answers from the cache only; an excluded path reports false.
        /// </summary>
        public bool FileExistsCached(string path)
        {
            if (InExclusionFilter(path))
            {
                return false;
            }

            bool isValid = IsCacheValid(path);
            Log.DebugMessage(CacheId, "FileExists({0}) on cacheId: {1}, CacheValid = {2}", path, CacheId, isValid);

            return m_cache.FileExists(path);
        }

        /// <summary>
        /// An excluded path reports false rather than throwing, so it looks absent to callers.
        /// </summary>
        public override bool FileExists(string path)
        {
            if (InExclusionFilter(path))
            {
                return false;
            }

            bool isValid = IsCacheValid(path);
            Log.DebugMessage(CacheId, "FileExists({0}) on cacheId: {1}, CacheValid = {2}", path, CacheId, isValid);

            if (IsOffline)
            {
                return m_cache.FileExists(path);
            }
            else
            {
                try
                {
                    return m_fileService.FileExists(path);
                }
                catch (FileServiceOfflineException)
                {
                    if (m_cache.IsUpdateCompletedOnce)
                    {
                        return m_cache.FileExists(path);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }
       

        public override void CreateDirectory(string path,string userName = "", string userComment = "")
        {
            if (InExclusionFilter(path))
            {
                throw new CacheException(String.Format("Path:{0} is in the exclusion filter, operation is not allowed", path));
            }

            Log.DebugMessage(CacheId, "CreateDirectory({0}) on cacheId:{1}", path, CacheId);
            m_fileService.CreateDirectory(path,userName,userComment);
            _versionLog.OnCreateDirectory(path,userName,userComment);
            // The whole cache is invalidated, not only this path, so the next update pass
            // re-checks everything.
            Invalidate("Create directory", path);
        }

        public override void DeleteDirectory(string path,string userName = "", string userComment = "")
        {
            if (InExclusionFilter(path))
            {
                throw new CacheException(String.Format("Path:{0} is in the exclusion filter, operation is not allowed", path));
            }

            Log.DebugMessage(CacheId, "DeleteDirectory({0}) on cacheId:{1}", path, CacheId);
            m_fileService.DeleteDirectory(path,userName,userComment);
            _versionLog.OnDeleteDirectory(path, userName, userComment);
            Invalidate("Delete directory", path);
        }

        public override bool DirectoryExists(string path)
        {
            if(InExclusionFilter(path))
            {
                return false;
            }

            bool isValid = IsCacheValid(path);
            Log.DebugMessage(CacheId, "DirectoryExists({0}) on cacheId: {1}, CacheValid = {2}", path, CacheId, isValid);

            if (IsOffline)
            {
                return m_cache.DirectoryExists(path);
            }
            else
            {
                try
                {
                    return m_fileService.DirectoryExists(path);
                }
                catch (FileServiceOfflineException)
                {
                    if (m_cache.IsUpdateCompletedOnce)
                    {
                        return m_cache.DirectoryExists(path);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        public override void Rename(string oldPath, string newPath,string userName = "", string userComment = "")
        {
            // Both paths are checked, so moving a file into or out of an excluded tree is refused.
            if (InExclusionFilter(oldPath) || InExclusionFilter(newPath))
            {
                throw new CacheException(String.Format("either oldPath:{0} or newPath:{1} is in the exclusion filter, operation is not allowed", oldPath, newPath));
            }

            Log.DebugMessage(CacheId, "Rename({0}, {1}) on cacheId:{2}", oldPath, newPath, CacheId);
            m_fileService.Rename(oldPath, newPath,userName,userComment);
            _versionLog.OnRename(oldPath,newPath,userName,userComment);
            // The invalidation event carries oldPath only; newPath appears in the version log but
            // not in CacheInvalidated.
            Invalidate("Rename", oldPath);
        }

        public override void RenameDir(string oldPath, string newPath, string userName = "", string userComment = "")
        {
            if (InExclusionFilter(oldPath) || InExclusionFilter(newPath))
            {
                throw new CacheException(String.Format("either oldPath:{0} or newPath:{1} is in the exclusion filter, operation is not allowed", oldPath, newPath));
            }

            Log.DebugMessage(CacheId, "RenameDir({0}, {1}) on cacheId:{2}", oldPath, newPath, CacheId);
            m_fileService.RenameDir(oldPath, newPath,userName,userComment);
            _versionLog.OnRenameDir(oldPath, newPath, userName, userComment);
            Invalidate("RenameDir", oldPath);
        }

        /// <summary>
        /// Reads only from the cache; an excluded path gives null, so callers must check for it.
        /// </summary>
        public virtual Stream GetFileFromCache(string path)
        {
            if (InExclusionFilter(path))
            {
                return null;
            }

            bool isValid = IsCacheValid(path);
            Log.DebugMessage(CacheId, "GetFileFromCache({0}) on cacheId: {1}, CacheValid = {2}", path, CacheId, isValid);

            return m_cache.Get(path);
        }

        public override Stream GetFile(string path)
        {
            // Unlike the writes, an excluded path here returns null instead of throwing.
            if (InExclusionFilter(path))
            {
                return null;
            }

            // Set before reading so that ByteTransferred forwards the wrapped service's progress
            // during the download.
            this.m_fileBeingTransferred = path;
            Stream s=null;

            bool isValid = IsCacheValid(path);
            Log.DebugMessage(CacheId, "GetFile({0}) on cacheId: {1}, CacheValid = {2}", path, CacheId, isValid);
            
            if (IsOffline)
            {
                s = m_cache.Get(path);
            }
            else
            {
                try
                {
                    s = m_fileService.GetFile(path);
                }
                catch (FileServiceOfflineException)
                {
                    if (m_cache.IsUpdateCompletedOnce)
                    {
                        return m_cache.Get(path);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            m_fileBeingTransferred = null;

            return s;
        }

        public override void Put(string path, Stream stream)
        {
            // Stores the file with an empty user name and comment in the version log.
            Put(path, stream, string.Empty, string.Empty);
        }

        public override void Put(string path, Stream stream, string userName, string userComment)
        {
            if (InExclusionFilter(path))
            {
                throw new CacheException(String.Format("Path:{0} is in the exclusion filter, operation is not allowed", path));
            }

            this.m_fileBeingTransferred = path;

            Log.DebugMessage(CacheId, "Put({0}, {1}) on cacheId:{2}", path, "Stream", CacheId);
            // The wrapped upload runs first; if it throws, the version log and the cache are left
            // unchanged.
            m_fileService.Put(path, stream);
            // The stream must be seekable: it is rewound to position 0 so the version log reads
            // the whole content that was just uploaded.
            stream.Seek(0, SeekOrigin.Begin);
            _versionLog.OnPut(path,stream, userName,userComment);
            Invalidate("Put", path);
            m_fileBeingTransferred = null;
        }

        /// <summary>
        /// Each file is uploaded and invalidated in turn. A blocked path throws partway; the files
        /// uploaded before it are first written to the version log, with the change set's user
        /// and comment, as the whole change set is after the loop.
        /// </summary>
        public override void Put(ChangeSet changeset)
        {
            // Carries the change set's user and comment, so the partial log entry written for a
            // blocked path looks like the full one.
            ChangeSet uploaded = new ChangeSet { UserName = changeset.UserName, UserComment = changeset.UserComment };
	        foreach(KeyValuePair<string,Stream> pair in changeset.Files)
	        {
		        String path = pair.Key;
		        Stream stream = pair.Value;

                if (InExclusionFilter(path))
                {
                    if (uploaded.Files.Count > 0)
                        _versionLog.OnPut(uploaded);
                    throw new CacheException(String.Format("Path:{0} is in the exclusion filter, operation is not allowed", path));
                }

                this.m_fileBeingTransferred = path;

                Log.DebugMessage(CacheId, "Put({0}, {1}) on cacheId:{2}", path, "Stream", CacheId);
                m_fileService.Put(path, stream);
                // Rewound because the same stream object is later read again by the version log,
                // through uploaded or through the whole change set.
                stream.Seek(0, SeekOrigin.Begin);
                Invalidate("Put", path);
                m_fileBeingTransferred = null;
                uploaded.AddFile(path, stream);
            }

            // Reached only when no path was blocked; every file of the change set is then logged
            // in one call.
            _versionLog.OnPut(changeset);
        }

        protected void WriteChangeLog(string path, string userName, string userComment, string operation)
        {

        }

        /// <summary>
        /// Linear scan in list order; the first matching entry logs and returns true, and an empty
        /// list lets every path through.
        /// </summary>
        private bool InExclusionFilter(string path)
        {
            foreach (string s in m_exclusionFilter)
            {
                if (FileSystemPath.InPath(s, path, SearchOption.AllDirectories))
                {
                    Log.DebugMessage(CacheId, "Path: {0} is in exclusion filter on CacheId:{1}", path, CacheId);
                    return true;
                }
            }
            return false;
        }

        public virtual bool IsCacheValid()
        {
            return m_cache.IsValid;
        }

        /// <summary>
        /// True only when the cache is valid and the path is not excluded; an invalid cache reports
        /// false without scanning the filter.
        /// </summary>
        protected bool IsCacheValid(string path)
        {
            bool isValid = IsCacheValid();
            if (isValid)
                return !InExclusionFilter(path);
            else
                return isValid;
        }

        public virtual void UpdateCache()
        {
            Log.DebugMessage(CacheId, "UpdateCache on CacheId:{0}", CacheId);
            m_cache.UpdateCache();
        }

        public virtual void Start()
        {
            Log.DebugMessage(CacheId, "Start on CacheId:{0}", CacheId);
            m_cache.Start();
        }

        public virtual void Stop()
        {
            Log.DebugMessage(CacheId, "Stop on CacheId:{0}", CacheId);
            m_cache.Stop();
        }
        public virtual void Pause()
        {
            Log.DebugMessage(CacheId, "Pause on CacheId:{0}", CacheId);
            m_cache.Pause();
        }

        public virtual void DeleteCache()
        {
            m_cache.DeleteCache();
        }

        public virtual bool IsFileServiceStateOnline()
        {
            // In test mode IsOffline is always false, so this always reports online.
            return !IsOffline;
        }

        /// <summary>
        /// Completes when the wrapped file service is online.
        /// </summary>
        public virtual Task WaitForOnline()
        {
            // Polls every 500 ms on a thread-pool thread, with no timeout or cancellation, so the
            // task stays pending for as long as the service stays offline. In test mode it
            // completes at once.
            return Task.Run(() =>
            {
                while (!IsFileServiceStateOnline())
                {
                    Thread.Sleep(500);
                }
            });
        }

        /// <summary>
        /// Adds the entry to this class's list, which blocks caller operations, and passes it to
        /// the cache as well.
        /// </summary>
        public virtual void AddExclusionFilter(string directory)
        {
            Log.DebugMessage(CacheId, "AddExclusionFilter on CacheId:{0} with directory:{1}", CacheId, directory);
            m_exclusionFilter.Add(directory);
            m_cache.AddExclusionFilter(directory);
        }

        public virtual bool IsUpdating
        {
            get
            {
                return m_cache.IsUpdating;
            }
        }

        public virtual int NextUpdate
        {
            // Comes straight from the cache; for a CacheUpdater, -1 means stopped or paused.
            get { return m_cache.NextUpdate; }
        }

        private bool IsOffline
        {
            get
            {
                // Test mode never reports offline, so the reads always try the wrapped service
                // first and use the cache only through the exception fallback.
                if (_test)
                {
                    return false;
                }
                return !m_fileService.Connected;
            }
        }

        internal IVersionLog VersionLog
        {
            get { return _versionLog; }
        }

        /// <summary>
        /// Invalidates the whole cache, whatever the path; path and reason only go into the event.
        /// </summary>
        private void Invalidate(String reason, string path)
        {
            m_cache.Invalidate();

            if (CacheInvalidated != null)
            {
                CacheInvalidated(this, new CacheInvalidatedEventArgs(path, reason));
            }
        }

        public override void Dispose()
        {
            // The wrapped base is disposed before the cache's updates are stopped.
            base.Dispose();
            m_cache.Stop();   
        }
    }

    /// <summary>
    /// Payload of CacheInvalidated: the path that was written, or the new root, and a short reason
    /// text.
    /// </summary>
    public class CacheInvalidatedEventArgs : EventArgs
    {
        string m_path;
        string m_reason;

        public CacheInvalidatedEventArgs(string path, string reason)
        {
            m_path = path;
            m_reason = reason;
        }

        public string Path
        {
            get
            {
                return m_path;
            }
        }

        public string Reason
        {
            get
            {
                return m_reason;
            }
        }
    }
}
