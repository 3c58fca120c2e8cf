namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using FileSystemInfo = DRAVEVIO.Robotics.Paint.IO.FileSystem.FileSystemInfo;

    /// <summary>
    /// Contract for a local cache of a remote file service that is refreshed on a timer and can be
    /// read, paused or invalidated.
    /// </summary>
    internal interface ICache
    {
        /// <summary>
        /// Time to run interval.
        /// </summary>
        TimeSpan TimeToRun { get; }

        /// <summary>
        /// Returns true if local cache is valid.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Returns the <see cref="T:NextUpdate" />
        /// </summary>
        int NextUpdate { get; }

        /// <summary>
        /// Returns the <see cref="T:ReplicaId" />
        /// </summary>
        string ReplicaId { get; }

        /// <summary>
        /// Returns a boolean which informs is the cache is updating.
        /// </summary>
        bool IsUpdating { get; }

        /// <summary>
        /// Returns a boolean indicating if the cache has ran one cacheupdate previously.
        /// </summary>
        bool IsUpdateCompletedOnce { get; }

        /// <summary>
        /// Checks if directory exists.
        /// </summary>
        /// <param name="path">Path to the file.</param>
        /// <returns></returns>
        bool DirectoryExists(string path);

        /// <summary>
        /// Checks the specified path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>
        ///   <c>true</c> if the specified path exists; otherwise, <c>false</c>.
        /// </returns>
        bool FileExists(string path);

        /// <summary>
        /// Gets the specified stream for the content.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>Stream.</returns>
        Stream Get(string path);

        /// <summary>
        /// Gets the directories and files with the specified search pattern and options
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="searchPattern">The search pattern.</param>
        /// <param name="searchOption">The search option.</param>
        /// <returns>Collection of <see cref="FileSystemInfo"/></returns>
        Collection<FileSystemInfo> GetDir(string path, string searchPattern, SearchOption searchOption);

        /// <summary>
        /// Gets the directories and files.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>Collection of <see cref="FileSystemInfo"/></returns>
        Collection<FileSystemInfo> GetDir(string path);

        /// <summary>
        /// Gets the directories and files with the specified search pattern.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="searchPattern">The search pattern.</param>
        /// <returns>Collection of <see cref="FileSystemInfo"/></returns>
        Collection<FileSystemInfo> GetDir(string path, string searchPattern);

        /// <summary>
        /// Invalidates the cache.
        /// </summary>
        void Invalidate();

        /// <summary>
        /// Updates the cache.
        /// </summary>
        void UpdateCache();

        /// <summary>
        /// Starts this instance.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops this instance.
        /// </summary>
        void Stop();

        /// <summary>
        /// Delete the cache
        /// </summary>
        void DeleteCache();

        /// <summary>
        /// Adds a path that will not be considered as part of the cache, e.g ".git"
        /// </summary>
        void AddExclusionFilter(string directory);

        /// <summary>
        /// Pause
        /// </summary>
        void Pause();

        /// <summary>
        /// Gets the lock object
        /// </summary>
        /// <returns></returns>
        object GetCacheLockObject();
    }
}
