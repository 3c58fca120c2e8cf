using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.RobApi2.Parser;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    /// <summary>
    /// Provides information of the IP Address for the strip image streaming server in the Axis Computer.
    /// </summary>
    /// <example>rw/paint/ipsip</example>
    public class IpsIp
    {
        private string _url = "rw/paint/ipsip";
        private RwsTransport _transport;

        /// <summary>
        /// Creates a new ipsip object from transport
        /// </summary>
        /// <param name="transport">The transport to use</param>
        internal IpsIp(RwsTransport transport)
        {
            this._transport = transport;
        }

        internal RwsTransport Transport
        {
            get
            {
                return _transport;
            }
        }


        /// <summary>
        /// Fetches the IP address of the image streaming server.
        /// </summary>
        /// <returns></returns>
        public async Task<IPAddress> GetIPAddressAsync()
        {
            try
            {
                // The awaits do not use ConfigureAwait(false), so blocking on this task from a UI
                // context may deadlock.
                TransportResult result = await Transport.GetAsync(this._url);
                AppState state = await result.ResultToAppState();
                ResourceState resourceState = ((ResourceState)state.State);
                Parser.Resource resource = resourceState.GetResource("ipsip");
                if (resource == null)
                {
                    // A response without an ipsip resource is turned into an error that names the
                    // requested url.
                    throw new RobApi2ClassException("Resource '{0}' not found", new object[] { this._url });
                }
                else
                {
                    // IPAddress.Parse throws FormatException for text that is not an address and
                    // ArgumentNullException for null.
                    return IPAddress.Parse(resource["address"]);
                }
            }
            catch (Exception e)
            {
                // Every failure is logged, then rethrown unchanged to the caller.
                Logger.LogException(e);
                throw;
            }
        }
    }
}
