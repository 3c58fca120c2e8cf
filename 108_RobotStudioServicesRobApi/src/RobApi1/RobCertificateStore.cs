using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RobApi1
{
    /// <summary>
    /// Certificate stores of the controller. RobApi1 has no commands for them; they go through
    /// the RWS connection of the controller.
    /// </summary>
    internal class RobCertificateStore : IRobCertificateStore
    {
        private RobControllerConnectionRobApi1 _conn;

        internal RobCertificateStore(RobControllerConnectionRobApi1 conn)
        {
            _conn = conn;
        }

        private IRobCertificateStore Rws => _conn.GetRWS().CertificateStore;

        public RobControllerConnection Connection => _conn;

        public Task<string[]> GetCertificateStores(string group) => Rws.GetCertificateStores(group);

        public Task<string[]> GetCertificates(string group, string store) => Rws.GetCertificates(group, store);

        public Task ClearCertificateStore(string group, string store) => Rws.ClearCertificateStore(group, store);

        public Task AddCertificateFromController(string group, string store, string filePath) => Rws.AddCertificateFromController(group, store, filePath);
    }
}
