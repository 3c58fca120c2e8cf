using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents.Commands;
using DRAVEVIO.Robotics.Paint.RobView.SFE_Scene;
using Microsoft.Xna.Framework;
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    /// <summary>
    /// <see cref="EventArgs"/> used when the Content of DrawableController is changed.
    /// </summary>
    public class DrawableControllerEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor for DrawableControllerEventArgs
        /// </summary>
        /// <param name="reason">The reason the DrawableController changed</param>
        public DrawableControllerEventArgs(DrawableControllerReason reason)
        {
            // Stores the value passed in. Listeners read it to learn why the controller's content
            // changed.
            this.Reason = reason;
        }

        /// <summary>
        /// The reason the DrawableController changed.
        /// </summary>
        public DrawableControllerReason Reason { get; set; }
    }
}
