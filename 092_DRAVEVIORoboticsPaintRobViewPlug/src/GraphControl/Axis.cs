using System;
using System.Linq;
using System.Drawing;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.GraphControl
{
    /// <summary>
    /// This class represents an axis for the
    /// graph. The interface to the axis is pretty
    /// complex to be able to control it from the
    /// graph control. I.e. the graph cannot control
    /// the axis (which it should not in a MVC pattern).
    /// </summary>
    public class Axis
    {
        /// <summary>
        /// This corresponds to the minium number of pixels
        /// that we would like the grid to be (and not smaller).
        /// 50.0 means that the grid will be minimum 50.0 pixels
        /// wide in horizontal direction and 50 pixels
        /// in vertical.
        /// </summary>
        private const double MinGridSize = 50.0;
        /// <summary>
        /// Clamp limits in units per pixel: the X axis is in ticks, so 1000 ticks per pixel is the
        /// finest time zoom and one day per pixel is the coarsest.
        /// </summary>
        private double MinXGridScale = 1000;
        private double MaxXGridScale = (TimeSpan.FromDays(1)).Ticks;

        private double MinYGridScale = 0.00001;
        private double MaxYGridScale = 1E+5;

        /// <summary>
        /// Offsets are clamped to the DateTime tick range, which keeps ToUnitCoordinate results
        /// castable to long.
        /// </summary>
        private double MinXOffset = DateTime.MinValue.Ticks;
        private double MaxXOffset = DateTime.MaxValue.Ticks;

        private double MinYOffset = -1E+6;
        private double MaxYOffset = 1E+6;
        
        /// <summary>
        /// Grid offsets in world coordinates
        /// </summary>
        private double[] _gridOffsetsUnits = new double[2];
        /// <summary>
        /// Units per pixel for X [0] and Y [1]; it is always written together with the inverse
        /// array in SetScale so the two stay consistent.
        /// </summary>
        private double[] _gridScaleUnitsPerPixel = new double[2];
        
        /// <summary>
        /// 1 / (unitsPerPixel)
        /// </summary>
        private double[] _invGridScalePixelsPerUnit = new double[2];
        
        /// <summary>
        /// This variable describes the distance
        /// between two lines in the grid.
        /// </summary>
        private double[] _gridSpans = { 0.1, 0.1 };
        
        /// <summary>
        /// Make the grid visible if true
        /// </summary>
        private Boolean _gridVisible;

        /// <summary>
        /// Display axis or not
        /// </summary>
        private Boolean _visible = true;

        private String _name;

        /// <summary>
        /// AxisType.Digital axes start hidden in the constructor.
        /// </summary>
        private GraphControl.AxisType _axisType = GraphControl.AxisType.Large;

        private Boolean _growOnly = true;

        /// <summary>
        /// Minimum on axis
        /// </summary>
        private double _minY = double.MaxValue;

        /// <summary>
        /// Maximum on axis
        /// </summary>
        private double _maxY = double.MinValue;


        /// <summary>
        /// Constructor sets name of this axis.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="axisType"></param>
        public Axis(String name, GraphControl.AxisType axisType)
        {
            _name = name;
            _axisType = axisType;
            if (axisType == GraphControl.AxisType.Digital)
            {
                _visible = false;
            }
            // set default properties
            ResetOffsetAndScale();
            // calculate grid spans.
            CalcGridSpans();
        }

        /// <summary>
        /// get/set grow only (when zooming/panning, if false the axis will also shrink).
        /// </summary>
        public Boolean GrowOnly
        {
            get { return _growOnly; }
            set { _growOnly = value; }
        }

        /// <summary>
        /// get minimum in y-axis
        /// </summary>
        public double MinY
        {
            get { return _minY; }
        }

        /// <summary>
        /// get maximum in y-axis
        /// </summary>
        public double MaxY
        {
            get { return _maxY; }
        }

        private void ResetOffsetAndScale()
        {
            // Default view maps world -1..1 across the view, but SetScale clamps 2/ViewSize.X up
            // to MinXGridScale, so the X axis really starts at 1000 ticks per pixel.
            SetOffset(-1, -1);
            SetScale(2 / GraphControl.ViewSize.X, 2 / GraphControl.ViewSize.Y);
        }

        /// <summary>
        /// get/set axis type
        /// </summary>
        public GraphControl.AxisType AxisType
        {
            get
            {
                return _axisType;
            }
            set
            {
                _axisType = value;
            }
        }

        /// <summary>
        /// get name
        /// </summary>
        public String Name
        {
            get
            {
                return _name;
            }
            internal set
            {
                _name = value;
            }
        }

        /// <summary>
        /// get/set visible.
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
        /// get/set grid visible
        /// </summary>
        public Boolean GridVisible
        {
            get
            {
                return _gridVisible;
            }
            set
            {
                _gridVisible = value;
            }
        }

        /// <summary>
        /// get/set grid spans (2.1)
        /// </summary>
        public double[] GridSpans
        {
            get
            {
                return _gridSpans;
            }
            set
            {
                _gridSpans = value;
            }
        }

        /// <summary>
        /// X and Y offsets in world coordinates (units)
        /// </summary>
        public double[] GridOffsetsUnits
        {
            get
            {
                return _gridOffsetsUnits;
            }
            set
            {
                _gridOffsetsUnits = value;
            }
        }

        /// <summary>
        /// x and y scales in world coordinates
        /// </summary>
        public double[] GridScaleUnitsPerPixel
        {
            get
            {
                return _gridScaleUnitsPerPixel;
            }
            set
            {
                _gridScaleUnitsPerPixel = value;
            }
        }

        /// <summary>
        /// 1 / unitsPerPixel where x and y are at a different location
        /// </summary>
        public double[] InvGridScalePixelsPerUnit
        {
            get
            {
                return _invGridScalePixelsPerUnit;
            }
            set
            {
                _invGridScalePixelsPerUnit = value;
            }
        }


        public double OffsetX
        {
            get { return _gridOffsetsUnits[0]; }
        }

        public double OffsetY
        {
            get { return _gridOffsetsUnits[1]; }
        }
        
        public double ScaleX
        {
            get { return _gridScaleUnitsPerPixel[0]; }
        }

        public double ScaleY
        {
            get { return _gridScaleUnitsPerPixel[1]; }
        }

        /// <summary>
        /// Calculate grid span.
        /// </summary>
        public void CalcGridSpans()
        {
            // Calculate x-position
            if (GraphControl.ViewSize.X >= MinGridSize)
            {
                // Spacing is chosen so that a grid cell is at least about 50 pixels; views
                // narrower than that keep the previous span.
                _gridSpans[0] = ComputeGridSpan(MinGridSize * _gridScaleUnitsPerPixel[0]);
            }

            // Calculate y-position
            if (GraphControl.ViewSize.Y >= MinGridSize)
            {
                _gridSpans[1] = ComputeGridSpan(MinGridSize * _gridScaleUnitsPerPixel[1]);
            }
        }

        /// <summary>
        /// Table with possible grid spans
        /// </summary>
        static double[] _span_table = { 0.1, 0.2, 0.5, 1, 2, 4, 5 };

        /// <summary>
        /// This method computes a "nice" value for the grid span given as (attended span)
        /// based on the _span_table.
        /// 
        /// This is basically used to calculate the volume between lines (light blue lines in the
        /// background of the graph).
        /// </summary>
        /// <param name="attendedSpan"></param>
        /// <returns></returns>
        private static double ComputeGridSpan(double attendedSpan)
        {
            // Truncate rather than Floor: for spans below 1 the decade rounds toward zero. For
            // example 0.03 gives digit -1 and factor 0.1, so the nearest table entry is 0.1 * 0.2
            // = 0.02; 3500 gives factor 1000 and 4 * 1000 = 4000.
            double digit = Math.Truncate(Math.Log10(attendedSpan));
            double factor = Math.Pow(10, digit);
            double span = 0;
            double diff = double.MaxValue;
            for (int i = 0; i < _span_table.Length; i++)
            {
                double resultantSpan = factor * _span_table[i];
                double currentDiff = Math.Abs(resultantSpan - attendedSpan);
                // Strict less-than keeps the smaller table entry when two entries are equally
                // close.
                if (currentDiff < diff)
                {
                    diff = currentDiff;
                    span = resultantSpan;
                }
            }

            return span;
        }

        /// <summary>
        /// Set offset in world coordinates
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private void SetOffset(double x, double y)
        {
            _gridOffsetsUnits[0] = Math.Min(Math.Max(x, MinXOffset), MaxXOffset);
            _gridOffsetsUnits[1] = Math.Min(Math.Max(y, MinYOffset), MaxYOffset);
        }

        /// <summary>
        /// Set scale in world coordinate system
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        internal void SetScale(double x, double y)
        {
            // Clamping both scales keeps the inverse below from dividing by zero or reaching
            // extreme zoom.
            _gridScaleUnitsPerPixel[0] = Math.Min(Math.Max(x, MinXGridScale), MaxXGridScale);
            _gridScaleUnitsPerPixel[1] = Math.Min(Math.Max(y, MinYGridScale), MaxYGridScale);
            _invGridScalePixelsPerUnit[0] = 1.0 / _gridScaleUnitsPerPixel[0];
            _invGridScalePixelsPerUnit[1] = 1.0 / _gridScaleUnitsPerPixel[1];
        }

        /// <summary>
        /// Zoom the scale in the world coordinate system (axis) 
        /// </summary>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        private void Zoom(double dx, double dy)
        {
            double oldx = _gridScaleUnitsPerPixel[0];
            double oldy = _gridScaleUnitsPerPixel[1];

            SetScale(_gridScaleUnitsPerPixel[0] + dx, _gridScaleUnitsPerPixel[1] + dy);

            // Use the change actually applied after clamping, so the offset shift matches the real
            // scale change.
            dx = _gridScaleUnitsPerPixel[0] - oldx;
            dy = _gridScaleUnitsPerPixel[1] - oldy;

            // Shifting the offset by half the scale change times the view size keeps the view
            // centre fixed while zooming.
            SetOffset(_gridOffsetsUnits[0] - dx * GraphControl.ViewSize.X * 0.5,
                _gridOffsetsUnits[1] - dy * GraphControl.ViewSize.Y * 0.5);
        }

        /// <summary>
        /// Zoom in and out on the axes
        /// </summary>
        /// <param name="dv"></param>
        public void Zoom(PointF dv)
        {
            // Absolute value from world coordinates 
            double v0 = dv.X * _gridScaleUnitsPerPixel[0];
            // Y is negated because screen Y grows downward while values grow upward.
            double v1 = dv.Y * -_gridScaleUnitsPerPixel[1];

            double av0 = Math.Abs(v0);
            double av1 = Math.Abs(v1);

            // Dragging zooms by 0.1% of the dragged distance in world units; the sign makes a
            // positive drag shrink units per pixel, which zooms in.
            Zoom(v0 * -0.001, v1 * -0.001);
        }

        /// <summary>
        /// Zoom using the mouse wheel.
        /// </summary>
        /// <param name="wheelDelta"></param>
        public void Zoom(int wheelDelta)
        {
            // 120 is one standard wheel notch. One notch changes the scale by 10% of its current
            // value, so a positive delta zooms out.
            float factor = (float)wheelDelta / 120.0f;
            double x = factor * 0.1 * _gridScaleUnitsPerPixel[0];
            double y = factor * 0.1 * _gridScaleUnitsPerPixel[1];
            Zoom(x, y);
        }


        /// <summary>
        /// Zoom to a given time interval
        /// </summary>
        /// <param name="minX">Min X time in ticks</param>
        /// <param name="maxX">Max X time in ticks</param>
        /// <param name="minY">Min Y in signal value</param>
        /// <param name="maxY">Max Y in signal value</param>
        /// <returns>True if zoom was succesfull. else false</returns>
        public Boolean Frame(long minX, long maxX, double minY, double maxY)
        {
            Boolean framed = false;

            // Reset previous offset and scale
            ResetOffsetAndScale();

            // Check that we do not get a division by zero on scale
            if (minX == maxX)
            {
                // Widening by one tick or one value unit avoids a zero span and the zero scale
                // that would follow.
                maxX = minX + 1;
            }
            if (minY == maxY)
            {
                maxY = minY + 1;
            }

            double dimensionX = Math.Max((double)(maxX - minX), MinXGridScale);
            double dimensionY = Math.Max((double)(maxY - minY), MinYGridScale);

            float marginX = 50;
            // Scale that fits the range into the view minus a 50 px margin and the borders; for
            // example 1e7 ticks over an 1100 px usable width gives about 9091 ticks per pixel. The
            // minimum of 10 px avoids division by zero or negative values on tiny views.
            double[] newScale = { dimensionX / Math.Max(GraphControl.ViewSize.X - marginX - GraphControl.LeftBorder, 10),
                                    dimensionY / Math.Max(GraphControl.ViewSize.Y - marginX - GraphControl.TopBorder, 10) };
            // Error in floating point calculation 
            double framingFloatingPointError = 0.0001;
            // The scale and offset are only set, and true returned, when the new scale differs
            // from the reset default by more than the tolerance. Otherwise the view stays at the
            // default.
            if ((Math.Abs(newScale[0] - _gridScaleUnitsPerPixel[0]) > framingFloatingPointError) ||
                (Math.Abs(newScale[1] - _gridScaleUnitsPerPixel[1]) > framingFloatingPointError))
            {
                SetScale(newScale[0], newScale[1]);
                // Places minX and minY half the margin plus the border in from the left and bottom
                // edges.
                SetOffset(minX - _gridScaleUnitsPerPixel[0] * (marginX * .5 + GraphControl.LeftBorder),
                    minY - _gridScaleUnitsPerPixel[1] * (marginX * .5 + GraphControl.TopBorder));
                framed = true; 
            }
            
            // The Y range is stored even when no reframing happened.
            _minY = minY;
            _maxY = maxY; 
            
            return framed;
        }

        /// <summary>
        /// Pan the world coordinates
        /// </summary>
        /// <param name="dv"></param>
        public void Pan(PointF dv)
        {
            SetOffset(_gridOffsetsUnits[0] - dv.X * _gridScaleUnitsPerPixel[0],
                    _gridOffsetsUnits[1] - dv.Y * -_gridScaleUnitsPerPixel[1]);
        }

        /// <summary>
        /// Convert from world coordinates (position, value) to pixel coordinates
        /// </summary>
        /// <param name="position"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public PointF ToPixelCoordinate(double position, double value)
        {
            double xp = ((double)position - _gridOffsetsUnits[0]) * _invGridScalePixelsPerUnit[0];

            // Flips Y so that larger values are drawn higher, with the view bottom at the Y
            // offset.
            double yp = GraphControl.ViewSize.Y - ((double)value - _gridOffsetsUnits[1]) * _invGridScalePixelsPerUnit[1];

            return new PointF((float)xp, (float)yp);
        }

        /// <summary>
        /// Convert from pixel coordinates to world (graph) coordinates
        /// </summary>
        /// <param name="xp"></param>
        /// <param name="yp"></param>
        /// <returns></returns>
        public TimeAndValue ToUnitCoordinate(double xp, double yp)
        {
            double xu = _gridOffsetsUnits[0] + xp * _gridScaleUnitsPerPixel[0];

            double yu = _gridOffsetsUnits[1] + (GraphControl.ViewSize.Y - yp) * _gridScaleUnitsPerPixel[1];
            // Truncated to whole ticks; fractions of a tick are lost.
            long time = (long)xu;
            return new TimeAndValue(yu, time);
        }
    }
}
