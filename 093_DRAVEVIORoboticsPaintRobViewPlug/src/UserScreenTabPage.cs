/*
 * A tab page that holds a View and its HostControl, and disposes that host control when the page
 * itself is disposed.
 */
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.XML;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens.Host;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens
{
	public class UserScreenTabPage : TabPage
	{
		public UserScreenTabPage()
			: base()
		{
		}

		public UserScreenTabPage(string name)
			: base(name)
		{
		}

		internal View View
		{
			get;
			set;
		}

		internal HostControl HostControl
		{
			get;
			set;
		}

		protected override void Dispose(bool disposing)
		{
			// The host control is disposed before the base tab page. The View is left alone, and a
			// page that never got a host control disposes normally.
			if (HostControl != null)
				HostControl.Dispose();
			base.Dispose(disposing);
		}
	}
}
