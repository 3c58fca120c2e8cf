/*
 * Holds a snapshot of one robot's id, name and visibility for the filter dialog. Only Visible can
 * change after construction, and that change stays in this object, not in the Robot.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.GUI
{
    public class MachineVm
    {
        private bool _visible;

        /// <summary>
        /// A null robot throws here because its members are read directly.
        /// </summary>
        public MachineVm(Data.Robot robot)
        {
            RobotId = robot.RobotId;
            Name = robot.Name;
            _visible = robot.Visible;
        }

        public int RobotId
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
            }
        }
    }
}
