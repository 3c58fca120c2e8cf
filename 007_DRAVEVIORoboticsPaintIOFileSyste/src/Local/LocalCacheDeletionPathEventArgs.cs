using System;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Local
{
    /// <summary>
    /// Eventdata to the local cache when a file or directory has been deleted in
    /// in the local cache directory.
    /// </summary>
    public class LocalCacheDeletionPathEventArgs : EventArgs
    {
        /// <summary>
        /// Both values are set once in the constructor and are read-only afterwards.
        /// </summary>
        private string _path;
        private bool _scanning;

        public LocalCacheDeletionPathEventArgs(string path,bool scanning)
        {
            _scanning = scanning;
            _path = path;
        }
        /// <summary>
        /// True if that is the actual file/directory being deleted, false if it is a child.
        /// </summary>
        public bool Scanning
        {
            get { return _scanning; }            
        }

        /// <summary>
        /// Path to the file/directory that was deleted.
        /// </summary>
        public string Path
        {
            get
            {
                return _path;
            }
        }

    }
}
