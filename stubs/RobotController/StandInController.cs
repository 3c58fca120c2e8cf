// Stand-in for a robot controller (RobotWare 6, reached over RobApi1). A real controller is a
// device that cannot be had here; this one lives in the process, answers the RobApi1 commands the
// controller API sends (log on, state and mode, RAPID execution and data, IO signals, event log, mastership,
// configuration, motion system), delivers events to subscriptions and keeps its file system in a
// local folder. Its users, options, configuration domains and event-log texts are plain files in
// that folder (SYSTEM/users.txt, SYSTEM/options.txt, SYSTEM/<domain>.cfg,
// RELEASE/language/en/Controller/Elog/), written with a paint controller's defaults when missing.
// It is found by netscan as one controller on 127.0.0.1 and opens no network port.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi;
using RobotStudio.Services.RobApi.Internal;

namespace RobotController
{
    /// <summary>
    /// The stand-in controller: its netscan record, its state and the answers to RobApi1
    /// commands.
    /// </summary>
    public class StandInController : IRobNetscanProvider
    {
        private const uint NetscanId = 1;

        private readonly object _lock = new object();
        private readonly RobNetscanController _record;
        private readonly Dictionary<string, string> _rapidData = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> _rapidTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, int[]> _rapidDimensions = new Dictionary<string, int[]>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Signal> _signals = new Dictionary<string, Signal>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<int, List<LogMessage>> _eventLog = new Dictionary<int, List<LogMessage>>();
        private readonly Dictionary<string, uint> _masters = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<uint, User> _users = new Dictionary<uint, User>();
        private readonly List<Subscription> _subscriptions = new List<Subscription>();
        private readonly List<StandInCommServer> _sessions = new List<StandInCommServer>();
        private uint _nextUid = 1;
        private uint _nextCookie = 1;
        private uint _nextSeqNo = 1;
        private string _state = "stand_by";
        private string _mode = "auto";
        private string _cycleOn = "off";

        private class Signal
        {
            public string Type;
            public double Value;
        }

        private class LogMessage
        {
            public uint SeqNo;
            public int Domain;
            public int Number;
            public string Type;
            public long TimeStamp;
            public string[] Arguments;
        }

        private class User
        {
            public string Name;
            public string Application;
            public string Location;
            public string Alias;
        }

        private class Subscription
        {
            public uint Cookie;
            public StandInCommServer Session;
            public string Url;
            public string Prop;
            public string PropArg;
            public Action<RobEventData> Callback;
        }

        /// <summary>
        /// A controller whose file system (HOME, TEMP, BACKUP, ...) lies below folder.
        /// </summary>
        public StandInController(string folder)
        {
            Folder = Path.GetFullPath(folder);
            foreach (var dir in new[] { "HOME", "TEMP", "BACKUP", "INTERNAL", "SYSTEM", "RELEASE" })
                Directory.CreateDirectory(Path.Combine(Folder, dir));
            WriteEventLogDomains();
            WriteDefault(Path.Combine("SYSTEM", "users.txt"), "Default User;robotics\nAdmin;robotics\n");
            WriteDefault(Path.Combine("SYSTEM", "options.txt"), "PaintWare\n");
            WriteDefault(Path.Combine("SYSTEM", "EIO.cfg"), DefaultEio);
            WriteDefault(Path.Combine("SYSTEM", "MOC.cfg"), DefaultMoc);
            WriteDefault(Path.Combine("SYSTEM", "PROC.cfg"), DefaultProc);
            _record = new RobNetscanController
            {
                NetscanId = NetscanId,
                CtrlId = "StandIn-1",
                SystemId = Guid.NewGuid().ToString(),
                SystemName = "StandIn",
                ControllerName = "StandIn",
                HostName = "localhost",
                IPAddress = "127.0.0.1",
                MacAddress = string.Empty,
                Type = RobCtrlType.RC,
                LocationType = RobCtrlLocation.Local,
                Level = RobCtrlLevel.SystemLevel,
                Availability = RobCtrlAvailability.CtrlAvailable,
                VCSystemPath = Folder,
                RobotWareVersion = new Version(6, 15, 0, 0),
                VersionName = "6.15.00",
                CompatibilityRevision = 0
            };
        }

        public string Folder { get; }

        /// <summary>
        /// The event log's domains (RELEASE/language/en/Controller/Elog/elog_domains.xml), the
        /// texts of the messages the controller writes in the Operational and IO domains
        /// (elogtext_1.xml, elogtext_7.xml beside it) and the text registry that points at them
        /// (INTERNAL/elogtext_registry.xml), as a controller keeps them.
        /// </summary>
        private void WriteEventLogDomains()
        {
            string[] names = { "Common", "Operational", "System", "Hardware", "Program", "Motion", "Operator", "IO & Communication", "User", "", "Internal", "Process", "Configuration", "Paint", "", "RAPID" };
            string elogFolder = Path.Combine(Folder, "RELEASE", "language", "en", "Controller", "Elog");
            Directory.CreateDirectory(elogFolder);
            File.WriteAllText(Path.Combine(elogFolder, "elog_domains.xml"), "<elog_domains xmlns=\"urn:dravevio-robotics-elog-domains\">"
                + string.Concat(names.Select((n, i) => n.Length == 0 ? "" : $"<domain id=\"{i}\">{n.Replace("&", "&amp;")}</domain>")) + "</elog_domains>");
            File.WriteAllText(Path.Combine(elogFolder, "elogtext_1.xml"), ElogTexts(1,
                "<Message number=\"15\"><Title>Program stopped in task <arg format=\"%s\" ordinal=\"1\"/></Title><Description>Task <arg format=\"%s\" ordinal=\"1\"/> stopped in module <arg format=\"%s\" ordinal=\"2\"/>.</Description><Actions>Start the program again.</Actions></Message>"));
            File.WriteAllText(Path.Combine(elogFolder, "elogtext_7.xml"), ElogTexts(7,
                "<Message number=\"1058\"><Title>Signal <arg format=\"%s\" ordinal=\"1\"/> not ready</Title><Description>The IO signal <arg format=\"%s\" ordinal=\"1\"/> did not become ready in time.</Description><Causes>The device that sets the signal is off.</Causes><Actions>Check the device.</Actions></Message>"));
            string prepath = Path.Combine(Folder, "RELEASE", "language").Replace('\\', '/') + "/";
            File.WriteAllText(Path.Combine(Folder, "INTERNAL", "elogtext_registry.xml"), "<elogtext_registry xmlns=\"urn:dravevio-robotics-registry-elog-text\">"
                + string.Concat(new[] { 1, 7 }.Select(d => $"<entry domain_no=\"{d}\" min=\"0\" max=\"9999\" prepath=\"{prepath}\" postpath=\"/Controller/Elog/elogtext_{d}.xml\"/>"))
                + "</elogtext_registry>");
        }

        private static string ElogTexts(int domain, string messages) => $"<ElogTexts><Domain number=\"{domain}\">{messages}</Domain></ElogTexts>";

        /// <summary>
        /// Writes a file of the controller's own data below its folder unless it is there.
        /// </summary>
        private void WriteDefault(string relativePath, string text)
        {
            string path = Path.Combine(Folder, relativePath);
            if (!File.Exists(path))
                File.WriteAllText(path, text);
        }

        private const string DefaultEio = "EIO:CFG_1.0:6:1::\n#\nEIO_SIGNAL:\n\n      -Name \"doReady\" -SignalType \"DO\" -Device \"d652\" -DeviceMap \"0\"\n\n"
            + "      -Name \"doHomePos\" -SignalType \"DO\" -Device \"d652\" -DeviceMap \"1\"\n";

        private const string DefaultMoc = "MOC:CFG_1.0:6:0::\n#\nMECHANICAL_UNIT:\n\n      -name \"ROB_1\" -use_robot \"ROB_1\" -allow_move_of_user_frame\n"
            + "#\nROBOT_SERIAL_NUMBER:\n\n      -name \"ROB_1\" -robot_serial_number_high_part \"5400\"\\\n      -robot_serial_number_low_part 12345\n";

        private const string DefaultProc = "PROC:CFG_1.0:6:0::\n#\nPW_SERVICES_CONFIG:\n\n"
            + "      -name \"ProgramDirectory\" -value \"HOME:Programs\"\n      -name \"MaterialAliasFile\" -value \"HOME:alias/material.map\"\n"
            + "      -name \"ProgramAliasFile\" -value \"HOME:alias/program.map\"\n      -name \"ProgramIndexFile\" -value \"HOME:alias/segments.map\"\n"
            + "      -name \"OptionAliasFile\" -value \"HOME:alias/option.map\"\n      -name \"BrushMapFormula\" -value \"Material\"\n"
            + "      -name \"ProdLogSize\" -value \"0\"\n";

        public string SystemId => _record.SystemId;

        #region Set-up and the operator's side

        /// <summary>
        /// Declares a RAPID persistent, e.g. "T_ROB1", "MainModule", "reg1", "0"; its data type is
        /// dataType, else bool for TRUE/FALSE, string for a quoted value and num for any other; an
        /// array where dimensions are given, e.g. 2, 3 for a 2 by 3 array.
        /// </summary>
        public void DeclareRapidData(string task, string module, string name, string value, string dataType = null, params int[] dimensions)
        {
            if (dataType == null)
                dataType = value == "TRUE" || value == "FALSE" ? "bool" : value.StartsWith("\"") ? "string" : "num";
            lock (_lock)
            {
                _rapidData[RapidUrl(task, module, name)] = value;
                _rapidTypes[RapidUrl(task, module, name)] = dataType;
                _rapidDimensions[RapidUrl(task, module, name)] = dimensions;
            }
        }

        /// <summary>
        /// Declares an IO signal; type is DI, DO, GI, GO, AI or AO.
        /// </summary>
        public void AddSignal(string name, string type, double value = 0)
        {
            lock (_lock)
                _signals[name] = new Signal { Type = type.ToUpperInvariant(), Value = value };
        }

        /// <summary>
        /// Writes an event log message as the controller's own software would; type is
        /// Information, Warning or Error.
        /// </summary>
        public void WriteEventLog(int domain, int number, string type, params string[] arguments)
        {
            uint seqNo;
            lock (_lock)
            {
                seqNo = _nextSeqNo++;
                // The common log (domain 0) holds every message besides its own domain.
                foreach (int logDomain in new[] { 0, domain }.Distinct())
                {
                    if (!_eventLog.TryGetValue(logDomain, out var list))
                        _eventLog[logDomain] = list = new List<LogMessage>();
                    list.Add(new LogMessage
                    {
                        SeqNo = seqNo,
                        Domain = domain,
                        Number = number,
                        Type = type,
                        TimeStamp = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds,
                        Arguments = arguments
                    });
                }
            }
            Raise("/EVENTLOGS", "ChangeCount", null, "-SeqNo " + seqNo);
        }

        /// <summary>
        /// Turns the operating mode key: "auto", "manr" (manual reduced speed) or "manf".
        /// </summary>
        public void SetOperatingMode(string mode)
        {
            lock (_lock)
                _mode = mode;
            Raise("", "Mode", null, mode);
        }

        /// <summary>
        /// Takes the network to the controller down or up again: every connection is told, as
        /// its transport would tell it.
        /// </summary>
        public void SetNetworkUp(bool up)
        {
            List<StandInCommServer> sessions;
            lock (_lock)
                sessions = _sessions.ToList();
            foreach (var session in sessions)
                session.SetConnected(up);
        }

        /// <summary>
        /// Whether RAPID runs: "on" once started, "off" once stopped.
        /// </summary>
        public string CycleOn
        {
            get
            {
                lock (_lock)
                    return _cycleOn;
            }
        }

        /// <summary>
        /// Raised with CycleOn's new value once RAPID has started or stopped: the controller's other
        /// interface (RWS, stubs/Rw6Controller) follows it.
        /// </summary>
        public event Action<string> CycleOnChanged;

        /// <summary>
        /// The number of connections that are open.
        /// </summary>
        public int ConnectionCount
        {
            get
            {
                lock (_lock)
                    return _sessions.Count;
            }
        }

        #endregion

        #region Netscan

        public uint GetNetscanIdFromSystemId(string systemId)
        {
            return Guid.TryParse(systemId?.TrimStart('/'), out Guid id) && id == Guid.Parse(_record.SystemId) ? NetscanId : 0;
        }

        public uint GetNetscanIdFromUrl(string url)
        {
            url = (url ?? string.Empty).TrimStart('/');
            return GetNetscanIdFromSystemId(url) != 0 || url == _record.IPAddress || string.Equals(url, _record.HostName, StringComparison.OrdinalIgnoreCase) ? NetscanId : 0;
        }

        public uint[] GetAllNetscanIds() => new[] { NetscanId };

        /// <summary>
        /// Only this controller answers; any other address is not found (0).
        /// </summary>
        public uint AddRemoteController(string ipAddress) => ipAddress == _record.IPAddress ? NetscanId : 0;

        public IRobNetscanController GetControllerInfoFromNetscanId(uint netscanId) => netscanId == NetscanId ? _record : null;

        public IRobNetscanController[] GetAllControllerInfos() => new IRobNetscanController[] { _record };

        public RobCtrlAvailability GetControllerAvailability(uint netscanId) => netscanId == NetscanId ? RobCtrlAvailability.CtrlAvailable : RobCtrlAvailability.CtrlRemoved;

        #endregion

        #region Connections and subscriptions

        internal StandInCommServer Connect(Action<bool> connectionStateChanged)
        {
            var session = new StandInCommServer(this, connectionStateChanged);
            lock (_lock)
                _sessions.Add(session);
            return session;
        }

        /// <summary>
        /// A closed connection ends the login of uid, and with it the masterships it held.
        /// </summary>
        internal void Disconnect(StandInCommServer session, uint uid)
        {
            lock (_lock)
            {
                _sessions.Remove(session);
                _subscriptions.RemoveAll(s => s.Session == session);
                if (_users.Remove(uid))
                {
                    foreach (var domain in _masters.Where(m => m.Value == uid).Select(m => m.Key).ToList())
                        ReleaseMaster(domain);
                }
            }
        }

        internal uint Subscribe(StandInCommServer session, string url, string prop, string propArg, Action<RobEventData> callback)
        {
            lock (_lock)
            {
                var sub = new Subscription { Cookie = _nextCookie++, Session = session, Url = LocalUrl(url), Prop = prop, PropArg = propArg ?? string.Empty, Callback = callback };
                _subscriptions.Add(sub);
                return sub.Cookie;
            }
        }

        internal bool Unsubscribe(uint cookie)
        {
            lock (_lock)
                return _subscriptions.RemoveAll(s => s.Cookie == cookie) > 0;
        }

        /// <summary>
        /// Delivers data to the subscriptions on url and prop (and propArg, when given), each on
        /// the thread pool as a transport would.
        /// </summary>
        private void Raise(string url, string prop, string propArg, string data)
        {
            List<Subscription> targets;
            lock (_lock)
            {
                targets = _subscriptions.Where(s => string.Equals(s.Url.TrimEnd('/'), url.TrimEnd('/'), StringComparison.OrdinalIgnoreCase)
                                                   && string.Equals(s.Prop, prop, StringComparison.OrdinalIgnoreCase)
                                                   && (propArg == null || s.PropArg.Contains(propArg))).ToList();
            }
            var ev = new RobEventData { Data = data, Status = 0, TimeStamp = DateTime.Now };
            foreach (var sub in targets)
                Task.Run(() => sub.Callback(ev));
        }

        #endregion

        #region Commands

        private static readonly int E_ServiceNotSupported = unchecked((int)RobHResult.SYS_CTRL_E_SERVICE_NOT_SUPPORTED);
        private static readonly int E_UnresolvedUrl = unchecked((int)RobHResult.SYS_CTRL_E_UNRESOLVED_URL);
        private static readonly int E_NoSuchSymbol = unchecked((int)RobHResult.SYS_CTRL_E_NO_SUCH_SYMBOL);
        private static readonly int E_InvalidArg = unchecked((int)RobHResult.SYS_CTRL_E_INVALIDARG);
        private static readonly int E_ResourceHeld = unchecked((int)RobHResult.SYS_CTRL_E_RESOURCE_HELD);
        private static readonly int E_ResourceNotHeld = unchecked((int)RobHResult.SYS_CTRL_E_RESOURCE_NOT_HELD);
        private static readonly int E_NotLoggedOn = unchecked((int)RobHResult.SYS_CTRL_E_NOT_LOGGED_ON);
        private static readonly int E_MasterReject = unchecked((int)RobHResult.SYS_CTRL_E_MASTER_REJECT);

        private static RobApiResult Ok(string data = "") => new RobApiResult(0, data);

        private static RobApiResult Error(int status, string data) => new RobApiResult(status, data);

        /// <summary>
        /// The controller path of a url the connection sent ("/{system id}/RAPID/..." gives
        /// "/RAPID/...").
        /// </summary>
        private string LocalUrl(string url)
        {
            url = url ?? string.Empty;
            string prefix = "/" + _record.SystemId;
            if (url.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                url = url.Substring(prefix.Length);
            return url;
        }

        private static string RapidUrl(string task, string module, string name) => "/RAPID/" + task + "/" + module + "/" + name;

        internal RobApiResult Execute(uint uid, string cmd, string url, string prop, string args)
        {
            url = LocalUrl(url).TrimEnd('/');
            bool get = cmd.StartsWith("get", StringComparison.OrdinalIgnoreCase);
            bool set = cmd.StartsWith("set", StringComparison.OrdinalIgnoreCase);
            string root = url.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() ?? string.Empty;
            lock (_lock)
            {
                if (url.Length == 0)
                    return ExecuteRoot(uid, get, set, prop, args);
                switch (root.ToUpperInvariant())
                {
                    case "DHROOT":
                        if (get && prop == "EnvironmentVar")
                            return EnvironmentVariable(args);
                        break;
                    case "RAPID":
                        return ExecuteRapid(uid, get, set, url, prop, args);
                    case "IOSYSTEM":
                        return ExecuteIO(get, set, url, prop, args);
                    case "EVENTLOGS":
                        return ExecuteEventLog(get, set, url, prop, args);
                    case "CONFIG":
                        if (get && prop == "Value")
                            return ReadConfiguration(url);
                        if (get && prop == "Childs")
                            return ConfigurationChildren(url);
                        if (get && prop == "SaveAs")
                            return SaveConfiguration(url, Arguments(args));
                        break;
                    case "MOTIONSYSTEM":
                        if (get && prop == "MechUnitsInfo")
                        {
                            var units = ReadConfigurationDomain("MOC", "MECHANICAL_UNIT");
                            return Ok(units.Count + string.Concat(units.Select(u => "\tname " + Arg(u, "name") + " mode Activated dm 1")));
                        }
                        if (get && prop == "MechUnit")
                            return Ok(ReadConfigurationDomain("MOC", "MECHANICAL_UNIT").Select(u => Arg(u, "name")).FirstOrDefault() ?? string.Empty);
                        break;
                }
            }
            return Error(E_ServiceNotSupported, cmd + " " + url + " " + prop);
        }

        private RobApiResult ExecuteRoot(uint uid, bool get, bool set, string prop, string args)
        {
            var a = Arguments(args);
            switch (prop)
            {
                case "LogonUser" when set:
                    string logonError = CheckUser(Arg(a, "name"), Arg(a, "pwd"));
                    if (logonError != null)
                        return Error(unchecked((int)(logonError == "name" ? RobHResult.SYS_CTRL_E_USER_NOT_EXIST : RobHResult.SYS_CTRL_E_WRONG_PASSW)), "-name " + Arg(a, "name"));
                    uint newUid = _nextUid++;
                    _users[newUid] = new User { Name = Arg(a, "name"), Application = Arg(a, "app"), Location = Arg(a, "loc"), Alias = Arg(a, "alias") };
                    return Ok("-Uid " + newUid);
                case "LogoffUser" when set:
                    uint.TryParse(Arg(a, "Uid"), out uint logoffUid);
                    if (!_users.Remove(logoffUid))
                        return Error(E_NotLoggedOn, "-Uid " + logoffUid);
                    foreach (var domain in _masters.Where(m => m.Value == logoffUid).Select(m => m.Key).ToList())
                        ReleaseMaster(domain);
                    return Ok();
                case "State" when get:
                    return Ok(_state);
                case "State" when set:
                    string newState = (args ?? string.Empty).Trim().ToLowerInvariant();
                    if (newState != "run" && newState != "stand_by")
                        return Error(E_InvalidArg, args);
                    if (newState == "run" && _mode != "auto")
                        return Error(unchecked((int)RobHResult.SYS_CTRL_E_MODE_REJECT), "Motors on from remote needs automatic mode");
                    _state = newState;
                    Raise("", "State", null, _state);
                    return Ok();
                case "Mode" when get:
                    return Ok(_mode);
                case "SystemClock" when get:
                    // The controller's clock is this machine's, in seconds since 1970.
                    return Ok("-time_t " + (long)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds);
                case "CtrlName" when get:
                    return Ok("-Name " + _record.ControllerName);
                case "CtrlID" when get:
                    return Ok("-ID " + _record.CtrlId);
                case "IsOptionPresent" when get:
                    // The installed options, one a line in SYSTEM/options.txt.
                    bool present = File.ReadAllLines(Path.Combine(Folder, "SYSTEM", "options.txt")).Any(l => l.Trim() == Arg(a, "Option"));
                    return Ok("-OptionPresent " + (present ? 1 : 0));
                case "StorageDevice2" when get:
                    return Ok(Path.Combine(Folder, "HOME").Replace('\\', '/') + ";4;0;1;1");
                case "RequestMaster2" when set:
                    return RequestMaster(uid, Arg(a, "Domain"));
                case "ReleaseMaster2" when set:
                    string releaseDomain = Arg(a, "Domain");
                    if (!_masters.TryGetValue(releaseDomain, out uint holder) || holder != uid)
                        return Error(E_ResourceNotHeld, "-Domain " + releaseDomain);
                    ReleaseMaster(releaseDomain);
                    return Ok();
                case "CurrentMaster2" when get:
                    string domainName = Arg(a, "Domain");
                    if (!_masters.TryGetValue(domainName, out uint master))
                        return Ok("-status NoMaster");
                    var user = _users[master];
                    return Ok($"-status HeldRemote -uid {master} -name \"{user.Name}\" -app \"{user.Application}\" -loc \"{user.Location}\" -alias \"{user.Alias}\"");
            }
            return Error(E_ServiceNotSupported, prop);
        }

        /// <summary>
        /// Checks a log-on against the users in SYSTEM/users.txt ("name;password" lines); the
        /// password comes encoded as "NN;" and NN characters shifted by 1, 2, 3, 1, ... followed by
        /// the rest in clear. Null when the user may log on, else "name" or "pwd".
        /// </summary>
        private string CheckUser(string name, string encodedPassword)
        {
            int sep = encodedPassword.IndexOf(';');
            if (sep < 0 || !int.TryParse(encodedPassword.Substring(0, sep), out int count))
                return "pwd";
            var password = new StringBuilder();
            string rest = encodedPassword.Substring(sep + 1);
            for (int i = 0; i < rest.Length; i++)
                password.Append(i < count ? (char)(rest[i] - (i % 3 + 1)) : rest[i]);
            var user = File.ReadAllLines(Path.Combine(Folder, "SYSTEM", "users.txt")).Select(l => l.Split(new[] { ';' }, 2))
                .FirstOrDefault(u => u.Length == 2 && u[0] == name);
            return user == null ? "name" : user[1] == password.ToString() ? null : "pwd";
        }

        /// <summary>
        /// An attribute of a configuration instance, /CONFIG/domain/type/instance/attribute, from
        /// SYSTEM/domain.cfg.
        /// </summary>
        private RobApiResult ReadConfiguration(string url)
        {
            var parts = url.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 5)
                return Error(E_UnresolvedUrl, url);
            var instances = ReadConfigurationDomain(parts[1], parts[2]);
            var instance = instances.FirstOrDefault(i => string.Equals(Arg(i, "name"), parts[3], StringComparison.OrdinalIgnoreCase))
                ?? (ulong.TryParse(parts[3], out ulong id) && id >= 1 && id <= (ulong)instances.Count ? instances[(int)id - 1] : null);
            if (instance == null || !instance.TryGetValue(parts[4], out string value))
                return Error(E_UnresolvedUrl, url);
            return Ok(value);
        }

        /// <summary>
        /// The children of /CONFIG (the domains, one SYSTEM/domain.cfg each), of a domain (its
        /// types) or of a type (its instances), as "name;type" rows.
        /// </summary>
        private RobApiResult ConfigurationChildren(string url)
        {
            var parts = url.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> names;
            if (parts.Length == 1)
                names = Directory.GetFiles(Path.Combine(Folder, "SYSTEM"), "*.cfg").Select(Path.GetFileNameWithoutExtension).ToList();
            else if (parts.Length == 2 && File.Exists(Path.Combine(Folder, "SYSTEM", parts[1] + ".cfg")))
                names = ReadConfigurationTypes(parts[1]).Keys.ToList();
            else if (parts.Length == 3 && ReadConfigurationTypes(parts[1]).TryGetValue(parts[2], out var instances))
                names = instances.Select(i => Arg(i, "name")).ToList();
            else
                return Error(E_UnresolvedUrl, url);
            string kind = new[] { "CfgDomain", "CfgType", "CfgInstance" }[parts.Length - 1];
            return Ok($"-noelts,all,mark,cc {names.Count},1,0,0" + string.Concat(names.Select(n => "\t" + n + ";" + kind)));
        }

        /// <summary>
        /// Saves a domain to a controller file (-File, "$TEMP/...", "(TEMP$)/..." or a path): "Types" its types,
        /// each attribute a string; "NormalEx" its instances, each followed by its id (its place in
        /// the type); "Internals" none.
        /// </summary>
        private RobApiResult SaveConfiguration(string url, Dictionary<string, string> args)
        {
            var parts = url.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2 || !File.Exists(Path.Combine(Folder, "SYSTEM", parts[1] + ".cfg")))
                return Error(E_UnresolvedUrl, url);
            var sb = new StringBuilder(parts[1] + ":CFG_1.0:6:0::\n");
            string mode = Arg(args, "Mode");
            foreach (var type in mode == "Internals" ? new Dictionary<string, List<Dictionary<string, string>>>() : ReadConfigurationTypes(parts[1]))
            {
                sb.Append("#\n" + type.Key + ":\n");
                if (mode == "Types")
                    foreach (string attribute in type.Value.SelectMany(i => i.Keys).Distinct(StringComparer.OrdinalIgnoreCase))
                        sb.Append($"      -name \"{attribute}\" -type 1 -number 1\n");
                else
                    for (int i = 0; i < type.Value.Count; i++)
                        sb.Append("      " + string.Join(" ", type.Value[i].Select(a => $"-{a.Key} \"{a.Value}\"")) + $"\n      -_public_id_{i + 1:X}\n");
            }
            string file = Arg(args, "File");
            foreach (var root in new[] { "TEMP", "HOME", "BACKUP" })
                foreach (var prefix in new[] { "$" + root + "/", "(" + root + "$)/" })
                    if (file.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                        file = Path.Combine(Folder, root, file.Substring(prefix.Length));
            File.WriteAllText(file, sb.ToString());
            return Ok();
        }

        /// <summary>
        /// The instances of one type in a configuration file as the controller saves it.
        /// </summary>
        private List<Dictionary<string, string>> ReadConfigurationDomain(string domain, string type) =>
            ReadConfigurationTypes(domain).TryGetValue(type, out var instances) ? instances : new List<Dictionary<string, string>>();

        /// <summary>
        /// The types of a configuration file as the controller saves it, with their instances: a
        /// header line, then "TYPE:" lines each followed by instances of "-attribute value" pairs,
        /// one instance a line ("\" continues a line), a flag attribute without value being TRUE.
        /// </summary>
        private Dictionary<string, List<Dictionary<string, string>>> ReadConfigurationTypes(string domain)
        {
            var result = new Dictionary<string, List<Dictionary<string, string>>>(StringComparer.OrdinalIgnoreCase);
            string path = Path.Combine(Folder, "SYSTEM", domain + ".cfg");
            if (!File.Exists(path))
                return result;
            string currentType = null;
            foreach (string line in File.ReadAllText(path).Replace("\\\r\n", " ").Replace("\\\n", " ").Split('\n').Skip(1).Select(l => l.Trim()))
            {
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (!line.StartsWith("-") && line.EndsWith(":"))
                    result[currentType = line.TrimEnd(':')] = new List<Dictionary<string, string>>();
                else if (currentType != null)
                {
                    var instance = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (Match m in Regex.Matches(line, "-(\\w+)(?:\\s+(?:\"([^\"]*)\"|(?!-[A-Za-z_])(\\S+)))?"))
                        instance[m.Groups[1].Value] = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Success ? m.Groups[3].Value : "TRUE";
                    result[currentType].Add(instance);
                }
            }
            return result;
        }

        /// <summary>
        /// Mastership is granted to a logged-on user in automatic mode when nobody else holds it.
        /// </summary>
        private RobApiResult RequestMaster(uint uid, string domain)
        {
            if (!_users.ContainsKey(uid))
                return Error(E_NotLoggedOn, "-Uid " + uid);
            if (_mode != "auto")
                return Error(E_MasterReject, "Mastership from remote needs automatic mode");
            if (_masters.TryGetValue(domain, out uint holder))
                return holder == uid ? Ok() : Error(E_ResourceHeld, "-Domain " + domain + " -Uid " + holder);
            _masters[domain] = uid;
            Raise("", "CurrentMasterUid", "-Domain " + domain, $"-Uid {uid} -Status HeldRemote");
            return Ok();
        }

        private void ReleaseMaster(string domain)
        {
            _masters.Remove(domain);
            Raise("", "CurrentMasterUid", "-Domain " + domain, "-Uid 0 -Status NoMaster");
        }

        private RobApiResult EnvironmentVariable(string name)
        {
            name = (name ?? string.Empty).Trim().ToUpperInvariant();
            switch (name)
            {
                case "HOME":
                case "TEMP":
                case "BACKUP":
                case "INTERNAL":
                case "SYSTEM":
                case "RELEASE":
                    return Ok(Path.Combine(Folder, name).Replace('\\', '/'));
            }
            return Error(E_UnresolvedUrl, "/DHROOT/" + name);
        }

        private RobApiResult ExecuteRapid(uint uid, bool get, bool set, string url, string prop, string args)
        {
            if (get && prop == "Childs" && string.Equals(url, "/RAPID", StringComparison.OrdinalIgnoreCase))
            {
                var tasks = _rapidData.Keys.Select(k => k.Split('/')[2]).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
                return Ok($"-noelts,all,mark,cc {tasks.Count},1,0,0" + string.Concat(tasks.Select(t => "\t" + t + ";RapidTaskNM")));
            }
            if (get && prop == "CycleOn" && string.Equals(url, "/RAPID", StringComparison.OrdinalIgnoreCase))
                return Ok("-CycleOn " + _cycleOn);
            if (set && (prop == "Start" || prop == "Stop") && string.Equals(url, "/RAPID", StringComparison.OrdinalIgnoreCase))
            {
                // A program start from remote needs automatic mode; a stop is always taken.
                if (prop == "Start" && _mode != "auto")
                    return Error(unchecked((int)RobHResult.SYS_CTRL_E_MODE_REJECT), "Program start from remote needs automatic mode");
                _cycleOn = prop == "Start" ? "on" : "off";
                Raise("/RAPID", "CycleOnSub", null, "-CycleOn " + _cycleOn);
                CycleOnChanged?.Invoke(_cycleOn);
                return Ok();
            }
            if (get && prop == "SymbolProperties" && string.Equals(url, "/RAPID", StringComparison.OrdinalIgnoreCase))
            {
                // A persistent declared in the module: PER;named;-;local;type url;type;dimensions;read only;-;-;size of each dimension
                string symbol = LocalUrl((args ?? string.Empty).Trim());
                // The atomic types the declared data use: ATM;named;-;value type;type url;type;-;-;key
                if (_rapidTypes.Values.Any(t => string.Equals("/RAPID/" + t, symbol, StringComparison.OrdinalIgnoreCase)))
                    return Ok($"ATM;1;0;1;{symbol};{symbol.Substring("/RAPID/".Length)};0;0;0");
                if (!_rapidTypes.TryGetValue(symbol, out string dataType))
                    return Error(E_NoSuchSymbol, symbol);
                int[] dimensions = _rapidDimensions.TryGetValue(symbol, out int[] d) ? d : new int[0];
                return Ok($"PER;1;0;0;/RAPID/{dataType};{dataType};{dimensions.Length};0;0;0" + string.Concat(dimensions.Select(n => ";" + n)));
            }
            if (prop != "Value" && prop != "Value2")
                return Error(E_ServiceNotSupported, url + " " + prop);
            if (!_rapidData.ContainsKey(url))
                return Error(E_NoSuchSymbol, url);
            if (get)
                return Ok(_rapidData[url]);
            if (!set)
                return Error(E_ServiceNotSupported, url + " " + prop);
            if (!_masters.TryGetValue("RAPID", out uint holder) || holder != uid)
                return Error(E_ResourceNotHeld, "RAPID");
            string value = prop == "Value2" ? Arguments(args).TryGetValue("data", out var v) ? v : args : args;
            _rapidData[url] = value.Trim();
            Raise(url, "Value", null, _rapidData[url]);
            return Ok();
        }

        private RobApiResult ExecuteIO(bool get, bool set, string url, string prop, string args)
        {
            if (get && prop == "SignalSearch")
                return SearchSignals(args);
            if (get && prop == "Childs" && string.Equals(url, "/IOSYSTEM/IOSIGNALS", StringComparison.OrdinalIgnoreCase))
                return Ok($"-noelts,all,mark,cc {_signals.Count},1,0,0" + string.Concat(_signals.Select(kv => "\t" + kv.Key + ";IOSig" + kv.Value.Type)));
            const string signalsUrl = "/IOSYSTEM/IOSIGNALS/";
            if (!url.StartsWith(signalsUrl, StringComparison.OrdinalIgnoreCase))
                return Error(E_ServiceNotSupported, url + " " + prop);
            string name = url.Substring(signalsUrl.Length);
            if (!_signals.TryGetValue(name, out var signal))
                return Error(E_UnresolvedUrl, url);
            switch (prop)
            {
                case "Prop" when get:
                    string v = Format(signal);
                    return Ok($"-Value {Kind(signal)}/u/0/0/{v}/0/0/{v}/{(int)RobIOSignalValueQuality.Good}");
                case "Value" when get:
                    return Ok(Format(signal));
                case "Value" when set:
                    return WriteSignal(name, signal, args.Trim());
                case "Write" when set:
                case "Write2" when set:
                case "WriteInputAsPhysical" when set:
                    var a = Arguments(args.Substring(args.IndexOf(' ') + 1));
                    string mode = Arg(a, "Mode");
                    string value = mode == "InvV" ? (signal.Value == 0 ? "1" : "0") : Arg(a, "Value");
                    return WriteSignal(name, signal, value);
            }
            return Error(E_ServiceNotSupported, url + " " + prop);
        }

        private RobApiResult WriteSignal(string name, Signal signal, string value)
        {
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                return Error(E_InvalidArg, value);
            signal.Value = d;
            Raise("/IOSYSTEM/IOSIGNALS/" + name, "StateAndValue", null, $"-V {Kind(signal)}/u/0/0/{Format(signal)}/{(int)RobIOSignalValueQuality.Good}");
            return Ok();
        }

        private static string Kind(Signal s) => s.Type == "AI" || s.Type == "AO" ? "A" : "D";

        private static string Format(Signal s) => Kind(s) == "A" ? s.Value.ToString("G8", CultureInfo.InvariantCulture) : ((uint)s.Value).ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// All signals that the first filter (-Name as a pattern, -Type as a bit set of
        /// RobIOSignalType) lets through, in one page.
        /// </summary>
        private RobApiResult SearchSignals(string args)
        {
            string filter = args.Contains("\t") ? args.Substring(args.IndexOf('\t') + 1) : string.Empty;
            var a = Arguments(filter);
            int.TryParse(Arg(a, "Method"), out int method);
            var found = _signals.Where(kv =>
                ((method & (int)RobIOSignalSearchMethod.ByName) == 0 || Regex.IsMatch(kv.Key, "^" + Arg(a, "Name") + "$", RegexOptions.IgnoreCase))
                && ((method & (int)RobIOSignalSearchMethod.ByType) == 0 || (int.Parse(Arg(a, "Type")) & (int)Enum.Parse(typeof(RobIOSignalType), kv.Value.Type)) != 0)).ToList();
            var sb = new StringBuilder($"-noelts,all,mark,cc {found.Count},1,0,0");
            foreach (var kv in found)
            {
                string v = Format(kv.Value);
                sb.Append($"\t{kv.Key};IOSig{kv.Value.Type};u;{(int)RobIOSignalValueQuality.Good};0;0;{v};0;0;{v};;0");
            }
            return Ok(sb.ToString());
        }

        private RobApiResult ExecuteEventLog(bool get, bool set, string url, string prop, string args)
        {
            var parts = url.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 1)
            {
                if (set && prop == "ClearLog")
                {
                    _eventLog.Clear();
                    return Ok();
                }
                if (get && prop == "Childs")
                    return Ok($"-noelts,all,mark,cc {_eventLog.Count},1,0,0" + string.Concat(_eventLog.Keys.Select(d => "\t" + d + ";ElogDomain")));
                return Error(E_ServiceNotSupported, url + " " + prop);
            }
            if (!int.TryParse(parts[1], out int domain))
                return Error(E_UnresolvedUrl, url);
            _eventLog.TryGetValue(domain, out var list);
            list = list ?? new List<LogMessage>();
            switch (prop)
            {
                case "NoOfEvents" when get:
                    return Ok("-NoOfEvents " + list.Count);
                case "ClearLog" when set:
                    _eventLog.Remove(domain);
                    return Ok();
                case "Log" when get:
                    var a = Arguments(args);
                    uint.TryParse(Arg(a, "GTSeqNo"), out uint after);
                    int.TryParse(Arg(a, "MaxNoMess"), out int max);
                    var messages = list.Where(m => m.SeqNo > after).ToList();
                    var page = max > 0 ? messages.Take(max).ToList() : messages;
                    var sb = new StringBuilder($"-NoMess,All {page.Count},{(page.Count == messages.Count ? 1 : 0)}");
                    foreach (var m in page)
                        sb.Append($"\t-SQN {m.SeqNo} -Domain {m.Domain} -Number {m.Number} -TimeStamp {m.TimeStamp} -Type {m.Type} -Params {string.Join(",", m.Arguments)}");
                    return Ok(sb.ToString());
            }
            return Error(E_ServiceNotSupported, url + " " + prop);
        }

        /// <summary>
        /// "-Key value -Key2 \"quoted value\"" as a dictionary.
        /// </summary>
        private static Dictionary<string, string> Arguments(string args)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match m in Regex.Matches(args ?? string.Empty, "-(\\w+)\\s+(\"([^\"]*)\"|[^\\s]*)"))
                result[m.Groups[1].Value] = m.Groups[3].Success ? m.Groups[3].Value : m.Groups[2].Value;
            return result;
        }

        private static string Arg(Dictionary<string, string> args, string key) => args.TryGetValue(key, out var v) ? v : string.Empty;

        #endregion
    }
}
