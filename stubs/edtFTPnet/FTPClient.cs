// Stand-in for the edtFTPnet library (not served here): the FTP client members that
// DRAVEVIO.Robotics.Paint.IO.FileSystem.FTP (folder 067) calls, handing the work on to FluentFTP.
// RemoteHost may carry a port ("host:port"); without one the FTP port 21 is used.
using System;
using System.Collections.Generic;
using System.Text;
using FluentFTP;

namespace EnterpriseDT.Net.Ftp
{
    public enum FTPTransferType
    {
        ASCII,
        BINARY
    }

    /// <summary>
    /// A remote file or directory of a listing.
    /// </summary>
    public class FTPFile
    {
        public FTPFile(string path, string name, long size, DateTime lastModified, bool dir)
        {
            Path = path;
            Name = name;
            Size = size;
            LastModified = lastModified;
            Dir = dir;
        }

        /// <summary>
        /// The full remote path.
        /// </summary>
        public string Path { get; }

        public string Name { get; }

        public long Size { get; }

        public DateTime LastModified { get; }

        public bool Dir { get; }
    }

    public class BytesTransferredEventArgs : EventArgs
    {
        public BytesTransferredEventArgs(string remoteFile, long byteCount)
        {
            RemoteFile = remoteFile;
            ByteCount = byteCount;
        }

        public string RemoteFile { get; }

        /// <summary>
        /// The bytes of the file transferred so far.
        /// </summary>
        public long ByteCount { get; }
    }

    public delegate void BytesTransferredHandler(object sender, BytesTransferredEventArgs e);

    /// <summary>
    /// A failed transfer or command; ReplyCode is the server's reply code where there is one.
    /// </summary>
    public class FileTransferException : Exception
    {
        public FileTransferException(string message, int replyCode, Exception inner)
            : base(message, inner)
        {
            ReplyCode = replyCode;
        }

        public int ReplyCode { get; }
    }

    public class FTPException : FileTransferException
    {
        public FTPException(string message, int replyCode, Exception inner)
            : base(message, replyCode, inner)
        {
        }
    }

    public class FTPAuthenticationException : FTPException
    {
        public FTPAuthenticationException(string message, Exception inner)
            : base(message, 530, inner)
        {
        }
    }

    /// <summary>
    /// An FTP client: Connect, then Login opens the session; paths are remote paths.
    /// </summary>
    public class FTPClient
    {
        private FtpClient _client;
        private string _remoteHost;

        public event BytesTransferredHandler BytesTransferred;

        public Encoding ControlEncoding { get; set; }

        public string RemoteHost
        {
            get { return _remoteHost; }
            set { _remoteHost = value; }
        }

        public FTPTransferType TransferType { get; set; }

        public bool Connected
        {
            get { return _client != null && _client.IsConnected; }
        }

        /// <summary>
        /// Prepares the session with the server; it is opened by Login.
        /// </summary>
        public void Connect()
        {
            int port;
            string host = HostAndPort.Split(_remoteHost, 21, out port);
            _client = new FtpClient(host, port);
            if (ControlEncoding != null)
            {
                _client.Encoding = ControlEncoding;
            }
        }

        public void Login(string user, string password)
        {
            _client.Credentials = new System.Net.NetworkCredential(user, password);
            try
            {
                _client.Connect();
            }
            catch (FluentFTP.Exceptions.FtpAuthenticationException ex)
            {
                throw new FTPAuthenticationException(ex.Message, ex);
            }
            FtpDataType dataType = TransferType == FTPTransferType.BINARY ? FtpDataType.Binary : FtpDataType.ASCII;
            _client.Config.DownloadDataType = dataType;
            _client.Config.UploadDataType = dataType;
        }

        public void Quit()
        {
            _client.Disconnect();
        }

        public string Pwd()
        {
            return Run(() => _client.GetWorkingDirectory());
        }

        public void ChDir(string dir)
        {
            Run(() => { _client.SetWorkingDirectory(dir); return 0; });
        }

        /// <summary>
        /// The entries of dir, or of the working directory when dir is empty.
        /// </summary>
        public FTPFile[] DirDetails(string dir)
        {
            return Run(() =>
            {
                string path = string.IsNullOrEmpty(dir) ? _client.GetWorkingDirectory() : dir;
                List<FTPFile> files = new List<FTPFile>();
                foreach (FtpListItem item in _client.GetListing(path))
                {
                    files.Add(new FTPFile(item.FullName, item.Name, item.Size, item.Modified, item.Type == FtpObjectType.Directory));
                }
                return files.ToArray();
            });
        }

        public void Delete(string remoteFile)
        {
            Run(() => { _client.DeleteFile(remoteFile); return 0; });
        }

        public bool Exists(string remoteFile)
        {
            return Run(() => _client.FileExists(remoteFile));
        }

        public void MkDir(string dir)
        {
            Run(() => _client.CreateDirectory(dir, false));
        }

        public void RmDir(string dir)
        {
            Run(() => { _client.DeleteDirectory(dir); return 0; });
        }

        public void Rename(string from, string to)
        {
            Run(() => { _client.Rename(from, to); return 0; });
        }

        public byte[] Get(string remoteFile)
        {
            return Run(() =>
            {
                byte[] data;
                if (!_client.DownloadBytes(out data, remoteFile, 0, p => OnBytesTransferred(remoteFile, p.TransferredBytes)))
                {
                    throw new FTPException("Could not download " + remoteFile, 0, null);
                }
                return data;
            });
        }

        public void Put(byte[] bytes, string remoteFile)
        {
            Run(() => _client.UploadBytes(bytes, remoteFile, FtpRemoteExists.Overwrite, false, p => OnBytesTransferred(remoteFile, p.TransferredBytes)));
        }

        private void OnBytesTransferred(string remoteFile, long byteCount)
        {
            BytesTransferredHandler handler = BytesTransferred;
            if (handler != null)
            {
                handler(this, new BytesTransferredEventArgs(remoteFile, byteCount));
            }
        }

        /// <summary>
        /// A command the server refuses becomes an FTPException with the server's reply.
        /// </summary>
        private static T Run<T>(Func<T> command)
        {
            try
            {
                return command();
            }
            catch (FluentFTP.Exceptions.FtpCommandException ex)
            {
                int code;
                int.TryParse(ex.CompletionCode, out code);
                throw new FTPException(ex.CompletionCode + " " + ex.Message, code, ex);
            }
        }
    }

    /// <summary>
    /// Splits "host[:port]".
    /// </summary>
    internal static class HostAndPort
    {
        internal static string Split(string remoteHost, int defaultPort, out int port)
        {
            port = defaultPort;
            int colon = remoteHost.LastIndexOf(':');
            if (colon > 0 && remoteHost.IndexOf(':') == colon && int.TryParse(remoteHost.Substring(colon + 1), out port))
            {
                return remoteHost.Substring(0, colon);
            }
            port = defaultPort;
            return remoteHost;
        }
    }
}
