/*
 * Lists the units under one bus by appending "/IOBUSES/" plus the bus name to /IOSYSTEM; GetUnits
 * returns GetChildren of that url.
 */
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL.IO
{
    class IOUnits : DataAccessObject
    {
        public IOUnits(Controller controller, string bus)
            : base(controller, Url.Append(controller.Url, "/IOSYSTEM", "/IOBUSES/" + bus))
        {
        }

        public List<string> GetUnits()
        {
            return GetChildren();
        }
    }
}
