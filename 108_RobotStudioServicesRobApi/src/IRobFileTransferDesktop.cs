/*
 * Declares asynchronous copies of single files and whole directories between remote and local
 * paths, each returning a task; some methods also take a cancellation token and an Int64 progress
 * callback.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi
{
    public interface IRobFileTransferDesktop
    {
        Task GetFile(String remoteFile, String localFile, CancellationToken ct, Action<Int64> progress);

        Task PutFile(String localFile, String remoteFile);

        Task PutFile(String localFile, String remoteFile, CancellationToken ct, Action<Int64> progress);

        Task GetDirectory(String remotePath, String localPath, CancellationToken ct);

        Task PutDirectory(String localPath, String remotePath);
    }
}
