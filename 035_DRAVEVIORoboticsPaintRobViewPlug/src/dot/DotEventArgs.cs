/*
 * Holds a device name and a click point as event data; both are set by the constructor and can be
 * changed afterwards.
 */
using System;
using System.Drawing;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CommStatus.IciTopology.dot
{
    public class DotEventArgs : EventArgs
    {
        public DotEventArgs(string dev_name, Point point)
        {
            DeviceName = dev_name;
            ClickPoint = point;
        }

        public Point ClickPoint { get; set; }
        public string DeviceName { get; set; }
    }
}
