using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS
{
	/// <summary>
	/// One service station found by a scan. All values are fixed at construction.
	/// </summary>
	public class IPSData
	{
		private string m_HostMachine;
		private Version m_Version;

		public string HostMachine
		{
			get { return m_HostMachine; }
		}

		public Version Version
		{
			get { return m_Version; }
		}

		/// <summary>Gets the protocol version of the ip service station. -1 is unknown</summary>
		/// <value>The protocol version.</value>
		public int ProtocolVersion
		{
			get { return m_ProtocolVersion; }
		}

		/// <summary>
		/// -1 stands for an unknown protocol version. The constructor always overwrites it with the
		/// given value.
		/// </summary>
		private int m_ProtocolVersion = -1;


		public IPSData(string hostMachine, Version version, int protocolVersion)
		{
			m_HostMachine = hostMachine;
			m_Version = version;
			m_ProtocolVersion = protocolVersion;
		}
	}
}
