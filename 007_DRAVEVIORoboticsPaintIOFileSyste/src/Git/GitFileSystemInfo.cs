using System;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git
{
    /// <summary>
    /// A file or directory of a git cache.
    /// </summary>
    public class GitFileSystemInfo : FileSystemInfo
    {
        public GitFileSystemInfo(long size, string name, string path, DateTime lastModified, bool isDirectory)
            : base(size, name, path, lastModified, isDirectory)
        {
        }
    }
}
