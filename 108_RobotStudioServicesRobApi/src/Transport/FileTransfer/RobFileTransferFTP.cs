/*
 * Implements file transfer over FTP for RobApi1 controller connections. Each operation builds an
 * FtpWebRequest through CreateFtpRequest, which strips "ctrl:", expands device placeholders
 * through FileTransferHelper, and shares one connection group per instance. Downloads and
 * FileExists go through RetryFtpOperation, which counts the command on the connection and retries
 * transient failures for minutes. Uploads, deletes, renames and directory operations run once.
 * CancellationableFtpWebRequest lets a CancellationToken abort deletes and listings, listings are
 * parsed from Unix-style lines into RobFileInfo, and copies are sent as controller commands
 * instead of FTP transfers.
 */
using RobotStudio.Services.RobApi.Internal;
using RobotStudio.Services.RobApi.RobApi1;
using RobotStudio.Services.RobApi.RWS;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Transport.FileTransfer
{
    /// <summary>
    /// Cancelling the token aborts the wrapped request. Dispose removes the callback, so it must
    /// run once the request is finished.
    /// </summary>
    public sealed class CancellationableFtpWebRequest : IDisposable
    {
        private FtpWebRequest _ftpWebRequest;
        private CancellationTokenRegistration _cancellationTokenRegistration;

        public FtpWebRequest FtpWebRequest
        {
            get { return _ftpWebRequest; }
        }

        public CancellationableFtpWebRequest(FtpWebRequest ftpWebRequest, CancellationToken cancellationToken)
        {
            _ftpWebRequest = ftpWebRequest;

            // CancellationToken.None can never be cancelled, so nothing is registered, and
            // disposing the default registration does nothing.
            if (cancellationToken != CancellationToken.None)
            {
                _cancellationTokenRegistration = cancellationToken.Register(() =>
                {
                    try
                    {
                        // Abort makes a pending GetResponse on this request fail with a
                        // WebException whose status is RequestCanceled.
                        ftpWebRequest.Abort();
                    }
                    catch (WebException ex)
                    {
                        // A RequestCanceled error raised by Abort itself is ignored, and any other
                        // status is rethrown from the callback.
                        if (ex.Status != WebExceptionStatus.RequestCanceled)
                        {
                            throw;
                        }
                    }
                });
            }
        }

        public void Dispose()
        {
            _cancellationTokenRegistration.Dispose();
        }
    }

    [ExcludeFromCodeCoverage]
    internal class RobFileTransferFTP : IRobFileTransfer
    {
        private static Encoding _encodingLatin1 = Encoding.GetEncoding("iso-8859-1");

        private NetworkCredential _cred = new NetworkCredential();
        private RobControllerConnectionRobApi1 _conn;
        /// <summary>
        /// Eight hex characters of a new GUID. Every request from this instance shares this group,
        /// so keep-alive connections are reused within the instance and not across instances.
        /// </summary>
        private string _connectionGroupName = Guid.NewGuid().ToString("N").Substring(0, 8);

        internal RobFileTransferFTP(RobControllerConnectionRobApi1 conn, NetworkCredential cred)
        {
            _conn = conn;
            _cred = cred;
        }

        private CancellationableFtpWebRequest CreateCancellationableFtpRequest(string path, CancellationToken cancellationToken, bool binary = true)
        {
            return new CancellationableFtpWebRequest(CreateFtpRequest(path, binary), cancellationToken);
        }

        private FtpWebRequest CreateFtpRequest(string path, bool binary = true)
        {
            if (path.StartsWith("ctrl:"))
            {
                path = path.Substring(5);
            }

            path = FileTransferHelper.ExpandEnvironmentVariables(_conn, path);

            var ftpReq = (FtpWebRequest)WebRequest.Create("ftp://" + _conn.ControllerInfo.IPAddress + "/%2f" + Uri.EscapeDataString(path));
            ftpReq.Credentials = _cred;
            ftpReq.UsePassive = true;
            ftpReq.KeepAlive = true;
            ftpReq.ConnectionGroupName = _connectionGroupName;
            // Every caller in this class keeps the default binary mode.
            ftpReq.UseBinary = binary;
            ftpReq.Proxy = null;
            return ftpReq;
        }

        private Task<T> RetryFtpOperation<T>(Func<T> op)
        {
            return RetryFtpOperation<T>(op, CancellationToken.None);
        }

        /// <summary>
        /// The operation runs on a task. The command count is raised before the attempt and lowered
        /// in finally, so it stays balanced when the operation throws or is cancelled.
        /// </summary>
        private Task<T> RetryFtpOperation<T>(Func<T> op, CancellationToken ct)
        {
            return Task.Factory.StartNew(() =>
            {
                _conn.IncrementCommandCount(1);
                try
                {
                    return RetryFtpOperationInner<T>(op, ct);
                }
                finally
                {
                    _conn.IncrementCommandCount(-1);
                }
            });
        }

        private T RetryFtpOperationInner<T>(Func<T> op, CancellationToken ct)
        {
            // Detect any network downtimes during file transfer and retry automatically before failing
            WebException finalex = null;

            // There are up to 60 attempts, and each failed attempt waits 6 × 500 ms = 3 s. The
            // worst case is therefore about 180 s of waiting before the last error is thrown.
            for (int i = 0; i < 60; i++)
            {
                if (ct.IsCancellationRequested)
                {
                    // Cancellation returns default(T), such as null or false, instead of throwing,
                    // so callers cannot tell it apart from an empty result.
                    return default(T);
                }

                try
                {
                    var ret = op();
                    return ret;
                }
                catch (WebException ex)
                {
                    // An aborted request is never retried and surfaces as
                    // OperationCanceledException.
                    if (ex.Status == WebExceptionStatus.RequestCanceled)
                    {
                        throw new OperationCanceledException();
                    }

                    var resp = ex.Response as FtpWebResponse;

                    if (resp != null)
                    {
                        // These replies blame the file, the name, disk space, the account or the
                        // command itself, so retrying cannot help. They propagate at once through
                        // a plain rethrow.
                        if (resp.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable
                            || resp.StatusCode == FtpStatusCode.AccountNeeded
                            || resp.StatusCode == FtpStatusCode.ActionNotTakenInsufficientSpace
                            || resp.StatusCode == FtpStatusCode.ActionNotTakenFilenameNotAllowed
                            || resp.StatusCode == FtpStatusCode.ArgumentSyntaxError
                            || resp.StatusCode == FtpStatusCode.CommandSyntaxError)
                        {
                            throw;
                        }
                    }

                    // Any other WebException, including one with no FTP response such as a
                    // connection failure, is kept and retried. Exceptions that are not
                    // WebException are not caught and fail at once.
                    finalex = ex;

                    var message = resp != null ? resp.StatusCode.ToString() : ex.Message;
                    System.Diagnostics.Trace.WriteLine($"FTP: retrying in 3s. Reason={message}");
                    for (int delay = 0; delay < 6; delay++)
                    {
                        if (ct.IsCancellationRequested)
                        {
                            return default(T);
                        }

                        Thread.Sleep(500);
                    }
                }
            }

            // Reaching this point takes 60 caught failures, so finalex is always set.
            throw finalex;
        }

        /// <summary>
        /// The whole file is decoded with the given encoding, or Latin-1 when it is null. Binary
        /// mode delivers the bytes unaltered for the decoder.
        /// </summary>
        public Task<string> GetText(string remoteFile, Encoding encoding = null)
        {
            // Note: Some controllers (VC) have trouble with text files over FTP, so we always set UseBinary=true
            return RetryFtpOperation<string>(() =>
            {
                var ftpReq = CreateFtpRequest(remoteFile);
                ftpReq.UseBinary = true;
                ftpReq.Method = WebRequestMethods.Ftp.DownloadFile;

                using (var resp = ftpReq.GetResponse())
                {
                    using (var snoop = resp.GetResponseStream())
                    using (var stream = new StreamReader(snoop, encoding ?? _encodingLatin1))
                    {
                        var text = stream.ReadToEnd();
                        return text;
                    }
                }
            });
        }
        /// <summary>
        /// The entire file is buffered in memory before the array is returned.
        /// </summary>
        public Task<byte[]> GetBytes(string remoteFile)
        {
            return RetryFtpOperation<byte[]>(() =>
            {
                var ftpReq = CreateFtpRequest(remoteFile);
                ftpReq.UseBinary = true;
                ftpReq.Method = WebRequestMethods.Ftp.DownloadFile;

                using (var resp = ftpReq.GetResponse())
                using (var responseStream = resp.GetResponseStream())
                using (var memoryStream = new System.IO.MemoryStream())
                {
                    FileUtils.CopyStream(responseStream, memoryStream, null, null, CancellationToken.None);
                    return memoryStream.ToArray();
                }
            });
        }
        /// <summary>
        /// With numBytes 0 the buffer is empty, the loop never reads, and the empty buffer is
        /// returned. With numBytes 100 and a 40-byte file, a 40-byte array comes back.
        /// </summary>
        public Task<byte[]> GetBytes(string remoteFile, int numBytes)
        {
            return RetryFtpOperation<byte[]>(() =>
            {
                var ftpReq = CreateFtpRequest(remoteFile);
                ftpReq.UseBinary = true;
                ftpReq.Method = WebRequestMethods.Ftp.DownloadFile;

                using (var resp = ftpReq.GetResponse())
                using (var responseStream = resp.GetResponseStream())
                using (var memoryStream = new System.IO.MemoryStream())
                {
                    // Reads until numBytes are received or the file ends, so the result is shorter
                    // than numBytes only for a shorter file. A short result is trimmed to the count
                    // actually read.
                    byte[] buffer = new byte[numBytes];
                    int ret = 0, n;
                    // Read may return fewer bytes than requested, so the loop keeps reading at
                    // offset ret until numBytes is reached or Read returns 0 at end of file.
                    while (ret < numBytes && (n = responseStream.Read(buffer, ret, numBytes - ret)) > 0)
                        ret += n;
                    if(ret == numBytes)
                    {
                        return buffer;
                    }
                    else
                    {
                        return buffer.Take(ret).ToArray();
                    }
                }
            });
        }
        /// <summary>
        /// The response stream is returned open and is not disposed here, so the caller must
        /// dispose it. The retry covers only opening the download, not errors during later reads.
        /// </summary>
        public Task<Stream> GetStream(string remoteFile)
        {
            return RetryFtpOperation<Stream>(() =>
            {
                var ftpReq = CreateFtpRequest(remoteFile);
                ftpReq.Method = WebRequestMethods.Ftp.DownloadFile;
                var resp = ftpReq.GetResponse();
                var responseStream = resp.GetResponseStream();
                return responseStream;
            });
        }

        /// <summary>
        /// Runs once with no retry. The text is written with the given encoding, or Latin-1 when it
        /// is null.
        /// </summary>
        public Task PutText(string remoteFile, string text, Encoding encoding)
        {
            // Note Encoding == UTF-8 is currently not implemented by G11.
            //      We therefore need to use Encoding 8-bit ANSI encoding. This is equivalent to
            //      Encoding = "iso-8859-1"
            return Task.Run(() =>
            {
                var ftpReq = CreateFtpRequest(remoteFile);
                ftpReq.Method = WebRequestMethods.Ftp.UploadFile;
                
                using (var respStream = ftpReq.GetRequestStream())
                using (var stream = new StreamWriter(respStream, encoding ?? _encodingLatin1))
                {
                    stream.Write(text);
                }
                // The request stream must be closed first, which the using block above does. This
                // call then finishes the upload and raises any FTP failure as a WebException.
                using (var resp = ftpReq.GetResponse())
                {
                    // Ignore response
                }
            });
        }

        /// <summary>
        /// Passing CancellationToken.None makes the task start even when ct is already cancelled.
        /// Cancellation works only by aborting the FTP request, and it surfaces as the exception
        /// from GetResponse.
        /// </summary>
        public Task DeleteFile(string remoteFile, CancellationToken ct)
        {
            // Note: We use Task.Run instead of Task.Factory.StartNew in this case,
            // since StartNew does not properly run the task on a separate thread.
            return Task.Run(() =>
            {
                using (var ftpReq = CreateCancellationableFtpRequest(remoteFile, ct))
                {
                    ftpReq.FtpWebRequest.Method = WebRequestMethods.Ftp.DeleteFile;
                    using (var resp = ftpReq.FtpWebRequest.GetResponse())
                    {
                        // Ignore response
                    }
                }
            }, CancellationToken.None);
        }

        /// <summary>
        /// Runs once, with no retry and no cancellation.
        /// </summary>
        public Task CreateDirectory(string remotePath)
        {
            return Task.Factory.StartNew(() =>
            {
                var ftpReq = CreateFtpRequest(remotePath);
                ftpReq.Method = WebRequestMethods.Ftp.MakeDirectory;
                using (var resp = ftpReq.GetResponse())
                {
                    // Ignore response
                }
            });
        }

        /// <summary>
        /// Works like DeleteFile but issues the remove-directory command on a single path.
        /// RemoveDirectoryRecursive relies on it for whole trees.
        /// </summary>
        public Task RemoveDirectory(string remotePath, CancellationToken ct)
        {
            return Task.Run(() =>
            {
                using (var ftpReq = CreateCancellationableFtpRequest(remotePath, ct))
                {
                    ftpReq.FtpWebRequest.Method = WebRequestMethods.Ftp.RemoveDirectory;
                    using (var resp = ftpReq.FtpWebRequest.GetResponse())
                    {
                        // Ignore response
                    }
                }
            }, CancellationToken.None);
        }

        /// <summary>
        /// pathsToDelete is used as a breadth-first queue. Each directory is listed, its files are
        /// deleted at once, and its subdirectories are appended to the queue.
        /// </summary>
        public Task RemoveDirectoryRecursive(string remotePath, CancellationToken ct)
        {
            return Task.Run(() =>
            {
                List<string> pathsToDelete = new List<string>();
                pathsToDelete.Add(remotePath);

                int index = 0;
                while (index < pathsToDelete.Count)
                {
                    var curPath = pathsToDelete[index++];

                    foreach (var fi in ListDirectoryInternal(curPath, ct))
                    {
                        if (fi.IsDirectory)
                        {
                            // fi.Path already joins the listed directory, a '/' and the entry
                            // name.
                            pathsToDelete.Add(fi.Path);
                        }
                        else
                        {
                            using (var ftpReq = CreateCancellationableFtpRequest(fi.Path, ct))
                            {
                                ftpReq.FtpWebRequest.Method = WebRequestMethods.Ftp.DeleteFile;
                                var resp = ftpReq.FtpWebRequest.GetResponse();
                                // Ignore response
                            }
                        }
                    }
                }

                // Every child is queued after its parent, so the reversed order removes the
                // deepest directories first and remotePath last. For example, root, root/a,
                // root/b, root/a/c becomes c, b, a, root.
                pathsToDelete.Reverse();

                foreach (var delPath in pathsToDelete)
                {
                    using (var ftpReq = CreateCancellationableFtpRequest(delPath, ct))
                    {
                        ftpReq.FtpWebRequest.Method = WebRequestMethods.Ftp.RemoveDirectory;
                        var resp = ftpReq.FtpWebRequest.GetResponse();
                        // Ignore response
                    }
                }
            }, CancellationToken.None);
        }

        public Task<RobFileInfo[]> ListDirectory(string remotePath)
        {
            return ListDirectory(remotePath, CancellationToken.None, null);
        }
        /// <summary>
        /// searchPattern is appended to the directory path and sent to the server as part of the
        /// listing request.
        /// </summary>
        public Task<RobFileInfo[]> ListDirectory(string remotePath, CancellationToken ct, string searchPattern)
        {
            return Task.Run(() =>
            {
                return ListDirectoryInternal(remotePath, ct, searchPattern);
            });
        }

        /// <summary>
        /// newName is passed to RenameTo exactly as given, without stripping "ctrl:" or expanding
        /// placeholders.
        /// </summary>
        public Task RenameFile(string remotePath, string newName)
        {
            return Task.Factory.StartNew(() =>
            {
                var ftpReq = CreateFtpRequest(remotePath);
                ftpReq.Method = WebRequestMethods.Ftp.Rename;
                ftpReq.RenameTo = newName;
                using (var resp = ftpReq.GetResponse())
                {
                    // Ignore response
                }
            });
        }

        /// <summary>
        /// The path is split at its last '/'. For example, "(HOME$)/dir/a.mod" lists "(HOME$)/dir"
        /// and looks for a file, not a directory, named "a.mod" in any case. The lookup is retried
        /// like a download.
        /// </summary>
        public Task<bool> FileExists(string remoteFile)
        {
            return RetryFtpOperation<bool>(() =>
            {
                int idx = remoteFile.LastIndexOf('/');
                string path = remoteFile.Substring(0, idx);
                string fn = remoteFile.Substring(idx + 1);
                return ListDirectoryInternal(path).Where(fi => !fi.IsDirectory).Any(fi => String.Equals(fi.Name, fn, StringComparison.OrdinalIgnoreCase));
            });
        }

        /// <summary>
        /// Matches Unix "ls -l" style lines: a 10-character permission string, link count, owner,
        /// group, size, month name, day, and either a time or a year, then a name that may contain
        /// spaces. ExplicitCapture keeps only the named groups, so a match has 10 groups (group 0
        /// plus the nine named ones).
        /// </summary>
        private static System.Text.RegularExpressions.Regex _listRegex = new Regex(@"(?<perm>[\-\w]{10})\s+(?<links>\d+)\s+(?<owner>\w+)\s+(?<group>\w+)\s+(?<size>\d+)\s+(?<month>\w+)\s+(?<day>\d+)\s+(?<tmyr>\S+)\s+(?<name>\S.*)$", RegexOptions.ExplicitCapture);

        private static Dictionary<string, int> _monthNames;
        /// <summary>
        /// Fills the case-insensitive map from month abbreviation to month number, 1 to 12, once
        /// for the type.
        /// </summary>
        static RobFileTransferFTP()
        {
            _monthNames = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            var monthNames = new List<string>(new string[] {"Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"});

            for (int m = 0; m < monthNames.Count; ++m)
            {
                _monthNames.Add(monthNames[m], m + 1);
            }
        }

        /// <summary>
        /// Not retried. An empty path or a bare "ctrl:" gives false. The exact, case-sensitive
        /// names "(HOME$)", "(INTERNAL$)" and "(TEMP$)" give true without contacting the
        /// controller. Any other path is checked by listing its parent, or against the storage
        /// devices for a top-level path.
        /// </summary>
        public Task<bool> DirectoryExists(string remotePath)
        {
            return Task.Factory.StartNew(() =>
            {
                if (String.IsNullOrEmpty(remotePath) || remotePath.Trim('/', ' ', '\\').Equals("ctrl:", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                if (remotePath.StartsWith("ctrl:"))
                {
                    remotePath = remotePath.Substring(5);
                }

                // Trailing slashes are removed so that "(HOME$)/" matches above and the last '/'
                // separates the final name.
                remotePath = remotePath.TrimEnd('/');

                if (String.Equals(remotePath, "(HOME$)", StringComparison.Ordinal))
                {
                    return true;
                }

                if (String.Equals(remotePath, "(INTERNAL$)", StringComparison.Ordinal))
                {
                    return true;
                }

                if (String.Equals(remotePath, "(TEMP$)", StringComparison.Ordinal))
                {
                    return true;
                }

                int idx = remotePath.LastIndexOf('/');

                // A path whose only '/' is at the start, such as "/hd0a", is treated as a storage
                // device. It matches a visible device whose name, with trailing '/' removed,
                // equals the path in any case.
                if (idx == 0)
                {
                    var disks = _conn.Controller.GetStorageDevices().Result;
                    return disks.Any(d => d.ShowDevice && String.Equals(d.DeviceName.TrimEnd('/'), remotePath, StringComparison.OrdinalIgnoreCase));
                }
                else
                {
                    string path = remotePath.Substring(0, idx);
                    string folderName = remotePath.Substring(idx + 1);
                    try
                    {
                        return ListDirectoryInternal(path).Where(fi => fi.IsDirectory).Any(fi => String.Equals(fi.Name, folderName, StringComparison.OrdinalIgnoreCase));
                    }
                    catch (WebException ex)
                    {
                        var resp = ex.Response as FtpWebResponse;
                        if (resp != null)
                        {
                            // A 550 reply when listing the parent means the parent does not exist,
                            // so the folder cannot exist either.
                            if (resp.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
                            {
                                return false;
                            }
                        }

                        throw;
                    }
                }
            });
        }

        private RobFileInfo[] ListDirectoryInternal(string remotePath, string searchPattern = null)
        {
            return ListDirectoryInternal(remotePath, CancellationToken.None, searchPattern);
        }

        private RobFileInfo[] ListDirectoryInternal(string remotePath, CancellationToken ct, string searchPattern = null)
        {
            if (!remotePath.EndsWith("/"))
            {
                remotePath += "/";
            }

            var ret = new List<RobFileInfo>();

            using (var ftpReq = CreateCancellationableFtpRequest(remotePath + searchPattern, ct))
            {
                ftpReq.FtpWebRequest.Method = WebRequestMethods.Ftp.ListDirectoryDetails;

                using (var resp = ftpReq.FtpWebRequest.GetResponse())
                using (var respStream = resp.GetResponseStream())
                using (var stream = new System.IO.StreamReader(respStream, _encodingLatin1))
                {
                    while (!stream.EndOfStream)
                    {
                        string line = stream.ReadLine();
                        var m = _listRegex.Match(line);
                        if (m.Success && m.Groups.Count == 10)
                        {
                            var fileName = m.Groups["name"].Value;
                            // The self and parent entries are excluded so that callers, including
                            // the recursive delete, never walk back up the tree.
                            if (fileName == "." || fileName == "..")
                            {
                                continue;
                            }

                            var attr = m.Groups["perm"].Value;
                            // A leading 'd' marks a directory. When the third character, the
                            // owner's write bit, is not 'w', the entry is read-only.
                            bool isDirectory = attr[0] == 'd';
                            bool isReadOnly = attr[2] != 'w';

                            DateTime modified;
                            int month;
                            // An unknown month name falls back to January instead of failing the
                            // listing.
                            if (!_monthNames.TryGetValue(m.Groups["month"].Value, out month))
                            {
                                month = 1;
                            }
                            int day = Int32.Parse(m.Groups["day"].Value);
                            string tmyr = m.Groups["tmyr"].Value;
                            // The "HH:mm" form carries no year, so the current local year is
                            // assumed. For example, "Mar 5 14:07" becomes 5 March of this year at
                            // 14:07:00, and a year form such as "2019" gives midnight on that day.
                            if (tmyr.Contains(':'))
                            {
                                var t = tmyr.Split(':');
                                var now = DateTime.Now;
                                modified = new DateTime(now.Year, month, day, Int32.Parse(t[0]), Int32.Parse(t[1]), 0);
                            }
                            else
                            {
                                modified = new DateTime(Int32.Parse(tmyr), month, day);
                            }
                            ret.Add(new RobFileInfo
                            {
                                Path = remotePath + fileName,
                                IsDirectory = isDirectory,
                                IsReadOnly = isReadOnly,
                                Size = Int64.Parse(m.Groups["size"].Value),
                                Modified = modified
                            });
                        }
                    }
                }
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Copies run on the controller itself through a "Set" command, so no file data passes over
        /// FTP.
        /// </summary>
        public Task CopyFile(string sourcePath, string destPath)
        {
            return CopyFileOrDirectory("CopyFile", sourcePath, destPath);
        }

        public Task CopyDirectory(string sourcePath, string destPath)
        {
            return CopyFileOrDirectory("CopyDir", sourcePath, destPath);
        }

        private Task CopyFileOrDirectory(string prop, string sourcePath, string destPath)
        {
            if (sourcePath.StartsWith("ctrl:"))
            {
                sourcePath = sourcePath.Substring(5);
            }
            if (destPath.StartsWith("ctrl:"))
            {
                destPath = destPath.Substring(5);
            }

            // Only "ctrl:" is stripped here, and placeholders are not expanded. For example,
            // "ctrl:(HOME$)/a.mod" is sent as -SourcePath "(HOME$)/a.mod".
            string args = String.Format("-SourcePath \"{0}\" -DestPath \"{1}\"", sourcePath, destPath);

            return _conn.SendCommand("Set", "", prop, args);
        }

        public bool IsValidName(string name)
        {
            return (FileUtils.CheckControllerFileName(name) == PathError.None);
        }
        /// <summary>
        /// Runs once with no retry, and the bytes are sent unchanged in binary mode.
        /// </summary>
        public Task PutBytes(string remoteFile, byte[] data)
        {
            return Task.Run(() => {
                var ftpReq = CreateFtpRequest(remoteFile);
                ftpReq.Method = WebRequestMethods.Ftp.UploadFile;

                using (var respStream = ftpReq.GetRequestStream())
                using (var stream = new System.IO.MemoryStream(data))
                {
                    FileUtils.CopyStream(stream, respStream, null, null, CancellationToken.None);
                }
                // This call completes the upload once the request stream has been closed.
                using (var resp = ftpReq.GetResponse())
                {
                    // Ignore response
                }
            });
        }

        public PathError CheckPath(string path, bool isFile)
        {
            return FileUtils.CheckControllerPath(path, isFile);
        }
    }
}
