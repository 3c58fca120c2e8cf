/*
 * Exposes the group's last IPS command reply, written here by the Command tag; RefreshTag only
 * returns that stored value.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS.Servers
{
	public class CommandResultTag : SystemTag
	{
        internal new const string TAGNAME = "CommandResult";
		internal CommandResultTag(IPSGroup group)
			: base(group, TAGNAME)
		{
		}

		public override object RefreshTag()
		{
			return _value;
		}
	}
}
