namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructure.GUI
{
    using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Discovery;

    /// <summary>
    /// Defines the <see cref="IPlantStructureSynchronization" />.
    /// </summary>
    public interface IPlantStructureSynchronization
    {
        /// <summary>
        /// Gets the Discovery.
        /// </summary>
        IDiscovery Discovery { get; }

        /// <summary>
        /// The SynchronizePlantstructure.
        /// </summary>
        /// <param name="message">The message<see cref="IMessage"/>.</param>
        void SynchronizePlantstructure(IMessage message);
    }
}
