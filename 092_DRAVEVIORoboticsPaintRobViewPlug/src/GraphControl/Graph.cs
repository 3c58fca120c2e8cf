using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.GraphControl
{
    /// <summary>
    /// This is the base class implementation of the graph.
    /// The graph is corresponding to a datasource. This is most useful
    /// to divide up the three types of (so far) sources in the signal analyzer;
    /// analog, digital and events.
    /// </summary>
    public class Graph
    {
        // max number of values to display in the view (per graph)
        private const int MAX_SAMPLES_IN_VIEW = 2000;

        // max number of events to display in the view per event graph
        private const int MAX_EVENTS_IN_VIEW = 100;

        /// <summary>
        /// Name of this graph
        /// </summary>
        private String _name;

        /// <summary>
        /// source for this graph.
        /// </summary>
        private String _source;

        /// <summary>
        /// The displayed name, not including the 'ips/Signal'-prefix.
        /// </summary>
        private String _displayName;

        /// <summary>
        /// This is the actual collection of values
        /// </summary>
        protected List<TimeAndValue> _values = new List<TimeAndValue>();

        /// <summary>
        /// Color of graph.
        /// </summary>
        private Color _color = Color.Blue;

        /// <summary>
        /// Axis that this graph is displayed against
        /// </summary>
        private Axis _axis;

        /// <summary>
        /// Visible or not visible
        /// </summary>
        private Boolean _visible = true;

        /// <summary>
        /// Unit for this graph
        /// </summary>
        private String _unit = "N/A";
        
        /// <summary>
        /// Highlight
        /// </summary>
        private Boolean _highlighted;

#region view_calculations
        /// <summary>
        /// An integer indicating which interval (factor) to 
        /// display in view.
        ///  >1 skip values otherwise all values are displayed.
        /// </summary>
        private int _intervalFactor = 1;

        /// <summary>
        /// Where in the values array to start display 
        /// </summary>
        private int _viewStartIndex;

        /// <summary>
        /// End of values array to stop display.
        /// </summary>
        private int _viewEndIndex;

        /// <summary>
        /// Min value
        /// </summary>
        private double _min = double.MaxValue;

        /// <summary>
        /// Max value
        /// </summary>
        private double _max = double.MinValue;

        /// <summary>
        /// Average value
        /// </summary>
        private double _average;
#endregion
        /// <summary>
        /// constructor stores name, source, color, unit and axis.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="source"></param>
        /// <param name="color"></param>
        /// <param name="unit"></param>
        /// <param name="axis"></param>
        public Graph(String name, String source, Color color, 
            String unit, 
            Axis axis)
        {
            _name = name;
            _source = source;
            _color = color;
            _axis = axis;
            _unit = unit;

            // This is used to show a smaller version of the name in the legend
            _displayName = name.Replace("ips.ObjectModel.", "");
            // Removing ".Signal." after the "ips.ObjectModel." prefix means
            // "ips.ObjectModel.A.Signal.B" shows as "A.B"; the replacement keeps one dot so the
            // two parts stay separated.
            _displayName = _displayName.Replace(".Signal.", ".");
        }

        /// <summary>
        /// Lowest value for this graph
        /// </summary>
        public double Min
        {
            // Stays double.MaxValue, with Max at double.MinValue, until a non-empty Values list is
            // assigned.
            get { return _min; }
        }

        /// <summary>
        /// Highest value for this graph
        /// </summary>
        public double Max
        {
            get { return _max; }
        }

        /// <summary>
        /// Average value
        /// </summary>
        public double Average
        {
            get { return _average; }
        }

        /// <summary>
        /// Unit for value
        /// </summary>
        public String Unit
        {
            get
            {
                return _unit;
            }
        }

        /// <summary>
        /// View start index
        /// </summary>
        public int ViewStartIndex
        {
            get { return _viewStartIndex; }
        }

        /// <summary>
        /// View end index
        /// </summary>
        public int ViewEndIndex 
        {
            get { return _viewEndIndex; }
        }

        /// <summary>
        /// Interval factor to skip values in view.
        /// </summary>
        public int IntervalFactor
        {
            get { return _intervalFactor; }
        }

        /// <summary>
        /// get/set name of graph
        /// </summary>
        public String Name
        {
            get
            {
                return _name;
            }
            set 
            {
                _name = value;
            }
        }

        /// <summary>
        /// get/set source of data
        /// </summary>
        public String Source
        {
            get
            {
                return _source;
            }
            set 
            {
                _source = value;
            }
        }
        /// <summary>
        /// Shortened name for the legend; it starts as the constructor-trimmed form of Name and
        /// does not follow later Name changes.
        /// </summary>
        public String DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

        /// <summary>
        /// get/set values
        /// </summary>
        public List<TimeAndValue> Values
        {
            get
            {
                return _values;
            }
            set 
            {
                _values = value;
                // Replacing the list recomputes the statistics; adding to the list that was
                // returned does not.
                CalculateMinMaxAverage();
            }
        }

        /// <summary>
        /// get/set color
        /// </summary>
        public virtual Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                _color = value;
            }
        }

        /// <summary>
        /// get/set axis
        /// </summary>
        public Axis Axis
        {
            get
            {
                return _axis;
            }
            set
            { 
                _axis = value;
            }
        }

        /// <summary>
        /// get/set visible
        /// </summary>
        public Boolean Visible
        {
            get
            {
                return _visible;
            }
            set 
            {
                _visible = value;
            }
        }

        /// <summary>
        /// get/set highlighted
        /// </summary>
        public Boolean Highlighted
        {
            get { return _highlighted; }
            set { _highlighted = value; }
        }

        /// <summary>
        /// Pre calculate view indices.
        /// </summary>
        /// <param name="valueStart"></param>
        /// <param name="valueEnd"></param>
        internal void CalculateViewIndices(TimeAndValue valueStart, TimeAndValue valueEnd)
        {
            // Set starting index for values array.
            // Where to start displaying (at saved location) 
            _viewStartIndex = _values.BinarySearch(valueStart);
            // BinarySearch returns the bitwise complement of the insertion point when the exact
            // time is not found, so ~ turns it into the first index at or after valueStart. It
            // relies on _values being sorted by the TimeAndValue comparer.
            if (_viewStartIndex < 0)
            {
                _viewStartIndex = ~_viewStartIndex;
            }

            // Avoid adding minimum value when zooming.
            if (_viewStartIndex > 0)
            {
                // Stepping one sample back keeps a point just left of the view, so the line enters
                // from the edge instead of starting at the first visible sample.
                _viewStartIndex--; 
            }

            // Set ending (last) index for values array
            // where to stop displaying 
            _viewEndIndex = _values.BinarySearch(valueEnd);
            if (_viewEndIndex < 0)
            {
                _viewEndIndex = ~_viewEndIndex;
            }
            
            // Check if last index is outside range.
            if (_viewEndIndex == _values.Count)
            {
                // An insertion point equal to Count lies past the last element, so the index is
                // pulled back onto the last valid sample. On an empty list this gives -1.
                _viewEndIndex--;
            }

            // Check if we are at start (position 0)
            if (_viewEndIndex == 0)
            {
                // An end index of 0 is treated as "nothing found before valueEnd" and widened to
                // the whole list, so a view placed before all data still draws every sample.
                _viewEndIndex = _values.Count -1;
            }
            // Skip factor that keeps at most about 2000 samples (or 100 events) drawn; for example
            // 10000 samples in range give 10000 / 2000 = 5, so every fifth is drawn. Integer
            // division never goes below 1.
            _intervalFactor = Math.Max(1, (_viewEndIndex - _viewStartIndex) / ((this is EventLogGraph) ? MAX_EVENTS_IN_VIEW : MAX_SAMPLES_IN_VIEW));
        }

        /// <summary>
        /// Calculate min/max/average
        /// </summary>
        private void CalculateMinMaxAverage()
        {
            // With no values, Min, Max and Average would throw on an empty sequence, so the
            // previous statistics are kept instead.
            if (_values.Count > 0)
            {
                var q = from val in _values
                        select val.Value;

                _min = q.Min();
                _max = q.Max();
                _average = q.Average();
            }
        }

    }
}
