using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.Controls.Trend.Controls;

namespace DRAVEVIO.Robotics.Paint.Controls.Trend
{
    /// <summary>
    /// Lists the signals of a document that are not in its filter, each row with its colour
    /// button, axis choice and remove button (the signal's LegendSignalControl).
    /// </summary>
    public class Legend : Control
    {
        private const int TitleHeight = 22;

        private AnalogDocument m_analogDocument;
        private DigitalDocument m_digitalDocument;
        private int m_suspendCount;

        public Legend()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            Background = Color.White;
            GradientBackground = Color.White;
            Frequency = 100;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public AnalogDocument AnalogDocument
        {
            get { return m_analogDocument; }
            set
            {
                if (m_analogDocument != null)
                {
                    m_analogDocument.OnSignalStateChanged -= Document_OnSignalStateChanged;
                    m_analogDocument.OnFilterChanged -= Document_OnFilterChanged;
                    foreach (AnalogSignal signal in m_analogDocument.Signals)
                    {
                        Unbind(signal);
                    }
                }
                m_analogDocument = value;
                if (m_analogDocument != null)
                {
                    m_analogDocument.OnSignalStateChanged += Document_OnSignalStateChanged;
                    m_analogDocument.OnFilterChanged += Document_OnFilterChanged;
                    foreach (AnalogSignal signal in m_analogDocument.Signals)
                    {
                        Bind(signal);
                    }
                }
                UpdateBackground();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DigitalDocument DigitalDocument
        {
            get { return m_digitalDocument; }
            set { m_digitalDocument = value; }
        }

        public Color Background { get; set; }

        public Color GradientBackground { get; set; }

        /// <summary>The refresh interval, in milliseconds.</summary>
        public int Frequency { get; set; }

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
            UpdateBackground();
        }

        /// <summary>Shows the rows of the signals outside the filter again and repaints.</summary>
        public void UpdateBackground()
        {
            if (m_suspendCount > 0)
            {
                return;
            }
            if (m_analogDocument != null)
            {
                // Signals lists the signals outside the filter; the others lose their buttons.
                foreach (AnalogSignal signal in m_analogDocument.Signals)
                {
                    signal.LegendControl.AddButtons(this);
                }
                foreach (string name in m_analogDocument.SignalFilter)
                {
                    AnalogSignal filtered = m_analogDocument.GetSignalFromName(name);
                    if (filtered != null)
                    {
                        filtered.LegendControl.RemoveButtons(this);
                    }
                }
            }
            Invalidate();
        }

        private void Bind(AnalogSignal signal)
        {
            signal.LegendControl.DataBind(m_analogDocument);
        }

        private void Unbind(AnalogSignal signal)
        {
            signal.LegendControl.RemoveButtons(this);
            signal.LegendControl.DeleteEvent();
        }

        private void Document_OnSignalStateChanged(object sender, SignalChangedEventArgs e)
        {
            AnalogSignal signal = e.Signal as AnalogSignal;
            if (signal == null)
            {
                return;
            }
            if (e.SignalStatus == SignalStatus.New)
            {
                Bind(signal);
                UpdateBackground();
            }
            else if (e.SignalStatus == SignalStatus.Removed)
            {
                Unbind(signal);
                UpdateBackground();
            }
        }

        private void Document_OnFilterChanged(object sender, FilterChangedEventArgs e)
        {
            UpdateBackground();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle rect = ClientRectangle;
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }
            using (LinearGradientBrush brush = new LinearGradientBrush(rect, Background, GradientBackground, LinearGradientMode.Vertical))
            {
                e.Graphics.FillRectangle(brush, rect);
            }
            e.Graphics.DrawString(Text, TrendDrawing.TitleFont, TrendDrawing.BrushBlack, 4, 4);
            if (m_analogDocument == null)
            {
                return;
            }
            int y = TitleHeight;
            foreach (AnalogSignal signal in m_analogDocument.Signals)
            {
                signal.LegendControl.DrawInLegendBackGround(this, e.Graphics, rect, y);
                y += signal.LegendControl.ControlHeight;
            }
        }
    }
}
