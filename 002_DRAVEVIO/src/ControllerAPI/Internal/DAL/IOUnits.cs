using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL
{
    /// <summary>
    /// List all IO units from a bus given by name. 
    /// Example: new IOUnits(controller, "DeviceNet").GetUnits(); to get all units from
    /// the Bus named "DeviceNet".
    /// </summary>
    internal class IOUnits : DataAccessObject
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public IOUnits(ControllerInternal controller, string bus)
            : base(controller, DRAVEVIO.Robotics.Url.Append(controller.Url, "/IOSYSTEM", @"/IOBUSES/" + bus, false))
        {
        }

        /// <summary>
        /// List all IO units from the bus.
        /// </summary>
        /// <returns></returns>
        public List<string> GetUnits()
        {
            return GetChildren();
        }
    }//end class

}//end namespace
