using System.IO;

using DRAVEVIO.Robotics.Paint.IO.FileSystem.Local;
using System.Collections.ObjectModel;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.TempStorage
{
    /// <summary>
    /// This implementation of the FileService is a local temp storage that can be used by the application.
    /// </summary>
    public class TempStorage : FileService
    {
        private LocalFileService m_localFileService;

        /// <summary>
        /// Constructs the local file service. The root directory is created if it doesn't already exist
        /// </summary>
        /// <param name="root">The root directory of this service</param>
        public TempStorage(string root)
        {
            // Directory.CreateDirectory does nothing if the folder already exists and also creates
            // any missing parent folders, so a restart with an existing root is harmless. It runs
            // before the local service is built so that service always starts with an existing
            // root.
            Directory.CreateDirectory(root);
            m_localFileService = new LocalFileService(root);
        }

        /// <summary>
        /// Gets the communication type.
        /// </summary>
        /// <value>
        /// The communication type.
        /// </value>
        public override string CommunicationType
        {
            // A fixed name that identifies this storage kind to callers of the file service.
            get { return "TempStorage"; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if connected; otherwise, <c>false</c>.
        /// </value>
        public override bool Connected
        {
            // The storage is on the local disk, so there is no connection to lose and this always
            // reports true.
            get { return true; }
        }

        /// <summary>
        /// Gets the contents a directory.
        /// </summary>
        /// <param name="path">The path of the directory whose contents will be retreived.</param>
        /// <param name="getCachedVersion">Specifies whther the retrieved contents can be cached locally.</param>
        public override Collection<FileSystemInfo> GetDir(string path, bool getCachedVersion = false)
        {
            // Every operation below hands the path to the local service rooted at the folder given
            // to the constructor; this class adds no checks of its own except in Put.
            return m_localFileService.GetDir(path, getCachedVersion);
        }

        /// <summary>
        /// Deletes a file.
        /// </summary>
        /// <param name="path">The path of the file to be deleted.</param>
        public override void DeleteFile(string path)
        {
            m_localFileService.DeleteFile(path);
        }

        /// <summary>
        /// Checks if a file exist.
        /// </summary>
        /// <param name="path">The path of the file to be checked.</param>
        /// <returns><c>True</c> if the file exists; <c>False</c> otherwise.</returns>
        public override bool FileExists(string path)
        {
            return m_localFileService.FileExists(path);
        }

        /// <summary>
        /// Creates a directory.
        /// </summary>
        /// <param name="path">The path of the directory to be created.</param>
        public override void CreateDirectory(string path)
        {
            m_localFileService.CreateDirectory(path);
        }

        /// <summary>
        /// Deletes a directory.
        /// </summary>
        /// <param name="path">The path of the directory to be deleted.</param>
        public override void DeleteDirectory(string path)
        {
            m_localFileService.DeleteDirectory(path);
        }

        /// <summary>
        /// Checks if a directory exist.
        /// </summary>
        /// <param name="path">The path of the directory to be checked.</param>
        /// <returns><c>True</c> if the directory exists; <c>False</c> otherwise.</returns>
        public override bool DirectoryExists(string path)
        {
            return m_localFileService.DirectoryExists(path);
        }

        /// <summary>
        /// Renames a file, directory or empty directory.
        /// </summary>
        /// <param name="oldPath">The path of the file or directory to be renamed.</param>
        /// <param name="newPath">The new path of the file or directory.</param>
        public override void Rename(string oldPath, string newPath)
        {
            m_localFileService.Rename(oldPath, newPath);
        }

        /// <summary>
        /// Renames a directory.
        /// </summary>
        /// <param name="oldPath">The path of the directory to be renamed.</param>
        /// <param name="newPath">The new path of the directory.</param>
        public override void RenameDir(string oldPath, string newPath)
        {
            m_localFileService.RenameDir(oldPath, newPath);
        }

        /// <summary>
        /// Gets a stream with the contents of a file.
        /// </summary>
        /// <param name="path">The path of the file Which will be returned.</param>
        public override Stream GetFile(string path)
        {
            return m_localFileService.GetFile(path);
        }

        /// <summary>
        /// Puts a file in a temp location.
        /// </summary>
        /// <param name="path">The path of the file to be put.</param>
        /// <param name="stream">The stream with contents of the file to be put.</param>
        public override void Put(string path, Stream stream)
        {
            // The parent folder is created first so that storing a file under a folder that does
            // not exist yet does not fail. The check and creation go through this class's own
            // members, which hand the path on to the local service unchanged.
            var directoryName = Path.GetDirectoryName(path);
            if (!DirectoryExists(directoryName))
            {
                CreateDirectory(directoryName);
            }
            // Writing happens only after the parent folder is in place; the stream is passed on as
            // given.
            m_localFileService.Put(path, stream);
        }
    }
}
