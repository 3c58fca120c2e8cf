/*
 * Names logged operations: put, delete, rename, create and cache update.
 */
namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    public enum CmdVersionLogOperation
    {
        PUT,
        DELETE,
        RENAME,
        CREATE,
        CacheUpdate
    }
}
