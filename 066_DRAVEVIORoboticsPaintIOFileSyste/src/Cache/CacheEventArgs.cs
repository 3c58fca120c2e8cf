using System;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    /// <summary>
    /// An update pass of a cache failed; Running tells whether the updater still runs.
    /// </summary>
    public class CacheUpdateExceptionEventArgs : EventArgs
    {
        public CacheUpdateExceptionEventArgs(bool running, Exception exception)
        {
            Running = running;
            Exception = exception;
        }

        public bool Running { get; }

        public Exception Exception { get; }
    }

    /// <summary>
    /// An update pass is about to start.
    /// </summary>
    public class CacheBeforeStartEventArgs : EventArgs
    {
        public CacheBeforeStartEventArgs(TimeSpan timeSinceLastRun)
        {
            TimeSinceLastRun = timeSinceLastRun;
        }

        public TimeSpan TimeSinceLastRun { get; }
    }

    /// <summary>
    /// The remote has been compared with the cache; the actions are about to run.
    /// </summary>
    public class CacheUpdateStartEventArgs : CacheBeforeStartEventArgs
    {
        public CacheUpdateStartEventArgs(TimeSpan timeSinceLastRun, CacheActionInfoCollection actionInfos)
            : base(timeSinceLastRun)
        {
            CachActionInfos = actionInfos;
        }

        public CacheActionInfoCollection CachActionInfos { get; }
    }

    /// <summary>
    /// An update pass is done: the actions that changed the cache and how long the pass took.
    /// </summary>
    public class CacheUpdateCompletedEventArgs : CacheUpdateStartEventArgs
    {
        public CacheUpdateCompletedEventArgs(TimeSpan timeSinceLastRun, CacheActionInfoCollection actionInfos, TimeSpan timeToRun)
            : base(timeSinceLastRun, actionInfos)
        {
            TimeToRun = timeToRun;
        }

        public TimeSpan TimeToRun { get; }
    }

    /// <summary>
    /// The cache starts the action on one file or directory.
    /// </summary>
    public class CacheFileUpdateStartEventArgs : EventArgs
    {
        public CacheFileUpdateStartEventArgs(FileSystemInfo fileSystemInfo, CacheAction cacheAction)
        {
            FileSystemInfo = fileSystemInfo;
            CacheAction = cacheAction;
        }

        public FileSystemInfo FileSystemInfo { get; }

        public CacheAction CacheAction { get; }
    }

    /// <summary>
    /// The cache finished the action on one file or directory.
    /// </summary>
    public class CacheFileUpdateCompleteEventArgs : CacheFileUpdateStartEventArgs
    {
        public CacheFileUpdateCompleteEventArgs(FileSystemInfo fileSystemInfo, CacheAction cacheAction, TimeSpan runTime)
            : base(fileSystemInfo, cacheAction)
        {
            RunTime = runTime;
        }

        public TimeSpan RunTime { get; }
    }

    /// <summary>
    /// A file of a cache was fetched or deleted (<see cref="CacheFactory.CacheFileChanged"/>).
    /// </summary>
    public class CacheFileChangedEventArgs : EventArgs
    {
        public CacheFileChangedEventArgs(string path, CacheAction action, string cacheId, long streamSize)
        {
            Path = path;
            Action = action;
            CacheId = cacheId;
            StreamSize = streamSize;
        }

        public string Path { get; }

        public CacheAction Action { get; }

        public string CacheId { get; }

        public long StreamSize { get; }
    }
}
