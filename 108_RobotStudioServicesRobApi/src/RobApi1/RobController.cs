/*
 * Wraps the RobApi1 controller connection in typed, controller-wide queries, settings, commands
 * and event subscriptions. Most methods build a "Get" or "Set" command with a textual argument
 * string, send it through the shared connection, and turn the reply text into an enum, number,
 * date or info object with a private Unpack method. Several methods first check the controller
 * version. Depending on that version, or on whether the connection uses a virtual root, they
 * refuse the call, choose a command name, or hand the work to the RWS controller object.
 * Subscriptions reuse the same unpack helpers, so polled values and event values are decoded the
 * same way.
 */
using RobotStudio.Services.RobApi.Internal;
using RobotStudio.Services.RobApi.Transport;
using RobotStudio.Services.RobApi.Transport.FileTransfer;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace RobotStudio.Services.RobApi.RobApi1
{

    /// <summary>
    /// Holds only the connection, so every call goes straight to the controller and nothing is
    /// cached between calls.
    /// </summary>
    public class RobController : IRobController
    {
        /// <summary>
        /// Shared by every method: it sends commands, answers version checks, creates
        /// subscriptions, and supplies the default synchronization context and the controller type
        /// and location.
        /// </summary>
        private RobControllerConnectionRobApi1 _conn;
        public RobControllerConnection Connection { get { return _conn; } }

        /// <summary>
        /// The constructor is internal, so only code in this assembly that already holds a RobApi1
        /// connection can create a controller wrapper.
        /// </summary>
        internal RobController(RobControllerConnectionRobApi1 conn)
        {
            _conn = conn;
        }


        /// <summary>
        /// Returns the reply text unchanged unless the controller type or the virtual-root setting
        /// calls for a path adjustment.
        /// </summary>
        public async Task<string> GetEnvironmentVariable(string var)
        {
            String result = await _conn.SendCommand<String>("Get", "/DHROOT", "EnvironmentVar", var, s => s).ConfigureAwait(false);
            // For virtual controllers the value is passed through
            // FileUtils.FixEnvironmentVariablePath before any further processing.
            if (_conn.ControllerInfo.Type == RobCtrlType.VC) {
                result = FileUtils.FixEnvironmentVariablePath(result);
            }
            // Only real controllers on a virtual-root connection have the prefix removed. The
            // slash is kept, so "/USER/home/x" becomes "/home/x" because the match ignores case.
            if (_conn.VirtualRoot && _conn.ControllerInfo.Type == RobCtrlType.RC) {
                // RC paths may start with /user/, strip that prefix
                if (result.StartsWith("/user/", StringComparison.OrdinalIgnoreCase)) {
                    result = result.Substring("/user".Length);
                }
            }
            return result;
        }


        /// <summary>
        /// Lists child objects of a URL one page at a time through CollectionHelper, with
        /// UnpackChildren decoding each reply.
        /// </summary>
        internal Task<RobObjectInfo[]> GetChildren(String url)
        {
            // Builds the argument for each page request; the mark returned by the previous page is
            // fed back in, starting from 0.
            Func<uint, string> name = mark => $"-mark {mark} -noelts -1 -cc 0";
            return CollectionHelper<RobObjectInfo>.GetItems(_conn, "Get", url, "Childs", 0, name, UnpackChildren, null);
        }

        /// <summary>
        /// Same paging request as GetChildren, but it passes two result codes to GetItems. That
        /// list is the only difference from GetChildren, which passes null.
        /// </summary>
        internal Task<RobObjectInfo[]> TryGetChildren(String url)
        {
            Func<uint, string> name = mark => $"-mark {mark} -noelts -1 -cc 0";
            return CollectionHelper<RobObjectInfo>.GetItems(_conn, "Get", url, "Childs", 0, name, UnpackChildren, new RobHResult[] { RobHResult.SYS_CTRL_E_CFG_TYPE_INVALID, RobHResult.SYS_CTRL_E_UNRESOLVED_URL });
        }

        /// <summary>
        /// The reply is fully decoded by UnpackOperatingMode2, but only the Mode is returned; auto
        /// conditions and cycle are dropped.
        /// </summary>
        public Task<RobControllerOperatingMode> GetOperatingMode()
        {
            return _conn.SendCommand<RobControllerOperatingMode>("Get", "", "Mode", "", s => UnpackOperatingMode2(s).Mode);
        }

        /// <summary>
        /// Each event is decoded the same way as GetOperatingMode, and only the Mode reaches the
        /// callback; ctx is handed to Subscribe as given.
        /// </summary>
        public Task<uint> SubscribeOnModeChange(SynchronizationContext ctx, Action<RobControllerOperatingMode> callback)
        {
            String url = "";
            return _conn.Subscribe("", 1, 0, "Mode", url, ROBCTRL_EVENT_FILTER.REF_EVENT_ON_MIRROR_CHANGE, RobContainData.Data,
                ctx, data => callback(UnpackOperatingMode2(data.Data).Mode));
        }


        /// <summary>
        /// Convenience overload that uses the connection's own synchronization context.
        /// </summary>
        public Task<uint> SubscribeOnModeChange(Action<RobControllerOperatingMode> callback)
        {
            return SubscribeOnModeChange(_conn.SynchronizationContext, callback);
        }

        /// <summary>
        /// UnpackPathPlannerClient throws for an unknown or missing value, which faults the
        /// returned task.
        /// </summary>
        public Task<RobPathPlannerClient> GetPathPlannerClient()
        {
            return _conn.SendCommand<RobPathPlannerClient>("Get", "", "PathPlannerClient", "", s => UnpackPathPlannerClient(s));
        }

        /// <summary>
        /// Reads the connection's synchronization context at subscription time and passes it to
        /// Subscribe with every change event.
        /// </summary>
        public Task<uint> SubscribeOnPathPlannerClientChange(Action<RobPathPlannerClient> callback)
        {
            String url = "";
            var ctx = _conn.SynchronizationContext;
            return _conn.Subscribe("", 0, 0, "PathPlannerClient", url, ROBCTRL_EVENT_FILTER.REF_EVENT_ON_MIRROR_CHANGE, 
                RobContainData.Data, ctx, data => callback(UnpackPathPlannerClient(data.Data)));
        }

        /// <summary>
        /// This overload of Subscribe takes no synchronization context. The raw event text is split
        /// into a header row followed by one row per auto condition.
        /// </summary>
        public Task<uint> SubscribeOnAutoConditionEvent(Action<Boolean, RobAutoCondition[]> callback)
        {
            String url = "";
            return _conn.Subscribe("", 0, 0x7fffffff, "AutoCondSub", url, ROBCTRL_EVENT_FILTER.REF_EVENT_ON_MIRROR_CHANGE, RobContainData.Data,
                data =>
                {
                    // Row 0 holds the properties "noelts" (number of condition rows) and
                    // "auto_ch"; rows 1..noelts each hold "type;keep;id".
                    String[] ss = data.Data.Split('\t');
                    Dictionary<String, String> keys = Unpack.UnpackProperties(ss[0]);
                    // noelts drives the loop, so a header that claims more rows than were sent
                    // throws IndexOutOfRangeException inside the callback.
                    int noelts = Int32.Parse(keys["noelts"]);
                    RobAutoCondition[] conds = new RobAutoCondition[noelts];
                    for (int i=0; i<noelts; i++) {
                        // Example: the row "eio;1;7" gives Condition Eio, KeepIsAllowed true and
                        // ConditionID 7. Here the second field sets KeepIsAllowed directly, unlike
                        // UnpackOperatingMode2.
                        String[] cs = ss[i+1].Split(';');
                        conds[i].Condition = UnpackAutoConditionType(cs[0]);
                        conds[i].KeepIsAllowed = cs[1] == "1";
                        conds[i].ConditionID = UInt32.Parse(cs[2]);
                    }
                    // The first callback argument is true only when "auto_ch" is exactly "1".
                    callback(keys["auto_ch"] == "1", conds);
                });
        }

        /// <summary>
        /// Decodes a mode reply. Plain replies are single keywords; an "auto_ch" reply may also
        /// carry a condition list and a run-mode cycle count.
        /// </summary>
        RobOperatingMode2 UnpackOperatingMode2(String s)
        {
            // The struct is filled field by field, so AutoConditions and Cycle get defaults first
            // and every path assigns Mode before it is returned.
            RobOperatingMode2 result;
            result.AutoConditions = null;
            result.Cycle = 0;
            // Lower-casing makes the keyword match case-insensitive and also lower-cases property
            // keys and condition rows read below.
            s = s.ToLowerInvariant();
            if (s.StartsWith("auto_ch"))
            {
                result.Mode = RobControllerOperatingMode.AutoChange;
                // NUL and tab both separate rows. rows[0] is the mode keyword, rows[1] the header
                // with "noelts", and rows[2] onward one condition each as "type;flag;cycle".
                string[] rows = s.Split(new char[] { '\0', '\t'}, StringSplitOptions.RemoveEmptyEntries);
                if (rows.Length>1)
                {
                    // If only the keyword is present, AutoConditions stays null and Cycle stays 0.
                    int noelts = Int32.Parse(Unpack.UnpackProperties(rows[1])["noelts"]);
                    result.AutoConditions = new RobAutoCondition2[noelts];
                    for (int i=0; i<noelts;i++)
                    {
                        string[] fields = rows[i + 2].Split(';');
                        result.AutoConditions[i].Condition = UnpackAutoConditionType(fields[0]);
                        // A second field of "1" maps to IsAllowed; anything else maps to
                        // KeepIsAllowed.
                        result.AutoConditions[i].Configuration = fields[1] == "1" ? RobAutoConditionConfiguration.IsAllowed : RobAutoConditionConfiguration.KeepIsAllowed;
                        // Cycle is read only from a RunMode row; if several RunMode rows appear,
                        // the last one wins. On older controllers the text is parsed as uint and
                        // cast, so in the default unchecked context "4294967295" becomes -1.
                        if (result.AutoConditions[i].Condition == RobAutoConditionType.RunMode)
                        {
                            // The below version checks are required as for earlier versions of the RWS cycle value were cast to uint, when converted to Json.
                            if (_conn.CheckVersion(7, 12, 0))
                                result.Cycle = Int32.Parse(fields[2]);
                            else
                                result.Cycle = (int)(UInt32.Parse(fields[2]));
                        }
                    }
                }
            }
            else
            {
                // "auto_ch" is handled above by prefix; the remaining keywords must match exactly
                // after lower-casing.
                switch (s)
                {
                    case "auto":
                        result.Mode = RobControllerOperatingMode.Auto;
                        break;
                    case "init":
                        result.Mode = RobControllerOperatingMode.Init;
                        break;
                    case "manr":
                        result.Mode = RobControllerOperatingMode.ManualReducedSpeed;
                        break;
                    case "manf":
                        result.Mode = RobControllerOperatingMode.ManualFullSpeed;
                        break;
                    case "manf_ch":
                        result.Mode = RobControllerOperatingMode.ManualFullSpeedChange;
                        break;
                    case "undef":
                        result.Mode = RobControllerOperatingMode.Undefined;
                        break;
                    // An unknown keyword is reported through RobHostServices.OnInternalError and
                    // mapped to Undefined, so the caller still gets a value instead of an
                    // exception.
                    default:
                        RobHostServices.OnInternalError("Unknown operating mode '" + s + "'");
                        result.Mode = RobControllerOperatingMode.Undefined;
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Static: depends only on the reply text, not on connection state.
        /// </summary>
        private static RobPathPlannerClient UnpackPathPlannerClient(string s)
        {
            // example of string that is passed on: PathPlannerClient="APET"
            Dictionary<string, string> keys = Unpack.UnpackProperties(s);
            if (keys.ContainsKey("PathPlannerClient"))
            {
                string value = keys["PathPlannerClient"];
                // Enum.IsDefined with a string matches member names exactly and case-sensitively,
                // so a numeric string or different casing falls through to the exception.
                if (Enum.IsDefined(typeof(RobPathPlannerClient), value))
                {
                    return (RobPathPlannerClient)Enum.Parse(typeof(RobPathPlannerClient), value);
                }
            }

            // Reached both when the key is missing and when its value is not an enum member name.
            throw new ArgumentException("Could not find entry for: " + s);
        }

        /// <summary>
        /// Shares UnpackControllerState with the state subscription, so raw states map the same way
        /// in both.
        /// </summary>
        public Task<RobControllerState> GetControllerState()
        {
            return _conn.SendCommand<RobControllerState>("Get", "", "State", "", UnpackControllerState);
        }


        /// <summary>
        /// Only the two motor states can be requested; each maps to the controller keyword that
        /// UnpackControllerState reads back as the same state.
        /// </summary>
        public Task SetControllerState(RobControllerState state)
        {
            String val;
            switch (state)
            {
                case RobControllerState.MotorsOff:
                    val = "STAND_BY";
                    break;
                case RobControllerState.MotorsOn:
                    val = "RUN";
                    break;

                // Other states return a faulted task rather than throwing, so the error surfaces
                // when the task is awaited.
                default:
                    return TaskUtils.Fail(new ArgumentException("SetControllerState: Not allowed state change"));
            }

            return _conn.SendCommand("Set", "", "State", val);
        }


        /// <summary>
        /// Each event is decoded by UnpackControllerState before the callback runs; ctx is passed
        /// through to Subscribe.
        /// </summary>
        public Task<uint> SubscribeOnStateChange(SynchronizationContext ctx, Action<RobControllerState> callback)
        {
            String url = "";
            return _conn.Subscribe("", 0, 0, "State", url, ROBCTRL_EVENT_FILTER.REF_EVENT_ON_MIRROR_CHANGE, RobContainData.Data,
                ctx, data => callback(UnpackControllerState(data.Data)));
        }

        /// <summary>
        /// Uses the connection's synchronization context for delivery.
        /// </summary>
        public Task<uint> SubscribeOnStateChange(Action<RobControllerState> callback)
        {
            return SubscribeOnStateChange(_conn.SynchronizationContext, callback);
        }


        /// <summary>
        /// Maps each acknowledgement type to its controller keyword and sends it as a "Set Ack"
        /// command.
        /// </summary>
        public Task Acknowledge(RobAcknowledgeType ack)
        {
            String val;
            switch (ack)
            {
                case RobAcknowledgeType.AutoAck:
                    val = "AUTO";
                    break;
                case RobAcknowledgeType.ManfAck:
                    val = "MANF";
                    break;
                case RobAcknowledgeType.ColDetAck:
                    val = "COLDET";
                    break;
                // Unlisted values return a faulted task carrying ArgumentException.
                default:
                    return TaskUtils.Fail(new ArgumentException("ack"));
            }
            return _conn.SendCommand("Set", "", "Ack", val);
        }

        /// <summary>
        /// Sets the controller operating mode, keyless.
        /// </summary>
        /// <param name="opMode">Operating mode to set the operating mode to</param>
        /// <returns></returns>
        /// <exception cref="ArgumentException">Thrown when the specified controller operating mode is not supported</exception>
        public Task SetOperatingModeKeyLess(RobControllerOperatingMode opMode)
        {
            string opModeVal;
            switch (opMode)
            {
                case RobControllerOperatingMode.Auto:
                    opModeVal = "-opmode auto";
                    break;
                case RobControllerOperatingMode.ManualReducedSpeed:
                    opModeVal = "-opmode manr";
                    break;
                case RobControllerOperatingMode.ManualFullSpeed:
                    opModeVal = "-opmode manf";
                    break;
                // Unlike SetControllerState, an unsupported mode throws at the call itself instead
                // of returning a faulted task.
                default:
                    throw new ArgumentException("Selected opMode not supported");
            }

            return _conn.SendCommand("Set", "", "OPMode", opModeVal);
        }

        /// <summary>
        /// Sets the controller state, keyless.
        /// </summary>
        /// <param name="state">State to set the controller to</param>
        /// <returns></returns>
        /// <exception cref="ArgumentException">Thrown when the specified controller state is not supported</exception>
        public Task SetControllerStateKeyLess(RobControllerState state)
        {
            string stateVal;
            // Any state other than MotorsOn throws immediately, before any command is sent.
            if (state == RobControllerState.MotorsOn)
                stateVal = "RUN";
            else
                throw new ArgumentException("Not allowed state change. Only MotorsOn is allowed.");

            return _conn.SendCommand("Set", "", "StateUsingKeyLess", stateVal);
        }

        /// <summary>
        /// The reply is parsed into properties and the "Name" entry returned; a reply without it
        /// raises KeyNotFoundException inside the task.
        /// </summary>
        public Task<string> GetControllerName()
        {
            return _conn.SendCommand<String>("Get", "", "CtrlName", "", s =>
            {
                Dictionary<String, String> keys = Unpack.UnpackProperties(s);
                return keys["Name"];
            });
        }

        /// <summary>
        /// A non-null name longer than 256 characters or with a character outside Latin-1 fails the
        /// task without sending anything.
        /// </summary>
        public Task SetControllerName(string name)
        {
            String ns;
            if (name != null) {
                if (name.Length > 256) {
                    return TaskUtils.Fail(new ArgumentException("name"));
                }
                if (!IsLatin1(name)) {
                    return TaskUtils.Fail(new ArgumentException("name"));
                }
                // The name is wrapped in double quotes so spaces stay in one argument, e.g. Cell 1
                // becomes -Name "Cell 1".
                ns = $"-Name \"{name}\"";
            } else {
                // A null name is sent as an empty quoted name.
                ns = $"-Name \"\"";
            }

            return _conn.SendCommand("Set", "", "CtrlName", ns);
        }

        /// <summary>
        /// Applies the same length and Latin-1 checks as SetControllerName. The non-null and null
        /// branches build their argument with different switch names.
        /// </summary>
        public Task SetControllerId(string id)
        {
            String ns;
            if (id != null) {
                if (id.Length > 256) {
                    return TaskUtils.Fail(new ArgumentException("id"));
                }
                if (!IsLatin1(id)) {
                    return TaskUtils.Fail(new ArgumentException("id"));
                }
                ns = $"-ctrlId \"{id}\"";
            } else {
                ns = $"-Id \"\"";
            }

            return _conn.SendCommand("Set", "", "CtrlID", ns);
        }


        /// <summary>
        /// Reads the "ID" entry from the reply properties; a missing entry raises
        /// KeyNotFoundException inside the task.
        /// </summary>
        public Task<string> GetControllerId()
        {
            return _conn.SendCommand<string>("Get", "", "CtrlID", "", s => {
                var vals = Unpack.UnpackProperties(s);
                return vals["ID"];
            });
        }

        public Task<bool> IsOptionPresent(string option)
        {
            // The reply is expected to begin with "-OptionPresent " followed by an integer; any
            // non-zero value means present, e.g. "-OptionPresent 1" gives true.
            Func<string,bool> extract = s => Int32.Parse(s.Substring("-OptionPresent ".Length)) != 0;
            return _conn.SendCommand("Get", "", "IsOptionPresent", "-Option " + option, extract);
        }

        /// <summary>
        /// Needs controller version 7.2.0 or later; VerifyVersion returns the error object rather
        /// than throwing, and it is returned as a faulted task.
        /// </summary>
        public Task<bool> IsFeaturePresent(string feature)
        {
            Exception ex = _conn.VerifyVersion(7, 2, 0);
            if (ex != null) {
                return TaskUtils.Fail<bool>(ex);
            }
            // Parsed the same way as IsOptionPresent, with the "-FeaturePresent " prefix.
            Func<string, bool> extract = s => Int32.Parse(s.Substring("-FeaturePresent ".Length)) != 0;
            return _conn.SendCommand("Get", "", "IsFeaturePresent", "-Feature " + feature, extract);
        }


        /// <summary>
        /// UnpackSystemClock turns the reply's seconds count into a DateTime.
        /// </summary>
        public Task<DateTime> GetSystemClock()
        {
            return _conn.SendCommand<DateTime>("Get", "", "SystemClock", "", UnpackSystemClock);
        }

        /// <summary>
        /// Uses the same seconds-since-1970 decoding as GetSystemClock.
        /// </summary>
        public Task<DateTime> GetSystemStartupClock()
        {
            return _conn.SendCommand<DateTime>("Get", "", "SystemStartupClock", "", UnpackSystemClock);
        }

        /// <summary>
        /// The address is quoted, so an empty or null value is still sent as an argument.
        /// </summary>
        public Task SetTimeServer(string serverAddress)
        {
            string th = $"-timeserver \"{serverAddress}\"";
            return _conn.SendCommand("Set", "", "TimeServer", th);
        }

        public Task<string> GetTimeServer()
        {
            return _conn.SendCommand<String>("Get", "", "TimeServer", "", s =>
            {
                Dictionary<String, String> keys = Unpack.UnpackProperties(s);
                return keys["timeserver"];
            });
        }

        /// <summary>
        /// Sent as a "Set" command, yet it has a reply: the time reported by the tested server,
        /// decoded like the system clock.
        /// </summary>
        public Task<DateTime> TestTimeServer(string serverAddress)
        {
            string th = $"-timeserver \"{serverAddress}\"";
            return _conn.SendCommand<DateTime>("Set", "", "TestTimeServer", th, UnpackSystemClock);
        }

        /// <summary>
        /// The zone text is inserted without quotes, unlike the time server address.
        /// </summary>
        public Task SetTimeZone(string timeZone)
        {
            string th = $"-timezone {timeZone}";
            return _conn.SendCommand( "Set", "", "TimeZone", th);
        }

        /// <summary>
        /// Returns the "timezone" property of the reply; a missing property raises
        /// KeyNotFoundException inside the task.
        /// </summary>
        public Task<string> GetTimeZone()
        {
            return _conn.SendCommand<String>("Get", "", "TimeZone", "", s =>
            {
                Dictionary<String, String> keys = Unpack.UnpackProperties(s);
                return keys["timezone"];
            });
        }


        /// <summary>
        /// The controller takes the time as whole seconds since 1970-01-01, so values outside the
        /// accepted window fail the task before anything is sent.
        /// </summary>
        public Task SetSystemClock(DateTime sysTime)
        {
            if (sysTime < new DateTime(1970, 1, 1)) {
                return TaskUtils.Fail(new ArgumentException("sysTime below valid range for controller (Unix time_t)"));
            } else if (sysTime > new DateTime(2106, 02, 07, 06, 28, 05)) {
                return TaskUtils.Fail(new ArgumentException("sysTime above valid range for controller (Unix time_t)"));
            }
            // Fractions of a second are cut off by the ulong cast: 1970-01-01 00:01:40.9 gives
            // 100.9 seconds and is sent as "-time_t 100".
            TimeSpan time = sysTime - new DateTime(1970, 1, 1);
            string data = $"-time_t {((ulong)time.TotalSeconds).ToString()}";
            return _conn.SendCommand("Set", "", "SystemClock", data);
        }

        /// <summary>
        /// Fails the task on controllers older than 5.8.0. Fixed IP sends the full address set;
        /// other methods send only the method name.
        /// </summary>
        public Task SetLANAdaptorIP(RobIPMethod ipMethod, string ipAddress, string subnetMask, string gateway)
        {
            Exception err = _conn.VerifyVersion(5, 8, 0);
            if (err != null) {
                return TaskUtils.Fail(err);
            }

            // An empty or null gateway is sent as two quote characters so the -Gateway switch
            // still has a value.
            if (string.IsNullOrEmpty(gateway)) {
                gateway = $"\"\"";
            }

            if (ipMethod == RobIPMethod.FixIP) {
                String th = $"-Method FIXIP -Address {ipAddress} -Submask {subnetMask} -Gateway {(String.IsNullOrEmpty(gateway) ? "\"\"" : gateway)}";
                return _conn.SendCommand("Set", "", "LANAdaptor", th);
            } else {
                // The enum name is upper-cased, e.g. DHCP gives "-Method DHCP" and None gives
                // "-Method NONE".
                String th2 = $"-Method " + ipMethod.ToString().ToUpperInvariant();
                return _conn.SendCommand("Set", "", "LANAdaptorMethod", th2);
            }
        }

        /// <summary>
        /// Async method: VerifyVersionThrow and the port-speed check raise exceptions that end up
        /// in the returned task. Speed1000 is not accepted here.
        /// </summary>
        public async Task SetLANAdaptorIP(string ipAddress, string subnetMask, string gateway, RobNetworkPortSpeed portSpeed)
        {
            _conn.VerifyVersionThrow(7, 1, 0);

            string portSpeedIn;
            switch (portSpeed)
            {
                case RobNetworkPortSpeed.Auto:
                    portSpeedIn = "Auto";
                    break;
                case RobNetworkPortSpeed.Speed10:
                    portSpeedIn = "10";
                    break;
                case RobNetworkPortSpeed.Speed100:
                    portSpeedIn = "100";
                    break;
                default:
                    throw new ArgumentException("Not allowed port speed", "portSpeed");
            }

            if (string.IsNullOrEmpty(gateway)) {
                gateway = "\"\"";
            }

            var th = $"-Address {ipAddress} -Submask {subnetMask} -Gateway {gateway} -PortSpeed {portSpeedIn}";
            await _conn.SendCommand("Set", "", "LANAdaptorIP", th).ConfigureAwait(false);
        }

        /// <summary>
        /// Combines two replies. The first gives address, mask, gateway and MAC; on 5.8.0 and later
        /// a second gives the IP method. GetVal turns missing or "unspec" fields into "".
        /// </summary>
        public async Task<RobLANAdaptorInfo> GetLANAdaptorInfo()
        {
            var resultInfo = await _conn.SendCommand<String>("Get", "", "LANAdaptorInfo", "", s => s).ConfigureAwait(false);
            Dictionary<String, String> keyValues = Unpack.UnpackProperties(resultInfo);

            var info = new RobLANAdaptorInfo();
            info.IPAddress = GetVal("Address", keyValues);
            info.SubnetMask = GetVal("Submask", keyValues);
            info.DefaultGateway = GetVal("Gateway", keyValues);
            info.MACAddress = GetVal("Mac", keyValues);

            // LANAdaptor is only supported from controller version 5.8^
            if (_conn.CheckVersion(5, 8, 0)) {
                // The IP method is read only from this second reply; on older controllers IPMethod
                // keeps its default value.
                var ipInformation = await _conn.SendCommand<String>("Get", "", "LANAdaptor", "", s => s).ConfigureAwait(false);
                keyValues = Unpack.UnpackProperties(ipInformation);
                // Method values not listed leave IPMethod unchanged; a reply without "Method"
                // raises KeyNotFoundException.
                switch (keyValues["Method"]) {
                    case "NONE":
                        info.IPMethod = RobIPMethod.None;
                        break;
                    case "FIXIP":
                        info.IPMethod = RobIPMethod.FixIP;
                        break;
                    case "DHCP":
                        info.IPMethod = RobIPMethod.DHCP;
                        break;

                }
            }
            return info;
        }

        /// <summary>
        /// Needs 7.4.0 or later. Each field goes through GetVal, so missing values come back as "",
        /// the None method or Auto speed instead of failing.
        /// </summary>
        public async Task<RobLANAdaptorIPConfigInfo> GetLANAdaptorIPConfig()
        {
            _conn.VerifyVersionThrow(7, 4, 0);
            var resultInfo = await _conn.SendCommand<String>("Get", "", "LANAdaptorIPConfig", "", s => s).ConfigureAwait(false);
            var keyValues = Unpack.UnpackProperties(resultInfo);

            RobLANAdaptorIPConfigInfo info = new RobLANAdaptorIPConfigInfo();
            info.IPMethod = GetIpMethod(GetVal("Method", keyValues));
            info.IPAddress = GetVal("Address", keyValues);
            info.SubnetMask = GetVal("Submask", keyValues);
            info.DefaultGateway = GetVal("Gateway", keyValues);
            info.PortSpeed = GetPortSpeed(GetVal("PortSpeed", keyValues));

            return info;

        }

        /// <summary>
        /// Needs 7.4.0 or later. Builds "-Method X -address A -submask M -portspeed S" from the
        /// arguments in that order.
        /// </summary>
        public Task SetIONetworkIPConfig(RobIPMethod ipMethod, string ipAddress, string subnetMask,
            RobNetworkPortSpeed portSpeed)
        {
            Exception ex = _conn.VerifyVersion(7, 4, 0);
            if (ex != null) {
                return TaskUtils.Fail<string>(ex);
            }

            StringBuilder th = new StringBuilder(GetMethodArgument(ipMethod));

            th.Append(" -address ");
            th.Append(ipAddress);
            th.Append(" -submask ");
            th.Append(subnetMask);
            // For a speed without a mapping the -portspeed switch is left out entirely.
            th.Append(GetPortSpeedArgument(portSpeed));

            return _conn.SendCommand("SET", "", "IONetworkIPConfig", th.ToString());
        }

        public async Task<RobIONetworkIPConfigInfo> GetIONetworkIPConfig()
        {
            _conn.VerifyVersionThrow(7, 4, 0);
            var resultInfo = await _conn.SendCommand<String>("Get", "", "IONetworkIPConfig", "", s => s).ConfigureAwait(false);
            var keyValues = Unpack.UnpackProperties(resultInfo);

            RobIONetworkIPConfigInfo info = new RobIONetworkIPConfigInfo();
            info.IPMethod = GetIpMethod(GetVal("Method", keyValues));
            info.IPAddress = GetVal("Address", keyValues);
            info.SubnetMask = GetVal("Submask", keyValues);
            info.PortSpeed = GetPortSpeed(GetVal("PortSpeed", keyValues));

            return info;

        }


        /// <summary>
        /// Only supported from 7.0.0, where the request goes to the RWS controller object instead
        /// of a command.
        /// </summary>
        public Task<RobNetworkInterface[]> GetNetworkInterfaces()
        {
            Exception err = _conn.VerifyVersion(7,0,0);
            if (err != null) {
                return TaskUtils.Fail<RobNetworkInterface[]>(err);
            }
            return _conn.RwsConnection.Controller.GetNetworkInterfaces();
        }

        /// <summary>
        /// Async, so the ArgumentException for an unknown type faults the returned task.
        /// </summary>
        public async Task<string> GetControllerInfoXml(RobControllerInfoType type)
        {
            switch (type) {
                case RobControllerInfoType.SystemInfo:
                    return await _conn.
                            SendCommand<String>("Get", "", "VersionInfo", "-Type System", s => s).
                            ConfigureAwait(false);
                case RobControllerInfoType.ReleaseInfo:
                    return await _conn.
                            SendCommand<String>("Get", "", "VersionInfo", "-Type Release", s => s).
                            ConfigureAwait(false);
                // Virtual-root connections to non-local controllers read the file through RWS;
                // otherwise it is fetched as text through file transfer.
                case RobControllerInfoType.ControllerRsf:
                    if (_conn.VirtualRoot && _conn.ControllerInfo.LocationType != RobCtrlLocation.Local) {
                        return await _conn.GetRWS().Controller.GetControllerInfoXml(type).ConfigureAwait(false);
                    } else {                 
                        // For all other cases get the controller info file from the controller directly.
                        return await _conn.FileTransfer.GetText("(INTERNAL$)/controller.rsf", null).ConfigureAwait(false);
                    }
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Delegates entirely to the RWS controller object, with no version check here.
        /// </summary>
        public async Task SaveSystemFilesToController(string destPath)
        {
            await _conn.GetRWS().Controller.SaveSystemFilesToController(destPath).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the same request as GetControllerInfoXml for ReleaseInfo but parses the XML into a
        /// RobMediaVersion.
        /// </summary>
        public Task<RobMediaVersion> GetVersionInfo()
        {
            return _conn.SendCommand<RobMediaVersion>("Get", "", "VersionInfo", "-Type Release", UnpackVersionInfo);
        }

        /// <summary>
        /// Decodes the controller's port-speed text; empty or unknown text becomes Auto, so this
        /// never throws.
        /// </summary>
        private static RobNetworkPortSpeed GetPortSpeed(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) {
                return RobNetworkPortSpeed.Auto;
            }
            switch (s) {
                case "Auto":
                    return RobNetworkPortSpeed.Auto;
                case "10":
                    return RobNetworkPortSpeed.Speed10;
                case "100":
                    return RobNetworkPortSpeed.Speed100;
                case "1000":
                    return RobNetworkPortSpeed.Speed1000;
                default:
                    return RobNetworkPortSpeed.Auto;
            }
        }

        /// <summary>
        /// Builds the -portspeed switch with a leading space so it can be appended directly to the
        /// argument string.
        /// </summary>
        private static string GetPortSpeedArgument(RobNetworkPortSpeed speed)
        {
            switch (speed) {
                case RobNetworkPortSpeed.Auto:
                    return " -portspeed auto";
                case RobNetworkPortSpeed.Speed10:
                    return " -portspeed 10";
                case RobNetworkPortSpeed.Speed100:
                    return " -portspeed 100";
                case RobNetworkPortSpeed.Speed1000:
                    return " -portspeed 1000";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Falls back to "-Method NONE" for any value other than DHCP or FixIP.
        /// </summary>
        private static string GetMethodArgument(RobIPMethod ipMethod)
        {
            string method = "-Method NONE";
            if (ipMethod == RobIPMethod.DHCP) {
                method = "-Method DHCP";
            } else if (ipMethod == RobIPMethod.FixIP) {
                method = "-Method FIXIP";
            }

            return method;
        }

        /// <summary>
        /// Reverse of GetMethodArgument; unknown or empty text maps to None.
        /// </summary>
        private static RobIPMethod GetIpMethod(string item)
        {
            switch (item) {
                case "NONE":
                    return RobIPMethod.None;
                case "FIXIP":
                    return RobIPMethod.FixIP;
                case "DHCP":
                    return RobIPMethod.DHCP;
                default:
                    return RobIPMethod.None;
            }
        }

        /// <summary>
        /// Returns "" when the key is missing or its value is the literal "unspec", so callers can
        /// assign fields without null checks.
        /// </summary>
        private static string GetVal(string key, Dictionary<string, string> items)
        {
            string retVal;
            if (items.TryGetValue(key, out retVal) && retVal != ("unspec")) {
                return retVal;
            }
            return "";
        }


        /// <summary>
        /// XDocument.Parse throws on malformed XML, which faults the command's task.
        /// </summary>
        private RobMediaVersion UnpackVersionInfo(string s)
        {
            // Example:
            // <?xml version="1.0" encoding="utf-8"?>
            // <Version>
            //   <Build date="2008-05-29" /> 
            //   <Branch head="RW_53rev2" />
            //   <Variant config="release" optimize="true" safety="false" test="false" />
            //   <Revision rev="..." /> 
            // </Version> 
            XDocument doc = XDocument.Parse(s);

            // Any other root element yields null rather than an exception, so callers must check
            // the result.
            if (doc.Root.Name != "Version") {
                return null;
            }

            return RobMediaVersion.FromVersionXml(doc);
        }

        /// <summary>
        /// Needs 6.3.0 or later. The reply has its leading "-Name" removed and is trimmed, e.g.
        /// "-Name  R1 " gives "R1".
        /// </summary>
        public Task<string> GetVersionName()
        {
            Exception err = _conn.VerifyVersion(6, 3, 0);
            if (err != null) {
                return TaskUtils.Fail<string>(err);
            }

            return _conn.SendCommand<string>("Get", "", "VersionName", "", s => s.Substring("-Name".Length).Trim());
        }

        /// <summary>
        /// Needs 6.4.0 or later. The product name is sent in quotes, and the reply is stripped and
        /// trimmed as in GetVersionName.
        /// </summary>
        public Task<string> GetProductVersionName(string productName)
        {
            Exception err = _conn.VerifyVersion(6, 4, 0);
            if (err != null) {
                return TaskUtils.Fail<string>(err);
            }

            return _conn.SendCommand<string>("Get", "", "ProductVersionName", "-Name \"" + productName + "\"", s => s.Substring("-Name".Length).Trim());
        }


        /// <summary>
        /// Not available before 5.8.0. From 7.0.0 the request goes through RWS; between those
        /// versions it is a plain "Set FlexPendant" command.
        /// </summary>
        public Task ReqFlexPendantScreenDump()
        {
            Exception err = _conn.VerifyVersion(5, 8, 0);
            if (err != null) {
                return TaskUtils.Fail(err);
            }

            if (_conn.CheckVersion(7, 0, 0)) {
                return _conn.GetRWS().Controller.ReqFlexPendantScreenDump();
            } else {
                return _conn.SendCommand("Set", "", "FlexPendant", "");
            }
        }

        /// <summary>
        /// The "pstatus" property is parsed as an unsigned number and cast to RobHResult, so codes
        /// without a named member still pass through.
        /// </summary>
        public Task<RobHResult> GetFlexPendantScreenDumpStatus()
        {
            Exception err = _conn.VerifyVersion(5, 8, 0);
            if (err != null) {
                return TaskUtils.Fail<RobHResult>(err);
            }
            return _conn.SendCommand<RobHResult>("Get", "", "FlexPendant", "", s =>
            {
                Dictionary<String, String> keys = Unpack.UnpackProperties(s);
                return (RobHResult)UInt32.Parse(keys["pstatus"]);
            });
        }

        /// <summary>
        /// Runs a blocking start-then-poll sequence inside TaskUtils.Run and completes the task
        /// through tcs once the controller reports a final status.
        /// </summary>
        public Task SaveDiagnosticsInfoToController(string destFile)
        {
            return TaskUtils.Run<Object>((tcs, finals) =>
            {
                // A "ctrl:" prefix (5 characters) is removed, so "ctrl:/temp/diag" becomes
                // "/temp/diag".
                if (destFile.StartsWith("ctrl:")) {
                    destFile = destFile.Substring(5);
                }
                // Environment variables are expanded only when the connection does not use a
                // virtual root.
                if (!_conn.VirtualRoot) {
                    destFile = FileTransferHelper.ExpandEnvironmentVariables(_conn, destFile);
                }

                string th = $"-Path \"{destFile}\"";
                // A negative status counts as failure and ends the task before any polling.
                var result = _conn.TrySendCommandOnCurrentThread("Set", "", "SystemDiagnostics", th);
                if (result.Status < 0) {
                    tcs.TrySetException(new RobApiException(result, "SaveDiagnosticsInfo"));
                    return;
                }

                // Polls every 500 ms. PENDING keeps the loop going, OK leaves it, and any other
                // status or a failed command faults the task. There is no retry limit, so the loop
                // runs until one of those happens.
                while (true) {
                    // Do not keep the thread locked
                    Task.Delay(500).Wait();
                    result = _conn.TrySendCommandOnCurrentThread("Get", "", "SystemDiagnostics", "");
                    if (result.Status < 0) {
                        tcs.TrySetException(new RobApiException(result, "SaveDiagnosticsInfo"));
                        return;
                    }
                    Dictionary<String, String> keys = Unpack.UnpackProperties(result.Data);
                    RobHResult status = (RobHResult) UInt32.Parse(keys["pstatus"]);
                    if (status != RobHResult.SYS_CTRL_S_OK) {
                        if (status == RobHResult.SYS_CTRL_S_PENDING) {
                            continue;
                        } else {
                            tcs.TrySetException(new RobApiException(status, "SystemDiagnostics"));
                            return;
                        }
                    }
                    break;
                }
                // no result but success
                tcs.SetResult(null);
            });
        }


        /// <summary>
        /// From 7.0.0 the list comes from RWS. Older controllers use "StorageDevice2" from 5.12.0
        /// onward and "StorageDevice" below that, both decoded by Unpack.UnpackStorageDevices.
        /// </summary>
        public Task<RobStorageDevice[]> GetStorageDevices()
        {
            if (_conn.CheckVersion(7, 0, 0)) {
                return _conn.GetRWS().Controller.GetStorageDevices();
            }

            string method = _conn.CheckVersion(5,12,0) ? "StorageDevice2" : "StorageDevice";
            return _conn.SendCommand<RobStorageDevice[]>("Get", "", method, "", Unpack.UnpackStorageDevices);
        }

        /// <summary>
        /// The whole reply must be a bare integer; any other text makes Int32.Parse throw inside
        /// the task.
        /// </summary>
        public Task<int> GetSpeedRatio()
        {
            return _conn.SendCommand<int>("Get", "", "SpeedAdjust", "", s => Int32.Parse(s));
        }

        /// <summary>
        /// The ratio is sent without a range check; the controller decides whether it is accepted.
        /// </summary>
        public Task SetSpeedRatio(int ratio)
        {
            return _conn.SendCommand("Set", "", "SpeedAdjust", $"-Value {ratio}");
        }


        /// <summary>
        /// Passes throws=true, so an unrecognised reply faults the task.
        /// </summary>
        public Task<RobSysEnergyState> GetSysEnergyState()
        {
            return _conn.SendCommand<RobSysEnergyState>("Get", "", "SysEnergyState", "", s => UnpackSysEnergyState(s, true));
        }

        /// <summary>
        /// Passes throws=false and drops events that decode to Unknown, so the callback only sees
        /// recognised states.
        /// </summary>
        public Task<uint> SubscribeOnSysEnergyStateChange(Action<RobSysEnergyState> callback)
        {
            return _conn.Subscribe("", 0, 0, "SysEnergyStateSub", "", ROBCTRL_EVENT_FILTER.REF_EVENT_ON_MIRROR_CHANGE, RobContainData.Data,
                data =>
                {
                    RobSysEnergyState sysEnergyState = UnpackSysEnergyState(data.Data, false);
                    if (sysEnergyState != RobSysEnergyState.Unknown)
                        callback(sysEnergyState);
                });
        }

        /// <summary>
        /// Reads "time_t" as seconds after 1970-01-01, e.g. 86400 gives 1970-01-02 00:00; the
        /// result has unspecified DateTimeKind.
        /// </summary>
        DateTime UnpackSystemClock(string s)
        {
            Dictionary<String, String> keys = Unpack.UnpackProperties(s);

            return new DateTime(1970, 1, 1).AddSeconds(UInt64.Parse(keys["time_t"]));
        }

        /// <summary>
        /// Decodes one page for CollectionHelper: the header gives the next mark and the paging
        /// flag, and the later rows become items.
        /// </summary>
        EnumResult<RobObjectInfo> UnpackChildren(string s)
        {
            String[] rows = s.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
            // The first row holds the -noelts,all,mark,cc header values, each following row one child as <name>;<type>
            if (rows.Length < 2)
                return new EnumResult<RobObjectInfo> { Items = new RobObjectInfo[0], Mark = 0, More = false };
            // Parses the comma-separated numbers that follow the header prefix. Index 1 is "all"
            // and index 2 is "mark"; e.g. values 2,1,7,0 give Mark 7.
            uint[] unpackResult = rows[0].Substring("-noelts,all,mark,cc".Length).Split(',').Select(x => UInt32.Parse(x)).ToArray();

            List<RobObjectInfo> itemData = new List<RobObjectInfo>();
            for (int i = 1; i < rows.Length; i++)
            {
                String[] rocs = rows[i].Split(';');
                // Rows that do not split into exactly name and type are skipped without error.
                if (rocs.Length == 2)
                {
                    var obj = new RobObjectInfo { Name = rocs[0], Type = rocs[1] };
                    itemData.Add(obj);
                }
            }
            // More is set only when the "all" value is 0; the mark is returned so GetItems can ask
            // for the next page.
            return new EnumResult<RobObjectInfo> { Items = itemData.ToArray(), Mark = unpackResult[2], More = unpackResult[1] == 0 };
        }        

        /// <summary>
        /// Case-insensitive; unknown types throw, which aborts decoding of the whole reply or
        /// event.
        /// </summary>
        RobAutoConditionType UnpackAutoConditionType(String s)
        {
            switch (s.ToLowerInvariant())
            {
                case "blk":
                    return RobAutoConditionType.BlockedSignals;
                case "deact":
                    return RobAutoConditionType.DeactivatedTasks;
                case "callchn":
                    return RobAutoConditionType.CallChain;
                case "speedovr":
                    return RobAutoConditionType.SpeedOverride;
                case "runmode":
                    return RobAutoConditionType.RunMode;
                case "startexc":
                    return RobAutoConditionType.StartExecute;
                case "rapidspy":
                    return RobAutoConditionType.RapidSpy;
                case "eio":
                    return RobAutoConditionType.Eio;
                default:
                    throw new ArgumentException("Unknown auto condition type '" + s + "'");
            }
        }

        /// <summary>
        /// Case-insensitive mapping of raw controller states. Several raw states share one result,
        /// e.g. "stb_em_reset" and "grd_em_reset" both give EmergencyStopReset.
        /// </summary>
        internal static RobControllerState UnpackControllerState(String s)
        {
            s = s.ToLowerInvariant();
            switch (s)
            {
                case "stand_by":
                    return RobControllerState.MotorsOff;
                case "power_on":
                    return RobControllerState.MotorsOff;
                case "run":
                    return RobControllerState.MotorsOn;
                case "power_off":
                    return RobControllerState.MotorsOn;
                case "init":
                    return RobControllerState.Init;
                case "guard_stop":
                    return RobControllerState.GuardStop;
                case "em_stop":
                    return RobControllerState.EmergencyStop;
                case "stb_em_reset":
                    return RobControllerState.EmergencyStopReset;
                case "grd_em_reset":
                    return RobControllerState.EmergencyStopReset;
                case "sys_fail":
                    return RobControllerState.SystemFailure;
                // Unknown states are reported through RobHostServices.OnInternalError and returned
                // as Unknown, so subscriptions keep running.
                default:
                    RobHostServices.OnInternalError("Unknown controller state '" + s + "'");
                    return RobControllerState.Unknown;
            }
        }

        /// <summary>
        /// Returns the state named by "sysenergy", case-insensitively. A missing key or unknown
        /// value throws when throws is true and returns Unknown otherwise.
        /// </summary>
        private RobSysEnergyState UnpackSysEnergyState(String s, bool throws)
        {
            Dictionary<String, String> keys = Unpack.UnpackProperties(s);
            String v;
            if (keys.TryGetValue("sysenergy", out v))
            {
                switch (v.ToLowerInvariant())
                {
                    case "paused":
                        return RobSysEnergyState.Paused;
                    case "notpaused":
                        return RobSysEnergyState.NotPaused;
                    case "blocked":
                        return RobSysEnergyState.Blocked;
                    case "resuming":
                        return RobSysEnergyState.Resuming;
                    case "pausing":
                        return RobSysEnergyState.Pausing;
                    default:
                        break;
                }
            }
            if (throws)
                throw new ArgumentException("sysenergy");
            return RobSysEnergyState.Unknown;
        }


        /// <summary>
        /// Checks that every UTF-16 code unit is at most 255. Characters outside that range,
        /// including surrogate pairs, make it return false; an empty string returns true.
        /// </summary>
        private bool IsLatin1(String s)
        {
            for (int i=0; i<s.Length; i++) {
                if (s[i] > 255) {
                    return false;
                }
            }
            return true;
        }
    }

}
