namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    /// <summary>
    /// Action to perform on a cached file or directory.
    /// </summary>
    public enum CacheAction
    {
        /// <summary>
        /// None is zero, so it is the default for an action that was never set.
        /// </summary>
        None = 0,
        Get = 1,
        Update = 2,
        Delete = 3,
    }
}
