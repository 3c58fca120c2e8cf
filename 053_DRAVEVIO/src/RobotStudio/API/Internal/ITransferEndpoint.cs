using RobotStudio.Services.RobApi;
using System;
using System.Threading.Tasks;

namespace RobotStudio.API.Internal
{
    /// <summary>Interface for RobotStudio to transfer services.</summary>
    [CLSCompliant(false)]
    public interface ITransferEndpoint
    {
        /// <summary>Invoked to initialize the instance</summary>
        Task Initialize(string endpointId);
        /// <summary>Returns a list of the children (if any) of the file or directory, as identified by the argument (if any).</summary>
        Task<string[]> GetChildren(string url);
        /// <summary>
        /// Returns the text of the file identified by the argument.
        /// </summary>
        Task<string> GetFileText(string url);
        /// <summary>
        /// Returns the attributes of the file identified by the argument.
        /// </summary>
        Task<RobModuleAttributes> GetFileAttributes(string url);
        /// <summary>
        /// Creates the file or directory identified by the argument.
        /// </summary>
        /// <param name="url">The file URL</param>
        /// <param name="attrs">The attributes of the created file; only FILE and DIR allowed</param>
        Task CreateFile(string url, RobModuleAttributes attrs = default(RobModuleAttributes));
        /// <summary>
        /// Sets the text of the file identified by the argument.
        /// </summary>
        Task SetFileText(string url, string text);
        /// <summary>
        /// Deletes the file or directory identified by the argument.
        /// </summary>
        Task DeleteFile(string url);
        /// <summary>
        /// Returns the data of the file identified by the argument.
        /// </summary>
        Task<Byte[]> GetFileData(string url);
        /// <summary>
        /// Sets the data of the file identified by the argument.
        /// </summary>
        Task SetFileData(string url, byte[] data);
        /// <summary>
        /// Executes <paramref name="action"/>, starting and ending a write transfer transaction with the controller
        /// </summary>
        Task<T> WriteTransaction<T>(Func<Task<T>> action);
        /// <summary>
        /// Determines read access to the specified URL.
        /// </summary>
        /// <param name="url">The URL</param>
        /// <param name="reason">The denial reason if access is denied.</param>
        /// <returns>True if access is allowed; false otherwise.</returns>
        bool HasReadAccess(string url, out string reason);
        /// <summary>
        /// Determines write access to the specified URL.
        /// </summary>
        /// <param name="url">The URL</param>
        /// <param name="reason">The denial reason if access is denied.</param>
        /// <returns>True if access is allowed; false otherwise.</returns>
        bool HasWriteAccess(string url, out string reason);
        /// <summary>
        /// Notifies the listeners of a change to access rights in the system.
        /// </summary>
        /// <remarks>The argument passed is the system ID of this endpoint.</remarks>
        event Action<string> AccessChange;
        /// <summary>
        /// Has the same Action&lt;string&gt; signature as AccessChange; what the string holds here
        /// is not stated.
        /// </summary>
        event Action<string> RapidChange;
    }
}
