/*
 * Publishes the IPS version held by the group's server as a tag, read from the server again on
 * every refresh.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS.Servers
{
	public class VersionTag : SystemTag
	{
        internal new const string TAGNAME = "Version";
		internal VersionTag(IPSGroup group) : base(group, TAGNAME)
		{
		}
		public override Object RefreshTag()
		{
			return _group._server.IPSVersion;
		}
	}
}
