/*
 * Holds a list of digital signals. When each signal is added, it is reported as new through the
 * inherited SendSignalStateChange. The document then subscribes to that signal's state-change
 * event, so later changes reach the inherited signal_OnSignalStateChanged handler.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.Controls.Trend
{
    public class DigitalDocument : Document
    {
        List<DigitalSignal> m_signals = new List<DigitalSignal>();

        public DigitalDocument()
        {
        }

        public List<DigitalSignal> Signals
        {
            get { return m_signals; }
        }

        public void AddSignal(DigitalSignal signal)
        {    
            // The signal is stored before the New notification, so handlers that read Signals
            // already find it. Adding the same signal twice stores it twice and hooks its event
            // twice.
            m_signals.Add(signal);

            SendSignalStateChange(signal, SignalStatus.New);

            signal.OnSignalStateChanged += new EventHandler<SignalChangedEventArgs>(signal_OnSignalStateChanged);
        }




        public override void CleanOldDataForAllSignals(DateTime datetime)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
