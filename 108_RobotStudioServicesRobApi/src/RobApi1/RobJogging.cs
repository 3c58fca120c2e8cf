/*
 * Reads and sets the active mechanical unit for jogging. Each call sends a Get or Set command on
 * the motion system resource through the shared controller connection.
 */
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RobApi1
{
    public class RobJogging : IRobJogging
    {
        private RobControllerConnectionRobApi1 _conn;

        private const string _url = "/MOTIONSYSTEM";

        internal RobJogging(RobControllerConnectionRobApi1 conn)
        {
            _conn = conn;
        }

        public Task SetMechUnit(string mechUnit)
        {
            return _conn.SendCommand("Set", _url, "MechUnit", mechUnit);
        }

        public Task<string> GetMechUnit()
        {
            // The Get carries an empty argument, and the reply string is returned unchanged.
            return _conn.SendCommand<string>("Get", _url, "MechUnit", "", s => { return s; });
        }

    }
}
