using System;

namespace DRAVEVIO.Robotics.RobApi2.IoSystem
{
    /// <summary>
    /// Class that represents data sent when an IO Signal changes it's value.
    /// </summary>
    public class IoSignalChangedEventArgs : EventArgs
    {
        private string _value;
    
        /// <summary>
        /// Constructor
        /// </summary>
        public IoSignalChangedEventArgs(string value)
        {
            // Holds the value at the moment the event was raised; later changes to the signal do
            // not alter it.
            _value = value;
        }
        /// <summary>
        /// New value of the IO signal
        /// </summary>
        public string Value
        {
            get
            {
                return _value;
            }
        }
    }
}
