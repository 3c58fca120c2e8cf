using System;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git
{
    /// <summary>
    /// One version of a file found while walking the history.
    /// </summary>
    public class GitFoundFileInHistoryEventArgs : EventArgs
    {
        public GitFoundFileInHistoryEventArgs(string relativePath, string authorName, string comment, string sha, DateTimeOffset lastModified)
        {
            gitFile = new GitFileInfo(relativePath, authorName, comment, sha, lastModified);
        }

        public GitFileInfo gitFile { get; }
    }
}
