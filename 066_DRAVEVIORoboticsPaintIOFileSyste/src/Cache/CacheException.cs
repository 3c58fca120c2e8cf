using System;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    /// <summary>
    /// An operation the cache does not allow, e.g. a write into an excluded folder.
    /// </summary>
    public class CacheException : Exception
    {
        public CacheException(string message)
            : base(message)
        {
        }
    }
}
