namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI
{
    /// <summary>
    /// Describes the skin of the RobView GUI
    /// </summary>
    public interface ISkin
    {
        /// <summary>
        /// The shading of the background
        /// </summary>
        Shading BackGroundShading { get; }
    }
}
