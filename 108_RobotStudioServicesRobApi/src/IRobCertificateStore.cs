/*
 * Declares asynchronous certificate store access: listing stores per group and certificates per
 * store, clearing a store, and adding a certificate from a controller file.
 */
namespace RobotStudio.Services.RobApi
{
    using System.Threading.Tasks;

    public interface IRobCertificateStore
    {
        RobControllerConnection Connection { get; }

        Task<string[]> GetCertificateStores(string group);

        Task<string[]> GetCertificates(string group, string store);

        Task ClearCertificateStore(string group, string store);

        Task AddCertificateFromController(string group, string store, string filePath);
    }
}
