using System;
using System.Collections.Generic;
using System.Net;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Discovery;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5
{
    /// <summary>
    /// Scanner to find robot controllers with the netscan of the controller API. The plug-in
    /// loader finds it by its base class, and the Controller Browser lists what it returns.
    /// </summary>
    public class ControllerScanner : PluginAPI.Controllers.ControllerScanner
    {
        /// <summary>
        /// The controllers netscan sees at the node; every controller it sees when node is null.
        /// A RobotWare 5 system is an "IRC5" controller, a later one an "RW6" controller.
        /// </summary>
        public override List<ControllerData> Scan(IPAddress node)
        {
            List<ControllerData> data = new List<ControllerData>();
            try
            {
                // A node outside the local network is only seen once netscan is told of it.
                if (node != null)
                {
                    NetworkScanner.AddRemoteController(node);
                }
                PcSdkHelper.NetScanner.Scan();
                foreach (ControllerInfo info in PcSdkHelper.NetScanner.Controllers.ToArray())
                {
                    if (node == null || info.IPAddress.Equals(node))
                    {
                        string address = info.IPAddress.ToString();
                        data.Add(new ControllerData(address, info.ControllerName, info.Version.Major < 6 ? "IRC5" : "RW6",
                            info.SystemName, info.SystemId.ToString(), info.Version, address));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
            return data;
        }
    }
}
