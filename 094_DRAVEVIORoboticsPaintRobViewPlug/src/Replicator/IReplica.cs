using System;
using System.Collections.Generic;
using System.IO;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.VersionControl;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator
{
    /// <summary>
    /// A file or folder in a replica.
    /// </summary>
    public interface IFileServiceInfo
    {
        string Name { get; }
        string Path { get; }
        long Size { get; }
        DateTime LastModified { get; }
        bool IsDirectory { get; }
        string ReplicaId { get; }
    }

    /// <summary>
    /// A file in a replica that can be read and written.
    /// </summary>
    public interface IFile : IFileServiceInfo
    {
        event EventHandler<FileChangedEventArgs> FileChanged;

        Stream GetReadStream();
        Stream GetWriteStream();
        void Write(Stream stream);
        string ReadToEnd();
        string CreateTempFile();
        string GetPathToTempFile();
        void SaveTempFile();
    }

    /// <summary>
    /// A file kept in the temporary storage until its replica is online.
    /// </summary>
    public interface ITempStorageFile : IFile
    {
        string Description { get; }
        bool NotifyOnReplicaOnline { get; set; }
    }

    /// <summary>
    /// The temporary storage of a replica.
    /// </summary>
    public interface IReplicaTempStorage
    {
        event EventHandler<TempStorageChangedEventArgs> TempStorageChanged;

        string Root { get; }

        IList<ITempStorageFile> GetFiles(string directory);
        IList<ITempStorageFile> GetFiles(string directory, string searchPattern);
        IList<ITempStorageFile> GetFiles(string directory, string searchPattern, SearchOption searchOption);
        ITempStorageFile GetFile(string path);
        ITempStorageFile CreateFile(string path);
        bool FileExists(string path);
        void DeleteFile(string path);
    }

    /// <summary>
    /// The local copy of the files of a controller or IPS (see RobViewReplica).
    /// </summary>
    public interface IReplica
    {
        event EventHandler<FileChangedEventArgs> FileChanged;
        event EventHandler<ReplicaCacheInvalidatedEventArgs> CacheInvalidate;
        event EventHandler<EventArgs> CacheUpdateComplete;
        event EventHandler<VersionControlFoundFileInHistoryEventArgs> VersionControlFoundFileInHistory;
        event EventHandler<EventArgs> VersionControlRepositoryInitialized;

        string Name { get; }
        IMachine Machine { get; }
        ReplicatorElement ReplicaElement { get; }
        IReplicaTempStorage TempStorage { get; }

        FileServiceState GetFileServiceState();
        void SetFileServiceState(FileServiceState state);

        IList<IFile> GetFiles(string directory);
        IList<IFile> GetFiles(string directory, string searchPattern);
        IList<IFile> GetFiles(string directory, string searchPattern, SearchOption searchOption);
        IList<IFileServiceInfo> Dir(string directory);
        IList<IFileServiceInfo> Dir(string directory, string searchPattern);
        IList<IFileServiceInfo> Dir(string directory, string searchPattern, SearchOption searchOption);
        IFile CreateFileObject(string path);
        IFile CreateFile(string path);
        IFile GetFile(string path);
        IFile GetFile(IFileServiceInfo fileServiceInfo);
        bool FileExists(string path);
        void DeleteFile(string path);
        void DeleteFile(IFileServiceInfo fileSystemInfo);
        void DeleteFile(IFile file);
        void CreateDirectory(string path);
        void DeleteDirectory(string path);
        bool DirectoryExist(string path);
        void Save(string path, Stream stream);
        void Rename(string oldPath, string newPath);
        void Rename(IFile file, string newPath);

        bool VersionControlRepositoryExists { get; }
        string VersionControlRepositoryPath { get; }
        string VersionControlGetNewestVersion(string path);
        IVersionControlFile VersionControlGetFileFromHistory(string path, string versionId);
        IVersionControlTransaction VersionControlCreateTransaction(params IReplica[] replicas);
        void VersionControlStageAndCommit(string relativeFilePath, string comment, string author);
        void VersionControlGetHistory(string path, bool IsDirectory);
        void VersionControlCancelFileHistory();
        void VersionControlDisposeRepository();
        IList<IFileServiceInfo>[] VersionControlDir(string directory);
        IList<IFileServiceInfo>[] VersionControlDir(string directory, string searchPattern);
        IList<IFileServiceInfo>[] VersionControlDir(string directory, string searchPattern, SearchOption searchOption);
    }
}
