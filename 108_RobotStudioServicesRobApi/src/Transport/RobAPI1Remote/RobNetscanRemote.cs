/*
 * Reads controller ids and controller infos as JSON from paths under RobAPI1/Netscan on the
 * supplied HttpClient. Each HTTP call is wrapped so that any exception gives an empty array, null
 * or 0 instead. Fetched infos pass through FixupControllerInfo before they are returned.
 */
using RobotStudio.Services.RobApi.Internal;
using System;
using System.Net.Http;

namespace RobotStudio.Services.RobApi.Transport.RobAPI1Remote
{
    class RobNetscanRemote : IRobNetscanProvider
    {
        HttpClient _httpClient;

        public RobNetscanRemote(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }
        public uint AddRemoteController(string ipAddress)
        {
            //not supported yet
            return 0;
        }

        public IRobNetscanController[] GetAllControllerInfos()
        {

            try
            {
                var infos = _httpClient.GetAsJson<RemoteControllerInfo[]>("RobAPI1/Netscan/Infos");
                foreach (var info in infos)
                {
                    FixupControllerInfo(info);
                }
                // The RemoteControllerInfo[] is returned as IRobNetscanController[] through array
                // covariance, so no copy is made.
                return infos;

            }
            catch
            {
                return Array.Empty<IRobNetscanController>();
            }

        }

        public uint[] GetAllNetscanIds()
        {
            try
            {
                return _httpClient.GetAsJson<uint[]>("RobAPI1/Netscan/Ids");
            }
            catch
            {
                return Array.Empty<uint>();
            }    
        }

        public RobCtrlAvailability GetControllerAvailability(uint netscanId)
        {
            // A failed lookup returns null from the call below; that controller is reported as
            // unavailable.
            return GetControllerInfoFromNetscanId(netscanId)?.Availability ?? RobCtrlAvailability.CtrlUnavailable;
        }

        public IRobNetscanController GetControllerInfoFromNetscanId(uint netscanId)
        {
            try
            {
                var info = _httpClient.GetAsJson<RemoteControllerInfo>("RobAPI1/Netscan/Info/"+ netscanId.ToString());
                // If the response deserializes to null, this call throws and the catch below
                // returns null.
                FixupControllerInfo(info);
                return info;
            }
            catch
            {
                return null;
            }

        }

        public uint GetNetscanIdFromSystemId(string systemId)
        {
            try
            {
                // The failure value 0 matches what AddRemoteController returns.
                return _httpClient.GetAsJson<uint>("RobAPI1/Netscan/NetscanIdFromSystemId/" + systemId);
            }
            catch
            {
                return 0;
            }

        }

        public uint GetNetscanIdFromUrl(string url)
        {
            // Drops the first character, so "/sys1" becomes "sys1"; an empty or null url throws
            // here, outside any catch.
            var systemId = url.Substring(1);
            return GetNetscanIdFromSystemId(systemId);

        }

        private void FixupControllerInfo(RemoteControllerInfo info)
        {
            // Virtual controllers get an empty system path and are marked as remote virtual
            // controllers.
            if (info.Type == RobCtrlType.VC)
            {
                info.VCSystemPath = "";
                info.LocationType = RobCtrlLocation.RemoteVRC;
            }
            // With no base address the null-conditional yields null, and the host name becomes the
            // system id alone.
            info.HostName = _httpClient.BaseAddress?.ToString() + info.SystemId;
            info.IPAddress = "0.0.0.0";
        }
    }
}
