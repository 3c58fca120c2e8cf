/*
 * Holds one data-server connection and up to five Device objects, each built on first read from an
 * IpsMonitor constant and the server held at that moment. All devices share that server.
 * RemoveAllSignals goes through whichever devices exist, empties the tags of their signal and
 * parameter groups, and then removes both groups from the server.
 */
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsMonitor
{
    internal class Server
    {
        #region Member variables...

        /// <summary>
        /// Passed to every Device the getters create. Replacing it through the IDataServer property
        /// affects only devices created afterwards, since existing ones keep the value they were
        /// built with.
        /// </summary>
        private IDataServer m_server;
        private Device m_A1;
        private Device m_A1Atom;
        private Device m_A1Fluid;
        private Device m_A1Shape;
        private Device m_A1HV;

        #endregion
        #region Constructor...

        internal Server(IDataServer server)
        {
            m_server = server;
        }
        #endregion
        #region Properties...

        public IDataServer IDataServer
        {
            get { return m_server; }
            set { m_server = value; }
        }
        internal Device A1
        {
            get
            {
                // Lazy creation: the Device gets whatever m_server holds at its first read, and
                // assigning null through the setter makes the next read build a new one.
                if (m_A1 == null)
                {
                    m_A1 = new Device(IpsMonitor.APPLICATOR, m_server);
                }
                return m_A1;
            }
            set { m_A1 = value; }
        }
        internal Device A1Atom
        {
            get
            {
                if (m_A1Atom == null)
                {
                    m_A1Atom = new Device(IpsMonitor.ATOM, m_server);
                }
                return m_A1Atom;
            }
            set { m_A1Atom = value; }
        }
        internal Device A1Fluid
        {
            get
            {
                if (m_A1Fluid == null)
                {
                    m_A1Fluid = new Device(IpsMonitor.FLUID, m_server);
                }
                return m_A1Fluid;
            }
            set { m_A1Fluid = value; }
        }
        internal Device A1Shape
        {
            get
            {
                if (m_A1Shape == null)
                {
                    m_A1Shape = new Device(IpsMonitor.SHAPE, m_server);
                }
                return m_A1Shape;
            }
            set { m_A1Shape = value; }
        }
        internal Device A1HV
        {
            get
            {
                if (m_A1HV == null)
                {
                    m_A1HV = new Device(IpsMonitor.HV, m_server);
                }
                return m_A1HV;
            }
            set { m_A1HV = value; }
        }

        #endregion
        #region Feature Methods...
        /// <summary>
        /// Checks the fields rather than the properties, so a device that was never read or
        /// assigned is skipped instead of being created just to be cleared.
        /// </summary>
        public void RemoveAllSignals()
        {
            if (m_A1 != null)
            {
                // For each device, the tags of both groups are emptied first, and then the
                // parameter group and the signal group are removed from the server, in that order.
                m_A1.SignalGroup.RemoveAllTags();
                m_A1.ParamGroup.RemoveAllTags();
                m_server.RemoveServerGroup(m_A1.ParamGroup);
                m_server.RemoveServerGroup(m_A1.SignalGroup);
            }
            if (m_A1Atom != null)
            {
                m_A1Atom.SignalGroup.RemoveAllTags();
                m_A1Atom.ParamGroup.RemoveAllTags();
                m_server.RemoveServerGroup(m_A1Atom.ParamGroup);
                m_server.RemoveServerGroup(m_A1Atom.SignalGroup);
            }
            if (m_A1Fluid != null)
            {
                m_A1Fluid.SignalGroup.RemoveAllTags();
                m_A1Fluid.ParamGroup.RemoveAllTags();
                m_server.RemoveServerGroup(m_A1Fluid.ParamGroup);
                m_server.RemoveServerGroup(m_A1Fluid.SignalGroup);
            }
            if (m_A1HV != null)
            {
                m_A1HV.SignalGroup.RemoveAllTags();
                m_A1HV.ParamGroup.RemoveAllTags();
                m_server.RemoveServerGroup(m_A1HV.ParamGroup);
                m_server.RemoveServerGroup(m_A1HV.SignalGroup);
            }
            // The fields stay set after removal, so later reads of the properties return these
            // same Device objects rather than new ones.
            if (m_A1Shape != null)
            {
                m_A1Shape.SignalGroup.RemoveAllTags();
                m_A1Shape.ParamGroup.RemoveAllTags();
                m_server.RemoveServerGroup(m_A1Shape.ParamGroup);
                m_server.RemoveServerGroup(m_A1Shape.SignalGroup);
            }
        }
        #endregion
    }
}
