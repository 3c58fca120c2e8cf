/*
 * Implements the safety-controller interface for one controller connection by splitting the work
 * between two transports. Default status, load status, the change count and writing a config file
 * are forwarded to the connection's RobApi1 safety controller. Config status, loading a file
 * already on the controller, factory reset and unlocking go over the REST client with the RWS 2
 * version string. The connection given to the constructor is the only state, and every call uses
 * it.
 */
using System;
using RobotStudio.Services.RobApi.Transport.RWS;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RWS
{
    internal class RobSafetyControllerRWS : IRobSafetyController
    {
        /// <summary>
        /// Every member reaches the controller through this connection, either through its RobApi1
        /// connection or through its REST client.
        /// </summary>
        private RobControllerConnectionRWS _conn;
        public RobSafetyControllerRWS(RobControllerConnectionRWS conn)
        {
            _conn = conn;
        }

        public RobControllerConnection Connection
        {
            get { return _conn; }
        }

        public Task<RobScorchConfigDefault> GetConfigDefaultStatus()
        {
            return _conn.RobApi1Connection.SafetyController.GetConfigDefaultStatus();
        }

        public Task<RobScorchConfigLoadStatus> GetConfigLoadStatus()
        {
            return _conn.RobApi1Connection.SafetyController.GetConfigLoadStatus();
        }

        // This returns a different status than the RobApi1!
        public async Task<RobScorchConfigStatus> GetConfigStatus()
        {
            // Single throws if the response has no item of this type or has more than one, so the
            // call fails instead of picking an item.
            var resp = (await _conn.RwsClient.GetAsync("/ctrl/safety/config", RwsClient.Rws2VersionString).ConfigureAwait(false)).Items.Single(
                i => i.Type == "safety-ctrl-configuration-status");
            return ParseConfigStatus(resp);
        }

        public Task<int> GetConfigChangeCount()
        {
            return _conn.RobApi1Connection.SafetyController.GetConfigChangeCount();
        }

        private RobScorchConfigStatus ParseConfigStatus(IRwsResponseItem item)
        {
            // The match is exact and case-sensitive. For example, SCORCH_CONFIG_VALIDATED maps to
            // ScorchConfigValidate, while a lowercase or unlisted value falls to the default case.
            switch (item["config-status"])
            {
                case "SCORCH_CONFIG_LOADED":
                    return RobScorchConfigStatus.ScorchConfigLoaded;
                case "SCORCH_CONFIG_VALIDATED":
                    return RobScorchConfigStatus.ScorchConfigValidate;
                case "SCORCH_CONFIG_LOCKED":
                    return RobScorchConfigStatus.ScorchConfigLocked;
                case "SCORCH_CONFIG_MISMATCH":
                    return RobScorchConfigStatus.ScorchConfigMismatch;
                case "SCORCH_CONFIG_ERROR":
                    return RobScorchConfigStatus.ScorchConfigError;
                default:
                    // Not really, but there's no path to enumerate it
                    return RobScorchConfigStatus.ScorchConfigError;
            }
        }

        public Task LoadSafetyConfigurationFileFromController(string path)
        {
            // The path is URL-encoded into a filepath= form body, so /home/a b.xml is sent as
            // filepath=%2Fhome%2Fa+b.xml.
            return _conn.RwsClient.PostAsync(
                "/ctrl/safety/config",
                "filepath=" + WebUtility.UrlEncode(path),
                RwsClient.Rws2VersionString);
        }

        public Task<uint> WriteSafetyConfigurationFileToController(string configFile,
            ConfigFileOperation operation, ConfigDomain domain)
        {
            return _conn.RobApi1Connection.SafetyController.WriteSafetyConfigurationFileToController(configFile, operation, domain);
        }
        
        
        public Task ResetSafetyControllerToFactoryDefault()
        {
            // The body is empty because the endpoint alone selects the action, and the returned
            // task completes when the request does.
            return _conn.RwsClient.PostAsync(
                "/ctrl/safety/reset",
                null,
                RwsClient.Rws2VersionString);
        }

        public Task SetSafetyConfigurationUnLocked()
        {
            return _conn.RwsClient.PostAsync(
                "/ctrl/safety/unlock",
                null,
                RwsClient.Rws2VersionString);
        }
    }
}
