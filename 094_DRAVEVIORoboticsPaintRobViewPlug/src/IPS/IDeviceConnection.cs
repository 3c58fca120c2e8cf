namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS
{
    /// <summary>
    /// Represents an IDeviceConnection
    /// </summary>
    public interface IDeviceConnection
    {
        /// <summary>
        /// The name of the connection
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The signal associated with this connection, may be null
        /// </summary>
        ISignal Signal { get; }

        /// <summary>
        /// The device connected, may be null
        /// </summary>
        IDevice Device { get; }
    }
}
