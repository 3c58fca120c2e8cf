using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.Controls.Trend
{
    /// <summary>
    /// A document that consists of Analog signals and axes.
    /// </summary>
    public class AnalogDocument : Document
    {
        /// <summary>
        /// Occurs when an axis is added to or removed from the collection of axes in the document.
        /// </summary>
        public event EventHandler<AxisChangedEventArgs> OnAxesCollectionChanged;

        /// <summary>
        /// Cache of the signals not hidden by the filter; null means it must be rebuilt on the next
        /// read of Signals. Every change to m_allSignals or the filter resets it to null under the
        /// same lock.
        /// </summary>
        List<AnalogSignal> m_filteredSignals;

        List<AnalogSignal> m_allSignals = new List<AnalogSignal>();
        List<AnalogAxis> m_allAxes = new List<AnalogAxis>();
        /// <summary>
        /// Cache of the axis list, rebuilt lazily by Axes; set to null whenever m_allAxes changes.
        /// </summary>
        List<AnalogAxis> m_axes = new List<AnalogAxis>();

        /// <summary>
        /// Creates an instance of <see cref="AnalogDocument"/>.
        /// </summary>
        public AnalogDocument()
        {
            OnFilterChanged += new EventHandler<FilterChangedEventArgs>(AnalogDocument_OnFilterChanged);
        }

        #region Public properties

        /// <summary>
        /// Gets the collection of signals in the document.
        /// </summary>
        public List<AnalogSignal> Signals
        {
            get
            {
                // The lock is taken on m_signalFilter, so the filter object is also the guard for
                // m_allSignals and m_filteredSignals; every method touching those lists must lock
                // the same object.
                lock (m_signalFilter)
                {
                    if (m_filteredSignals == null)
                    {
                        m_filteredSignals = new List<AnalogSignal>();

                        // An empty filter hides nothing, so every signal is listed.
                        if (m_signalFilter == null || m_signalFilter.Count == 0)
                        {
                            // The copy means later changes to m_allSignals do not show in a list
                            // already handed out until the cache is rebuilt.
                            m_filteredSignals.AddRange(m_allSignals.ToArray());
                        }
                        else
                        {
                            foreach (AnalogSignal signal in m_allSignals)
                            {
                                // Signals are hidden by name, so two signals with the same name
                                // are hidden or shown together.
                                if (!m_signalFilter.Contains(signal.Name))
                                {
                                    m_filteredSignals.Add(signal);
                                }
                            }
                        }
                    }

                    return m_filteredSignals;
                }
            }
        }

        /// <summary>
        /// Gets the collection of axes in the document.
        /// </summary>
        public List<AnalogAxis> Axes
        {
            get
            {
                if (m_axes == null)
                {
                    m_axes = new List<AnalogAxis>();
                    m_axes.AddRange(m_allAxes.ToArray());
                }

                return m_axes;
            }
        }

        #endregion

        /// <summary>
        /// Adds the specified signal to the document.
        /// </summary>
        /// <param name="signal">Signal to add to the document.</param>
        public void AddSignal(AnalogSignal signal)
        {
            if (signal == null)
                return;

            lock (m_signalFilter)
            {
                m_allSignals.Add(signal);
                // Dropping the cache makes the next read of Signals include the new signal.
                m_filteredSignals = null;
            }

            // Listeners are told about the new signal before this document subscribes to its state
            // changes.
            SendSignalStateChange(signal, SignalStatus.New);
            signal.OnSignalStateChanged += new EventHandler<SignalChangedEventArgs>(signal_OnSignalStateChanged);
        }

        /// <summary>
        /// Removes the specified signal from the document.
        /// </summary>
        /// <param name="signal">Signal to remove from the document.</param>
        public void RemoveSignal(AnalogSignal signal)
        {
            if (signal == null)
                return;

            lock (m_signalFilter)
            {
                m_allSignals.Remove(signal);
                m_filteredSignals = null;
            }

            SendSignalStateChange(signal, SignalStatus.Removed);
            // Removing a newly created delegate works because delegates for the same method and
            // target compare equal, so the handler added in AddSignal is detached.
            signal.OnSignalStateChanged -= new EventHandler<SignalChangedEventArgs>(signal_OnSignalStateChanged);
        }

        /// <summary>
        /// Adds the specified axis to the collection of axes in the document.
        /// </summary>
        /// <param name="axis">Axis to add to the document.</param>
        public void AddAxis(AnalogAxis axis)
        {
            m_allAxes.Add(axis);
            m_axes = null;

            SendAxisChangedEvent(axis);
        }

        /// <summary>
        /// Removes the specified axis from the collection of axes in the document.
        /// </summary>
        /// <param name="axis">Axis to remove from the document.</param>
        public void RemoveAxis(AnalogAxis axis)
        {
            m_allAxes.Remove(axis);
            m_axes = null;

            SendAxisChangedEvent(axis);
        }

        /// <summary>
        /// Removes any older data in all signals, based on the current Document.MaximumAgeSeconds value.
        /// </summary>
        /// <param name="datetime">Time and date for the current multi-trend view, i.e. the "other end" of the time interval.</param>
        public override void CleanOldDataForAllSignals(DateTime datetime)
        {
            // Old data is cleaned in every signal, including those hidden by the filter.
            lock (m_signalFilter)
            {
                foreach (AnalogSignal signal in m_allSignals)
                {
                    signal.CleanOldData(datetime);
                }
            }
        }

        /// <summary>
        /// Finds (and retrieves) the id of an axis that is not used by any signal in the document.
        /// </summary>
        /// <returns>Returns a free (unused) axis id for the specified document or null if there are no free axis ids available.</returns>
        public string FindVacantAxisId()
        {
            int ascii = 65; // ascii code: A
            bool stop = false;
            while (!stop)
            {
                object controlWithAxisId = FindAxis((char)ascii);

                if (controlWithAxisId == null)
                {
                    // Found unused axis id
                    return Char.ToString((char)ascii);
                }

                ascii++;

                // The loop stops once ascii reaches 90 before testing it, so only A through Y are
                // ever offered; when all of those are taken the result is null.
                if (ascii == 90) // ascii code: Z
                {
                    stop = true; // No unused axis id found
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the color for a graph at the specified index so that each graph will get an unique color if there are up to 32 graphs in the document.
        /// </summary>
        /// <param name="index">Index (or other number) that can be used for creating unique colors.</param>
        /// <returns>Returns the color of the graph at the specified zero-based index.</returns>
        public Color GetColorForSignal(int index)
        {
            int knownColorOffset = 40; // Known Colors with an index <= 40 are possibly SystemColors, which may have unfitting colors for a graph line.

            // The index is shifted past the first known colours and cast to KnownColor; for
            // example index 0 gives KnownColor 40 and index 5 gives 45. Each index maps to a
            // different KnownColor, so distinct indexes give distinct named colours as long as the
            // enum has a member there.
            return Color.FromName(((KnownColor)(index + knownColorOffset)).ToString());
        }

        #region Private methods

        /// <summary>
        /// Finds the axis with a specific axis label in the document.
        /// </summary>
        /// <param name="axisLabel">Axis label for specifying the axis.</param>
        /// <returns>Returns the axis found or null if no axis could be found.</returns>
        private object FindAxis(char axisLabel)
        {
            foreach (var axis in m_allAxes)
            {
                // Labels are compared as strings, so only an axis whose label is exactly the one
                // letter counts as using it.
                if (axis.Label == axisLabel.ToString())
                    return axis;
            }

            return null;
        }

        /// <summary>
        /// Sends the OnAxesCollectionChanged event for adding or removing an axis from the document.
        /// </summary>
        /// <param name="axis">Axis that was added or removed.</param>
        private void SendAxisChangedEvent(AnalogAxis axis)
        {
            if (OnAxesCollectionChanged != null)
                OnAxesCollectionChanged(this, new AxisChangedEventArgs(axis));
        }

        private void AnalogDocument_OnFilterChanged(object sender, EventArgs e)
        {
            lock (m_signalFilter)
            {
                // The filter changed, so the cached visible list is discarded and rebuilt on the
                // next read.
                m_filteredSignals = null;
            }
        }

        #endregion

        #region Internal methods

        internal void ClearSignals()
        {
            lock (m_signalFilter)
            {
                m_allSignals.Clear();
                m_filteredSignals = null;
            }
        }

        internal void ClearAxes()
        {
            m_allAxes.Clear();
            m_axes = null;
        }

        internal bool SignalInFilter(string signalName)
        {
            // This reads the filter without taking the lock used elsewhere.
            foreach (var signalNameInFilter in m_signalFilter)
            {
                if (signalNameInFilter == signalName)
                    return true;
            }

            return false;
        }

        internal AnalogSignal GetSignalFromName(String signalName)
        {
            lock (m_signalFilter)
            {
                // Searches all signals, so a signal hidden by the filter is still found by name.
                foreach (AnalogSignal signal in m_allSignals)
                {
                    if (signal.Name == signalName)
                        return signal;
                }

                return null;
            }
        }

        #endregion
    }
}
