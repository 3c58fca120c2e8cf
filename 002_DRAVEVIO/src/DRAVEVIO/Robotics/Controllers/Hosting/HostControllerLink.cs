using System;
using Guid = System.Guid;

namespace DRAVEVIO.Robotics.Controllers.Hosting
{
    /// <summary>
    /// Link between a device and a connection point.
    /// </summary>
    internal class HostControllerLink
    {
        /// <summary>
        /// Initializes a new instance of the HostControllerLink class.
        /// </summary>
        public HostControllerLink(Guid systemId, Controller controller)
        {
            // HostControllerLink forms a singly linked list through Next; a null Next ends the
            // list.
            _systemId = systemId;
            _controller = controller;
        }
        /// <summary>
        /// Gets the connection point.
        /// </summary>
        public Controller Controller
        {
            get { return _controller; }
        }

        /// <summary>
        /// Gets or sets the next device-to-connection-point link.
        /// </summary>
        public HostControllerLink Next
        {
            get { return _next; }
            set { _next = value; }
        }

        /// <summary>
        /// Gets the system identifier of the connection point.
        /// </summary>
        public Guid SystemId
        {
            get { return _systemId; }
        }

        private HostControllerLink _next;
        private Guid _systemId;
        private Controller _controller;

    }
}
