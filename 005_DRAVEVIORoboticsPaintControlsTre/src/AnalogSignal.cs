using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;
using DRAVEVIO.Robotics.Paint.Controls.Trend.Controls;

namespace DRAVEVIO.Robotics.Paint.Controls.Trend
{
    /// <summary>
    /// A signal of timed double samples, drawn against its analog axis.
    /// </summary>
    public class AnalogSignal : Signal
    {
        private readonly List<Sample<double>> m_samples = new List<Sample<double>>();
        private Sample<double> m_currentSample;
        private AnalogAxis m_axis;
        private LegendSignalControl m_legendControl;

        public AnalogSignal()
        {
        }

        public AnalogSignal(string name)
        {
            Name = name;
        }

        public AnalogSignal(AnalogAxis axis)
        {
            Axis = axis;
        }

        /// <summary>
        /// The axis the signal is drawn against; the signal joins that axis's signal list and takes
        /// its label. Null leaves the signal without an axis.
        /// </summary>
        [XmlIgnore]
        public AnalogAxis Axis
        {
            get { return m_axis; }
            set
            {
                if (m_axis == value)
                {
                    return;
                }
                if (m_axis != null)
                {
                    m_axis.Signals.Remove(this);
                }
                m_axis = value;
                if (m_axis != null)
                {
                    m_axis.Signals.Add(this);
                    AxisLabel = m_axis.Label;
                }
                else
                {
                    AxisLabel = null;
                }
                SendSignalStateChanged(SignalStatus.AxisChanged);
            }
        }

        /// <summary>The last sample added; null before the first.</summary>
        [XmlIgnore]
        public Sample<double> CurrentSample
        {
            get { return m_currentSample; }
        }

        [XmlIgnore]
        public double CurrentValue
        {
            get { return m_currentSample == null ? 0.0 : m_currentSample.Value; }
        }

        [XmlIgnore]
        public override LegendSignalControl LegendControl
        {
            get
            {
                if (m_legendControl == null)
                {
                    m_legendControl = new LegendSignalControl(this);
                }
                return m_legendControl;
            }
            protected set { m_legendControl = value; }
        }

        public virtual void AddSample(double value, DateTime sampleTime)
        {
            Sample<double> sample = new Sample<double>(value, sampleTime);
            lock (m_samples)
            {
                m_samples.Add(sample);
                m_currentSample = sample;
            }
            SendSignalStateChanged(SignalStatus.ValueChanged);
        }

        public override void CleanOldData(DateTime datetime)
        {
            lock (m_samples)
            {
                // The last sample before the limit stays, so the line still starts at the left
                // edge of the graph.
                int firstNew = m_samples.FindIndex(s => s.Time >= datetime);
                int firstKept = firstNew < 0 ? m_samples.Count - 1 : firstNew - 1;
                if (firstKept > 0)
                {
                    m_samples.RemoveRange(0, firstKept);
                }
            }
        }

        /// <summary>
        /// Which way the stored samples leave the axis range: 1 above Max, -1 below Min, 0 inside
        /// it (or without an axis).
        /// </summary>
        public int AutoScale()
        {
            if (m_axis == null)
            {
                return 0;
            }
            lock (m_samples)
            {
                foreach (Sample<double> sample in m_samples)
                {
                    if (sample.Value > m_axis.Max)
                    {
                        return 1;
                    }
                    if (sample.Value < m_axis.Min)
                    {
                        return -1;
                    }
                }
            }
            return 0;
        }

        /// <summary>Called by the axis when its range changes.</summary>
        public void AxisChanged()
        {
            SendSignalStateChanged(SignalStatus.AxisChanged);
        }

        /// <summary>
        /// The screen points of the samples between dtDeath (left edge) and dtNow (right edge,
        /// trendTime seconds later), scaled to the axis range in rect; null without an axis.
        /// </summary>
        public Point[] GetPointsForSignalGraph(DateTime dtNow, DateTime dtDeath, int trendTime, Rectangle rect)
        {
            if (m_axis == null || trendTime <= 0)
            {
                return null;
            }
            double span = m_axis.Max - m_axis.Min;
            if (span <= 0)
            {
                span = 1;
            }
            List<Point> points = new List<Point>();
            lock (m_samples)
            {
                foreach (Sample<double> sample in m_samples)
                {
                    if (sample.Time > dtNow)
                    {
                        break;
                    }
                    double seconds = (sample.Time - dtDeath).TotalSeconds;
                    int x = rect.Left + (int)Math.Round(seconds * rect.Width / trendTime);
                    int y = rect.Bottom - (int)Math.Round((sample.Value - m_axis.Min) * rect.Height / span);
                    points.Add(new Point(Math.Max(x, rect.Left), y));
                }
            }
            return points.ToArray();
        }
    }
}
