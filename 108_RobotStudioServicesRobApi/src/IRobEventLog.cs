namespace RobotStudio.Services.RobApi
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Interface for accessing event logs.
    /// </summary>
    public interface IRobEventLog
    {
        /// <summary>
        /// Clears the event log.
        /// </summary>
        /// <returns></returns>
        Task ClearAllLogs();

        /// <summary>
        /// Clears domain event log entries/messages.
        /// </summary>
        /// <param name="elogDomain"></param>
        /// <returns></returns>
        Task ClearLog(int elogDomain);

        /// <summary>
        /// Retrieves the total number of event log entries/messages.
        /// </summary>
        /// <param name="elogDomain"></param>
        /// <returns></returns>
        Task<int> GetEventCount(int elogDomain);

        /// <summary>
        /// Returns retrieved event log messages in the domain "elogDomain".
        /// Fetches all messages by default.
        /// </summary>
        /// <param name="elogDomain"></param>
        /// <param name="startSeqNo"></param>
        /// <param name="maxMessages"></param>
        /// <returns></returns>
        Task<RobEventLogMessage[]> GetMessages(int elogDomain, uint startSeqNo = 0, int maxMessages = -1);

        /// <summary>
        /// Request events from an event log.
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        Task<uint> Subscribe(Action<uint> callback);

        /// <summary>
        /// Returns list of domain ids.
        /// </summary>
        /// <returns></returns>
        Task<int[]> GetDomainIds();
    }
}
