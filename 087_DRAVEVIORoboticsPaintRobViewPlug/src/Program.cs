/*
 * Starts the application: turns on visual styles and default GDI text rendering, then runs the
 * IpsExplorer form until it closes.
 */
using System;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsExplorer
{
	static class Program
	{
		/// <summary>
		/// Application entry point.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new IpsExplorer());
		}
	}
}
