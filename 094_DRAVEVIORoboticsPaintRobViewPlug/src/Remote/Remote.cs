/*
 * Client for a .NET Remoting object. The constructor builds a TCP URL on port 7070 and gets an
 * IRemote proxy, and ServiceAccess forwards to its Test method.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Remote
{
	public class Remote
	{
		#region Remote Object Interface Definition

		public interface IRemote
		{
			/// <summary>
			///     Test method
			/// </summary>
			/// <returns>Test result.</returns>
			int Test();
		}
		#endregion

		private IRemote proxy;

		public Remote(string address)
		{
			if (address == "" || address == null)
			{
				this.proxy = (IRemote)Activator.GetObject(typeof(IRemote),
					"tcp://localhost:7070/Remote");
			}
			else
			{
				string addr = "tcp://" + address + ":7070/Remote";
				this.proxy = (IRemote)Activator.GetObject(typeof(IRemote),
					addr);
			}
		}

		public int ServiceAccess()
		{
			if (this.proxy != null)
			{
				return this.proxy.Test();
			}
			// -1 is returned only when no proxy is held. Exceptions from the remote Test call
			// propagate to the caller.
			return -1;
		}

	}
}
