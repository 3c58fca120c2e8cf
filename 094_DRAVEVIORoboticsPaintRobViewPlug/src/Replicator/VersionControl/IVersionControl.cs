using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.VersionControl
{
    /// <summary>
    /// One version of a file in the version history of a replica.
    /// </summary>
    public interface IVersionControlFile
    {
        string AuthorName { get; }
        string Comment { get; }
        string FilePath { get; }
        string VersionId { get; }
        string Content { get; }
        DateTimeOffset LastModified { get; }
    }

    /// <summary>
    /// A file or folder in the version history, deleted ones included.
    /// </summary>
    public interface IVersionControlFileInfo : IFileServiceInfo
    {
        bool Deleted { get; }
    }

    /// <summary>
    /// Collects file changes of one or more replicas and commits them together.
    /// </summary>
    public interface IVersionControlTransaction
    {
        void CommitTransaction();
        void CommitTransaction(string comment);
    }
}
