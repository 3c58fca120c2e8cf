/*
 * Reports a task's name and whether it is enabled, both taken from a task panel item.
 */
namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    using RobotStudio.Services.RobApi;
    using System;

    [Serializable]
    public class TaskEnabledChangedEventArgs : ControllerEventArgs
    {
        private bool _enabled;
        private string _taskName;

        /// <summary>
        /// Leaves TaskName null and Enabled false.
        /// </summary>
        public TaskEnabledChangedEventArgs()
        {
        }

        internal TaskEnabledChangedEventArgs(RobTaskPanelItem item)
        {
            this._taskName = item.Name;
            // Only the On selection state counts as enabled; every other state gives false.
            this._enabled = item.State == RobTaskSelectionState.On;
        }

        public string TaskName
        {
            get
            {
                return this._taskName;
            }
        }

        public bool Enabled
        {
            get
            {
                return this._enabled;
            }
        }
    }
}
