namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// Defines the availability of a signal on a device.
    /// </summary>
    public enum Availability
    {
        /// <summary>
        /// Indicates that the availability is unknown - some error has occured.
        /// </summary>
        Unknown = 0x00,

        /// <summary>
        /// Indicates that the signal is automatically available on the IO system
        /// when the device appears on the network.
        /// </summary>
        Available = 0x01,

        /// <summary>
        /// Indicates that the device has been removed from the controller.
        /// </summary>
        Removed = 0x03,

        /// <summary>
        /// Indicates that the device has disappeared from the controller
        /// on the network.
        /// </summary>
        Unavailable = 0x02
    }
} // namespace DRAVEVIO.Robotics.Controllers
