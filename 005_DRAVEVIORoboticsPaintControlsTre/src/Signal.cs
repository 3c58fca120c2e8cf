using System;
using System.Drawing;
using System.Xml.Serialization;
using DRAVEVIO.Robotics.Paint.Controls.Trend.Controls;

namespace DRAVEVIO.Robotics.Paint.Controls.Trend
{
    /// <summary>
    /// A named trend signal with its colour, visibility and axis label. A change of visibility,
    /// axis or value is reported through OnSignalStateChanged, which the documents pass on.
    /// </summary>
    public abstract class Signal
    {
        private string m_name;
        private Color m_color = Color.Black;
        private bool m_show;
        private string m_axisLabel;

        public event EventHandler<SignalChangedEventArgs> OnSignalStateChanged;

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        [XmlIgnore]
        public Color Color
        {
            get { return m_color; }
            set { m_color = value; }
        }

        /// <summary>The colour as ARGB, the form in which a saved setup keeps it.</summary>
        [XmlElement("Color")]
        public int ColorArgb
        {
            get { return m_color.ToArgb(); }
            set { m_color = Color.FromArgb(value); }
        }

        /// <summary>Whether the signal is drawn; a change is reported as ShowChanged.</summary>
        public virtual bool Show
        {
            get { return m_show; }
            set
            {
                if (m_show != value)
                {
                    m_show = value;
                    SendSignalStateChanged(SignalStatus.ShowChanged);
                }
            }
        }

        public string AxisLabel
        {
            get { return m_axisLabel; }
            set { m_axisLabel = value; }
        }

        [XmlIgnore]
        public abstract LegendSignalControl LegendControl { get; protected set; }

        /// <summary>Drops the samples taken before datetime.</summary>
        public abstract void CleanOldData(DateTime datetime);

        protected void SendSignalStateChanged(SignalStatus status)
        {
            EventHandler<SignalChangedEventArgs> handler = OnSignalStateChanged;
            if (handler != null)
            {
                handler(this, new SignalChangedEventArgs(this, status));
            }
        }

        public override string ToString()
        {
            return m_name;
        }
    }

    public class Sample<T>
    {
        public Sample(T value, DateTime time)
        {
            Value = value;
            Time = time;
        }

        public T Value { get; private set; }

        public DateTime Time { get; private set; }
    }

    public class SignalChangedEventArgs : EventArgs
    {
        public SignalChangedEventArgs(Signal signal, SignalStatus signalStatus)
        {
            Signal = signal;
            SignalStatus = signalStatus;
        }

        public Signal Signal { get; private set; }

        public SignalStatus SignalStatus { get; private set; }
    }

    public enum FilterStatus
    {
        Added,
        Removed,
        RemovedAll
    }

    public class FilterChangedEventArgs : EventArgs
    {
        public FilterChangedEventArgs(string signalName, FilterStatus filterStatus)
        {
            SignalName = signalName;
            FilterStatus = filterStatus;
        }

        /// <summary>The signal added to or removed from the filter; null for RemovedAll.</summary>
        public string SignalName { get; private set; }

        public FilterStatus FilterStatus { get; private set; }
    }
}
