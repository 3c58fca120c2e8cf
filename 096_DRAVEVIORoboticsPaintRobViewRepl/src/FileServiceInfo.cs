using System;
using DRAVEVIO.Robotics.Paint.IO.FileSystem;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Replica
{
    /// <summary>
    /// An implementation of IFileServiceInfo.
    /// </summary>
    public class FileServiceInfo : IFileServiceInfo
    {
        /// <summary>
        /// Every property below reads through to this object on each call, so values follow
        /// whatever state it holds at that moment.
        /// </summary>
        private FileSystemInfo m_fileSystemInfo;
        /// <summary>
        /// The ID as a string which corresponds to the Replica where the Path is located.
        /// </summary>
        private string m_replicaId;

        /// <summary>
        /// Creates a new instance
        /// </summary>
        /// <param name="fileSystemInfo"></param>
        /// <param name="replicaId"></param>
        public FileServiceInfo(FileSystemInfo fileSystemInfo, string replicaId)
        {
            // No argument checks are made; a null fileSystemInfo only fails later, when a property
            // is read.
            m_fileSystemInfo = fileSystemInfo;
            m_replicaId = replicaId;
        }

        /// <summary>
        /// The FileSystemInfo
        /// </summary>
        internal FileSystemInfo FileSystemInfo
        {
            get { return m_fileSystemInfo; }
        }

        #region IFileServiceInfo implementation

        /// <see cref="IFileServiceInfo.Size"/>
        public long Size
        {
            get
            {
                return m_fileSystemInfo.Size;
            }
        }

        /// <see cref="IFileServiceInfo.Name"/>
        public string Name
        {
            get
            {
                return m_fileSystemInfo.Name;
            }
        }

        /// <see cref="IFileServiceInfo.Path"/>
        public string Path
        {
            get
            {
                return m_fileSystemInfo.Path;
            }
        }

        /// <see cref="IFileServiceInfo.LastModified"/>
        public DateTime LastModified
        {
            get
            {
                return m_fileSystemInfo.LastModified;
            }
        }

        /// <see cref="IFileServiceInfo.IsDirectory"/>
        public bool IsDirectory
        {
            get
            {
                return m_fileSystemInfo.IsDirectory;
            }
        }

        /// <summary>
        /// The ID which corresponds to the Replica where this File is located.
        /// </summary>
        public string ReplicaId
        {
            get { return m_replicaId; }
        }

        /// <summary>
        /// This method implements the IFile.ToString() method. The string representation of an IFileServideInfo object.
        /// </summary>
        /// <returns>The string representation of an IFileServideInfo object.</returns>
        public override string ToString()
        {
            return Name;
        }
        #endregion IFileServiceInfo implementation
    }
}
