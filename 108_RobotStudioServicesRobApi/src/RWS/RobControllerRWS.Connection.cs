/*
 * Keeps the connection that the partial controller class routes its work through, exposes it as
 * Connection, and forwards the LAN adaptor IP query to RobApi1Connection.
 */
using RobotStudio.Services.RobApi.Internal;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RWS
{
    partial class RobControllerRWS : IRobController
    {
        public RobControllerConnection Connection => _conn;

        private RobControllerConnectionRWS _conn;

        public RobControllerRWS(RobControllerConnectionRWS conn)
        {
            _conn = conn;
        }

        /// <inheritdoc />          
        public Task<RobLANAdaptorIPConfigInfo> GetLANAdaptorIPConfig()
        {
            return _conn.RobApi1Connection.Controller.GetLANAdaptorIPConfig();
        }
    }
}
