/*
 * Contract for an object that returns its address as a string.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure
{
    public interface IIpsIp
    {
        string GetAddress();
    }
}
