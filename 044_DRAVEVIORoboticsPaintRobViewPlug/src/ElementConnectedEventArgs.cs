/*
 * Carries whichever plant element just came online (a controller, an IPS or a file server) from
 * the handler that raises ElementConnected to its subscribers. The constructor stores all three
 * references. The name and machine lookups read them in a fixed order, controller first, then IPS,
 * then file server, so the first non-null one decides the answer.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool {
    internal class ElementConnectedEventArgs : EventArgs {

        private IController m_controller;
        private IIPS m_ips;
        private IFileServer m_fileServer;

        public ElementConnectedEventArgs( IController controller, IIPS ips, IFileServer fileServer ) {
            m_fileServer = fileServer;
            m_controller = controller;
            m_ips = ips;
        }

        public IController Controller {
            get { return m_controller; }
        }

        public IIPS Ips {
            get { return m_ips; }
        }

        public IFileServer FileServer {
            get { return m_fileServer; }
        }

        /// <summary>
        /// Uses the same precedence as GetName, so both describe the same element.
        /// </summary>
        public IMachine GetMachine() {
            if ( m_controller != null ) {
                return m_controller.ParentMachine;
            } else if ( m_ips != null ) {
                return m_ips.ParentMachine;
            } else if ( m_fileServer != null ) {
                return m_fileServer.ParentMachine;
            }
            return null;
        }

        public string GetName() {
            if ( m_controller != null ) {
                return m_controller.Name;
            } else if ( m_ips != null ) {
                return m_ips.Name;
            } else if ( m_fileServer != null ) {
                return m_fileServer.Name;
            }
            return null;
        }

        /// <summary>
        /// Joins the element name and its parent machine's name with "@", so a controller named R1
        /// on machine M1 gives "R1@M1".
        /// </summary>
        internal string GetFullName() {
            return GetName() + "@" + GetMachine().Name;
        }
    }
}
