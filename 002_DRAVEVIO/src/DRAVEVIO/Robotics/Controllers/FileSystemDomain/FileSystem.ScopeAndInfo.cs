/*
 * Helpers for working against a controller file system. A scope swaps the remote and local
 * directories for the length of a using block, and a factory turns raw listing entries into file
 * or directory info objects. Those info objects share a common base, and a separate type describes
 * a storage device with settable properties. Info objects query the file system on every time or
 * existence read; only the extension is cached.
 */
namespace DRAVEVIO.Robotics.Controllers.FileSystemDomain
{
    using DRAVEVIO.Robotics;
    using DRAVEVIO.Robotics.Controllers.Internal;
    using System;
    using System.IO;

    /// <summary>
    /// Example: with RemoteDirectory at X, a scope for Y sets Y and remembers X, and Dispose sets X
    /// again. A null directory argument leaves that directory alone and saves nothing for it.
    /// </summary>
    public struct FileSystemScope : IDisposable
    {
        private FileSystem _fs;
        private string _local;
        private string _remote;
        public FileSystemScope(FileSystem fileSystem, string remoteDirectory)
            : this(fileSystem, remoteDirectory, null)
        {
        }

        public FileSystemScope(FileSystem fileSystem, string remoteDirectory, string localDirectory)
        {
            // A struct constructor must assign every field before it calls an instance method such
            // as Swap, so both saved values are cleared first.
            this._local = (this._remote = null);
            if (fileSystem == null)
            {
                throw new ArgumentNullException("fileSystem");
            }
            this._fs = fileSystem;
            this._fs.RemoteDirectory = this.Swap(remoteDirectory, this._fs.RemoteDirectory, ref this._remote);
            this._fs.LocalDirectory = this.Swap(localDirectory, this._fs.LocalDirectory, ref this._local);
        }

        /// <summary>
        /// Returns the value to assign. When new is not null, it saves current into tmp and returns
        /// new; otherwise it returns current and leaves tmp unchanged.
        /// </summary>
        private string Swap(string @new, string current, ref string tmp)
        {
            if (@new != null)
            {
                tmp = current;
                return @new;
            }
            return current;
        }

        /// <summary>
        /// Reuses Swap with the saved value as the new one, which restores the saved directory and
        /// leaves the scoped one in the field. Because it is an explicit interface member, it runs
        /// only through using or an IDisposable cast.
        /// </summary>
        void IDisposable.Dispose()
        {
            this._fs.RemoteDirectory = this.Swap(this._remote, this._fs.RemoteDirectory, ref this._remote);
            this._fs.LocalDirectory = this.Swap(this._local, this._fs.LocalDirectory, ref this._local);
        }
    }

    internal abstract class FileSystemFactory
    {
        protected FileSystemFactory()
        {
        }

        /// <summary>
        /// Each entry gets its own result of fileSystem.Clone(), and LocalDirectory is emptied on
        /// that clone rather than on fileSystem. The Directory attribute bit selects the directory
        /// info type; everything else becomes a file info.
        /// </summary>
        public static ControllerFileSystemInfo CreateInfo(FileSystem fileSystem, ControllerFileEntry entry)
        {
            ControllerFileSystemInfo info;
            FileSystem fs = fileSystem.Clone();
            fs.LocalDirectory = string.Empty;
            if ((entry.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
            {
                info = new ControllerDirectoryInfo(entry, fs);
            }
            else
            {
                info = new ControllerFileInfo(entry, fs);
            }
            return info;
        }

        /// <summary>
        /// Keeps the order and count of the entries; an empty list gives an empty array.
        /// </summary>
        public static ControllerFileSystemInfo[] CreateInfo(FileSystem fileSystem, System.Collections.Generic.List<ControllerFileEntry> entries)
        {
            ControllerFileSystemInfo[] infos = new ControllerFileSystemInfo[entries.Count];
            for (int i = 0; i < infos.Length; i++)
            {
                infos[i] = CreateInfo(fileSystem, entries[i]);
            }
            return infos;
        }
    }

    public abstract class ControllerFileSystemInfo
    {
        private FileSystem _fileSystem;
        private ControllerFileEntry _entry;
        private string _extension;
        internal ControllerFileSystemInfo(ControllerFileEntry entry, FileSystem fileSystem)
        {
            this._fileSystem = fileSystem;
            this._entry = entry;
        }

        /// <summary>
        /// Not cached: each read asks the file system, passing whether the entry is a directory.
        /// </summary>
        public DateTime CreationTime
        {
            get
            {
                return this._fileSystem.GetCreationTime(this._entry.Path, this._entry.IsDirectory);
            }
        }

        /// <summary>
        /// Checks with the directory call or the file call, depending on the entry's kind.
        /// </summary>
        public bool Exists
        {
            get
            {
                string path = this._entry.Path;
                if (!this._entry.IsDirectory)
                {
                    return this._fileSystem.FileExists(path);
                }
                return this._fileSystem.DirectoryExists(path);
            }
        }

        /// <summary>
        /// Cached after the first read; GetExtensionFromPath defines what comes back when the name
        /// has no dot.
        /// </summary>
        public string Extension
        {
            get
            {
                if (this._extension == null)
                {
                    this._extension = FileSystemPath.GetExtensionFromPath(this._entry.Name);
                }
                return this._extension;
            }
        }

        public virtual string FullName
        {
            get
            {
                return this._entry.Path;
            }
        }

        public DateTime LastAccessTime
        {
            get
            {
                return this._fileSystem.GetAccessTime(this._entry.Path, this._entry.IsDirectory);
            }
        }

        public DateTime LastWriteTime
        {
            get
            {
                // This call passes the entry's Path, as CreationTime and LastAccessTime do.
                return this._fileSystem.GetWriteTime(this._entry.Path, this._entry.IsDirectory);
            }
        }

        public virtual string Name
        {
            get
            {
                return this._entry.Name;
            }
        }
    }

    /// <summary>
    /// Every setter calls DemandWriteAccess before it changes its field.
    /// </summary>
    [Serializable]
    public sealed class StorageDeviceInfo : ServiceInfo
    {
        private string _deviceName;
        private bool _enabled;
        private bool _readOnly;
        private DriveType _type;

        public StorageDeviceInfo()
        {
        }

        public DriveType DriveType
        {
            get
            {
                return this._type;
            }
            set
            {
                base.DemandWriteAccess();
                this._type = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return this._enabled;
            }
            set
            {
                base.DemandWriteAccess();
                this._enabled = value;
            }
        }

        public string Name
        {
            get
            {
                return this._deviceName;
            }
            set
            {
                base.DemandWriteAccess();
                this._deviceName = value;
            }
        }

        public bool ReadOnly
        {
            get
            {
                return this._readOnly;
            }
            set
            {
                base.DemandWriteAccess();
                this._readOnly = value;
            }
        }
    }
}
