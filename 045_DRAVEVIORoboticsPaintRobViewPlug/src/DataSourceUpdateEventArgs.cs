using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.VersionControlEditor
{
    /// <summary>
    /// Provides the data for the FinishedLoadingData event.
    /// </summary>
    internal class DataSourceUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// Currently every raiser passes true.
        /// </summary>
        private bool _finished;

        /// <summary>
        /// Initialize a new instance of DataSourceUpdateEventArgs.
        /// </summary>
        /// <param name="finished">Flag indicating if the data manager is finished loading.</param>
        public DataSourceUpdateEventArgs(bool finished)
        {
            _finished = finished;
        }

        /// <summary>
        /// Gets true if the data manager is finished loading data.
        /// </summary>
        public bool Finished
        {
            get
            {
                return _finished;
            }
        }
    }
}
