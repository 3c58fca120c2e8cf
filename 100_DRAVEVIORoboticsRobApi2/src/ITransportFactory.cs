/*
 * Builds an HTTP client from a username, password and domain, and a WebSocket from a URL and
 * optional subprotocols.
 */
namespace DRAVEVIO.Robotics.RobApi2
{
    internal interface ITransportFactory
    {
        IRobHttpClient GetHttpClient(string username, string password, string domain);

        IWebSocket GetWebSocket(string wsUrl, params string[] protocols);
    }
}
