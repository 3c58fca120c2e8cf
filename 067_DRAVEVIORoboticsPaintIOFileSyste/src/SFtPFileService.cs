using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.IO.FileSystem;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Timers;
using System.Linq;
using System.Text;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Net.Ftp;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.FTP
{
  ///
  /// A schroedinger FTP (as it's always open and closed at the same time).
  ///
  /// This won't lock a connection (which is only allowed 
  /// once on an IRC5/S4) when connected to a robot, it will be closed whenever not used.
  ///
  public class SFtpFileService : FileService, IDisposable
  {
    /// The SFTP client.
    private SSHFTPClient _sftpClient;
    /// Time of the last use of the connection.
    private DateTime m_LastUsed = DateTime.Now;
    /// The user name.
    string m_UserName;
    /// The password.
    string m_Password;
    /// The m_ object lock connection.
    private Object m_ConnectionLock = new Object();
    /// Number of _connected to event.
    private int connectedToEventCount = 0;

    /** <summary>Values that represent FtpConnectionStates.</summary> */
    private enum FtpConnectionState
    {
      /** <summary>An enum constant representing the unknown option.</summary> */
      Unknown = 0,
      /** <summary>An enum constant representing the connected option.</summary> */
      Connected,
      /** <summary>An enum constant representing the error option.</summary> */
      Error
    }

    /** <summary>State of the connection to the FTP client.</summary> */
    private FtpConnectionState _connectionState;

    /** <summary>Timer resource used to time the timeout of ftp session</summary> */
    private System.Threading.Timer m_Timer;
    /** <summary>interval between time checks</summary> */
    private const int CHECK_INTERVALL = 1000;
    /** <summary>timeout in millisec of ftp session for IdleDisconnect</summary> */
    private const int IDLEDISCONNECT_TIMEOUT = 5000;
    /** <summary>timeout for reconnection to FTP.</summary> */
    private const int RECONNECT_TIMEOUT = 5000;
    /** <summary>Connection attempt time.</summary> */
    private DateTime _lastConnectAttempt = DateTime.Now;

    /** <summary>True if user password changed.</summary> */
    private bool userAndPasswordChanged = false;

    /// <summary> Initializes a new instance of the SFtpFileService class.</summary>
    /// <param name="address">Network address to open file sharing for.</param>
    /// <param name="userName">User name for the SFTP service.</param>
    /// <param name="password">Password for the SFTP service.</param>
    /// <param name="root">root dir of the ftp connection</param>
    public SFtpFileService(string address, string userName, string password, string root)
    {
      //Create client

      _sftpClient = new SSHFTPClient();

      _sftpClient.LicenseOwner = "YOUR_LICENSE_OWNER";
      _sftpClient.LicenseKey = "YOUR_LICENSE_KEY";
      _sftpClient.ServerValidation = SecureFTPServerValidationType.None;
      _sftpClient.AuthenticationMethod = EnterpriseDT.Net.Ssh.AuthenticationType.Password;
      _sftpClient.UserName = userName;
      _sftpClient.Password = password;
      // Binary mode moves file bytes unchanged, with no line-ending translation.
      _sftpClient.TransferType = FTPTransferType.BINARY;
      // ISO-8859-1 maps every byte to exactly one character, so remote file names pass through
      // byte for byte.
      _sftpClient.FilenameEncoding = Encoding.GetEncoding("iso-8859-1");
      _sftpClient.RemoteHost = address;
      _sftpClient.Timeout = 4000; //set timeout to 4 sec. to easy test if server is alive

      //Client userinformation
      m_UserName = userName;
      m_Password = password;

      // A null root throws DirectoryNotFoundException, so construction fails.
      SetFTPRoot(root);

      //start timer
      m_Timer = new System.Threading.Timer(new System.Threading.TimerCallback(CheckTimer), null, CHECK_INTERVALL, -1);
    }

    /// <summary>
    /// Casts throught all function calls to check if less than IDLEDISCONNECT_TIMEOUT since last function call.
    /// </summary>
    /// <param name="state">Parameter needed made by Timer construct function.</param>
    private void CheckTimer(Object state)
    {
      // The timer is one-shot (period -1) and re-armed at the end of this callback, so two checks
      // never overlap and each starts about CHECK_INTERVALL after the previous one finished. Locks
      // are always taken in the order m_Timer, _sftpClient, m_ConnectionLock, the same order
      // Connect and Dispose use for the last two.
      lock (m_Timer)
      {
        lock (_sftpClient) // Use it as lock token because it is used/locked in most functions
        {
          if (_sftpClient.IsConnected)
          {
            // got a FTP connection, check if it's been idle for too long
            DateTime now = DateTime.Now;
            TimeSpan checkTime = now.Subtract(m_LastUsed);

            // With CHECK_INTERVALL 1000 and IDLEDISCONNECT_TIMEOUT 5000, an unused connection is
            // closed between about 5 and 6 seconds after the last use. A credential change also
            // forces a close, so that the next tick reconnects with the new user.
            if ((checkTime.TotalMilliseconds >= IDLEDISCONNECT_TIMEOUT) || userAndPasswordChanged)
            {
              // do ftp connection
              lock (m_ConnectionLock) // to prevent that SetConnection is called before doing the Exit()
              {
                try
                {
                  // Quitting here does not change _connectionState, which stays Connected. The
                  // timer therefore does not reconnect on its own, and the next file operation
                  // reconnects through CheckConnectedToFtp.
                  _sftpClient.Quit();
                }
                // No need for throwing an exception here (nor do we have any place to catch any)
                catch (Exception ex)
                {
                }
              } // lock (connectionLock)
            }
          }
          else // Timer thread
          {
            // not connected, try to connect after an error or when the credentials changed
            // time since last reconnection attempt
            DateTime now = DateTime.Now;
            TimeSpan reconnectTime = now.Subtract(_lastConnectAttempt);

            // The timer only reconnects after an error, at most once per RECONNECT_TIMEOUT since
            // the last attempt, or at once after a credential change. A service that has never
            // connected (Unknown) is left alone.
            if ((_connectionState == FtpConnectionState.Error && reconnectTime.TotalMilliseconds >= RECONNECT_TIMEOUT) || userAndPasswordChanged)
            {
              lock (m_ConnectionLock) // to prevent that connection is closed after connection is started
              {
                try
                {
                  this.Connect();
                }
                // No need for throwing an exception here (nor do we have any place to catch any)
                catch (Exception ex)
                {
                }
              } // lock (connectionLock)
            }
          }
        }
        // Dispose sets m_Timer to null, so a callback still running after Dispose does not re-arm
        // the timer.
        if (m_Timer != null)
        {
          m_Timer.Change(CHECK_INTERVALL, -1);
        }
      }
    }

    /// <summary>
    /// Updates the LastUsed time for session disconnect.  
    /// </summary>
    private void UpdateLastUsed()
    {
      m_LastUsed = DateTime.Now;
    }

    /** <summary>
      Ensure that there is a connection to Ftp.
      </summary>
      <returns>True if connected to FTP otherwise false.</returns>
      */

    private bool CheckConnectedToFtp()
    {
      // Once in the Error state, operations fail at once without touching the network. Only the
      // timer's reconnect can leave Error, because SetToConnected is reached only through Connect.
      if (_connectionState == FtpConnectionState.Error)
      {
        return false;
      }

      return Connect();
    }

    private bool Connect()
    {
      lock (_sftpClient)
      {
        try
        {
          // The flag is cleared before trying, so a failed connect with new credentials is not
          // repeated every tick. Retries then follow the RECONNECT_TIMEOUT rule.
          userAndPasswordChanged = false;
          // save the new time
          _lastConnectAttempt = DateTime.Now;
          // Nothing connects while no root has been set.
          if (!Connected && m_root != null)
          {

            lock (m_ConnectionLock)
            {
              //don't try to reconnect if already connected
              if (_sftpClient.IsConnected)
                return Connected;

              //send quit to see if possible to reconnect, otherwise throw exception
              if (Connected)
              {
                _sftpClient.Quit();
                this._sftpClient.TestConnection();
              }
              // Connects with the client's current UserName and Password, which SetUserAndPassword
              // updates directly.
              this._sftpClient.Connect(); //reconnect
            }
            //Set connected
            SetToConnected();
          }

          // Every call, even when already connected, restarts the idle window, so a burst of
          // operations keeps the session open.
          UpdateLastUsed();
        }
        catch (IOException e)
        {
          //Set disconnected
          SetToDisconnected();
          // Only IOException is turned into the offline exception and the Error state. Later calls
          // then fail fast until the timer reconnects.
          throw new FileServiceOfflineException("Connection to FTP lost", e);
        }
      }
      // Returns the live client state, not _connectionState.
      return Connected;

    }

    /// <summary>
    /// Sets the connection stage to success.
    /// </summary>
    private void SetToConnected()
    {
      // The event fires only on a change of state, so repeated failures or successes raise it
      // once.
      if (_connectionState != FtpConnectionState.Connected)
      {
        _connectionState = FtpConnectionState.Connected;
        this.FireConnectedChanged(true);
      }
    }
    /// <summary>
    /// Sets the connection stage to disconnected (Error).
    /// </summary>
    private void SetToDisconnected()
    {
      if (_connectionState != FtpConnectionState.Error)
      {
        _connectionState = FtpConnectionState.Error;
        this.FireConnectedChanged(false);
      }
    }
    /// <summary>
    /// Sets the file root.
    /// </summary>
    /// <param name="root">The root. (Relative path to controller's home directory)</param>
    /// <exception cref="System.IO.DirectoryNotFoundException">Cannot set root to null</exception>
    private void SetFTPRoot(string root)
    {
      // An empty root is kept as is; full paths then start directly with "/".
      if (root == "")
      {
        m_root = root;
      }
      else if (root == null)
      {
        throw new DirectoryNotFoundException("The root cannot be set to null");
      }
      else
      {
        //Remove empty strings from paths, or the ftp connection will go crazy (identified to be the / that appears)
        string[] rootSplit = RemoveEmptyString(root.Split(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar));
        // Both separator kinds are split and empty parts dropped; for example "\hotf\vws\" or
        // "hotf//vws/" both become "/hotf/vws". A root made only of separators becomes "/".
        m_root = "/";
        var exists = false;
        foreach (string s in rootSplit)
        {
          m_root = m_root + s + "/";
          exists = true;
        }

        if (exists)
        {
          m_root = m_root.Substring(0, m_root.Length - 1); //remove last /
        }
      }
    }

    /// <summary>
    /// Removes empty strings from paths, or the ftp connection will go crazy (identified to be the '/' that appears).
    /// </summary>
    /// <param name="pathSplit">The split path.</param>
    /// <returns>The path parts that are not empty.</returns>
    private static string[] RemoveEmptyString(string[] pathSplit)
    {
      List<string> cleanList = new List<string>();
      foreach (string s in pathSplit)
      {
        if (!(s.Length == 0))
        {
          cleanList.Add(s);
        }
      }
      return cleanList.ToArray();
    }

    /** <summary>
      Gets the full FTP path.
      </summary>
      <exception cref="System.NullReferenceException">Thrown when a value was unexpectedly null</exception>
      <param name="path">The path.</param>
      <returns>The full FTP path.</returns>
      */
    private string GetFTPFullPath(string path)
    {
      // For example, m_root "/hotf/vws" with path "dir\file.txt" gives "/hotf/vws/dir/file.txt",
      // and a null path gives "/hotf/vws/". A leading separator in path is ignored, so "/a" and
      // "a" give the same result.
      var root = m_root.EndsWith("/", StringComparison.OrdinalIgnoreCase) ? m_root : m_root + "/";
      if (path == null)
      {
        return root;
      }

      //Remove empty strings from paths, or the ftp connection will go crazy (identified to be the / that appears)
      string[] pathSplit = RemoveEmptyString(path.Split(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar));
      var exists = false;
      foreach (string s in pathSplit)
      {
        root = root + s + "/";
        exists = true;
      }

      if (exists)
      {
        root = root.Substring(0, root.Length - 1); //remove last /
      }
      return root;
    }

    /** <summary>
      Gets the path with folders divided in an arry.
      </summary>
      <exception cref="System.NullReferenceException">Thrown when a value was unexpectedly null</exception>
      <param name="path">The path.</param>
      <returns>The folders of the path.</returns>
      */
    private string[] GetFTPFullPathAsArray(string path)
    {
      string root = m_root.EndsWith("/", StringComparison.OrdinalIgnoreCase) ? m_root : m_root + "/";
      if (path == null)
      {
        // A null path yields one empty segment, so CreateDirectory only checks the root itself.
        return new string[] { "" };
      }

      //Remove empty strings from paths, or the ftp connection will go crazy (identified to be the / that appears)
      string[] pathSplit = RemoveEmptyString(path.Split(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar));

      // The segments are relative to the root. CreateDirectory adds the root back through
      // GetFTPFullPath.
      return pathSplit;
    }

    /// <summary>
    /// Handles the FTP client's bytes transferred event. 
    /// </summary>
    /// <param name="sender">Source of the event.</param>
    /// <param name="e">Ftp bytes transferred event information.</param>
    private void ftpClient_BytesTransferred(object sender, BytesTransferredEventArgs e)
    {
      // Don't disconnect while a file transfer is active
      this.UpdateLastUsed();

      if (this.privateByteTransferedEvent != null)
      {
        ByteTransferredEventArgs args = new ByteTransferredEventArgs(e.RemoteFile, e.ByteCount);

        this.privateByteTransferedEvent(this, args);
      }
    }


    #region FileService members

    /// <summary>
    /// Sets the root directory on controller that FTP file service is using
    /// </summary>
    /// <param name="root">The root directory to set (relative path from c:\hotf\vws or /hotf/vws).</param>
    public override void SetRoot(string root)
    {
      SetFTPRoot(root);
      this.OnRootChanged(new RootChangedEventArgs(this.m_root));
    }

    /** <summary>Even triggered when the bytes sent over the FTP is updated.</summary> */
    private event EventHandler<ByteTransferredEventArgs> privateByteTransferedEvent;

    /**
     Event queue for all listeners interested in ByteTransferred events.
     */
    public override event EventHandler<ByteTransferredEventArgs> ByteTransferred
    {
      add
      {
        this.privateByteTransferedEvent += value;

        lock (this)
        {
          if (this.connectedToEventCount == 0)
          {
            // The client handler is attached once, for the first subscriber, and the count tracks
            // how many subscribers have been added.
            this._sftpClient.BytesTransferred += new BytesTransferredHandler(ftpClient_BytesTransferred);
          }

          this.connectedToEventCount++;
        }
      }

      remove
      {
        this.privateByteTransferedEvent -= value;

        lock (this)
        {
          this.connectedToEventCount--;
          if (this.connectedToEventCount == 0)
          {
            // A new delegate built from the same target and method counts as equal, so this
            // removes the handler attached earlier.
            this._sftpClient.BytesTransferred -= new BytesTransferredHandler(ftpClient_BytesTransferred);
          }
        }
      }
    }

    /// <summary>
    /// Gets the type of communication used when using this file service.
    /// </summary>
    /// <value>The type of the communication.</value>
    public override string CommunicationType
    {
      get { return "SFTP"; }
    }
    /**
     Gets the connected.
     */
    public override bool Connected
    {
      get
      {
        // This is the client's socket state. After an idle close it is false while
        // _connectionState is still Connected.
        return this._sftpClient.IsConnected;
      }
    }
    /** <summary>
      Gets directory.
      </summary>
      <exception cref="FileServiceOfflineException">Thrown when not possible to connect to FTP.</exception>
      <param name="path">Directory path to get directory from.</param>
      <param name="getCachedVersion">if set to <c>true</c> [get cached version].</param>
      <returns>The requested directory.</returns>
      */
    public override Collection<FileSystemInfo> GetDir(string path, bool getCachedVersion = false)
    {
      try
      {
        if (CheckValidPath(path))
        {
          if (!CheckConnectedToFtp())
          {
            throw new FileServiceOfflineException("Not possible to connect to FTP");
          }

          Collection<FileSystemInfo> fileSystemInfoCollection = new Collection<FileSystemInfo>();

          lock (_sftpClient)
          {
            // get a full directory listing
            this._sftpClient.ChDir(GetFTPFullPath(path));
            // ChDir changes the client's shared working directory. The listing is done under the
            // same lock so it belongs to that directory.
            FTPFile[] files = this._sftpClient.DirDetails();

            UpdateLastUsed();

            Collection<FileSystemInfo> retval = ConvertToFileSystemInfo(files);

            return retval;
          }
        }
        return new Collection<FileSystemInfo>();
      }
      catch (Exception e)
      {
        Log.Msg(Log.Severity.Warning, this._sftpClient.RemoteHost, "GetDir({0}) has thrown an exception", path);
        Log.Exception(e);
        throw;
      }
    }

    /** <summary>
      Gets a dir light.
      </summary>
      <param name="path">Path for directory to get directory list from.</param>
      <returns>The requested directory.</returns>
      */
    public override Collection<FileSystemInfo> GetDirLight(string path)
    {
      try
      {
        if (CheckValidPath(path))
        {
          if (!CheckConnectedToFtp())
          {
            throw new FileServiceOfflineException("Not possible to connect to SFTP");
          }

          string[] files = null;

          lock (_sftpClient)
          {
            // get a full directory listing
            this._sftpClient.ChDir(GetFTPFullPath(path));
            files = this._sftpClient.Dir();
            UpdateLastUsed();
          }

          return ConvertToFileSystemInfoLight(path, files);
        }

        return new Collection<FileSystemInfo>();
      }
      catch (FileTransferException e)
      {
        // Reply codes 501 and 550 give an empty listing rather than an exception.
        if (e.ReplyCode == 501 || e.ReplyCode == 550)
        {
          return new Collection<FileSystemInfo>();
        }
        else
        {
          Log.Msg(Log.Severity.Warning, this._sftpClient.RemoteHost, "GetDirLight({0}) has thrown an exception", path);
          Log.Exception(e);
          throw;
        }
      }
      catch (Exception e)
      {
        Log.Msg(Log.Severity.Warning, this._sftpClient.RemoteHost, "GetDirLight({0}) has thrown an exception", path);
        Log.Exception(e);
        throw;
      }
    }
    /** <summary>
      Deletes the file.
      </summary>
      <exception cref="FileServiceOfflineException">Thrown when not possible to connect to FTP.</exception>
      <param name="path">Path to the file to delete.</param>
      */
    public override void DeleteFile(string path)
    {
      if (CheckValidPath(path))
      {
        if (!CheckConnectedToFtp())
        {
          throw new FileServiceOfflineException("Not possible to connect to SFTP");
        }
        // Do not throw exception if file donst exist to follow same "logic" with other files services
        if (FileExists(path))
        {
          lock (_sftpClient)
          {
            this._sftpClient.Delete(GetFTPFullPath(path));
            UpdateLastUsed();
          }
        }
      }
    }

    /** <summary>
      File exist.
      </summary>
      <param name="path">Full path for file to check existence for.</param>
      <returns>True if file exist otherwise false.</returns>
      */
    public override bool FileExists(string path)
    {
      bool exist = false;
      if (CheckValidPath(path))
      {
        if (!CheckConnectedToFtp())
        {
          throw new FileServiceOfflineException("Not possible to connect to SFTP");
        }
        lock (_sftpClient)
        {
          exist = this._sftpClient.Exists(GetFTPFullPath(path));
          UpdateLastUsed();
        }
      }
      return exist;
    }
    /** <summary>
      Creates the directory.
      </summary>
      <param name="path">Path for directory to create.</param>
      */
    public override void CreateDirectory(string path)
    {
      if (CheckValidPath(path))
      {
        if (!CheckConnectedToFtp())
        {
          throw new FileServiceOfflineException("Not possible to connect to SFTP");
        }
        lock (_sftpClient)
        {
          // First ensure that all parent folders exist
          var lastPath = GetFTPFullPathAsArray(path);
          var folderPath = "";
          foreach (string lp in lastPath)
          {
            // For path "a/b" this checks "/a" and then "/a/b", creating each one if missing, so a
            // parent always exists before its child. The nested DirectoryExists locks _sftpClient
            // again, which is allowed because Monitor locks are re-entrant on the same thread.
            var checkStr = $"{folderPath}/{lp}"; // Use ftp path notation
            if (!DirectoryExists(checkStr))
            {
              this._sftpClient.MkDir(GetFTPFullPath(checkStr));
            }
            folderPath = checkStr;
          }
          UpdateLastUsed();
        }
      }
    }

    /** <summary>
      Deletes the directory.
      </summary>
      <exception cref="FileServiceOfflineException">Thrown when not possible to connect to FTP.</exception>
      <param name="path">Path for directory to delete.</param>
      */
    public override void DeleteDirectory(string path)
    {
      if (CheckValidPath(path))
      {
        if (!CheckConnectedToFtp())
        {
          throw new FileServiceOfflineException("Not possible to connect to SFTP");
        }
        // A directory that does not exist is ignored, matching DeleteFile.
        if (DirectoryExists(path))
        {
          // unable to remove dir holding files

          Collection<FileSystemInfo> files = GetDir(path);

          // need to handle recursively
          if (files.Count > 0)
          {
            foreach (FileSystemInfo fileInfo in files)
            {
              if (fileInfo.IsDirectory)
              {
                // The contents are removed depth-first before RmDir, because a directory holding
                // files cannot be removed.
                this.DeleteDirectory(fileInfo.Path);
              }
              else
              {
                this.DeleteFile(fileInfo.Path);
              }
            }

            lock (_sftpClient)
            {
              this._sftpClient.RmDir(GetFTPFullPath(path));
              UpdateLastUsed();
            }
          }
          else
          {
            lock (_sftpClient)
            {
              this._sftpClient.RmDir(GetFTPFullPath(path));
              UpdateLastUsed();
            }
          }
        }
      }
    }

    /** <summary>
      Directory exist.
      </summary>
      <exception cref="FileServiceOfflineException">Thrown when not possible to connect to FTP.</exception>
      <param name="path">Full pathname of the directory.</param>
      <returns>True if it directory exist otherwise false.</returns>
      */
    public override bool DirectoryExists(string path)
    {
      if (CheckValidPath(path))
      {
        try
        {
          if (!CheckConnectedToFtp())
          {
            throw new FileServiceOfflineException("Not possible to connect to SFTP");
          }
          lock (_sftpClient)
          {
            try
            {
              this._sftpClient.DirDetails(GetFTPFullPath(path));
            }
            catch (SFTPException e)
            {
              // A missing directory is recognised only by the server's message text.
              if (e.Message.Contains("No such"))
              {
                return false;
              }
            }
            UpdateLastUsed();
          }
          return true;
        }
        catch (FileTransferException e)
        {
          // FTP-style failures are also matched by message text, including the reply code "550".
          if (e.Message.Contains("CWD failed") || e.Message.ToLower().Contains("directory non existent") || e.Message.ToLower().Contains("550"))
          {
            return false;
          }
          else
          {
            throw;
          }
        }
      }
      return false;
    }

    /// <summary> Directory exist. </summary>
    /// <param name="folder">The folder to search in.</param>
    /// <param name="pathToCheckFor">	The full pathname of the directory 'to check for'.</param>
    /// <returns> true if it exists, false if it doesn't. </returns>
    ///
    private bool DirExist(string folder, string pathToCheckFor)
    {
      Collection<FileSystemInfo> dirs = this.GetDir(folder, null, SearchOption.AllDirectories, false, null);
      foreach (FileSystemInfo temp in dirs)
      {
        if (temp.IsDirectory && temp.ComparePath(pathToCheckFor))
        {
          return true;
        }
      }
      return false;
    }
    /** <summary>
      Renames the file
      </summary>
      <exception cref="FileServiceOfflineException">Thrown when not possible to connect to FTP.</exception>
      <param name="oldPath">Path of the original file to rename.</param>
      <param name="newPath">Path to new file.</param>
      */
    public override void Rename(string oldPath, string newPath)
    {
      if (CheckValidPath(oldPath) && CheckValidPath(newPath))
      {
        if (!CheckConnectedToFtp())
        {
          throw new FileServiceOfflineException("Not possible to connect to SFTP");
        }
        // Renaming a file that does not exist does nothing.
        if (FileExists(oldPath))
        {
          lock (_sftpClient)
          {
            this._sftpClient.Rename(GetFTPFullPath(oldPath), GetFTPFullPath(newPath));
            UpdateLastUsed();
          }
        }
      }
    }

    /// <summary>
    /// renames a remote file or directory.
    /// </summary>
    /// <exception cref="FileServiceOfflineException">Thrown when not possible to connect to FTP.</exception>
    /// <param name="oldPath">old file/dir name</param>
    /// <param name="newPath">new file/dir name</param>
    public override void RenameDir(string oldPath, string newPath)
    {
      if (CheckValidPath(oldPath) && CheckValidPath(newPath))
      {
        if (!CheckConnectedToFtp())
        {
          throw new FileServiceOfflineException("Not possible to connect to SFTP");
        }

        // Only an existing directory is renamed; otherwise nothing happens.
        if (DirectoryExists(oldPath))
        {
          lock (_sftpClient)
          {
            this._sftpClient.Rename(GetFTPFullPath(oldPath), GetFTPFullPath(newPath));
            UpdateLastUsed();
          }
        }
      }
    }
    /** <summary>
      Gets a %file.
      </summary>
      <param name="path">Path for file to get.</param>
      <returns>The file as Stream</returns>
      */
    public override Stream GetFile(string path)
    {
      // An invalid path returns this empty stream. A path with no file name, or a file that does
      // not exist, returns null.
      var stream = new MemoryStream();
      if (CheckValidPath(path))
      {
        if (!CheckConnectedToFtp())
        {
          throw new FileServiceOfflineException("Not possible to connect to SFTP");
        }
        // try download the file if it contains a filename.
        if (Path.GetFileName(path).Length != 0)
        {
          if (FileExists(path))
          {
            byte[] combinedstream = null;
            lock (_sftpClient)
            {
              combinedstream = this._sftpClient.Get(GetFTPFullPath(path));
              UpdateLastUsed();
            }
            stream.Write(combinedstream, 0, combinedstream.Length);
            // Rewinds so the caller reads from the first byte.
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
          }
        }
        return null;
      }
      return stream;
    }

    /** <summary>
      Puts a %file.
      </summary>
      <exception cref="FileServiceOfflineException">Thrown when not possible to connect to FTP.</exception>
      <param name="path">Path for file to add.</param>
      <param name="stream">Stream containing file data to put.</param>
      */
    public override void Put(string path, Stream stream)
    {
      if (CheckValidPath(path))
      {
        if (!CheckConnectedToFtp())
        {
          throw new FileServiceOfflineException("Not possible to connect to SFTP");
        }
        // A null stream writes a zero-length file.
        if (stream == null)
        {
          lock (_sftpClient)
          {
            //If streame is null set file to binary 0
            this._sftpClient.Put(new byte[0], GetFTPFullPath(path));
            UpdateLastUsed();
          }
        }
        else
        {
          // The whole stream is read into memory from its start, so it must support Seek and
          // Length.
          stream.Seek(0, SeekOrigin.Begin);
          byte[] ulStream = new Byte[stream.Length];
          stream.Read(ulStream, 0, ulStream.Length);
          lock (_sftpClient)
          {
            this._sftpClient.Put(ulStream, GetFTPFullPath(path));
            UpdateLastUsed();
          }
        }
      }
    }

    /// <summary>
    /// Converts an enterprisedt.Net.Ftp.FTPFile array to an FileSystemInfo collection.
    /// </summary>
    /// <param name="files">File array to convert.</param>
    /// <returns>A Collection of FileSystemInfo objects.</returns>
    private Collection<FileSystemInfo> ConvertToFileSystemInfo(FTPFile[] files)
    {
      Collection<FileSystemInfo> retval = new Collection<FileSystemInfo>();

      foreach (var file in files)
      {
        // Collapses doubled separators so the root prefix test below can match.
        string _path = file.Path.Replace("//", "/");
        // Skips "." and ".." entries, along with any entry whose path ends in a dot.
        if (_path.EndsWith(".", StringComparison.OrdinalIgnoreCase))
        {
          continue;
        }

        // get a path relative to m_root
        if (m_root != "/" && m_root.Length > 0 && _path.StartsWith(m_root, StringComparison.Ordinal))
        {
          // Listed paths are made relative to the root; for example, with m_root "/hotf/vws",
          // "/hotf/vws/a/b.txt" becomes "/a/b.txt". Such paths can be passed straight back to this
          // service, as DeleteDirectory does.
          _path = _path.Substring(m_root.Length);
        }

        retval.Add(new FileSystemInfo(file.Size, file.Name, _path, file.LastModified, file.Dir));

      }
      return retval;
    }

    private Collection<FileSystemInfo> ConvertToFileSystemInfoLight(string folderPath, string[] files)
    {
      Collection<FileSystemInfo> retval = new Collection<FileSystemInfo>();

      foreach (var file in files)
      {
        // For example, folderPath "a" and file "b.txt" give "a/b.txt", and folderPath "a/" gives
        // the same.
        var fullPath = folderPath + (folderPath.EndsWith("/") ? "" : "/") + file;
        // Script to exclude "." "..". 
        if (fullPath.EndsWith(".", StringComparison.OrdinalIgnoreCase))
        {
          continue;
        }

        // Size -1 and DateTime.MinValue mean unknown. An entry counts as a directory when its name
        // has no dot; for example, "backup" is a directory and "prog.mod" is a file.
        retval.Add(new FileSystemInfo(-1, Path.GetFileName(fullPath), fullPath, DateTime.MinValue, !file.Contains(".")));

      }

      return retval;
    }

    #endregion

    #region IDisposable members

    /** <summary>
      Dispose.
      </summary>
      */
    public override void Dispose()
    {
      // Stop the timer(s)

      if (m_Timer != null)
      {
        // The timer is stopped before the disconnect, so it schedules no further idle or reconnect
        // checks.
        m_Timer.Dispose();
        m_Timer = null;
      }

      // Disconnect

      lock (_sftpClient)
      {
        if (_sftpClient.IsConnected)
        {
          lock (m_ConnectionLock)
          {
            try
            {
              this._sftpClient.Quit();
              Log.Msg(Log.Severity.Info, this._sftpClient.RemoteHost, "SFTP connection was closed by RobView because RV5 was shutdown.");
            }
            // No need for throwing an exception here (nor do we have any place to catch any)
            catch (Exception ex)
            {
            }
          }
        }
      }
    }

    /** <summary>
      Sets the user and password used for the connection. The connection is reestablished with the new credentials.
      </summary>
      <param name="user">Specifies the user.</param>
      <param name="password">Specifies the password.</param>
      */

    public override void SetUserAndPassword(string user, string password)
    {
      m_UserName = user;
      m_Password = password;
      // The timer acts on this within about one interval: it closes an open connection, then
      // reconnects on a following tick using the new credentials.
      userAndPasswordChanged = true;
      _sftpClient.UserName = user;
      _sftpClient.Password = password;
    }
    #endregion
  }
}
