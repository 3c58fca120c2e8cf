/*
 * Supplies a version log whose hooks all do nothing. VersionLogFactory returns it when the
 * configured type is none of GIT, FILE or CMD, so callers can invoke hooks without checking for
 * null.
 */
namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    public class EmptyVersionLog : IVersionLog
    {
        public void OnCacheUpdateComplete(CacheUpdateCompletedEventArgs e)
        {
        }

        public void OnCreateDirectory(string path, string userName, string userComment)
        {
        }

        public void OnDelete(string path, string userName, string userComment)
        {
        }

        public void OnDeleteDirectory(string path, string userName, string userComment)
        {
        }

        public void OnFileServiceCreated(CacheFileService cacheFileService)
        {
        }

        public void OnPut(ChangeSet changeset)
        {
        }

        /// <summary>
        /// The stream is neither read nor disposed, so its position and lifetime stay with the
        /// caller.
        /// </summary>
        public void OnPut(string path, System.IO.Stream stream,string userName, string userComment)
        {
        }

        public void OnRename(string oldPath, string newPath, string userName, string userComment)
        {
        }

        public void OnRenameDir(string oldPath, string newPath, string userName, string userComment)
        {
        }
    }
}
