using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.AccessControl;
using EnterpriseDT.Net.Ftp;
using DRAVEVIO.Robotics.Paint.Logging;
using Log = DRAVEVIO.Robotics.Paint.Logging.Log;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.FTP
{
/// <summary>
/// FTP implementation of FileService that connects lazily on first use and is closed by a one-shot
/// timer re-armed each second once idle for IDLEDISCONNECT_TIMEOUT; all client calls are serialized
/// by locking ftpClient.
/// </summary>
public class FtpFileService : FileService, IDisposable
{
#region member use in timer checking(idle)
/// <summary>
/// The interval in milliseconds between two idle checks.
/// </summary>
private const int IDLECHECK_INTERVALL = 1000;
/// <summary>
/// The idle time in milliseconds after which the connection is closed.
/// </summary>
private const int IDLEDISCONNECT_TIMEOUT = 5000;

#endregion
    #region Private variables
    /// <summary>
    /// The FTPClient object that takes care of the communication
    /// between RobView and the controller.
    /// </summary>
    private FTPClient ftpClient;

    private string m_UserName;

    private string m_Password;

    #endregion


    private event EventHandler<ByteTransferredEventArgs> privateByteTransferedEvent;

    public FtpFileService(string address, string userName, string password, string root)
    {
        ftpClient = new FTPClient();

        ftpClient.ControlEncoding = Encoding.GetEncoding(1252);
        ftpClient.RemoteHost = address;
        m_UserName = userName;
        m_Password = password;

        SetFTPRoot(root);

        // One-shot timer (period -1); IdleCheckTimer re-arms it itself, so a slow Quit never lets
        // two checks overlap.
        m_Timer = new System.Threading.Timer(new System.Threading.TimerCallback(IdleCheckTimer), null, IDLECHECK_INTERVALL, -1);
    }

    /// <summary>
    /// The FTP server a setting names as ftp://user:password@host:port/folder, or null where the
    /// setting is not such an address.
    /// </summary>
    public static FtpFileService FromSetting(string setting)
    {
        Uri ftp;
        if (!Uri.TryCreate(setting, UriKind.Absolute, out ftp))
            return null;
        string[] user = ftp.UserInfo.Split(':');
        return new FtpFileService(ftp.Authority, Uri.UnescapeDataString(user[0]), Uri.UnescapeDataString(user.Length > 1 ? user[1] : ""), ftp.AbsolutePath);
    }

    private void IdleCheckTimer(object state)
    {
        // Lock order is m_Timer, then ftpClient, then m_ConnectionLock; Connect and Dispose take
        // ftpClient before m_ConnectionLock, so keep this order to avoid deadlock.
        lock (m_Timer)
        {
            lock (ftpClient)
            {
                if (ftpClient.Connected)
                {
                    // Has it been longer than DISCONNECT_TIMEOUT since we
                    // last used the connection?
                    if (DateTime.Now.Subtract(m_LastUsed).TotalMilliseconds >= IDLEDISCONNECT_TIMEOUT)
                    {
                        lock (m_ConnectionLock)
                        {
                            // if so, then lets disconnect..
                            try
                            {
                                ftpClient.Quit();
                            }
                            catch (Exception) { }
                        }
                    }
                }
            }

            // Re-arming inside the lock keeps the idle check running for the life of the object,
            // even after a disconnect.
            m_Timer.Change(IDLECHECK_INTERVALL, -1);
        }
    }

    private DateTime m_LastUsed = DateTime.Now;

    private void UpdateLastUsed()
    {
        m_LastUsed = DateTime.Now;
    }

    private object m_ConnectionLock = new object();

    /// <summary>
    /// Connects and logs in only when not already connected and a root is set; a null root makes
    /// this a no-op that returns false. Always refreshes the idle timestamp.
    /// </summary>
    private bool Connect()
    {
        lock (ftpClient)
        {
            if (!Connected && (m_root != null))
            {
                lock (m_ConnectionLock)
                {
                    ftpClient.Connect();
                }

                try
                {
                    ftpClient.Login(m_UserName, m_Password);
                    ftpClient.TransferType = FTPTransferType.BINARY;
                }
                catch (EnterpriseDT.Net.Ftp.FTPAuthenticationException ex)
                {
                    lock (m_ConnectionLock)
                    {
                        try
                        {
                            ftpClient.Quit();
                        }
                        catch (Exception) { }
                    }
                    // Only authentication failures are wrapped; connection errors from Connect
                    // propagate unchanged.
                    throw new FtpException("Could not login", ex);
                }

                // An empty root means "use the login directory", so it is resolved from the
                // server's working directory after the first login.
                if (m_root == "")
                {
                    SetFTPRoot(ftpClient.Pwd());
                }
            }

            UpdateLastUsed();

            return Connected;
        }
    }

    /// <summary>
    /// Normalizes a root to "/a/b" form, with either slash kind accepted and empty segments
    /// dropped. "" is kept as is, so Connect resolves it later; "\\" or "/" becomes "/".
    /// </summary>
    private void SetFTPRoot(string root)
    {
        if (root == "")
        {
            m_root = root;
            return;
        }
        if (root == null)
        {
            throw new System.IO.DirectoryNotFoundException("The root cannot be set to null");
        }
        string[] pathSplit = root.Split(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
        pathSplit = RemoveEmptyString(pathSplit);

        m_root = "/";
        bool containsRoot = false;
        foreach (string s in pathSplit)
        {
            m_root += s + "/";
            containsRoot = true;
        }

        if (containsRoot)
        {
            // Drops the trailing slash added by the loop, e.g. "/a/b/" becomes "/a/b"; a root with
            // no segments stays "/".
            m_root = m_root.Substring(0, m_root.Length - 1);
        }
    }

    static private string[] RemoveEmptyString(string[] pathSplit)
    {
        List<string> paths = new List<string>();
        foreach (string s in pathSplit)
        {
            if (s.Length > 0)
                paths.Add(s);
        }
        return paths.ToArray();
    }

    /// <summary>
    /// Joins a relative path onto the root with "/" separators, e.g. root "/data" and path
    /// "x\\y.txt" give "/data/x/y.txt"; a null path gives the root with a trailing slash.
    /// </summary>
    private string GetFTPFullPath(string path)
    {
        string localFtpPath = m_root.EndsWith("/", StringComparison.OrdinalIgnoreCase) ? m_root : m_root + "/";

        if (path == null)
            return localFtpPath;

        string[] pathSplit = path.Split(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
        pathSplit = RemoveEmptyString(pathSplit);
        bool containsRoot = false;
        foreach (string s in pathSplit)
        {
            localFtpPath += s + "/";
            containsRoot = true;
        }

        if (containsRoot)
        {
            localFtpPath = localFtpPath.Substring(0, localFtpPath.Length - 1);
        }

        return localFtpPath;
    }

    /// <summary>
    /// A transfer in progress counts as use, so long transfers keep the idle timer from closing the
    /// connection.
    /// </summary>
    private void ftpClient_BytesTransferred(object sender, EnterpriseDT.Net.Ftp.BytesTransferredEventArgs e)
    {
        UpdateLastUsed();

        if (privateByteTransferedEvent != null)
        {
            ByteTransferredEventArgs args = new ByteTransferredEventArgs(e.RemoteFile, e.ByteCount);
            privateByteTransferedEvent(this, args);
        }
    }

    public override void SetRoot(string root)
    {
        SetFTPRoot(root);
        OnRootChanged(new RootChangedEventArgs(m_root));
    }

    /// <summary>
    /// Number of subscribers to ByteTransferred; the handler on ftpClient is attached only when
    /// this goes from 0 to 1 and detached when it returns to 0.
    /// </summary>
    private int connectedToEventCount = 0;
    private System.Threading.Timer m_Timer;
    public override event EventHandler<ByteTransferredEventArgs> ByteTransferred
    {
        add
        {
            privateByteTransferedEvent += value;

            lock (this)
            {
                if (connectedToEventCount == 0)
                {
                    ftpClient.BytesTransferred += new BytesTransferredHandler(ftpClient_BytesTransferred);
                }

                connectedToEventCount++;

            }
        }
        remove
        {
            privateByteTransferedEvent -= value;

            lock (this)
            {
                // Removing a handler that was never added still decrements the count, which can
                // drop it below zero.
                connectedToEventCount--;
                if (connectedToEventCount == 0)
                {
                    ftpClient.BytesTransferred -= new BytesTransferredHandler(ftpClient_BytesTransferred);
                }
            }
        }
    }

    public override string CommunicationType
    {
        get
        {
            return "FTP";
        }
    }

    public override bool Connected
    {
        get { return ftpClient.Connected; }
    }

    public override Collection<FileSystemInfo> GetDir(string path)
    {
        try
        {
            if (CheckValidPath(path))
            {
                Connect();

                FTPFile[] resultFiles = null;
                lock (ftpClient)
                {
                    // Lists by changing into the directory and listing the current one; both steps
                    // stay under one lock so no other call can change the working directory
                    // between them.
                    ftpClient.ChDir(GetFTPFullPath(path));
                    resultFiles = ftpClient.DirDetails("");
                    UpdateLastUsed();
                }

                return ConvertToFileSystemInfo(resultFiles);
            }

            // An invalid path yields null, not an empty collection.
            return null;
        }
        catch (Exception ex)
        {
            // The exception is logged with the host and rethrown unchanged.
            Log.Msg(Log.Severity.Error, ftpClient.RemoteHost, "GetDir({0}) has thrown an exception", path);
            Log.Exception(ex);
            throw;
        }
    }

    public override void DeleteFile(string path)
    {
        if (CheckValidPath(path))
        {
            Connect();

            if (FileExists(path))
            {
                lock (ftpClient)
                {
                    ftpClient.Delete(GetFTPFullPath(path));
                    UpdateLastUsed();
                }
            }
        }
    }

    public override bool FileExists(string path)
    {
        bool result = false;
        if (CheckValidPath(path))
        {
            Connect();
            lock (ftpClient)
            {
                result = ftpClient.Exists(GetFTPFullPath(path));
                UpdateLastUsed();
            }
        }

        return result;
    }

    public override void CreateDirectory(string path)
    {
        if (CheckValidPath(path))
        {
            Connect();

            lock (ftpClient)
            {
                ftpClient.MkDir(GetFTPFullPath(path));
                UpdateLastUsed();
            }
        }
    }

    public override void DeleteDirectory(string path)
    {
        if (CheckValidPath(path))
        {
            Connect();
            if (DirectoryExists(path))
            {
                // Contents are listed first because the directory must be empty before RmDir;
                // subdirectories are removed recursively, depth first.
                Collection<FileSystemInfo> resultFiles = GetDir(path);

                if (resultFiles.Count == 0)
                {
                    lock (ftpClient)
                    {
                        ftpClient.RmDir(GetFTPFullPath(path));
                        UpdateLastUsed();
                    }
                }
                else
                {
                    foreach (FileSystemInfo fileInfo in resultFiles)
                    {
                        if (fileInfo.IsDirectory)
                            DeleteDirectory(fileInfo.Path);
                        else
                            DeleteFile(fileInfo.Path);
                    }

                    lock (ftpClient)
                    {
                        ftpClient.RmDir(GetFTPFullPath(path));
                        UpdateLastUsed();
                    }
                }
            }
        }
    }

    public override bool DirectoryExists(string path)
    {
        if (CheckValidPath(path))
        {
            try
            {
                Connect();
                lock (ftpClient)
                {
                    // Existence is tested by changing into the directory; the reply code 550 tells
                    // "not found" from other failures, which are rethrown.
                    ftpClient.ChDir(GetFTPFullPath(path));
                    UpdateLastUsed();
                    return true;
                }
            }
            catch (EnterpriseDT.Net.Ftp.FTPException ex)
            {
                if (ex.ReplyCode == 550 || ex.Message.Contains("CWD failed") || ex.Message.ToLower().Contains("directory non existent"))
                {
                    return false;
                }

                throw;
            }
        }
        return false;
    }

    private bool DirExist(string folder, string pathToCheckFor)
    {
        Collection<FileSystemInfo> allPathsInFolder = GetDir(folder, null, SearchOption.AllDirectories);

        foreach (FileSystemInfo fileInfo in allPathsInFolder)
        {
            if (fileInfo.IsDirectory && fileInfo.ComparePath(pathToCheckFor))
                return true;
        }

        return false;
    }

    public override void Rename(string oldPath, string newPath)
    {
        if (CheckValidPath(oldPath) && CheckValidPath(newPath))
        {
            Connect();

            // A missing source file makes the rename a silent no-op.
            if (FileExists(oldPath))
            {
                lock (ftpClient)
                {
                    ftpClient.Rename(GetFTPFullPath(oldPath), GetFTPFullPath(newPath));
                    UpdateLastUsed();
                }
            }
        }
    }

    public override void RenameDir(string oldPath, string newPath)
    {
        if (CheckValidPath(oldPath) && CheckValidPath(newPath))
        {
            Connect();

            if (DirectoryExists(oldPath))
            {
                lock (ftpClient)
                {
                    ftpClient.Rename(GetFTPFullPath(oldPath), GetFTPFullPath(newPath));
                    UpdateLastUsed();
                }
            }
        }
    }

    public override Stream GetFile(string path)
    {
        MemoryStream ms = new MemoryStream();
        if (CheckValidPath(path))
        {
            Connect();

            // A path that ends in a separator has no file name and yields null.
            if (System.IO.Path.GetFileName(path).Length == 0)
                return null;

            if (!FileExists(path))
                return null;

            byte[] data = null;
            lock (ftpClient)
            {
                data = ftpClient.Get(GetFTPFullPath(path));
                UpdateLastUsed();
            }
            ms.Write(data, 0, data.Length);
            ms.Seek(0, System.IO.SeekOrigin.Begin);
        }
        // An invalid path returns an empty stream, while a missing file returns null.
        return ms;
    }

    public override void Put(string path, Stream stream)
    {
        if (CheckValidPath(path))
        {
            Connect();

            // A null stream writes a zero-length file.
            if (stream == null) // Create an empty file
            {
                lock (ftpClient)
                {
                    ftpClient.Put(new byte[0], GetFTPFullPath(path));
                    UpdateLastUsed();
                }
            }
            else
            {
                // The whole stream is read into memory from position 0, so it must be seekable and
                // report its Length.
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                byte[] data = new byte[stream.Length];
                stream.Read(data, 0, data.Length);
                lock (ftpClient)
                {
                    ftpClient.Put(data, GetFTPFullPath(path));
                    UpdateLastUsed();
                }
            }
        }
    }

    private Collection<FileSystemInfo> ConvertToFileSystemInfo(FTPFile[] files)
    {
        Collection<FileSystemInfo> results = new Collection<FileSystemInfo>();

        foreach (FTPFile file in files)
        {
            string path = file.Path;
            // Skips entries whose path ends in ".", such as "." and "..".
            if (path.EndsWith(".", StringComparison.OrdinalIgnoreCase))
                continue;

            if (m_root != "/")
            {
                // Strips the leading root text from the path, making it relative to
                // the root as GetFTPFullPath expects.
                if (path.StartsWith(m_root, StringComparison.Ordinal))
                    path = path.Substring(m_root.Length);
            }
            results.Add(new FileSystemInfo(file.Size,
                file.Name,
                path,
                file.LastModified,
                file.Dir
                ));
        }

        return results;
    }

    #region IDisposable Members
    /// <summary>
    /// Disposes resources allocated by the
    /// FtpFileService.
    /// </summary>
    public override void Dispose()
    {
        lock (ftpClient)
        {
            if (ftpClient.Connected)
            {
                lock (m_ConnectionLock)
                {
                    try
                    {
                        ftpClient.Quit();
                        Log.Msg(Log.Severity.Debug, ftpClient.RemoteHost, "FTP connection was closed by RobView because RV5 was shutdown.");
                    }
                    catch (Exception) { }
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// New credentials take effect on the next login; an open connection is not re-authenticated.
    /// </summary>
    public override void SetUserAndPassword(string user, string password)
    {
        m_UserName = user;
        m_Password = password;
    }
}
}
