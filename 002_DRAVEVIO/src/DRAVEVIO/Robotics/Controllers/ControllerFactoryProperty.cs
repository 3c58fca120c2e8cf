namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// Defines the a Controller designation property used to find
    /// controllers with <see cref="ControllerFactory"/>.
    /// </summary>
    public enum ControllerFactoryProperty
    {
        /// <summary>
        /// Controller UUID property.
        /// </summary>
        SystemId,

        /// <summary>
        /// Controller ip-address property.
        /// </summary>
        IPAddress
    }
} // namespace DRAVEVIO.Robotics.Controllers
