/*
 * Restarts the robot controller through one POST request and reports the outcome as a bool; the
 * body of a failed reply goes to the debug log and is not thrown.
 */
namespace DRAVEVIO.Robotics.RobApi2.Controller
{
    using System;
    using System.Threading.Tasks;

    public class ControllerDomain
    {
        private RwsTransport _transport;
        private RobApi2Connection _connection;
        private string _url = "ctrl";

        internal ControllerDomain(RwsTransport transport, RobApi2Connection connection)
        {
            this._transport = transport;
            this._connection = connection;
        }

        public async Task<bool> Restart()
        {
            var data = new System.Collections.Generic.Dictionary<string, string>();
            data.Add("restart-mode", "restart");

            // Posts restart-mode=restart to the relative path ctrl?action=ctrl-restart; the using
            // block disposes the reply on every return path.
            using (var res = await _transport.PostAsync(_url + "?action=ctrl-restart", data))
            {
                if (res.IsSuccessStatusCode)
                {
                    return true;
                }

                var content = await res.ReadContentAsync();
                Logger.LogDebugMessage("Controller", content, Severity.Debug);

                return false;
            }
        }
    }
}
