/*
 * API connection states, covering stateless HTTP and the WebSocket lifecycle, with Unknown as the
 * default.
 */
namespace DRAVEVIO.Robotics.RobApi2
{
    public enum RobApi2ConnectionState
    {
        Unknown,
        Error,
        WebsocketErrorClosed,
        StatlessConnected,
        WebsocketConnecting,
        WebsocketOpen,
        WebsocketClosed
    }
}
