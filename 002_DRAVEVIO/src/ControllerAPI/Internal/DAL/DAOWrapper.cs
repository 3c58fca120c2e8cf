/*
 * Builds a data access object whose root is the controller's url with CONFIG, the given type and
 * the given instance appended.
 */
using System.CodeDom;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using Adapters;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL
{
    internal class DAOWrapper : DataAccessObject
    {
        public DAOWrapper(Controller controller, string type, string instance)
            : base(controller.InternalController, Url.Append(controller.Url, "CONFIG", type, instance, true))
        {
        }
    }
}
