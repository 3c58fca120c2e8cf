/*
 * Reads the IO_MOST_COMMON configuration list under the controller's CONFIG/MMC URL. GetSignals
 * takes the child ids from the base data-access object and replaces each id in place with its
 * signal_name value.
 */
using System.Collections.Generic;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Configuration;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using DRAVEVIO.Robotics.Controllers.Internal.Adapters;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Internal;
using DRAVEVIO.Robotics.Internal.FileSystemDomain;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL.IO
{
	class IOMostCommon : DataAccessObject
	{
		public IOMostCommon(Controller controller) :
			base(controller, Url.Append(controller.Url,"/CONFIG" , "/MMC", "/IO_MOST_COMMON", false))
		{
		}

		public List<string> GetSignals()
		{
			List<string> ids = GetChildren();
			for (int i = 0; i < ids.Count; i++)
			{
				string signalName = GetStringValue(ids[i], "signal_name");
				// The ids list is overwritten entry by entry and returned, so its order follows
				// GetChildren.
				ids[i] = signalName;
			}
			return ids;
		}
	}

}
