using System;
using System.Collections.Generic;
using System.IO;
using DRAVEVIO.Robotics.Paint.IO.FileSystem;
using FileSystemInfo = DRAVEVIO.Robotics.Paint.IO.FileSystem.FileSystemInfo;
using PlantStructure = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using Exceptions = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.Replica.TempStorage;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Replica
{
  /// <summary>
  /// This class implements the temporary storage of the replica
  /// </summary>
  public class ReplicaTempStorage : IReplicaTempStorage, IReplicaBase
  {
    #region Private Variables

    /// <summary>
    /// Temp storage for the replica
    /// </summary>
    private DRAVEVIO.Robotics.Paint.IO.FileSystem.TempStorage.TempStorage m_tempStorage;

    /// <summary>
    /// Name of the replica
    /// </summary>
    private string m_name;

    /// <summary>
    /// A reference to the replica
    /// </summary>
    private RobViewReplica m_robViewReplica;

    /// <summary>
    /// Root folder
    /// </summary>
    private string m_root;

    /// <summary>
    /// Keeps track of the temporary storage descriptions
    /// </summary>
    private SerializableDictionary<string, TempStorageFileInfo> m_descriptions;

    #endregion

    #region Public Events
    public event EventHandler<ByteTransferredEventArgs> ByteTransferred;
    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="ReplicaTempStorage"/> class.
    /// </summary>
    /// <param name="robViewReplica">The robViewReplica.</param>
    /// <param name="root">The root.</param>
    /// <param name="name">The name.</param>
    internal ReplicaTempStorage(string root, string name, RobViewReplica robViewReplica)
    {
      m_root = root;
      m_robViewReplica = robViewReplica;
      m_name = name;
      // The file store lives in a "TempStorage" subfolder of the root, while the description XML
      // sits directly beside it as root/name.xml, so the two never share a folder.
      m_tempStorage = new DRAVEVIO.Robotics.Paint.IO.FileSystem.TempStorage.TempStorage(Path.Combine(root, "TempStorage"));
      // Must run in the constructor, because every SetTempStorageInfo and GetTempStorageInfo call
      // assumes m_descriptions is non-null. Load failures fall back to an empty dictionary rather
      // than throwing.
      LoadTempStorageInfo();
    }

    /// <summary>
    /// Gets the rob view replica.
    /// </summary>
    /// <value>The rob view replica.</value>
    public RobViewReplica RobViewReplica
    {
      get { return m_robViewReplica; }
    }


    /// <summary>
    /// Handles the CacheFileUpdateComplete event of the m_cacheFileService control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.CacheFileUpdateCompleteEventArgs"/> instance containing the event data.</param>
    void m_cacheFileService_CacheFileUpdateComplete(object sender, CacheFileUpdateCompleteEventArgs e)
    {
      // Any cache action other than delete or update is reported as Unknown rather than being
      // dropped.
      OnFileChanged(new FileChangedEventArgs(GetFileChangedType(e), new FileServiceInfo(e.FileSystemInfo, m_name)));
    }

    /// <summary>
    /// Gets the type of the file changed.
    /// </summary>
    /// <param name="e">The <see cref="DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.CacheFileUpdateCompleteEventArgs"/> instance containing the event data.</param>
    /// <returns></returns>
    private FileChangedType GetFileChangedType(CacheFileUpdateCompleteEventArgs e)
    {
      if (e.CacheAction == CacheAction.Delete)
      {
        return FileChangedType.Deleted;
      }
      else if (e.CacheAction == CacheAction.Update)
      {
        return FileChangedType.Changed;
      }
      else
      {
        return FileChangedType.Unknown;
      }

    }

    protected void OnFileChanged(FileChangedEventArgs e)
    {
      if (FileChanged != null)
      {
        FileChanged(this, e);
      }
    }

    protected void OnOperationFailed(OperationFailedEventArgs e)
    {
      if (OperationFailed != null)
      {
        OperationFailed(this, e);
      }
    }

    #region IReplicaTempStorage Members

    /// <summary>
    /// Occurs when the temp storage is changed
    /// </summary>
    public event EventHandler<TempStorageChangedEventArgs> TempStorageChanged;

    /// <summary>
    /// Occurs when the replication for temp storage fails.
    /// </summary>
    public event EventHandler<OperationFailedEventArgs> OperationFailed;

    /// <summary>
    /// Occurs when a file change occurs.
    /// </summary>
    /// <remarks>When a new file or a directory is created, the event of file change is triggered.</remarks>
    public event EventHandler<FileChangedEventArgs> FileChanged;

    /// <summary>
    /// Gets the root folder.
    /// </summary>
    /// <remarks>This is the root folder on the remote system.</remarks>
    /// <value>The root folder.</value>
    public string Root
    {
      get { return m_root; }
    }

    /// <summary>
    /// Gets the name of holder.
    /// </summary>
    /// <remarks>This is the value of the name for this holder.</remarks>
    /// <value>The name of the holder.</value>
    public string Name
    {
      // The suffix keeps this holder's name distinct from the replica's own name. The same value
      // is used as CacheId and passed in every Before/After event, so changing it changes what
      // subscribers see.
      get { return m_name + "TempStorage"; }
    }

    /// <summary>
    /// Gets the Machine this holder is associated with.
    /// </summary>
    /// <value>The machine.</value>
    public PlantStructure.IMachine Machine
    {
      get { return m_robViewReplica.Machine; }
    }

    /// <summary>
    /// Gets the files in the path specified.
    /// </summary>
    /// <param name="directory">The path.</param>
    /// <returns></returns>
    public IList<ITempStorageFile> GetFiles(string directory)
    {
      return GetFiles(directory, null);
    }

    /// <summary>
    /// Gets the files.
    /// </summary>
    /// <param name="directory">The directory.</param>
    /// <param name="searchPattern">The search pattern.</param>
    /// <returns></returns>
    public IList<ITempStorageFile> GetFiles(string directory, string searchPattern)
    {
      return GetFiles(directory, searchPattern, System.IO.SearchOption.TopDirectoryOnly);
    }

    /// <summary>
    /// Gets the files.
    /// </summary>
    /// <param name="directory">The directory.</param>
    /// <param name="searchPattern">The search pattern.</param>
    /// <param name="searchOption">The search option.</param>
    /// <returns></returns>
    public IList<ITempStorageFile> GetFiles(string directory, string searchPattern, System.IO.SearchOption searchOption)
    {
      // The listing can include directories, and they are filtered out below, so this returns only
      // files. An empty or missing folder yields whatever GetDir returns, normally an empty list.
      System.Collections.ObjectModel.Collection<FileSystemInfo> files = m_tempStorage.GetDir(directory, searchPattern, searchOption);

      IList<ITempStorageFile> tmpFiles = new List<ITempStorageFile>();

      foreach (FileSystemInfo fileSystemInfo in files)
      {
        if (!fileSystemInfo.IsDirectory)
        {
          tmpFiles.Add(new DRAVEVIO.Robotics.Paint.RobView.Replica.TempStorage.TempStorageFile(fileSystemInfo, this, m_name));
        }
      }

      return tmpFiles;
    }

    /// <summary>
    /// Get a list of files and directories in a specified directory path.
    /// </summary>
    /// <param name="directory">The directory.</param>
    /// <returns></returns>
    public IList<IFileServiceInfo> Dir(string directory)
    {
      return Dir(directory, null);
    }

    /// <summary>
    /// Get a list of files and directories in a specified directory path.
    /// </summary>
    /// <param name="directory">The directory.</param>
    /// <param name="searchPattern">The search pattern.</param>
    /// <returns></returns>
    public IList<IFileServiceInfo> Dir(string directory, string searchPattern)
    {
      return Dir(directory, searchPattern, System.IO.SearchOption.TopDirectoryOnly);
    }

    /// <summary>
    /// Get a list of files and directories in a specified directory path.
    /// </summary>
    /// <param name="directory">The directory.</param>
    /// <param name="searchPattern">The search pattern.</param>
    /// <param name="searchOption">The search option.</param>
    /// <returns></returns>
    public IList<IFileServiceInfo> Dir(string directory, string searchPattern, System.IO.SearchOption searchOption)
    {
      System.Collections.ObjectModel.Collection<FileSystemInfo> files = m_tempStorage.GetDir(directory, searchPattern, searchOption);

      IList<IFileServiceInfo> tmpFiles = new List<IFileServiceInfo>();

      foreach (FileSystemInfo fileSystemInfo in files)
      {
        // Unlike GetFiles, directories are kept here, so callers must check IsDirectory
        // themselves.
        tmpFiles.Add(new FileServiceInfo(fileSystemInfo, m_name));
      }

      return tmpFiles;
    }

    /// <summary>
    /// Creates a file in the path specified in the temporary storage in the robot system.
    /// </summary>
    /// <remarks>If a file or directory exists with the same path the operation fails.</remarks>
    /// <param name="path">The path.</param>
    /// <returns>The file created</returns>
    public ITempStorageFile CreateFile(string path)
    {
      Dictionary<string, string> diagnosticData = new Dictionary<string, string>();
      diagnosticData.Add("Path", path);

      try
      {
        // The After event is raised in finally, so it fires even when Put or GetFile throws.
        // Subscribers therefore get a Before/After pair on both success and failure.
        RobViewReplicaFactory.OnBeforePut(this, new ReplicaUpdateEventArgs(path, Name, false));
        // A null stream is passed to create an empty file.
        m_tempStorage.Put(path, null);
        // The created file is looked up again by name. This can return null if the listing does
        // not find it, and the method then returns null without raising an error.
        return GetFile(path);
      }
      catch (Exception generalException)
      {
        // Every failure is wrapped in ReplicaException, with the original error kept as the inner
        // exception.
        throw new Exceptions.ReplicaException("Failed to create file", generalException);
      }
      finally
      {
        RobViewReplicaFactory.OnAfterPut(this, new ReplicaUpdateEventArgs(path, Name, false));
      }
    }

    /// <summary>
    /// Creates the directory.
    /// </summary>
    /// <param name="path">The path.</param>
    public void CreateDirectory(string path)
    {
      Dictionary<string, string> diagnosticData = new Dictionary<string, string>();
      diagnosticData.Add("Path", path);

      try
      {
        RobViewReplicaFactory.OnBeforePut(this, new ReplicaUpdateEventArgs(path, Name, false));
        m_tempStorage.CreateDirectory(path);
      }
      catch (Exception generalException)
      {
        throw new Exceptions.ReplicaException("Failed to create directory", generalException);
      }
      finally
      {
        RobViewReplicaFactory.OnAfterPut(this, new ReplicaUpdateEventArgs(path, Name, false));
      }
    }

    /// <summary>
    /// Deletes the directory and its content.
    /// </summary>
    /// <param name="path">The path.</param>
    public void DeleteDirectory(string path)
    {
      Dictionary<string, string> diagnosticData = new Dictionary<string, string>();
      diagnosticData.Add("Path", path);

      try
      {
        RobViewReplicaFactory.OnBeforeDelete(this, new ReplicaUpdateEventArgs(path, Name, false));
        m_tempStorage.DeleteDirectory(path);
      }
      catch (Exception generalException)
      {
        throw new Exceptions.ReplicaException("Failed to delete directory", generalException);
      }
      finally
      {
        RobViewReplicaFactory.OnAfterDelete(this, new ReplicaUpdateEventArgs(path, Name, false));
      }
    }

    /// <summary>
    /// Determines whether the directory name specified exist.
    /// </summary>
    /// <param name="path">The path.</param>
    /// <returns></returns>
    public bool DirectoryExist(string path)
    {
      return m_tempStorage.DirectoryExists(path);
    }

    /// <summary>
    /// Gets the ITemporaryStorage file for the specified path.
    /// </summary>
    /// <param name="path">The path to a file in temporary storage.</param>
    /// <returns>A temporary storage file</returns>
    public ITempStorageFile GetFile(string path)
    {
      // A path is split into folders plus a final name, then rebuilt from "/". For example,
      // "a/b/c.txt" is split into folder "/a/b" and name "c.txt".
      string[] paths = FileSystemPath.SplitPath(path);
      string filename = paths[paths.Length - 1];

      string newPath = @"/";
      //Calculate the path part in the entire path.
      for (int i = 0; i < paths.Length - 1; i++)
      {
        string tempPath = paths[i];
        newPath = newPath + tempPath + "/";
      }

      // This drops the trailing slash ("/a/b/" becomes "/a/b") but keeps a bare "/" for files at
      // the root.
      newPath = (newPath.Length > 2) ? newPath.Substring(0, newPath.Length - 1) : newPath;

      IList<ITempStorageFile> dirList = GetFiles(newPath);

      foreach (ITempStorageFile item in dirList)
      {
        // The name match ignores case, matching how the description keys are normalized.
        if (item.Name.ToLower() == filename.ToLower())
        {
          return item;
        }
      }

      return null;
    }

    /// <summary>
    /// Gets the file.
    /// </summary>
    /// <param name="fileServiceInfo">The file service info.</param>
    /// <returns></returns>
    public ITempStorageFile GetFile(IFileServiceInfo fileServiceInfo)
    {
      if (FileExists(fileServiceInfo.Path))
      {
        // This assumes the argument is a concrete FileServiceInfo. Any other IFileServiceInfo
        // makes the cast yield null, and the dereference then throws.
        return new TempStorageFile((fileServiceInfo as FileServiceInfo).FileSystemInfo, this, m_name);
      }

      return null;
    }

    /// <summary>
    /// Determines whether the specified path exist.
    /// </summary>
    /// <param name="path">The path to a file in temporary storage.</param>
    /// <returns></returns>
    public bool FileExists(string path)
    {
      return m_tempStorage.FileExists(path);
    }

    /// <summary>
    /// Deletes the file specified at path.
    /// </summary>
    /// <param name="path">The path to a file in temporary storage.</param>
    public void DeleteFile(string path)
    {
      Dictionary<string, string> diagnosticData = new Dictionary<string, string>();
      diagnosticData.Add("Path", path);

      try
      {
        RobViewReplicaFactory.OnBeforeDelete(this, new ReplicaUpdateEventArgs(path, Name, false));
        // The description entry for the path is not removed here, so it stays in the XML after the
        // file is deleted.
        m_tempStorage.DeleteFile(path);

        // The change event is raised only after a successful delete, never on failure.
        OnTempStorageChanged(new TempStorageChangedEventArgs(this, ReplicaOperation.DeleteFile, path));
      }
      catch (Exception generalException)
      {
        throw new Exceptions.ReplicaException("Failed to delete file", generalException);
      }
      finally
      {
        RobViewReplicaFactory.OnAfterDelete(this, new ReplicaUpdateEventArgs(path, Name, false));
      }
    }

    /// <summary>
    /// Deletes the specified file system info.
    /// </summary>
    /// <param name="fileSystemInfo">The file system info.</param>
    public void DeleteFile(IFileServiceInfo fileSystemInfo)
    {
      DeleteFile(fileSystemInfo.Path);
    }

    /// <summary>
    /// Deletes the specified file.
    /// </summary>
    /// <param name="file">The file.</param>
    public void DeleteFile(IFile file)
    {
      DeleteFile(file.Path);
    }

    /// <summary>
    /// Saves the specified stream to a path in the temp storage.
    /// </summary>
    /// <param name="path">The path to a file in temporary storage where the stream should be saved.</param>
    /// <param name="stream">The stream.</param>
    public void Save(string path, Stream stream)
    {
      Save(path, stream, "");
    }

    /// <summary>
    /// Saves the specified stream to a path in the temp storage.
    /// </summary>
    /// <param name="path">The path to a file in temporary storage where the stream should be saved.</param>
    /// <param name="stream">The stream.</param>
    /// <param name="description">The description.</param>
    public void Save(string path, Stream stream, string description)
    {
      Save(path, stream, description, false);
    }

    /// <summary>
    /// Saves the specified stream to a path in the temp storage.
    /// </summary>
    /// <param name="path">The path to a file in temporary storage where the stream should be saved.</param>
    /// <param name="stream">The stream.</param>
    /// <param name="description">The description.</param>
    /// <param name="notify">Setting to notify the robot of file changes.</param>
    public void Save(string path, Stream stream, string description, bool notify)
    {
      Dictionary<string, string> diagnosticData = new Dictionary<string, string>();
      diagnosticData.Add("Path", path);

      try
      {
        // stream.Length is read before Put and again in finally, so the stream must support
        // Length. A null stream throws here, and throws again in finally.
        RobViewReplicaFactory.OnBeforePut(this, new ReplicaUpdateEventArgs(stream.Length, path, Name, false));
        m_tempStorage.Put(path, stream);

        // The description is stored only after the content is written. If Put fails, the old
        // description is left as it was.
        SetTempStorageInfo(path, description, notify);

        OnTempStorageChanged(new TempStorageChangedEventArgs(this, ReplicaOperation.PutFile, path));
      }
      catch (Exception generalException)
      {
        throw new Exceptions.ReplicaException("Failed to save file", generalException);
      }
      finally
      {
        RobViewReplicaFactory.OnAfterPut(this, new ReplicaUpdateEventArgs(stream.Length, path, Name, false));
      }
    }

    /// <summary>
    /// Renames the specified file to a new path.
    /// </summary>
    /// <param name="oldPath">The old path.</param>
    /// <param name="newPath">The new path.</param>
    public void Rename(string oldPath, string newPath)
    {
      Dictionary<string, string> diagnosticData = new Dictionary<string, string>();
      diagnosticData.Add("OldPath", oldPath);
      diagnosticData.Add("NewPath", newPath);

      try
      {
        RobViewReplicaFactory.OnBeforeRename(this, new ReplicaUpdateEventArgs(oldPath, Name, false));
        // The description entry is keyed by the old path and is not moved, so after a rename it no
        // longer matches the file.
        m_tempStorage.Rename(oldPath, newPath);
      }
      catch (Exception generalException)
      {
        throw new Exceptions.ReplicaException("Failed to rename file", generalException);
      }
      finally
      {
        // Before gets only the old path, while After gets both the new and old paths.
        RobViewReplicaFactory.OnAfterRename(this, new ReplicaUpdateRenameEventArgs(newPath, Name, oldPath));
      }
    }

    /// <summary>
    /// Renames the specified file to a new path.
    /// </summary>
    /// <param name="file">The file.</param>
    /// <param name="newPath">The new path.</param>
    public void Rename(IFile file, string newPath)
    {
      Rename(file.Path, newPath);
    }

    /// <summary>
    /// Gets a stream for the file specified at path
    /// </summary>
    /// <param name="path">The path to a file in temporary storage.</param>
    /// <returns></returns>
    public Stream Get(string path)
    {
      //Note that it's not possible to get the info of the stream now, so just pass 0 in the OnBeforeGet.
      //Whereever upper levels have subscribed this event must be aware of this fact.
      RobViewReplicaFactory.OnBeforeGet(this, new ReplicaUpdateEventArgs(path, Name, false));

      Stream stream = m_tempStorage.GetFile(path);

      // If GetFile throws, no After event is raised, unlike the put, delete and rename operations.
      RobViewReplicaFactory.OnAfterGet(this, new ReplicaUpdateEventArgs(stream.Length, path, Name, false));

      return stream;
    }

    #endregion

    /// <summary>
    /// Gets the cache id.
    /// </summary>
    /// <value>The cache id.</value>
    public string CacheId
    {
      get { return this.Name; }
    }

    #region tempStorageInfo

    internal void SetTempStorageInfo(TempStorageFile tempStorageFile, string description, bool needNotify)
    {
      SetTempStorageInfo(tempStorageFile.Path, description, needNotify);
    }

    internal void SetTempStorageInfo(string path, string description, bool needNotify)
    {
      // Keys are normalized to a Unix-style path and then upper-cased, so lookups ignore case and
      // slash style. Any code reading m_descriptions must apply the same normalization.
      path = FileSystemPath.ConvertToLowerUnixPath(path).ToUpperInvariant();

      if (m_descriptions.ContainsKey(path))
      {
        // An existing entry is replaced as a whole, so the notify flag is overwritten along with
        // the description.
        m_descriptions[path] = new TempStorageFileInfo(description, needNotify);
      }
      else
      {
        m_descriptions.Add(path, new TempStorageFileInfo(description, needNotify));
      }

      // The whole dictionary is rewritten to disk on every change. A write failure propagates to
      // the caller; inside Save it becomes a ReplicaException after the file has already been
      // written.
      SaveTempStorageInfo();
    }

    internal void SetTempStorageInfo(TempStorageFile tempStorageFile, string description)
    {
      SetTempStorageInfo(tempStorageFile.Path, description);
    }

    internal void SetTempStorageInfo(string path, string description)
    {
      // The two-argument overload always resets notify to false.
      SetTempStorageInfo(path, description, false);
    }

    internal TempStorageFileInfo GetTempStorageInfo(TempStorageFile tempStorageFile)
    {
      string path = FileSystemPath.ConvertToLowerUnixPath(tempStorageFile.Path).ToUpperInvariant();
      if (m_descriptions.ContainsKey(path))
      {
        return m_descriptions[path];
      }
      else
      {
        // A null return means no description has ever been stored for this path.
        return null;
      }
    }

    private void SaveTempStorageInfo()
    {
      GenericXmlSerializer<SerializableDictionary<string, TempStorageFileInfo>> serializer = new GenericXmlSerializer<SerializableDictionary<string, TempStorageFileInfo>>();
      serializer.Save(Path.Combine(m_root, m_name) + ".xml", m_descriptions);
    }

    private void LoadTempStorageInfo()
    {
      try
      {
        string filePath = Path.Combine(m_root, m_name) + ".xml";
        if (System.IO.File.Exists(filePath))
        {
          GenericXmlSerializer<SerializableDictionary<string, TempStorageFileInfo>> serializer = new GenericXmlSerializer<SerializableDictionary<string, TempStorageFileInfo>>();
          m_descriptions = serializer.Load(filePath);

        }
        else
        {
          m_descriptions = new SerializableDictionary<string, TempStorageFileInfo>();
        }
      }
      catch (Exception e)
      {
        // A corrupt or unreadable XML file is logged and then discarded, so the first later save
        // overwrites it with only new entries.
        Internal.LogException(e);
        m_descriptions = new SerializableDictionary<string, TempStorageFileInfo>();
      }

    }
    #endregion

    private void OnTempStorageChanged(TempStorageChangedEventArgs e)
    {
      if (TempStorageChanged != null)
      {
        TempStorageChanged(this, e);
      }
    }

    
  }
}
