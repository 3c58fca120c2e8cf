/*
 * Side panel of up to three image buttons, each of which asks the plugin host to activate another
 * plugin by name, passing null as the second argument. The flag constructor chains to the default
 * one, so the buttons exist before their visibility is set.
 */
using System;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Paint.RobView.GUILibrary;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogCommon
{
    public partial class SideViewControl : UserControl
    {
        public SideViewControl(bool eventLog, bool reports, bool pareto):
            this()
        {
            // Hidden buttons are not laid out by the flow panel, so the visible ones close up with
            // no gap.
            btnEventLog.Visible = eventLog;
            btnPareto.Visible = pareto;
            btnReports.Visible = reports;
        }

        public SideViewControl()
        {
            // Creates the buttons and wires their click handlers, so it must run before any button
            // is touched.
            InitializeComponent();
        }

        private void btnEventLog_Click(object sender, EventArgs e)
        {
            API.Plugins.ActivatePlugin("Event view", null);
        }

        private void btnReports_Click(object sender, EventArgs e)
        {
            API.Plugins.ActivatePlugin("Event Reports", null);
        }

        private void btnPareto_Click(object sender, EventArgs e)
        {
            API.Plugins.ActivatePlugin("Pareto analysis", null);
        }

    }
}
