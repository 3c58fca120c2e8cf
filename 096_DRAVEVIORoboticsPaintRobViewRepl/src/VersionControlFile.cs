/*
 * Exposes a Git file record through IVersionControlFile, forwarding each property to the wrapped
 * GitFileInfo; the version id is the record's SHA.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.VersionControl;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git;
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Replica
{
    /// <summary>
    /// This is the RobView replica implementation of the <seealso cref="IVersionControlFile"/>.
    /// </summary>
    internal class VersionControlFile : IVersionControlFile
    {
        private GitFileInfo m_gitFileInfo;

        public VersionControlFile(GitFileInfo gitFileInfo)
        {
            m_gitFileInfo = gitFileInfo;
        }

        #region IVersionControlInfo Members

        public string AuthorName
        {
            get { return m_gitFileInfo.AuthorName; }
        }

        public string Comment
        {
            get { return m_gitFileInfo.Comment; }
        }

        public string FilePath
        {
            get { return m_gitFileInfo.FilePath; }
        }

        public string VersionId
        {
            // The Git commit SHA is the version identifier.
            get { return m_gitFileInfo.SHA; }
        }

        #endregion

        #region IVersionControlFile Members

        public string Content
        {
            get { return m_gitFileInfo.Content; }
        }

        public DateTimeOffset LastModified
        {
            get { return m_gitFileInfo.LastModified; }
        }

        #endregion
    }


}
