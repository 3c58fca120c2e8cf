/*
 * Single shared factory behind ITransportFactory; every call builds a new RobHttpClient from
 * credentials or a new WebSocketWrapper from a URL and protocols.
 */
namespace DRAVEVIO.Robotics.RobApi2
{
    internal class TransportFactory : ITransportFactory
    {
        private static TransportFactory _current = new TransportFactory();

        public static TransportFactory Current
        {
            get { return _current; }
        }

        public IRobHttpClient GetHttpClient(string username, string password, string domain)
        {
            return new RobHttpClient(username, password, domain);
        }

        public IWebSocket GetWebSocket(string wsUrl, params string[] protocols)
        {
            return new WebSocketWrapper(wsUrl, protocols);
        }
    }
}
