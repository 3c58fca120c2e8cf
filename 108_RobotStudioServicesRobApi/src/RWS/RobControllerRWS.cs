/*
 * Implements controller operations mostly by sending REST requests through the connection's
 * RwsClient and turning response fields into library enums, dates and records. Several operations
 * are instead forwarded unchanged to RobApi1Connection.Controller. Most getters read one field
 * from a named response item, and setters post or put form-encoded strings such as opmode=auto.
 * ParseControllerState and ParseOpMode serve both the one-shot getters and the change
 * subscriptions, so editing a mapping changes both paths. File reads and diagnostics polling go
 * through the connection's FileTransfer objects.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.RWS
{
    partial class RobControllerRWS
    {
        public Task SetIONetworkIPConfig(RobIPMethod method, string address, string submask, RobNetworkPortSpeed portSpeed)
        {
            // Delegated unchanged to RobApi1Connection.Controller. The other pass-through methods
            // below take the same route instead of building an RWS request here.
            return _conn.RobApi1Connection.Controller.SetIONetworkIPConfig(method, address, submask, portSpeed);
        }

        /// <inheritdoc />
        public Task<RobIONetworkIPConfigInfo> GetIONetworkIPConfig()
        {
            return _conn.RobApi1Connection.Controller.GetIONetworkIPConfig();
        }

        /// <inheritdoc />
        public Task Acknowledge(RobAcknowledgeType ack)
        {
            string ackStr;
            // Maps the enum to the lowercase token that is posted, e.g. ColDetAck becomes
            // opmode=coldet.
            switch (ack)
            {
                case RobAcknowledgeType.AutoAck: ackStr = "auto"; break;
                case RobAcknowledgeType.ManfAck: ackStr = "manf"; break;
                case RobAcknowledgeType.ColDetAck: ackStr = "coldet"; break;
                // Unlisted values are never posted: the ArgumentException goes to TaskUtils.Fail,
                // and its result is returned in place of a request.
                default: return TaskUtils.Fail(new ArgumentException("ack"));
            }
            return _conn.RwsClient.PostAsync("/rw/panel/opmode/acknowledge", $"opmode={ackStr}", "2.0");
        }

        /// <inheritdoc />          
        public async Task<string> GetControllerId()
        {
            // Reads the identity item. GetControllerName reads ctrl-name from the same resource.
            var ident = await _conn.RwsClient.GetSingleAsync("/ctrl/identity", "2.0").ConfigureAwait(false);
            return ident["ctrl-id"];
        }

        /// <inheritdoc />          
        public async Task<string> GetControllerInfoXml(RobControllerInfoType type)
        {
            // Stays null unless a temporary directory is created below. The finally block uses
            // this to decide whether to clean up.
            string tmpDir = null;
            string filePath;
            switch (type)
            {
                case RobControllerInfoType.ReleaseInfo:
                    filePath = "(RELEASE$)/version.xml";
                    break;

                case RobControllerInfoType.SystemInfo:
                    filePath = "(SYSTEM$)/system.xml";
                    break;

                case RobControllerInfoType.ControllerRsf:
                    // On a virtual root for a controller that is not local, the RSF is first
                    // generated into a fresh temporary directory on the controller and read from
                    // there. Otherwise the internal controller.rsf is read directly.
                    if (_conn.RootConnection.VirtualRoot && (_conn.ControllerInfo.LocationType != RobCtrlLocation.Local))
                    {
                        // Eight hex characters of a new GUID (format N has no hyphens) keep
                        // concurrent calls out of each other's directory, e.g. $TEMP/ followed by
                        // eight hex digits.
                        tmpDir = $"$TEMP/{Guid.NewGuid().ToString("N").Substring(0, 8)}";
                        await _conn.RwsClient.PostAsync($"/ctrl/system/info", $"path={tmpDir}&file-type=FileType_RSF", "2.0").ConfigureAwait(false);
                        filePath = tmpDir + "/controller.rsf";
                    }
                    else
                    {
                        filePath = "(INTERNAL$)/controller.rsf";
                    }
                    break;

                default:
                    // The method is async, so this exception surfaces when the returned task is
                    // awaited, not at call time.
                    throw new ArgumentException();
            }
            try
            {
                // Reads the whole file as UTF-8 text, and the caller gets the raw XML or RSF
                // content.
                return await _conn.RootConnection.FileTransfer.GetText(filePath, Encoding.UTF8).ConfigureAwait(false);
            }
            finally
            {
                // Cleanup runs whether the read succeeded or threw. Errors while removing the
                // directory are swallowed, so they cannot replace the read result or the original
                // exception.
                if (tmpDir != null)
                {
                    try
                    {
                        await _conn.RootConnection.FileTransfer.RemoveDirectoryRecursive(tmpDir, CancellationToken.None).ConfigureAwait(false);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <inheritdoc />    
        public async Task SaveSystemFilesToController(string destPath)
        {
            // Normalized with RwsHelper.FixPath using true, unlike
            // SaveDiagnosticsInfoToController, which passes false.
            destPath = RwsHelper.FixPath(destPath, true);
            await _conn.RwsClient.PostAsync($"ctrl/system/info", $"path={destPath}", "2.0").ConfigureAwait(false);
        }

        /// <inheritdoc />      
        public async Task<string> GetControllerName()
        {
            var ident = await _conn.RwsClient.GetSingleAsync("/ctrl/identity", "2.0").ConfigureAwait(false);
            return ident["ctrl-name"];
        }

        /// <inheritdoc />          
        public async Task<RobControllerState> GetControllerState()
        {
            var response = await _conn.RwsClient.GetSingleAsync("/rw/panel/ctrl-state", "2.0").ConfigureAwait(false);
            var state = response["ctrlstate"];
            return ParseControllerState(state);
        }

        /// <summary>
        /// Converts ctrlstate text from both GetControllerState and the state-change events.
        /// Matching is exact and case-sensitive. Any other text, including null, yields Unknown,
        /// even though default is listed first.
        /// </summary>
        private RobControllerState ParseControllerState(string state)
        {
            switch (state)
            {
                default:
                    return RobControllerState.Unknown;
                case "init":
                    return RobControllerState.Init;
                case "motoroff":
                    return RobControllerState.MotorsOff;
                case "motoron":
                    return RobControllerState.MotorsOn;
                case "guardstop":
                    return RobControllerState.GuardStop;
                case "emergencystop":
                    return RobControllerState.EmergencyStop;
                case "emergencystopreset":
                    return RobControllerState.EmergencyStopReset;
                case "sysfail":
                    return RobControllerState.SystemFailure;
            }
        }

        /// <inheritdoc />      
        public async Task<string> GetEnvironmentVariable(string var)
        {
            // The literal $ before the name is part of the path, so a var of HOME requests
            // /ctrl/$HOME.
            var item = await _conn.RwsClient.GetSingleAsync($"/ctrl/${var}", "2.0").ConfigureAwait(false);
            var val = item["value"];
            // A leading /user/ is removed only for a virtual root on an RC-type controller,
            // compared case-insensitively, e.g. /USER/data becomes data. Values from other setups
            // are returned as read.
            if (_conn.VirtualRoot && _conn.ControllerInfo.Type == RobCtrlType.RC && val.StartsWith("/user/", StringComparison.OrdinalIgnoreCase))
            {
                val = val.Substring("/user/".Length);
            }
            return val;
        }

        /// <inheritdoc />          
        public Task<RobHResult> GetFlexPendantScreenDumpStatus()
        {
            // Always throws synchronously, so callers get the exception at the call rather than
            // from a task.
            throw new NotSupportedException("Not supported in RobotWare 7.x");
        }

        /// <inheritdoc />          
        public async Task<RobLANAdaptorInfo> GetLANAdaptorInfo()
        {
            var nics = await GetNetworkInterfaces().ConfigureAwait(false);
            // Matches the logical name exactly and case-sensitively. WAN is preferred, WAN1 is the
            // fallback, and null is returned when neither exists.
            var wanNic = nics.FirstOrDefault(n => n.LogicalName == "WAN");
            if (wanNic == null)
            {
                wanNic = nics.FirstOrDefault(n => n.LogicalName == "WAN1");
            }
            return wanNic;
        }

        /// <inheritdoc />          
        public async Task<RobNetworkInterface[]> GetNetworkInterfaces()
        {
            // The basic and advanced network listings are fetched one after the other and joined
            // in memory.
            var response = await _conn.RwsClient.GetAsync("/ctrl/network", "2.0").ConfigureAwait(false);
            var responseAdv = await _conn.RwsClient.GetAsync("/ctrl/network/advanced", "2.0").ConfigureAwait(false);
            // Only ctrl-netw items become interfaces. Each is paired with the first advanced item
            // that has the same Title, or with null when none matches.
            return response.Items.Where(i => i.Type == "ctrl-netw").Select(item =>
            {
                var itemAdv = responseAdv.Items.FirstOrDefault(i => i.Title == item.Title);
                return ParseNetworkInterface(item, itemAdv);
            }).ToArray();
        }

        /// <summary>
        /// Address data always comes from the basic item. Fields read from the advanced item become
        /// null, false or Unknown when itemAdv is null, because of the ?. operator.
        /// </summary>
        private RobNetworkInterface ParseNetworkInterface(IRwsResponseItem item, IRwsResponseItem itemAdv)
        {
            var p = new RobNetworkInterface();
            p.Port = item.Title;
            p.LogicalName = item["logical-name"];
            p.Network = item["network"];
            p.IPAddress = item["addr"];
            p.SubnetMask = item["mask"];
            p.DefaultGateway = item["gateway"];
            p.Enabled = string.Equals(itemAdv?["enabled"], "true", StringComparison.OrdinalIgnoreCase);
            p.DnsPrimary = item["dns-primary"];
            p.DnsSecondary = item["dns-secondary"];
            p.PluggedIn = string.Equals(itemAdv?["media-state"], "plugged", StringComparison.OrdinalIgnoreCase);
            p.IPMethod = string.Equals(item["dhcp"], "enabled", StringComparison.OrdinalIgnoreCase) ? RobIPMethod.DHCP : string.Equals(item["addr"], "0.0.0.0", StringComparison.Ordinal) ? RobIPMethod.None : RobIPMethod.FixIP;
            p.MACAddress = itemAdv?["mac-address"];
            var speedStr = itemAdv?["speed"];
            // The raw speed text is kept, so values outside the three known speeds, which map to
            // Unknown, stay visible.
            p.PortSpeedString = speedStr;
            // Compares the full text case-insensitively: 100 mbps gives Mbps100, while 2500 Mbps
            // gives Unknown.
            p.PortSpeed = string.Equals(speedStr, "10 Mbps", StringComparison.OrdinalIgnoreCase) ? RobNetworkInterfacePortSpeed.Mbps10 : string.Equals(speedStr, "100 Mbps", StringComparison.OrdinalIgnoreCase) ? RobNetworkInterfacePortSpeed.Mbps100 : string.Equals(speedStr, "1000 Mbps", StringComparison.OrdinalIgnoreCase) ? RobNetworkInterfacePortSpeed.Mbps1000 : RobNetworkInterfacePortSpeed.Unknown;
            return p;
        }

        /// <inheritdoc />      
        public async Task<RobControllerOperatingMode> GetOperatingMode()
        {
            var response = await _conn.RwsClient.GetAsync("/rw/panel/opmode", "2.0").ConfigureAwait(false);
            // Single throws if the response has no item titled opmode, or more than one.
            var mode = response.Items.Single(item => item.Title == "opmode")["opmode"];
            return ParseOpMode(mode);
        }

        /// <summary>
        /// Used by GetOperatingMode and both SubscribeOnModeChange overloads. Upper-case codes are
        /// matched case-sensitively, and anything else returns Unknown. These read codes differ
        /// from the lowercase tokens that SetOperatingModeKeyLess posts, e.g. MANR is read while
        /// man is written.
        /// </summary>
        private RobControllerOperatingMode ParseOpMode(string mode)
        {
            switch (mode)
            {
                case "INIT": return RobControllerOperatingMode.Init;
                case "AUTO_CH": return RobControllerOperatingMode.AutoChange;
                case "MANF_CH": return RobControllerOperatingMode.ManualFullSpeedChange;
                case "MANR": return RobControllerOperatingMode.ManualReducedSpeed;
                case "MANF": return RobControllerOperatingMode.ManualFullSpeed;
                case "AUTO": return RobControllerOperatingMode.Auto;
                case "UNDEF": return RobControllerOperatingMode.Undefined;
                default: return RobControllerOperatingMode.Unknown;
            }
        }

        /// <inheritdoc />      
        public Task<string> GetProductVersionName(string productName)
        {
            return _conn.RobApi1Connection.Controller.GetProductVersionName(productName);
        }

        /// <inheritdoc />      
        public async Task<int> GetSpeedRatio()
        {
            var ret = await _conn.RwsClient.GetSingleAsync("/rw/panel/speedratio", "2.0").ConfigureAwait(false);
            // int.Parse uses the current culture and throws if the field text is not an integer.
            return int.Parse(ret["speedratio"]);
        }

        /// <inheritdoc />      
        public async Task<RobStorageDevice[]> GetStorageDevices()
        {
            var response = await _conn.RwsClient.GetAsync("/fileservice", "2.0").ConfigureAwait(false);
            // Every item that is not of type fs-file is treated as a storage device. The VC
            // controller-type check and the virtual-root flag are passed to
            // RobStorageDevice.FromRws.
            return response.Items.Where(i => i.Type != "fs-file").Select(item => RobStorageDevice.FromRws(item, (_conn.ControllerInfo.Type == RobCtrlType.VC), _conn.VirtualRoot)).ToArray();
        }

        /// <inheritdoc />          
        public Task<RobSysEnergyState> GetSysEnergyState()
        {
            return _conn.RobApi1Connection.Controller.GetSysEnergyState();
        }

        /// <inheritdoc />          
        public async Task<DateTime> GetSystemClock()
        {
            var dtData = await _conn.RwsClient.GetSingleAsync("/ctrl/clock", "2.0").ConfigureAwait(false);
            // Parsed with the invariant culture, so the result does not depend on the local
            // machine's date format.
            return DateTime.Parse(dtData["datetime"], CultureInfo.InvariantCulture);
        }

        /// <inheritdoc />          
        public async Task<DateTime> GetSystemStartupClock()
        {
            var sysInfoResp = await _conn.RwsClient.GetAsync("/rw/system", "2.0").ConfigureAwait(false);
            // Single throws unless exactly one item is titled system. GetVersionName relies on the
            // same item.
            var sysInfo = sysInfoResp.Items.Single(x => x.Title == "system");
            return DateTime.Parse(sysInfo["starttm"], CultureInfo.InvariantCulture);
        }

        /// <inheritdoc />      
        public async Task<string> GetTimeServer()
        {
            var ret = await _conn.RwsClient.GetSingleAsync("/ctrl/clock/timeserver", "2.0").ConfigureAwait(false);
            return ret["timeserver"];
        }

        /// <inheritdoc />      
        public async Task<string> GetTimeZone()
        {
            var ret = await _conn.RwsClient.GetSingleAsync("/ctrl/clock/timezone", "2.0").ConfigureAwait(false);
            return ret["timezone"];
        }

        /// <inheritdoc />          
        public async Task<RobMediaVersion> GetVersionInfo()
        {
            // Reuses GetControllerInfoXml for version.xml. XDocument.Parse throws if the text is
            // not well-formed XML.
            return RobMediaVersion.FromVersionXml(XDocument.Parse(await GetControllerInfoXml(RobControllerInfoType.ReleaseInfo).ConfigureAwait(false)));
        }

        /// <inheritdoc />          
        public async Task<string> GetVersionName()
        {
            var response = await _conn.RwsClient.GetAsync("/rw/system", "2.0").ConfigureAwait(false);
            var sysInfo = response.Items.Single(x => x.Title == "system");
            return sysInfo["rwversionname"];
        }

        /// <inheritdoc />      
        public async Task<bool> IsOptionPresent(string option)
        {
            var response = await _conn.RwsClient.TryGetAsync("/ctrl/options/" + option, "2.0").ConfigureAwait(false);
            // Any response carrying an Error counts as the option being absent, whatever the error
            // is.
            return response.Error == null;
        }

        /// <inheritdoc />          
        public Task<bool> IsFeaturePresent(string feature)
        {
            return _conn.RobApi1Connection.Controller.IsFeaturePresent(feature);
        }

        /// <inheritdoc />          
        public Task ReqFlexPendantScreenDump()
        {
            // Posts with no body. The dump is only requested; nothing is returned.
            return _conn.RwsClient.PostAsync("/ctrl/tpu/screendump", null, "2.0");
        }

        /// <inheritdoc />          
        public async Task SaveDiagnosticsInfoToController(string destFile)
        {
            // Normalized with false, unlike SaveSystemFilesToController, which passes true.
            destFile = RwsHelper.FixPath(destFile, false);
            await _conn.RwsClient.PostAsync("/ctrl/diagnostics/save", $"dstpath={destFile}", "2.0").ConfigureAwait(false);
            // Polls every 500 ms up to 60 times, about 30 seconds, waiting before the first check.
            // Returns as soon as the file exists and throws TimeoutException if it never appears.
            for (int i = 0; i < 60; ++i)
            {
                await Task.Delay(500).ConfigureAwait(false);
                if (await _conn.FileTransfer.FileExists(destFile).ConfigureAwait(false))
                {
                    return;
                }
            }
            throw new System.TimeoutException();
        }

        /// <inheritdoc />          
        public Task SetControllerId(string id)
        {
            // Only the one field is sent. SetControllerName puts ctrl-name to the same resource
            // the same way.
            return _conn.RwsClient.PutAsync("/ctrl/identity", $"ctrl-id={id}", "2.0", null);
        }

        /// <inheritdoc />          
        public Task SetControllerName(string name)
        {
            return _conn.RwsClient.PutAsync("/ctrl/identity", $"ctrl-name={name}", "2.0", null);
        }

        /// <inheritdoc />          
        public Task SetControllerState(RobControllerState state)
        {
            string stateStr;
            // Only the two motor states can be requested. This method is not async, so other
            // values throw at the call rather than through the task.
            if (state == RobControllerState.MotorsOff) stateStr = "motoroff";
            else if (state == RobControllerState.MotorsOn) stateStr = "motoron";
            else
            {
                throw new ArgumentException("state must be MotorsOff or MotorsOn");
            }
            return _conn.RwsClient.PostAsync("/rw/panel/ctrl-state", $"ctrl-state={stateStr}", "2.0");
        }

        /// <inheritdoc />          
        public async Task SetControllerStateKeyLess(RobControllerState state)
        {
            // This method is async, so the ArgumentException for any state other than MotorsOn is
            // delivered through the returned task.
            if (state != RobControllerState.MotorsOn)
                throw new ArgumentException("Not allowed state change. Only MotorsOn is allowed.");
            await _conn.RwsClient.PostAsync("/rw/panel/ctrl-state/keyless-motoron", null, "2.0").ConfigureAwait(false);
        }

        /// <inheritdoc />          
        public Task SetLANAdaptorIP(RobIPMethod ipMethod, string ipAddress, string subnetMask, string gateway)
        {
            string method;
            switch (ipMethod)
            {
                case RobIPMethod.DHCP: method = "dhcp"; break;
                case RobIPMethod.FixIP: method = "fixip"; break;
                case RobIPMethod.None: method = "noip"; break;
                default: throw new ArgumentException("Invalid IP method");
            }
            // Only FixIP sends address, mask and gateway, with a null gateway sent as an empty
            // value. DHCP and None send the method alone, and other enum values have already
            // thrown synchronously above.
            if (ipMethod == RobIPMethod.FixIP)
            {
                return _conn.RwsClient.PostAsync("/ctrl/network", $"method={method}&address={ipAddress}&mask={subnetMask}&gateway={gateway ?? string.Empty}", "2.0");
            }
            return _conn.RwsClient.PostAsync("/ctrl/network", $"method={method}", "2.0");
        }

        /// <inheritdoc />          
        public Task SetLANAdaptorIP(string ipAddress, string subnetMask, string gateway, RobNetworkPortSpeed portSpeed)
        {
            return _conn.RobApi1Connection.Controller.SetLANAdaptorIP(ipAddress, subnetMask, gateway, portSpeed);
        }

        /// <inheritdoc />          
        public async Task SetOperatingModeKeyLess(RobControllerOperatingMode opMode)
        {
            string mode;
            // Only these three modes can be requested. Tokens are lowercase, e.g.
            // ManualReducedSpeed becomes opmode=man, and other modes throw inside the returned
            // task.
            switch (opMode)
            {
                case RobControllerOperatingMode.Auto: mode = "auto"; break;
                case RobControllerOperatingMode.ManualReducedSpeed: mode = "man"; break;
                case RobControllerOperatingMode.ManualFullSpeed: mode = "manf"; break;
                default: throw new ArgumentException("Invalid operating mode");
            }
            await _conn.RwsClient.PostAsync("/rw/panel/opmode", $"opmode={mode}", "2.0").ConfigureAwait(false);
        }

        /// <inheritdoc />      
        public Task SetSpeedRatio(int ratio)
        {
            return _conn.RwsClient.PostAsync("/rw/panel/speedratio", $"speed-ratio={ratio}", "2.0");
        }

        /// <inheritdoc />          
        public Task SetSystemClock(DateTime sysTime)
        {
            // Each component is sent as-is with no time-zone conversion, and sub-second parts are
            // dropped.
            var str = $"sys-clock-year={sysTime.Year}&sys-clock-month={sysTime.Month}&sys-clock-day={sysTime.Day}&sys-clock-hour={sysTime.Hour}&sys-clock-min={sysTime.Minute}&sys-clock-sec={sysTime.Second}";
            return _conn.RwsClient.PutAsync("/ctrl/clock", str, "2.0", null);
        }

        /// <inheritdoc />          
        public Task SetTimeServer(string serverAddress)
        {
            return _conn.RwsClient.PostAsync("/ctrl/clock/timeserver", $"server-ip={serverAddress}", "2.0");
        }

        /// <inheritdoc />          
        public Task SetTimeZone(string timeZone)
        {
            return _conn.RwsClient.PostAsync("/ctrl/clock/timezone", $"timezone={timeZone}", "2.0");
        }

        /// <inheritdoc />          
        public Task<uint> SubscribeOnAutoConditionEvent(Action<bool, RobAutoCondition[]> callback)
        {
            return _conn.RobApi1Connection.Controller.SubscribeOnAutoConditionEvent(callback);
        }

        /// <inheritdoc />          
        public Task<uint> SubscribeOnModeChange(Action<RobControllerOperatingMode> callback)
        {
            // Events go through the same ParseOpMode as GetOperatingMode. This overload passes a
            // null context, while the next one passes the caller's ctx.
            return _conn.Subscribe("/rw/panel/opmode", item =>
            {
                callback(ParseOpMode(item["opmode"]));
            }, null, RwsEventPriority.Medium, false, null);
        }

        /// <inheritdoc />          
        public Task<uint> SubscribeOnModeChange(SynchronizationContext ctx, Action<RobControllerOperatingMode> callback)
        {
            return _conn.Subscribe("/rw/panel/opmode", item =>
            {
                callback(ParseOpMode(item["opmode"]));
            }, ctx, RwsEventPriority.Medium, false, null);
        }

        /// <inheritdoc />          
        public Task<uint> SubscribeOnStateChange(Action<RobControllerState> callback)
        {
            // Events go through the same ParseControllerState as GetControllerState. This overload
            // passes a null context, while the next one passes the caller's ctx.
            return _conn.Subscribe("/rw/panel/ctrl-state", item =>
            {
                callback(ParseControllerState(item["ctrlstate"]));
            }, null, RwsEventPriority.Medium, false, null);
        }

        /// <inheritdoc />          
        public Task<uint> SubscribeOnStateChange(SynchronizationContext ctx, Action<RobControllerState> callback)
        {
            return _conn.Subscribe("/rw/panel/ctrl-state", item =>
            {
                callback(ParseControllerState(item["ctrlstate"]));
            }, ctx, RwsEventPriority.Medium, false, null);
        }

        /// <inheritdoc />          
        public Task<uint> SubscribeOnSysEnergyStateChange(Action<RobSysEnergyState> callback)
        {
            return _conn.RobApi1Connection.Controller.SubscribeOnSysEnergyStateChange(callback);
        }

        /// <inheritdoc />          
        public Task<RobPathPlannerClient> GetPathPlannerClient()
        {
            return _conn.RobApi1Connection.Controller.GetPathPlannerClient();
        }

        /// <inheritdoc />
        public Task<uint> SubscribeOnPathPlannerClientChange(Action<RobPathPlannerClient> callback)
        {
            return _conn.RobApi1Connection.Controller.SubscribeOnPathPlannerClientChange(callback);
        }

        /// <inheritdoc />          
        public async Task<DateTime> TestTimeServer(string serverAddress)
        {
            // The controller queries the given server, and the time field of the reply is parsed
            // as whole seconds.
            var doc = await _conn.RwsClient.GetSingleAsync("/ctrl/clock/timeserver?server-ip=" + serverAddress, "2.0").ConfigureAwait(false);
            var t = ulong.Parse(doc["time"]);
            // Seconds are counted from the Unix epoch, so 86400 gives one day after it. The
            // resulting DateTime has Unspecified kind.
            var dt = new DateTime(1970, 1, 1).AddSeconds(t);
            return dt;
        }
    }
}
