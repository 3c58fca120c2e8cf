/*
 * Event data carrying the AnalogAxis that changed. The axis can be replaced after construction
 * through the setter.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.Controls.Trend
{
    public class AxisChangedEventArgs : EventArgs
    {
        private AnalogAxis m_axis;
        public AxisChangedEventArgs(AnalogAxis axis)
        {
            m_axis = axis;
        }

        public AnalogAxis Axis
        {
            get
            {
                return m_axis;
            }
            set
            {
                m_axis = value;
            }
        }
    }
}
