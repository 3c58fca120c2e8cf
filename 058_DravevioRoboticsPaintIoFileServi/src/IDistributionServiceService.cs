using System.ServiceModel;

namespace Dravevio.Robotics.Paint.Io.FileServiceShared
{
    /// <summary>
    /// Separate contract from the file service, keyed by a string machineId rather than the int
    /// file service id. Callers must not pass a file service id here.
    /// </summary>
    [ServiceContract]
    public interface IDistributionServiceService
    {
        /// <summary>
        /// Get a distribution set.
        /// </summary>
        /// <param name="machineId">Id of the machine</param>
        /// <param name="specialfolderName">Name of the directory.</param>
        /// <param name="filePath">File path.</param>
        /// <returns>A distribution set.</returns>
        [OperationContract]
        DistributionSet GetDistributionSet(string machineId, string specialfolderName, string filePath);
    }
}
