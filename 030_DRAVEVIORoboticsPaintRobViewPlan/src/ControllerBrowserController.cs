using System;
using System.Collections.Generic;
using System.Net;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess;
using DRAVEVIO.Robotics.Paint.RobView.PlantStructureAccess.Types;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;

namespace DRAVEVIO.Robotics.Paint.RobView.PlantStructure.GUI
{
    /// <summary>
    /// What the browser controls do: scan with every registered scanner type and add the chosen
    /// controller or IPS to a machine.
    /// </summary>
    public static class ControllerBrowserController
    {
        /// <summary>
        /// The controllers every registered controller scanner finds on this computer.
        /// </summary>
        public static List<ControllerData> ScanAllControllerScannerType()
        {
            List<ControllerData> found = new List<ControllerData>();
            foreach (RobotControllerScannerType type in PlantStructureFactory.RobotControllerScannerTypes.ToArray())
            {
                try
                {
                    List<ControllerData> data = type.CreateInstance().Scan(PluginAPI.Helpers.Net.LocalHost);
                    if (data != null)
                        found.AddRange(data);
                }
                catch (Exception ex)
                {
                    PluginAPI.Logger.Internal.LogException(ex);
                }
            }
            return found;
        }

        /// <summary>
        /// The IPS every registered IPS scanner finds on the node.
        /// </summary>
        public static List<IPSData> ScanIPS(IPAddress node)
        {
            List<IPSData> found = new List<IPSData>();
            foreach (IPSScannerType type in PlantStructureFactory.IPSScannerTypes.ToArray())
            {
                try
                {
                    List<IPSData> data = type.CreateInstance().Scan(node);
                    if (data != null)
                        found.AddRange(data);
                }
                catch (Exception ex)
                {
                    PluginAPI.Logger.Internal.LogException(ex);
                }
            }
            return found;
        }

        /// <summary>
        /// Gives the machine the scanned controller; false when it could not be created.
        /// </summary>
        public static bool CreateController(Machine machine, ControllerData data)
        {
            if (machine == null || data == null)
                return false;
            try
            {
                return machine.CreateController(data.ControllerName, data.HostMachine, data.SystemId, data.ControllerType, data.SystemName, data.RemotePath) != null;
            }
            catch (Exception ex)
            {
                PluginAPI.Logger.Internal.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Gives the machine the scanned IPS; false when it could not be created.
        /// </summary>
        public static bool CreateIPS(Machine machine, IPSData data)
        {
            if (machine == null || data == null)
                return false;
            try
            {
                return machine.CreateIPS(data.HostMachine) != null;
            }
            catch (Exception ex)
            {
                PluginAPI.Logger.Internal.LogException(ex);
                return false;
            }
        }
    }
}
