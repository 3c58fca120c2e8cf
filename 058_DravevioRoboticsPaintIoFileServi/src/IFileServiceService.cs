using System.Collections.Generic;
using System.IO;
using System.ServiceModel;

namespace Dravevio.Robotics.Paint.Io.FileServiceShared
{
    /// <summary>
    /// Duplex contract: the client must supply an IFileServiceCallback implementation, which means
    /// a duplex-capable binding and a callback instance context. SetupEvents and RemoveEvents are
    /// one-way, so they return before the service acts and report no faults to the caller; a
    /// missing or failed subscription only shows as absent callbacks. Stream-returning GetFile and
    /// the stream-carrying Put operations depend on the binding's transfer mode and message size
    /// limits.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IFileServiceCallback))]
    public interface IFileServiceService
    {
        /// <summary>
        /// Setup File Service events for the process.
        /// </summary>
        /// <param name="processId">The id of the process.</param>
        /// <param name="fileServiceId">The id, of the fileservice, to send events to.</param>
        [OperationContract(IsOneWay = true)]
        void SetupEvents(string processId, int fileServiceId, string eventType);

        /// <summary>
        /// Removes File Service events for the process.
        /// </summary>
        /// <param name="processId">The id of the process.</param>
        /// <param name="fileServiceId">The id, of the fileservice, events would have come from.</param>
        [OperationContract(IsOneWay = true)]
        void RemoveEvents(string processId, int fileServiceId, string eventType);

        /// <summary>
        /// Gets the communication type of the directory.
        /// </summary>
        /// <param name="fileServiceId">The id of the fileservice</param>
        /// <returns>MS or RW</returns>
        [OperationContract]
        string GetCommunicationType(int fileServiceId);

        /// <summary>
        /// Is the fileService connected to the controller.
        /// </summary>
        /// <param name="fileServiceId">The id of the fileservice</param>
        /// <returns>True if connected</returns>
        [OperationContract]
        bool GetConnected(int fileServiceId);

        /// <summary>
        /// Create a new directory including the parent directories
        /// Used in paint as a global directory (howver, NOT on the controller!) will always be returned.
        /// </summary>
        /// <param name="path">Given path to dir.</param>
        /// <param name="fileServiceId">Id of the fileservice</param>
        /// <param name="userName">User name of requester.</param>
        /// <param name="userComment">User comment of requester.</param>
        [OperationContract]
        void CreateDirectory(int fileServiceId, string path, string userName, string userComment);

        /// <summary>
        /// Delete a file or a directory, including the files and directories in it.
        /// </summary>
        /// <param name="path">Where?</param>
        /// <param name="fileServiceId">Id of the fileservice</param>
        /// <param name="userName">User name of requester.</param>
        /// <param name="userComment">User comment of requester.</param>
        [OperationContract]
        void DeleteDirectory(int fileServiceId, string path, string userName, string userComment);

        /// <summary>
        /// Delete a file.
        /// </summary>
        /// <param name="fileServiceId">Id of the fileservice</param>
        /// <param name="path">Where?</param>
        /// <param name="userName">User name of requester.</param>
        /// <param name="userComment">User comment of requester.</param>
        [OperationContract]
        void DeleteFile(int fileServiceId, string path, string userName, string userComment);

        /// <summary>
        /// Check if a directory exists.
        /// </summary>
        /// <param name="fileServiceId">Id of the fileservice</param>
        /// <param name="path">Path to the directory ex.: C:\Temp.</param>
        [OperationContract]
        bool DirectoryExists(int fileServiceId, string path);

        /// <summary>
        /// Check if a file exists.
        /// </summary>
        /// <param name="fileServiceId">Id of the fileservice</param>
        [OperationContract]
        bool FileExists(int fileServiceId, string path, bool getCachedVersion);

        /// <summary>
        /// Retrieve the list of files and directories in specified folder.
        /// </summary>
        [OperationContract]
        List<FileSystemInfo> GetDir(int fileServiceId, string path, bool getCachedVersion);

        /// <summary>
        /// Retrieve the stream of the specified file.
        /// </summary>
        [OperationContract]
        Stream GetFile(int fileServiceId, string path, bool getCachedVersion);

        /// <summary>
        /// Put a file.
        /// </summary>
        [OperationContract]
        void Put(PutStreamObject putStream);

        /// <summary>
        /// Put a set of files to the file system.
        /// </summary>
        [OperationContract]
        void PutChangeSet(PutStreamObject[] putStreams);

        /// <summary>
        /// Rename or move a file.
        /// </summary>
        /// <param name="oldPath">The file to rename or move.</param>
        /// <param name="newPath">The new name or location of the file.</param>
        /// <param name="fileServiceId">Id of the fileservice</param>
        /// <param name="userName">User name of requester.</param>
        /// <param name="userComment">User comment of requester.</param>
        [OperationContract]
        void Rename(int fileServiceId, string oldPath, string newPath, string userName, string userComment);

        /// <summary>
        /// Rename or move a directory and all it's content.
        /// </summary>
        /// <param name="oldPath">The directory to rename or move.</param>
        /// <param name="newPath">The new name or location of the directory.</param>
        /// <param name="fileServiceId">Id of the fileservice</param>
        /// <param name="userName">User name of requester.</param>
        /// <param name="userComment">User comment of requester.</param>
        [OperationContract]
        void RenameDir(int fileServiceId, string oldPath, string newPath, string userName, string userComment);

        /// <summary>
        /// Get the status of the file service(server).
        /// </summary>
        /// <param name="fileServiceId">Id of fileService to get status from</param>
        /// <returns>The status.</returns>
        [OperationContract]
        FileServiceStatus GetStatus(int fileServiceId);

        /// <summary>
        /// Check if Brush is set in multi-folder mode. If true the getCachedVersion parameter should always be set false otherwise the Brush lock will enable massive crashes in io!
        /// </summary>
        /// <param name="fileServiceId">FileService reference</param>
        [OperationContract]
        bool BrushFolderMode(int fileServiceId);
    }
}
