 /*
  * Keeps one device's data server, two server groups named from the device name plus ".Signal" and
  * ".Param", and a graph signal setup, creating both groups inactive.
  */
 using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.Controls;
using DRAVEVIO.Robotics.Paint.Controls.Trend;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsMonitor
{
    class Device
    {
        IDataServer m_server;
        string m_deviceName;
        public IDataServerGroup SignalGroup;
        public IDataServerGroup ParamGroup;
        GraphSignalSetup m_signalSetup;

        /// <summary>
        /// Both groups are added to the server here, so the server must not be null.
        /// </summary>
        public Device(string deviceName,IDataServer server)
        {
            m_server = server;

            DeviceName = deviceName;

            m_signalSetup = new GraphSignalSetup();
            SignalGroup = server.AddServerGroup(deviceName + ".Signal");
            ParamGroup = server.AddServerGroup(deviceName + ".Param");
            // Callers must set Active on each group to start it.
            SignalGroup.Active = false;
            ParamGroup.Active = false;
        }

        public IDataServer Server
        {
            get { return m_server; }
        }

        public String DeviceName
        {
            get { return m_deviceName; }
            // Renaming does not rename the groups already created.
            set { m_deviceName = value; }
        }


        public GraphSignalSetup SignalSetup
        {
            get { return m_signalSetup; }
            set { m_signalSetup = value; }
        }
    }
}
