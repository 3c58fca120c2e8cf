namespace RobotStudio.Services.RobApi
{
    using System.Threading.Tasks;

    /// <summary>
    /// Interface for accessing data.
    /// </summary>
    /// <remarks>
    /// This is an OMG Service Interface (OSI) that is shared between multiple providers.
    /// </remarks>
    public interface IRobData
    {
        Task<string> GetValue(string url);

        /// <summary>
        /// The log flag is passed through with the write. TrySetValue takes the same arguments.
        /// </summary>
        Task SetValue(string url, string value, bool log);

        Task<string> TryGetValue(string url);

        /// <summary>
        /// Reports the outcome as a RobApiResult, with the same url, value and log as SetValue.
        /// </summary>
        Task<RobApiResult> TrySetValue(string url, string value, bool log);
    }
}
