using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Local;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git
{
    /// <summary>
    /// A local cache of a file service whose folder is a git repository: the files the cache
    /// fetches and the files the user saves are committed, so their history can be listed and
    /// older versions read. The git work is done by <see cref="GitFileServiceOperations"/>.
    /// </summary>
    public class GitFileService : CacheFileService
    {
        /// <summary>
        /// Held while the working tree is written or staged.
        /// </summary>
        internal object _lockGitOperations = new object();

        private GitFileServiceOperations _operations;

        public event EventHandler<GitFoundFileInHistoryEventArgs> GitFoundFileInHistory;

        public event EventHandler<EventArgs> GitRepositoryInitialized;

        /// <summary>
        /// A file changed by the program itself waits for the user's commit comment.
        /// </summary>
        public event EventHandler<GitAddCommitCommentEventArgs> GitAddCommitComment
        {
            add { _operations.GitAddCommitComment += value; }
            remove { _operations.GitAddCommitComment -= value; }
        }

        /// <summary>
        /// The repository is opened (or made) in root before the cache may start.
        /// </summary>
        internal GitFileService(FileService fileService, string cacheId, string root, CacheType cacheType, bool start, bool test)
            : base(fileService, cacheId, root, cacheType, false, test)
        {
            _operations = new GitFileServiceOperations(root, cacheId, this);
            if (start)
            {
                Start();
            }
        }

        internal override void CreateCache(CacheType cacheType)
        {
            if (cacheType == CacheType.Local)
            {
                Cache = new GitLocalCache(m_fileService, this, m_ReplicaId, m_root);
            }
        }

        public string RepositoryPath
        {
            get { return _operations.RepoPath; }
        }

        /// <summary>
        /// True once the repository has a commit.
        /// </summary>
        public bool GitEntriesExist
        {
            get { return _operations.GitEntriesExist; }
        }

        public IList<GitFileInfoGetDir> GetAllPaths(string directory)
        {
            return _operations.GetAllPaths(directory);
        }

        public void SetTransaction(IGitTransaction transaction)
        {
            _operations.SetTransaction(transaction);
        }

        /// <summary>
        /// Commits one file of the cache folder (path relative to it) with the comment and author.
        /// </summary>
        public void StageAndCommit(string relativeFilePath, string comment, string author)
        {
            lock (_lockGitOperations)
            {
                _operations.StageAndCommit(relativeFilePath, comment, author);
            }
        }

        internal void StageAndCommitAllIfNotDoneAlready()
        {
            lock (_lockGitOperations)
            {
                _operations.StageAndCommitAllIfNotDoneAlready();
            }
        }

        internal void SaveFileVersionIfNeeded(string relativeFilePath, bool isInternal)
        {
            lock (_lockGitOperations)
            {
                _operations.SaveFileVersion(relativeFilePath, isInternal, Test);
            }
        }

        /// <summary>
        /// The file as it was in the commit versionId.
        /// </summary>
        public GitFileInfo GetFileContentFromHistory(string path, string versionId)
        {
            return _operations.GetFileFromHistory(path, versionId);
        }

        /// <summary>
        /// The content of the file in the newest commit, or null.
        /// </summary>
        public string GetNewestVersion(string path)
        {
            return _operations.GetNewestVersion(path);
        }

        /// <summary>
        /// Walks the commits, newest first, and raises GitFoundFileInHistory for each version of
        /// the file (or of the files of the directory).
        /// </summary>
        public void GetVersionControlHistory(string path, bool isDirectory)
        {
            _operations.GetHistory(path, isDirectory);
        }

        public void CancelGetFileHistory()
        {
            _operations.CancelGetFileHistory();
        }

        /// <summary>
        /// False when nobody listens, which ends the history walk.
        /// </summary>
        internal bool RaiseGitFoundFileInHistory(GitFoundFileInHistoryEventArgs e)
        {
            EventHandler<GitFoundFileInHistoryEventArgs> handler = GitFoundFileInHistory;
            if (handler == null)
            {
                return false;
            }
            handler(this, e);
            return true;
        }

        internal void RaiseGitRepositoryInitialized()
        {
            EventHandler<EventArgs> handler = GitRepositoryInitialized;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            _operations.Dispose();
        }
    }

    /// <summary>
    /// A local cache whose updater commits what it fetches.
    /// </summary>
    internal class GitLocalCache : LocalCache
    {
        public GitLocalCache(FileService fileService, GitFileService gitFileService, string replicaId, string root)
            : base(fileService, gitFileService, replicaId, root)
        {
        }

        internal override LocalCacheUpdater2 CreateUpdater(FileService fileService, CacheFileService cacheFileService, string replicaId, string root)
        {
            return new GitLocalUpdater(fileService, (GitFileService)cacheFileService, replicaId, root);
        }
    }
}
