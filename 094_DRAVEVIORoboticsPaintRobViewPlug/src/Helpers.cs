using System;
using System.Net;
using System.Net.Sockets;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI
{
	/// <summary>
	/// 	Helper classes for RobView
	/// </summary>
	/// <copydoc>DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Helpers</copydoc>
	public static class Helpers
	{
		/// <summary>
		/// 	Network helpers
		/// </summary>
		public static class Net
		{
			/// <summary>
			/// 	Copy of cached data from LocalHost
			/// </summary>
			private static IPAddress m_LocalHostIP;

			/// <summary>
			/// 	Queries an IP address in string format if it is the LocalPC or not.
			/// </summary>
			/// <param name="node">is the IP number in string format</param>
			/// <returns>true if it is the LocalPC.</returns>
			public static bool IsLocalHost(string node)
			{
				// IPAddress.Parse throws on null or malformed text instead of returning false.
				return IsLocalHost(IPAddress.Parse(node));
			}

			/// <summary>
			/// 	Queries a network node (IP) of it is the localhost or not.
			/// </summary>
			/// <param name="node">Node (IP Address)</param>
			/// <returns><c>true</c> if it is the LocalPC (including loopback).</returns>
			public static bool IsLocalHost(IPAddress node)
			{
				// Matches only the cached local IPv4 address and 127.0.0.1. Null, ::1 and other
				// local addresses return false.
				if (node != null && (node.Equals(LocalHost) || node.Equals(IPAddress.Parse("127.0.0.1"))))
				{
					return (true);
				}
				
				return false;
			}

			/// <summary>
			/// 	Tries to obtain the computer host name.
			/// </summary>
			/// <returns>The host name for the local computer</returns>
			public static string GetHostName()
			{
				return (Dns.GetHostName());
			}

			/// <summary>
			/// 	Tries to obtain a valid IPv4 address for the local PC.
			/// </summary>
			/// <returns>
			/// 	An IPv4 address
			/// </returns>
			public static IPAddress LocalHost
			{
				get
				{
					// Only a non-loopback IPv4 address is cached. The fallbacks below are not
					// cached, so the DNS lookup and the error log repeat on every call.
					if (m_LocalHostIP == null)
					{
						IPHostEntry hostEntry = Dns.GetHostEntry(GetHostName());

						// Search for a valid IP4 address
						foreach (IPAddress ip in hostEntry.AddressList)
						{
							if (ip.AddressFamily == AddressFamily.InterNetwork)
							{
								if (!IPAddress.IsLoopback(ip))
								{
									m_LocalHostIP = ip;
									break;
								}
							}
						}
						if (m_LocalHostIP == null)
						{
							Logger.Internal.LogMessage(Severity.Error, "RobView", "This PC has no usable IP address. Please check the network configuration");
							if (hostEntry.AddressList.Length == 1)
							{
								// A single listed address is returned whatever its family, even
								// when it is loopback or IPv6.
								return (hostEntry.AddressList[0]);
							}

							return IPAddress.Parse("127.0.0.1");
						}
					}
					return m_LocalHostIP;
				}
			}
		}
	}
}
