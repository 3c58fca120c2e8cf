/*
 * Client whose replies are parsed from XHTML: each SendRequestAsync call gets an RwsXmlResponse,
 * so no json=1 parameter is added.
 */
using System.Net;
using System.Threading;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.Desktop
{
    internal class RwsXmlClient : RwsClient
    {
        public RwsXmlClient(string url, NetworkCredential creds, SynchronizationContext syncCtx, RobCommandLogger cmdLogger)
            : base(url, creds, syncCtx, cmdLogger)
        {
        }
        protected override RwsResponseBase CreateResponse()
        {
            return new RwsXmlResponse();
        }
    }
}
