using System;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem
{
    /// <summary>
    /// One entry of a directory listing of a <see cref="FileService"/>: a file or a directory with
    /// its path relative to the root of the service.
    /// </summary>
    public class FileSystemInfo
    {
        private long _size;
        private string _name;
        private string _path;
        private DateTime _lastModified;
        private bool _isDirectory;

        public FileSystemInfo(long size, string name, string path, DateTime lastModified, bool isDirectory)
        {
            _size = size;
            _name = name;
            _path = path;
            _lastModified = lastModified;
            _isDirectory = isDirectory;
        }

        public long Size { get { return _size; } }

        public string Name { get { return _name; } }

        public string Path { get { return _path; } }

        public DateTime LastModified { get { return _lastModified; } }

        public bool IsDirectory { get { return _isDirectory; } }

        /// <summary>
        /// True if the given path names this entry (case and separators do not matter).
        /// </summary>
        public bool ComparePath(string path)
        {
            return FileSystemPath.ComparePath(_path, path);
        }

        /// <summary>
        /// Gives the entry a new path, e.g. when a wrapping service maps it to its own root.
        /// </summary>
        public void ChangePath(string path)
        {
            _path = path;
        }
    }
}
