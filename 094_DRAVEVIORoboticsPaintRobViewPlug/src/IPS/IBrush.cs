namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS
{
    /// <summary>
    /// Contains information about a paint brush 
    /// </summary>
    public interface IBrush
    {
        /// <summary>
        /// The channel values for this brush
        /// </summary>
        double[] Values { get; set; }

        /// <summary>
        /// The description of this brush
        /// </summary>
        string Description { get; set; }
    }
}
