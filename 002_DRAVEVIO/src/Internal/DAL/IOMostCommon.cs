/*
 * Reads the IO_MOST_COMMON configuration under CONFIG/MMC and turns its list of instances into the
 * signal names they hold.
 */
using System.Collections.Generic;

namespace Internal.DAL
{
    internal class IOMostCommon : DataAccessObject
    {
        public IOMostCommon(ControllerInternal controller) : base(controller, DRAVEVIO.Robotics.Url.Append(controller.Url, "/CONFIG", "/MMC", "/IO_MOST_COMMON", false))
        {
        }

        public List<string> GetSignals()
        {
            List<string> ret = GetChildren();

            // Overwrites each instance name in place with its signal_name attribute, costing one
            // adapter read per entry.
            for(int x =0; x < ret.Count; x++)
            {
                string data = GetStringValue(ret[x], "signal_name");
                ret[x] = data;
            }

            return ret;
        }
    }
}
