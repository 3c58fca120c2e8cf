/*
 * Defines a callback type that is passed a single DDEClientConnection.
 */
namespace DRAVEVIO.Robotics.Paint.DDEClientLib
{
    public delegate void OnConnectionStateChangeDelegate(DDEClientConnection connection);
}
