/*
 * Presents one Signal model as a list of SegmentVM entries, along with its display color, alias
 * and sort order, and runs the drag gesture that edits those segments. CreateVM rebuilds the
 * segments by pairing the model's set entries into start/end pairs. A drag must begin with
 * StartDrag, which appends a DragSegmentVm to the end of Segments. UpdateDrag then measures it
 * against every other segment, and CancelDrag or FinishDrag takes it out again. The
 * IEditableObject methods snapshot and restore color, alias and order, and CompareTo sorts by
 * order and then by name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using CcControl.Model;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace CcControl.ViewModel
{
    public class SignalVM : BindableBase, IComparable<SignalVM>, IEditableObject
    {
        private Signal           _model;
        private CcRoutineVM      _ccRoutineVM;
        private DragSegmentVm    _dragSegment;
        private String           _aliasName;
        /// <summary>
        /// Filled by BeginEdit and cleared by EndEdit; CancelEdit throws when it is null.
        /// </summary>
        private SignalVmBackupObject _backup;

      
        /// <summary>
        /// With no config object, the color is picked from the signal name and the order stays
        /// int.MaxValue.
        /// </summary>
        public SignalVM(Signal model, CcRoutineVM ccRoutineVM)
            : this(model, ccRoutineVM, null)
        {

        }
        private ObservableCollection<SegmentVM> _segments   = new ObservableCollection<SegmentVM>();
        /// <summary>
        /// int.MaxValue marks an unconfigured signal, so CompareTo sorts it after every signal with
        /// a configured order.
        /// </summary>
        private int                             _order      = int.MaxValue;
        private Color                           _color      = Colors.Black;

        public SignalVM(Signal model, CcRoutineVM ccRoutineVM, ConfigSignalVM configSignalVm)
        {
            // The handler is attached before CreateVM runs, so the initial segment adds already
            // raise SegmentBackground.
            this._segments.CollectionChanged += _segments_CollectionChanged;
            _model      = model;
            _ccRoutineVM = ccRoutineVM;
            if (configSignalVm != null)
            {
                AliasName   = configSignalVm.Alias;
                Color       = configSignalVm.Color;
                // The order is written to the field directly; the alias and color go through their
                // properties and raise change notifications.
                _order      = configSignalVm.Order;
            }
            else
            {
                SetDefaultColor();
            }
            CreateVM();
        }

        

        private void SetDefaultColor()
        {
            Color = Colors.Black;
            // The match ignores case, and "air" is tested first, so a name containing both "air"
            // and "solv" gets blue.
            if (Name.ToLower().Contains("air"))
            {
                Color = Colors.Blue;
            }
            else if (Name.ToLower().Contains("solv"))
            {
                Color = Colors.Green;
            }
        }

        public Color Color
        {
            get { return _color; }
            set { this.SetProperty(ref _color, value); }
        }

        public String AliasName
        {
            // A null or empty alias falls back to Name, so setting an empty alias shows the model
            // name again.
            get { return String.IsNullOrEmpty(_aliasName) ? Name : _aliasName; }
            set
            {
                this.SetProperty(ref _aliasName, value);
            }
        }

        public Brush TypeBrush
        {
            get
            {
                // A new brush is built from the current Color on every read.
                return new SolidColorBrush(Color);
            }
        }

        public int Order
        {
            get { return _order; }
            set
            {
                _order = value;
            }
        }
        
        public Signal Model
        {
            get { return _model; }
        }

        public CcRoutineVM Parent
        {
            get { return _ccRoutineVM; }
        }

        private double BlockSize
        {
            get { return _ccRoutineVM.BlockSize; }
        }
        public ObservableCollection<SegmentVM> Segments
        {
            get { return _segments; }
        }
      
        public String Name
        {
            get { return this._model.Name; }
            internal set { this._model.Name = value; }
        }

        public Brush SegmentBackground
        {
            get
            {
                // Any segment counts here, including a drag segment added by StartDrag.
                if (_segments.Count > 0)
                {
                    return Brushes.White;
                }               
                return Brushes.Transparent;
            }
        }

        /// <summary>
        /// Walks the model's set entries in order: each nonzero entry starts a segment and the
        /// entry after it ends that segment. Example: values 5,0,3,7 with no initial wait give 5→0,
        /// then 3→7 (i jumps by 1 because 7 is nonzero), then 7→null as the last open segment.
        /// </summary>
        private void CreateVM()
        {
            _segments.Clear();
            if (_model.Count() > 0)
            {
                int count = 0;
                // first segment
                if (_model[0].WaitFromStart > 0.0 || _model[0].Value == 0.0)
                {
                    if (_model[0].Value == 0.0)
                    {
                        count++;
                    }
                    _segments.Add(new SegmentVM(this, null, _model[0]));
                }
                int jump = 2;
                int i = count;
                while (i < _model.Count())
                {
                    if (_model[i].Value == 0.0)
                    {
                        i++;
                        continue;
                    }
                    // The following entry is the end, or null for the last one. If it is nonzero
                    // it also opens the next segment, so i advances by 1 instead of 2.
                    SetTmSignal lastSet = _model.Count() >  i + 1 ? _model[i + 1] : null;
                    if (lastSet != null && lastSet.Value != 0.0)
                    {
                        jump = 1;
                    }
                    else
                    {
                        jump = 2;
                    }
                    _segments.Add(new SegmentVM(this, _model[i], lastSet));
                    i += jump;
                }
            }
        }
        /// <summary>
        /// Updates the Segments To current Signal instance
        /// </summary>
        internal void Update()
        {
            CreateVM();
        }

        /// <summary>
        /// Returns the Segment at the timeSinceStart
        /// </summary>
        /// <param name="timeSinceStart">The time to look for a segment</param>
        /// <returns>If a segment is found otherwise null</returns>
        internal SegmentVM GetSegmentAt(double timeSinceStart)
        {
            // Returns the first segment whose IsInside accepts the time, or null when none does.
            return (from seg in Segments
                    where seg.IsInside(timeSinceStart)
                    select seg).FirstOrDefault();
        }

        /// <summary>
        /// Prepares to drag event and creates a drag segment.
        /// </summary>
        /// <param name="startTime">Raw point in time</param>
        /// <returns>If the drag segment is valid and held</returns>
        internal bool StartDrag(double startTime, double blockSize)
        {


            // Candidates are defined segments within the routine's BlockSize of startTime; the
            // blockSize parameter is only handed on to DragSegmentVm. The query is deferred, so
            // each Count call runs it again.
            var q = (from seg in _segments
                     where seg.IsInsideSegmentPlusBlockSize(startTime, this.BlockSize) && !seg.IsUndefined
                     select new SegmentMatch<bool, SegmentVM>(seg.IsInside(startTime), seg));

            SegmentVM dragSeg = null;
            // Check if we are inside a segment -> if so resize it
            var insideMatch = q.Where(x=>x.isInside).FirstOrDefault();
            // A segment that actually contains startTime wins. Otherwise one nearby segment is
            // taken, and two or more nearby segments make the start ambiguous.
            if (insideMatch != null)
            {
                dragSeg = insideMatch.segment;
            }
            else
            {
                // check if we have found more than one
                if (q.Count() > 1)
                {
                    return false;
                }
                if (q.Count() == 1)
                {
                    dragSeg = q.FirstOrDefault().segment;
                }
            }
            // With no candidate, dragSeg stays null and a fresh drag segment is created; a locked
            // segment aborts without adding anything.
            if (dragSeg != null && dragSeg.IsLocked)
            {
                return false;
            }
            _dragSegment = new DragSegmentVm(this, startTime, blockSize, dragSeg);
            // The drag segment must be the last item; UpdateDrag relies on that position.
            _segments.Add(_dragSegment);
            return true;
        }

        /// <summary>
        /// Pairs a candidate segment with whether startTime lies strictly inside it.
        /// </summary>
        private class SegmentMatch<T, S>
        {
            public bool isInside;
            public SegmentVM segment;

            public SegmentMatch(bool isInside, SegmentVM seg)
            {
                this.isInside = isInside;
                this.segment = seg;
            }
        }

        /// <summary>
        /// Updates the drag segment with a new time
        /// </summary>
        /// <param name="newTime"></param>
        internal void UpdateDrag(double newTime)
        {
            // Take(Count - 1) passes every segment except the appended drag segment, so StartDrag
            // must have succeeded first.
            _dragSegment.Update(newTime, Segments.Take(Segments.Count -1));
        }

        internal void CancelDrag()
        {
            _segments.Remove(_dragSegment);
            _dragSegment = null;
        }

        /// <summary>
        /// Removes the drag segment from the list and hands it to the caller, which applies it to
        /// the model.
        /// </summary>
        internal DragSegmentVm FinishDrag()
        {
            DragSegmentVm dragSegment = _dragSegment;
            _segments.Remove(_dragSegment);
            _dragSegment = null;
            return dragSegment;
        }

        internal double GetInsertValue()
        {
            // With at most one segment the value is 1; otherwise it is the Value of the second
            // segment.
            if (Segments.Count <= 1)
            {
                return 1;
            }
            return Segments[1].Value;
        }
        #region IComparrable<SignalVM> interface

        public int CompareTo(SignalVM other)
        {
            // Orders ascending by Order and breaks ties by Name.
            int res = this._order.CompareTo(other._order);
            if (res == 0)
            {
                return this.Name.CompareTo(other.Name);
            }
            return res;
        }
        #endregion
       
        
        private void _segments_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or clear re-raises SegmentBackground so the background follows the
            // empty/non-empty state.
            OnPropertyChanged("SegmentBackground");
        }

        public void BeginEdit()
        {
            _backup = new SignalVmBackupObject();
            _backup.Color = Color;
            // The raw field is stored, not AliasName, so the Name fallback is not frozen as an
            // alias on restore.
            _backup.Alias = _aliasName;
            _backup.Order = Order;

        }

        /// <summary>
        /// Color is restored through its property and raises a notification; the alias and order
        /// are written without one. Calling this without a prior BeginEdit throws.
        /// </summary>
        public void CancelEdit()
        {
            if (_backup != null)
            {
                Color = _backup.Color;
                _aliasName = _backup.Alias;
                Order = _backup.Order;
            }
            else
            {
                throw new NotImplementedException("Backup object is missing");
            }
        }

        public void EndEdit()
        {
            // After this, CancelEdit throws until BeginEdit is called again.
            _backup = null;
        }

        /// <summary>
        /// Collects every segment the drag touches: one containing either drag end, one that is a
        /// drag target near either end within DragCheckValue, or one lying inside the drag. The
        /// else-if chain adds each segment at most once.
        /// </summary>
        internal IEnumerable<SegmentVM> GetSegments(SegmentVM dragSegment)
        {
            var l = new List<SegmentVM>();
            foreach (var seg in Segments)
            {
                if (seg.IsInside(dragSegment.StartTime))
                {
                    l.Add(seg);
                }
                else if (seg.IsInside(dragSegment.EndTime))
                {
                    l.Add(seg);
                }
                else if (seg.IsDragSegmentFor(dragSegment.StartTime, _ccRoutineVM.DragCheckValue))
                {
                    l.Add(seg);
                }
                else if (seg.IsDragSegmentFor(dragSegment.EndTime, _ccRoutineVM.DragCheckValue))
                {
                    l.Add(seg);
                }
                else if (dragSegment.Contains(seg))
                {
                    l.Add(seg);
                }
            }

            return l;
        }

        internal bool IsInsideSegment(DragSegmentVm dragSegment)
        {
            
            // Returns true on the first segment that reports the drag segment as inside it.
            foreach (var seg in Segments)
            {
                if(seg.IsInside(dragSegment))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns to the unconfigured state: the color comes from the name, the alias falls back
        /// to Name, and the order sorts last. Only the color change raises a notification.
        /// </summary>
        internal void ClearSignalConfig()
        {
            SetDefaultColor();
            _aliasName = null;
            _order = int.MaxValue;
        }
    }
}
