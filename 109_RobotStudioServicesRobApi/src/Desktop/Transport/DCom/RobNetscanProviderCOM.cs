/*
 * Wraps the COM network scanner so callers can list controllers, map a system ID or URL to a
 * numeric netscan ID, register a remote controller by IP address, and read a controller's
 * properties and availability. Every call goes through the one RobNetscanCOM built in the
 * constructor, which exposes the scanner, its config interface and its identity interface. Netscan
 * IDs tie the methods together: the listing and lookup methods produce them, and
 * GetControllerInfoFromNetscanId and GetControllerAvailability consume them. Several failures are
 * reported through RobHostServices and come back as a 0 ID or a null info instead of an exception.
 */
using RobotStudio.Services.RobApi.Interop;
using RobotStudio.Services.RobApi.Internal;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using System.Runtime.InteropServices;

namespace RobotStudio.Services.RobApi.Desktop.Transport.DCom
{
    internal class RobNetscanProviderCOM : IRobNetscanProvider
    {
        private RobNetscanCOM _netScan;

        public RobNetscanProviderCOM(IRobNetScan netScan)
        {
            _netScan = new RobNetscanCOM(netScan);
        }

        internal IRobNetScan RobNetScan => _netScan.RobNetScan;

        /// <summary>
        /// Reports the case when the HRESULT is negative or the ID is 0, but forces the result to 0
        /// only for a negative HRESULT; a success code with ID 0 still yields 0.
        /// </summary>
        public uint GetNetscanIdFromSystemId(string systemId)
        {
            uint netscanId = 0;
            int hr = _netScan.RobNetScan.GetCtrlFromSystemID(systemId, out netscanId);

            if (hr < 0 || netscanId == 0)
                RobHostServices.OnInternalError($"IRobNetscan.GetCtrlFromSystemID(): hr={hr:X}, netscanId={netscanId}");

            return hr >= 0 ? netscanId : 0;
        }

        /// <summary>
        /// The HRESULT of GetCtrlFromURL is not read, so a 0 ID is the only failure signal; it is
        /// reported and then returned as is.
        /// </summary>
        public uint GetNetscanIdFromUrl(string url)
        {
            uint netscanId = 0;
            _netScan.RobNetScan.GetCtrlFromURL(url, out netscanId);
            if (netscanId == 0)
                RobHostServices.OnInternalError($"IRobNetscan.GetCtrlFromURL(): netscanId=0");
            return netscanId;
        }

        public uint[] GetAllNetscanIds()
        {
            uint[] ids = GetAllNetscanIdsInternal();
            
            // Workaround for case when scanner did not yet have time to scan
            if (ids.Length == 0)
            {
                Thread.Sleep(500);
                ids = GetAllNetscanIdsInternal();
            }
            
            return ids;
        }
        
        private uint[] GetAllNetscanIdsInternal()
        {
            // retrParams is passed by ref, and the noOfElts the scanner leaves in it after the
            // call sets both the array size and the number of RemNext calls.
            RobRetrievalParams retrParams = new RobRetrievalParams { noOfElts = -2 };
            IRobEnumCtrlIdentity enumCtrlIdentity = null;
            _netScan.RobNetScan.GetCtrlList(ref retrParams, out enumCtrlIdentity);
            var ids = new uint[retrParams.noOfElts];
            for (var i = 0; i < retrParams.noOfElts; i++)
            {
                uint nFetched = 0;
                AvailableCtrlsListItem e = new AvailableCtrlsListItem();
                // Each call asks the enumerator for one element and copies its netscan ID into the
                // next array slot.
                enumCtrlIdentity.RemNext(1, out e, out nFetched);
                ids[i] = e.netScanID;
            }
            return ids;
        }

        public uint AddRemoteController(string ipAddress)
        {
            IPAddress address;
            // A string that does not parse as an IPv4 or IPv6 address returns 0 without calling
            // the scanner.
            if (!IPAddress.TryParse(ipAddress, out address))
            {
                return 0;
            }

            uint id = 0;

            try
            {
                _netScan.RobNetScanConfig.AddRemoteController(ipAddress, out id);
            }
            catch (Exception e)
            {
                // Any exception is reported, and the method then returns id, which was initialised
                // to 0.
                RobHostServices.OnInternalException(e, false);
            }

            return id;
        }

        public IRobNetscanController GetControllerInfoFromNetscanId(uint id)
        {
            var ci = _netScan.RobCtrlIdentity;
            string ctrlId, systemId, systemName, address, controllerName, hostName, macAddress, versionName;
            RobCtrlType type;
            uint apiVer;
            uint majorVer, minorVer, patchVer;
            RobCtrlLevel level;
            RobCtrlAvailability availability;
            uint rob2PortNumber = 0;
            uint rob1PortNumber = 0;
            // Fetch controller properties
            try
            {
                ci.GetCtrlID(id, out ctrlId);
                ci.GetSystemID(id, out systemId);
                ci.GetSystemName(id, out systemName);
                ci.GetCtrlType3(id, out type);
                ci.GetCtrlAddress(id, out address);
                ci.GetCtrlName(id, out controllerName);
                ci.GetCtrlLevel(id, out level);
                ci.GetHostName(id, out hostName);
                ci.GetMacAddress(id, out macAddress);
                ci.GetRobAPICompatibilityRevision(id, out apiVer);
                ci.GetControllerVersion2(id, out majorVer, out minorVer, out patchVer);
                ci.GetCtrlStatus(id, out availability);
                ci.GetCtrlVersionName(id, out versionName);

                ci.GetCommPortNumber(id, out rob1PortNumber); // RAPID services

                // The RobAPI 2 port is queried only for non-RC controllers whose identity object
                // also implements IRobCtrlIdentity5; otherwise rob2PortNumber stays 0.
                if (type != RobCtrlType.RC)
                {
                    if (ci is IRobCtrlIdentity5 ci5)
                        ci5.GetRobAPI2CommPortNumber(id, out rob2PortNumber); // RobAPI services
                }
            }
            catch (COMException e)
            {
                // Only COMException is caught. Returning null makes GetAllControllerInfos drop
                // this controller instead of failing the whole list.
                Trace.WriteLine(e.Message, "NetworkScanner");
                return null;
            }

            // Create controller info
            RobNetscanController info = new RobNetscanController();
            info.NetscanId = id;
            info.CtrlId = ctrlId;
            info.SystemId = systemId;
            info.SystemName = systemName ?? "";
            info.Type = type;
            // RC controllers are classed as NetworkRC and all others as Local; the Docker case
            // below then overrides both Type and LocationType.
            info.LocationType = info.Type == RobCtrlType.RC ? RobCtrlLocation.NetworkRC : RobCtrlLocation.Local;
            if (type == RobCtrlType.rctDockerVirtual)
            { // the network scanner identify Docker virtual controllers as unknown, we will change this here.
                info.Type = RobCtrlType.rctNonSpecific;
                info.LocationType = RobCtrlLocation.rclLocal; // Awkward I know, but simpler on the UI side
            }
            info.ControllerName = controllerName ?? "";
            info.HostName = hostName ?? "";
            info.MacAddress = macAddress ?? "";
            info.CompatibilityRevision = apiVer;
            info.Level = level;
            info.Availability = availability;

            // If it is a virtual controller read path not address
            if ( info.LocationType == RobCtrlLocation.Local )
            {
                info.VCSystemPath = address;
                address = "127.0.0.1";
            }

            // A null address from a controller that is not Local falls back to 0.0.0.0.
            info.IPAddress = address ?? "0.0.0.0";

            // The patch number fills the Revision slot and Build is fixed at 0, so major 6, minor
            // 15, patch 3 gives 6.15.0.3.
            info.RobotWareVersion = new Version((int)majorVer, (int)minorVer, 0, (int)patchVer);
            info.VersionName = versionName ?? "";
            info.RobApi2PortNumber = (int)rob2PortNumber;
            info.RobApi1PortNumber = (int)rob1PortNumber;

            return info;
        }

        public IRobNetscanController[] GetAllControllerInfos()
        {
            // Get info for each controller
            return GetAllNetscanIds()
                .Select(id => GetControllerInfoFromNetscanId(id))
                .Where(info => info != null)
                .ToArray();
        }

        /// <summary>
        /// Unlike the other lookups, this one neither catches nor reports errors; the availability
        /// comes straight from the identity object.
        /// </summary>
        public RobCtrlAvailability GetControllerAvailability(uint netscanId)
        {
            RobCtrlAvailability availability;
            _netScan.RobCtrlIdentity.GetCtrlStatus(netscanId, out availability);
            return availability;
        }
    }
}
