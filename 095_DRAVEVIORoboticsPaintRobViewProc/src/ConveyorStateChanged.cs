/*
 * Declares a handler signature named for conveyor state changes that takes a sender and event
 * arguments.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint
{
    public delegate void ConveyorStateChanged(object sender, EventArgs args);
}
