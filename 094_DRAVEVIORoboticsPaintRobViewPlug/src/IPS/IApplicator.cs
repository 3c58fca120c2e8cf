namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS
{
    /// <summary>
    /// Represents an Applicator
    /// </summary>
    public interface IApplicator
    {
        /// <summary>
        /// The name of the applicator
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Flag telling if the applicator is enabled. Also used to set
        /// applicator enable/disabled
        /// </summary>
        bool Enable { get; set; }

        /// <summary>
        /// Flag signalling a needle check in process
        /// </summary>
        bool Needle { get; }

        /// <summary>
        /// Flag that signals if an error has accured
        /// </summary>
        bool Error { get; }

        /// <summary>
        /// Flag that tells if the applicator is connected
        /// </summary>
        bool Connected { get; }

        /// <summary>
        /// Flag that signals that high voltage is on the applicator
        /// </summary>
        bool HighVoltage { get; }
    }
}
