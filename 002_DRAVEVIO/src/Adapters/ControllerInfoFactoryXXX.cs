/*
 * Collects ControllerInfo objects built from network-scan controller records. Each record passed
 * to AddControllerInfoFactory goes through CreateInfo and is appended to one list. ToList hands
 * back that same live list, not a copy.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers;

namespace Adapters
{
    public class ControllerInfoFactoryXXX
    {
        private List<ControllerInfo> _pList;

        public ControllerInfoFactoryXXX()
        {
            try
            {
                _pList = new List<ControllerInfo>();
            }
            catch
            {

            }
        }

        public void AddControllerInfoFactory(RobotStudio.Services.RobApi.IRobNetscanController objRobControllerInfo)
        {
            _pList.Add(CreateInfo(objRobControllerInfo));
        }

        public List<ControllerInfo> ToList()
        {
            return _pList;
        }




        /// <summary>
        /// Copies each field across: a null MacAddress becomes an empty string, and a null or empty
        /// VCSystemPath becomes a null DirectoryInfo. IPAddress.Parse and Guid.Parse throw on text
        /// they cannot parse, so a record with a malformed address or system id fails here and is
        /// never added to the list.
        /// </summary>
        public ControllerInfo CreateInfo(RobotStudio.Services.RobApi.IRobNetscanController ci)
        {

            uint networkNode = ci.NetscanId;
            System.Net.IPAddress ipAddress = System.Net.IPAddress.Parse(ci.IPAddress);
            Version version = ci.RobotWareVersion;
            string computerName = ci.HostName;
            string macAddress = ci.MacAddress;
            if (macAddress == null)
            {
                macAddress = "";
            }
            string systemName = ci.SystemName;
            Guid systemId = Guid.Parse(ci.SystemId);
            RobotStudio.Services.RobApi.RobCtrlLevel level = ci.Level;
            RobotStudio.Services.RobApi.RobCtrlAvailability availability = ci.Availability;
            System.IO.DirectoryInfo vcSystemPath;
            if (string.IsNullOrEmpty(ci.VCSystemPath))
            {
                vcSystemPath = null;
            }
            else
            {
                vcSystemPath = new System.IO.DirectoryInfo(ci.VCSystemPath);
            }

            // NetscanId is cast from uint to int, so in the default unchecked context 4294967295
            // becomes -1. The last argument is true for every controller type other than
            // RealController.
            ControllerInfo controllerInfo = new ControllerInfo((int)networkNode, ipAddress, version, computerName, macAddress, systemName, systemId, level, availability, vcSystemPath, ci.ControllerName, ci.CtrlId, ci.RobApi1PortNumber, ci.RobApi2PortNumber, ci.GetRobotwareDisplayVersion(), ci.Type != RobotStudio.Services.RobApi.RobCtrlType.RealController);



            return controllerInfo;
        }
    }
}
