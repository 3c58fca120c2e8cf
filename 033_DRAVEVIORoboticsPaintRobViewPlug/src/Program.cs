using System;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CBS
{
    /// <summary>
    /// Runs the CBS form on its own, outside a host.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Windows Forms needs these set before the first window is created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new CBS());
        }
    }
}
