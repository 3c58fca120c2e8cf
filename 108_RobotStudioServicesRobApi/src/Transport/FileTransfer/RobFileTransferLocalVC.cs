/*
 * Provides file transfer for a local virtual controller by turning controller paths into local
 * file-system paths and calling System.IO directly. Every operation passes its path through
 * FixPath. FixPath expands environment variables, drops a ctrl: prefix and converts slashes to
 * backslashes, and with a virtual root it redirects PNET paths and anchors relative paths at the
 * VC system path. When the static UseRwsForRegistry flag is set, GetText and FileExists send paths
 * that FileTransferHelper maps to a registry URL through an RWS file transfer instead.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Internal;
using RobotStudio.Services.RobApi.Transport.RWS;

namespace RobotStudio.Services.RobApi.Transport.FileTransfer
{
    internal class RobFileTransferLocalVC : IRobFileTransfer
    {
        /// <summary>
        /// Static, so it applies to all instances at once; by default it is false and registry
        /// paths are read from disk.
        /// </summary>
        public static bool UseRwsForRegistry { get; set; } = false;

        private RobControllerConnection _conn;


        private string FixPath(string path)
        {
            path = FileTransferHelper.ExpandEnvironmentVariables(_conn, path);
            if (path.StartsWith("ctrl:"))
            {
                // ctrl: is five characters long, so "ctrl:HOME/a.txt" becomes "HOME/a.txt".
                path = path.Substring(5);
            }
            // Where '/' is the root of the local file system, a leading slash starts a local path.
            path = System.IO.Path.DirectorySeparatorChar == '/' ? path : path.TrimStart('/');
            // From here on the path uses backslashes, so the temp-folder and PNET checks below
            // compare against backslash forms.
            path = path.Replace('/', '\\');
            // On RobotWare 5 the retained Temp folder is created when the path lies inside it;
            // .Result blocks until the retained environment variables are available.
            if (_conn.ControllerInfo.RobotWareVersion.Major == 5)
            {
                string tempRS = _conn.GetRetained().EnvironmentVars.Result.Temp;
                tempRS = tempRS.Replace("/", "\\");
                if (path.StartsWith(tempRS, System.StringComparison.OrdinalIgnoreCase))
                {
                    System.IO.Directory.CreateDirectory(tempRS);
                }
            }
            if (_conn.VirtualRoot)
            {
                //from /PNET/ to /$mysystem/OPTIONS/PNET/
                if (path.StartsWith("PNET\\", System.StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(path, "PNET", System.StringComparison.OrdinalIgnoreCase))
                {
                    // For example, "PNET\cfg.xml" becomes "internal\OPTIONS\PNET\cfg.xml". That
                    // path is still relative, so it is joined to the system path below.
                    path = "internal\\OPTIONS\\" + path;
                }
                //if relative path, use virtual_root
                if (!System.IO.Path.IsPathRooted(path))
                {
                    var sysPath = _conn.ControllerInfo.VCSystemPath;
                    // With no VCSystemPath the relative path is returned unchanged.
                    if (sysPath != null)
                        path = System.IO.Path.Combine(sysPath, path);
                }
            }
            return path;
        }

        public RobFileTransferLocalVC(RobControllerConnection conn)
        {
            _conn = conn;
        }

        // fallback to RWS if UseRwsForRegistry is true

        public async Task<string> GetText(string remoteFile, Encoding encoding = null)
        {
            // An RWS transfer is created for this one call only when the flag is on and the path
            // maps to a registry URL.
            if (UseRwsForRegistry && FileTransferHelper.GetRegistryUrl(remoteFile, _conn.VirtualRoot) != null)
            {
                var ft = new RobFileTransferRWS(_conn.GetRWS().RwsClient, _conn.VirtualRoot);
                return await ft.GetText(remoteFile, encoding).ConfigureAwait(false);
            }
            else
            {
                // Without an encoding the text is read as ISO-8859-1.
                return await Task.Run(() => System.IO.File.ReadAllText(FixPath(remoteFile), encoding ?? _encodingLatin1)).ConfigureAwait(false);
            }
        }

        public Task<byte[]> GetBytes(string remoteFile)
        {
            return Task.Run(() => System.IO.File.ReadAllBytes(FixPath(remoteFile)));
        }

        public Task<byte[]> GetBytes(string remoteFile, int numBytes)
        {
            // Reads the whole file and keeps the first numBytes, so a shorter file returns all its
            // bytes.
            return Task.Run(() => System.IO.File.ReadAllBytes(FixPath(remoteFile)).Take(numBytes).ToArray());
        }

        public Task<System.IO.Stream> GetStream(string remoteFile)
        {
            // The stream is opened read-only and belongs to the caller, who must dispose it.
            return TaskUtils.RunSync<System.IO.Stream>(tcs =>
            {
                tcs.SetResult(new System.IO.FileStream(FixPath(remoteFile), System.IO.FileMode.Open, System.IO.FileAccess.Read));
            });
        }

        /// <summary>
        /// Default encoding for GetText and PutText when the caller passes null.
        /// </summary>
        static Encoding _encodingLatin1 = Encoding.GetEncoding("iso-8859-1");

        public Task PutText(string remoteFile, string text, Encoding encoding)
        {
            // WriteAllText replaces any existing file.
            return Task.Run(() => System.IO.File.WriteAllText(FixPath(remoteFile), text, encoding ?? _encodingLatin1));
        }

        public Task DeleteFile(string remoteFile, CancellationToken ct)
        {
            return TaskUtils.RunSync(() =>
            {
                System.IO.File.Delete(FixPath(remoteFile));
            });
        }

        public Task CreateDirectory(string remotePath)
        {
            return TaskUtils.RunSync(() =>
            {
                System.IO.Directory.CreateDirectory(FixPath(remotePath));
            });
        }

        public Task RemoveDirectory(string remotePath, CancellationToken ct)
        {
            return TaskUtils.RunSync(() =>
            {
                // The delete is not recursive, so the directory must be empty.
                System.IO.Directory.Delete(FixPath(remotePath));
            });
        }

        public Task RemoveDirectoryRecursive(string remotePath, CancellationToken ct)
        {
            // The attribute reset runs synchronously on the calling thread before the delete task,
            // and the delete runs FixPath again.
            System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(FixPath(remotePath));
            setAttributesNormal(dir);                                                   // Hidden or read-only files cause exception in IO.Directory.Delete
            return TaskUtils.RunSync(() =>
            {
                System.IO.Directory.Delete(FixPath(remotePath), true);
            });
        }

        /// <summary>
        /// Recursively sets every file under dir to Normal; the attributes of the directories
        /// themselves stay unchanged.
        /// </summary>
        private void setAttributesNormal(DirectoryInfo dir)
        {
            foreach (var subDir in dir.GetDirectories())
                setAttributesNormal(subDir);
            foreach (var file in dir.GetFiles())
                file.Attributes = System.IO.FileAttributes.Normal;
        }
        public Task<RobFileInfo[]> ListDirectory(string remotePath)
        {
            return ListDirectory(remotePath, CancellationToken.None, null);
        }

        public Task<RobFileInfo[]> ListDirectory(string remotePath, CancellationToken ct, string searchPattern)
        {
            return Task.Run(() =>
            {
                remotePath = FixPath(remotePath);
                var items = new System.Collections.Generic.List<RobFileInfo>();
                // Directories are listed before files and get Size 0; a null searchPattern means
                // *.
                foreach (var di in System.IO.Directory.GetDirectories(remotePath, searchPattern ?? "*"))
                {
                    var rfi = new System.IO.DirectoryInfo(di);
                    items.Add(new RobFileInfo
                    {
                        Path = rfi.FullName,
                        Size = 0,
                        Modified = rfi.LastWriteTime,
                        IsDirectory = rfi.Attributes.HasFlag(System.IO.FileAttributes.Directory),
                        IsReadOnly = rfi.Attributes.HasFlag(System.IO.FileAttributes.ReadOnly),
                        AccessTime = rfi.LastAccessTime,
                        CreationTime = rfi.CreationTime
                    });
                }
                foreach (var fi in System.IO.Directory.GetFiles(remotePath, searchPattern ?? "*"))
                {
                    var rfi = new System.IO.FileInfo(fi);
                    items.Add(new RobFileInfo
                    {
                        Path = rfi.FullName,
                        Size = rfi.Length,
                        Modified = rfi.LastWriteTime,
                        IsDirectory = rfi.Attributes.HasFlag(System.IO.FileAttributes.Directory),
                        IsReadOnly = rfi.Attributes.HasFlag(System.IO.FileAttributes.ReadOnly),
                        AccessTime = rfi.LastAccessTime,
                        CreationTime = rfi.CreationTime
                    });
                }
                return items.ToArray();
            });
        }

        public Task RenameFile(string remotePath, string newName)
        {
            return TaskUtils.RunSync(() =>
            {
                remotePath = FixPath(remotePath);
                // newName is joined to the source's folder, so the item stays in the same
                // directory; a path that is neither a file nor a directory is left alone.
                var newPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(remotePath), newName);
                if (System.IO.File.Exists(remotePath))
                {
                    System.IO.File.Move(remotePath, newPath);
                }
                else if (System.IO.Directory.Exists(remotePath))
                {
                    System.IO.Directory.Move(remotePath, newPath);
                }
            });
        }

        public async Task<bool> FileExists(string remotePath)
        {
            if (UseRwsForRegistry && FileTransferHelper.GetRegistryUrl(remotePath, _conn.VirtualRoot) != null)
            {
                var ft = new RobFileTransferRWS(_conn.GetRWS().RwsClient, _conn.VirtualRoot);
                return await ft.FileExists(remotePath).ConfigureAwait(false);
            }
            else
            {
                // The local check runs synchronously, and the returned task is already complete.
                return System.IO.File.Exists(FixPath(remotePath));
            }
        }

        public Task<bool> DirectoryExists(string remotePath)
        {
            return TaskUtils.Run<bool>((tcs, _) =>
            {
                tcs.SetResult(System.IO.Directory.Exists(FixPath(remotePath)));
            });
        }

        public Task CopyFile(string sourcePath, string destPath)
        {
            return Task.Run(() =>
            {
                destPath = FixPath(destPath);
                // Replaces an existing destination, then sets its attributes to Normal so that a
                // read-only source does not produce a read-only copy.
                System.IO.File.Copy(FixPath(sourcePath), destPath, true);
                System.IO.File.SetAttributes(destPath, System.IO.FileAttributes.Normal);
            });
        }

        public Task CopyDirectory(string sourcePath, string destPath)
        {
            return Task.Run(() =>
            {
                FileUtils.CopyLocalDirectory(FixPath(sourcePath), FixPath(destPath));
            });
        }

        public bool IsValidName(string name)
        {
            return FileUtils.CheckLocalFileName(name) == PathError.None;
        }
        public Task PutBytes(string remoteFile, byte[] data)
        {
            return Task.Run(() => File.WriteAllBytes(FixPath(remoteFile), data));
        }

        public PathError CheckPath(string path, bool isFile)
        {
            // Checks the path against local file-system rules through FileUtils.
            return FileUtils.CheckLocalPath(path);
        }
    }
}
