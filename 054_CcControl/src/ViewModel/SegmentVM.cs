/*
 * Describes the stretch of one signal between a start set point and an end set point, and derives
 * its value, times, lock state and fill brush from those two points. With no start point the
 * segment is undefined: its value is UNDEFINED and its start time is -1. With no end point it is
 * endless and its end time is -1. The time tests compare edges, some exactly and some with 0.001
 * slack, and the command factory uses them to choose how a drag changes the signal.
 */
using CcControl.Model;
using System;
using System.Windows.Media;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace CcControl.ViewModel
{
    public class SegmentVM : BindableBase
    {
        /// <summary>
        /// Marker value for a segment with no start point. IsUndefined compares against it, so a
        /// real start value of -9 would also read as undefined.
        /// </summary>
        public const int UNDEFINED = -9;

        protected CcControl.Model.SetTmSignal _start;
        protected CcControl.Model.SetTmSignal _end;
        protected SignalVM _signalVM;
        private DrawingBrush _chess;

        protected SegmentVM(SignalVM signalVM)
        {
            _signalVM = signalVM;
        }

        public SegmentVM(SignalVM signalVM, Model.SetTmSignal start, Model.SetTmSignal end)
            : this(signalVM)
        {
            _start = start;
            _end = end;
        }

        public virtual Brush Background
        {
            // Checked in this order: a complex start gives a checkerboard in the signal colour, a
            // complex end orange-red, a missing start beige, and anything else the signal's type
            // brush.
            get
            {
                if (_start is ComplexSetTmSignal)
                {
                    return GetChessBrush(_signalVM.Color);
                }
                if (_end is ComplexSetTmSignal)
                {
                    return Brushes.OrangeRed;
                }
                if (_start == null)
                {
                    return Brushes.Beige;
                }
                return _signalVM.TypeBrush;
            }
        }

        public bool IsLocked
        {
            get
            {
                // The segment is locked when either of its points is locked.
                return (_start != null && _start.Locked) || (_end != null && _end.Locked);
            }
        }

        public string TextValue
        {
            get
            {
                // Undefined segments and the value 1 show no text; e.g. 0.5 shows "0.5".
                if (!IsUndefined && Value != 1)
                {
                    return Value.ToString();
                }
                return String.Empty;
            }
        }

        public virtual double Value
        {
            get
            {
                if (_start != null)
                {
                    return _start.Value;
                }
                return UNDEFINED;
            }
        }
        
        public virtual double StartTime
        {
            get
            {
                if (_start == null)
                {
                    return -1;
                }
                return _start.WaitFromStart;
            }
        }

        public virtual double EndTime
        {
            get
            {
                if (_end == null)
                {
                    return -1;
                }
                return _end.WaitFromStart;
            }
        }

        public SignalVM Parent
        {
            get
            {
                return _signalVM;
            }
        }

        public Model.SetTmSignal StartSetTmSignal
        {
            get
            {
                return _start;
            }
        }

        public Model.SetTmSignal EndSetTmSignal
        {
            get
            {
                return _end;
            }
        }

        public bool IsUndefined
        {
            get
            {
                return Value == UNDEFINED;
            }
        }

        /// <summary>
        /// The time must be strictly after the start and strictly before the end. An endless
        /// segment accepts any time after its start.
        /// </summary>
        internal bool IsInside(double timeSinceStart)
        {
            if (timeSinceStart > StartTime)
            {
                if (EndTime == -1)
                {
                    return true;
                }
                return timeSinceStart < EndTime;
            }
            return false;
        }

        /// <summary>
        /// Both edges are inclusive here, unlike the overload for a single time.
        /// </summary>
        internal bool IsInside(DragSegmentVm dragSegment)
        {
            if (dragSegment.StartTime >= StartTime)
            {
                if (EndTime == -1)
                {
                    return true;
                }
                return dragSegment.EndTime <= EndTime;
            }
            return false;
        }

        /// <summary>
        /// Both edges are widened by blockSize. E.g. a segment from 2 to 4 with a block of 0.5
        /// accepts times strictly between 1.5 and 4.5, and an endless one accepts anything above
        /// 1.5.
        /// </summary>
        internal bool IsInsideSegmentPlusBlockSize(double timeSinceStart, double blockSize)
        {
            if (timeSinceStart > StartTime - blockSize)
            {
                if (EndTime == -1)
                {
                    return true;
                }
                return timeSinceStart < EndTime + blockSize;
            }
            return false;
        }

        /// <summary>
        /// True when the length differs from time by more than a tenth of time, whether longer or
        /// shorter. E.g. time 10 and length 8.5 gives 1.5 &gt; 1, so true, while length 10.5 gives
        /// false.
        /// </summary>
        internal bool IsLongerThan(double time)
        {
            return Math.Abs((EndTime - StartTime) - time) > time / 10;
        }

        /// <summary>
        /// A left-to-right drag tests its start time, any other drag its end time. The time must be
        /// within checkValue of either edge, and a missing edge (-1) is skipped.
        /// </summary>
        internal bool IsDragSegmentFor(DragSegmentVm dragSegment, double checkValue)
        {
            if (dragSegment.IsLeftToRight)
            {
                return (EndTime != -1 && Math.Abs(EndTime - dragSegment.StartTime) < checkValue) ||
                       (StartTime != -1 && Math.Abs(StartTime - dragSegment.StartTime) < checkValue);
            }
            else
            {
                return (StartTime != -1 && Math.Abs(StartTime - dragSegment.EndTime) < checkValue) ||
                       (EndTime != -1 && Math.Abs(EndTime - dragSegment.EndTime) < checkValue);
            }
        }
        /// <summary>
        /// An endless segment is never contained. Otherwise both of its edges must lie within this
        /// segment, with 0.001 slack; e.g. 1 to 5 contains 1.0005 to 5.
        /// </summary>
        internal bool Contains(SegmentVM segment)
        {
            if (segment.IsEndless)
            {
                return false;
            }
            return CheckGreaterOrEqual(segment.StartTime, StartTime) && CheckGreaterOrEqual(EndTime, segment.EndTime);
        }
        /// <summary>
        /// The two edge differences added together must stay under 0.001, so being 0.0006 off at
        /// each edge already fails.
        /// </summary>
        public bool EqualsOnTime(SegmentVM segment)
        {
            return Math.Abs(StartTime - segment.StartTime) + Math.Abs(EndTime - segment.EndTime) < 0.001;
        }
        private bool CheckGreaterOrEqual(double time, double otherTime)
        {
            if (time > otherTime)
            {
                return true;
            }
            if (Math.Abs(time - otherTime) < 0.001)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The same edge test as the drag overload, applied to one time.
        /// </summary>
        internal bool IsDragSegmentFor(double time, double checkValue)
        {
            return (EndTime != -1 && Math.Abs(EndTime - time) < checkValue) ||
                   (StartTime != -1 && Math.Abs(StartTime - time) < checkValue);
        }

        public bool IsEndless
        {
            get
            {
                return EndTime == -1;
            }
        }

        /// <summary>
        /// Draws a 25 by 25 tile with a gray background and eight 6.25-unit squares in the signal
        /// colour, two per column on alternating rows, and repeats it across the fill. Each call
        /// builds a new brush and stores it in _chess.
        /// </summary>
        private Brush GetChessBrush(Color color)
        {
            _chess = new DrawingBrush();
            _chess.Viewport = new System.Windows.Rect(0, 0, 25, 25);
            _chess.Stretch = Stretch.None;
            _chess.ViewportUnits = BrushMappingMode.Absolute;
            _chess.TileMode = TileMode.Tile;
            var geometryGroup = new GeometryGroup();
            geometryGroup.Children.Add(new RectangleGeometry(new System.Windows.Rect(0, 0, 6.25, 6.25)));
            geometryGroup.Children.Add(new RectangleGeometry(new System.Windows.Rect(0, 12.5, 6.25, 6.25)));
            geometryGroup.Children.Add(new RectangleGeometry(new System.Windows.Rect(6.25, 6.25, 6.25, 6.25)));
            geometryGroup.Children.Add(new RectangleGeometry(new System.Windows.Rect(6.25, 18.75, 6.25, 6.25)));
            geometryGroup.Children.Add(new RectangleGeometry(new System.Windows.Rect(12.5, 0, 6.25, 6.25)));
            geometryGroup.Children.Add(new RectangleGeometry(new System.Windows.Rect(12.5, 12.5, 6.25, 6.25)));
            geometryGroup.Children.Add(new RectangleGeometry(new System.Windows.Rect(18.75, 18.75, 6.25, 6.25)));
            geometryGroup.Children.Add(new RectangleGeometry(new System.Windows.Rect(18.75, 6.25, 6.25, 6.25)));
            var draw1 = new GeometryDrawing(new SolidColorBrush(color), null, geometryGroup);
            var draw2 = new GeometryDrawing(Brushes.Gray, null, new RectangleGeometry(new System.Windows.Rect(0, 0, 25, 25)));
            var drawGroup = new DrawingGroup();
            drawGroup.Children.Add(draw2);
            drawGroup.Children.Add(draw1);
            _chess.Drawing = drawGroup;
            return _chess;
        }
    }
}
