/*
 * Lists the children of the controller's RAPID resource, and GetTasks returns them unchanged from
 * the base class. The URL is fixed in the constructor.
 */
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL
{
    internal class Rapid : DataAccessObject
    {
        public Rapid(ControllerInternal controller)
            : base(controller, DRAVEVIO.Robotics.Url.Append(controller.Url, "/RAPID", false))
        {
        }

        public List<string> GetTasks()
        {
            return GetChildren();
        }

    }//end class
}//end namespace
