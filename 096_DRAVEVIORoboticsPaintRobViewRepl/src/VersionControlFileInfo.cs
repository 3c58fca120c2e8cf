using System;
using DRAVEVIO.Robotics.Paint.IO.FileSystem;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.VersionControl;

namespace DRAVEVIO.Robotics.Paint.RobView.Replica
{
    /// <summary>
    /// An implementation of IVersionControlFileInfo which will return
    /// if the file was added (the other option is deleted)
    /// </summary>
    public class VersionControlFileInfo : IVersionControlFileInfo
    {
        /// <summary>
        /// All IFileServiceInfo properties read through to this object on each call.
        /// </summary>
        private GitFileSystemInfo m_fileSystemInfo;

        /// <summary>
        /// The ID as a string which corresponds to the Replica where the Path is located.
        /// </summary>
        private string m_replicaId;

        private bool m_deleted;


        /// <summary>
        /// Creates a new instance
        /// </summary>
        /// <param name="fileSystemInfo"></param>
        /// <param name="replicaId"></param>
        public VersionControlFileInfo(GitFileSystemInfo fileSystemInfo, string replicaId, bool deleted)
        {
            m_fileSystemInfo = fileSystemInfo;
            m_replicaId = replicaId;
            m_deleted = deleted;
        }

        /// <summary>
        /// The FileSystemInfo
        /// </summary>
        internal GitFileSystemInfo FileSystemInfo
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

        /// <see cref="IVersionControlFileInfo.Deleted"/>
        public bool Deleted
        {
            get { return m_deleted; }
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
