// Stand-in for the SFTP part of the edtFTPnet library (not served here): the SFTP client members
// that DRAVEVIO.Robotics.Paint.IO.FileSystem.FTP (folder 067) calls, handing the work on to SSH.NET.
// RemoteHost may carry a port ("host:port"); without one the SSH port 22 is used. The licence
// owner and key are kept as given: SSH.NET, which does the work, needs none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Renci.SshNet;
using Renci.SshNet.Common;
using Renci.SshNet.Sftp;

namespace EnterpriseDT.Net.Ssh
{
    public enum AuthenticationType
    {
        Password
    }
}

namespace EnterpriseDT.Net.Ftp.Ssh
{
    public enum SecureFTPServerValidationType
    {
        /// <summary>
        /// The server's host key is not checked.
        /// </summary>
        None
    }

    /// <summary>
    /// A failed SFTP command; the message is the server's.
    /// </summary>
    public class SFTPException : FileTransferException
    {
        public SFTPException(string message, Exception inner)
            : base(message, 0, inner)
        {
        }
    }

    /// <summary>
    /// An SFTP client authenticated with user name and password; paths are remote paths.
    /// </summary>
    public class SSHFTPClient
    {
        private SftpClient _client;

        public event BytesTransferredHandler BytesTransferred;

        public string LicenseOwner { get; set; }

        public string LicenseKey { get; set; }

        public SecureFTPServerValidationType ServerValidation { get; set; }

        public EnterpriseDT.Net.Ssh.AuthenticationType AuthenticationMethod { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public FTPTransferType TransferType { get; set; }

        public Encoding FilenameEncoding { get; set; }

        public string RemoteHost { get; set; }

        /// <summary>
        /// Connection timeout in milliseconds.
        /// </summary>
        public int Timeout { get; set; }

        public bool IsConnected
        {
            get { return _client != null && _client.IsConnected; }
        }

        public void Connect()
        {
            _client = new SftpClient(CreateConnectionInfo());
            _client.Connect();
        }

        /// <summary>
        /// Opens and closes a session with the current settings; throws if that fails.
        /// </summary>
        public void TestConnection()
        {
            using (SftpClient client = new SftpClient(CreateConnectionInfo()))
            {
                client.Connect();
                client.Disconnect();
            }
        }

        public void Quit()
        {
            _client.Disconnect();
        }

        public void ChDir(string dir)
        {
            Run(() => { _client.ChangeDirectory(dir); return 0; });
        }

        /// <summary>
        /// The names in the working directory.
        /// </summary>
        public string[] Dir()
        {
            return Run(() =>
            {
                List<string> names = new List<string>();
                foreach (ISftpFile file in _client.ListDirectory(_client.WorkingDirectory))
                {
                    names.Add(file.Name);
                }
                return names.ToArray();
            });
        }

        public FTPFile[] DirDetails()
        {
            return DirDetails(_client.WorkingDirectory);
        }

        public FTPFile[] DirDetails(string dir)
        {
            return Run(() =>
            {
                List<FTPFile> files = new List<FTPFile>();
                foreach (ISftpFile file in _client.ListDirectory(dir))
                {
                    files.Add(new FTPFile(file.FullName, file.Name, file.Length, file.LastWriteTime, file.IsDirectory));
                }
                return files.ToArray();
            });
        }

        public void Delete(string remoteFile)
        {
            Run(() => { _client.DeleteFile(remoteFile); return 0; });
        }

        /// <summary>
        /// True if the remote file exists (a directory does not count).
        /// </summary>
        public bool Exists(string remoteFile)
        {
            return Run(() => _client.Exists(remoteFile) && !_client.GetAttributes(remoteFile).IsDirectory);
        }

        public void MkDir(string dir)
        {
            Run(() => { _client.CreateDirectory(dir); return 0; });
        }

        public void RmDir(string dir)
        {
            Run(() => { _client.DeleteDirectory(dir); return 0; });
        }

        public void Rename(string from, string to)
        {
            Run(() => { _client.RenameFile(from, to); return 0; });
        }

        public byte[] Get(string remoteFile)
        {
            return Run(() =>
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    _client.DownloadFile(remoteFile, stream, count => OnBytesTransferred(remoteFile, (long)count));
                    return stream.ToArray();
                }
            });
        }

        public void Put(byte[] bytes, string remoteFile)
        {
            Run(() =>
            {
                using (MemoryStream stream = new MemoryStream(bytes))
                {
                    _client.UploadFile(stream, remoteFile, true, count => OnBytesTransferred(remoteFile, (long)count));
                }
                return 0;
            });
        }

        private ConnectionInfo CreateConnectionInfo()
        {
            int port;
            string host = HostAndPort.Split(RemoteHost, 22, out port);
            ConnectionInfo info = new ConnectionInfo(host, port, UserName, new PasswordAuthenticationMethod(UserName, Password));
            if (Timeout > 0)
            {
                info.Timeout = TimeSpan.FromMilliseconds(Timeout);
            }
            if (FilenameEncoding != null)
            {
                info.Encoding = FilenameEncoding;
            }
            return info;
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
        /// A command the server refuses becomes an SFTPException with the server's message.
        /// </summary>
        private static T Run<T>(Func<T> command)
        {
            try
            {
                return command();
            }
            catch (SftpException ex)
            {
                throw new SFTPException(ex.Message, ex);
            }
        }
    }
}
