/*
 * Lists signal names, taken as the children of the IOSYSTEM/IOSIGNALS node of the controller.
 */
using System.Collections.Generic;

namespace Internal.DAL.IO
{
    internal class IOSignals : DataAccessObject
    {
        public IOSignals(ControllerInternal controller) : base(controller, DRAVEVIO.Robotics.Url.Append(controller.Url, "/IOSYSTEM", "/IOSIGNALS", false))
        {
        }

        public List<string> GetSignals()
        {
            return GetChildren();
        }
    }
}
