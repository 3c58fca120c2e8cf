using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes
{
    /// <summary>
    /// Vendor code of DRAVEVIO facilities, NOFAC for unknown...
    /// </summary>
    public enum Vendors
    {
        /// <summary>
        /// NOFAC stands for an unknown facility, and as the first member it is also the default
        /// value.
        /// </summary>
        NOFAC,
        JPFAC,
        USFAC,
        DEFAC,
        SEROP,
        FRFAC,
        INCRC,
        DECRC
    }

}
