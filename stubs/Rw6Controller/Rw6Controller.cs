// Stand-in for an RW6 robot controller's web service (a device, not rebuilt). It keeps a plain
// device model - IO signals, RAPID data and program execution, the paint command, job queue,
// cavities, cycle state and material change engine state - and serves it the way the RobApi2
// clients (065/100) read it: XHTML replies, log-in by Basic credentials answered with a session
// cookie, subscription groups, and a /poll websocket that carries the change events. It listens on
// 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;
using HttpListenerRequest = WebSocketSharp.Net.HttpListenerRequest;
using HttpListenerResponse = WebSocketSharp.Net.HttpListenerResponse;

namespace Rw6StandIn
{
    public class Rw6Controller : IDisposable
    {
        /// <summary>Name of the session cookie; the clients hand it on to the websocket.</summary>
        public const string SessionCookie = "ABBCX";

        private static readonly XNamespace X = "http://www.w3.org/1999/xhtml";

        private readonly string _user;
        private readonly string _password;
        private readonly object _lock = new object();
        private readonly List<Action> _outbox = new List<Action>();
        private readonly Dictionary<string, Poll> _sessions = new Dictionary<string, Poll>();
        private readonly Dictionary<string, Group> _groups = new Dictionary<string, Group>();
        private readonly Dictionary<string, string[]> _signals = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, RapidData> _data = new Dictionary<string, RapidData>(StringComparer.OrdinalIgnoreCase);
        private readonly List<int[]> _cavities = new List<int[]>();
        private readonly List<int[]> _queue = new List<int[]>();
        private readonly List<string[]> _commandResults = new List<string[]>();
        private string _execution = "stopped";
        private string _cyclestate = "idle";
        private int _groupIds, _serials, _queueIds;
        private HttpServer _server;

        public Rw6Controller(string user, string password)
        {
            _user = user;
            _password = password;
        }

        public int Port { get; private set; }

        /// <summary>host:port as the clients take it.</summary>
        public string Host => "127.0.0.1:" + Port;

        /// <summary>An IO signal; type as the controller names it (DI, DO, AI, AO, GI, GO).</summary>
        public void AddSignal(string name, string type, string value)
        {
            lock (_lock) _signals[name] = new[] { name, type, value, "not simulated" };
        }

        /// <summary>A RAPID data symbol; symtyp is var, per or con.</summary>
        public void AddRapidData(string task, string module, string name, string symtyp, string dattyp, string value)
        {
            var d = new RapidData { Task = task, Module = module, Name = name, SymTyp = symtyp, DatTyp = dattyp, Value = value };
            lock (_lock) _data[d.Path] = d;
        }

        public void AddCavity(int no, int material)
        {
            lock (_lock) _cavities.Add(new[] { no, material, 0 });
        }

        public void Start(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            _server = new HttpServer(IPAddress.Loopback, port);
            _server.AuthenticationSchemes = WebSocketSharp.Net.AuthenticationSchemes.Basic;
            _server.Realm = "RW6 stand-in";
            _server.UserCredentialsFinder = id => id.Name == _user ? new WebSocketSharp.Net.NetworkCredential(_user, _password) : null;
            _server.OnGet += (s, e) => Handle(e, "GET");
            _server.OnPost += (s, e) => Handle(e, "POST");
            _server.OnPut += (s, e) => Handle(e, "PUT");
            _server.OnDelete += (s, e) => Handle(e, "DELETE");
            _server.AddWebSocketService("/poll", () => new Poll(this));
            _server.Start();
            Port = port;
        }

        public void Dispose()
        {
            _server?.Stop();
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            using (var controller = new Rw6Controller(args.Length > 1 ? args[1] : "Default User", args.Length > 2 ? args[2] : "robotics"))
            {
                controller.AddSignal("diStart", "DI", "0");
                controller.AddSignal("doReady", "DO", "1");
                controller.AddRapidData("T_ROB1", "pntloop", "nProgramIndex", "per", "num", "0");
                controller.AddRapidData("T_ROB1", "pntloop", "nMaterialIndex", "per", "num", "0");
                controller.AddRapidData("T_ROB1", "pntloop", "nOption1", "per", "num", "0");
                controller.AddRapidData("T_ROB1", "pntloop", "stProgramModule", "per", "string", "\"\"");
                controller.AddCavity(1, 0);
                controller.Start(port);
                Console.WriteLine("RW6 controller stand-in on http://" + controller.Host + " (Enter stops it)");
                Console.ReadLine();
            }
        }

        #region HTTP

        private void Handle(HttpRequestEventArgs e, string method)
        {
            var req = e.Request;
            string raw = req.RawUrl;
            int q = raw.IndexOf('?');
            string path = Uri.UnescapeDataString(Regex.Replace(q < 0 ? raw : raw.Substring(0, q), "/+", "/").Trim('/'));
            var query = ParseForm(q < 0 ? "" : raw.Substring(q + 1));
            string action = query.Where(p => p.Key == "action").Select(p => p.Value).FirstOrDefault();
            var form = ParseForm(new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd());

            string session = LogIn(req, e.Response);

            Reply reply;
            lock (_lock)
            {
                try
                {
                    reply = Route(method, path, action, form, session);
                }
                catch (Exception ex)
                {
                    reply = Error(500, ex.Message);
                }
            }
            e.Response.StatusCode = reply.Status;
            if (reply.Body != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(reply.Body);
                e.Response.ContentType = "application/xhtml+xml;v=2.0";
                e.Response.ContentLength64 = bytes.Length;
                e.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            Flush();
        }

        /// <summary>
        /// The server lets only requests with the user's Basic credentials through; the first one
        /// of a client opens a session, named by the cookie its websocket has to bring.
        /// </summary>
        private string LogIn(HttpListenerRequest req, HttpListenerResponse res)
        {
            var cookie = req.Cookies[SessionCookie];
            string id = Guid.NewGuid().ToString("N");
            lock (_lock)
            {
                if (cookie != null && _sessions.ContainsKey(cookie.Value))
                {
                    return cookie.Value;
                }
                _sessions[id] = null;
            }
            res.SetCookie(new WebSocketSharp.Net.Cookie(SessionCookie, id, "/"));
            return id;
        }

        private Reply Route(string method, string path, string action, List<KeyValuePair<string, string>> form, string session)
        {
            string[] parts = path.Split('/');
            string first = parts[0].ToLowerInvariant();
            if (first == "subscription")
            {
                return Subscription(method, parts, form, session);
            }
            if (path.Length == 0)
            {
                return Ok(Doc("controller", A("rw", "rw")));
            }
            if (first == "logout")
            {
                _sessions.Remove(session);
                return new Reply(204, null);
            }
            if (path.Equals("ctrl/$IS_STARTUP_READY", StringComparison.OrdinalIgnoreCase))
            {
                return Ok(Doc("ctrl", Ul(Li("ctrl-identity-info", "$IS_STARTUP_READY", "ctrl/$IS_STARTUP_READY", Span("value", "YES")))));
            }
            if (first != "rw" || parts.Length < 2)
            {
                return Error(404, "no such resource");
            }
            string area = parts[1].ToLowerInvariant() + (parts.Length > 2 ? "/" + parts[2].ToLowerInvariant() : "");
            string rest = string.Join("/", parts.Skip(3));
            switch (area)
            {
                case "iosystem/signals":
                    return Signals(method, rest, action, form);
                case "rapid/symbols":
                    return Symbols(method, action, form);
                case "rapid/symbol":
                    return Symbol(method, string.Join("/", parts.Skip(4)), parts.Length > 3 ? parts[3].ToLowerInvariant() : "", action, form);
                case "rapid/execution":
                    return Execution(method, action);
                case "paint/cyclestate":
                    return Show(action, "rw/paint/cyclestate", "/rw/paint/cyclestate;state", () => Ok(Doc("cyclestate", Self("rw/paint/cyclestate"), Ul(CyclestateLi()))));
                case "paint/mcenginestate":
                    // A material change here completes within its command: the engine is idle whenever asked.
                    return Show(action, "rw/paint/mcenginestate", "/rw/paint/mcenginestate;state", () => Ok(Doc("mcenginestate", Self("rw/paint/mcenginestate"),
                        Ul(Li("mcenginestate", "mcenginestate", "rw/paint/mcenginestate", Span("state", "idle"))))));
                case "paint/cavity":
                    return Show(action, "rw/paint/cavity", "/rw/paint/cavity", () => Ok(Doc("cavity", Self("rw/paint/cavity"), Ul(CavityLis()))));
                case "paint/queue":
                    return Show(action, "rw/paint/queue", "/rw/paint/queue", () => Ok(Doc("queue", Self("rw/paint/queue"), Ul(QueueLis()))));
                case "paint/command":
                    return Command(method, action, form);
                default:
                    return Error(404, "no such resource");
            }
        }

        /// <summary>
        /// GET of a resource gives its state with self and action links; GET with action=show
        /// gives its forms, always with the subscribe form whose field 1 names the event resource.
        /// </summary>
        private Reply Show(string action, string self, string subscribe, Func<Reply> state, params XElement[] forms)
        {
            if (action == "show")
            {
                return Ok(Doc(self, Form("subscribe", "subscription", Field("1", subscribe)), forms));
            }
            return state();
        }

        private Reply Signals(string method, string name, string action, List<KeyValuePair<string, string>> form)
        {
            if (name.Length == 0)
            {
                return Ok(Doc("signals", Self("rw/iosystem/signals"), Ul(_signals.Values.Select(s => SignalLi("ios-signal-li", s)))));
            }
            string[] signal;
            if (!_signals.TryGetValue(name, out signal))
            {
                return Error(404, "no such signal");
            }
            string href = "rw/iosystem/signals/" + signal[0];
            if (method == "POST" && action == "set")
            {
                string value = Value(form, "lvalue");
                if (!ValidSignalValue(signal[1], value))
                {
                    return Error(400, "invalid value for " + signal[0]);
                }
                signal[2] = value;
                Publish(href + ";state", Li("ios-signalstate-ev", signal[0], href + ";state", Span("lvalue", value), Span("lstate", signal[3])));
                return new Reply(204, null);
            }
            return Show(action, href, "/" + href + ";state",
                () => Ok(Doc(signal[0], Self(href), Ul(SignalLi("ios-signal", signal)))),
                Form("set", href + "?action=set", Field("lvalue", signal[2]), Field("lstate", signal[3])));
        }

        /// <summary>A digital signal takes 0 or 1, an analog one a number, a group one a whole number of 0 or more.</summary>
        private static bool ValidSignalValue(string type, string value)
        {
            if (value == null) return false;
            switch (char.ToUpperInvariant(type.Length > 0 ? type[0] : ' '))
            {
                case 'D': return value == "0" || value == "1";
                case 'A': return double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _);
                case 'G': return ulong.TryParse(value, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out _);
                default: return true;
            }
        }

        private Reply Symbols(string method, string action, List<KeyValuePair<string, string>> form)
        {
            if (method == "POST" && action == "search-symbols")
            {
                string block = (Value(form, "blockurl") ?? "RAPID").TrimEnd('/') + "/";
                var types = form.Where(p => p.Key == "symtyp").Select(p => p.Value).ToList();
                var found = _data.Values.Where(d => d.Path.StartsWith(block, StringComparison.OrdinalIgnoreCase)
                                                    && (types.Count == 0 || types.Contains(d.SymTyp)));
                return Ok(Doc("symbols", Ul(found.Select(d => SymbolLi("rap-symprop" + d.SymTyp + "-li", d)))));
            }
            if (action == "show")
            {
                return Ok(Doc("symbols", Form("search-symbols", "rw/rapid/symbols?action=search-symbols", Field("blockurl", "RAPID"))));
            }
            return Ok(Doc("symbols", Self("rw/rapid/symbols"), A("rw/rapid/symbols?action=show", "action")));
        }

        private Reply Symbol(string method, string path, string kind, string action, List<KeyValuePair<string, string>> form)
        {
            RapidData d;
            if (!_data.TryGetValue(path, out d))
            {
                return Error(404, "no such symbol");
            }
            if (kind == "properties")
            {
                return Ok(Doc(d.Path, Ul(SymbolLi("rap-symprop" + d.SymTyp, d))));
            }
            if (kind != "data")
            {
                return Error(404, "no such resource");
            }
            string href = "rw/rapid/symbol/data/" + d.Path;
            if (method == "POST" && action == "set")
            {
                string value = Value(form, "value");
                if (d.SymTyp == "con" || value == null)
                {
                    return Error(400, "symbol " + d.Path + " cannot be written");
                }
                d.Value = value;
                Publish(href + ";value", Li("rap-value-ev", d.Path, href + ";value"));
                return new Reply(204, null);
            }
            return Show(action, href, "/" + href + ";value",
                () => Ok(Doc(d.Path, Self(href), Ul(Li("rap-data", d.Path, href, Span("value", d.Value))))),
                Form("set", href + "?action=set", Field("value", d.Value)));
        }

        private Reply Execution(string method, string action)
        {
            if (method == "POST")
            {
                // The controller's RobApi1 side (stubs/RobotController) posts start and stop too, as it
                // starts and stops the program: one controller runs one program.
                switch (action)
                {
                    case "start":
                        SetExecution("running");
                        return new Reply(204, null);
                    case "stop":
                        SetExecution("stopped");
                        return new Reply(204, null);
                    case "resetpp":
                        // The program pointer moves only while the program is stopped.
                        return _execution == "running" ? Error(409, "the program is running") : new Reply(204, null);
                }
                return Error(400, "unknown action");
            }
            return Show(action, "rw/rapid/execution", "/rw/rapid/execution;ctrlexecstate",
                () => Ok(Doc("execution", Self("rw/rapid/execution"),
                    Ul(Li("rap-execution", "execution", "rw/rapid/execution", Span("ctrlexecstate", _execution), Span("cycle", "forever"))))),
                Form("start", "rw/rapid/execution?action=start", Field("regain", "continue")),
                Form("stop", "rw/rapid/execution?action=stop", Field("stopmode", "stop")),
                Form("resetpp", "rw/rapid/execution?action=resetpp"));
        }

        private Reply Command(string method, string action, List<KeyValuePair<string, string>> form)
        {
            if (method == "PUT" && action == "send")
            {
                int number;
                if (!int.TryParse(Value(form, "number"), out number))
                {
                    return Error(400, "number missing");
                }
                var args = Enumerable.Range(1, 10).Select(i => Value(form, "arg" + i.ToString("00")) ?? "0").ToArray();
                string serial = (++_serials).ToString();
                // The controller carries the command out after it has handed back the serial.
                Task.Delay(200).ContinueWith(t =>
                {
                    lock (_lock)
                    {
                        string data;
                        int result = Execute(number, args, out data);
                        var entry = new[] { serial, result.ToString(), data };
                        _commandResults.Add(entry);
                        Publish("rw/paint/command;result", Li("commandresult-entry", "result-" + serial, "rw/paint/command;result",
                            Span("serial", entry[0]), Span("result", entry[1]), Span("data", entry[2])));
                    }
                    Flush();
                });
                return Ok(Doc("command", Ul(Li("paint-command-serial", "serial", "rw/paint/command", Span("serial", serial)))));
            }
            return Show(action, "rw/paint/command", "/rw/paint/command;result",
                () => Ok(Doc("command", Self("rw/paint/command"),
                    Ul(_commandResults.Select(r => Li("command", "command-" + r[0], "rw/paint/command/" + r[0], Span("serial", r[0]), Span("result", r[1]), Span("data", r[2])))))),
                Form("send", "rw/paint/command?action=send", Field("number", "0")));
        }

        /// <summary>
        /// The paint commands this stand-in carries out; others answer UnknownCommand (-2).
        /// </summary>
        private int Execute(int number, string[] args, out string data)
        {
            data = number.ToString();
            int[] a = args.Select(s => { int v; int.TryParse(s, out v); return v; }).ToArray();
            switch (number)
            {
                case 102: // stop execution
                    SetExecution("stopped");
                    return 0;
                case 103: // start/continue execution
                    SetExecution("running");
                    return 0;
                case 104: // cancel program
                    SetCyclestate("idle");
                    return 0;
                case 400: // execute program
                    SetCyclestate("in_module");
                    return 0;
                case 401: // load material args: material, force, cavity
                    var cavity = _cavities.FirstOrDefault(c => c[0] == (a[2] == 0 ? 1 : a[2]));
                    if (cavity == null)
                    {
                        return -5;
                    }
                    cavity[1] = a[0];
                    PublishCavities();
                    return 0;
                case 421: // queue append args: program, material, option 1-3, quantity
                    int id = ++_queueIds;
                    _queue.Add(new[] { id, a[5], a[0], a[1], a[2], a[3], a[4] });
                    data = id.ToString();
                    PublishQueue();
                    return 0;
                case 426: // queue delete args: id
                    if (_queue.RemoveAll(e => e[0] == a[0]) == 0)
                    {
                        return -5;
                    }
                    PublishQueue();
                    return 0;
                case 428: // queue clear
                    _queue.Clear();
                    PublishQueue();
                    return 0;
                case 780: // set accumulated volume args: program, material, volume
                    return double.TryParse(args[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double volume) ? 0 : -5;
                default:
                    return -2;
            }
        }

        private void SetExecution(string state)
        {
            _execution = state;
            Publish("rw/rapid/execution;ctrlexecstate", Li("rap-ctrlexecstate-ev", "execution", "rw/rapid/execution;ctrlexecstate", Span("ctrlexecstate", state)));
            // The paint loop reports its cycle state as RAPID starts or stops it.
            Publish("rw/paint/cyclestate;state", CyclestateLi());
        }

        private void SetCyclestate(string state)
        {
            _cyclestate = state;
            Publish("rw/paint/cyclestate;state", CyclestateLi());
        }

        private void PublishCavities()
        {
            Publish("rw/paint/cavity", CavityLis().ToArray());
        }

        private void PublishQueue()
        {
            Publish("rw/paint/queue", QueueLis().ToArray());
        }

        private XElement CyclestateLi()
        {
            return Li("cyclestate", "cyclestate", "rw/paint/cyclestate", Span("state", _cyclestate));
        }

        private IEnumerable<XElement> CavityLis()
        {
            return _cavities.Select(c => Li("cavity", "cavity-" + c[0], "rw/paint/cavity/" + c[0],
                Span("no", c[0]), Span("name", "gun" + c[0]), Span("material", c[1]), Span("cleaned", c[2]), Span("sequence", "")));
        }

        private IEnumerable<XElement> QueueLis()
        {
            yield return Li("queue", "/rw/paint/queue", "rw/paint/queue", Span("length", _queue.Count));
            foreach (var e in _queue)
            {
                yield return Li("queue-entry", "entry-" + e[0], "rw/paint/queue/" + e[0],
                    Span("id", e[0]), Span("quantity", e[1]), Span("program_index", e[2]), Span("material_index", e[3]),
                    Span("program_option_1", e[4]), Span("program_option_2", e[5]), Span("program_option_3", e[6]),
                    Span("material_option_1", 0), Span("material_option_2", 0), Span("material_option_3", 0), Span("protected", 0));
            }
        }

        #endregion

        #region Subscriptions

        /// <summary>
        /// POST creates a group for the session with resource 1, PUT adds a resource to a group,
        /// DELETE of subscription/{group}/{resource} takes it out.
        /// </summary>
        private Reply Subscription(string method, string[] parts, List<KeyValuePair<string, string>> form, string session)
        {
            if (method == "POST" && parts.Length == 1)
            {
                var group = new Group { Id = (++_groupIds).ToString(), Session = session };
                _groups[group.Id] = group;
                AddResources(group, form);
                return new Reply(201, Doc("subscription", A("/poll/" + group.Id, "self")));
            }
            Group g;
            if (parts.Length < 2 || !_groups.TryGetValue(parts[1], out g) || g.Session != session)
            {
                return Error(404, "no such subscription group");
            }
            if (method == "PUT")
            {
                AddResources(g, form);
                return new Reply(200, null);
            }
            if (method == "DELETE")
            {
                if (parts.Length == 2)
                {
                    _groups.Remove(g.Id);
                }
                else
                {
                    g.Keys.Remove(Key(string.Join("/", parts.Skip(2))));
                }
                return new Reply(200, null);
            }
            return Error(400, "unsupported");
        }

        private static void AddResources(Group group, List<KeyValuePair<string, string>> form)
        {
            int count;
            int.TryParse(Value(form, "resources"), out count);
            for (int i = 1; i <= count; i++)
            {
                string url = Value(form, i.ToString());
                if (url != null)
                {
                    group.Keys.Add(Key(url));
                }
            }
        }

        /// <summary>
        /// Queues an event document for the websocket of every group that subscribes the key; the
        /// documents go out in order once the lock is released.
        /// </summary>
        private void Publish(string key, params XElement[] resources)
        {
            string doc = Doc("event", Ul(resources));
            string k = Key(key);
            foreach (var group in _groups.Values.Where(g => g.Keys.Contains(k)))
            {
                Poll socket;
                if (_sessions.TryGetValue(group.Session, out socket) && socket != null)
                {
                    _outbox.Add(() => socket.Push(doc));
                }
            }
        }

        private void Flush()
        {
            lock (_outbox)
            {
                Action[] pending;
                lock (_lock)
                {
                    pending = _outbox.ToArray();
                    _outbox.Clear();
                }
                foreach (var send in pending)
                {
                    send();
                }
            }
        }

        private static string Key(string url)
        {
            url = Regex.Replace(url, "^[a-z]+://[^/]*", "", RegexOptions.IgnoreCase);
            return Regex.Replace(url, "/+", "/").Trim('/').ToLowerInvariant();
        }

        private bool Attach(string session, Poll socket)
        {
            lock (_lock)
            {
                if (session == null || !_sessions.ContainsKey(session))
                {
                    return false;
                }
                _sessions[session] = socket;
                return true;
            }
        }

        /// <summary>A closed websocket ends the session's subscription groups.</summary>
        private void Detach(string session, Poll socket)
        {
            lock (_lock)
            {
                if (session != null && _sessions.ContainsKey(session) && _sessions[session] == socket)
                {
                    _sessions[session] = null;
                    foreach (var id in _groups.Values.Where(g => g.Session == session).Select(g => g.Id).ToList())
                    {
                        _groups.Remove(id);
                    }
                }
            }
        }

        private class Poll : WebSocketBehavior
        {
            private readonly Rw6Controller _owner;
            private string _session;

            public Poll(Rw6Controller owner)
            {
                _owner = owner;
                Protocol = "robapi2_subscription";
                CookiesValidator = (request, response) =>
                {
                    _session = request[SessionCookie]?.Value;
                    return _owner.Attach(_session, this);
                };
            }

            protected override void OnClose(CloseEventArgs e)
            {
                _owner.Detach(_session, this);
            }

            internal void Push(string doc)
            {
                if (State == WebSocketState.Open)
                {
                    Send(doc);
                }
            }
        }

        private class Group
        {
            public string Id;
            public string Session;
            public readonly HashSet<string> Keys = new HashSet<string>();
        }

        private class RapidData
        {
            public string Task, Module, Name, SymTyp, DatTyp, Value;

            public string Path => "RAPID/" + Task + "/" + Module + "/" + Name;
        }

        #endregion

        #region XHTML

        private class Reply
        {
            public readonly int Status;
            public readonly string Body;

            public Reply(int status, string body)
            {
                Status = status;
                Body = body;
            }
        }

        private Reply Ok(string body)
        {
            return new Reply(200, body);
        }

        private Reply Error(int status, string message)
        {
            var doc = new XElement(X + "html", new XElement(X + "head", new XElement(X + "title", "error")),
                new XElement(X + "body", new XElement(X + "div", new XAttribute("class", "status"),
                    Span("code", -status), Span("msg", message))));
            return new Reply(status, doc.ToString(SaveOptions.DisableFormatting));
        }

        private string Doc(string title, params object[] state)
        {
            var doc = new XElement(X + "html",
                new XElement(X + "head", new XElement(X + "title", title), new XElement(X + "base", new XAttribute("href", "http://" + Host + "/"))),
                new XElement(X + "body", new XElement(X + "div", new XAttribute("class", "state"), state)));
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + doc.ToString(SaveOptions.DisableFormatting);
        }

        private static object[] Self(string href)
        {
            return new object[] { A(href, "self"), A(href + "?action=show", "action") };
        }

        private static XElement A(string href, string rel)
        {
            return new XElement(X + "a", new XAttribute("href", href), new XAttribute("rel", rel));
        }

        private static XElement Ul(IEnumerable<XElement> items)
        {
            return new XElement(X + "ul", items);
        }

        private static XElement Ul(params XElement[] items)
        {
            return new XElement(X + "ul", items);
        }

        private static XElement Li(string type, string title, string self, params XElement[] spans)
        {
            return new XElement(X + "li", new XAttribute("class", type), new XAttribute("title", title), A(self, "self"), spans);
        }

        private static XElement Span(string type, object value)
        {
            return new XElement(X + "span", new XAttribute("class", type), value.ToString());
        }

        private static XElement Form(string name, string action, params XElement[] fields)
        {
            return new XElement(X + "form", new XAttribute("name", name), new XAttribute("method", "post"), new XAttribute("action", action), fields);
        }

        private static XElement Field(string name, string value)
        {
            return new XElement(X + "input", new XAttribute("type", "hidden"), new XAttribute("name", name), new XAttribute("value", value));
        }

        private static XElement SignalLi(string type, string[] s)
        {
            return Li(type, s[0], "rw/iosystem/signals/" + s[0], Span("name", s[0]), Span("type", s[1]), Span("lvalue", s[2]), Span("lstate", s[3]));
        }

        private static XElement SymbolLi(string type, RapidData d)
        {
            var li = Li(type, d.Path, "rw/rapid/symbol/properties/" + d.Path,
                Span("name", d.Name), Span("symtyp", d.SymTyp), Span("named", "false"), Span("dattyp", d.DatTyp),
                Span("ndim", "0"), Span("local", "false"), Span("typurl", "RAPID/" + d.DatTyp), Span("symburl", d.Path));
            li.Add(A("rw/rapid/symbol/data/" + d.Path, "data"));
            return li;
        }

        private static List<KeyValuePair<string, string>> ParseForm(string text)
        {
            return text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split(new[] { '=' }, 2))
                .Select(p => new KeyValuePair<string, string>(Decode(p[0]), p.Length > 1 ? Decode(p[1]) : ""))
                .ToList();
        }

        private static string Decode(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        private static string Value(List<KeyValuePair<string, string>> form, string key)
        {
            return form.Where(p => p.Key == key).Select(p => p.Value).FirstOrDefault();
        }

        #endregion
    }
}
