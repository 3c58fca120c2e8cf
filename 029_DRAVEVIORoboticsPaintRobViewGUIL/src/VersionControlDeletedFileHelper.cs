/*
 * Describes a deleted file or directory only by name, path, replica id and directory flag, so it
 * can be passed wherever an IFile and IFileServiceInfo are expected. Every content member
 * (streams, temp files, ReadToEnd) and the Size and LastModified getters throw
 * NotSupportedException, so callers may read only the identifying properties.
 */
using System;
using System.IO;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary
{
    /// <summary>
    /// This helps the VersionControlBrowsePanel to list deleted files.
    /// </summary>
    class VersionControlDeletedFileHelper : IFile, IFileServiceInfo
    {
        string _name;
        string _path; 
        string _replicaId; 
        bool _isDirectory;

        /// <summary>
        /// Stores the four values as given without checks, so a null name, path or replica id comes
        /// back unchanged from Name, Path and ReplicaId.
        /// </summary>
        internal VersionControlDeletedFileHelper(string Name, string Path, string replicaId, bool IsDirectory )
        {
            _name = Name;
            _path = Path;
            _replicaId = replicaId;
            _isDirectory = IsDirectory;
        }


        public event EventHandler<FileChangedEventArgs> FileChanged;


        public Stream GetWriteStream()
        {
            throw new NotSupportedException();
        }

        public void Write(Stream stream)
        {
            throw new NotSupportedException();
        }

        public Stream GetReadStream()
        {
            throw new NotSupportedException();
        }

        public string CreateTempFile()
        {
            throw new NotSupportedException();
        }

        public string GetPathToTempFile()
        {
            throw new NotSupportedException();
        }

        public void SaveTempFile()
        {
            throw new NotSupportedException();
        }

        public string ReadToEnd()
        {
            throw new NotSupportedException();
        }
        public string ReplicaId
        {
            get { return _replicaId; }
        }

        /// <summary>
        /// Reading Size throws, so code that lists these items must not ask for a size.
        /// </summary>
        public long Size
        {
            get { throw new NotSupportedException(); }
        }

        public string Name
        {
            get { return _name; }
        }

        public string Path
        {
            get { return _path; }
        }

        public DateTime LastModified
        {
            get { throw new NotSupportedException(); }
        }

        public bool IsDirectory
        {
            get { return _isDirectory; }
        }
    }
}
