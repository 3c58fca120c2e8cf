namespace RobICI.NET
{
	/// <summary>
	/// the type of network connection to use to communicate with the system
	/// </summary>
	public enum ConnectionType
	{
		/// <summary>
		/// TCP/IP network connection (most common)
		/// </summary>
		TCP,
		/// <summary>
		/// UDP network connection (RobICI.NET specific extension)
		/// </summary>
		UDP,
	}
}
