/*
 * Declares a callback taking one bool flag, which View hands to BasicHostLoader.
 */
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens.Host
{
	public delegate void SaveNeededCallback(bool needed);
}
