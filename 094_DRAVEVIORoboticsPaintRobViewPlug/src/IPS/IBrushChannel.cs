namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS
{
    /// <summary>
    /// Represents an paint brush channel, i.e. paintpressure or paintflow
    /// </summary>
    public interface IBrushChannel
    {
        /// <summary>
        /// The name of the paint brush channel
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The measurement unit of the paint brush channel
        /// </summary>
        string Unit { get; }

        /// <summary>
        /// The maximum value of the paint brush channel
        /// </summary>
        double Max { get; }

        /// <summary>
        /// The minimum value of the paint brush channel
        /// </summary>
        double Min { get; }
    }
}
