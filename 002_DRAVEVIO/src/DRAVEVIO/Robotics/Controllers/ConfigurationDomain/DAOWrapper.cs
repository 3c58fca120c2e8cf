using DRAVEVIO.Robotics.Controllers.Internal.DAL;
using InternalDomain = DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.ConfigurationDomain
{
    /// <summary>
    /// The DAOWrapper encapsulates DataAccessObject for a configuration
    /// instance of a certain type.
    /// </summary>
    internal class DAOWrapper : DataAccessObject
    {
        /// <summary>
        /// Gets a configuration object of a certain type and instance.
        /// </summary>
        /// <param name="controller">The controller object.</param>
        /// <param name="type">The config type.</param>
        /// <param name="instance">The config instance.</param>
        public DAOWrapper(Controller controller, string type, string instance)
            : base(controller.InternalController,
                Url.Append(controller.Url, "CONFIG", type, instance, true))
        {
        }
    }
}
