using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Drawing.Design;

namespace DRAVEVIO.Robotics.Paint.Controls.Trend
{
    /// <summary>
    /// Keeps a list of signal names used as a display filter and raises events when that filter or
    /// a signal's state changes.
    /// </summary>
    public abstract class Document
    {
        public event EventHandler<SignalChangedEventArgs> OnSignalStateChanged;
        public event EventHandler<FilterChangedEventArgs> OnFilterChanged;
        
        protected List<string> m_signalFilter = new List<string>();
        private Control m_parent;

        /// <summary>
        /// Parent control
        /// </summary>
        [XmlIgnore]
        public Control Parent
        {
            get { return m_parent; }
            set { m_parent = value; }
        }

        /// <summary>
        /// Gets or sets the signal names in the filter.
        /// </summary>
        /// <value>The signal names in the filter.</value>
        public List<string> SignalFilter
        {
            // The live list is returned, so edits made through it raise no OnFilterChanged.
            get { return m_signalFilter; }
            // Replacing the list raises no event. A null value makes the add, remove and contains
            // calls throw.
            set { m_signalFilter = value; }
        }

        /// <summary>
        /// Adds the signal to filter.
        /// </summary>
        /// <param name="signalName">Name of the signal.</param>
        public void AddSignalToFilter(string signalName)
        {
            // Names stay unique; adding a name already present does nothing and raises no event.
            if (!m_signalFilter.Contains(signalName))
            {
                m_signalFilter.Add(signalName);
                SendFilterChanged(signalName, FilterStatus.Added);
            }
        }

        /// <summary>
        /// Removes the signal from filter.
        /// </summary>
        /// <param name="signalName">Name of the signal.</param>
        public void RemoveSignalFromFilter(string signalName)
        {
            // Removing an absent name is a no-op with no event.
            if (m_signalFilter.Contains(signalName))
            {
                m_signalFilter.Remove(signalName);
                SendFilterChanged(signalName, FilterStatus.Removed);
            }
        }

        public void ResetFilter()
        {
            // A new list is assigned rather than clearing, so a list obtained earlier from
            // SignalFilter keeps the old names.
            m_signalFilter = new List<string>();
            // RemovedAll carries a null signal name.
            SendFilterChanged(null, FilterStatus.RemovedAll);
        }

        public abstract void CleanOldDataForAllSignals(DateTime datetime);

        /// <summary>
        /// Sends the filter changed event.
        /// </summary>
        /// <param name="signalName">Name of the signal.</param>
        /// <param name="filterStatus">The filter status.</param>
        protected void SendFilterChanged(string signalName, FilterStatus filterStatus)
        {
            if (OnFilterChanged != null)
                this.OnFilterChanged(this, new FilterChangedEventArgs(signalName, filterStatus));
        }

        /// <summary>
        /// Sends the signal state change.
        /// </summary>
        /// <param name="signal">The signal.</param>
        /// <param name="status">The status.</param>
        protected void SendSignalStateChange(Signal signal, SignalStatus status)
        {
            if (OnSignalStateChanged != null)
                this.OnSignalStateChanged(this, new SignalChangedEventArgs(signal, status));
        }

        /// <summary>
        /// Handles the OnSignalStateChanged event of the signal control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DRAVEVIO.Robotics.Paint.Controls.Trend.SignalChangedEventArgs"/> instance containing the event data.</param>
        protected void signal_OnSignalStateChanged(object sender, SignalChangedEventArgs e)
        {
            // Re-raises a signal's state change so subscribers to this document receive it.
            SendSignalStateChange(e.Signal, e.SignalStatus);
        }
    }
}
