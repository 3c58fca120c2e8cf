/*
 * Reads bus configuration from the /CONFIG/EIO/EIO_BUS url. Each getter looks up one attribute of
 * a named bus instance through GetStringValue: BusType for GetType and PhysicalValue for GetState.
 */
using DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL.IO
{
    class IOBus : DataAccessObject
    {
        public IOBus(Controller controller)
            : base(controller,Url.Append(controller.Url,"/CONFIG","/EIO","/EIO_BUS"))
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
