/*
 * Describes a controller file or directory by its path. The name and parent directory are derived
 * from that path on each access, and both backslash and slash count as separators.
 */
using System;

namespace RobotStudio.Services.RobApi
{
    public struct RobFileInfo
    {
        /// <summary>
        /// Gets the file name.
        /// </summary>
        public string Name => Path.Substring(Path.LastIndexOfAny(new[] { '\\', '/' }) + 1);

        /// <summary>
        /// Gets the directory. Requires that path exists.
        /// </summary>
        public string Directory
        {
            get
            {
                // Trailing separators are trimmed first, so "/home/dir/" gives "/home"; a path
                // with no separator, such as "file.txt", is returned as it is.
                int lsep = Path.TrimEnd('\\', '/').LastIndexOfAny(new[] { '\\', '/' });
                if (lsep == -1)
                    return Path;
                return Path.Substring(0, lsep);
            }
        }

        public string Path { get; internal set; }
        public long Size { get; internal set; }
        public DateTime Modified { get; internal set; }
        public bool IsDirectory { get; internal set; }
        public bool IsReadOnly { get; internal set; }
        public DateTime? AccessTime { get; internal set; }
        public DateTime? CreationTime { get; internal set; }
    }
}
