/*
 * Builds a new ControlTypeList on each call from the application's registered control types,
 * filing each under its own Category.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginManagement
{
    class Controls : DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.IControls
    {
        public IControlTypeList GetPluginControlTypes()
        {
            ControlTypeList ctrllist = new ControlTypeList();
            foreach (RobViewControlType rvctrl in MainForm.theRobView.RobViewControlTypes)
            {
                // AddControlType merges categories that differ only in letter case.
                ctrllist.AddControlType(rvctrl as DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.IControl, (rvctrl as DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.IControl).Category);
            }
            return ctrllist;
        }
    }

}
