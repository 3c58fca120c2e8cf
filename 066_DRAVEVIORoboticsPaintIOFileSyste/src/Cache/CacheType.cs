/*
 * Internal choice between a local cache and a database cache.
 */
namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    internal enum CacheType
    {
        Local,
        Database
    }

}
