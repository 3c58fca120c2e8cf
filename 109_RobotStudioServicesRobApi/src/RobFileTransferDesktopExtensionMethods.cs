/*
 * Copies single files and whole directory trees between the local disk and a controller through
 * IRobFileTransfer. The directory methods first strip trailing separators and hand the work to
 * RobFileTransferLocalVC's own copy methods when the transfer is of that type. Otherwise they walk
 * the tree breadth-first with a queue, creating each directory before queuing its children, so
 * files always land in a folder that already exists. Each transfer runs on a thread-pool task and
 * blocks on the underlying asynchronous calls inside it.
 */
using RobotStudio.Services.RobApi.Internal;
using RobotStudio.Services.RobApi.Transport.FileTransfer;
using System.IO;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace RobotStudio.Services.RobApi
{
    public static class RobFileTransferDesktopExtensionMethods
    {
        public static Task GetFile(this IRobFileTransfer fileTransfer, string remoteFile, string localFile, CancellationToken ct, Action<long> progress)
        {
            // Captured on the caller's thread, because the code inside Task.Run runs on the thread
            // pool where the caller's context is not current; it is handed to CopyStream together
            // with the progress callback.
            SynchronizationContext syncCtx = SynchronizationContext.Current;

            return Task.Run(() =>
            {
                using (Stream remoteStream = fileTransfer.GetStream(remoteFile).Result)
                {
                    using (FileStream localStream = new FileStream(localFile, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        FileUtils.CopyStream(remoteStream, localStream, progress, syncCtx, ct);
                    }

                    // If cancellation was requested during the copy, the local file is deleted so
                    // that an incomplete copy is not left behind; any error from the delete is
                    // ignored.
                    if (ct.IsCancellationRequested)
                    {
                        try { File.Delete(localFile); }
                        catch { }
                    }
                }
            });
        }

        public static Task GetFile(this IRobFileTransfer fileTransfer, string remoteFile, string localFile)
        {
            // A RobFileTransferLocalVC copies the file directly; any other transfer streams it
            // with no cancellation and no progress reporting.
            if (fileTransfer is RobFileTransferLocalVC copyFileTransfer) return copyFileTransfer.CopyFile(remoteFile, localFile);
            return fileTransfer.GetFile(remoteFile, localFile, CancellationToken.None, null);
        }

        public static Task GetDirectory(this IRobFileTransfer fileTransfer, string remotePath, string localPath, CancellationToken ct)
        {
            // Trailing separators are stripped so that Substring(length + 1) in the loop cuts
            // exactly after the separator joining the root to a child.
            if (localPath.EndsWith("/") || localPath.EndsWith("\\")) { localPath = localPath.Substring(0, localPath.Length - 1); }
            if (remotePath.EndsWith("/") || remotePath.EndsWith("\\")) { remotePath = remotePath.Substring(0, remotePath.Length - 1); }
            if (fileTransfer is RobFileTransferLocalVC copyFileTransfer) return copyFileTransfer.CopyDirectory(remotePath, localPath);

            return Task.Run(() =>
            {
                Queue<RobFileInfo> q = new Queue<RobFileInfo>();
                q.Enqueue(new RobFileInfo { Path = remotePath, IsDirectory = true });

                while (q.Count > 0)
                {
                    ct.ThrowIfCancellationRequested();
                    RobFileInfo remoteInfo = q.Dequeue();
                    // Each listed Path is expected to start with remotePath plus one separator.
                    // For example, remotePath "HOME/data" and entry "HOME/data/sub/a.txt" give
                    // "sub/a.txt", while the root itself gives an empty string and maps to
                    // localPath.
                    string relativePath = remoteInfo.Path.Length > remotePath.Length ? remoteInfo.Path.Substring(remotePath.Length + 1) : string.Empty;
                    string localFile = Path.Combine(localPath, relativePath);

                    if (remoteInfo.IsDirectory)
                    {
                        Directory.CreateDirectory(localFile);
                        // .Result blocks the pool thread until the listing arrives; children are
                        // queued rather than recursed into, so the traversal is breadth-first.
                        RobFileInfo[] remoteInfos = fileTransfer.ListDirectory(remoteInfo.Path, ct, null).Result;

                        foreach (RobFileInfo ri in remoteInfos)
                        {
                            q.Enqueue(ri);
                        }
                    }
                    else
                    {
                        // The cancellable overload is used so that ct can also stop a large file
                        // in the middle of its copy.
                        fileTransfer.GetFile(remoteInfo.Path, localFile, ct, null).Wait();
                    }
                }
            }, ct);
        }

        public static Task PutFile(this IRobFileTransfer fileTransfer, string localFile, string remoteFile)
        {
            return fileTransfer.PutFile(localFile, remoteFile, CancellationToken.None, null);
        }

        public static Task PutFile(this IRobFileTransfer fileTransfer, string localFile, string remoteFile, CancellationToken ct, Action<long> progress)
        {
            SynchronizationContext syncCtx = SynchronizationContext.Current;

            return Task.Run(() =>
            {
                // The whole file is read into memory and sent in a single PutBytes call.
                var data = File.ReadAllBytes(localFile);
                fileTransfer.PutBytes(remoteFile, data).Wait();
            });
        }

        public static Task PutDirectory(this IRobFileTransfer fileTransfer, string localPath, string remotePath)
        {
            if (localPath.EndsWith("/") || localPath.EndsWith("\\")) { localPath = localPath.Substring(0, localPath.Length - 1); }
            if (remotePath.EndsWith("/") || remotePath.EndsWith("\\")) { remotePath = remotePath.Substring(0, remotePath.Length - 1); }
            if (fileTransfer is RobFileTransferLocalVC copyFileTransfer) return copyFileTransfer.CopyDirectory(localPath, remotePath);

            return Task.Run(() =>
            {
                Queue<string> q = new Queue<string>();
                q.Enqueue(localPath);

                while (q.Count > 0)
                {
                    string localFile = q.Dequeue();
                    string relativePath = localFile.Length > localPath.Length ? localFile.Substring(localPath.Length + 1) : string.Empty;
                    // Backslashes become forward slashes for the controller. For example,
                    // localPath "C:\sys" and entry "C:\sys\home\a.mod" with remotePath "HOME/sys"
                    // give "HOME/sys/home/a.mod".
                    string remoteFile = string.IsNullOrEmpty(relativePath) ? remotePath : remotePath + "/" + relativePath.Replace('\\', '/');

                    // Entries that exist as neither a directory nor a file when they are dequeued
                    // are skipped.
                    if (Directory.Exists(localFile))
                    {
                        fileTransfer.CreateDirectory(remoteFile).Wait();

                        foreach (string child in Directory.GetFileSystemEntries(localFile))
                        {
                            q.Enqueue(child);
                        }
                    }
                    else if (File.Exists(localFile))
                    {
                        // Uses the two-argument PutFile, which reads the whole file into memory
                        // before sending it.
                        fileTransfer.PutFile(localFile, remoteFile).Wait();
                    }
                }
            });
        }
    }
}
