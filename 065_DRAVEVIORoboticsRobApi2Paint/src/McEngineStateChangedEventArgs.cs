/*
 * Carries the McEngineStateId read when the changed event is raised; the constructor argument
 * always replaces the Uninitialized initializer.
 */
using System;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    public class McEngineStateChangedEventArgs : EventArgs
    {
        private McEngineStateId _mcEngineStateId = McEngineStateId.Uninitialized;

        public McEngineStateChangedEventArgs(McEngineStateId mcEngineStateId)
        {
            _mcEngineStateId = mcEngineStateId;
        }

        public McEngineStateId State
        {
            get
            {
                return _mcEngineStateId;
            }
        }
    }
}
