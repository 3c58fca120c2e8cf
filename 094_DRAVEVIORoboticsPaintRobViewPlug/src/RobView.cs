namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI
{
	/// <summary>
	/// Static holder for the host API. API reads null until the host sets it, so callers should
	/// check for null.
	/// </summary>
	public static class RobView
	{
		#region Constructors

		static RobView()
		{
			// do nothing
		}

		#endregion Constructors


		#region Properties

		private static IRobView m_API;

		public static PluginAPI.IRobView API
		{
			get { return m_API; }

			// only internal assemblies of the API should be able to set this.
			// all other classes (i.e. Plugins for RobView) should use the API.
			internal set { m_API = value; }
		}

		internal static PluginAPI.Internals.IInternals Internals
		{
			// Null when the API object does not implement IInternals.
			get { return m_API as PluginAPI.Internals.IInternals; }
		}

		#endregion
	}
}
