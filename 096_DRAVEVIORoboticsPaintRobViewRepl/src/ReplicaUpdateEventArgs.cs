using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Replica
{
    /// <summary>
    /// Event arguments for file system updates
    /// </summary>
    public class ReplicaUpdateEventArgs : EventArgs
    {
        private long _streamSize;
        private string _path;
        private string _name;
        private string _cacheId;
        private bool _isDir;

        /// <summary>
        /// Instantiates a ReplicaUpdateEventArgs
        /// </summary>
        /// <param name="path">Path to file, including file name</param>
        public ReplicaUpdateEventArgs(string path, string cacheId, bool isDir = false)
            : this(-1, path, cacheId, isDir) { }

        /// <summary>
        /// Instantiates a ReplicaUpdateEventArgs
        /// </summary>
        /// <param name="streamSize">Size of file</param>
        /// <param name="path">Path to file, including file name</param>
        public ReplicaUpdateEventArgs(long streamSize, string path, string cacheId, bool isDir = false)
        {
            _isDir = isDir;
            _cacheId = cacheId;
            _streamSize = streamSize;
            _path = path;
            // Example: path "a/b/prog.mod" gives Name "prog.mod". A path ending in a separator
            // gives an empty Name, and a null path gives a null Name.
            _name = System.IO.Path.GetFileName(path);
        }

        /// <summary>
        /// Gets whether the update is for a directory
        /// </summary>
        public bool IsDir
        {
            get
            {
                return _isDir;
            }
        }

        public string CacheId
        {
            get
            {
                return _cacheId;
            }
        }

        /// <summary>
        /// Name of file that was updated.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            // Derived classes may change Name and Path independently, so after a set they need not
            // match.
            protected set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Updated file path
        /// </summary>
        public string Path
        {
            get
            {
                return _path;
            }
            protected set
            {
                _path = value;
            }
        }

        /// <summary>
        /// Size of updated file
        /// </summary>
        public long StreamSize
        {
            get
            {
                return _streamSize;
            }
            protected set
            {
                _streamSize = value;
            }
        }
    }

}
