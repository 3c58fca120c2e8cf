/*
 * Feeds an analog trend signal from a data-server tag. Assigning ServerTag or changing Show
 * re-checks the tag's OnDataChanged subscription. The handler is attached only while the signal is
 * shown, and m_missingEvent records whether it is attached. Each data change is turned into a
 * double and added as a sample stamped with the current time. Between changes, an external caller
 * of UpdateSignalFromTimer repeats the last value once more than MAX_TIMEOUTS timer calls have
 * passed with no new sample.
 */
using DRAVEVIO.Robotics.Paint.Controls.Trend;
using DRAVEVIO.Robotics.Paint.Controls.Trend.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer;
using System;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls
{
    public class IServerTagSignal : AnalogSignal
    {
        private IDataServerTag m_serverTag;
        private string m_serverTagName;
        private int timerTimouts;
        private double testCurrentValue;
        /// <summary>
        /// With 1, the counter goes 0 to 1 to 2 on calls one and two, and the third call without
        /// new data repeats the last value.
        /// </summary>
        private readonly int MAX_TIMEOUTS = 1;
        /// <summary>
        /// True means the handler is not attached to m_serverTag. It starts true because nothing is
        /// subscribed yet.
        /// </summary>
        private bool m_missingEvent = true;

        public IServerTagSignal()
        {

        }

        public IServerTagSignal(string serverTagName)
        {
            m_serverTagName = serverTagName;
        }

        public string ServerTagName
        {
            get
            {
                return m_serverTagName;
            }
            set
            {
                m_serverTagName = value;
            }
        }

        [XmlIgnore]
        public IDataServerTag ServerTag
        {
            get
            {
                return m_serverTag;
            }
            set
            {
                // Detaches from the previous tag before replacing it, so the old tag stops feeding
                // this signal. A newly built delegate for the same method on the same object
                // compares equal, so -= removes the attached one.
                if (m_serverTag != null && !m_missingEvent)
                {
                    m_serverTag.OnDataChanged -= new DataChangeCallback(m_serverTag_OnDataUpdate);
                    m_missingEvent = true;
                }
                m_serverTag = value;
                UpdateEventsOnServerTag();
            }
        }

        public override bool Show
        {
            get
            {
                return base.Show;
            }
            set
            {
                base.Show = value;
                UpdateEventsOnServerTag();
            }
        }

        void UpdateEventsOnServerTag()
        {
            if (m_serverTag == null)
            {
                return;
            }
            // A shown signal attaches only if it is not attached yet, which prevents a double
            // subscription. A hidden signal detaches and is marked as missing.
            if (Show && m_missingEvent)
            {
                m_serverTag.OnDataChanged += new DataChangeCallback(m_serverTag_OnDataUpdate);
                m_missingEvent = false;
            }
            else if (!Show)
            {
                m_serverTag.OnDataChanged -= new DataChangeCallback(m_serverTag_OnDataUpdate);
                m_missingEvent = true;
            }
        }

        void m_serverTag_OnDataUpdate(IDataServerTag tag)
        {
            DateTime now = DateTime.Now;
            double Value;
            try
            {
                // Null tags or values, and non-numeric text, record 0. Booleans record 1 or 0. Any
                // exception during conversion is logged and also records 0.
                if ((tag == null) || (tag.Value == null))
                {
                    Value = 0.0;
                }
                else if (tag.Value is bool)
                {
                    bool bVal = (bool)tag.Value;
                    Value = bVal ? (1) : (0);
                }
                else
                {
                    string strVal = tag.Value.ToString();
                    // Text that passes IsNumeric but that double.Parse rejects throws and ends in
                    // the catch below.
                    if (IsNumeric(strVal))
                    {
                        Value = double.Parse(strVal);
                    }
                    else
                    {
                        Value = 0.0;
                    }
                }
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(ex);
                Value = 0.0;
            }
            this.AddSampleAndResetTimer(Value);
            // Kept so UpdateSignalFromTimer can repeat this value when no further change arrives.
            testCurrentValue = Value;
        }

        public void UpdateSignalFromTimer()
        {
            if (Show)
            {
                if (timerTimouts > MAX_TIMEOUTS)
                {
                    AddSampleAndResetTimer(testCurrentValue);
                }
                else
                {
                    timerTimouts++;
                }
            }
        }

        /// <summary>
        /// Resetting the counter here means every real sample delays the next timer repeat.
        /// </summary>
        protected virtual void AddSampleAndResetTimer(double value)
        {
            DateTime now = DateTime.Now;
            base.AddSample(value, now);
            timerTimouts = 0;
        }

        /// <summary>
        /// Returns true for any non-empty string with no letter characters. For example, "12.5"
        /// gives true, while "12a" and "1E5" give false, as do null and "".
        /// </summary>
        internal static bool IsNumeric(string numberString)
        {
            if (numberString == null || numberString == "")
                return false;
            foreach (char c in numberString.ToCharArray())
            {
                if (Char.IsLetter(c))
                    return false;
            }
            return true;
        }
    }
}
