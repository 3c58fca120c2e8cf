namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    /// <summary>
    /// Kind of storage used by a cache.
    /// </summary>
    internal enum CacheType
    {
        /// <summary>
        /// Local is zero, so it is the default storage kind.
        /// </summary>
        Local = 0,
        Database = 1,
    }
}
