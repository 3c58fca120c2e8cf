using System;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    /// <summary>
    /// Event arguments that is recived when state has changed.
    /// </summary>
    public class McEngineStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Uninitialized is only the field's starting value, since the constructor always
        /// overwrites it.
        /// </summary>
        private McEngineStateId _mcEngineStateId = McEngineStateId.Uninitialized;

        /// <summary>
        /// Creates a new MC Engine resource changed event argument.
        /// </summary>
        /// <param name="mcEngineStateId">Create a changed event arguments object.</param>
        public McEngineStateChangedEventArgs(McEngineStateId mcEngineStateId)
        {
            // Holds the state at the moment the event was raised; it does not follow later
            // changes.
            this._mcEngineStateId = mcEngineStateId;
        }


        /// <summary>
        /// Gets the engine state id.
        /// </summary>
        public McEngineStateId State
        {
            get { return _mcEngineStateId; }
        }
    }
}
