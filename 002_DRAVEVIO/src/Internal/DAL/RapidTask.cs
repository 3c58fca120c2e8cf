/*
 * Lists the module names of one named task, taken as the children of that task's node under RAPID.
 */
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics;

namespace Internal.DAL
{
    internal class RapidTask : DataAccessObject
    {
        public RapidTask(ControllerInternal controller, string name) : base(controller, DRAVEVIO.Robotics.Url.Append(controller.Url, "RAPID", name, true))
        {
        }

        public List<string> GetModules()
        {
            return GetChildren();
        }
    }
}
