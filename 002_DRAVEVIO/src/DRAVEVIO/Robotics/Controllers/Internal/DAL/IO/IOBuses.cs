/*
 * Lists the child entries under /IOSYSTEM/IOBUSES of the controller; GetBuses returns the
 * inherited GetChildren result unchanged.
 */
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL.IO
{
    class IOBuses : DataAccessObject
    {
        public IOBuses(Controller controller)
            : base(controller,Url.Append(controller.Url,"/IOSYSTEM","/IOBUSES"))
        {
        }

        public List<string> GetBuses()
        {
            return GetChildren();
        }
    }
}
