/*
 * Reads and sets the controller's current mechanical unit through the /rw/motionsystem REST
 * resource, using the connection's shared RWS client.
 */
using System.Linq;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RWS
{
    internal class RobJoggingRWS : IRobJogging
    {
        private RobControllerConnectionRWS _conn;


        public RobJoggingRWS(RobControllerConnectionRWS conn)
        {
            _conn = conn;
        }


        public async Task<string> GetMechUnit()
        {
            var response = await _conn.RwsClient.GetAsync("/rw/motionsystem").ConfigureAwait(false);
            // If no item is titled motionsystem, FirstOrDefault returns null and the indexer
            // throws.
            return response.Items.FirstOrDefault(i => i.Title == "motionsystem")["mechunit-name"];
        }

        public Task SetMechUnit(string mechUnit)
        {
            return _conn.RwsClient.PostAsync($"/rw/motionsystem/{mechUnit}");
        }
    }
}
