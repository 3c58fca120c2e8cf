/*
 * Specializes the shared RWS client only in the response it creates, so every reply is parsed as
 * XHTML by RwsXmlResponse.
 */
namespace RobotStudio.Services.RobApi.Transport.RWS
{
    using System.Net;
    using System.Threading;
    using RobotStudio.Services.RobApi.Internal;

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
