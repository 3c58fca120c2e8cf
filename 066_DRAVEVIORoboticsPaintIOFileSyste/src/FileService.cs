using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem
{
    /// <summary>
    /// One API over a file store (local disk, FTP, SFTP, a cache of one of them). Paths are
    /// relative to the root of the service.
    /// The store is served through three generations of overloads: the plain ones
    /// (DeleteFile(path)), the ones that carry a user and a comment (DeleteFile(path, user,
    /// comment)) and the listing ones with a cached-version flag (GetDir(path, bool)). A subclass
    /// overrides one form of each; the other forms forward to it.
    /// </summary>
    public abstract class FileService : IDisposable
    {
        /// <summary>
        /// The root of the service on its store.
        /// </summary>
        protected string m_root;

        /// <summary>
        /// Progress of a transfer: the running byte count of one file.
        /// </summary>
        public virtual event EventHandler<ByteTransferredEventArgs> ByteTransferred;

        public event EventHandler<RootChangedEventArgs> RootChanged;

        public event EventHandler<ConnectedChangedEventArgs> ConnectedChanged;

        /// <summary>
        /// Raised for each folder that a recursive listing leaves out because it is in its list of
        /// folders to ignore.
        /// </summary>
        public virtual event EventHandler<IgnoreFolderEventArgs> FolderIgnored;

        public abstract string CommunicationType { get; }

        public abstract bool Connected { get; }

        public virtual void SetRoot(string root)
        {
            m_root = root;
            OnRootChanged(new RootChangedEventArgs(root));
        }

        public virtual void SetUserAndPassword(string userName, string password)
        {
        }

        #region Listing
        public virtual Collection<FileSystemInfo> GetDir(string path)
        {
            CheckOverridden("GetDir", typeof(string), typeof(bool));
            return GetDir(path, false);
        }

        /// <summary>
        /// The entries of the directory whose names match the pattern ('*' and '?' wildcards, no
        /// case; null, "", "*" and "*.*" match all).
        /// </summary>
        public virtual Collection<FileSystemInfo> GetDir(string path, string searchPattern)
        {
            return GetDir(path, searchPattern, SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        /// Built on <see cref="GetDir(string)"/>: with AllDirectories the subdirectories are listed
        /// too, each level's matches before those of its subdirectories.
        /// </summary>
        public virtual Collection<FileSystemInfo> GetDir(string path, string searchPattern, SearchOption searchOption)
        {
            return Find(p => GetDir(p), path, ToRegex(searchPattern), searchOption, null);
        }

        public virtual Collection<FileSystemInfo> GetDir(string path, bool getCachedVersion = false)
        {
            CheckOverridden("GetDir", typeof(string));
            return GetDir(path);
        }

        public virtual Collection<FileSystemInfo> GetDir(string path, string searchPattern, bool getCachedVersion = false)
        {
            return GetDir(path, searchPattern);
        }

        public virtual Collection<FileSystemInfo> GetDir(string path, string searchPattern, SearchOption searchOption, bool getCachedVersion = false, List<string> ignoreFolders = null)
        {
            if (ignoreFolders == null || ignoreFolders.Count == 0)
            {
                return GetDir(path, searchPattern, searchOption);
            }
            return Find(p => GetDir(p, getCachedVersion), path, ToRegex(searchPattern), searchOption, ignoreFolders);
        }

        /// <summary>
        /// A listing that may leave out sizes and times. By default the full listing.
        /// </summary>
        public virtual Collection<FileSystemInfo> GetDirLight(string path)
        {
            return GetDir(path);
        }

        public virtual Collection<FileSystemInfo> GetDirLight(string path, string searchPattern)
        {
            return GetDirLight(path, searchPattern, SearchOption.TopDirectoryOnly);
        }

        public virtual Collection<FileSystemInfo> GetDirLight(string path, string searchPattern, SearchOption searchOption, List<string> ignoreFolders = null)
        {
            return Find(p => GetDirLight(p), path, ToRegex(searchPattern), searchOption, ignoreFolders);
        }
        #endregion

        #region Files and directories
        public abstract bool FileExists(string path);

        public abstract bool DirectoryExists(string path);

        public abstract Stream GetFile(string path);

        public virtual void DeleteFile(string path)
        {
            CheckOverridden("DeleteFile", typeof(string), typeof(string), typeof(string));
            DeleteFile(path, string.Empty, string.Empty);
        }

        public virtual void DeleteFile(string path, string userName, string userComment)
        {
            CheckOverridden("DeleteFile", typeof(string));
            DeleteFile(path);
        }

        public virtual void CreateDirectory(string path)
        {
            CheckOverridden("CreateDirectory", typeof(string), typeof(string), typeof(string));
            CreateDirectory(path, string.Empty, string.Empty);
        }

        public virtual void CreateDirectory(string path, string userName, string userComment)
        {
            CheckOverridden("CreateDirectory", typeof(string));
            CreateDirectory(path);
        }

        public virtual void DeleteDirectory(string path)
        {
            CheckOverridden("DeleteDirectory", typeof(string), typeof(string), typeof(string));
            DeleteDirectory(path, string.Empty, string.Empty);
        }

        public virtual void DeleteDirectory(string path, string userName, string userComment)
        {
            CheckOverridden("DeleteDirectory", typeof(string));
            DeleteDirectory(path);
        }

        public virtual void Rename(string oldPath, string newPath)
        {
            CheckOverridden("Rename", typeof(string), typeof(string), typeof(string), typeof(string));
            Rename(oldPath, newPath, string.Empty, string.Empty);
        }

        public virtual void Rename(string oldPath, string newPath, string userName, string userComment)
        {
            CheckOverridden("Rename", typeof(string), typeof(string));
            Rename(oldPath, newPath);
        }

        public virtual void RenameDir(string oldPath, string newPath)
        {
            CheckOverridden("RenameDir", typeof(string), typeof(string), typeof(string), typeof(string));
            RenameDir(oldPath, newPath, string.Empty, string.Empty);
        }

        public virtual void RenameDir(string oldPath, string newPath, string userName, string userComment)
        {
            CheckOverridden("RenameDir", typeof(string), typeof(string));
            RenameDir(oldPath, newPath);
        }

        public virtual void Put(string path, Stream stream)
        {
            CheckOverridden("Put", typeof(string), typeof(Stream), typeof(string), typeof(string));
            Put(path, stream, string.Empty, string.Empty);
        }

        public virtual void Put(string path, Stream stream, string userName, string userComment)
        {
            CheckOverridden("Put", typeof(string), typeof(Stream));
            Put(path, stream);
        }

        /// <summary>
        /// Writes each file of the change set with its user and comment.
        /// </summary>
        public virtual void Put(ChangeSet changeset)
        {
            foreach (KeyValuePair<string, Stream> file in changeset.Files)
            {
                Put(file.Key, file.Value, changeset.UserName, changeset.UserComment);
            }
        }
        #endregion

        public virtual void Dispose()
        {
        }

        #region Protected helpers
        /// <summary>
        /// A path is valid unless it holds characters no path may hold; null stands for the root.
        /// </summary>
        protected bool CheckValidPath(string path)
        {
            return path == null || path.IndexOfAny(Path.GetInvalidPathChars()) < 0;
        }

        protected void OnByteTransferred(ByteTransferredEventArgs e)
        {
            EventHandler<ByteTransferredEventArgs> handler = ByteTransferred;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected void OnRootChanged(RootChangedEventArgs e)
        {
            EventHandler<RootChangedEventArgs> handler = RootChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected void FireConnectedChanged(bool connected)
        {
            EventHandler<ConnectedChangedEventArgs> handler = ConnectedChanged;
            if (handler != null)
            {
                handler(this, new ConnectedChangedEventArgs(connected));
            }
        }
        #endregion

        #region Private helpers
        /// <summary>
        /// The two forms of a pair forward to each other, so a subclass must override one of them.
        /// </summary>
        private void CheckOverridden(string name, params Type[] otherForm)
        {
            if (GetType().GetMethod(name, otherForm).DeclaringType == typeof(FileService))
            {
                throw new NotSupportedException(string.Format("{0} does not implement {1}", GetType().Name, name));
            }
        }

        private static Regex ToRegex(string searchPattern)
        {
            if (string.IsNullOrEmpty(searchPattern) || searchPattern == "*" || searchPattern == "*.*")
            {
                return null;
            }
            return new Regex("^" + Regex.Escape(searchPattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
        }

        private Collection<FileSystemInfo> Find(Func<string, Collection<FileSystemInfo>> list, string path, Regex pattern, SearchOption searchOption, List<string> ignoreFolders)
        {
            Collection<FileSystemInfo> entries = list(path);
            if (entries == null)
            {
                return null;
            }

            Collection<FileSystemInfo> result = new Collection<FileSystemInfo>();
            foreach (FileSystemInfo entry in entries)
            {
                if (pattern == null || pattern.IsMatch(entry.Name))
                {
                    result.Add(entry);
                }
            }

            if (searchOption == SearchOption.AllDirectories)
            {
                foreach (FileSystemInfo entry in entries)
                {
                    if (!entry.IsDirectory)
                    {
                        continue;
                    }
                    if (ignoreFolders != null && ignoreFolders.Exists(folder => FileSystemPath.ComparePath(folder, entry.Path)))
                    {
                        EventHandler<IgnoreFolderEventArgs> handler = FolderIgnored;
                        if (handler != null)
                        {
                            handler(this, new IgnoreFolderEventArgs(entry.Path));
                        }
                        continue;
                    }
                    Collection<FileSystemInfo> subEntries = Find(list, entry.Path, pattern, searchOption, ignoreFolders);
                    if (subEntries != null)
                    {
                        foreach (FileSystemInfo subEntry in subEntries)
                        {
                            result.Add(subEntry);
                        }
                    }
                }
            }
            return result;
        }
        #endregion
    }
}
