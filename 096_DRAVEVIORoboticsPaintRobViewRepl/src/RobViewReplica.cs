using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.TempStorage;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.VersionControl;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DRAVEVIO.Robotics.Paint.IO.FileSystem;
using FileSystemInfo = DRAVEVIO.Robotics.Paint.IO.FileSystem.FileSystemInfo;

namespace DRAVEVIO.Robotics.Paint.RobView.Replica
{
    /// <summary>
    /// Adapts a CacheFileService to the plugin IReplica API. Operations that change the remote are
    /// refused while the state is Offline, bracketed by the factory's Before/After notifications,
    /// and their failures are logged and rethrown as ReplicaException. Version control calls cast
    /// the cache service to GitFileService and so need a Git-backed cache.
    /// </summary>
    public class RobViewReplica : IReplica, IReplicaBase
    {
        #region M_Events
        /// <summary>
        /// Static, so one subscriber serves every replica. Raising it with no handler attached
        /// throws a NullReferenceException, so a host must subscribe before any commit that asks
        /// for a comment.
        /// </summary>
        public static event EventHandler<VersionControlAddCommitCommentEventArgs> VersionControlAddCommitComment;

        public event EventHandler<ByteTransferredEventArgs> ByteTransferred;

        private event EventHandler<ReplicaCacheInvalidatedEventArgs> m_cacheInvalidate;

        private event EventHandler<EventArgs> m_cacheUpdateComplete;

        private event EventHandler<EventArgs> m_VersionControlRepositoryInitialized;

        private event EventHandler<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.VersionControl.VersionControlFoundFileInHistoryEventArgs> m_foundFileInHistory;

        /// <summary>
        /// Raised when a file has been found in the version control history.
        /// </summary>
        public event EventHandler<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.VersionControl.VersionControlFoundFileInHistoryEventArgs> VersionControlFoundFileInHistory
        {
            add
            {
                // Subscribing is refused while version control is off, so plugins get a
                // ReplicaException rather than a handler that would never fire.
                if (GitSettingsManager.WatcherOn)
                {
                    GitFileService fileService = CacheFileService as GitFileService;
                    // Only the first subscriber hooks the Git service, so the underlying event
                    // holds one forwarding handler however many plugins listen here.
                    if (m_foundFileInHistory == null || m_foundFileInHistory.GetInvocationList().Length == 0)
                    {
                        fileService.GitFoundFileInHistory += m_cacheFileService_GitFoundFileInHistory;
                    }
                    m_foundFileInHistory += value;
                }
                else
                {
                    throw new ReplicaException("Version Control was turned off!");
                }

            }
            remove
            {
                // The remove accessor has no WatcherOn or null check, so fileService is null on a
                // cache service that is not a GitFileService.
                GitFileService fileService = CacheFileService as GitFileService;
                m_foundFileInHistory -= value;
                // The forwarding handler is unhooked once the last subscriber leaves, so the Git
                // service keeps no reference to this replica for history results nobody wants.
                if (m_foundFileInHistory == null || m_foundFileInHistory.GetInvocationList().Length == 0)
                {
                    fileService.GitFoundFileInHistory -= m_cacheFileService_GitFoundFileInHistory;
                }
            }
        }

        /// <summary>
        /// Raised when the replica has failed to do an operation. 
        /// </summary>
        public event EventHandler<OperationFailedEventArgs> OperationFailed;

        /// <summary>
        /// Raised when a file or directory has been changed.
        /// The file will have the correct values for Path, LastModified, IsDirectory, Size.
        /// If the IFile is deleted (due to external changes) then the IFile.Exist will return false.
        /// and IFile.Size will u return -1.
        /// </summary>
        public event EventHandler<FileChangedEventArgs> FileChanged;

        /// <summary>
        /// Invalidation of cache. All cached values should be thrown away.
        /// This is due to communication failure or probably by Replica Web Service started.
        /// </summary>
        public event EventHandler<ReplicaCacheInvalidatedEventArgs> CacheInvalidate
        {
            add
            {
                // The cache service's event is hooked lazily on the first subscriber and unhooked
                // after the last. Adding and removing the same handler twice leaves the hook
                // balanced.
                if (m_cacheInvalidate == null || m_cacheInvalidate.GetInvocationList().Length == 0)
                {
                    m_cacheFileService.CacheInvalidated += m_cacheFileService_CacheInvalidated;
                }
                m_cacheInvalidate += value;
            }
            remove
            {
                m_cacheInvalidate -= value;
                if (m_cacheInvalidate == null || m_cacheInvalidate.GetInvocationList().Length == 0)
                {
                    m_cacheFileService.CacheInvalidated -= m_cacheFileService_CacheInvalidated;
                }
            }
        }

        /// <summary>
        /// Fired when the cache have been updated completly.
        /// </summary>
        public event EventHandler<EventArgs> CacheUpdateComplete
        {
            add
            {
                if (m_cacheUpdateComplete == null || m_cacheUpdateComplete.GetInvocationList().Length == 0)
                {
                    m_cacheFileService.CacheUpdateComplete += m_cacheFileService_CacheUpdateComplete;
                }
                m_cacheUpdateComplete += value;
            }
            remove
            {
                m_cacheUpdateComplete -= value;
                if (m_cacheUpdateComplete == null || m_cacheUpdateComplete.GetInvocationList().Length == 0)
                {
                    m_cacheFileService.CacheUpdateComplete -= m_cacheFileService_CacheUpdateComplete;
                }
            }
        }

        /// <summary>
        /// Re-raises the cache event with this replica as sender and empty EventArgs. The
        /// CacheUpdateCompletedEventArgs details are dropped.
        /// </summary>
        private void m_cacheFileService_CacheUpdateComplete(object sender, CacheUpdateCompletedEventArgs e)
        {
            if (m_cacheUpdateComplete != null)
            {
                m_cacheUpdateComplete(this, new EventArgs());
            }
        }

        /// <summary>
        /// fired when the version control repository has been initialized
        /// </summary>
        public event EventHandler<EventArgs> VersionControlRepositoryInitialized
        {
            add
            {
                // Unlike the remove accessor, this add has no null check. It throws a
                // NullReferenceException when the cache service is not a GitFileService.
                if (m_VersionControlRepositoryInitialized == null || m_VersionControlRepositoryInitialized.GetInvocationList().Length == 0)
                {
                    (CacheFileService as GitFileService).GitRepositoryInitialized += RobViewReplica_VersionControlRepositoryInitialized;
                }
                m_VersionControlRepositoryInitialized += value;
            }
            remove
            {
                m_VersionControlRepositoryInitialized -= value;
                if (m_VersionControlRepositoryInitialized == null || m_VersionControlRepositoryInitialized.GetInvocationList().Length == 0)
                {
                    GitFileService fileService = CacheFileService as GitFileService;
                    if (fileService != null)
                    {
                        fileService.GitRepositoryInitialized -= RobViewReplica_VersionControlRepositoryInitialized;
                    }
                }
            }
        }
        #endregion

        #region M_Fields
        private FileServiceState m_FileServiceState;
        private CacheFileService m_cacheFileService;
        private IMachine m_machine;
        private ReplicaTempStorage m_tempStorage;
        private ReplicatorElement _replicaElement;
        #endregion

        #region M_Properties

        internal CacheFileService CacheFileService
        {
            get
            {
                return m_cacheFileService;
            }
            set
            {
                m_cacheFileService = value;
            }
        }
        #endregion

        #region M_Constructor

        /// <summary>
        /// The replica starts in the default FileServiceState. Save and the other write operations
        /// follow IsOffline, which is true only for Offline, so this initial state decides whether
        /// writes are allowed before SetFileServiceState is first called.
        /// </summary>
        internal RobViewReplica(CacheFileService cacheFileService, IMachine machine, string root, ReplicatorElement replicaElement)
        {
            m_machine = machine;

            m_cacheFileService = cacheFileService;
            _replicaElement = replicaElement;

            // The commit comment request is only wired when version control is on at construction
            // time. Turning it on later does not attach it for this instance.
            if (GitSettingsManager.WatcherOn)
            {
                GitFileService fileService = m_cacheFileService as GitFileService;
                if (fileService != null)
                {
                    fileService.GitAddCommitComment += GitFileServiceOperations_GitAddCommitComment;
                }
            }			
            // Every per-file cache update becomes a FileChanged event. The subscription is never
            // removed here, so the cache service keeps this replica alive.
            m_cacheFileService.CacheFileUpdateComplete += m_cacheFileService_CacheFileUpdateComplete;

            // Temp storage gets this replica so it can save through the internal Save overload
            // with tempStorage set to true.
            m_tempStorage = new ReplicaTempStorage(root, cacheFileService.CacheId, this);
        }

        /// <summary>
        /// Passes sender as null and gives no transaction. Only the path details and replica ID
        /// identify which commit needs a comment.
        /// </summary>
        private void GitFileServiceOperations_GitAddCommitComment(object sender, GitAddCommitCommentEventArgs e)
        {
            VersionControlAddCommitComment(null, new VersionControlAddCommitCommentEventArgs(e.WorkingDirPath, e.RelativeFilePathOfCommitItem, e.ReplicaID, null));
        }

        /// <summary>
        /// Asks the host for a comment for a whole transaction. The path fields are null, which
        /// tells this request apart from the per-file one above.
        /// </summary>
        internal static void GetUserComment(IVersionControlTransaction transaction)
        {
            VersionControlAddCommitComment(null, new VersionControlAddCommitCommentEventArgs(null, null, null, transaction));
        }

        #endregion

        private void m_cacheFileService_CacheFileUpdateComplete(object sender, CacheFileUpdateCompleteEventArgs e)
        {
            OnFileChanged(new FileChangedEventArgs(GetFileChangedType(e), new FileServiceInfo(e.FileSystemInfo, CacheId)));
        }


        /// <summary>
        /// Maps cache actions to plugin change types. A file fetched into the cache, new or updated,
        /// is reported as Changed, not as a new kind of event, and any other action becomes
        /// Unknown. The cache reports a remote rename as a delete and a get.
        /// </summary>
        private FileChangedType GetFileChangedType(CacheFileUpdateCompleteEventArgs e)
        {
            if (e.CacheAction == CacheAction.Get || e.CacheAction == CacheAction.Update)
            {
                return FileChangedType.Changed;
            }

            if (e.CacheAction == CacheAction.Delete)
            {
                return FileChangedType.Deleted;
            }

            return FileChangedType.Unknown;
        }

        #region Event Functions
        /// <summary>
        /// Exceptions thrown by subscribers are logged and swallowed, so a faulty plugin handler
        /// cannot break the cache notification that triggered it.
        /// </summary>
        protected void OnFileChanged(FileChangedEventArgs e)
        {
            try
            {
                if (FileChanged != null)
                {
                    FileChanged(this, e);
                }
            }
            catch (Exception exce)
            {
                Logger.Internal.LogException(exce);
            }
        }

        /// <summary>
        /// Same shielding as OnFileChanged. A failing handler must not turn a reported failure into
        /// a thrown one.
        /// </summary>
        protected void OnOperationFailed(OperationFailedEventArgs e)
        {
            try
            {
                if (OperationFailed != null)
                {
                    OperationFailed(this, e);

                }
            }
            catch (Exception exe)
            {
                Logger.Internal.LogException(exe);
            }
        }
        #endregion


        #region IReplica Members

        /// <summary>
        /// The calling replica is always first in the list, followed by the extra replicas in the
        /// order given. A null params array throws on the foreach.
        /// </summary>
        public IVersionControlTransaction VersionControlCreateTransaction(params IReplica[] replicas)
        {

            List<IReplica> replicaList = new List<IReplica>();
            replicaList.Add(this);
            foreach (IReplica replica in replicas)
            {
                replicaList.Add(replica);
            }

            return new VersionControlTransaction(replicaList);
        }

        /// <summary>
        /// Gets the Version Control repository path
        /// </summary>
        public string VersionControlRepositoryPath
        {
            get
            {
                if (GitSettingsManager.WatcherOn == true)
                {
                    GitFileService fileService = m_cacheFileService as GitFileService;
                    // Version control being on is not checked against the cache type. A cache
                    // service that is not a GitFileService throws here instead of returning null.
                    return fileService.RepositoryPath;
                }
                return null;
            }
        }

        /// <summary>
        /// disposes the version control repository
        /// </summary>
        public void VersionControlDisposeRepository()
        {
            GitFileService fileService = m_cacheFileService as GitFileService;
            if (fileService != null)
            {
                // Unhooks the commit comment handler before disposing, so a disposed service
                // cannot call back into this replica. Other Git event hooks made through the event
                // accessors stay attached.
                fileService.GitAddCommitComment -= GitFileServiceOperations_GitAddCommitComment;
                fileService.Dispose();
            }
        }

        /// <summary>
        /// This method will stages a single file for commiting. You will also need to specify with an comment and author
        /// </summary>
        /// <param name="relativeFilePath">Path to file to be staged</param>
        /// <param name="comment">Comment that is to be added</param>
        /// <param name="author">Author to be added</param>
        public void VersionControlStageAndCommit(string relativeFilePath, string comment, string author)
        {
            if (GitSettingsManager.WatcherOn)
            {
                GitFileService gitFileService = m_cacheFileService as GitFileService;
                gitFileService.StageAndCommit(relativeFilePath, comment, author);
            }
            else throw new ReplicaException("Version Control was turned off!");
            
        }

        /// <summary>
        /// This method will return a specified file from history 
        /// </summary>
        /// <param name="path">Path of file relative to the repository</param>
        /// <param name="versionId">The version id of the file you wish to retrive, if versionId == null then latest version of file will be retrieved</param>
        /// <returns>returns an IVersionControlFile if the file was foudn else it returns null</returns>
        public IVersionControlFile VersionControlGetFileFromHistory(string path, string versionId)
        {

            // When version control is off this returns null rather than throwing, unlike the other
            // version control methods. Callers cannot tell "off" from "not found" here.
            if (GitSettingsManager.WatcherOn == true)
            {
                GitFileService gitFileService = m_cacheFileService as GitFileService;
                return new VersionControlFile(gitFileService.GetFileContentFromHistory(path, versionId));
            }
            return null;
        }

        /// <summary>
        /// Cancels a operation to get file history from both remote and local repository 
        /// </summary>
        public void VersionControlCancelFileHistory()
        {
            if (GitSettingsManager.WatcherOn == true)
            {
                GitFileService gitFileService = m_cacheFileService as GitFileService;
                gitFileService.CancelGetFileHistory();
            }
            else throw new ReplicaException("Version Control was turned off!");
        }

        /// <summary>
        /// This will start the process of retriving the file history for the entire .rapid directory
        /// </summary>
        public void VersionControlGetHistory()
        {
            // "/" with IsDirectory true asks for the history of the whole replica root.
            VersionControlGetHistory("/", true);
        }

        /// <summary>
        /// Retrieves the newest version id for the specified file
        /// </summary>
        /// <param name="path">path of the file</param>
        /// <returns>the versionId for the specified file</returns>
        public string VersionControlGetNewestVersion(string path)
        {
            if (GitSettingsManager.WatcherOn == true)
            {
                GitFileService gitFileService = m_cacheFileService as GitFileService;
                return gitFileService.GetNewestVersion(path);
            }
            else throw new ReplicaException("Version Control was turned off!");
        }

        /// <summary>
        /// This will start the process of retriving the file history for the spesific directory on a spesific module
        /// </summary>
        /// <param name="path">Directory or file path</param>
        /// <param name="IsDirectory">Spesifies if the path is a direcoty or a file</param>
        public void VersionControlGetHistory(string path, bool IsDirectory)
        {
            if (GitSettingsManager.WatcherOn == true)
            {
                GitFileService gitFileService = m_cacheFileService as GitFileService;
                gitFileService.GetVersionControlHistory(path, IsDirectory);
            }
            else throw new ReplicaException("Version Control was turned off!");

        }

        /// <summary>
        /// gets the Version Control Dir of the specified directoryName
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        public IList<IFileServiceInfo>[] VersionControlDir(string directory)
        {
            return VersionControlDir(directory, null);
        }

        /// <summary>
        /// gets the Version Control Dir of the specified directoryName
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        public IList<IFileServiceInfo>[] VersionControlDir(string directory, string searchPattern)
        {
            return VersionControlDir(directory, searchPattern, SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        /// gets the Version Control Dir of the specified directoryName
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        public IList<IFileServiceInfo>[] VersionControlDir(string directory, string searchPattern, SearchOption searchOption)
        {
            try
            {
                // This method does not check WatcherOn.
                GitFileService gitFileService = m_cacheFileService as GitFileService;

                // With no repository this returns an array of two null slots, not two empty lists.
                // Callers must null-check each slot.
                if ((!gitFileService.GitEntriesExist))
                {
                    return new List<IFileServiceInfo>[2];
                }

                // Slot 0 holds entries present in the cache, using the repository's path casing
                // where a match exists. Slot 1 holds entries known only to the repository.
                IList<IFileServiceInfo>[] mergedInfo = new List<IFileServiceInfo>[2];
                mergedInfo[0] = new List<IFileServiceInfo>();
                mergedInfo[1] = new List<IFileServiceInfo>();

                IList<GitFileInfoGetDir> gitInfos = gitFileService.GetAllPaths(directory);

                if (DirectoryExist(directory))
                {
                    Collection<FileSystemInfo> tmpDirInfo = m_cacheFileService.GetDir(directory, searchPattern, searchOption);
                    foreach (FileSystemInfo info in tmpDirInfo)
                    {
                        // Entries whose path contains "/.git" are the repository's own files and
                        // are never listed.
                        if (info.Path.Contains("/.git") == false)
                        {
                            string path = string.Empty;

                            // Matching is case-insensitive and normalises backslashes. For
                            // example, "\Prog\Main.mod" in the cache matches "/prog/main.mod" in
                            // Git, and the Git spelling is kept.
                            if (gitInfos.Where(a => a.Path.ToLowerInvariant() == info.Path.Replace("\\", "/").ToLowerInvariant()).Any())
                            {
                                path = gitInfos.Where(a => a.Path.ToLowerInvariant() == info.Path.Replace("\\", "/").ToLowerInvariant()).First().Path;
                            }
                            else path = info.Path;

                            // Each matched path is removed from gitInfos, so whatever is left
                            // after the loop exists only in history. This runs once per cache
                            // entry, so the cost grows with cache size times history size.
                            gitInfos = gitInfos.Where(a => a.Path.ToLowerInvariant() != info.Path.Replace("\\", "/").ToLowerInvariant()).ToList();

                            FileSystemInfo tInfo = new FileSystemInfo(info.Size, info.Name, path, info.LastModified, info.IsDirectory);
                            mergedInfo[0].Add(new FileServiceInfo(tInfo, CacheId));
                        }
                    }
                }

                foreach (GitFileInfoGetDir item in gitInfos)
                {
                    if (item.IsDirecoty == true)
                    {
                        // Entries that exist only in history carry size 0 and the current time,
                        // because no file on disk gives real values.
                        mergedInfo[1].Add(new FileServiceInfo(new FileSystemInfo(0, Path.GetFileName(item.Path), item.Path, DateTime.Now, true), CacheId));
                    }
                    else
                    {
                        mergedInfo[1].Add(new FileServiceInfo(new FileSystemInfo(0, Path.GetFileName(item.Path), item.Path, DateTime.Now, false), CacheId));
                    }
                }

                return mergedInfo;
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
                throw new ReplicaException("Version Control Dir failed", ex);
            }
        }

        /// <summary>
        /// Returns if the Version control repository exists
        /// </summary>
        public bool VersionControlRepositoryExists
        {
            get
            {
                GitFileService gitFileService = m_cacheFileService as GitFileService;
                return gitFileService.GitEntriesExist;
            }
        }


        #endregion


        #region M_Public_Methods
        /// <summary>
        /// Gets the current status of the replica
        /// </summary>
        /// <returns></returns>
        public FileServiceState GetFileServiceState()
        {
            return m_FileServiceState;
        }

        /// <summary>
        /// Sets the current status of the replica
        /// </summary>
        /// <param name="state"></param>
        public void SetFileServiceState(FileServiceState state)
        {
            // Online starts replication and Offline stops it. Any other state is only stored and
            // leaves replication as it is.
            m_FileServiceState = state;
            if (m_FileServiceState == FileServiceState.Online)
            {
                StartReplication();
            }
            if (m_FileServiceState == FileServiceState.Offline)
            {
                StopReplication();
            }
        }
        #endregion

        #region IReplica Members

        /// <summary>
        /// Gets all the files for the specified directory
        /// </summary>
        /// <param name="directory"></param>
        public IList<IFile> GetFiles(string directory)
        {
            return GetFiles(directory, null);
        }

        /// <summary>
        /// Gets all the files for the specified directory and filter string
        /// </summary>
        /// <param name="directory">Specifies the directory which should be enumerated</param>
        /// <param name="searchPattern">
        /// Specifies the string used to filter the information retrieved from the directory.
        /// It can include one or more *-wildcards. If a parameter does not exist, it will return all files and directories.
        /// </param>
        public IList<IFile> GetFiles(string directory, string searchPattern)
        {
            return GetFiles(directory, searchPattern, SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        /// Gets all the files for the specified directory and filter string
        /// </summary>
        /// <param name="directory">
        /// Specifies the directory which should be enumerated.
        /// </param>
        /// <param name="searchPattern">
        /// Specifies the string used to filter the information retrieved from the directory.
        /// It can include one or more *-wildcards.
        /// </param>
        /// <param name="searchOption">
        /// Specifies whether or not the search should include all subdirectories or just the top directory.
        /// </param>
        public IList<IFile> GetFiles(string directory, string searchPattern, SearchOption searchOption)
        {
            Collection<FileSystemInfo> dir;
            IList<IFile> list = new List<IFile>();

            try
            {
                dir = m_cacheFileService.GetDir(directory, searchPattern, searchOption);
                // A null listing from the cache is passed on as null, not as an empty list.
                // GetFile relies on this check.
                if (dir == null)
                {
                    return null;
                }
                foreach (FileSystemInfo info in dir)
                {
                    // Only plain files are returned. Directories and anything inside the .git
                    // folder are filtered out.
                    if ((info.IsDirectory == false) && (info.Path.Contains("/.git") == false))
                    {
                        list.Add(new File(info, this, CacheId, true));
                    }
                }
                return list;
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
                throw new ReplicaException("GetFiles failed", e);
            }
        }

        /// <summary>
        /// Returns a list of all the files and directories (non-recursive). 
        /// </summary>
        /// <param name="directory">Specifies the directory which should be enumerated</param>
        public IList<IFileServiceInfo> Dir(string directory)
        {
            return Dir(directory, null);
        }

        /// <summary>
        /// Returns a list of all the files and directories (non-recursive). 
        /// </summary>
        /// <param name="directory">Specifies the directory which should be enumerated</param>
        /// <param name="searchPattern">
        /// Specifies the string used to filter the information retrieved from the directory.
        /// It can include one or more *-wildcards. If a parameter does not exist, it will return all files and directories.
        /// </param>
        public IList<IFileServiceInfo> Dir(string directory, string searchPattern)
        {
            return Dir(directory, searchPattern, SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        /// Returns a list of all the files and directories (non-recursive). 
        /// </summary>
        /// <param name="directory">Specifies the directory which should be enumerated</param>
        /// <param name="searchPattern">Specifies the string used to filter the information retrieved from the directory. It can include one or more *-wildcards</param>
        /// <param name="searchOption">Specifies whether or not the search should include all subdirectories or just the top directory</param>
        public IList<IFileServiceInfo> Dir(string directory, string searchPattern, SearchOption searchOption)
        {
            Collection<FileSystemInfo> dir;
            IList<IFileServiceInfo> list = new List<IFileServiceInfo>();
            try
            {
                // Unlike GetFiles there is no null check. A null listing throws inside the try and
                // comes back as ReplicaException("Dir failed").
                dir = m_cacheFileService.GetDir(directory, searchPattern, searchOption);
                foreach (FileSystemInfo info in dir)
                {
                    if (info.Path.Contains("/.git") == false)
                    {
                        list.Add(new File(info, this, CacheId, true));
                    }
                }
                return list;
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
                throw new ReplicaException("Dir failed", e);
            }
        }

        /// <summary>
        /// Creates an IFile object but will not actualy create the file.
        /// </summary>
        /// <param name="path"></param>
        /// <returns>An non existing file.</returns>
        public IFile CreateFileObject(string path)
        {
            // When offline this returns null after raising OperationFailed, instead of throwing.
            // Callers must handle null.
            if (IsOffline)
            {
                OnOperationFailed(new OperationFailedEventArgs(this, ReplicaOperation.GetFiles, path, false));
            }
            else
            {
                // Size -1 and DateTime.MinValue mark the object as not existing. Nothing is
                // created on the remote.
                return new File(new FileSystemInfo(-1, System.IO.Path.GetFileName(path), path, DateTime.MinValue, false), this, CacheId, false);
            }
            return null;
        }

        /// <summary>
        /// Creates a file on the remote and returns the file if successfull.
        /// </summary>
        /// <param name="path">Path of the file to be created relative to the replica</param>
        /// <returns>The actual file</returns>
        public IFile CreateFile(string path)
        {
            if (IsOffline)
            {
                OnOperationFailed(new OperationFailedEventArgs(this, ReplicaOperation.GetFiles, path, false));
            }
            else
            {
                try
                {
                    RobViewReplicaFactory.OnBeforePut(this, new ReplicaUpdateEventArgs(path, CacheId, false));
                    // A null stream asks the cache to create an empty file. The result is read
                    // back through GetFile, so it is null if the new file does not show up in the
                    // listing.
                    m_cacheFileService.Put(path, null);
                    return GetFile(path);
                }
                catch (Exception e)
                {
                    Logger.Internal.LogException(e);
                    throw new ReplicaException("CreateFile failed", e);
                }
                finally
                {
                    // After-put runs even when Put throws, so factory listeners always see a
                    // matching Before/After pair.
                    RobViewReplicaFactory.OnAfterPut(this, new ReplicaUpdateEventArgs(path, CacheId, false));
                }
            }
            return null;
        }

        /// <summary>
        /// Creates a directory on the remote
        /// </summary>
        /// <param name="path">Path of the directory to be created relative to the replica</param>
        public void CreateDirectory(string path)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("Path", path);
            if (IsOffline)
            {
                OnOperationFailed(new OperationFailedEventArgs(this, ReplicaOperation.CreateDirectory, path, false));
                return;
            }
            try
            {
                RobViewReplicaFactory.OnBeforePut(this, new ReplicaUpdateEventArgs(path, CacheId, true));
                m_cacheFileService.CreateDirectory(path);
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
                throw new ReplicaException("CreateDirectory failed", e);
            }
            finally
            {
                RobViewReplicaFactory.OnAfterPut(this, new ReplicaUpdateEventArgs(path, CacheId, true));
            }
        }

        /// <summary>
        /// Deletes a directory on the remote
        /// </summary>
        /// <param name="path">Path of the directory to be deleted relative to the replica</param>
        public void DeleteDirectory(string path)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("Path", path);
            if (IsOffline)
            {
                // The failure is reported with the CreateDirectory operation kind, not a delete
                // kind, so handlers cannot tell the two apart from the operation alone.
                OnOperationFailed(new OperationFailedEventArgs(this, ReplicaOperation.CreateDirectory, path, false));
                return;
            }
            try
            {
                RobViewReplicaFactory.OnBeforeDelete(this, new ReplicaUpdateEventArgs(path, CacheId, true));
                m_cacheFileService.DeleteDirectory(path);
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
                throw new ReplicaException("DeleteDirectory failed", e);
            }
            finally
            {
                RobViewReplicaFactory.OnAfterDelete(this, new ReplicaUpdateEventArgs(path, CacheId, true));
            }
        }

        /// <summary>
        /// Checks if the specified directory exists
        /// </summary>
        /// <param name="path">Path of the directory relative to the replica</param>
        public bool DirectoryExist(string path)
        {
            try
            {
                return m_cacheFileService.DirectoryExists(path);
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
                throw new ReplicaException("DirectoryExists failed", e);
            }
        }

        /// <summary>
        /// Gets the file for the specified path. 
        /// </summary>
        /// <param name="path">
        /// Path to the file relative to the replica.
        /// </param>
        /// <returns>
        /// The found file, if the file was not found <c>null</c> will be returned.
        /// </returns>
        public IFile GetFile(string path)
        {
            IList<IFile> files;
            try
            {
                // Splits the path into parent directory and file name, then finds the file by
                // listing the parent. For example, "/prog/main.mod" gives parent "/prog" and name
                // "main.mod".
                string[] splitArray = DRAVEVIO.Robotics.Paint.IO.FileSystem.FileSystemPath.SplitPath(path);
                string filename = splitArray[splitArray.Length - 1];
                string newPath = "/";
                for (int i = 0; i < splitArray.Length - 1; i++)
                {
                    string tmp = splitArray[i];
                    newPath += tmp + "/";
                }
                // Removes the trailing slash from the rebuilt parent, except when the result is
                // too short. "/" stays "/", and "/prog/" becomes "/prog".
                newPath = (newPath.Length > 2 ? newPath.Substring(0, newPath.Length - 1) : newPath);

                // A file under a missing folder is not found either.
                if (!m_cacheFileService.DirectoryExists(newPath))
                    return null;
                files = GetFiles(newPath);
                if (files != null)
                {
                    foreach (IFile file in files)
                    {
                        // The name is compared case-insensitively, and the first match wins.
                        if (file.Name.ToLower() == filename.ToLower())
                        {
                            return file;
                        }
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
                throw new ReplicaException("GetFile failed", e);
            }
        }

        /// <summary>
        /// Gets the file for the specified path. 
        /// Exacly the same as GetFile(string path), but this method takes a IFileServiceInfo as the only parameter
        /// instead of the path. 
        /// </summary>
        /// <param name="fileServiceInfo"></param>
        /// <returns></returns>
        public IFile GetFile(IFileServiceInfo fileServiceInfo)
        {
            try
            {
                if (FileExists(fileServiceInfo.Path))
                {
                    // Trusts the info object passed in rather than reading the file again. It must
                    // be this assembly's FileServiceInfo, or the cast throws.
                    return new File(((FileServiceInfo)fileServiceInfo).FileSystemInfo, this, CacheId, true);
                }
                return null;
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
                throw new ReplicaException("GetFile failed", e);
            }
        }
        
        /// <summary>
        /// Checks if the file exists.
        /// </summary>
        /// <param name="path">Path to the file relative to the replica.</param>
        /// <returns></returns>
        public bool FileExists(string path)
        {
            try
            {
                return m_cacheFileService.FileExists(path);
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
                throw new ReplicaException("FileExists failed", e);
            }
        }

        /// <summary>
        /// Deletes the file specified by the path.
        /// </summary>
        /// <param name="path">Path to the file relative to the replica.</param>
        /// <returns></returns>
        public void DeleteFile(string path)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("Path", path);
            if (IsOffline)
            {
                OnOperationFailed(new OperationFailedEventArgs(this, ReplicaOperation.DeleteFile, path, false));
                return;
            }
            try
            {
                // Unlike the other operations, a delete failure is not logged here before it is
                // wrapped.
                RobViewReplicaFactory.OnBeforeDelete(this, new ReplicaUpdateEventArgs(path, CacheId, false));
                m_cacheFileService.DeleteFile(path);
            }
            catch (Exception e)
            {
                throw new ReplicaException("Failed to delete file", e);
            }
            finally
            {
                RobViewReplicaFactory.OnAfterDelete(this, new ReplicaUpdateEventArgs(path, CacheId, false));
            }
        }
     
        /// <summary>
        /// Deletes a file specified by the IFileServiceInfo object.
        /// </summary>
        /// <param name="fileSystemInfo">IFileServiceInfo object</param>
        public void DeleteFile(IFileServiceInfo fileSystemInfo)
        {
            DeleteFile(fileSystemInfo.Path);
        }

        /// <summary>
        /// Deletes a file specified by the IFile object.
        /// </summary>
        /// <param name="file"></param>
        public void DeleteFile(IFile file)
        {
            DeleteFile(file.Path);
        }

        /// <summary>
        /// Starts the replica to communicate with the remote.
        /// </summary>
        public void StartReplication()
        {
            m_cacheFileService.Start();
        }

        /// <summary>
        /// Stops the replica to communicate with the remote.
        /// </summary>
        public void StopReplication()
        {
            m_cacheFileService.Stop();
        }

        /// <summary>
        /// Saves the stream to the path.
        /// </summary>
        /// <param name="path">
        /// The path must be relative to the device, <b>never use the UNC path.</b> 
        /// </param>
        /// <param name="stream">
        /// The stream to save to the path.
        /// </param>
        public void Save(string path, Stream stream)
        {
            Save(path, stream, false);
        }

        /// <summary>
        /// Rename of file, the can also be used to move file. 
        /// </summary>
        /// <param name="oldPath">The path to the old file.</param>
        /// <param name="newPath">The path to the where the file should be renamed. This new path could be the same as old path, then the method will work like the move of file.</param>
        public void Rename(string oldPath, string newPath)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("OldPath", oldPath);
            dict.Add("NewPath", newPath);
            if (IsOffline)
            {
                OnOperationFailed(new OperationFailedEventArgs(this, ReplicaOperation.Rename, oldPath, false));
                return;
            }
            try
            {
                RobViewReplicaFactory.OnBeforeRename(this, new ReplicaUpdateEventArgs(oldPath, CacheId, false));
                // Renames that differ only in letter case are skipped. The Before/After rename
                // notifications are still raised, as if the rename had happened.
                if (oldPath.ToLower() != newPath.ToLower())
                {
                    m_cacheFileService.Rename(oldPath, newPath);
                }
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
                throw new ReplicaException("Rename failed", e);
            }
            finally
            {
                // After-rename carries both paths and runs even on failure. Listeners must not
                // assume the rename succeeded.
                RobViewReplicaFactory.OnAfterRename(this, new ReplicaUpdateRenameEventArgs(newPath, CacheId, oldPath));
            }
        }

        /// <summary>
        /// Rename of directory, the can also be used to move directory.
        /// </summary>
        /// <param name="oldPath"></param>
        /// <param name="newPath"></param>
        public void RenameDirectory(string oldPath, string newPath)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("OldPath", oldPath);
            dict.Add("NewPath", newPath);
            if (IsOffline)
            {
                OnOperationFailed(new OperationFailedEventArgs(this, ReplicaOperation.Rename, oldPath, false));
                return;
            }
            try
            {
                RobViewReplicaFactory.OnBeforeRename(this, new ReplicaUpdateEventArgs(oldPath, CacheId, false));
                if (oldPath.ToLower() != newPath.ToLower())
                {
                    m_cacheFileService.RenameDir(oldPath, newPath);
                }
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
                throw new ReplicaException("Rename failed", e);
            }
            finally
            {
                RobViewReplicaFactory.OnAfterRename(this, new ReplicaUpdateRenameEventArgs(newPath, CacheId, oldPath));
            }
        }

        /// <summary>
        /// This method exists for easy renaming.
        /// 
        /// <example>
        /// The are two ways to call Rename method, either out of replica 
        /// </example>
        /// </summary>
        /// <param name="file"></param>
        /// <param name="newPath"></param>
        public void Rename(IFile file, string newPath)
        {
            this.Rename(file.Path, newPath);
        }

        /// <summary>
        /// Returns a stream of the content.
        /// 
        /// Note that the requested file can be cached in the local cache. If the file is not in the local cache is will be fetched from the remote.
        /// </summary>
        /// <param name="path">Path of the file relative to the device.</param>
        /// <returns></returns>
        public Stream Get(string path)
        {
            Stream stream = null;
            try
            {
                RobViewReplicaFactory.OnBeforeGet(this, new ReplicaUpdateEventArgs(path, CacheId, false));
                stream = m_cacheFileService.GetFile(path);
                return stream;
            }
            catch (Exception e)
            {
                Logger.Internal.LogException(e);
                throw new ReplicaException("Get failed", e);
            }
            finally
            {
                // The stream length is read in finally. A stream that does not support Length
                // makes this throw, and that exception replaces the normal return.
                RobViewReplicaFactory.OnAfterGet(this, new ReplicaUpdateEventArgs((stream != null) ? stream.Length : 0, path, CacheId, false));
            }
        }

        #endregion


        public string CacheId { get { return m_cacheFileService.CacheId; } }

        #region IReplica Members

        /// <summary>
        /// Get or sets the logical name of this replica. The replica name is used when reverencing the replica.
        /// This name is unique over all physical file replicas.
        /// </summary>
        public string Name
        {
            get { return m_cacheFileService.CacheId; }
        }

        /// <summary>
        /// Get the machine on which the Replica is running upon
        /// </summary>
        public IMachine Machine
        {
            get { return m_machine; }
        }

        public DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.ReplicatorElement ReplicaElement
        {
            get
            {
                return _replicaElement;
            }
        }


        public DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.IReplicaTempStorage TempStorage
        {
            get
            {
                return m_tempStorage;
            }
        }
        #endregion

        #region Private_Methods
        private bool IsOffline
        {
            get
            {
                // Only the Offline state blocks writes. Any other state counts as online.
                if (m_FileServiceState != FileServiceState.Offline)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Saves the stream to the specified path
        /// </summary>
        /// <param name="path"></param>
        /// <param name="stream"></param>
        /// <param name="tempStorage">Specifies if the caller is the temp storage method or not, if it is we want to supress the onFailed event.</param>
        internal bool Save(string path, Stream stream, bool tempStorage)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("Path", path);
            if (IsOffline)
            {
                if (tempStorage)
                {
                    return false;
                }
                OnOperationFailed(new OperationFailedEventArgs(this, ReplicaOperation.Save, path, false,stream));
            }
            else
            {
                long putLength = 0;
                bool putStarted = false;
                try
                {
                    // stream.Length is read before Put, so a null or non-seekable stream fails
                    // here and goes through the normal failure path.
                    putLength = stream.Length;
                    RobViewReplicaFactory.OnBeforePut(this, new ReplicaUpdateEventArgs(putLength, path, CacheId, false));
                    putStarted = true;
                    m_cacheFileService.Put(path, stream);
                    return true;
                }
                catch (Exception e)
                {
                    // A lost connection is expected while saving to a controller, so it is logged
                    // as a warning rather than as an exception.
                    if (e is System.Net.Sockets.SocketException)
                    {
                        Logger.Internal.LogWarningMessage(CacheId, "Lost connection while saving file - {0}", path);
                    }
                    else
                    {
                        Logger.Internal.LogException(e);
                    }
                    if (tempStorage)
                    {
                        return false;
                    }
                    // IsOffline is read again because the state may have changed to Offline during
                    // the failed Put.
                    OnOperationFailed(new OperationFailedEventArgs(this, ReplicaOperation.Save, path, IsOffline,stream));                    
                }
                finally
                {
                    if (putStarted)
                    {
                        RobViewReplicaFactory.OnAfterPut(this, new ReplicaUpdateEventArgs(putLength, path, CacheId, false));
                    }
                }
            }
            return false;
        }
        #endregion
      

        private void m_cacheFileService_CacheInvalidated(object sender, CacheInvalidatedEventArgs e)
        {
            if (m_cacheInvalidate != null)
            {
                m_cacheInvalidate(this, new ReplicaCacheInvalidatedEventArgs(e.Path, e.Reason));
            }
        }

        private void RobViewReplica_VersionControlRepositoryInitialized(object sender, EventArgs e)
        {
            if (m_VersionControlRepositoryInitialized != null)
            {
                m_VersionControlRepositoryInitialized(this, new EventArgs());
            }
        }

        private void m_cacheFileService_GitFoundFileInHistory(object sender, GitFoundFileInHistoryEventArgs e)
        {
            if (m_foundFileInHistory != null)
            {
                VersionControlFile ver = new VersionControlFile(e.gitFile);
                // Sent with a null sender, and the history file is wrapped so plugins see the
                // public IVersionControlFile type.
                m_foundFileInHistory(null, new DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.VersionControl.VersionControlFoundFileInHistoryEventArgs(ver));
            }
        }
    }
}
