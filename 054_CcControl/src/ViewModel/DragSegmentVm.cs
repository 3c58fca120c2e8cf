/*
 * Tracks the rectangle a user drags out on a signal's timeline and keeps it aligned to whole
 * blocks. The constructor fixes the click time and the block size, and each mouse move calls
 * Update with the new time and the signal's segments. Update chooses one of three modes: the click
 * fell inside the segment being edited, the click fell next to that segment, or no segment is
 * being edited. Each mode computes a start and an end from the fixed click time and the moving
 * time, clamped by that segment or by its neighbours. The StartTime and EndTime overrides then
 * report the block-aligned edges.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace CcControl.ViewModel
{
    public class DragSegmentVm : SegmentVM
    {
        double _startTimeBlock, _endTimeBlock;
        /// <summary>
        /// _clickTime never changes after construction; every drag is measured against it,
        /// whichever way the mouse moves.
        /// </summary>
        readonly double _blocksize, _clickTime;
        SegmentVM _segmentBeingUpdated;
        bool _isLeftToRight = true;
        Brush background = Brushes.Yellow;
        #region ctor

        public DragSegmentVm(
            SignalVM signalVm,
            double startTime,
            double blockSize,
            SegmentVM segmentBeingUpdated)
            : base(signalVm)
        {
            _blocksize = blockSize;
            _clickTime = startTime;
            _segmentBeingUpdated = segmentBeingUpdated;
            _startTimeBlock = CcRoutineVM.TimeToStartOfBlock(startTime, blockSize);
            _endTimeBlock = CcRoutineVM.TimeToEndOfBlock(startTime, blockSize);
            // If the start and end of the block come out equal, the end is pushed out by one block
            // so the initial drag segment never has zero width.
            if (_startTimeBlock == _endTimeBlock)
            {
                _endTimeBlock += _blocksize;
            }
        }
        #endregion ctor

        #region properties

        public double ClickTime
        {
            get { return _clickTime; }
        }

        public SegmentVM SegmentBeingUpdated
        {
            get { return _segmentBeingUpdated; }
            set { _segmentBeingUpdated = value; }
        }
        public bool IsLeftToRight { get { return _isLeftToRight; } }
        public override Brush Background
        {
            get { return background; }
        }

        public override double StartTime
        {
            get { return _startTimeBlock; }
        }

        public override double EndTime
        {
            get { return _endTimeBlock; }
        }

        #endregion properties

        #region Update

        /// <summary>
        /// The mode depends on the segment being edited and on whether the click lies inside it.
        /// Change notifications are raised afterwards so bindings re-read the overridden StartTime
        /// and EndTime.
        /// </summary>
        internal void Update(double newTime, IEnumerable<SegmentVM> segments)
        {
            if (_segmentBeingUpdated != null && _segmentBeingUpdated.IsInside(_clickTime))
            {
                UpdateDragInside(newTime, segments);
            }
            else if (_segmentBeingUpdated != null)
            {
                UpdateDragWhenClickNextToSegment(newTime, segments);
            }
            else
            {
                UpdateDragClean(newTime, segments);
            }
            OnPropertyChanged("EndTime");
            OnPropertyChanged("StartTime");
        }
        #endregion Update

        #region updateCorners

        /// <summary>
        /// With no segment being edited, the earlier of the click and the current time becomes the
        /// start and the later becomes the end; each is then limited by the neighbouring segments.
        /// </summary>
        void UpdateDragClean(double newTime, IEnumerable<SegmentVM> segments)
        {
            if (newTime > _clickTime)
            {
                _isLeftToRight = true;
                _startTimeBlock = GetStartTimeClean(_clickTime, segments);
                _endTimeBlock = GetEndTimeClean(newTime, segments);
            }
            else
            {
                _isLeftToRight = false;
                _startTimeBlock = GetStartTimeClean(newTime, segments);
                _endTimeBlock = GetEndTimeClean(_clickTime, segments);
            }
        }

        /// <summary>
        /// The loop stops at the first segment, in enumeration order, that starts at or after the
        /// click and whose start minus one block lies before the end. It then ends the drag one
        /// block before that segment. For example, if the rounded end is 3.5, the block size is 0.5
        /// and a segment starts at 2.5, the end becomes 2.0. The result depends on the segments
        /// being given in time order.
        /// </summary>
        double GetEndTimeClean(double newTime, IEnumerable<SegmentVM> segments)
        {
            var endTime = CcRoutineVM.TimeToEndOfBlock(newTime, _blocksize); ;
            foreach (var segment in segments)
            {
                if (segment.StartTime >= _clickTime)
                {
                    var t = segment.StartTime - _blocksize;
                    if (t < endTime)
                    {
                        endTime = t;
                        break;
                    }
                }
            }
            return endTime;
        }

        /// <summary>
        /// Unlike the end search, this loop does not break. It keeps the largest value of "segment
        /// end plus one block" over the defined segments that start at or before the click. A
        /// segment ending at 1.0 with a block size of 0.5 therefore pushes the start to at least
        /// 1.5. Undefined segments are ignored.
        /// </summary>
        double GetStartTimeClean(double startTime, IEnumerable<SegmentVM> segments)
        {
            var sTime = CcRoutineVM.TimeToStartOfBlock(startTime, _blocksize);
            foreach (var segment in segments)
            {
                if (segment.StartTime <= _clickTime && !segment.IsUndefined)
                {
                    var t = segment.EndTime + _blocksize;
                    if (t > sTime)
                    {
                        sTime = t;
                    }
                }
            }
            return sTime;
        }

        /// <summary>
        /// The click lies outside the edited segment, so only the side facing that segment is
        /// clamped to it; the other side is limited by neighbours as in a clean drag.
        /// </summary>
        void UpdateDragWhenClickNextToSegment(double newTime, IEnumerable<SegmentVM> segments)
        {
            if (newTime > _clickTime)
            {//from left to right
                _isLeftToRight = true;
                _startTimeBlock = GetStartTimeNextTo(_clickTime, segments);
                _endTimeBlock = GetEndTimeNextTo(newTime, segments);
            }
            else
            {
                _isLeftToRight = false;
                _endTimeBlock = GetEndTimeNextTo(_clickTime, segments);
                _startTimeBlock = GetStartTimeNextTo(newTime, segments);
            }
        }

        double GetStartTimeNextTo(double startTime, IEnumerable<SegmentVM> segments)
        {
            if (IsStartClickAtLeftOfSegment())
            {
                return GetStartTimeClean(startTime, segments);
            }
            else
            {//start click is at right of segment
             //Stop at left edge of segment
                return GetStartTimeInside(startTime);
            }
        }


        double GetEndTimeNextTo(double newTime, IEnumerable<SegmentVM> segments)
        {
            if (IsStartClickAtLeftOfSegment())
            {//start click is at left of segment
             //Stop at right edge of segment
                return GetEndTimeInside(newTime);
            }
            else
            {
                return GetEndTimeClean(newTime, segments);
            }
        }

        /// <summary>
        /// A click exactly on the segment's start counts as left of it.
        /// </summary>
        bool IsStartClickAtLeftOfSegment()
        {
            return _clickTime <= _segmentBeingUpdated.StartTime;
        }


        /// <summary>
        /// Both edges are held within the edited segment, so the drag can only mark part of it.
        /// </summary>
        void UpdateDragInside(double newTime, IEnumerable<SegmentVM> segments)
        {
            if (newTime > _clickTime)
            {
                _isLeftToRight = true;
                _startTimeBlock = GetStartTimeInside(_clickTime);
                _endTimeBlock = GetEndTimeInside(newTime);
            }
            else
            {
                _isLeftToRight = false;
                _endTimeBlock = GetEndTimeInside(_clickTime);
                _startTimeBlock = GetStartTimeInside(newTime);
            }
        }

        double GetStartTimeInside(double startTime)
        {
            var sTime = CcRoutineVM.TimeToStartOfBlock(startTime, _blocksize);
            return (sTime < _segmentBeingUpdated.StartTime)
                ? _segmentBeingUpdated.StartTime
                : sTime;
        }

        double GetEndTimeInside(double newTime)
        {
            var eTime = CcRoutineVM.TimeToEndOfBlock(newTime, _blocksize);
            // An endless segment has no end to clamp against, so the rounded end is kept as
            // computed.
            return (!_segmentBeingUpdated.IsEndless && eTime > _segmentBeingUpdated.EndTime)
                ? _segmentBeingUpdated.EndTime
                : eTime;
        }

        #endregion updateCorners

        #region ToString

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append("StartTime:");
            sb.Append(_startTimeBlock);
            sb.Append(" EndTime:");
            sb.Append(_endTimeBlock);
            sb.Append(" ClickTime:");
            sb.Append(_clickTime);
            return sb.ToString();
        }
        #endregion ToString
    }
}
