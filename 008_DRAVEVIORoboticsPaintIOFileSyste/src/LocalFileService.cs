using System.Collections.ObjectModel;
using System.IO;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Local
{
    /// <summary>
    /// An implementation of the <see cref="FileService"/> class for the local file system.
    /// </summary>
    public class LocalFileService : FileService
    {
        private DirectoryInfo m_rootFullPath;

        /// <summary>
        /// Constructs a new instance of the <see cref="LocalFileService"/> class.
        /// </summary>
        /// <param name="root">The root directory for the local file service.</param>
        public LocalFileService(string root)
        {
            // The root is stored as given; it is resolved to a full path lazily by RootFullPath.
            base.m_root = root;
        }

        /// <summary>
        /// Gets the communication type.
        /// </summary>
        public override string CommunicationType
        {
            get
            {
                return "LOCAL";
            }
        }

        /// <summary>
        /// Gets a value indicating whether the object is connected to its endpoint.
        /// </summary>
        /// <value><c>true</c> if the local service (this) is connected; otherwise returns <c>false</c></value>
        public override bool Connected
        {
            // A local folder needs no connection, so this always reports true.
            get { return true; }
        }

        /// <summary>
        /// Returns a listing of all directories and files from a specified path.
        /// </summary>
        /// <param name="path">A local path which specifies the directory to browse.</param>
        /// <returns>A collection of <see cref="FileSystemInfo"/> containing the content of the specified directory.</returns>
        public override Collection<FileSystemInfo> GetDir(string path)
        {
            // A null pattern lists all folders and files.
            return GetDir(path, null);
        }

        /// <summary>
        /// Returns a listing of all directories and files from a specified path.
        /// </summary>
        /// <param name="path">A local path which specifies the directory to browse.</param>
        /// <param name="searchPattern">A listing filter which is applied to both folders and files. An empty or missing pattern returns all folders and files.</param>
        /// <returns>A collection of <see cref="FileSystemInfo"/> containing the content of the specified directory.</returns>
        public override System.Collections.ObjectModel.Collection<FileSystemInfo> GetDir(string path, string searchPattern)
        {
            // An empty pattern is treated like a missing one, so both list everything through the
            // pattern-less overloads.
            if ((searchPattern != null) && (searchPattern.Length == 0))
            {
                searchPattern = null;
            }

            if (CheckValidPath(path) == true)
            {
                Collection<FileSystemInfo> fileSystemInfoCollection = new Collection<FileSystemInfo>();
                string fullPath = GetFullPath(path);
                // Directories are added before files, so callers see all folders first, each group
                // in the order the file system returns it.
                FindDirectories(fileSystemInfoCollection, fullPath, searchPattern);
                FindFiles(fileSystemInfoCollection, fullPath, searchPattern);
                return fileSystemInfoCollection;
            }

            // An invalid path yields null rather than an empty collection, so callers must check
            // for null.
            return null;
        }

        /// <summary>
        /// Deletes a specified file.
        /// </summary>
        /// <param name="path">A local file path which identifies the file to be deleted.</param>
        public override void DeleteFile(string path)
        {
            // Deletion is skipped silently when the path is invalid or the file is absent; only
            // errors from File.Delete itself reach the caller.
            if ((CheckValidPath(path) == true) && (File.Exists(GetFullPath(path)) == true))
            {
                File.Delete(GetFullPath(path));
            }
        }

        /// <summary>
        /// Checks whether a specified file exists on the configured local file system.
        /// </summary>
        /// <param name="path">A local file path which identifies a file.</param>
        /// <returns>true if the specified file exists on the local partition, false if not.</returns>
        public override bool FileExists(string path)
        {
            // CheckValidPath runs first, so GetFullPath is only called for paths it accepts.
            return (CheckValidPath(path) && File.Exists(GetFullPath(path)));
        }

        /// <summary>
        /// Creates a directory within the specified local path.
        /// </summary>
        /// <param name="path">A local path which indentifies a directory to be created.</param>
        public override void CreateDirectory(string path)
        {
            if (CheckValidPath(path) == false)
                return;

            Directory.CreateDirectory(GetFullPath(path));
        }

        /// <summary>
        /// Deletes the specified directory.
        /// </summary>
        /// <param name="path">A local path which identifies a directory.</param>
        public override void DeleteDirectory(string path)
        {
            if ((CheckValidPath(path) == true) && (Directory.Exists(GetFullPath(path)) == true))
            {
                // The delete is recursive, removing all contents; without true a non-empty
                // directory would throw.
                Directory.Delete(GetFullPath(path), true);
            }
        }

        /// <summary>
        /// Checks whether a specified directory exists on the configured local partition.
        /// </summary>
        /// <param name="path">A local path which identifies a directory.</param>
        /// <returns>true if the specified directory exists, false if not.</returns>
        public override bool DirectoryExists(string path)
        {
            return (CheckValidPath(path) && Directory.Exists(GetFullPath(path)));
        }

        /// <summary>
        /// Renames a file on the local file system.
        /// </summary>
        /// <param name="oldPath">The current name of the file, i.e. the old name.</param>
        /// <param name="newPath">The new name of the file.</param>
        public override void Rename(string oldPath, string newPath)
        {
            // Only existing files are renamed; File.Move throws if the target already exists, and
            // a directory path fails FileExists so it is never moved.
            if ((CheckValidPath(oldPath) == true) && (CheckValidPath(newPath) == true) && (this.FileExists(oldPath) == true))
            {
                File.Move(GetFullPath(oldPath), GetFullPath(newPath));
            }
        }

        /// <summary>
        /// Renames a directory on the local file system.
        /// </summary>
        /// <param name="oldPath">The current name of the directory, i.e. the old name.</param>
        /// <param name="newPath">The new name of the directory.</param>
        public override void RenameDir(string oldPath, string newPath)
        {
            // As with Rename, only an existing directory is moved; Directory.Move throws if the
            // target already exists.
            if ((CheckValidPath(oldPath) == true) && (CheckValidPath(newPath) == true) && (this.DirectoryExists(oldPath) == true))
            {
                Directory.Move(GetFullPath(oldPath), GetFullPath(newPath));
            }
        }

        /// <summary>
        /// Retrieves a specified file from the local file system.
        /// </summary>
        /// <param name="path">The location and name of the file to be retrieved.</param>
        /// <returns>The contents of the retrieved file, wrapped in a stream.</returns>
        public override System.IO.Stream GetFile(string path)
        {
            // Null is returned for an invalid path, a path ending in a separator, or a missing
            // file; callers cannot tell these cases apart.
            if (CheckValidPath(path))
            {
                // Is the file name valid?
                if (Path.GetFileName(path).Length == 0)
                    return null;

                // Does it exist, though?
                if (FileExists(path) == false)
                    return null;

                // The whole file is copied into memory and the file handle is released before
                // returning, so the caller owns a stream that does not lock the file.
                MemoryStream memStream = new MemoryStream();

                FileStream fileStream = null;

                try
                {
                    fileStream = File.Open(GetFullPath(path), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                    byte[] buffer = new byte[255];

                    int count = 0;

                    long overallCount = 0;

                    // Reads use a 255-byte buffer, so progress fires roughly once per 255 bytes.
                    while ((count = fileStream.Read(buffer, 0, 255)) > 0)
                    {
                        overallCount += count;

                        memStream.Write(buffer, 0, count);

                        // Progress reports the running total, not the chunk size; a 600-byte file
                        // fires 255, 510 and 600. An empty file fires no event.
                        FireByteTransferedEvent(path, overallCount);
                    }

                    // Rewinding lets the caller read from the start without seeking first.
                    memStream.Seek(0, SeekOrigin.Begin);
                }
                finally
                {
                    if (fileStream != null)
                        fileStream.Close();
                }

                return memStream;
            }
            return null;
        }

        /// <summary>
        /// Creates a local file, which will contain the contents of the specified stream.
        /// </summary>
        /// <param name="path">The abolute path and name of the resulting file.</param>
        /// <param name="stream">Any type of stream that identifies the source of the file contents.</param>
        public override void Put(string path, System.IO.Stream stream)
        {
            if (CheckValidPath(path))
            {
                FileStream fileStream = null;

                try
                {
                    // File.Create truncates an existing file, so a failure partway leaves a
                    // partial or empty file rather than the old content.
                    fileStream = File.Create(GetFullPath(path));

                    // A null stream is allowed and produces an empty file.
                    if (stream != null)
                    {
                        // The source is rewound so its whole content is written regardless of its
                        // position; this requires a seekable stream, otherwise Seek throws.
                        stream.Seek(0, SeekOrigin.Begin);

                        byte[] buffer = new byte[255];

                        int count = 0;

                        long overallCount = 0;

                        // The same 255-byte chunking as GetFile applies, giving the same progress
                        // pattern for writes.
                        while ((count = stream.Read(buffer, 0, 255)) > 0)
                        {
                            overallCount += count;

                            fileStream.Write(buffer, 0, count);

                            // Notify about the progress
                            FireByteTransferedEvent(path, overallCount);
                        }

                        // Flush is only reached when a source stream was given; Close in the
                        // finally block still writes any buffered bytes.
                        fileStream.Flush();
                    }
                }
                finally
                {
                    if (fileStream != null)
                        fileStream.Close();
                }
            }
        }

        /// <summary>
        /// Provides a wrapper for firing transferred byte events.
        /// </summary>
        /// <param name="fileName">The name of the transferred file.</param>
        /// <param name="total">The number of bytes.</param>
        private void FireByteTransferedEvent(string fileName, long total)
        {
            OnByteTransferred(new ByteTransferredEventArgs(fileName, total));
        }

        /// <summary>
        /// Adds each file in found in the directory pointed by the given path using the associated search pattern to the file listing.
        /// </summary>
        /// <param name="fullPath">The full path of the directory that should be searched for files.</param>
        /// <param name="fileSystemInfo">A <see cref="FileSystemInfo"/> collection receiving the files' information.</param>
        /// <param name="searchPattern">The filter applied to the file names, or null for all files.</param>
        private void FindFiles(Collection<FileSystemInfo> fileSystemInfo, string fullPath, string searchPattern)
        {
            string[] files = null;

            if (searchPattern == null)
            {
                // '*' is set per default.
                files = Directory.GetFiles(fullPath);
            }
            else
            {
                files = Directory.GetFiles(fullPath, searchPattern);
            }

            FileInfo fileInfo = null;

            foreach (string file in files)
            {
                fileInfo = new FileInfo(file);
                // Convert it to the cross platform file system information
                fileSystemInfo.Add(this.ConvertToFileSystemInfo(fileInfo));
            }
        }

        /// <summary>
        /// Adds each sub directory found in the directory pointed by the given path using the associated search pattern to the file listing.
        /// </summary>
        /// <param name="fullPath">The full path of the directory that should be searched for sub directories.</param>
        /// <param name="fileSystemInfo">A <see cref="FileSystemInfo"/> collection receiving the directories' information.</param>
        /// <param name="searchPattern">The filter applied to the directory names, or null for all directories.</param>
        private void FindDirectories(Collection<FileSystemInfo> fileSystemInfo, string fullPath, string searchPattern)
        {
            string[] directories = null;

            if (searchPattern == null)
            {
                // '*' is set per default.
                directories = Directory.GetDirectories(fullPath);
            }
            else
            {
                directories = Directory.GetDirectories(fullPath, searchPattern);
            }

            DirectoryInfo directoryInfo = null;

            foreach (string directory in directories)
            {
                directoryInfo = new DirectoryInfo(directory);
                // Convert it to the cross platform file system information
                fileSystemInfo.Add(this.ConvertToFileSystemInfo(directoryInfo));
            }
        }

        /// <summary>
        /// Gets the full path name of the root directory.
        /// </summary>
        private string RootFullPath
        {
            get
            {
                // The root is resolved to a DirectoryInfo once and cached, so a relative m_root is
                // fixed against the working directory at first use; later changes to m_root are
                // not picked up here.
                if (m_rootFullPath == null)
                {
                    m_rootFullPath = new DirectoryInfo(m_root);
                }

                return m_rootFullPath.FullName;
            }
        }

        /// <summary>
        /// Converts a <see cref="DirectoryInfo"/> object to a <see cref="FileSystemInfo"/> object.
        /// </summary>
        /// <param name="dirInfo">The directory information that wants to be converted.</param>
        /// <returns>the converted file system information object.</returns>
        private FileSystemInfo ConvertToFileSystemInfo(DirectoryInfo dirInfo)
        {
            // The relative path is the full name with the root's full name removed by plain text
            // replacement, so "C:\Paint\jobs" becomes "\jobs"; the match is case-sensitive and
            // would also remove a later occurrence of the same text. Directories are reported with
            // size 0.
            return new FileSystemInfo(0, dirInfo.Name, dirInfo.FullName.Replace(RootFullPath, ""), dirInfo.LastWriteTime, true);
        }

        /// <summary>
        /// Converts a <see cref="FileInfo"/> object to a <see cref="FileSystemInfo"/> object.
        /// </summary>
        /// <param name="fileInfo">The file information that wants to be converted.</param>
        /// <returns>the converted file system information object.</returns>
        private FileSystemInfo ConvertToFileSystemInfo(FileInfo fileInfo)
        {
            return new FileSystemInfo(fileInfo.Length, fileInfo.Name, fileInfo.FullName.Replace(RootFullPath, ""), fileInfo.LastWriteTime, false);
        }

        /// <summary>
        /// Gets the fully qualified local path name for the specified path.
        /// </summary>
        /// <param name="path">A <see cref="string"/> which contains the path that should be qualified.</param>
        /// <returns>The path combined with the root directory; the root directory itself for a null path or "/".</returns>
        private string GetFullPath(string path)
        {
            // A null path or "/" both map to the root itself.
            if ((path != null) && (path != "/"))
            {
                if (path.StartsWith("/") || path.StartsWith("\\"))
                {
                    path = path.Substring(1);
                }

                // A single leading '/' or '\' is stripped first because Path.Combine returns a
                // rooted second argument unchanged, which would drop m_root; e.g. root "C:\Paint"
                // with "/jobs/a.prg" gives "C:\Paint\jobs/a.prg". Only one character is removed,
                // so "//x" still reaches Path.Combine rooted.
                return Path.Combine(m_root, path);
            }

            return m_root;
        }
    }
}
