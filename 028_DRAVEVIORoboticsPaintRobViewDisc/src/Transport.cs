using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Discovery;

namespace DRAVEVIO.Robotics.Paint.RobView.Discovery
{
	/// <summary>
	/// A thin layer above Socket.
	/// </summary>
	public class Transport : IDisposable
	{
		/// <summary>
		/// Failures are swallowed, so the constructor never throws. Socket and endpoint failures
		/// are logged only under a debugger, and they end construction early.
		/// </summary>
		public Transport(IPAddress ipAddress, int port)
		{
			m_ipAddress = ipAddress;
			m_nPort = port;

			try
			{
				m_Socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			}
			catch (Exception exc)
			{
				if (System.Diagnostics.Debugger.IsAttached)
				{
					PluginAPI.Logger.Internal.LogMessage(Severity.Error, "Transport() - new Socket - {0}", exc.Message);
					System.Diagnostics.Debugger.Break();
				}
				return;
			}
			try
			{
				m_EndPoint = new IPEndPoint(m_ipAddress, m_nPort);
			}
			catch (Exception exc)
			{
				if (System.Diagnostics.Debugger.IsAttached)
				{
					PluginAPI.Logger.Internal.LogMessage(Severity.Error, "Transport() - new IPEndPoint - {0}", exc.Message);
					System.Diagnostics.Debugger.Break();
				}
				return;
			}

			// Setting this will cause exception if bind is already in use by another application or instance
			// We should surrounds calls to Send() with try - catch anyway. Who knows.
			try
			{
				// Connect on a UDP socket only fixes the default destination for Send(byte[]); no
				// handshake takes place.
				m_Socket.Connect(m_EndPoint);
			}
			catch (Exception exc)
			{
				// Log exception thrown.
				PluginAPI.Logger.Internal.LogMessage(Severity.Error, "Transport() - m_Socket.Connect - {0}", exc.Message);
			}
		}

		/// <summary>
		/// Dispose of this very instance.
		/// </summary>
		public void Dispose()
		{
			// Safe to call more than once. Send skips the socket once it is null.
			lock (this)
			{
				if (null != m_Socket)
				{
					m_Socket.Close();
					m_Socket = null;
				}
				m_EndPoint = null;
			}
		}

		public void Send(Message msg)
		{
			try
			{
				StringBuilder strMessage = new StringBuilder();
				strMessage.Append(msg.ToString());
				// Each datagram is the message text followed by ";\r\n".
				strMessage.Append(";\r\n");

				// ASCII encoding turns every non-ASCII character, for example in a full user name
				// or a path, into '?'.
				byte[] byteMessage = Encoding.ASCII.GetBytes(strMessage.ToString().ToCharArray());

				// Prevent exception crash.
				try
				{
					if (null != m_Socket)
					{
						m_Socket.Send(byteMessage);
					}
				}
				catch (SocketException exc)
				{
					// Blocked by firewall
					PluginAPI.Logger.Internal.LogMessage(Severity.Warning, "Discovery", "SocketException: Probably blocked by firewall. - {0}", exc.Message);
				}
				catch (Exception exc)
				{
					PluginAPI.Logger.Internal.LogMessage(Severity.Error, "Transport() - m_Socket.Send - {0}", exc.Message);
				}
			}
			catch (Exception)
			{
			}
		}

		// We got all the information from the following URL: http://en.wikipedia.org/wiki/IP_address.
		// IPv4 unicast - 0.0.0.0 to 223.255.255.255.
		protected IPAddress m_ipAddress = null;
		// IPv4 port - 0 to 65535.
		// TCP port service numbers
		// The Well Known Ports are those from 0 through 1023.
		// The Registered Ports are those from 1024 through 49151.
		// The Dynamic and/or Private Ports are those from 49152 through 65535
		protected int m_nPort = -1;
		private IPEndPoint m_EndPoint = null;
		private Socket m_Socket = null;
	}
}
