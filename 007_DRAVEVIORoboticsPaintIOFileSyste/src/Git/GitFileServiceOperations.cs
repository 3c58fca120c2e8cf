using LibGit2Sharp;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;


namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git
{
    /// <summary>
    /// Performs all the actual work regarding Git.
    /// </summary>
    public class GitFileServiceOperations
    {
        /// <summary>
        /// Gets the git exclude list.
        /// The ones that EFS Editor is updating.
        /// </summary>
        /// <value>The git exclude list.</value>
        internal List<string> GitExcludeList
        {
            get
            {
                return _gitExludeList;
            }
        }

        /// <summary>
        /// Gets the repo path.
        /// </summary>
        /// <value>The repo path.</value>
        internal string RepoPath
        {
            get
            {
                return _repoPath;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="GitFileServiceOperations"/> has any commits.
        /// </summary>
        /// <value><c>true</c> if entries exist; otherwise, <c>false</c>.</value>
        internal bool GitEntriesExist
        {
            get
            {
                if (_gitRepositoryExists==true)
                {
                    return true;
                }

                // Only a positive result is cached; while there are no commits the count runs on
                // every read, so a repository that gains its first commit is picked up on the next
                // call.
                if (_repo.Commits.Count() > 0)
                {
                    _gitRepositoryExists = true; //It was false and changed to true.
                    return true;
                }
                else
                {
                    _gitRepositoryExists = false;
                    return false;
                }
            }
        }

        internal void SetTransaction(IGitTransaction transaction)
        {
            _transaction = transaction;
        }
        
        /// <summary>
        /// Occurs when [git add commit comment].
        /// </summary>
        public event EventHandler<GitAddCommitCommentEventArgs> GitAddCommitComment;

        /// <summary>
        /// The current transaction
        /// </summary>
        IGitTransaction _transaction;

        /// <summary>
        /// The git exclude list
        /// </summary>
        List<string> _gitExludeList = new List<string>(); //Files we are editing within our code.

        List<string> _waitingForUserComment = new List<string>();

        /// <summary>
        /// The repo
        /// </summary>
        Repository _repo;
        /// <summary>
        /// The repo path
        /// </summary>
        string _repoPath;
        /// <summary>
        /// The replica Id
        /// </summary>
        string _replicaID;

        //GetHistory variables
        /// <summary>
        /// The get history running
        /// </summary>
        bool _getHistoryRunning = false;
        /// <summary>
        /// The cancel get history
        /// </summary>
        bool _cancelGetFileHistory = false;
        Commit _firstCommit;

        string _lastUserComment;
        bool? _gitRepositoryExists = false;
        
        //required to lock the index when we call g.Index... because it might raise a lockedfileexception.
        object _lockIndex = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="GitFileServiceOperations"/> class for normal folders.
        /// </summary>
        /// <param name="repoPath">The repo path.</param>
        /// <param name="replicaID">The replica ID.</param>
        /// <param name="gitFileService">The owning git file service.</param>
        internal GitFileServiceOperations(string repoPath, string replicaID, GitFileService gitFileService)
        {
            _replicaID = replicaID;
            // The git library takes the path as it stands, so a folder written with backslashes
            // is made the same folder the cache's files go to.
            _repoPath = repoPath.Replace('\\', Path.DirectorySeparatorChar);
            _gitFileService = gitFileService;
            InitializeRepository();

            if (_repo.Commits.Any())
            {
                _gitRepositoryExists = true;
                _gitFileService.RaiseGitRepositoryInitialized();
            }
        }

        private bool _disposed = false;

        GitFileService _gitFileService;


        /// <summary>
        /// The path in git's form ("/folder/file"), each part named as it stands in the folder
        /// root (a part not there is kept as given).
        /// </summary>
        internal static string GitPath(string root, string path)
        {
            string gitPath = "";
            foreach (string part in FileSystemPath.SplitPath(path ?? ""))
            {
                string dir = root + gitPath;
                string name = Directory.Exists(dir) ? Directory.GetFileSystemEntries(dir).Select(Path.GetFileName)
                    .OrderBy(n => n != part).FirstOrDefault(n => n.Equals(part, StringComparison.OrdinalIgnoreCase)) : null;
                gitPath += "/" + (name ?? part);
            }
            return gitPath == "" ? "/" : gitPath;
        }

        /// <summary>
        /// Gets the latest commit.
        /// </summary>
        /// <value>The latest commit.</value>
        private Commit LatestCommit
        {
            get
            {
                // Caches the first commit the log enumerates, the branch tip. Commit() overwrites
                // this field after each new commit, so it never goes stale from commits made
                // through this class.
                if (_firstCommit == null && GitEntriesExist)
                    _firstCommit = _repo.Commits.First();
                return _firstCommit;
            }
        }

        /// <summary>
        /// Does the staging and committing of the file.
        /// If we are waiting for user comment on the file, then we cut it from that list.
        /// </summary>
        /// <param name="relativeFilePath">The relative file path.</param>
        /// <param name="comment">The comment.</param>
        /// <param name="author">The author.</param>
        /// <exception cref="FileNotFoundException"></exception>
        /// <exception cref="System.IO.FileNotFoundException">The path of the file to be saved/committed does not exist filePath:  + filePath</exception>
        /// <exception cref="StageAndCommitIsNullException">File path is null or empty.</exception>
        /// <exception cref="StageAndCommitIsNullException">Author is null or empty.</exception>
        internal void StageAndCommit(string relativeFilePath, string comment, string author)
        {
            // Stored before validation, so the raw comment (null or blank included) is kept even
            // when this call throws or falls back to the internal comment.
            _lastUserComment = comment;
            if ((String.IsNullOrWhiteSpace(relativeFilePath) == false)
                    && (String.IsNullOrWhiteSpace(author) == false))
            {
                // A blank user comment is replaced with the configured internal comment rather
                // than producing an empty commit message.
                if (String.IsNullOrWhiteSpace(comment))
                    comment = GitSettingsManager.InternalComment;

                string filePath = _repoPath + relativeFilePath;

                GetNewestVersion(relativeFilePath);
                string corpusFileContents = File.ReadAllText(filePath);
                FileStatus filestatus;
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(_lockIndex, ref lockTaken);

                    // The status check and the staging both name the file as it stands in the
                    // repository folder, while filePath above uses the path as given.
                    filestatus = _repo.RetrieveStatus(_repoPath + GitPath(_repoPath, relativeFilePath));
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(_lockIndex);
                }
                // A file the index reports as Nonexistent is neither staged nor committed and
                // stays in the waiting-for-comment list.
                if (filestatus != FileStatus.Nonexistent)
                {
                    Stage(relativeFilePath, true);
                    Commit(comment, author);
                    var gitPath = GitPath(_repoPath, relativeFilePath);
                    // Removal uses the form on disk; an entry added with different casing by
                    // GetUserComment is only removed if it already matched this form.
                    _waitingForUserComment.Remove(gitPath);
                }
            }
            else
            {
                if (String.IsNullOrWhiteSpace(relativeFilePath))
                    throw new StageAndCommitIsNullException("File path is null or empty.");
                if (String.IsNullOrWhiteSpace(author))
                    throw new StageAndCommitIsNullException("Author is null or empty.");
            }
        }
        
        /// <summary>
        /// Gets the file from history.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="SHA">The secure hash algorithm.</param>
        /// <returns></returns>
        internal GitFileInfo GetFileFromHistory(string path, string SHA)
        {
            // Substring(1) assumes the path starts with one separator character; an empty path
            // throws here.
            path = GitPath(_repoPath, path).Substring(1); // Removes the leading \\.
            Commit commit = _repo.Lookup<Commit>(SHA);
            TreeEntry file = commit[path];
            Blob fileBlob = (Blob)file.Target;
            // Blob text is always decoded as Windows-1252, whatever encoding the file was written
            // in.
            string contents = fileBlob.GetContentText(Encoding.GetEncoding(1252));
            return new GitFileInfo(path, commit.Author.Name, commit.Message, SHA, commit.Author.When, contents);
        }

        /// <summary>
        /// Gets all paths in directory.
        /// </summary>
        /// <param name="directory">The directory.</param>
        /// <returns>IList of GitFileInfoGetDir.</returns>
        internal IList<GitFileInfoGetDir> GetAllPaths(string directory)
        {
            if (directory != null)
            {
                // Requires a leading separator; after it is cut, an empty string means the
                // repository root.
                directory = directory.Substring(1);     // Removes the leading \\ to match the search string.
                IList<GitFileInfoGetDir> paths = new List<GitFileInfoGetDir>();
                if (!GitEntriesExist)
                    return paths;

                if (directory == "") // This means that it is the root.
                {
                    // Root listing reads the cached latest commit, so files changed on disk but
                    // not committed are not listed.
                    foreach (var path in LatestCommit.Tree)
                    {
                        if (path.TargetType == TreeEntryTargetType.Tree)
                            paths.Add(new GitFileInfoGetDir("/" + path.Path.Replace("\\", "/"), true));
                        else
                            paths.Add(new GitFileInfoGetDir("/" + path.Path.Replace("\\", "/"), false));
                    }
                }
                {
                    // This block runs for the root as well; the root is listed by the loop above.
                    var dir = LatestCommit.Tree[directory];

                    if (dir != null)
                    {
                        foreach (TreeEntry entry in (Tree)dir.Target)
                        {
                            if (entry.TargetType == TreeEntryTargetType.Tree)
                                paths.Add(new GitFileInfoGetDir("/" + entry.Path.Replace("\\", "/"), true));
                            else
                                paths.Add(new GitFileInfoGetDir("/" + entry.Path.Replace("\\", "/"), false));
                        }
                    }
                }

                return paths;
            }
            // Null for a null directory, but an empty list when the repository has no commits;
            // GetAllPathsInFolder relies on the null.
            return null;
        }

        /// <summary>
        /// Saves the file to the repository but does not commit the file.
        /// </summary>
        /// <param name="relativeFilePathOfCommitItem">The relative file path of the commititem.</param>
        /// <param name="Internal">if set to <c>true</c> if the change / save is internal to the system.</param>
        /// <param name="test">if set to <c>true</c> [test].</param>
        internal void SaveFileVersion(string relativeFilePathOfCommitItem, bool Internal, bool test)
        {
            // Once Dispose has run, change notifications are dropped without touching the
            // repository.
            if (_disposed)
            {
                return;
            }

            // Files the code itself is editing, files held by the current transaction, and files
            // still waiting for a user comment are not committed here.
            if (ShouldFileCommitBeSkiped(relativeFilePathOfCommitItem))
                return;

            string filePath = _repoPath + relativeFilePathOfCommitItem;
            FileStatus filestatus;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_lockIndex, ref lockTaken);

                filestatus = _repo.RetrieveStatus(filePath);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_lockIndex);
                }
            }

            switch (filestatus)
            {
                case FileStatus.Nonexistent:
                    break;
                case FileStatus.Ignored:
                    break;
                default:
                    // With comments on, an internal change is only recorded: it goes into the open
                    // transaction, or a comment request is raised. The commit happens later
                    // through StageAndCommit.
                    if (Internal && GitSettingsManager.CommentsOn)
                    {
                        if (_transaction != null)
                        {
                            _transaction.
                                AddFileToTransaction(relativeFilePathOfCommitItem, _replicaID);
                        }
                        else
                        {
                            GetUserComment(_repoPath, relativeFilePathOfCommitItem, _replicaID);
                        }
                        return;
                    }
                    if (Internal && !GitSettingsManager.CommentsOn)
                    {
                        StageAndCommit(relativeFilePathOfCommitItem,
                            GitSettingsManager.InternalComment,
                            GitSettingsManager.UserName);
                    }
                    // External changes are committed only once the repository has a first commit;
                    // before that, StageAndCommitAllIfNotDoneAlready picks them up in the initial
                    // commit.
                    if (!Internal && GitEntriesExist)
                    {
                        StageAndCommit(relativeFilePathOfCommitItem,
                            String.Format(GitSettingsManager.ExternalComment,
                            GitSettingsManager.UserName), "External");
                    }
                    break;
            }
        }

        private bool ShouldFileCommitBeSkiped(string relativeFilePathOfCommitItem)
        {
            return IsFilePartOfExcludeList(relativeFilePathOfCommitItem) ||
                CheckTransactionForLocalChange(relativeFilePathOfCommitItem) ||
                IsFileWaitingForRobViewComment(relativeFilePathOfCommitItem);
        }

        private bool IsFilePartOfExcludeList(string relativeFilePathOfCommitItem)
        {
            // Exclude list matching ignores case, so paths differing only in casing count as the
            // same file.
            return _gitExludeList.Where(x => x.Equals(relativeFilePathOfCommitItem, StringComparison.InvariantCultureIgnoreCase)).Any();
        }

        private bool IsFileWaitingForRobViewComment(string relativeFilePathOfCommitItem)
        {
            return _waitingForUserComment.Any(x => x.Equals(relativeFilePathOfCommitItem, StringComparison.InvariantCultureIgnoreCase));
        }

        private bool CheckTransactionForLocalChange(string path)
        {
            if (_transaction == null)
            {
                return false;
            }
            return _transaction.Contains(path, _replicaID);
        }


        /// <summary>
        /// Stages and commits all files in folder.
        /// </summary>
        /// <param name="folderName">Name of the folder.</param>
        internal void StageAndCommitAllFilesInFolder(string folderName)
        {
            RepositoryStatus status;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_lockIndex, ref lockTaken);

                status = _repo.RetrieveStatus();
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_lockIndex);
                }
            }
            // Deleted files are not counted, so a folder change that only removes files makes no
            // commit.
            if ((status.Added.Count() + status.Modified.Count() + status.RenamedInWorkDir.Count() + status.Untracked.Count()) > 0)
            {
                // Entries may all be skipped by the exclude, transaction or comment checks; in
                // that case no commit is made.
                bool stagedFilesExist = StageAllAndReturnSuccess(status);
                if (stagedFilesExist)
                {
                    Commit(String.Format(GitSettingsManager.FolderComment, folderName),
                        GitSettingsManager.UserName);
                }
            }
        }

        /// <summary>
        /// Stages and commits all files if not done already.
        /// </summary>
        internal void StageAndCommitAllIfNotDoneAlready()
        {
            RepositoryStatus status;
           
            // The status read may run after Dispose, when the repository throws
            // ObjectDisposedException; that case just returns.
            try
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(_lockIndex, ref lockTaken);

                    status = _repo.RetrieveStatus();
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(_lockIndex);
                    }
                }
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            if ((status.Added.Count() + status.Modified.Count() + status.RenamedInWorkDir.Count() + status.Untracked.Count()) > 0)
            {
                // The first commit made through this path raises the repository-initialized event;
                // the constructor raises it instead when commits already exist.
                if (!GitEntriesExist)
                {
                    bool stagedFilesExist = StageAllAndReturnSuccess(status);
                    if (stagedFilesExist)
                    {
                        Commit(String.Format(GitSettingsManager.InitialComment, GitSettingsManager.UserName), "Initial");
                        _gitFileService.RaiseGitRepositoryInitialized();
                    }
                }
                else
                {
                    bool stagedFilesExist = StageAllAndReturnSuccess(status);
                    if (stagedFilesExist)
                        Commit(String.Format(GitSettingsManager.AutomaticComment, GitSettingsManager.UserName), "Unknown");
                }
            }
        }


        /// <summary>
        /// Disposes this instance
        /// </summary>
        internal void Dispose()
        {
            bool lockTaken = false;
            try
            {
                // Disposal takes the index lock so it cannot release the repository while another
                // thread is still reading status or staging.
                Monitor.Enter(_lockIndex, ref lockTaken);

                _repo.Dispose();
                _disposed = true;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_lockIndex);
                }
            }
        }

        /// <summary>
        /// Cancels the get file history.
        /// </summary>
        internal void CancelGetFileHistory()
        {
            // Only sets the flag while a walk is running, so a cancel issued between walks cannot
            // stop the next one at its start.
            if (_getHistoryRunning)
                _cancelGetFileHistory = true;
        }

        /// <summary>
        /// Gets the history.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="IsDirectory">if set to <c>true</c> [is directory].</param>
        internal void GetHistory(string path, bool IsDirectory)
        {
            path = GitPath(_repoPath, path);

            if (!GitEntriesExist)
                return;

            _getHistoryRunning = true;

            // For a folder, the file list is taken once from the latest commit and then looked up
            // in every commit, so files that exist only under an older folder name are not
            // reported.
            if (IsDirectory)
            {
                //Edge case where we are looking in a folder and said folder is renamed. (Only deal with new name, ignore history on old name)
                var dirPath = path;
                //Get all filenames in folder in all commits. Note folders can exist on their own, but at the point where we are making a commit they are gone
                IList<string> paths = GetAllPathsInFolder(dirPath);
                foreach (var commit in _repo.Commits)
                {
                    foreach (string relativePath in paths)
                    {

                        // paths is null when the folder is not in the latest commit; the foreach
                        // above dereferences it before this check can run.
                        if (_cancelGetFileHistory || paths == null)
                        {
                            _getHistoryRunning = false;
                            _cancelGetFileHistory = false;
                            return;
                        }
                        var relativePathNoLeadingBackslash = relativePath.Substring(1);
                        var file = commit[relativePathNoLeadingBackslash];
                        if (file != null)
                            GetVersionIfItExistsInCommit(commit, relativePathNoLeadingBackslash, file);
                    }
                }
            }
            else
            {
                foreach (var commit in _repo.Commits)
                {
                    string relativePath = path.Substring(1);
                    var file = commit[relativePath];
                    // The walk stops at the first commit, newest first, that lacks the file, so
                    // history from before a rename or delete is not listed.
                    if (_cancelGetFileHistory || path == null ||
                        file == null)
                    {
                        ResetHistoryBools();
                        return;
                    }
                    GetVersionIfItExistsInCommit(commit, relativePath, file);
                }
            }

            _getHistoryRunning = false;
            _cancelGetFileHistory = false;
        }


        /// <summary>
        /// Gets the newest version.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        internal string GetNewestVersion(string path)
        {
            // Null when the repository has no commits or the path is not in the latest commit.
            if (LatestCommit == null)
                return null;
            path = GitPath(_repoPath, path).Substring(1);

            TreeEntry file = LatestCommit[path];
            if (file != null)
            {
                // _firstCommit is the commit LatestCommit just cached, so this reads from the same
                // commit that was checked.
                return GetFileFromHistory(path, _firstCommit.Sha).Content;
            }
            return null;
        }

        /// <summary>
        /// Gets the user comment.
        /// </summary>
        /// <param name="repoPath">The repo path.</param>
        /// <param name="filePathCommitItem">The file path commit item.</param>
        /// <param name="replicaID">The replica Id.</param>
        private void GetUserComment(string repoPath, string filePathCommitItem, string replicaID)
        {
            // With no subscriber the file is not recorded as waiting, so later saves of it are not
            // skipped for a pending comment.
            if (GitAddCommitComment != null)
            {
                _waitingForUserComment.Add(filePathCommitItem);
                GitAddCommitComment.Invoke(null, new GitAddCommitCommentEventArgs(repoPath, filePathCommitItem, replicaID));
            }
        }

        /// <summary>
        /// Initializes the repository.
        /// </summary>
        private void InitializeRepository()
        {
            // The ignore file is written before Init so it is already in the working folder when
            // the repository is opened.
            CreateDefaultIgnoreFile();
            // Init is also called on an existing folder; the repository is then opened the same
            // way.
            Repository.Init(_repoPath, false);
            _repo = new Repository(_repoPath);
            // Line ending conversion is turned off so stored content matches the bytes on disk.
            _repo.Config.Set("core.autocrlf", false, ConfigurationLevel.Local);

        }

        /// <summary>
        /// Creates the default ignore file.
        /// </summary>
        private void CreateDefaultIgnoreFile()
        {
            var gitIgnorePath = _repoPath + @"\.gitignore";
            var gitIgnorePathInsideRobView = GitSettingsManager.RobViewPath + @"\Resources\Settings\.gitignore";
            if (!File.Exists(gitIgnorePath))
            {
                if (File.Exists(gitIgnorePathInsideRobView))
                    File.Copy(gitIgnorePathInsideRobView, gitIgnorePath, true);
                else
                    File.WriteAllText(gitIgnorePath, ".gitignore");
            }
            else if (new FileInfo(gitIgnorePath).Length == 0)
            {
                if (File.Exists(gitIgnorePathInsideRobView))
                    File.Copy(gitIgnorePathInsideRobView, gitIgnorePath, true);
                else
                    File.WriteAllText(gitIgnorePath, ".gitignore");
            }

            // The file stays hidden; SearchForGitIgnorePathsInsidePlantStructuresFolder clears
            // this attribute before overwriting and sets it again after.
            File.SetAttributes(gitIgnorePath, FileAttributes.Hidden);
            GitSettingsManager.AddIgnorePathToList(gitIgnorePath);
        }

        /// <summary>
        /// Stages the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="isPathRelative">if set to <c>true</c> [is path relative].</param>
        private void Stage(string path, bool isPathRelative)
        {
            try
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(_lockIndex, ref lockTaken);

                    Commands.Stage(_repo, _repoPath + GitPath(_repoPath, path));
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(_lockIndex);
                    }
                }
            }
            catch (LockedFileException)
            {
                // Recovery runs only when a stale index.lock file exists. The lock is removed and
                // the index reset to HEAD before retrying, and the exception is rethrown even
                // after a successful retry.
                if (File.Exists(_repoPath + "/.git/index.lock"))
                {
                    Branch master = _repo.Head;
                    File.Delete(_repoPath + "/.git/index.lock");
                    _repo.Reset(ResetMode.Soft, master.CanonicalName);
                    if (isPathRelative)
                    {
                        bool lockTaken = false;
                        try
                        {
                            Monitor.Enter(_lockIndex, ref lockTaken);

                            Commands.Stage(_repo, _repoPath + GitPath(_repoPath, path));
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                Monitor.Exit(_lockIndex);
                            }
                        }
                    }
                    else
                    {
                        bool lockTaken = false;
                        try
                        {
                            Monitor.Enter(_lockIndex, ref lockTaken);

                            Commands.Stage(_repo, path);
                        }
                        finally
                        {
                            if (lockTaken)
                            {
                                Monitor.Exit(_lockIndex);
                            }
                        }
                    }
                }
                throw;
            }
        }



        /// <summary>
        /// Adds all files that have not been staged to staging index and returns success.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <returns>True if files have been staged.</returns>
        private bool StageAllAndReturnSuccess(RepositoryStatus status)
        {
            var wasAFileStaged = false;
            wasAFileStaged = StageAllMissingFiles(status.Added, wasAFileStaged);
            wasAFileStaged = StageAllMissingFiles(status.Untracked, wasAFileStaged);
            wasAFileStaged = StageAllMissingFiles(status.Modified, wasAFileStaged);
            wasAFileStaged = StageAllMissingFiles(status.RenamedInWorkDir, wasAFileStaged);
            return wasAFileStaged;
        }

        /// <summary>
        /// Stages all missing files.
        /// </summary>
        /// <param name="statusEntries">The status entries.</param>
        /// <param name="wasAFileStaged">if set to <c>true</c> [staged files exist].</param>
        private bool StageAllMissingFiles(IEnumerable<StatusEntry> statusEntries, bool wasAFileStaged)
        {
            foreach (StatusEntry se in statusEntries)
            {
                var filePath = GitPath(_repoPath, se.FilePath);
                if (ShouldFileCommitBeSkiped(filePath))
                    continue;
                // se.FilePath is relative to the repository while isPathRelative is false; only
                // the retry in Stage uses that flag.
                Stage(se.FilePath, false);
                wasAFileStaged = true;
            }
            return wasAFileStaged;
        }

        /// <summary>
        /// Commits the specified comment.
        /// </summary>
        /// <param name="comment">The comment.</param>
        /// <param name="author">The author.</param>
        private void Commit(string comment, string author)
        {
            // Author name and e-mail are both set to the author string.
            Signature sig = new Signature(author, author, DateTime.Now);
            bool firstTime = true;

            try
            {
                if (comment == null)
                    comment = string.Empty;

                bool lockTaken = false;
                try
                {
                    Monitor.Enter(_lockIndex, ref lockTaken);

                    Commit commit = _repo.Commit(comment, sig, sig);
                    _firstCommit = commit;

                    // Copies the branch ref after every commit; the retry below restores this copy
                    // before committing again.
                    File.Copy(_repoPath + "/.git/refs/heads/master",
                         _repoPath + "/.git/master_BACKUP", true);
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(_lockIndex);
                    }
                }
            }
            catch (LockedFileException)
            {
                if (firstTime)
                {
                    // Waits one second before the one retry. The exception is rethrown afterwards
                    // whether or not the retry succeeds.
                    Thread.Sleep(1000);
                    try
                    {
                        File.Copy(_repoPath + "/.git/master_BACKUP",
                            _repoPath + "/.git/refs/heads/master", true);
                        Commit commit = _repo.Commit(comment, sig, sig);
                        _firstCommit = commit;
                        firstTime = true;
                    }
                    catch (LockedFileException)
                    {
                        firstTime = false;
                        throw;
                    }
                }
                throw;
            }

        }

        /// <summary>
        /// Gets the version if it exists in commit.
        /// </summary>
        /// <param name="commit">The commit.</param>
        /// <param name="relativePath">The relative path.</param>
        /// <param name="file">The file.</param>
        private void GetVersionIfItExistsInCommit(Commit commit, string relativePath, TreeEntry file)
        {
            // Only the first parent is compared; Single() throws on a commit with more than one
            // parent.
            if (commit.Parents.Any())
            {
                var oldcommit = commit.Parents.Single();
                var oldFile = oldcommit.Tree[relativePath];
                if (oldFile != null)
                {
                    // Equal blob hashes mean the content did not change in this commit, so no
                    // history entry is raised.
                    if (file.Target.Sha == oldFile.Target.Sha)
                    {
                        // No Changes so skip
                    }
                    else
                    {
                        // A false return (nobody listens) ends the walk: the cancel flag stops
                        // the outer loop in GetHistory, which then resets the flags.
                        if (!_gitFileService.RaiseGitFoundFileInHistory(new GitFoundFileInHistoryEventArgs(relativePath, commit.Author.Name, commit.Message, commit.Sha, commit.Author.When)))
                        {
                            // Should stop
                            _cancelGetFileHistory = true;
                            return;
                        }
                    }
                }
                else // File is renamed
                {
                    if (!_gitFileService.RaiseGitFoundFileInHistory(new GitFoundFileInHistoryEventArgs(relativePath, commit.Author.Name, commit.Message, commit.Sha, commit.Author.When)))
                    {
                        // Should stop
                        _cancelGetFileHistory = true;
                        return;
                    }
                }
            }
            else // Initial Commit
            {
                if (!_gitFileService.RaiseGitFoundFileInHistory(new GitFoundFileInHistoryEventArgs(relativePath, commit.Author.Name, commit.Message, commit.Sha, commit.Author.When)))
                {
                    // Should stop
                    _cancelGetFileHistory = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Resets the history bools.
        /// </summary>
        private void ResetHistoryBools()
        {
            _getHistoryRunning = false;
            _cancelGetFileHistory = false;
        }

        /// <summary>
        /// Gets all paths in folder.
        /// This is only intended to be used with path from get history. An update will be required to let it handle forwardslash also.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>Returns a list of all file paths in the current folder and its subfolders.</returns>
        private IList<string> GetAllPathsInFolder(string path)
        {
            return GetAllPathsInFolder(path, new List<string>());
        }

        /// <summary>
        /// Gets all paths in folder.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="allPaths">All paths.</param>
        /// <returns></returns>
        private IList<string> GetAllPathsInFolder(string path, IList<string> allPaths)
        {
            // Recurses through directory entries; a null from GetAllPaths for any level makes the
            // whole result null.
            IList<GitFileInfoGetDir> childPaths = GetAllPaths(path);
            if (childPaths == null)
                return null;
            foreach (var childPath in childPaths)
            {
                if (childPath.IsDirecoty)
                    allPaths = GetAllPathsInFolder(childPath.Path, allPaths);
                else
                    allPaths.Add(childPath.Path);
            }
            return allPaths;
        }

    }
}
