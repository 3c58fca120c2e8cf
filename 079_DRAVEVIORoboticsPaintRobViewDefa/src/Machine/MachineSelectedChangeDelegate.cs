using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

namespace DRAVEVIO.Robotics.Paint.RobView.DefaultSelectors.Machine
{
    /// <summary>
    /// A machine tile was clicked; sender is the tile (MachineGUI).
    /// </summary>
    public delegate void MachineSelectedChangeDelegate(object sender, IMachine machine);
}
