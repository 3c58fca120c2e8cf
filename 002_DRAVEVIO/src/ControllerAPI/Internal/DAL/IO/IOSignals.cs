/*
 * Lists the children of the controller's IOSYSTEM/IOSIGNALS resource. The URL is built once in the
 * constructor, and GetSignals returns the base class's child list unchanged.
 */
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL.IO
{
    internal class IOSignals: DataAccessObject
    {
        public IOSignals(ControllerInternal controller)
            : base(controller, DRAVEVIO.Robotics.Url.Append(controller.Url, "/IOSYSTEM", "/IOSIGNALS", false))
        {
        }

        public List<string> GetSignals()
        {
            return GetChildren();
        }
    }//end class
}//end namespace
