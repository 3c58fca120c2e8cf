/*
 * One block of the timeline axis. It reads the block size from its TimeLineVm, so a segment's
 * label follows the current block size.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace CcControl.ViewModel
{
    public class TimeSegment : BindableBase
    {
        double _start;
        double _end;
        TimeLineVm _timeLineVm;

        public TimeSegment(double start, double end, TimeLineVm timeLineVm)
        {
            _start = start;
            _end = end;
            _timeLineVm = timeLineVm;
        }

        public double Start
        {
            get { return _start; }
        }

        public double End
        {
            get { return _end; }
        }

        public string Text
        {
            get
            {
                if (Start != 0)
                {
                    // The label spacing is block size times Sec5. With a block size of 0.5 the gap
                    // is 2.5, so 2.5 becomes "2.5s" and 3.0 gets no label. The 0.001 tolerance on
                    // both sides of the remainder absorbs floating-point error when the start is a
                    // near multiple. Start 0 is never labelled.
                    double gap = _timeLineVm.BlockSize * TimeLineVm.Sec5;
                    double remainder = System.Math.Abs(Start % gap);
                    if (remainder < 0.001 || (gap - remainder) < 0.001)
                    {
                        return (Start.ToString()) + "s";
                    }
                }
                return string.Empty;
            }
        }
    }
}
