using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes
{
    /// <summary>
    /// Vendor code of DRAVEVIO facilities, None for unknown...
    /// </summary>
    public enum Vendors
    {
        /// <summary>
        /// None stands for an unknown facility, and as the first member it is also the default
        /// value.
        /// </summary>
        None,
        JPFAC,
        USFAC,
        DEFAC,
        SEROP,
        FRFAC,
        INCRC,
        DECRC,
        DRAVEVIO,
        IndependentSoftwareVendor,
        OEM
    }

}
