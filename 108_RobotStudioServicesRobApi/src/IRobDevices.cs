namespace RobotStudio.Services.RobApi
{
    using System.Threading.Tasks;

    /// <summary>
    /// Interface for accessing device data.
    /// </summary>
    /// <remarks>
    /// This is an OMG Service Interface (OSI) that is shared between multiple providers.
    /// </remarks>
    public interface IRobDevices
    {
        /// <summary>
        /// includeData defaults to false. Pass true to get device data with the children in one
        /// call.
        /// </summary>
        Task<RobDeviceObject[]> GetDeviceChildren(string deviceUrl, bool includeData = false);

        Task<string> GetDeviceData(string deviceUrl);

        Task<string> TryGetDeviceData(string deviceUrl);
    }
}
