/*
 * Ties one AnalogSignal to its parent AnalogGraph and draws the signal as a polyline in the graph
 * rectangle. The signal supplies its own screen points for the time window given by dtNow, dtDeath
 * and trendTime.
 */
using System;
using System.Drawing;

namespace DRAVEVIO.Robotics.Paint.Controls.Trend.Controls
{
    internal class AnalogGraphAnalogSignalControl
    {
        AnalogSignal m_analogSignal;
        AnalogGraph m_parent;

        Pen m_pen;
        public AnalogGraphAnalogSignalControl(AnalogGraph parent, AnalogSignal analogSignal)
        {
            m_parent = parent;
            m_analogSignal = analogSignal;
        }

        public Pen Pen
        {
            get
            {
                // The cached pen is rebuilt only when none exists yet or when the signal's color
                // no longer matches, so color changes show on the next draw.
                if (m_pen == null || m_pen.Color != m_analogSignal.Color)
                {
                    m_pen = new Pen(new SolidBrush(m_analogSignal.Color));
                }
                return m_pen;
            }
        }

        public AnalogSignal AnalogSignal
        {
            get
            {
                return m_analogSignal;
            }
        }

        public AnalogGraph Parent
        {
            get
            {
                return m_parent;
            }
        }

        public virtual void DrawSignal(Graphics graphics, DateTime dtNow, DateTime dtDeath, Rectangle graphRectangle, int trendTime)
        {
            // Hidden signals draw nothing.
            if (!AnalogSignal.Show)
            {
                return;
            }
            Point[] points = m_analogSignal.GetPointsForSignalGraph(dtNow, dtDeath, trendTime, graphRectangle);
            // DrawLines needs at least two points, so a null result or a single point is skipped.
            if (points != null && points.Length > 1)
            {
                graphics.DrawLines(Pen, points);
            }
        }

    }
}
