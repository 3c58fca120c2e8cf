/*
 * Holds the timeline's length and block size and builds the list of block-wide segments drawn
 * along the time axis. Changing either value raises a change for TimeLine as well, so a binding
 * rebuilds the list.
 */
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace CcControl.ViewModel
{
    public class TimeLineVm : BindableBase
    {
        /// <summary>
        /// A label is shown every Sec5 blocks; TimeSegment uses this value to space its labels.
        /// </summary>
        public const double Sec5 = 5.0;
        double _timeLineEnd;
        ColorChangeControl _ccControl;
        double _blockSize = 0.5;

        public TimeLineVm(ColorChangeControl ccControl)
        {
            _ccControl = ccControl;
        }

        public double BlockSize
        {
            get { return _blockSize; }
            set
            {
                SetProperty(ref _blockSize, value);
                OnPropertyChanged("TimeLine");
            }
        }

        public double TimeLineEnd
        {
            get { return _timeLineEnd; }
            set
            {
                SetProperty(ref _timeLineEnd, value);
                OnPropertyChanged("TimeLine");
            }
        }

        /// <summary>
        /// The list is rebuilt on every read. For example, with an end of 2.0 and a block size of
        /// 0.5 the loop yields [0,0.5], [0.5,1], [1,1.5] and [1.5,2]. The last segment can extend
        /// past TimeLineEnd when the length is not a whole number of blocks.
        /// </summary>
        public List<TimeSegment> TimeLine
        {
            get
            {
                List<TimeSegment> _timeLine = new List<TimeSegment>();
                for (double i = 0.0; i < TimeLineEnd; i += BlockSize)
                {
                    double start = i;
                    double end = i + BlockSize;
                    _timeLine.Add(new TimeSegment(start, end, this));
                }
                return _timeLine;
            }
        }
    }
}
