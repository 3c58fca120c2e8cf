/*
 * Lists bus names, taken as the children of the IOSYSTEM/IOBUSES node of the controller.
 */
using System.Collections.Generic;

namespace Internal.DAL
{
    internal class IOBuses : DataAccessObject
    {
        public IOBuses(ControllerInternal controller) : base(controller, DRAVEVIO.Robotics.Url.Append(controller.Url, "/IOSYSTEM", "/IOBUSES", false))
        {
        }

        public List<string> GetBuses()
        {
            return GetChildren();
        }
    }
}
