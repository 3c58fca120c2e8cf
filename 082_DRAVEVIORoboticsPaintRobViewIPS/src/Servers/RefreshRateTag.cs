/*
 * Publishes the group's last refresh time, in milliseconds, as a tag, taking it from the group's
 * stored time on each refresh.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS.Servers
{
	public class RefreshRateTag : SystemTag
	{
	    internal new const string TAGNAME = "RefreshRate";
		internal RefreshRateTag(IPSGroup group) : base(group, TAGNAME)
		{
		}

		public override string Unit
		{
			get { return "msec"; }
		}

		public override object RefreshTag()
		{
			// Kept in _value as well as returned, so the tag holds the latest reading.
			_value = _group._lastGroupRefreshTime;
			return _group._lastGroupRefreshTime;
		}

		public override string ToString()
		{
			// Returns null rather than throwing before any value exists.
			if (Value == null)
			{
				return null;
			}
			
			return Value.ToString();
		}
	}
	
}
