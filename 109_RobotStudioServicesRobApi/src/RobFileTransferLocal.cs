/*
 * Serves the file-transfer interfaces straight from the local file system, treating "remote" paths
 * as paths on this machine. Every path first goes through FixPath, which expands placeholders from
 * the connection's retained environment variables and strips the ctrl: prefix. The System.IO call
 * then runs inside Task.Run or TaskUtils.RunSync. Get and Put operations share the same copy
 * helpers with source and destination swapped. The overloads that take a CancellationToken forward
 * to the plain ones.
 */
using RobotStudio.Services.RobApi.Internal;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi
{
    internal class RobFileTransferLocal : IRobFileTransfer, IRobFileTransferDesktop
    {
        private RobControllerConnection _conn;
        /// <summary>
        /// Placeholders are replaced before the prefix is cut, and forward slashes become
        /// backslashes last. For example, "ctrl:(HOME$)/prog/a.mod" becomes the Home value followed
        /// by "\prog\a.mod". Each EnvironmentVars.Result read blocks until the retained variables
        /// are available.
        /// </summary>
        string FixPath(string path) 
        {
            path = path.Replace("(TEMP$)", _conn.GetRetained().EnvironmentVars.Result.Temp);
            path = path.Replace("(INTERNAL$)", _conn.GetRetained().EnvironmentVars.Result.Internal);
            path = path.Replace("(HOME$)", _conn.GetRetained().EnvironmentVars.Result.Home);
            if(path.StartsWith("ctrl:"))
            {
                // Five is the length of "ctrl:".
                path = path.Substring(5);
            }
            path = path.Replace('/', '\\');
            return path;
        }

        public RobFileTransferLocal(RobControllerConnection conn)
        {
            _conn = conn;
        }
        public Task GetFile(string remoteFile, string localFile)
        {
            return CopyFile(remoteFile, localFile);
        }

        public Task GetFile(string remoteFile, string localFile, CancellationToken ct, Action<long> progress)
        {
            return CopyFileInternal(remoteFile, localFile, ct, progress);
        }

        public Task<string> GetText(string remoteFile, Encoding encoding = null)
        {
            return Task.Run(()=>
            {
                var fixedPath = FixPath(remoteFile);
                // Without an encoding, ReadAllText detects the encoding from a byte order mark and
                // otherwise reads UTF-8.
                if (encoding == null)
                {
                    return File.ReadAllText(fixedPath);
                }
                else
                {
                    return File.ReadAllText(fixedPath, encoding);
                }
            });
        }

        public Task<byte[]> GetBytes(string remoteFile)
        {
            return Task.Run(() => File.ReadAllBytes(FixPath(remoteFile)));
        }

        public Task<Stream> GetStream(string remoteFile)
        {
            // The FileStream is opened read-only and handed to the caller, who then owns it and
            // must dispose it.
            return TaskUtils.RunSync<Stream>(tcs=>tcs.SetResult(new FileStream(FixPath(remoteFile), FileMode.Open, FileAccess.Read) as Stream));
        }

        public Task PutFile(string localFile, string remoteFile)
        {
            return CopyFile(localFile, remoteFile);
        }

        public Task PutFile(string localFile, string remoteFile, CancellationToken ct, Action<long> progress)
        {
            return CopyFileInternal(localFile, remoteFile, ct, progress);
        }

        public Task PutText(string remoteFile, string text)
        {
            // This code page is used for every PutText call without an encoding, including the
            // three-argument overload when it receives null.
            Encoding enc = Encoding.GetEncoding(28591);
            return Task.Run(() => System.IO.File.WriteAllText(FixPath(remoteFile), text, enc));
        }

        public Task DeleteFile(string remoteFile)
        {
            // File.Delete does not fail when the file is missing, so deleting an absent file
            // completes normally.
            return TaskUtils.RunSync(()=>File.Delete(FixPath(remoteFile)));
        }

        public Task CreateDirectory(string remotePath)
        {
            return TaskUtils.RunSync(()=>Directory.CreateDirectory(FixPath(remotePath)));
        }

        public Task RemoveDirectory(string remotePath)
        {
            // Without recursion, Directory.Delete fails on a non-empty directory;
            // RemoveDirectoryRecursive deletes the contents as well.
            return TaskUtils.RunSync(()=>Directory.Delete(FixPath(remotePath)));
        }

        public Task RemoveDirectoryRecursive(string remotePath)
        {
            return TaskUtils.RunSync(()=>Directory.Delete(FixPath(remotePath), true));
        }

        public Task<RobFileInfo[]> ListDirectory(string remotePath)
        {
            return ListDirectory(remotePath, null);
        }

        public Task<RobFileInfo[]> ListDirectory(string remotePath, string searchPattern)
        {
            return Task.Run(() =>
            {
                remotePath = FixPath(remotePath);
                // Directories are added first, then files, so callers see them in that order.
                var files = new List<RobFileInfo>();
                // A null searchPattern falls back to "*", which matches every entry.
                foreach (var dir in Directory.GetDirectories(remotePath, searchPattern ?? "*"))
                {
                    var dirInfo = new DirectoryInfo(dir);
                    // Directories report Size 0. Path holds the full name, not a name relative to
                    // remotePath.
                    files.Add(new RobFileInfo
                    {
                        Path = dirInfo.FullName,
                        Size = 0,
                        Modified = dirInfo.LastWriteTime,
                        IsDirectory = dirInfo.Attributes.HasFlag(FileAttributes.Directory),
                        IsReadOnly = dirInfo.Attributes.HasFlag(FileAttributes.ReadOnly),
                        AccessTime = dirInfo.LastAccessTime,
                        CreationTime = dirInfo.CreationTime
                    });
                }

                foreach (var file in Directory.GetFiles(remotePath, searchPattern ?? "*"))
                {
                    var fileInfo = new FileInfo(file);
                    files.Add(new RobFileInfo
                    {
                        Path = fileInfo.FullName,
                        Size = fileInfo.Length,
                        Modified = fileInfo.LastWriteTime,
                        IsDirectory = fileInfo.Attributes.HasFlag(FileAttributes.Directory),
                        IsReadOnly = fileInfo.Attributes.HasFlag(FileAttributes.ReadOnly),
                        AccessTime = fileInfo.LastAccessTime,
                        CreationTime = fileInfo.CreationTime
                    });
                }

                return files.ToArray();
            });
        }

        public Task RenameFile(string remotePath, string newName)
        {
            return TaskUtils.RunSync(() =>
            {
                remotePath = FixPath(remotePath);
                // newName is placed in the same parent directory, so renaming "\a\b.txt" to
                // "c.txt" gives "\a\c.txt". newName is not passed through FixPath.
                var dstPath = Path.Combine(Path.GetDirectoryName(remotePath), newName);
                // Files are checked first. If the path is neither a file nor a directory, nothing
                // is moved and no error is raised.
                if (File.Exists(remotePath))
                {
                    File.Move(remotePath, dstPath);
                }
                else if (Directory.Exists(remotePath))
                {
                    Directory.Move(remotePath, dstPath);
                }
            });
        }

        public Task<bool> FileExists(string remotePath)
        {
            return TaskUtils.RunSync<bool>(tcs => tcs.SetResult(File.Exists(FixPath(remotePath))));
        }

        public Task<bool> DirectoryExists(string remotePath)
        {
            return TaskUtils.RunSync<bool>(tcs => tcs.SetResult(Directory.Exists(FixPath(remotePath))));
        }

        public Task GetDirectory(string remotePath, string localPath)
        {
            return CopyDirectory(remotePath, localPath);
        }

        public Task PutDirectory(string localPath, string remotePath)
        {
            return CopyDirectory(localPath, remotePath);
        }

        public Task CopyFile(string sourcePath, string destPath)
        {
            return Task.Run(() => 
            {
                // The third argument lets the copy overwrite an existing destination.
                System.IO.File.Copy(FixPath(sourcePath), FixPath(destPath), true);
            });
        }

        Task CopyFileInternal(string sourcePath, string destPath, CancellationToken ct, Action<long> progress)
        {
            // The context is captured on the calling thread before Task.Run, because the pool
            // thread would not see the caller's context. It is handed to CopyStream together with
            // the progress callback and token.
            var ctx = SynchronizationContext.Current;
            return Task.Run(() => 
            {
                // Both streams are disposed when the copy ends, even if CopyStream throws.
                using (var instream = System.IO.File.OpenRead(FixPath(sourcePath)))
                {
                    // File.Create truncates an existing destination before any bytes are copied.
                    using (var outstream = System.IO.File.Create(FixPath(destPath)))
                    {
                        FileUtils.CopyStream(instream, outstream, progress, ctx, ct);
                    }
                }
            });
        }

        public Task CopyDirectory(string sourcePath, string destPath)
        {
            return Task.Run(()=>RobFileServices.CopyDirectory(FixPath(sourcePath), FixPath(destPath), true));
        }

        public bool IsValidName(string name)
        {
            // Returns false for null, empty or whitespace names, and for names containing any
            // character listed by Path.GetInvalidFileNameChars, such as '/'.
            return !String.IsNullOrWhiteSpace(name) && name.Intersect(Path.GetInvalidFileNameChars()).Count() == 0;
        }

        public Task PutBytes(string remoteFile, byte[] data)
        {
            return Task.Run(()=>System.IO.File.WriteAllBytes(FixPath(remoteFile), data));
        }

        public Task<byte[]> GetBytes(string remoteFile, int numBytes)
        {
            // The whole file is read before the first numBytes are kept, and a shorter file yields
            // all of its bytes.
            return Task.Run(() => File.ReadAllBytes(FixPath(remoteFile)).Take(numBytes).ToArray());
        }

        public Task PutText(string remoteFile, string text, Encoding encoding)
        {
            // A null encoding falls back to the two-argument PutText and its fixed code page.
            return encoding == null ? PutText(remoteFile, text) : Task.Run(() => File.WriteAllText(FixPath(remoteFile), text, encoding));
        }

        public Task DeleteFile(string remoteFile, CancellationToken ct)
        {
            // The token is not used, so this call behaves like the overload without it; the same
            // holds for the token overloads below.
            return DeleteFile(remoteFile);
        }

        public Task RemoveDirectory(string remotePath, CancellationToken ct)
        {
            return RemoveDirectory(remotePath);
        }

        public Task RemoveDirectoryRecursive(string remotePath, CancellationToken ct)
        {
            return RemoveDirectoryRecursive(remotePath);
        }

        public Task<RobFileInfo[]> ListDirectory(string remotePath, CancellationToken ct, string searchPattern)
        {
            return ListDirectory(remotePath, searchPattern);
        }

        public Task GetDirectory(string remotePath, string localPath, CancellationToken ct)
        {
            return GetDirectory(remotePath, localPath);
        }

        public PathError CheckPath(string path, bool isFile)
        {
            // isFile is not used; only the path is checked by FileUtils.CheckLocalPath.
            return FileUtils.CheckLocalPath(path);
        }
    }

}
