/*
 * Abstract base whose subclasses scan one IP address and return the IPSData entries found there.
 */
using System.Collections.Generic;
using System.Net;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS
{
	public abstract class IPSScanner
	{
		public abstract List<IPSData> Scan(IPAddress node);
	}
}
