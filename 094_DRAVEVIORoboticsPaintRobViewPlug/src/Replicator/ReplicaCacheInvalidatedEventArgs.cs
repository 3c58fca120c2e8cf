using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator
{
	/// <summary>
	/// Describes the event arguments for when a cached path of a replica has been invalidated.
	/// </summary>
	public class ReplicaCacheInvalidatedEventArgs : System.EventArgs
	{
		/// <summary>
		/// Both values are set only in the constructor; there are no setters.
		/// </summary>
		private string m_path;
		private string m_reason;
		
		/// <summary>
		/// Creates a new ReplicaCacheInvalidatedEventArgs object with the specified path and reason.
		/// </summary>
		/// <param name="path">Path that was invalidated.</param>
		/// <param name="reason">Reason why the cache was invalidated.</param>
		public ReplicaCacheInvalidatedEventArgs(string path, string reason)
		{
			m_path = path;
			m_reason = reason;
		}

		/// <summary>
		/// Returns the path that was invalidated.
		/// </summary>
		public string Path
		{
			get
			{
				return m_path;
			}
		}

		/// <summary>
		/// Returns the reason why the cache was invalidated.
		/// </summary>
		public string Reason
		{
			get
			{
				return m_reason;
			}
		}
	}
}
