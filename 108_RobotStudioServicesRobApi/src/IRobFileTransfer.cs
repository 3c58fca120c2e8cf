/*
 * Declares file and directory operations on a remote controller path: reading as text, bytes or
 * stream, writing, deleting, listing, copying and renaming. Every member is asynchronous except
 * IsValidName and CheckPath, which return their answer directly.
 */
namespace RobotStudio.Services.RobApi
{
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Interface for transferring files.
    /// </summary>
    /// <remarks>
    /// This is an OMG Service Interface (OSI) that is shared between multiple providers.
    /// </remarks>
    public interface IRobFileTransfer
    {
        /// <summary>
        /// encoding defaults to null when omitted.
        /// </summary>
        Task<string> GetText(string remoteFile, Encoding encoding = null);

        Task<byte[]> GetBytes(string remoteFile);

        /// <summary>
        /// This overload takes a numBytes count in addition to the file name.
        /// </summary>
        Task<byte[]> GetBytes(string remoteFile, int numBytes);

        Task<Stream> GetStream(string remoteFile);

        Task PutText(string remoteFile, string text, Encoding encoding);

        Task PutBytes(string remoteFile, byte[] data);

        /// <summary>
        /// Deletes, directory removals and the searchPattern listing accept a CancellationToken;
        /// the other operations take none.
        /// </summary>
        Task DeleteFile(string remoteFile, CancellationToken ct);

        Task RemoveDirectory(string remotePath, CancellationToken ct);

        Task RemoveDirectoryRecursive(string remotePath, CancellationToken ct);

        Task<RobFileInfo[]> ListDirectory(string remoteDir);

        Task<RobFileInfo[]> ListDirectory(string remoteDir, CancellationToken ct, string searchPattern);

        Task CreateDirectory(string remotePath);

        Task RenameFile(string remotePath, string newName);

        Task<bool> FileExists(string remoteFile);

        Task<bool> DirectoryExists(string remotePath);

        Task CopyFile(string sourcePath, string destPath);

        Task CopyDirectory(string sourcePath, string destPath);

        bool IsValidName(string name);

        PathError CheckPath(string path, bool isFile);
    }
}
