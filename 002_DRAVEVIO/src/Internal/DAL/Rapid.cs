/*
 * Lists task names, taken as the children of the RAPID node under the controller Url.
 */
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics;

namespace Internal.DAL
{
    internal class Rapid : DataAccessObject
    {
        public Rapid(ControllerInternal controller) : base (controller, DRAVEVIO.Robotics.Url.Append(controller.Url, "/RAPID", false))
        {
        }

        public List<string> GetTasks()
        {
            return GetChildren();
        }
    }
}
