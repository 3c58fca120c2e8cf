/*
 * Keeps the vertical range (Min/Max) that a group of analog signals is drawn against, along with
 * auto-scale and display settings. Setting Min or Max calls AxisChanged on every attached signal,
 * so they react to the new range at once. AutoScaleAxis widens the range when a shown signal's
 * current value falls outside it, using a margin that is a percentage of the span. AxisUsed
 * reports whether any shown signal still needs the axis, optionally leaving out signals in a
 * document's filter.
 */
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.Controls.Trend
{
    public class AnalogAxis
    {
        private double m_dMax;
        private double m_dMin;

        private double m_maxVal;
        private double m_minVal;

        private bool m_autoScale;
        private int m_autoScaleFactor;
        private string m_Buttontext;
        private bool m_showGrid;

        /// <summary>
        /// With no arguments the axis gets a null label, a range of 0 to 1, auto-scale off and a
        /// factor of 3, through the constructor chain.
        /// </summary>
        public AnalogAxis()
            : this(null)
        {
        }


        public AnalogAxis(string label)
            : this(label, 0, 1)
        {
        }

        public AnalogAxis(string label, bool autoScale)
            : this(label, 0, 1, autoScale)
        {
        }

        public AnalogAxis(string label, int min, int max)
            : this(label, min, max, false)
        {
        }

        public AnalogAxis(string label, int min, int max, bool autoScale)
            : this(label, min, max, autoScale, 3)
        { }

        /// <summary>
        /// Every other constructor ends up here. ButtonText always starts as "." whatever the
        /// arguments are.
        /// </summary>
        public AnalogAxis(string label, int min, int max, bool autoScale, int autoScalefactor)
        {
            m_label = label;
            m_dMin = min;
            m_dMax = max;
            m_autoScale = autoScale;
            m_autoScaleFactor = autoScalefactor;
            m_Buttontext = ".";
        }
        /// <summary>
        /// This initializer runs before any constructor body, and the constructor then replaces it
        /// with the label argument, which may be null.
        /// </summary>
        string m_label = "";
        List<AnalogSignal> m_signals = new List<AnalogSignal>();

        /// <summary>
        /// The list is left out of XML serialization. Callers add or remove signals on the returned
        /// list itself.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<AnalogSignal> Signals
        {
            get
            {
                return m_signals;
            }
        }

        public double Max
        {
            get
            {
                return m_dMax;
            }
            set
            {
                // The new value is stored before the signals are notified, so each signal reads
                // the updated Max in AxisChanged.
                m_dMax = value;
                NotifySignalsOfChange();
            }
        }

        public string Label
        {
            get
            {
                return m_label;
            }
            set
            {
                m_label = value;
            }
        }

        public double Min
        {
            get
            {
                return m_dMin;
            }
            set
            {
                m_dMin = value;
                NotifySignalsOfChange();
            }
        }

        /// <summary>
        /// Plain storage: unlike Max and Min, setting this does not notify the signals.
        /// </summary>
        public double MaxValueCurrentlyInGraph
        {
            get
            {
                return m_maxVal;
            }
            set
            {
                m_maxVal = value;
            }
        }

        public double MinValueCurrentlyInGraph
        {
            get
            {
                return m_minVal;
            }
            set
            {
                m_minVal = value;
            }
        }

        public bool AutoScale
        {
            get
            {
                return m_autoScale;
            }
            set
            {
                m_autoScale = value;
            }
        }

        /// <summary>
        /// This is a percentage of the Max-Min span, used by AutoScaleAxis to size the margin.
        /// </summary>
        public int AutoScaleFactor
        {
            get
            {
                return m_autoScaleFactor;
            }
            set
            {
                m_autoScaleFactor = value;
            }
        }

        public string ButtonText
        {
            get
            {
                return m_Buttontext;
            }
            set
            {
                m_Buttontext = value;
            }
        }

        public bool ShowGrid
        {
            get
            {
                return m_showGrid;
            }
            set
            {
                m_showGrid = value;
            }
        }

        /// <summary>
        /// Returns false for an axis with no signals, or when every signal's Show is false.
        /// </summary>
        internal bool AxisUsed()
        {
            if (Signals.Count == 0)
            {
                return false;
            }

            foreach (var sig in Signals)
            {
                if (sig.Show)
                {
                    return true;
                }
            }
            return false;
        }


        private void NotifySignalsOfChange()
        {
            foreach (AnalogSignal signal in m_signals)
            {
                signal.AxisChanged();
            }
        }


        /// <summary>
        /// With a non-empty filter, a shown signal counts only if SignalInFilter returns false for
        /// its name. In every other case, including a null document, this falls back to AxisUsed().
        /// </summary>
        internal bool AxisUsed(AnalogDocument document)
        {

            if (document != null && document.SignalFilter != null && document.SignalFilter.Count > 0)
            {
                {
                    foreach (AnalogSignal signal in Signals)
                    {
                        if (signal.Show && !document.SignalInFilter(signal.Name))
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
            return AxisUsed();
        }

        /// <summary>
        /// Returns true if the axis has been changed.
        /// </summary>
        public bool AutoScaleAxis()
        {
            bool axischanged = false;
            foreach (AnalogSignal sig in m_signals)
            {
                if (AutoScale && sig.Show)
                {
                    {
                        // For example, with Min 0, Max 100 and factor 3, the margin is
                        // (int)(100*3/100.0) = 3. A span of 10 gives 0.3, which truncates to 0 and
                        // is raised to 1.
                        int iMarginChange = (int)((Max - Min) * AutoScaleFactor / 100.0);
                        if (iMarginChange < 1)
                        {
                            iMarginChange = 1;
                        }
                        // With no current sample, the sign of sig.AutoScale() decides the step:
                        // zero stops the whole loop, a positive value raises Max by the margin,
                        // and a negative value lowers Min by it.
                        if (sig.CurrentSample == null)
                        {
                            if (sig.AutoScale() == 0)
                                break;
                            else if (sig.AutoScale() > 0)
                            {
                                Max = m_dMax + iMarginChange;
                            }
                            else
                            {
                                Min = m_dMin - iMarginChange;
                            }
                        }
                        else
                        {
                            if (sig.CurrentValue > Max)
                            {
                                // With Max 100, margin 3 and a value of 105, Max becomes (int)108
                                // = 108. The cast drops any fraction.
                                Max = (int)(sig.CurrentValue + iMarginChange);
                                axischanged = true;
                            }

                            if (sig.CurrentValue < Min)
                            {
                                Min = (int)(sig.CurrentValue - iMarginChange);
                                axischanged = true;
                            }
                        }
                    }
                }
                // This keeps the span positive after a change, so Max is at least Min + 1. The
                // check runs after each signal.
                if (axischanged && Max <= Min)
                {
                    Max = Min + 1;
                }
            }
            return axischanged;
        }

        public override string ToString()
        {
            return m_label;
        }


    }
}
