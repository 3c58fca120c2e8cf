/*
 * Fetches the "ipsip" resource and returns its "address" property as an IPAddress; each call makes
 * one GET and nothing is cached.
 */
using System;
using System.Net;
using DRAVEVIO.Robotics.RobApi2.Parser;
using DRAVEVIO.Robotics.RobApi2.Parser.Forms;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    public class IpsIp
    {
        string _url = "rw/paint/ipsip";
        RwsTransport _transport;

        internal IpsIp(RwsTransport transport)
        {
            _transport = transport;
        }

        internal RwsTransport Transport
        {
            get
            {
                return _transport;
            }
        }

        /// <summary>
        /// Throws RobApi2ClassException when the response has no "ipsip" resource, and
        /// FormatException from IPAddress.Parse when the text is not an IP address. Every exception
        /// is logged and rethrown unchanged.
        /// </summary>
        public async System.Threading.Tasks.Task<IPAddress> GetIPAddressAsync()
        {
            try
            {
                // The using block disposes the transport result whether the method returns or
                // throws.
                using (TransportResult transportResult = await Transport.GetAsync(_url))
                {
                    AppState appState = await transportResult.ResultToAppState();
                    ResourceState resourceState = appState.State as ResourceState;
                    Resource resource = resourceState.GetResource("ipsip");
                    if (resource == null)
                    {
                        throw new RobApi2ClassException("Resource '{0}' not found", new object[]
                        {
                            this._url
                        });
                    }

                    return IPAddress.Parse(resource["address"]);
                }
            }
            catch(Exception e)
            {
                Logger.LogException(e);

                throw;
            }
        }
    }
}
