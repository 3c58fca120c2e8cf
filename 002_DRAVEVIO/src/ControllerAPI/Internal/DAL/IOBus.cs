/*
 * Reads the BusType and PhysicalValue attributes of named instances under the controller's EIO_BUS
 * configuration url, returning them as strings through the base class lookups.
 */
using System.Linq;
using DRAVEVIO.Robotics;
using Adapters;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL
{
    internal class IOBus : DataAccessObject
    {
        public IOBus(ControllerInternal controller)
            : base(controller, Url.Append(controller.Url, "/CONFIG", "/EIO", "/EIO_BUS", false))
        {
        }

        public string GetType(string instance)
        {
            return GetStringValue(instance, "BusType");
        }

        public string GetState(string instance)
        {
            return GetStringValue(instance, "PhysicalValue");
        }
    }
}
