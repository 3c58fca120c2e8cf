/*
 * Carries a controller, an IPS or a file server together with a connected flag for connect and
 * disconnect notifications. GetMachine and GetName look at the elements in a fixed order
 * (controller, then IPS, then file server) and use the first one that is set. GetFullName joins
 * the two results into one label.
 */
using System;
using DRAVEVIO.Robotics.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

namespace DRAVEVIO.Robotics.Paint.RobView.Replica.TempStorage
{
    /// <summary>
    /// Class used in args that are sent when a element has connected/disconnected.
    /// </summary>
    class ElementConnectedEventArgs: EventArgs
    {
        /// <summary>
        /// Set by the single-element constructors. The three-element constructor leaves it false.
        /// </summary>
        private bool elementConnected;

        private IController m_controller;
        private IIPS m_ips;
        private IFileServer m_fileServer;
        

        public ElementConnectedEventArgs(IController controller, bool connected)
        {
            this.elementConnected = connected;
            m_controller = controller;
        }

        public ElementConnectedEventArgs(IFileServer fileServer, bool connected)
        {
            this.elementConnected = connected;
            m_fileServer = fileServer;
        }

        public ElementConnectedEventArgs(IIPS ips, bool connected)
        {
            this.elementConnected = connected;
            m_ips = ips;
        }

        /// <summary>
        /// Sets all three elements and no connected flag. Because the controller comes first in the
        /// lookup order, the name and machine lookups then report the controller whenever it is
        /// non-null.
        /// </summary>
        public ElementConnectedEventArgs(IController controller, IIPS ips, IFileServer fileServer)
        {
            m_fileServer = fileServer;
            m_controller = controller;
            m_ips = ips;
        }

        public bool ElementConnected
        {
            get { return elementConnected; }
        }

        public IController Controller
        {
            get { return m_controller; }
        }

        public IIPS Ips
        {
            get { return m_ips; }
        }

        public IFileServer FileServer
        {
            get { return m_fileServer; }
        }

        /// <summary>
        /// Returns null when no element was given.
        /// </summary>
        public IMachine GetMachine()
        {
            if (m_controller != null)
            {
                return m_controller.ParentMachine;
            }
            else if (m_ips != null)
            {
                return m_ips.ParentMachine;
            }
            else if (m_fileServer != null)
            {
                return m_fileServer.ParentMachine;
            }
            return null;
        }

        public string GetName()
        {
            if (m_controller != null)
            {
                return m_controller.Name;
            }
            else if (m_ips != null)
            {
                return m_ips.Name;
            }
            else if (m_fileServer != null)
            {
                return m_fileServer.Name;
            }
            return null;
        }

        internal string GetFullName()
        {
            // Produces name@machine, for example C1@M1. At least one element must be set, because
            // GetMachine().Name is read directly.
            return GetName() + "@" + GetMachine().Name;
        }
    }
}
