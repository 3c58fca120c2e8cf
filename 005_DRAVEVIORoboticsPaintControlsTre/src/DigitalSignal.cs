/*
 * Keeps the boolean samples of one digital signal and tracks its latest value, which ToString
 * renders as "1" or "0". AddSample turns an integer reading into a Sample<bool>, appends it to a
 * queue in call order and updates the current value.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.Controls.Trend.Controls;

namespace DRAVEVIO.Robotics.Paint.Controls.Trend
{
    public class DigitalSignal : Signal
    {
        Queue<Sample<bool>> m_samples = new Queue<Sample<bool>>();
        bool                m_currentValue = false;
        /// <summary>
        /// Starts null. It is set only through the protected setter of LegendControl.
        /// </summary>
        protected LegendSignalControl m_legendControl = null;

        public DigitalSignal()
        {
        }

        public override string ToString()
        {
            // This is "0" until a sample has been added, because m_currentValue starts false.
            if (m_currentValue)
                return "1";
            else
                return "0";
        }

        public void AddSample(int value, DateTime sampleTime)
        {
            Sample<bool> sample;

            // Any nonzero reading counts as true, so 0 gives false, while 1, 5 and -1 all give
            // true.
            if (value == 0)
            {
                sample = new Sample<bool>(false, sampleTime);
            }
            else
            {
                sample = new Sample<bool>(true, sampleTime);
            }

            // Sample times are not checked, so the queue keeps call order even if a timestamp is
            // earlier than the previous one.
            m_samples.Enqueue(sample);


            // The current value comes from the last sample added, not from the sample with the
            // latest timestamp.
            m_currentValue = sample.Value;

        }

        public override void CleanOldData(DateTime datetime)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override DRAVEVIO.Robotics.Paint.Controls.Trend.Controls.LegendSignalControl LegendControl
        {
            get
            {
                return m_legendControl;
            }
            protected set
            {
                m_legendControl = value;
            }
        }
    }
}
