/*
 * Keeps a git repository in the cache's root folder and turns each file-system change into a
 * commit. OnFileServiceCreated must run first. It takes the cache's lock object, sets the
 * repository path, creates the repository if none is valid there, and keeps the repository's own
 * files out of the cache. Each On* handler then takes that shared lock. It changes the working
 * tree, stages the affected path, and calls DoCommitIfNeeded, so a write and its commit never
 * interleave with other work holding the same lock. GetCommitChanges reads the history back as
 * per-file change lists.
 */
namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using LibGit2Sharp;

    public class GitVersionLog : IVersionLog, IVersionLogHistory
    {
        /// <summary>
        /// Set only by OnFileServiceCreated; while it is null, every lock statement here throws
        /// ArgumentNullException.
        /// </summary>
        private object _lockObject;
        private Repository _repo;
        private string _repoPath;

        public List<VersionLogCommit> GetCommitChanges()
        {
            List<VersionLogCommit> restult = new List<VersionLogCommit>();
            // At most 1000 commits are read. A commit with two parents yields two entries with the
            // same SHA, each diffed against one parent.
            foreach (Commit c in _repo.Commits.Take(1000))
            {
                // A root commit is compared with the empty tree, so every file in it is reported
                // as added.
                if (c.Parents.Count() == 0)
                {
                    VersionLogCommit commit = new VersionLogCommit();
                    commit.AuthorName = c.Author.Name;
                    commit.Comment = c.Message;
                    commit.SHA = c.Sha;

                    foreach (TreeEntryChanges entry in _repo.Diff.Compare<TreeChanges>(null, c.Tree))
                    {
                        commit.Files.Add(entry.Path, VersionLogCommitAction.Add);
                    }
                    restult.Add(commit);
                }
                else
                {
                    foreach (Commit parent in c.Parents)
                    {
                        VersionLogCommit commit = new VersionLogCommit();
                        commit.AuthorName = c.Author.Name;
                        commit.Comment = c.Message;
                        commit.SHA = c.Sha;

                        foreach (TreeEntryChanges changes in _repo.Diff.Compare<TreeChanges>(parent.Tree, c.Tree))
                        {
                            switch (changes.Status)
                            {
                                case ChangeKind.Added:
                                    commit.Files.Add(changes.Path, VersionLogCommitAction.Add);
                                    break;
                                case ChangeKind.Deleted:
                                    commit.Files.Add(changes.Path, VersionLogCommitAction.Delete);
                                    break;
                                case ChangeKind.Modified:
                                    commit.Files.Add(changes.Path, VersionLogCommitAction.Modified);
                                    break;
                                case ChangeKind.Unmodified:
                                // Rename and the other kinds are stored under the path the diff
                                // reports and marked Unknown.
                                case ChangeKind.Renamed:
                                case ChangeKind.Ignored:
                                case ChangeKind.Untracked:
                                case ChangeKind.TypeChanged:
                                case ChangeKind.Unreadable:
                                default:
                                    commit.Files.Add(changes.Path, VersionLogCommitAction.Unknown);
                                    break;
                            }
                        }

                        restult.Add(commit);
                    }
                }
            }
            return restult;
        }

        public void OnCacheUpdateComplete(CacheUpdateCompletedEventArgs e)
        {
            lock (_lockObject)
            {
                // Staging "*" picks up every working-tree change, including files the cache run
                // wrote straight into the folder. The commit is made only if something was staged.
                Commands.Stage(_repo, "*");
                // Commited from external FileService
                const string externalUser = "External";
                string comment = string.Format("External commit after cache run at {0}", DateTime.Now);

                Signature signature = new Signature(externalUser, externalUser, DateTimeOffset.Now);
                this.DoCommitIfNeeded(comment, signature);
            }
        }

        public void OnCreateDirectory(string path, string userName, string userComment)
        {
            // Will be handle in OnPut and if empty folder will be ignored, so not needed to log anything.
        }

        public void OnDelete(string path, string userName, string userComment)
        {
            lock (_lockObject)
            {
                // The file is removed from disk first, so staging its path records the removal in
                // the index.
                File.Delete(GetRepoFullPath(path));
                Commands.Stage(_repo, GetRepoFullPath(path));
                Signature signature = CreateSignature(userName);
                this.DoCommitIfNeeded(userComment, signature);
            }
        }

        public void OnDeleteDirectory(string path, string userName, string userComment)
        {
            lock (_lockObject)
            {
                // Recursive delete; it throws if the folder does not exist, before anything is
                // staged.
                Directory.Delete(GetRepoFullPath(path), true);
                Commands.Stage(_repo, GetRepoFullPath(path));
                Signature signature = CreateSignature(userName);
                this.DoCommitIfNeeded(userComment, signature);
            }
        }

        public void OnFileServiceCreated(CacheFileService cacheFileService)
        {
            // Sharing the cache's own lock object serialises version-log writes with any cache
            // code that locks the same object.
            _lockObject = cacheFileService.GetCacheLockObject();
            // The git library takes the path as it stands, so a folder written with backslashes
            // is made the same folder the cache's files go to.
            _repoPath = cacheFileService.Root.Replace('\\', Path.DirectorySeparatorChar);
            if (!Repository.IsValid(_repoPath))
            {
                // Creates a non-bare repository, so the cache folder itself is the working tree.
                Repository.Init(_repoPath, false);
            }
            _repo = new Repository(_repoPath);

            // Keeps the repository metadata from being treated as cached content.
            cacheFileService.AddExclusionFilter("/.git");
            cacheFileService.AddExclusionFilter("/.gitignore");
        }

        public void OnPut(ChangeSet changeset)
        {
            lock (_lockObject)
            {
                // Every file in the changeset is written and staged before one commit covers them
                // all. No parent folders are created here, so each file's folder must already
                // exist.
                foreach (KeyValuePair<string, Stream> file in changeset.Files)
                {
                    using (FileStream fs = File.Create(GetRepoFullPath(file.Key)))
                    {
                        file.Value.CopyTo(fs);
                    }
                    Commands.Stage(_repo, GetRepoFullPath(file.Key));
                }
                Signature signature = CreateSignature(changeset.UserName);
                this.DoCommitIfNeeded(changeset.UserComment, signature);
            }
        }

        public void OnPut(string path, Stream stream, string userName, string userComment)
        {
            lock (_lockObject)
            {
                string fullPath = GetRepoFullPath(path);
                // Unlike the changeset overload, missing parent folders are created before the
                // file is written.
                CreateFoldersIfNeeded(fullPath);

                // File.Create truncates an existing file. The source stream is copied from its
                // current position.
                using (FileStream fs = File.Create(fullPath))
                {
                    stream.CopyTo(fs);
                }
                Commands.Stage(_repo, GetRepoFullPath(path));
                Signature signature = CreateSignature(userName);
                this.DoCommitIfNeeded(userComment, signature);
            }
        }

        public void OnRename(string oldPath, string newPath, string userName, string userComment)
        {
            lock (_lockObject)
            {
                // File.Copy throws if the new path already exists. Only the new path is staged.
                File.Copy(GetRepoFullPath(oldPath), GetRepoFullPath(newPath));
                Commands.Stage(_repo, GetRepoFullPath(newPath));
                Signature signature = CreateSignature(userName);
                this.DoCommitIfNeeded(userComment, signature);
            }
        }

        public void OnRenameDir(string oldPath, string newPath, string userName, string userComment)
        {
            lock (_lockObject)
            {
                Directory.Move(GetRepoFullPath(oldPath), GetRepoFullPath(newPath));
                Commands.Stage(_repo, GetRepoFullPath(newPath));
                Signature signature = CreateSignature(userName);
                this.DoCommitIfNeeded(userComment, signature);
            }
        }

        /// <summary>
        /// Example with root "C:\cache": "/a/b.txt" gives "C:\cache\a/b.txt", which is returned as
        /// combined. "/../x" resolves outside the root and throws.
        /// </summary>
        private string GetRepoFullPath(string path)
        {
            // The cache's paths start with "/"; they are taken relative to the repository folder,
            // and staged by this full path.
            string combined = Path.Combine(_repoPath, path.TrimStart('/', '\\'));
            // An empty repository path is resolved against the current directory. Trailing
            // separators are trimmed so the prefix test below adds exactly one.
            string fullRoot = Path.GetFullPath(string.IsNullOrEmpty(_repoPath) ? "." : _repoPath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string fullPath = Path.GetFullPath(combined);
            // The root itself is allowed. Appending the separator stops "C:\cache2" from passing
            // for root "C:\cache". The comparison ignores case.
            if (!string.Equals(fullPath, fullRoot, StringComparison.OrdinalIgnoreCase) &&
                !fullPath.StartsWith(fullRoot + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("Path is outside the repository folder: " + path);
            }
            return combined;
        }

        private static Signature CreateSignature(string userName)
        {
            // Blank names fall back to the same "External" author used for cache-run commits.
            if (string.IsNullOrWhiteSpace(userName))
            {
                userName = "External";
            }
            // The name fills both the name and the e-mail field.
            return new Signature(userName, userName, DateTimeOffset.Now);
        }

        private void CreateFoldersIfNeeded(string fullPath)
        {
            DirectoryInfo dir = new DirectoryInfo(Path.GetDirectoryName(fullPath));
            if (!dir.Exists)
            {
                dir.Create();
            }
        }

        private void DoCommitIfNeeded(string userComment, Signature author)
        {
            RepositoryStatus rs = _repo.RetrieveStatus();
            // Writing content identical to what is committed leaves nothing staged, so no empty
            // commit is made.
            if (rs.Staged.Count() > 0 || rs.Added.Count() > 0 || rs.Removed.Count() > 0)
            {
                // The same signature is used for both author and committer.
                _repo.Commit(userComment, author, author);
            }
        }
    }
}
