using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeConverters
{
    /// <summary>
    /// Interface for a user control that uses the machine type converter
    /// </summary>
    public interface IMachineTypeConverterUser
    {
        /// <summary>
        /// Property returning plant structure, return null if machines not ready, print info message
        /// </summary>
        IPlantStructure PlantStructure { get; }
    }
}
