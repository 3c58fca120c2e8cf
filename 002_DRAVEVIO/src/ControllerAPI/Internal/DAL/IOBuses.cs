using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL
{
    /// <summary>
    /// List all IO buses from a controller
    /// </summary>
    internal class IOBuses : DataAccessObject
    {

        /// <summary>
        /// Constructor.
        /// </summary>
        public IOBuses(ControllerInternal controller)
            : base(controller, DRAVEVIO.Robotics.Url.Append(controller.Url, "/IOSYSTEM", "/IOBUSES", false))
        {
        }

        /// <summary>
        /// List all IO buses from a controller.
        /// </summary>
        /// <returns></returns>
        public List<string> GetBuses()
        {
            return GetChildren();
        }

    }//end class
}//end namespace
