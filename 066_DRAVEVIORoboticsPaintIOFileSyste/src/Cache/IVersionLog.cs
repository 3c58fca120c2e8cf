namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    using System.IO;

    /// <summary>
    /// Used to log and manage version information about changes made by LocalCache and Changesets
    /// </summary>
    public interface IVersionLog
    {
        /// <summary>
        /// Called when the the specific filesystem is ready
        /// </summary>
        /// <param name="cacheFileService"></param>
        void OnFileServiceCreated(CacheFileService cacheFileService);

        /// <summary>
        /// Called when a cache update is complete, so that we can update the version log since a cache update may be performed
        /// directly into the local cache folders
        /// </summary>
        /// <param name="e"></param>
        void OnCacheUpdateComplete(CacheUpdateCompletedEventArgs e);

        /// <summary>
        /// Called when a changeset is saved
        /// </summary>
        /// <param name="changeset"></param>
        void OnPut(ChangeSet changeset);

        /// <summary>
        /// Used when writing a single file to the filesystem
        /// </summary>
        /// <param name="path"></param>
        /// <param name="stream"></param>
        /// <param name="userName"></param>
        /// <param name="userComment"></param>
        void OnPut(string path, Stream stream, string userName, string userComment);

        /// <param name="path"></param>
        /// <param name="userName"></param>
        /// <param name="userComment"></param>
        void OnCreateDirectory(string path, string userName, string userComment);

        /// <param name="path"></param>
        /// <param name="userName"></param>
        /// <param name="userComment"></param>
        void OnDeleteDirectory(string path, string userName, string userComment);

        /// <param name="path"></param>
        /// <param name="userName"></param>
        /// <param name="userComment"></param>
        void OnDelete(string path, string userName, string userComment);

        /// <param name="oldPath"></param>
        /// <param name="newPath"></param>
        /// <param name="userName"></param>
        /// <param name="userComment"></param>
        void OnRename(string oldPath, string newPath, string userName, string userComment);

        /// <param name="oldPath"></param>
        /// <param name="newPath"></param>
        /// <param name="userName"></param>
        /// <param name="userComment"></param>
        void OnRenameDir(string oldPath, string newPath, string userName, string userComment);
    }
}
