using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.GraphControl
{
    /// <summary>
    /// Draws the logged signals over time: each Graph against its Axis (analog signals as lines,
    /// digital signals as filled bands, events as vertical marks), with the grid and time labels of
    /// the first axis. Dragging pans and the mouse wheel zooms every axis. The view size is shared
    /// with the axes through ViewSize, so one graph view is shown at a time.
    /// </summary>
    public class GraphControl : UserControl
    {
        /// <summary>
        /// Large axes scale analog values; digital axes hold 0/1 signals and are not shown.
        /// </summary>
        public enum AxisType
        {
            Large,
            Digital
        }

        /// <summary>Size of the drawing area in pixels, read by every Axis.</summary>
        public static PointF ViewSize = new PointF(800, 600);

        /// <summary>Room left of the graphs for the value labels.</summary>
        public const float LeftBorder = 60;

        /// <summary>Room under the graphs for the time labels.</summary>
        public const float TopBorder = 20;

        private readonly List<Graph> _graphs = new List<Graph>();
        private Point _lastMouse;
        private bool _panning;

        public GraphControl()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            BackColor = Color.White;
        }

        public IList<Graph> Graphs
        {
            get { return _graphs.AsReadOnly(); }
        }

        public void AddGraph(Graph graph)
        {
            _graphs.Add(graph);
            Invalidate();
        }

        public void RemoveGraph(Graph graph)
        {
            _graphs.Remove(graph);
            Invalidate();
        }

        public void ClearGraphs()
        {
            _graphs.Clear();
            Invalidate();
        }

        private IEnumerable<Axis> Axes
        {
            get { return _graphs.Select(g => g.Axis).Where(a => a != null).Distinct(); }
        }

        /// <summary>
        /// Fits every axis to the time span and value range of its graphs.
        /// </summary>
        public void FrameAll()
        {
            foreach (Axis axis in Axes.ToList())
            {
                List<TimeAndValue> values = _graphs.Where(g => g.Axis == axis).SelectMany(g => g.Values).ToList();
                if (values.Count == 0)
                {
                    continue;
                }
                axis.Frame(values.Min(v => v.Ticks), values.Max(v => v.Ticks), values.Min(v => v.Value), values.Max(v => v.Value));
                axis.CalcGridSpans();
            }
            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (ClientSize.Width > 0 && ClientSize.Height > 0)
            {
                ViewSize = new PointF(ClientSize.Width, ClientSize.Height);
                foreach (Axis axis in Axes)
                {
                    axis.CalcGridSpans();
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                _panning = true;
                _lastMouse = e.Location;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_panning)
            {
                PointF delta = new PointF(e.X - _lastMouse.X, e.Y - _lastMouse.Y);
                _lastMouse = e.Location;
                foreach (Axis axis in Axes)
                {
                    axis.Pan(delta);
                }
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _panning = false;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            foreach (Axis axis in Axes)
            {
                axis.Zoom(e.Delta);
                axis.CalcGridSpans();
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Axis first = Axes.FirstOrDefault();
            if (first != null)
            {
                DrawGrid(g, first);
            }
            foreach (Graph graph in _graphs)
            {
                if (graph.Visible && graph.Axis != null && graph.Values.Count > 0)
                {
                    DrawGraph(g, graph);
                }
            }
        }

        private void DrawGrid(Graphics g, Axis axis)
        {
            using (Pen pen = new Pen(Color.LightBlue))
            {
                TimeAndValue low = axis.ToUnitCoordinate(0, ViewSize.Y);
                TimeAndValue high = axis.ToUnitCoordinate(ViewSize.X, 0);
                double span = axis.GridSpans[0];
                if (span > 0 && (high.Ticks - low.Ticks) / span < 200)
                {
                    for (double x = Math.Ceiling(low.Ticks / span) * span; x <= high.Ticks; x += span)
                    {
                        float xp = axis.ToPixelCoordinate(x, 0).X;
                        g.DrawLine(pen, xp, 0, xp, ViewSize.Y);
                        g.DrawString(new DateTime((long)x).ToString("HH:mm:ss"), Font, Brushes.Black, xp + 2, ViewSize.Y - TopBorder);
                    }
                }
                span = axis.GridSpans[1];
                if (axis.Visible && span > 0 && (high.Value - low.Value) / span < 200)
                {
                    for (double y = Math.Ceiling(low.Value / span) * span; y <= high.Value; y += span)
                    {
                        float yp = axis.ToPixelCoordinate(0, y).Y;
                        g.DrawLine(pen, 0, yp, ViewSize.X, yp);
                        g.DrawString(y.ToString("G4"), Font, Brushes.Black, 2, yp);
                    }
                }
            }
        }

        private void DrawGraph(Graphics g, Graph graph)
        {
            Axis axis = graph.Axis;
            graph.CalculateViewIndices(axis.ToUnitCoordinate(0, 0), axis.ToUnitCoordinate(ViewSize.X, 0));
            List<TimeAndValue> values = graph.Values;
            int start = Math.Max(0, graph.ViewStartIndex);
            int end = Math.Min(values.Count - 1, graph.ViewEndIndex);
            int step = Math.Max(1, graph.IntervalFactor);
            if (end < start)
            {
                return;
            }

            DigitalGraph digital = graph as DigitalGraph;
            if (digital != null)
            {
                // A band from each high sample to the next sample.
                for (int i = start; i <= end; i += step)
                {
                    if (values[i].Value == 0)
                    {
                        continue;
                    }
                    PointF from = axis.ToPixelCoordinate(values[i].Ticks, 1);
                    float to = i + step <= end ? axis.ToPixelCoordinate(values[i + step].Ticks, 0).X : from.X + 1;
                    PointF bottom = axis.ToPixelCoordinate(values[i].Ticks, 0);
                    g.FillRectangle(digital.Brush, from.X, Math.Min(from.Y, bottom.Y), Math.Max(1, to - from.X), Math.Max(1, Math.Abs(bottom.Y - from.Y)));
                }
                return;
            }

            using (Pen pen = new Pen(graph.Color.IsEmpty ? Color.Red : graph.Color, graph.Highlighted ? 3 : 1))
            {
                if (graph is EventLogGraph)
                {
                    for (int i = start; i <= end; i += step)
                    {
                        if (values[i].Value != 0)
                        {
                            float x = axis.ToPixelCoordinate(values[i].Ticks, 0).X;
                            g.DrawLine(pen, x, 0, x, ViewSize.Y);
                        }
                    }
                    return;
                }

                List<PointF> points = new List<PointF>();
                for (int i = start; i <= end; i += step)
                {
                    points.Add(axis.ToPixelCoordinate(values[i].Ticks, values[i].Value));
                }
                if (points.Count > 1)
                {
                    g.DrawLines(pen, points.ToArray());
                }
                else
                {
                    g.DrawRectangle(pen, points[0].X - 1, points[0].Y - 1, 2, 2);
                }
            }
        }
    }
}
