using System;

using RobotStudio.Services.RobApi;
using RobotStudio.Services.RobApi.Internal;


namespace DRAVEVIO.Robotics.RobotStudio.Controllers
{
    /// <summary>
    /// Event argument for ControllerAdded and ControllerRemoved events.
    /// </summary>
    public class ControllerReferenceChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Set once in the internal constructor, so only this assembly creates these arguments and
        /// the controller cannot be replaced afterwards.
        /// </summary>
        ControllerObjectReference m_ctrl;

        internal ControllerReferenceChangedEventArgs(ControllerObjectReference ctrl)
        {
            m_ctrl = ctrl;
        }
        /// <summary>
        /// The controller reference associated with the event.
        /// </summary>
        public ControllerObjectReference Controller
        {
            get { return m_ctrl; }
        }
    }
}
