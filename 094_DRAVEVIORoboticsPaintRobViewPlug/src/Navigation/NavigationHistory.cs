using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Navigation
{
    /// <summary>
    /// NavigationController is a generic class for navigation, it keeps a list of the elements it's been handed and
    /// it gives the forward and backward the navigation
    /// </summary>
    /// <typeparam name="T">Can be any object that is needed for Navigation</typeparam>
    public class NavigationHistory <T>
    {
        #region Events
        /// <summary>
        /// When a navigation is performed either forward or backward this event will be triggered.
        /// </summary>
        public event NavigationEventHandler<T> NavigationPerformed; 
        #endregion

        #region Variables
        /// <summary>
        /// History never holds more than 20 items; the oldest items at the end of the list are
        /// dropped.
        /// </summary>
        private const int CAPACITY = 20;

        /// <summary>
        /// Index 0 is the newest item; higher indexes are older, so going backward increases the
        /// index.
        /// </summary>
        private List<T> m_History = new List<T>(CAPACITY);
        private T m_current = default(T);
        private int m_currentIdx = 0;
        private bool m_bIsNavigating = false;
        #endregion    

		#region public classes
		/// <summary>
		///  Defines the Navigationcontroller
		/// </summary>
		public NavigationHistory()
        {
        }
        #endregion

        #region public properties
        /// <summary>
        /// Gets the list of all the elements to which the navigation have been performed.
        /// </summary>
        public IList<T> History
        {
            get { return m_History.AsReadOnly(); }
        }
        /// <summary>
        /// Set the curent item in the navigation history
        /// </summary>
        public T Current
        {
            get { return m_current; }
            set
            {
                // Setting Current while moved back discards the newer items in front of it, as a
                // browser does.
                ClearHistoryAboveCurrent();
                m_current = value;
                // Inserting an item that is already in the history creates a duplicate; the
                // position is kept by index, so duplicates do not move it.
                m_History.Insert(0, m_current);

                m_currentIdx = 0;
                CheckCapacity();
            }
        }
        /// <summary>
        /// Checks whether or not it's currently navigating
        /// </summary>
        public bool IsNavigating
        {
            get { return m_bIsNavigating; }
        }
        /// <summary>
        /// check can navigate forward
        /// </summary>
        public bool CanNavigateForward
        {
            get
            {
                // Comparing to null for a value type T is always false, so in that case only the
                // index decides.
                if (m_current == null)
                    return false;
                else
                    return m_currentIdx > 0;
            }
        }
        /// <summary>
        /// check can navigate backoward
        /// </summary>
        public bool CanNavigateBackward
        {
            get
            {
                if (m_current == null)
                    return false;
                else
                    return m_currentIdx >= 0 && m_currentIdx < CAPACITY && m_History.Count > m_currentIdx + 1;
            }
        }
        #endregion
		#region public methods
        /// <summary>
        /// Performs the navigation one step forward in the navigation history
        /// </summary>
        public void Forward()
        {
            if (CanNavigateForward)
            {
                m_bIsNavigating = true;

                m_currentIdx = m_currentIdx - 1;
                m_current = m_History[m_currentIdx];

                FireNavigationPerformed();

                m_bIsNavigating = false;
            }
        }
            
        /// <summary>
        /// Performs the navigation one step backward in the navigation history
        /// </summary>
        public void Backward(bool fireEvent = true)
        {

            if (CanNavigateBackward)
            {
                m_bIsNavigating = true;

                m_currentIdx = m_currentIdx + 1;
                m_current = m_History[m_currentIdx];
                if (fireEvent)
                {
                    FireNavigationPerformed();
                }
                m_bIsNavigating = false;
            }
        }
        
        #endregion
		#region private methods
        private void ClearHistoryAboveCurrent()
        {
            if (m_current != null)
            {
                // Removes items 0 to index-1, the newer items in front of the current one.
                m_History.RemoveRange(0, m_currentIdx);
            }
        }
        private void CheckCapacity()
        {
            // Items are trimmed from the oldest end, so the item just added at index 0 is kept.
            while (m_History.Count > CAPACITY)
            {
                m_History.RemoveAt(m_History.Count - 1);
            }
        }
        private void FireNavigationPerformed()
        {
            if (NavigationPerformed != null)
                NavigationPerformed(m_current);
        }		
		#endregion
    }
}
