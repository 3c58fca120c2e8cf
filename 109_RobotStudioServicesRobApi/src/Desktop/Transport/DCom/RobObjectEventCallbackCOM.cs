/*
 * Provides two event sinks for _IRobObjectEvents that forward each OnChange to a delegate given at
 * construction. The first converts the raw event into RobEventData and trims NUL characters from
 * string payloads. The second passes the raw RobEventDataInternal through unchanged.
 */
using System;
using RobotStudio.Services.RobApi.Interop;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.Desktop.Transport.DCom
{
    internal class RobObjectEventCallbackCOM : _IRobObjectEvents
    {
        private Action<RobEventData> _callback;

        /// <summary>
        /// For internal COM wrapper use only
        /// </summary>
        internal RobObjectEventCallbackCOM(Action<RobEventData> callback)
        {
            _callback = callback;
        }

        public void OnChange(ref RobEventDataInternal data)
        {
            // drop RAPID \0 terminations
            string value = data.Data as string;
            if (value != null)
            {
                value = value.Trim('\0');
            }
            var robEventData = new RobEventData
            {
                Data = value,
                Status = data.status
            };
            _callback.Invoke(robEventData);
        }
    }


    internal class RobObjectEventCallbackInternalCOM : _IRobObjectEvents
    {
        private Action<RobEventDataInternal> _callback;

        /// <summary>
        /// For internal COM wrapper use only
        /// </summary>
        internal RobObjectEventCallbackInternalCOM(Action<RobEventDataInternal> callback)
        {
            _callback = callback;
        }

        public void OnChange(ref RobEventDataInternal data)
        {
            _callback.Invoke(data);
        }
    }
}
