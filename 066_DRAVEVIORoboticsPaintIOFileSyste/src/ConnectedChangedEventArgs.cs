using System;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem
{
    /// <summary>
    /// Class for Connection changed event.
    /// </summary>
    public class ConnectedChangedEventArgs : EventArgs
    {
        #region Private fields
        /// <summary>
        /// Connection is active or not.
        /// </summary>
        private bool _connected;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connected">Value indicator.</param>
        public ConnectedChangedEventArgs(bool connected)
        {
            // The value is fixed at construction and has no setter, so every handler of one event
            // sees the same connection state.
            _connected = connected;
        }
        #endregion

        #region Public properities
        /// <summary>
        /// Get connection isactive or not.
        /// </summary>
        public bool Connected
        {
            // True means the file store connection came up, false that it dropped.
            get { return _connected; }
        }
        #endregion
    }
}
