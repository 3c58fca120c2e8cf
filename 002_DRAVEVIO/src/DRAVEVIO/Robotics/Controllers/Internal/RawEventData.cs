/*
 * Raw event payload that carries only a timestamp.
 */
using System;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    internal struct RawEventData
    {
        public DateTime Timestamp;
    }
}
