/*
 * Wraps a controller directory entry and passes the entry and its file system straight to the
 * shared base class.
 */
namespace DRAVEVIO.Robotics.Controllers.FileSystemDomain
{
    public sealed class ControllerDirectoryInfo : ControllerFileSystemInfo
    {
        internal ControllerDirectoryInfo(DRAVEVIO.Robotics.Controllers.Internal.ControllerFileEntry entry, FileSystem fileSystem) : base(entry, fileSystem)
        {
        }
    }
}
