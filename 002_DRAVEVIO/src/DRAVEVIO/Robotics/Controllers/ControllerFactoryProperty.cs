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
        IPAddress,

        /// <summary>
        /// Nothing special about the controller.
        /// </summary>
        Undefined,

        /// <summary>
        /// The controller is a virtual one.
        /// </summary>
        RunVirtual
    }
} // namespace DRAVEVIO.Robotics.Controllers
