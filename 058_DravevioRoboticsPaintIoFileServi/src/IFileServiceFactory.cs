using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Dravevio.Robotics.Paint.Io.FileServiceShared
{
    /// <summary>
    /// WCF contract for registering client processes and creating, finding and removing file
    /// services per controller IP. File service ids returned here are the keys every
    /// IFileServiceService and callback call expects. Clients are identified by the processId
    /// string, so the same value must be passed to Connect, KeepAlive and ServiceRunning for the
    /// calls to refer to one client.
    /// </summary>
    [ServiceContract]
    public interface IFileServiceFactory
    {
        /// <summary>
        /// Connect to services.
        /// </summary>
        /// <param name="processId">The process id of client process.</param>
        /// <param name="fileServiceIds">List of file services to connect.</param>
        [OperationContract]
        void Connect(string processId, List<int> fileServiceIds);

        /// <summary>
        /// Connect to a fileservice.
        /// </summary>
        /// <param name="processId">The process id of client process.</param>
        /// <param name="fileServiceId">The id of the fileservice to send events to.</param>
        [OperationContract]
        void ConnectFileService(string processId, int fileServiceId);

        /// <summary>
        /// Create a machine.
        /// </summary>
        /// <param name="processId">The id, of the machine manager blade, creating a machine.</param>
        /// <param name="ip">Main IP for machine</param>
        /// <param name="machineName">The name of the machine.</param>
        /// <returns>The created machine.</returns>
        [OperationContract]
        Machine CreateMachine(string processId, string ip, string machineName, string userName, string password, string root);

        /// <summary>
        /// Connect to a machine.
        /// </summary>
        /// <param name="processId">Id of the process to connect</param>
        /// <param name="ip">Main IP for machine</param>
        /// <returns>The machine that was connected to.</returns>
        [OperationContract]
        Machine ConnectMachine(string processId, string ip);

        /// <summary>
        /// Update machine name from profinet
        /// </summary>
        /// <param name="ip">Ip of connection to look for</param>
        /// <param name="machineName">The new machine name</param>
        [OperationContract]
        void UpdateMachineName(string ip, string machineName);

        /// <summary>
        /// Creates a file service for a controller IP with the given login and root, and returns
        /// its id. Pass that id to RemoveFileService, UpdateLoginInfo and every IFileServiceService
        /// call. The returned id is an Int32 matching the int ids used elsewhere, so keep the types
        /// aligned if one changes.
        /// </summary>
        [OperationContract]
        Int32 CreateFileService(string processId, string ip, string userName, string password, string root);

        /// <summary>
        /// Remove file service
        /// </summary>
        /// <param name="processId">The id of the process requesting the item.</param>
        /// <param name="fileServiceId">The fileservices id.</param>
        [OperationContract]
        bool RemoveFileService(string processId, Int32 fileServiceId);

        /// <summary>
        /// Update user name and password
        /// </summary>
        /// <param name="fileServiceId">The fileservices id.</param>
        [OperationContract]
        void UpdateLoginInfo(Int32 fileServiceId, string userName, string password);

        /// <summary>
        /// Find the file service for a given ip
        /// </summary>
        /// <param name="ip">Ip of the robot controller</param>
        [OperationContract]
        Int32 FindFileService(string ip);

        /// <summary>
        /// Tell factory that process is alive.
        /// </summary>
        /// <param name="processId">The id of the process that is running</param>
        [OperationContract]
        void KeepAlive(string processId);

        /// <summary>
        /// Check if the FileService backend was started by this process.
        /// </summary>
        /// <param name="processId">Id of the process checking.</param>
        /// <returns>true if 'processId' did start the FileService backend. False if it didn't.</returns>
        [OperationContract]
        bool ServiceRunning(string processId);

        /// <summary>
        /// Returns the Ip of the associated Ips (if there is any. Otherwise, no ip is returned)
        /// </summary>
        /// <param name="controllerIp">The ip when you connected to the controller</param>
        /// <param name="userName">The user name</param>
        /// <param name="password">The password</param>
        /// <returns>The found ip adress or null</returns>
        [OperationContract]
        string GetIpOfAssociatedIps(string controllerIp, string userName, string password);

        /// <summary>
        /// Gets a status of all file services.
        /// </summary>
        /// <returns>A list of FileServiceStatus-objects.</returns>
        [OperationContract]
        List<FileServiceStatus> GetFileServiceStatus();

        /// <summary>
        /// Returns information about the availability of a file service at given ip.
        /// </summary>
        [OperationContract]
        FileServiceState CheckConnectionStateOnIp(string ip, string userName, string password);
    }
}
