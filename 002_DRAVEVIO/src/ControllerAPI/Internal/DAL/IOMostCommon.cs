/*
 * Lists signal names from the IO_MOST_COMMON configuration: each child entry name is looked up and
 * replaced in the same list by its signal_name value, so the result keeps the child order.
 */
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics;
using Adapters;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL
{
    internal class IOMostCommon : DataAccessObject
    {
        public IOMostCommon(ControllerInternal controller)
            : base(controller, Url.Append(controller.Url, "/CONFIG", "/MMC", "/IO_MOST_COMMON", false))
        {
        }

        public List<string> GetSignals()
        {
            List<string> children = GetChildren();

            for (int i = 0; i < children.Count; i++)
            {
                string newValue = GetStringValue(children[i], "signal_name");
                children[i] = newValue;
            }

            return children;
        }
    }
}
