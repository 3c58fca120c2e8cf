namespace DRAVEVIO.Robotics.RobApi2.Paint
{

	/// <summary>
	/// Process-wide factory that hands out a new HTTP client or WebSocket on every call.
	/// </summary>
	public class TransportFactory : ITransportFactory
	{
		private static TransportFactory _current = new TransportFactory();

		public static TransportFactory Current { get { return _current; } }

		/// <summary>
		/// Registers this instance as the current transport factory.
		/// </summary>
		public void Configure()
		{
			DRAVEVIO.Robotics.RobApi2.Paint.TransportFactoryFactory.SetCurrent(this);
		}

		public IRobHttpClient GetHttpClient(string username , string password , string domain)
		{
			return new RobHttpClient(username, password, domain);
		}

		public IWebSocket GetWebSocket(string wsUrl, params string[] protocols)
		{
			return new WebSocketWrapper(wsUrl, protocols);
		}
	}
}
