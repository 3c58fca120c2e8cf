using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    /// <summary>
    /// Event data carrying the received cavities.
    /// </summary>
    public class CavityChangedEventArgs : EventArgs
    {
        private IEnumerable<CavityItem> _cavities;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cavities">Received cavities</param>
        public CavityChangedEventArgs(IEnumerable<CavityItem> cavities)
        {
            // Stores the given sequence as is; if it is a live list, later changes show through
            // Cavities.
            _cavities = cavities;
        }

        /// <summary>
        /// Get the received cavities
        /// </summary>
        public IEnumerable<CavityItem> Cavities
        {
            get
            {
                return _cavities;
            }
        }
    }
}
