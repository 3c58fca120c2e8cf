/*
 * Declares callback signatures for IPS connection and ready-state changes, event-log messages with
 * code and severity, and generic sender or sender-plus-value change notifications.
 */
using DRAVEVIO.Robotics.Paint.Logging;

namespace DRAVEVIO.Robotics.Paint.IPS.Base
{
    public delegate void ConnectionChangedDelegate(IPS connection);
    public delegate void IPSReadyStateChangedDelegate(IPS connection);
    public delegate void ElogDelegate(IPS connection, uint code, Log.Severity severity, string message);
    public delegate void ChangedEventHandler<TSender>(TSender sender);
    public delegate void ValueChangedEventHandler<TSender, TValue>(TSender sender, TValue value);
}
