/*
 * Lists the unit names of one bus, taken as the children of IOSYSTEM/IOBUSES followed by the bus
 * name.
 */
using System.Collections.Generic;

namespace Internal.DAL
{
    internal class IOUnits : DataAccessObject
    {
        public IOUnits(ControllerInternal controller, string bus): base(controller, DRAVEVIO.Robotics.Url.Append(controller.Url, "/IOSYSTEM", "/IOBUSES/" + bus, false)) 
        {
        }

        public List<string> GetUnits()
        {
            return GetChildren();
        }
    }
}
