/*
 * Declares factories for RWS clients and web sockets tied to a client.
 */
using System.Net;
using System.Threading;

namespace RobotStudio.Services.RobApi
{
    public interface IRwsProvider
    {
        IRwsClient CreateRwsClient(string url, NetworkCredential creds, string systemId, SynchronizationContext synchronizationContext, Internal.RobCommandLogger cmdLogger);
        /// <summary>
        /// Needs an existing client, such as one CreateRwsClient returned.
        /// </summary>
        IRwsWebSocket CreateRwsWebSocket(IRwsClient client, SynchronizationContext synchronizationContext);
    }
}
