/*
 * Holds one sampled value with its time in DateTime ticks and an optional caller tag. Samples are
 * ordered by time alone, so lists of them sort chronologically.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog
{
    public class TimeAndValue : IComparable
    {
        private double _value;
        private long _ticks;

        private object _tag;

        public TimeAndValue()
            : this(0, 0)
        {
            // Empty.
        }

        public TimeAndValue(double value, long ticks)
        {
            _value = value;
            // Ticks are clamped to the DateTime range so Timestamp can build a DateTime. For
            // example, -5 becomes DateTime.MinValue.Ticks, which is 0.
            _ticks = ticks < DateTime.MinValue.Ticks ? DateTime.MinValue.Ticks : ticks > DateTime.MaxValue.Ticks ? DateTime.MaxValue.Ticks : ticks;
        }

        public double Value
        {
            get { return _value; }
            internal set { _value = value; }
        }

        public long Ticks
        {
            get { return _ticks; }
            internal set { _ticks = value; }
        }

        public DateTime Timestamp
        {
            get { return new DateTime(_ticks); }
        }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        /// <summary>
        /// Values are ignored, so two samples with equal ticks compare as 0 even when their values
        /// differ. Any object that is not a TimeAndValue, null included, makes this instance
        /// compare greater.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is TimeAndValue)
            {
                var timeAndValue = (TimeAndValue)obj;
                if (_ticks < timeAndValue.Ticks)
                {
                    return -1;
                }
                else if (_ticks == timeAndValue.Ticks)
                {
                    return 0;
                }
                else if (_ticks > timeAndValue.Ticks)
                {
                    return 1;
                }

                return 2;
            }

            return 1;
        }
    }
}
