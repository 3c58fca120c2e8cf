using System;
using System.Collections.Generic;
using System.Security.Permissions;
using ControllerAPI = DRAVEVIO.Robotics.Controllers;
using ControllerAPIInternal = DRAVEVIO.Robotics.Controllers.Internal;
using System.IO;
using Resources = DRAVEVIO.Robotics.Controllers.Properties.Resources;

namespace DRAVEVIO.Robotics.Controllers.FileSystemDomain
{
  /// <summary>
  /// Represents the controller filesystem.
  /// </summary>
  public sealed class FileSystem : SDKControllerBoundBase, IFileSystem
  {
    private ControllerAPIInternal.FileSystemInternal _filesystem;
    private string _remote;
    /// <summary>
    /// Captured once, when the object is created. Later changes to the process working directory
    /// are not followed.
    /// </summary>
    private string _local = Directory.GetCurrentDirectory();
    /// <summary>
    /// A path starting with this prefix is already in controller form and skips joining with
    /// RemoteDirectory, in the methods that check for it.
    /// </summary>
    public const string Prefix = "ctrl:";

    internal FileSystem(Controller controller)
      : base(controller)
    {
      // The controller context must be current while reading the internal filesystem and the home
      // directory.
      using (CurrentContext)
      {
        _filesystem = InternalController.FileSystem;
        // The remote working directory starts at the controller's home directory.
        _remote = InternalController.Environment.Home;
      }
    }

    #region IFileSystem Members

    /// <summary>
    /// Specifies the working directory for the controller filesystem.
    /// </summary>
    public string RemoteDirectory
    {
      get
      {
        return _remote;
      }
      set
      {
        // No validation is done here. Setting null makes later path building throw
        // InvalidOperationException.
        _remote = value;
      }
    }

    /// <summary>
    /// Specifies the working directory for the local computer.
    /// </summary>
    public string LocalDirectory
    {
      get
      {
        return _local;
      }
      set
      {
        // No validation is done here. Setting null makes local path building throw
        // InvalidOperationException.
        _local = value;
      }
    }

    /// <summary>
    /// Begins asynchronous copy of a remote controller directory to another location
    /// in the remote controller filesystem.
    /// </summary>
    /// <param name="source">The source path.</param>
    /// <param name="destination">The destination path.</param>
    /// <param name="callback">A delegate for a method to call when the copy has been
    /// Completed.</param>
    /// <param name="state">An object which can be used to distinguish this test from
    /// any other asynchronous.</param>
    /// <returns>An IAsyncResult object that reflects the status of the asynchronous
    /// copy.</returns>
    public IAsyncResult BeginCopyDirectory(string source,
                                           string destination,
                                           AsyncCallback callback,
                                           object state)
    {
      return BeginCopyDirectory(source, destination, false, callback, state);
    }

    /// <summary>
    /// Begins asynchronous copy of a remote controller directory to another location
    /// in the remote controller filesystem.
    /// </summary>
    /// <param name="source">The source path.</param>
    /// <param name="destination">The destination path.</param>
    /// <param name="overwrite">If source already exists in destination, and the value of overwrite is
    /// true, the directory will be overwritten
    /// otherwise an exception will be thrown.</param>
    /// <param name="callback">A delegate for a method to call when the copy has been
    /// Completed.</param>
    /// <param name="state">An object which can be used to distinguish this test from
    /// any other asynchronous.</param>
    /// <returns>An IAsyncResult object that reflects the status of the asynchronous
    /// copy.</returns>
    public IAsyncResult BeginCopyDirectory(string source,
                                           string destination,
                                           bool overwrite,
                                           AsyncCallback callback,
                                           object state)
    {
      Argument.CheckString(source, "source");
      Argument.CheckString(destination, "destination");

      // An unprefixed path is resolved relative to RemoteDirectory, and a prefixed one is passed
      // through unchanged.
      if (!source.StartsWith(Prefix))
      {
        source = this.GetRemotePath(source);
      }

      if (!destination.StartsWith(Prefix))
      {
        destination = this.GetRemotePath(destination);
      }


      using (CurrentContext)
      {
        return _filesystem.BeginCopyDirectory(source, destination, overwrite, callback, state);
      }
    }

    /// <summary>
    /// Begins an asynchronous copy of a remote controller file to another location
    /// in the remote controller filesystem.
    /// </summary>
    /// <param name="source">The source file path</param>
    /// <param name="destination">The destination path.</param>
    /// <param name="callback">A delegate for a method to call when the copy has been Completed.</param>
    /// <param name="state">An object which can be used to distinguish this test from any other asynchronous.</param>
    /// <returns>An IAsyncResult object that reflects the status of the asynchronous
    /// copy.</returns>
    public IAsyncResult BeginCopyFile(string source,
                                      string destination,
                                      AsyncCallback callback,
                                      object state)
    {
      return BeginCopyFile(source, destination, false, callback, state);
    }

    /// <summary>
    /// Begins an asynchronous copy of a remote controller file to another location
    /// in the remote controller filesystem.
    /// </summary>
    /// <param name="source">The source file path</param>
    /// <param name="destination">The destination path.</param>
    /// <param name="overwrite">If source already exists in destination, and the value of overwrite is
    /// true, the file will be overwritten
    /// otherwise an exception will be thrown.</param>
    /// <param name="callback">A delegate for a method to call when the copy has been Completed.</param>
    /// <param name="state">An object which can be used to distinguish this test from any other asynchronous.</param>
    /// <returns>An IAsyncResult object that reflects the status of the asynchronous
    /// copy.</returns>
    public IAsyncResult BeginCopyFile(string source,
                                      string destination,
                                      bool overwrite,
                                      AsyncCallback callback,
                                      object state)
    {
      Argument.CheckString(source, "source");
      Argument.CheckString(destination, "destination");

      if (!source.StartsWith(Prefix))
      {
        source = this.GetRemotePath(source);
      }

      if (!destination.StartsWith(Prefix))
      {
        destination = this.GetRemotePath(destination);
      }

      using (CurrentContext)
      {
        return _filesystem.BeginCopyFile(source, destination, overwrite, callback, state);
      }
    }

    /// <summary>
    /// Begins an asynchronous operation that creates a directory in the remote
    /// controller filesystem.
    /// </summary>
    /// <param name="name">Name or path to the directory.</param>
    /// <param name="callback">The delegate  for a method to call when the operation
    /// has been completed.</param>
    /// <param name="state">State object.</param>
    /// <returns>IAsyncResult object that reflects the status of the asynchronous
    /// operation.</returns>
    public IAsyncResult BeginCreateDirectory(string name,
                                             AsyncCallback callback,
                                             object state)
    {
      // Unlike the copy methods, the name is always joined with RemoteDirectory, even when it
      // already starts with the prefix.
      Argument.CheckString(name, "name", "BadDirectoryName");

      string path = this.GetRemotePath(name);

      using (CurrentContext)
      {
        return _filesystem.BeginCreateDirectory(path, callback, state);
      }
    }

    /// <summary>
    /// Begins an asynchronous operation that checks in a directory exists in the remote
    /// controller filesystem.
    /// </summary>
    /// <param name="path">Name or path to the directory.</param>
    /// <param name="callback">The delegate  for a method to call when the operation
    /// has been completed.</param>
    /// <param name="state">State object.</param>
    /// <returns>IAsyncResult object that reflects the status of the asynchronous
    /// operation.</returns>
    public IAsyncResult BeginDirectoryExists(string path,
                                             AsyncCallback callback,
                                             object state)
    {
      Argument.CheckString(path, "path");

      // This uses Contains rather than StartsWith, so a path holding the prefix anywhere is not
      // joined with RemoteDirectory.
      if (!path.Contains(Prefix))
      {
        path = this.GetRemotePath(path);
      }

      using (CurrentContext)
      {
        return _filesystem.BeginDirectoryExists(path, callback, state);
      }
    }


    /// <summary>
    /// Retrieves the name and type of file and directory information within the 
    /// specified remote controller directory that matches a specified search pattern.
    /// </summary>
    /// <param name="filter">Search string to match against the names of files
    /// and subdirectories in remote controller filesystem. This parameter can contain a combination
    /// of valid literal and wildcard (* and ?) characters, but wildcards may only be
    /// used within the last element of the path.</param>
    /// <param name="callback">A delegate for a method to call when the action has been Completed.</param>
    /// <param name="state">An object which can be used to distinguish this test from any other asynchronous.</param>
    /// <returns>IAsyncResult object that reflects the status of the asynchronous
    /// operation.</returns>
    public IAsyncResult BeginListDirectory(string filter,
                                           AsyncCallback callback,
                                           object state)
    {
      Argument.CheckString(filter, "filter");

      // The filter is always joined with RemoteDirectory, so the wildcards stay in the last path
      // element.
      filter = this.GetRemotePath(filter);

      using (CurrentContext)
      {
        return _filesystem.BeginListDirectory(filter, callback, state);
      }
    }

    /// <summary>
    /// Begins an asynchronous operation that checks in a file exists in the remote
    /// controller filesystem.
    /// </summary>
    /// <param name="path">Name or path to the file.</param>
    /// <param name="callback">The delegate  for a method to call when the operation
    /// has been completed.</param>
    /// <param name="state">State object.</param>
    /// <returns>IAsyncResult object that reflects the status of the asynchronous
    /// operation.</returns>
    public IAsyncResult BeginFileExists(string path,
                                        AsyncCallback callback,
                                        object state)
    {
      Argument.CheckString(path, "path");

      if (!path.StartsWith(Prefix))
      {
        path = this.GetRemotePath(path);
      }

      using (CurrentContext)
      {
        return _filesystem.BeginFileExists(path, callback, state);
      }
    }

    /// <summary>
    /// Begins an asynchronous copy of a remote controller directory to the
    /// local filesystem.
    /// </summary>
    /// <param name="remoteDirectory">The remote directory name.</param>
    /// <param name="localDirectory">The local directory name.</param>
    /// <param name="overwrite">If localPath already exists and the value of overwrite is
    /// true, the directory will be overwritten
    /// otherwise an exception will be thrown.</param>
    /// <param name="callback">A delegate for a method to call when the copy has been Completed.</param>
    /// <param name="state">An object which can be used to distinguish this test from any other asynchronous.</param>
    /// <returns>An IAsyncResult object that reflects the status of the asynchronous
    /// copy.</returns>
    public IAsyncResult BeginGetDirectory(string remoteDirectory,
                                          string localDirectory,
                                          bool overwrite,
                                          AsyncCallback callback,
                                          object state)
    {
      Argument.CheckString(remoteDirectory, "remoteDirectory");
      Argument.CheckString(localDirectory, "localDirectory");

      // Both sides are always resolved against their working directories. An absolute local path
      // makes Path.Combine return it unchanged.
      string remotePath = GetRemotePath(remoteDirectory);
      string localPath = GetLocalPath(localDirectory);

      using (CurrentContext)
      {
        return _filesystem.BeginDownloadDirectory(remotePath, localPath, overwrite, callback, state);
      }
    }

    /// <summary>
    /// Begins an asynchronous copy of a remote controller file to the
    /// local filesystem.
    /// </summary>
    /// <param name="remoteFile">The remote directory name.</param>
    /// <param name="localFile">The local directory name.</param>
    /// <param name="overwrite">If localName already exists and the value of overwrite is
    /// true, the file will be overwritten otherwise an exception will be thrown.</param>
    /// <param name="callback">A delegate for a method to call when the copy has been Completed.</param>
    /// <param name="state">An object which can be used to distinguish this test from any other asynchronous.</param>
    /// <returns>An IAsyncResult object that reflects the status of the asynchronous
    /// copy.</returns>
    public IAsyncResult BeginGetFile(string remoteFile,
                                     string localFile,
                                     bool overwrite,
                                     AsyncCallback callback,
                                     object state)
    {
      Argument.CheckString(remoteFile, "remoteFile");
      Argument.CheckString(localFile, "localFile");

      string remotePath = GetRemotePath(remoteFile);
      string localPath = GetLocalPath(localFile);

      using (CurrentContext)
      {
        return _filesystem.BeginDownloadFile(remotePath, localPath, overwrite, callback, state);
      }
    }

    /// <summary>
    /// Begins an asynchronous copy of a local directory to the
    /// remote controller filesystem.
    /// </summary>
    /// <param name="localDirectory">The local directory name.</param>
    /// <param name="remoteDirectory">The remote directory name.</param>
    /// <param name="overwrite">If source already exists in destination, and the value of overwrite is
    /// true, the directory will be overwritten
    /// otherwise an exception will be thrown.</param>
    /// <param name="callback">A delegate for a method to call when the copy has been Completed.</param>
    /// <param name="state">An object which can be used to distinguish this test from any other asynchronous.</param>
    /// <returns>An IAsyncResult object that reflects the status of the asynchronous
    /// copy.</returns>
    public IAsyncResult BeginPutDirectory(string localDirectory,
                                          string remoteDirectory,
                                          bool overwrite,
                                          AsyncCallback callback,
                                          object state)
    {
      Argument.CheckString(localDirectory, "localDirectory");
      Argument.CheckString(remoteDirectory, "remoteDirectory");

      string remotePath = GetRemotePath(remoteDirectory);
      string localPath = GetLocalPath(localDirectory);

      using (CurrentContext)
      {
        return _filesystem.BeginUploadDirectory(localPath, remotePath, overwrite, callback, state);
      }
    }

    /// <summary>
    /// Begins an asynchronous copy of a local file to the
    /// remote controller filesystem.
    /// </summary>
    /// <param name="localFile">The local directory name.</param>
    /// <param name="remoteFile">The remote directory name.</param>
    /// <param name="overwrite">If localName already exists and the value of overwrite is
    /// true, the file will be overwritten otherwise an exception will be thrown.</param>
    /// <param name="callback">A delegate for a method to call when the copy has been Completed.</param>
    /// <param name="state">An object which can be used to distinguish this test from any other asynchronous.</param>
    /// <returns>An IAsyncResult object that reflects the status of the asynchronous
    /// copy.</returns>
    public IAsyncResult BeginPutFile(string localFile,
                                     string remoteFile,
                                     bool overwrite,
                                     AsyncCallback callback,
                                     object state)
    {
      Argument.CheckString(localFile, "localFile");
      Argument.CheckString(remoteFile, "remoteFile");

      string localPath = GetLocalPath(localFile);
      string remotePath = GetRemotePath(remoteFile);

      using (CurrentContext)
      {
        return _filesystem.BeginUploadFile(localPath, remotePath, overwrite, callback, state);
      }
    }

    /// <summary>
    /// Marks a directory in the remote controller filesystem for deletion.
    /// </summary>
    /// <param name="path">The directory path.</param>
    /// <param name="recursive"><code>true</code> to remove an nonempty directory and any
    /// subdirectories in it; otherwise, <code>false</code>.</param>
    /// <param name="callback">A delegate for a method to call when the remove has been
    /// Completed.</param>
    /// <param name="state">An object which can be used to distinguish this test from
    /// any other asynchronous.</param>
    /// <returns>An IAsyncResult object that reflects the status of the asynchronous
    /// copy.</returns>
    public IAsyncResult BeginRemoveDirectory(string path,
                                             bool recursive,
                                             AsyncCallback callback,
                                             object state)
    {
      Argument.CheckString(path, "path");

      // Always joined with RemoteDirectory, even when it already starts with the prefix.
      path = this.GetRemotePath(path);

      using (CurrentContext)
      {
        return _filesystem.BeginRemoveDirectory(path, recursive, callback, state);
      }
    }

    /// <summary>
    /// Marks a file in the remote controller filesystem for deletion.
    /// </summary>
    /// <param name="path">The file path.</param>
    /// <param name="callback">A delegate for a method to call when the remove has been
    /// Completed.</param>
    /// <param name="state">An object which can be used to distinguish this test from
    /// any other asynchronous.</param>
    /// <returns>An IAsyncResult object that reflects the status of the asynchronous
    /// copy.</returns>
    public IAsyncResult BeginRemoveFile(string path,
                                        AsyncCallback callback,
                                        object state)
    {
      Argument.CheckString(path, "path");

      path = this.GetRemotePath(path);

      using (CurrentContext)
      {
        return _filesystem.BeginRemoveFile(path, callback, state);
      }
    }

    /// <summary>
    /// Renames a file or directory.
    /// </summary>
    /// <param name="path">The path to the file or directory to rename.</param>
    /// <param name="name">The new name of the file or directory.</param>
    /// <param name="callback">A delegate for a method to call when the action has been Completed.</param>
    /// <param name="state">An object which can be used to distinguish this test from any other asynchronous.</param>
    /// <returns>An IAsyncResult object that reflects the status of the asynchronous
    /// copy.</returns>
    public IAsyncResult BeginRename(string path, string name, AsyncCallback callback, object state)
    {
      Argument.CheckString(path, "path");
      Argument.CheckString(name, "name");

      // Only the source path is resolved. The new name is passed as given.
      path = this.GetRemotePath(path);

      using (CurrentContext)
      {
        return _filesystem.BeginRename(path, name, callback, state);
      }
    }

    /// <summary>
    /// Copies a remote controller directory to another location 
    /// in the remote controller filesystem. The copy will fail, 
    /// if the source directory is not present. An 
    /// ArgumentException is thrown. If the destination directory
    /// is present, an IOException is thrown.
    /// </summary>
    /// <param name="source">The source path.</param>
    /// <param name="destination">The destination path.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemException">The source
    /// directory isn't present.</exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadAlreadyLoadedException"> 
    /// <para>An application module has the same name as the source module, but is already loaded.</para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>An application module has the 
    /// same name as the source module, but is already loaded.</para><para>-Or- There is not enough space 
    /// available on the storage device.</para></exception>    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RegainException"> 
    /// <para>Failure regaining mastership. Check operation mode and that enabling device is active. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>There is not enough space 
    /// available on the storage device. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadPermissionDeniedException"> 
    /// <para>The copy was not completed successfully.  The file may be write-protected. </para></exception>
    public void CopyDirectory(string source, string destination)
    {
      CopyDirectory(source, destination, false);
    }

    /// <summary>
    /// Copies a remote controller directory to another location 
    /// in the remote controller filesystem. The copy will fail, 
    /// if the source directory is not present. An 
    /// ArgumentException is thrown. If the destination directory
    /// is present, and overwrite is true, the previous content of
    /// the destination directory will be overwritten otherwise
    /// an IOException is thrown.
    /// </summary>
    /// <param name="source">The source path.</param>
    /// <param name="destination">The destination path.</param>
    /// <param name="overwrite">If source already exists in destination, and the value of overwrite is
    /// true, the directory will be overwritten
    /// otherwise an exception will be thrown.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemException">The source
    /// directory isn't present.</exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadAlreadyLoadedException"> 
    /// <para>An application module has the same name as the source module, but is already loaded.</para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>An application module has the 
    /// same name as the source module, but is already loaded.</para><para>-Or- There is not enough space 
    /// available on the storage device.</para></exception>    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RegainException"> 
    /// <para>Failure regaining mastership. Check operation mode and that enabling device is active. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>There is not enough space 
    /// available on the storage device. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadPermissionDeniedException"> 
    /// <para>The copy was not completed successfully.  The file may be write-protected. </para></exception>
    public void CopyDirectory(string source, string destination, bool overwrite)
    {
      // This is the synchronous form. It blocks until the handle signals, and then End raises any
      // error from the copy.
      IAsyncResult result = BeginCopyDirectory(source, destination, overwrite, null, null);
      result.AsyncWaitHandle.WaitOne();
      EndCopyDirectory(result);
    }

    /// <summary>
    /// Copies a remote controller file to another location 
    /// in the remote controller filesystem. The copy will fail, 
    /// if the source file is not present. An 
    /// ArgumentException is thrown. If the destination file
    /// is present, an IOException is thrown. This method cannot copy 
    /// non-empty write protected files.
    /// </summary>
    /// <param name="source">The source path.</param>
    /// <param name="destination">The destination path.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemException">The source
    /// file isn't present.</exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadAlreadyLoadedException"> 
    /// <para>An application module has the same name as the source module, but is already loaded.</para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>An application module has the 
    /// same name as the source module, but is already loaded.</para><para>-Or- There is not enough space 
    /// available on the storage device.</para></exception>    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RegainException"> 
    /// <para>Failure regaining mastership. Check operation mode and that enabling device is active. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>There is not enough space 
    /// available on the storage device. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadPermissionDeniedException"> 
    /// <para>The copy was not completed successfully.  The file may be write-protected. </para></exception>
    public void CopyFile(string source, string destination)
    {
      CopyFile(source, destination, false);
    }

    /// <summary>
    /// Copies a remote controller file to another location 
    /// in the remote controller filesystem. The copy will fail, 
    /// if the source file is not present. An 
    /// ArgumentException is thrown. If the destination file
    /// is present, and overwrite is true, the previous content of
    /// the file will be overwritten otherwise
    /// an IOException is thrown. This method will overwrite non-empty
    /// write protected files.
    /// </summary>
    /// <param name="source">The source path.</param>
    /// <param name="destination">The destination path.</param>
    /// <param name="overwrite">If source already exists in destination, and the value of overwrite is
    /// true, the file will be overwritten otherwise an 
    /// exception will be thrown.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemException">The source
    /// file isn't present.</exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadAlreadyLoadedException"> 
    /// <para>An application module has the same name as the source module, but is already loaded.</para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>An application module has the 
    /// same name as the source module, but is already loaded.</para><para>-Or- There is not enough space 
    /// available on the storage device.</para></exception>    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RegainException"> 
    /// <para>Failure regaining mastership. Check operation mode and that enabling device is active. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>There is not enough space 
    /// available on the storage device. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadPermissionDeniedException"> 
    /// <para>The copy was not completed successfully.  The file may be write-protected. </para></exception>
    public void CopyFile(string source, string destination, bool overwrite)
    {
      IAsyncResult result = BeginCopyFile(source, destination, overwrite, null, null);
      result.AsyncWaitHandle.WaitOne();
      EndCopyFile(result);
    }

    /// <summary>
    /// Creates all directories and subdirectories in the specified path in remote  
    /// controller filesystem.
    /// </summary>
    /// <param name="name">Name or path to the directory.</param>
    /// <returns>A ControllerDirectoryInfo object.</returns>
    public ControllerDirectoryInfo CreateDirectory(string name)
    {
      IAsyncResult result = BeginCreateDirectory(name, null, null);
      result.AsyncWaitHandle.WaitOne();
      return EndCreateDirectory(result);
    }

    /// <summary>
    /// Determines whether the remote controller directory exists.
    /// </summary>
    /// <param name="path">The path to test.</param>
    /// <returns><code>true</code> if path exists and is a directory; <code>false</code> if 
    /// the directory does not exist.</returns>
    public bool DirectoryExists(string path)
    {
      IAsyncResult result = BeginDirectoryExists(path, null, null);
      result.AsyncWaitHandle.WaitOne();
      return EndDirectoryExists(result);
    }

    /// <summary>
    /// Processes a pending asynchronous copy of a remote controller directory and blocks 
    /// until the copy has been Completed.
    /// </summary>
    /// <param name="result">An IAsyncResult object that reflects the status of the asynchronous
    /// copy.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemException">The source
    /// directory isn't present.</exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadAlreadyLoadedException"> 
    /// <para>An application module has the same name as the source module, but is already loaded.</para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>An application module has the 
    /// same name as the source module, but is already loaded.</para><para>-Or- There is not enough space 
    /// available on the storage device.</para></exception>    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RegainException"> 
    /// <para>Failure regaining mastership. Check operation mode and that enabling device is active. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>There is not enough space 
    /// available on the storage device. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadPermissionDeniedException"> 
    /// <para>The copy was not completed successfully.  The file may be write-protected. </para></exception>
    public void EndCopyDirectory(IAsyncResult result)
    {
      // Every End method checks for null before entering the controller context.
      if (result == null)
      {
        throw new ArgumentNullException();
      }

      using (CurrentContext)
      {
        _filesystem.EndCopyDirectory(result);
      }
    }

    /// <summary>
    /// Processes a pending asynchronous copy of a remote controller file filesystem and blocks 
    /// until the copy has been Completed.
    /// </summary>
    /// <param name="result">An IAsyncResult object that reflects the status of the asynchronous
    /// copy.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemException">The source
    /// file isn't present.</exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadAlreadyLoadedException"> 
    /// <para>An application module has the same name as the source module, but is already loaded.</para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>An application module has the 
    /// same name as the source module, but is already loaded.</para><para>-Or- There is not enough space 
    /// available on the storage device.</para></exception>    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RegainException"> 
    /// <para>Failure regaining mastership. Check operation mode and that enabling device is active. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>There is not enough space 
    /// available on the storage device. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadPermissionDeniedException"> 
    /// <para>The copy was not completed successfully.  The file may be write-protected. </para></exception>
    public void EndCopyFile(IAsyncResult result)
    {
      if (result == null)
      {
        throw new ArgumentNullException();
      }

      using (CurrentContext)
      {
        _filesystem.EndCopyFile(result);
      }
    }

    /// <summary>
    /// Processes a pending asynchronous operation in the remote controller filesystem and blocks 
    /// until the operation has been Completed.
    /// </summary>
    /// <param name="result">The IAsynchResult object associated with this call.</param>
    /// <returns>A ControllerDirectoryInfo object.</returns>
    public ControllerDirectoryInfo EndCreateDirectory(IAsyncResult result)
    {
      if (result == null)
      {
        throw new ArgumentNullException();
      }

      using (CurrentContext)
      {
        ControllerAPIInternal.ControllerFileEntry fi = _filesystem.EndCreateDirectory(result);
        // The factory returns a general info object, and the cast assumes that a directory entry
        // comes back.
        return (ControllerDirectoryInfo)FileSystemFactory.CreateInfo(this, fi);
      }
    }

    /// <summary>
    /// Processes a pending asynchronous operation to check innfo about a directory in the 
    /// remote controller filesystem and blocks until the operation has been Completed.
    /// </summary>
    /// <param name="ar">The IAsynchResult object associated with this call.</param>
    /// <returns>Result of the check.</returns>
    public bool EndDirectoryExists(IAsyncResult ar)
    {
      if (ar == null)
      {
        throw new ArgumentNullException();
      }

      using (CurrentContext)
      {
        return _filesystem.EndDirectoryExists(ar);
      }
    }


    /// <summary>
    /// Processes a pending asynchronous operation to check whether a file exists in the
    /// remote controller filesystem and blocks until the operation has been Completed.
    /// </summary>
    /// <param name="ar">The IAsynchResult object associated with this call.</param>
    /// <returns>Result of the check.</returns>
    public bool EndFileExists(IAsyncResult ar)
    {
      if (ar == null)
      {
        throw new ArgumentNullException();
      }

      using (CurrentContext)
      {
        return _filesystem.EndFileExists(ar);
      }
    }

    /// <summary>
    /// Processes a pending asynchronous copy of a remote controller file and blocks 
    /// until the copy has been Completed.
    /// </summary>
    /// <param name="ar">An IAsyncResult object that reflects the status of the asynchronous
    /// copy.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemException">The source
    /// file isn't present.</exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadAlreadyLoadedException"> 
    /// <para>An application module has the same name as the source module, but is already loaded.</para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>An application module has the 
    /// same name as the source module, but is already loaded.</para><para>-Or- There is not enough space 
    /// available on the storage device.</para></exception>    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RegainException"> 
    /// <para>Failure regaining mastership. Check operation mode and that enabling device is active. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>There is not enough space 
    /// available on the storage device. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadPermissionDeniedException"> 
    /// <para>The copy was not completed successfully.  The file may be write-protected. </para></exception>
    public string EndGetFile(System.IAsyncResult ar)
    {
      if (ar == null)
      {
        throw new ArgumentNullException();
      }

      using (CurrentContext)
      {
        return _filesystem.EndDownloadFile(ar);
      }
    }

    /// <summary>
    /// Processes a pending asynchronous copy of a remote controller directory and blocks 
    /// until the copy has been Completed.
    /// </summary>
    /// <param name="ar">An IAsyncResult object that reflects the status of the asynchronous
    /// copy.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemException">The source
    /// directory isn't present.</exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadAlreadyLoadedException"> 
    /// <para>An application module has the same name as the source module, but is already loaded.</para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>An application module has the 
    /// same name as the source module, but is already loaded.</para><para>-Or- There is not enough space 
    /// available on the storage device.</para></exception>    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RegainException"> 
    /// <para>Failure regaining mastership. Check operation mode and that enabling device is active. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>There is not enough space 
    /// available on the storage device. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadPermissionDeniedException"> 
    /// <para>The copy was not completed successfully.  The file may be write-protected. </para></exception>
    public string EndGetDirectory(System.IAsyncResult ar)
    {
      if (ar == null)
      {
        throw new ArgumentNullException();
      }

      using (CurrentContext)
      {
        return _filesystem.EndDownloadDirectory(ar);
      }
    }

    /// <summary>
    /// Processes a pending asynchronous operation in the remote controller filesystem and blocks 
    /// until the operation has been Completed.
    /// </summary>
    /// <param name="ar">The IAsynchResult object associated with this call.</param>
    /// <returns>A collection of FileSystemInfo objects.</returns>
    public ControllerFileSystemInfo[] EndListDirectory(IAsyncResult ar)
    {
      if (ar == null)
      {
        throw new ArgumentNullException();
      }

      using (CurrentContext)
      {
        List<ControllerAPIInternal.ControllerFileEntry> entries =
          _filesystem.EndListDirectory(ar);

        return FileSystemFactory.CreateInfo(this, entries);
      }
    }

    /// <summary>
    /// Processes a pending asynchronous copy of a local directory to the remote controller 
    /// filesystem and blocks until the copy has been Completed.
    /// </summary>
    /// <param name="ar">An IAsyncResult object that reflects the status of the asynchronous
    /// copy.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemException">The source
    /// directory isn't present.</exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadAlreadyLoadedException"> 
    /// <para>An application module has the same name as the source module, but is already loaded.</para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>An application module has the 
    /// same name as the source module, but is already loaded.</para><para>-Or- There is not enough space 
    /// available on the storage device.</para></exception>    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RegainException"> 
    /// <para>Failure regaining mastership. Check operation mode and that enabling device is active. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>There is not enough space 
    /// available on the storage device. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadPermissionDeniedException"> 
    /// <para>The copy was not completed successfully.  The file may be write-protected. </para></exception>
    public string EndPutDirectory(System.IAsyncResult ar)
    {
      if (ar == null)
      {
        throw new ArgumentNullException();
      }

      using (CurrentContext)
      {
        return _filesystem.EndUploadDirectory(ar);
      }
    }


    /// <summary>
    /// Processes a pending asynchronous copy of a local file to the remote controller 
    /// filesystem and blocks until the copy has been Completed.
    /// </summary>
    /// <param name="ar">An IAsyncResult object that reflects the status of the asynchronous
    /// copy.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemException">The source
    /// file isn't present.</exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadAlreadyLoadedException"> 
    /// <para>An application module has the same name as the source module, but is already loaded.</para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>An application module has the 
    /// same name as the source module, but is already loaded.</para><para>-Or- There is not enough space 
    /// available on the storage device.</para></exception>    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RegainException"> 
    /// <para>Failure regaining mastership. Check operation mode and that enabling device is active. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>There is not enough space 
    /// available on the storage device. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadPermissionDeniedException"> 
    /// <para>The copy was not completed successfully.  The file may be write-protected. </para></exception>
    public string EndPutFile(System.IAsyncResult ar)
    {
      if (ar == null)
      {
        throw new ArgumentNullException();
      }

      using (CurrentContext)
      {
        return _filesystem.EndUploadFile(ar);
      }
    }

    /// <summary>
    /// Processes a pending asynchronous operation to remove a directory in the 
    /// remote controller filesystem and blocks until the operation has been Completed.
    /// </summary>
    /// <param name="ar">The IAsynchResult object associated with this call.</param>
    public void EndRemoveDirectory(IAsyncResult ar)
    {
      if (ar == null)
      {
        throw new ArgumentNullException();
      }

      using (CurrentContext)
      {
        _filesystem.EndRemoveDirectory(ar);
      }
    }

    /// <summary>
    /// Processes a pending asynchronous operation to remove a file in the 
    /// remote controller filesystem and blocks until the operation has been Completed.
    /// </summary>
    /// <param name="ar">The IAsyncResult object associated with this call.</param>
    public void EndRemoveFile(IAsyncResult ar)
    {
      if (ar == null)
      {
        throw new ArgumentNullException();
      }

      using (CurrentContext)
      {
        _filesystem.EndRemoveFile(ar);
      }
    }

    /// <summary>
    /// Processes a pending asynchronous operation to rename a file in the 
    /// remote controller filesystem and blocks until the operation has been Completed.
    /// </summary>
    /// <param name="ar">The IAsyncResult object associated with this call.</param>
    /// <returns>The new name.</returns>
    public string EndRename(IAsyncResult ar)
    {
      if (ar == null)
      {
        throw new ArgumentNullException();
      }

      using (CurrentContext)
      {
        return _filesystem.EndRename(ar);
      }
    }

    /// <summary>
    /// Determines whether the remote controller file exists.
    /// </summary>
    /// <param name="name">The path to test.</param>
    /// <returns><code>true</code> if path exists and is a file; <code>false</code> if 
    /// the file does not exist.</returns>
    public bool FileExists(string name)
    {
      IAsyncResult result = BeginFileExists(name, null, null);
      result.AsyncWaitHandle.WaitOne();
      return EndFileExists(result);
    }

    /// <summary>
    /// Copies a remote controller directory to the local filesystem.
    /// </summary>
    /// <param name="remoteDirectory">The remote directory name.</param>
    /// <param name="localDirectory">The local directory name.</param>
    /// <param name="overwrite">If localName already exists and the value of overwrite is
    /// true, the directory will be overwritten otherwise an exception will be thrown.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemException">
    /// The source directory isn't present.</exception>
    /// <exception cref="System.UnauthorizedAccessException">
    /// Couldn't overwrite the destination directory.</exception>
    /// <exception cref="System.UnauthorizedAccessException">
    /// The user doesn't have access to write in the destination directory.</exception>    
    public void GetDirectory(string remoteDirectory, string localDirectory, bool overwrite)
    {
      IAsyncResult result = BeginGetDirectory(remoteDirectory, localDirectory, overwrite, null, null);
      result.AsyncWaitHandle.WaitOne();
      EndGetDirectory(result);
    }

    /// <summary>
    ///  Copies a remote controller directory to the local filesystem.
    /// </summary>
    /// <param name="remoteDirectory">The remote directory name.</param>
    /// <param name="localDirectory">The local directory name.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemException">The source
    /// directory isn't present.</exception>
    /// <exception cref="System.UnauthorizedAccessException">
    /// Couldn't overwrite the destination directory.</exception>
    /// <exception cref="System.UnauthorizedAccessException">
    /// The user doesn't have access to write in the destination directory.</exception>    
    public void GetDirectory(string remoteDirectory, string localDirectory)
    {
      GetDirectory(remoteDirectory, localDirectory, false);
    }

    /// <summary>
    /// Copies a remote controller directory to the local file system at the location specified
    /// in LocalDirectory.
    /// </summary>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemException">
    /// The source directory isn't present.</exception>
    /// <exception cref="System.UnauthorizedAccessException">
    /// Couldn't overwrite the destination directory.</exception>
    /// <exception cref="System.UnauthorizedAccessException">
    /// The user doesn't have access to write in the destination directory.</exception>        
    public void GetDirectory(string remoteDirectory, bool overwrite)
    {
      // With no local name given, the last name in the remote path is used under LocalDirectory.
      string localDirectory = FileSystemPath.GetNameFromPath(remoteDirectory);

      GetDirectory(remoteDirectory, localDirectory, overwrite);
    }


    /// <summary>
    /// Copies a remote controller directory to the local file system at the location specified
    /// in LocalDirectory.
    /// </summary>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemException">
    /// The source directory isn't present.</exception>
    /// <exception cref="System.UnauthorizedAccessException">
    /// Couldn't overwrite the destination directory.</exception>
    /// <exception cref="System.UnauthorizedAccessException">
    /// The user doesn't have access to write in the destination directory.</exception>  
    public void GetDirectory(string remoteDirectory)
    {
      GetDirectory(remoteDirectory, false);
    }

    /// <summary>
    /// Returns information about devices in the RAPID filesystem.
    /// </summary>
    /// <returns>Collection of FileStorageDevice</returns>
    public StorageDeviceInfo[] GetStorageDevices()
    {
      using (CurrentContext)
      {
        return _filesystem.GetDevices();
      }
    }

    /// <summary>
    /// Copies a remote controller file to the local filesystem.
    /// </summary>
    /// <param name="remoteFile">The remote directory name.</param>
    /// <param name="localFile">The local directory name.</param>
    /// <param name="overwrite">If localName already exists and the value of overwrite is
    /// true, the file will be overwritten otherwise an exception will be thrown.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemException">
    /// The source file isn't present.</exception>
    /// <exception cref="System.UnauthorizedAccessException">
    /// Couldn't overwrite the destination file.</exception>
    /// <exception cref="System.UnauthorizedAccessException">
    /// The user doesn't have access to write in the destination directory.</exception>    
    public void GetFile(string remoteFile, string localFile, bool overwrite)
    {
      IAsyncResult result = BeginGetFile(remoteFile, localFile, overwrite, null, null);
      result.AsyncWaitHandle.WaitOne();
      EndGetFile(result);
    }

    /// <summary>
    /// Copies a remote controller file to the local filesystem.
    /// </summary>
    /// <param name="remoteFile">The remote directory name.</param>
    /// <param name="localFile">The local directory name.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemException">
    /// The source file isn't present.</exception>
    /// <exception cref="System.UnauthorizedAccessException">
    /// Couldn't overwrite the destination file.</exception>
    /// <exception cref="System.UnauthorizedAccessException">
    /// The user doesn't have access to write in the destination directory.</exception>    
    public void GetFile(string remoteFile, string localFile)
    {
      GetFile(remoteFile, localFile, false);
    }

    /// <summary>
    /// Copies a remote controller file to the local filesystem.
    /// </summary>
    /// <param name="remoteFile">The remote directory name.</param>
    /// <param name="overwrite">If localName already exists and the value of overwrite is
    /// true, the file will be overwritten otherwise an exception will be thrown.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemException">
    /// The source file isn't present.</exception>
    /// <exception cref="System.UnauthorizedAccessException">
    /// Couldn't overwrite the destination file.</exception>
    /// <exception cref="System.UnauthorizedAccessException">
    /// The user doesn't have access to write in the destination directory.</exception>    
    public void GetFile(string remoteFile, bool overwrite)
    {
      string localFile = FileSystemPath.GetNameFromPath(remoteFile);

      GetFile(remoteFile, localFile, overwrite);
    }

    /// <summary>
    /// Copies a remote controller file to the local filesystem.
    /// </summary>
    /// <param name="remoteFile">The remote directory name.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemException">
    /// The source file isn't present.</exception>
    /// <exception cref="System.UnauthorizedAccessException">
    /// Couldn't overwrite the destination file.</exception>
    /// <exception cref="System.UnauthorizedAccessException">
    /// The user doesn't have access to write in the destination directory.</exception>    
    public void GetFile(string remoteFile)
    {
      GetFile(remoteFile, false);
    }

    /// <summary>
    /// Gets the controller filesystem attributes for the specified file.
    /// </summary>
    /// <param name="file">The path.</param>
    /// <returns>The FileAttributes of path.</returns>
    public FileAttributes GetFileAttributes(string file)
    {
      return GetAttributes(file, false);
    }

    /// <summary>
    /// Gets the controller filesystem attributes for the specified directory.
    /// </summary>
    /// <param name="directory">The path.</param>
    /// <returns>The FileAttributes of path.</returns>
    public FileAttributes GetDirectoryAttributes(string directory)
    {
      return GetAttributes(directory, true);
    }

    /// <summary>
    /// Gets the date and time the specified controller filesystem file or directory was 
    /// created.
    /// </summary>
    /// <param name="file">The path.</param>
    /// <returns>The <see cref="System.DateTime"/> the file was created.</returns>
    public DateTime GetFileCreationTime(string file)
    {
      return GetCreationTime(file, false);
    }

    /// <summary>
    /// Gets the date and time the specified controller filesystem file or directory was 
    /// created.
    /// </summary>
    /// <param name="directory">The path.</param>
    /// <returns>The <see cref="System.DateTime"/> the file was created.</returns>
    public DateTime GetDirectoryCreationTime(string directory)
    {
      return GetCreationTime(directory, true);
    }

    /// <summary>
    /// Gets the date and time that the specified controller filesystem file or directory
    /// access.
    /// </summary>
    /// <param name="file">The file or directory for to obtain date and time information on.</param>
    /// <returns>A <see cref="DateTime"/> structure set to the date and time that the specified
    /// file or directory was last accessed.</returns>
    public DateTime GetFileAccessTime(string file)
    {
      return GetAccessTime(file, false);
    }

    /// <summary>
    /// Gets the date and time that the specified controller filesystem file or directory
    /// access.
    /// </summary>
    /// <param name="directory">The directory to obtain date and time information 
    /// on.</param>
    /// <returns>A <see cref="DateTime"/> structure set to the date and time that the specified
    /// file or directory was last accessed.</returns>
    public DateTime GetDirectoryAccessTime(string directory)
    {
      return GetAccessTime(directory, true);
    }

    /// <summary>
    /// Gets the date and time that the specified controller filesystem file or directory
    /// was last written to.
    /// </summary>
    /// <param name="file">The path.</param>
    /// <returns>The <see cref="System.DateTime"/> the file was last written to.</returns>
    public DateTime GetFileWriteTime(string file)
    {
      return GetWriteTime(file, false);
    }

    /// <summary>
    /// Gets the date and time that the specified controller filesystem file or directory
    /// was last written to.
    /// </summary>
    /// <param name="directory">The path.</param>
    /// <returns>The <see cref="System.DateTime"/> the file was last written to.</returns>
    public DateTime GetDirectoryWriteTime(string directory)
    {
      return GetWriteTime(directory, true);
    }

    /// <summary>
    /// Converts an ObjectName in the local filesystem to an
    /// absolute path by combining the path in <see cref="IFileSystem.LocalDirectory "/>
    /// with <code>name</code>.
    /// </summary>
    /// <param name="name">An ObjectName in the local filesystem.</param>
    /// <returns>An absolute path corresponding to <code>name</code> in the local filesystem.</returns>
    /// <exception cref="System.ArgumentNullException">
    /// If <code>name==null</code>.
    /// </exception>
    /// <exception cref="System.InvalidOperationException">
    /// If <code><see cref="IFileSystem.LocalDirectory"/>==null</code>.
    /// </exception>
    public string GetLocalPath(string name)
    {
      if (name == null)
      {
        throw new ArgumentNullException("name");
      }

      if (_local == null)
      {
        throw new InvalidOperationException();
      }

      return Path.Combine(_local, name);
    }

    /// <summary>
    /// Converts an ObjectName in the remote controller filesystem to an
    /// absolute path by combining the path in <see cref="IFileSystem.RemoteDirectory "/>
    /// with <code>name</code>.
    /// </summary>
    /// <param name="name">An ObjectName in the remote controller filesystem.</param>
    /// <returns>An absolute path corresponding to <code>name</code> in the remote 
    /// controller filesystem.</returns>
    /// <exception cref="System.ArgumentNullException">
    /// If <code>name==null</code>.
    /// </exception>
    /// <exception cref="System.InvalidOperationException">
    /// If <code><see cref="IFileSystem.RemoteDirectory"/>==null</code>.
    /// </exception>
    public string GetRemotePath(string name)
    {
      if (name == null)
      {
        throw new ArgumentNullException("name");
      }

      if (_remote == null)
      {
        throw new InvalidOperationException();
      }

      // Example: a remote directory of "ctrl:/home" with the name "a.mod" is joined and then
      // normalized to controller path form.
      return FileSystemPath.EnsureCtrlPathFormat(FileSystemPath.Combine(_remote, name));
    }

    /// <summary>
    /// Gets the size, in bytes, of a path in the controller filesystem.
    /// </summary>
    /// <param name="name">A controller filesystem file path</param>
    /// <returns>The size of path, in bytes. </returns>
    public long GetSize(string name)
    {
      // Looked up as a file entry, because the directory flag is false.
      return GetEntry(name, false).Size;
    }

    /// <summary>
    /// Copies a directory to the controller filesystem.
    /// </summary>
    /// <param name="localDirectory">The directory to copy.</param>
    /// <param name="remoteDirectory">The remote directory name.</param>
    /// <param name="overwrite">If <see param="remoteDirectory"/> 
    /// already exists and the value of overwrite is<code>true</code>, the file will be overwritten 
    /// otherwise an exception will be thrown.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadAlreadyLoadedException"> 
    /// <para>An application module has the same name as the source module, but is already loaded.</para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>An application module has the 
    /// same name as the source module, but is already loaded.</para><para>-Or- There is not enough space 
    /// available on the storage device.</para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RegainException"> 
    /// <para>Failure regaining mastership. Check operation mode and that enabling device is active. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>There is not enough space 
    /// available on the storage device. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadPermissionDeniedException"> 
    /// <para>The copy was not completed successfully.  The file may be write-protected. </para></exception>    
    public void PutDirectory(string localDirectory, string remoteDirectory, bool overwrite)
    {
      IAsyncResult result = BeginPutDirectory(
        localDirectory, remoteDirectory, overwrite, null, null);

      result.AsyncWaitHandle.WaitOne();
      EndPutDirectory(result);
    }

    /// <summary>
    /// Copies a directory to the controller filesystem.
    /// </summary>
    /// <param name="localDirectory">The directory to copy.</param>
    /// <param name="remoteDirectory">The remote directory name.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadAlreadyLoadedException"> 
    /// <para>An application module has the same name as the source module, but is already loaded.</para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>An application module has the 
    /// same name as the source module, but is already loaded.</para><para>-Or- There is not enough space 
    /// available on the storage device.</para></exception>    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RegainException"> 
    /// <para>Failure regaining mastership. Check operation mode and that enabling device is active. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>There is not enough space 
    /// available on the storage device. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadPermissionDeniedException"> 
    /// <para>The copy was not completed successfully.  The file may be write-protected. </para></exception>    
    public void PutDirectory(string localDirectory, string remoteDirectory)
    {
      PutDirectory(localDirectory, remoteDirectory, false);
    }

    /// <summary>
    /// Copies a directory to the RemoteDirectory filesystem.
    /// </summary>
    /// <param name="localDirectory">The directory to copy.</param>
    /// <param name="overwrite">If the same named directory already exists in <see cref="IFileSystem.RemoteDirectory"/> 
    /// and the value of overwrite is <code>true</code>, the file will be overwritten 
    /// otherwise an exception will be thrown.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadAlreadyLoadedException"> 
    /// <para>An application module has the same name as the source module, but is already loaded.</para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>An application module has the 
    /// same name as the source module, but is already loaded.</para><para>-Or- There is not enough space 
    /// available on the storage device.</para></exception>    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RegainException"> 
    /// <para>Failure regaining mastership. Check operation mode and that enabling device is active. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>There is not enough space 
    /// available on the storage device. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadPermissionDeniedException"> 
    /// <para>The copy was not completed successfully.  The file may be write-protected. </para></exception>    
    public void PutDirectory(string localDirectory, bool overwrite)
    {
      // The remote target takes the last name of the local path, under RemoteDirectory.
      string dir = FileSystemPath.GetNameFromPath(localDirectory);

      PutDirectory(localDirectory, dir, overwrite);
    }


    /// <summary>
    /// Copies a directory to the remote controller filesystem.
    /// </summary>
    /// <param name="localDirectory">The directory to copy.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadAlreadyLoadedException"> 
    /// <para>An application module has the same name as the source module, but is already loaded.</para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>An application module has the 
    /// same name as the source module, but is already loaded.</para><para>-Or- There is not enough space 
    /// available on the storage device.</para></exception>    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RegainException"> 
    /// <para>Failure regaining mastership. Check operation mode and that enabling device is active. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>There is not enough space 
    /// available on the storage device. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadPermissionDeniedException"> 
    /// <para>The copy was not completed successfully.  The file may be write-protected. </para></exception>    
    public void PutDirectory(string localDirectory)
    {
      PutDirectory(localDirectory, false);
    }


    /// <summary>
    /// Copies a file to the controller filesystem.
    /// </summary>
    /// <param name="localFile">The file to copy.</param>
    /// <param name="remoteFile">The remote directory name.</param>
    /// <param name="overwrite">If <see param="remoteFile"/> 
    /// already exists and the value of overwrite is<code>true</code>, the file will be overwritten 
    /// otherwise an exception will be thrown.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadAlreadyLoadedException"> 
    /// <para>An application module has the same name as the source module, but is already loaded.</para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>An application module has the 
    /// same name as the source module, but is already loaded.</para><para>-Or- There is not enough space 
    /// available on the storage device.</para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RegainException"> 
    /// <para>Failure regaining mastership. Check operation mode and that enabling device is active. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>There is not enough space 
    /// available on the storage device. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadPermissionDeniedException"> 
    /// <para>The copy was not completed successfully.  The file may be write-protected. </para></exception>    
    public void PutFile(string localFile, string remoteFile, bool overwrite)
    {
      IAsyncResult result = BeginPutFile(
        localFile, remoteFile, overwrite, null, null);

      result.AsyncWaitHandle.WaitOne();
      EndPutFile(result);
    }

    /// <summary>
    /// Copies a file to the controller filesystem.
    /// </summary>
    /// <param name="localFile">The file to copy.</param>
    /// <param name="remoteFile">The remote controller filesystem file name.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadAlreadyLoadedException"> 
    /// <para>An application module has the same name as the source module, but is already loaded.</para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>An application module has the 
    /// same name as the source module, but is already loaded.</para><para>-Or- There is not enough space 
    /// available on the storage device.</para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RegainException"> 
    /// <para>Failure regaining mastership. Check operation mode and that enabling device is active. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>There is not enough space 
    /// available on the storage device. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadPermissionDeniedException"> 
    /// <para>The copy was not completed successfully.  The file may be write-protected. </para></exception>    
    public void PutFile(string localFile, string remoteFile)
    {
      PutFile(localFile, remoteFile, false);
    }

    /// <summary>
    /// Copies a file to the remote controller filesystem.
    /// </summary>
    /// <param name="localFile">The file to copy.</param>
    /// <param name="overwrite">If the same named file already exists in <see cref="IFileSystem.RemoteDirectory"/> 
    /// and the value of overwrite is <code>true</code>, the file will be overwritten 
    /// otherwise an exception will be thrown.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadAlreadyLoadedException"> 
    /// <para>An application module has the same name as the source module, but is already loaded.</para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>An application module has the 
    /// same name as the source module, but is already loaded.</para><para>-Or- There is not enough space 
    /// available on the storage device.</para></exception>    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RegainException"> 
    /// <para>Failure regaining mastership. Check operation mode and that enabling device is active. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>There is not enough space 
    /// available on the storage device. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadPermissionDeniedException"> 
    /// <para>The copy was not completed successfully.  The file may be write-protected. </para></exception>    
    public void PutFile(string localFile, bool overwrite)
    {
      // Checked here because GetNameFromPath would otherwise receive an invalid string first.
      Argument.CheckString(localFile, "localFile");

      string file = FileSystemPath.GetNameFromPath(localFile);

      PutFile(localFile, file, overwrite);
    }

    /// <summary>
    /// Copies a file to the remote controller filesystem.
    /// </summary>
    /// <param name="localFile">The file to copy.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadAlreadyLoadedException"> 
    /// <para>An application module has the same name as the source module, but is already loaded.</para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>An application module has the 
    /// same name as the source module, but is already loaded.</para><para>-Or- There is not enough space 
    /// available on the storage device.</para></exception>    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.RegainException"> 
    /// <para>Failure regaining mastership. Check operation mode and that enabling device is active. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>There is not enough space 
    /// available on the storage device. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadPermissionDeniedException"> 
    /// <para>The copy was not completed successfully.  The file may be write-protected. </para></exception>    
    public void PutFile(string localFile)
    {
      this.PutFile(localFile, false);
    }

    /// <summary>
    /// Removes a directory synchronously. When recursive is true, a non-empty directory and its
    /// contents are removed.
    /// </summary>
    public void RemoveDirectory(string path, bool recursive)
    {
      IAsyncResult result = BeginRemoveDirectory(path, recursive, null, null);
      result.AsyncWaitHandle.WaitOne();
      EndRemoveDirectory(result);
    }

    /// <summary>
    /// Removes a directory in the remote controller filesystem.
    /// </summary>
    /// <param name="path">The path to directory.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemException">
    /// The directory isn't present.</exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemException">
    /// The directory is not empty.</exception>
    /// <exception cref="System.UnauthorizedAccessException">
    /// Permission for removing directory denied.</exception>    
    public void RemoveDirectory(string path)
    {
      RemoveDirectory(path, false);
    }

    /// <summary>
    /// Removes a file in the remote controller filesystem.
    /// </summary>
    /// <param name="path">The path to remove.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.FileSystemDomain.FileSystemException">
    /// The file isn't present.</exception>
    /// <exception cref="System.UnauthorizedAccessException">
    /// Permission for removing file denied.</exception>    
    public void RemoveFile(string path)
    {
      IAsyncResult result = BeginRemoveFile(path, null, null);
      result.AsyncWaitHandle.WaitOne();
      EndRemoveFile(result);
    }

    /// <summary>
    /// Renames a directory in the controller filesystem.
    /// </summary>
    /// <param name="existingDirectory">The path of the directory that you want to rename. This
    /// parameter cannot end in a trailing slash.</param>
    /// <param name="newName">The new name of the file. This cannot be a fully qualified name,
    /// only a new filename. For example:  <code>renameFile @"ram:\myProgram.mod", @"myNewBinary.mod";
    /// </code>.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>There is not enough space 
    /// available on the storage device. </para></exception>
    public void RenameDirectory(string existingDirectory, string newName)
    {
      // Directories and files share the same rename call, so no check is made that the path is a
      // directory.
      IAsyncResult result = BeginRename(existingDirectory, newName, null, null);
      result.AsyncWaitHandle.WaitOne();
      EndRename(result);
    }

    /// <summary>
    /// Renames a file in the remote controller filesystem.
    /// </summary>
    /// <param name="existingFile">The path of the file that you want to rename. This
    /// parameter cannot end in a trailing slash.</param>
    /// <param name="newName">The new name of the file. This cannot be a fully qualified name,
    /// only a new filename. For example:  <code>renameFile @"ram:\myProgram.mod", @"myNewBinary.mod";
    /// </code>.</param>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadIOException"><para>There is not enough space 
    /// available on the storage device. </para></exception>
    /// <exception cref="DRAVEVIO.Robotics.Controllers.RapidDomain.ModuleLoadPermissionDeniedException"> 
    /// <para>File in use. </para></exception>    
    public void RenameFile(string existingFile, string newName)
    {
      IAsyncResult result = BeginRename(existingFile, newName, null, null);
      result.AsyncWaitHandle.WaitOne();
      EndRename(result);
    }

    /// <summary>
    /// Retrieves the name and type of file and directory information within the 
    /// specified remote controller directory that matches a specified search pattern.
    /// </summary>
    /// <param name="searchPattern">The search string to match against the names of files
    /// and subdirectories in remote directory. This parameter can contain a combination
    /// of valid literal and wildcard (* and ?) characters, but wildcards may only be
    /// used within the last element of the path.</param>
    /// <returns>Collection of FileEntry</returns>
    public ControllerFileSystemInfo[] GetFilesAndDirectories(string searchPattern)
    {
      IAsyncResult ar = BeginListDirectory(searchPattern, null, null);
      ar.AsyncWaitHandle.WaitOne();
      return EndListDirectory(ar);
    }
    #endregion

    #region Non-IFilesystem methods
    /// <summary>
    /// Creates a new FileSystem for the same controller. The working directories return to their
    /// defaults and are not copied.
    /// </summary>
    internal FileSystem Clone()
    {
      return new FileSystem(this.Controller);
    }

    /// <summary>
    /// Gets the controller filesystem attributes for the specified file or direcory.
    /// </summary>
    /// <param name="name">The path.</param>
    /// <param name="directory">Directory true, otherwise false.</param>
    /// <returns>The FileAttributes of path.</returns>
    internal FileAttributes GetAttributes(string name, bool directory)
    {
      return GetEntry(name, directory).Attributes;
    }

    /// <summary>
    /// Gets the date and time the specified controller filesystem file or directory was created,
    /// expressed in the local time.
    /// </summary>
    /// <param name="name">The path.</param>
    /// <param name="directory">Directory true, otherwise false.</param>
    /// <returns>The <see cref="System.DateTime"/> the file was created.</returns>
    internal DateTime GetCreationTime(string name, bool directory)
    {
      return GetEntry(name, directory).CreationTime;
    }

    /// <summary>
    /// Gets the date and time that the specified controller filesystem file or directory was last 
    /// accessed.
    /// </summary>
    /// <param name="name">The path.</param>
    /// <param name="directory">Directory true, otherwise false.</param>
    /// <returns>The <see cref="System.DateTime"/> the file was last accessed.</returns>
    internal DateTime GetAccessTime(string name, bool directory)
    {
      return GetEntry(name, directory).AccessTime;
    }

    /// <summary>
    /// Gets the date and time that the specified controller filesystem file or directory was last 
    /// written to.
    /// </summary>
    /// <param name="name">The path.</param>
    /// <param name="directory">Directory true, otherwise false.</param>
    /// <returns>The <see cref="System.DateTime"/> the file was last written to.</returns>
    internal DateTime GetWriteTime(string name, bool directory)
    {
      return GetEntry(name, directory).WriteTime;
    }

    /// <summary>
    /// Blocks while holding the controller context until the entry is read. Unlike the public
    /// methods, it calls the internal Begin and End methods directly.
    /// </summary>
    internal ControllerAPIInternal.ControllerFileEntry GetEntry(string path, bool directory)
    {
      Argument.CheckString(path, "path");

      path = this.GetRemotePath(path);

      using (CurrentContext)
      {
        IAsyncResult ia = _filesystem.BeginGetEntry(path, directory, null, null);
        ia.AsyncWaitHandle.WaitOne();
        return _filesystem.EndGetEntry(ia);
      }
    }
    #endregion
  }
}
