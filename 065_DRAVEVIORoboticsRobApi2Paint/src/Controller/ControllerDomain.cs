/*
 * Wraps controller-level operations over the shared transport. Restart posts a restart request to
 * the "ctrl" resource and reports success as a bool, logging the response body at debug level when
 * it fails. IsStartupReadyAsync passes straight through to the transport.
 */
using DRAVEVIO.Robotics.RobApi2.Paint;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2.Paint.Controller
{

    public class ControllerDomain
    {
        RwsTransport _transport;
        RobApi2Connection _connection;

        internal ControllerDomain(RwsTransport transport, RobApi2Connection connection)
        {
            this._transport = transport;
            this._connection = connection;
        }

        /// <summary>
        /// This is the relative resource path. Restart appends the action query to it, giving
        /// "ctrl?action=ctrl-restart".
        /// </summary>
        private string _url = "ctrl";

        public async Task<bool> Restart()
        {
            var cont = new List<KeyValuePair<string, string>>();
            cont.Add(new KeyValuePair<string, string>("restart-mode", "restart"));
            using (var res = await this._transport.PostAsync(this._url + "?action=ctrl-restart", cont))
            {
                if (res.IsSuccessStatusCode)
                {
                    return true;
                }

                Logger.LogDebugMessage("Controller", await res.ReadContentAsync(), Severity.Debug);
                return false;
            }
        }

        public Task<bool> IsStartupReadyAsync()
        {
            return this._transport.IsStartupReadyAsync();
        }
    }
}
