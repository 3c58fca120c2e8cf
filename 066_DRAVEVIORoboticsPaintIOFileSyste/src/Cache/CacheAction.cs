/*
 * Lists the actions a cache run can take on one entry.
 */
namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    public enum CacheAction
    {
        None,
        Get,
        Update,
        Delete
    }
}
