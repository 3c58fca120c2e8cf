using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    /// <summary>
    /// What a cache update does with one remote or local entry.
    /// </summary>
    public class CacheActionInfo
    {
        public CacheActionInfo(FileSystemInfo fileSystemInfo, CacheAction actions)
        {
            FileSystemInfo = fileSystemInfo;
            Actions = actions;
        }

        public FileSystemInfo FileSystemInfo { get; }

        public CacheAction Actions { get; }
    }

    /// <summary>
    /// The actions of one update pass.
    /// </summary>
    public class CacheActionInfoCollection : List<CacheActionInfo>
    {
        /// <summary>
        /// The actions that change the cache, i.e. all but <see cref="CacheAction.None"/>.
        /// </summary>
        public CacheActionInfoCollection GetChaningActions()
        {
            CacheActionInfoCollection changing = new CacheActionInfoCollection();
            changing.AddRange(FindAll(info => info.Actions != CacheAction.None));
            return changing;
        }
    }
}
