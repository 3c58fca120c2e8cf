/*
 * Lists the children of the RAPID resource for one named task. Unlike Rapid, the URL parts are
 * passed without leading slashes, and the last Append argument is true.
 */
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL
{
    internal class RapidTask : DataAccessObject
    {
        public RapidTask(ControllerInternal controller, string name)
            : base(controller, DRAVEVIO.Robotics.Url.Append(controller.Url, "RAPID", name, true))
        {
        }

        public List<string> GetModules()
        {
            return GetChildren();
        }
    }//end class
}//end namespace
