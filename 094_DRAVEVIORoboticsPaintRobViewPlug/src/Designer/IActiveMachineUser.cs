using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer
{
    /// <summary>
    /// Interface for a user control that uses ActiveMachineTypeConverter
    /// </summary>
    public interface IActiveMachineUser
    {
        /// <summary>
        /// Property returning active machine, return null if machines not ready, print info message
        /// </summary>
        IMachine ActiveMachine { get; }
    }
}
