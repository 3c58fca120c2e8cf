using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.Ims
{
    /// <summary>
    /// One sample of the IMS trend: the X, Y and Z velocities and the reorientation at a time.
    /// </summary>
    public class Data
    {
        public double x;
        public double y;
        public double z;
        public double rot;
        public DateTime timestamp;
    }
}
