/*
 * Captures a one-time snapshot of controller facts: which of a fixed list of options are present,
 * whether an enabling device is required, the system info XML and, on some controllers, the
 * network interfaces. Each query in Create runs in its own try block, so one failure is reported
 * through RobHostServices and leaves just that property at its default.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Retained
{
    public class RobRetainedControllerInfo
    {
        // Options that we get tested.
        static readonly string[] _knownOptions = {"SOSAF", "PSC", "SAFEMOVEPRO", "SAFEMOVEBASIC", "PROFISAFEFD", 
            "KLMODESWITCH", "KLMODESWITCH2", "ENMS" };
        private List<string> _presentOptions = new List<string>();

        public bool HasOption(string option)
        {
            // Only the listed options are queried in Create, so any other name has no answer and
            // is rejected.
            if (!_knownOptions.Contains(option))
                throw new ArgumentException("Unknown option!");
            return _presentOptions.Contains(option);
        }


        /// <summary>
        /// Stays true when the query in Create fails.
        /// </summary>
        public bool EnablingDeviceRequired { get; private set; } = true;

        public string SystemInfoXml { get; private set; }

        public ReadOnlyCollection<RobNetworkInterface> NetworkInterfaces { get; private set; }

        internal static async Task<RobRetainedControllerInfo> Create(RobControllerConnection conn)
        {
            var info = new RobRetainedControllerInfo();
            try
            {
                // Options are checked one after another; an exception stops the loop, leaving
                // later options treated as absent.
                foreach (var option in _knownOptions)
                {
                    if (await conn.Controller.IsOptionPresent(option).ConfigureAwait(false))
                        info._presentOptions.Add(option);
                }
            }
            catch (Exception ex)
            {
                RobHostServices.OnInternalException(ex);
            }
            try
            {
                info.EnablingDeviceRequired = await conn.Rapid.IsEnablingDeviceRequired().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                RobHostServices.OnInternalException(ex);
            }
            try
            {
                info.SystemInfoXml = await conn.Controller.GetControllerInfoXml(RobControllerInfoType.SystemInfo).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                RobHostServices.OnInternalException(ex);
            }
            try
            {
                // On controllers older than 7.0.0 or not of type RC, NetworkInterfaces stays null,
                // so readers must check for null.
                if (conn.CheckVersion(7, 0, 0) && conn.ControllerInfo.Type == RobCtrlType.RC)
                {
                    var interfaces = await conn.Controller.GetNetworkInterfaces().ConfigureAwait(false);
                    info.NetworkInterfaces = new ReadOnlyCollection<RobNetworkInterface>(interfaces);
                }
            }
            catch (Exception ex)
            {
                RobHostServices.OnInternalException(ex);
            }
            return info;
        }
    }
}
