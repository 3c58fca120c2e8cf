using System;
using System.Collections.ObjectModel;
using System.IO;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    /// <summary>
    /// An interface for the file services can be return a file stream and
    /// give an array of FolderContent.
    /// </summary>
    internal interface ICache
    {
        /// <summary>
        /// Members describe the scheduling and update state of one replica of the cache.
        /// </summary>
        TimeSpan TimeToRun { get; }
        bool IsValid { get; }
        int NextUpdate { get; }
        string ReplicaId { get; }
        bool IsUpdating { get; }
        bool IsUpdateCompletedOnce { get; }
        // Content of path
        bool DirectoryExists(string path);
        bool FileExists(string path);        
        Stream Get(string path);        

        /// <summary>
        /// The search pattern and search option follow the usual System.IO directory search rules.
        /// </summary>
        Collection<FileSystemInfo> GetDir(string path, string searchPattern, System.IO.SearchOption searchOption);
        Collection<FileSystemInfo> GetDir(string path);
        Collection<FileSystemInfo> GetDir(string path, string searchPattern);

        // Cache/Update properties
        void Invalidate();
        void UpdateCache();
        void Start();
        void Stop();
        void DeleteCache();
        void AddExclusionFilter(string directory);
        void Pause();
    }      
}
