using System;
using System.Collections.Generic;
using System.Net;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers
{
    /// <summary>
    /// Base of the scanners that look for robot controllers on a network node.
    /// </summary>
    public abstract class ControllerScanner
    {
        protected ControllerScanner()
        {
        }

        public abstract List<ControllerData> Scan(IPAddress node);
    }

    /// <summary>
    /// A robot controller found by a <see cref="ControllerScanner"/>.
    /// </summary>
    public class ControllerData
    {
        public ControllerData(string hostMachine, string controllerName, string controllerType, string systemName, string systemId, Version version, string remotePath)
        {
            HostMachine = hostMachine;
            ControllerName = controllerName;
            ControllerType = controllerType;
            SystemName = systemName;
            SystemId = systemId;
            Version = version;
            RemotePath = remotePath;
        }

        public string HostMachine { get; private set; }

        public string ControllerName { get; private set; }

        public string ControllerType { get; private set; }

        public string SystemName { get; private set; }

        public string SystemId { get; private set; }

        public Version Version { get; private set; }

        public string RemotePath { get; private set; }
    }
}
