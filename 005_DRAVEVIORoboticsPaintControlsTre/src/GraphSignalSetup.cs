/*
 * Captures the axes and signal settings of an analog document so they can be held apart from it.
 * Update from a document reuses the document's axis objects but builds new AnalogSignal objects
 * that carry only axis label, colour, name and visibility. Update from another setup copies
 * references to both its axes and its signals.
 */
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.Controls.Trend
{
    public class GraphSignalSetup
    {
        List<AnalogAxis> m_axes = null;
        List<AnalogSignal> m_signals = null;

        public GraphSignalSetup()
        {
            m_axes = new List<AnalogAxis>();
            m_signals = new List<AnalogSignal>();
        }

        /// <summary>
        /// Chaining to this() creates both lists before Update clears them.
        /// </summary>
        public GraphSignalSetup(AnalogDocument analogDocument)
            : this()
        {
            Update(analogDocument);
        }

        public List<AnalogAxis> Axes
        {
            get { return m_axes; }
            // Assigning null here makes a later Update throw at Clear.
            set { m_axes = value; }
        }

        public List<AnalogSignal> Signals
        {
            get { return m_signals; }
            set { m_signals = value; }
        }

        public void Update(AnalogDocument analogDocument)
        {
            // Clearing first makes Update replace the contents rather than append to them.
            m_axes.Clear();
            m_signals.Clear();

            foreach (AnalogAxis axis in analogDocument.Axes)
            {
                m_axes.Add(axis);
            }

            foreach (AnalogSignal signal in analogDocument.Signals)
            {
                // Only the four settings below are carried over. Edits to these copies leave the
                // document's own signals unchanged.
                AnalogSignal aSignal = new AnalogSignal();
                aSignal.AxisLabel = signal.AxisLabel;
                aSignal.Color = signal.Color;
                aSignal.Name = signal.Name;
                aSignal.Show = signal.Show;
                m_signals.Add(aSignal);
            }

        }

        public void Update(GraphSignalSetup setup)
        {
            // If setup is this object, these calls empty the very lists the loops below read, so
            // the result is empty.
            m_axes.Clear();
            m_signals.Clear();

            foreach (AnalogAxis axis in setup.Axes)
            {
                // The axes and signals are shared objects, so editing one through either setup
                // also changes the other.
                m_axes.Add(axis);               
            }

            foreach (AnalogSignal signal in setup.Signals)
            {
                m_signals.Add(signal);
            }
        }
    }
}
