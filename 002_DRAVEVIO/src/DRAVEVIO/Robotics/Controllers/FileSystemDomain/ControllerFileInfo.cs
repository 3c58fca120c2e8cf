/*
 * Wraps a controller file entry; the internal constructor means only this assembly can create
 * instances.
 */
namespace DRAVEVIO.Robotics.Controllers.FileSystemDomain
{
    public sealed class ControllerFileInfo : ControllerFileSystemInfo
    {
        internal ControllerFileInfo(DRAVEVIO.Robotics.Controllers.Internal.ControllerFileEntry entry, FileSystem fileSystem) : base(entry, fileSystem)
        {
        }
    }
}
