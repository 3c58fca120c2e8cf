using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Controls.Trend.Controls;

namespace DRAVEVIO.Robotics.Paint.Controls.Trend
{
    /// <summary>
    /// Draws the shown signals of an analog document over the last TrendTime seconds. After
    /// StartDrawing, every Frequency milliseconds it drops older samples, rescales the auto-scaled
    /// axes and repaints, unless updates are suspended.
    /// </summary>
    public class AnalogGraph : Control
    {
        private const int AxisWidth = 45;
        private const int TitleHeight = 20;

        private AnalogDocument m_analogDocument;
        private readonly List<AnalogGraphAnalogSignalControl> m_signalControls = new List<AnalogGraphAnalogSignalControl>();
        private readonly Timer m_timer = new Timer();
        private int m_trendTime = 10;
        private int m_suspendCount;

        public AnalogGraph()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            BackColor = Color.White;
            GridLinesX = 10;
            GridLinesY = 5;
            m_timer.Interval = 100;
            m_timer.Tick += (sender, e) => UpdateGraph(DateTime.Now);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AnalogDocument AnalogDocument
        {
            get { return m_analogDocument; }
            set
            {
                if (m_analogDocument != null)
                {
                    m_analogDocument.OnSignalStateChanged -= AnalogDocument_OnSignalStateChanged;
                }
                m_analogDocument = value;
                lock (m_signalControls)
                {
                    m_signalControls.Clear();
                    if (m_analogDocument != null)
                    {
                        foreach (AnalogSignal signal in m_analogDocument.Signals)
                        {
                            m_signalControls.Add(new AnalogGraphAnalogSignalControl(this, signal));
                        }
                    }
                }
                if (m_analogDocument != null)
                {
                    m_analogDocument.OnSignalStateChanged += AnalogDocument_OnSignalStateChanged;
                }
                Invalidate();
            }
        }

        public PlayMode PlayMode { get; set; }

        /// <summary>The time span shown, in seconds.</summary>
        public int TrendTime
        {
            get { return m_trendTime; }
            set { m_trendTime = Math.Max(1, value); }
        }

        /// <summary>The refresh interval, in milliseconds.</summary>
        public int Frequency
        {
            get { return m_timer.Interval; }
            set { m_timer.Interval = Math.Max(1, value); }
        }

        public int GridLinesX { get; set; }

        public int GridLinesY { get; set; }

        public void StartDrawing()
        {
            m_timer.Start();
        }

        public void SuspendUpdate()
        {
            m_suspendCount++;
        }

        public void ResumeUpdate()
        {
            if (m_suspendCount > 0)
            {
                m_suspendCount--;
            }
            Invalidate();
        }

        /// <summary>Removes every signal and axis from the document.</summary>
        public void ClearAllSignals()
        {
            if (m_analogDocument == null)
            {
                return;
            }
            m_analogDocument.ClearSignals();
            m_analogDocument.ClearAxes();
            lock (m_signalControls)
            {
                m_signalControls.Clear();
            }
            Invalidate();
        }

        /// <summary>One refresh at the time now: old samples out, axes rescaled, repaint.</summary>
        internal void UpdateGraph(DateTime now)
        {
            if (m_suspendCount > 0 || m_analogDocument == null)
            {
                return;
            }
            m_analogDocument.CleanOldDataForAllSignals(now.AddSeconds(-m_trendTime));
            foreach (AnalogAxis axis in m_analogDocument.Axes)
            {
                axis.AutoScaleAxis();
            }
            Invalidate();
        }

        private void AnalogDocument_OnSignalStateChanged(object sender, SignalChangedEventArgs e)
        {
            AnalogSignal signal = e.Signal as AnalogSignal;
            if (signal == null)
            {
                return;
            }
            lock (m_signalControls)
            {
                if (e.SignalStatus == SignalStatus.New)
                {
                    m_signalControls.Add(new AnalogGraphAnalogSignalControl(this, signal));
                }
                else if (e.SignalStatus == SignalStatus.Removed)
                {
                    m_signalControls.RemoveAll(c => c.AnalogSignal == signal);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics graphics = e.Graphics;
            graphics.Clear(BackColor);
            graphics.DrawString(Text, TrendDrawing.TitleFont, TrendDrawing.BrushBlack, 4, 2);

            Rectangle graphRectangle = new Rectangle(AxisWidth, TitleHeight, Math.Max(1, Width - AxisWidth - 10), Math.Max(1, Height - TitleHeight - 20));
            graphics.DrawRectangle(TrendDrawing.PenGray, graphRectangle);
            for (int i = 1; i < GridLinesX; i++)
            {
                int x = graphRectangle.Left + i * graphRectangle.Width / GridLinesX;
                graphics.DrawLine(TrendDrawing.PenLightGray, x, graphRectangle.Top, x, graphRectangle.Bottom);
            }

            if (m_analogDocument == null)
            {
                return;
            }
            AnalogAxis gridAxis = null;
            foreach (AnalogAxis axis in m_analogDocument.Axes)
            {
                if (axis.AxisUsed(m_analogDocument) && (gridAxis == null || axis.ShowGrid))
                {
                    gridAxis = axis;
                }
            }
            if (gridAxis != null && GridLinesY > 0)
            {
                for (int i = 0; i <= GridLinesY; i++)
                {
                    int y = graphRectangle.Bottom - i * graphRectangle.Height / GridLinesY;
                    double value = gridAxis.Min + i * (gridAxis.Max - gridAxis.Min) / GridLinesY;
                    graphics.DrawLine(TrendDrawing.PenLightGray, graphRectangle.Left, y, graphRectangle.Right, y);
                    graphics.DrawString(value.ToString("0.##"), TrendDrawing.Font, TrendDrawing.BrushBlack, 2, y - 6);
                }
                graphics.DrawString(gridAxis.Label, TrendDrawing.Font, TrendDrawing.BrushBlack, 2, TitleHeight - 14);
            }

            DateTime now = DateTime.Now;
            DateTime death = now.AddSeconds(-m_trendTime);
            graphics.SetClip(graphRectangle);
            lock (m_signalControls)
            {
                foreach (AnalogGraphAnalogSignalControl control in m_signalControls)
                {
                    control.DrawSignal(graphics, now, death, graphRectangle, m_trendTime);
                }
            }
            graphics.ResetClip();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
