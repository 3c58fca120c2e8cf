// Stand-in for a RobICI node, the JSON-RPC 2.0 service of an IPS process controller (a device,
// not rebuilt). It keeps a list of signals and a little system information, answers the methods
// RobICI.NET sends over TCP (Signal.List/Read/Write/Subscribe/Subscription, System.Hostname,
// System.IPAddress.Show/Set, System.Restart, Application.ModuleInfo), pushes the values of
// subscribed signals as "Signal" notifications, and announces itself with UDP datagrams the way
// RobICI.NET's discovery listens for them. It listens on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RobIciStandIn
{
    public class RobIciNode : IDisposable
    {
        public const int DefaultPort = 34981;

        /// <summary>The multicast group and port nodes announce themselves to.</summary>
        public static readonly IPEndPoint DiscoveryGroup = new IPEndPoint(IPAddress.Parse("239.255.189.43"), 18943);

        private readonly object _lock = new object();
        private readonly List<SignalData> _signals = new List<SignalData>();
        private readonly List<Client> _clients = new List<Client>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private readonly JObject _ip = new JObject(
            new JProperty("Interface", "wan"), new JProperty("Address", "127.0.0.1"), new JProperty("Mask", "255.0.0.0"),
            new JProperty("Gateway", ""), new JProperty("MAC-Address", "02:00:00:00:00:01"), new JProperty("StaticIP", true));
        private string _hostname;
        private int _rate = 200;
        private TcpListener _listener;
        private UdpClient _announcer;
        private volatile bool _running;

        public RobIciNode(string hostname)
        {
            _hostname = hostname;
        }

        /// <summary>type is Integer, Float or Boolean.</summary>
        public void AddSignal(string path, string type, string unit, object value)
        {
            var s = new SignalData { Path = path, Type = (JTokenType)Enum.Parse(typeof(JTokenType), type), Unit = unit };
            s.Value = Coerce(JToken.FromObject(value), s.Type);
            lock (_lock) _signals.Add(s);
        }

        /// <summary>
        /// Serves TCP on 127.0.0.1:port and announces itself once a second to announceTo (the
        /// discovery group when null).
        /// </summary>
        public void Start(int port = DefaultPort, IPEndPoint announceTo = null)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            _running = true;
            _announcer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            _announcer.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.Loopback.GetAddressBytes());
            var target = announceTo ?? DiscoveryGroup;
            new Thread(Accept) { IsBackground = true, Name = "RobICI node accept" }.Start();
            new Thread(() => Publish(target)) { IsBackground = true, Name = "RobICI node publish" }.Start();
        }

        public void Dispose()
        {
            _running = false;
            _listener?.Stop();
            _announcer?.Close();
            lock (_lock)
            {
                foreach (var c in _clients)
                {
                    c.Socket.Close();
                }
            }
        }

        public static void Main(string[] args)
        {
            using (var node = new RobIciNode(args.Length > 0 ? args[0] : "ips-node"))
            {
                node.AddSignal("dev:1/flow", "Float", "ccm", 0.0);
                node.AddSignal("dev:1/enable", "Boolean", "", false);
                node.AddSignal("dev:2/pressure", "Integer", "mbar", 0);
                // Announces to the discovery port on 127.0.0.1, where RobICI.NET's discovery listens.
                node.Start(DefaultPort, new IPEndPoint(IPAddress.Loopback, DiscoveryGroup.Port));
                Console.WriteLine("RobICI node stand-in on 127.0.0.1:" + DefaultPort + " (Ctrl+C stops it)");
                var stopped = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stopped.Set(); };
                stopped.WaitOne();
            }
        }

        private void Accept()
        {
            while (_running)
            {
                try
                {
                    var client = new Client { Socket = _listener.AcceptTcpClient() };
                    client.Socket.NoDelay = true;
                    lock (_lock) _clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true, Name = "RobICI node client" }.Start();
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        /// <summary>Reads one JSON-RPC message after the other, with no separator between them.</summary>
        private void Serve(Client client)
        {
            try
            {
                var reader = new JsonTextReader(new StreamReader(client.Socket.GetStream(), new UTF8Encoding(false))) { SupportMultipleContent = true };
                while (_running && reader.Read())
                {
                    var message = JObject.Load(reader);
                    var id = message["id"];
                    JToken result;
                    JObject error = null;
                    try
                    {
                        result = Call(client, (string)message["method"], message["params"] as JObject ?? new JObject());
                    }
                    catch (RpcException ex)
                    {
                        result = null;
                        error = new JObject(new JProperty("code", ex.Code), new JProperty("message", ex.Message));
                    }
                    if (id != null && id.Type != JTokenType.Null)
                    {
                        var response = new JObject(new JProperty("jsonrpc", "2.0"), new JProperty("id", id));
                        response.Add(error != null ? new JProperty("error", error) : new JProperty("result", result));
                        Send(client, response);
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (JsonException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                lock (_lock) _clients.Remove(client);
                client.Socket.Close();
            }
        }

        private JToken Call(Client client, string method, JObject p)
        {
            lock (_lock)
            {
                switch (method)
                {
                    case "Signal.List":
                        return new JArray(_signals.Select(s => new JObject(
                            new JProperty("path", s.Path), new JProperty("unit", s.Unit), new JProperty("type", s.Type.ToString()))));
                    case "Signal.Read":
                        return new JObject(new JProperty("Value", Find(p).Value));
                    case "Signal.Write":
                        var signal = Find(p);
                        signal.Value = Coerce(p["value"], signal.Type);
                        return new JObject(new JProperty("Result", true));
                    case "Signal.Subscribe":
                        var subscribed = Find(p);
                        int handle = _signals.IndexOf(subscribed) + 1;
                        if (p["enable"] != null && !(bool)p["enable"])
                        {
                            client.Sent.Remove(handle);
                        }
                        else
                        {
                            client.Sent[handle] = null;
                        }
                        return new JObject(new JProperty("handle", handle));
                    case "Signal.Subscription":
                        if (p["rate"] != null)
                        {
                            _rate = Math.Max(50, (int)p["rate"]);
                        }
                        return new JObject(new JProperty("rate", _rate), new JProperty("interfaces", 1),
                            new JProperty("subscribers", _clients.Count(c => c.Sent.Count > 0)));
                    case "System.Hostname":
                        if (p["NewName"] != null)
                        {
                            _hostname = (string)p["NewName"];
                        }
                        return _hostname;
                    case "System.IPAddress.Show":
                        return new JArray(_ip);
                    case "System.IPAddress.Set":
                        if ((string)p["Interface"] != (string)_ip["Interface"])
                        {
                            throw new RpcException(-32602, "no such interface");
                        }
                        foreach (var key in new[] { "StaticIP", "Address", "Mask", "Gateway" })
                        {
                            if (p[key] != null)
                            {
                                _ip[key] = p[key];
                            }
                        }
                        return true;
                    case "System.Restart":
                        return new JObject(new JProperty("Result", true));
                    case "Application.ModuleInfo":
                        return new JArray(
                            new JObject(new JProperty("Category", "Application"), new JProperty("Name", "RobICI node stand-in"),
                                new JProperty("Version", "1.0"), new JProperty("BuildName", "stand-in")),
                            new JObject(new JProperty("Category", "System"), new JProperty("Name", _hostname)));
                    default:
                        throw new RpcException(-32601, "Method not found: " + method);
                }
            }
        }

        private SignalData Find(JObject p)
        {
            var signal = _signals.FirstOrDefault(s => s.Path == (string)p["path"]);
            if (signal == null)
            {
                throw new RpcException(-32602, "no such signal: " + p["path"]);
            }
            return signal;
        }

        private static JToken Coerce(JToken value, JTokenType type)
        {
            if (value == null || value.Type == JTokenType.Null)
            {
                throw new RpcException(-32602, "value missing");
            }
            try
            {
                switch (type)
                {
                    case JTokenType.Boolean:
                        return value.Type == JTokenType.Boolean ? (bool)value : (long)value != 0;
                    case JTokenType.Integer:
                        return (long)value;
                    default:
                        return (double)value;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is OverflowException)
            {
                throw new RpcException(-32602, "value does not fit the signal type");
            }
        }

        /// <summary>
        /// Every rate ms: the changed values of subscribed signals to each client, with the node's
        /// time first; once a second the same time notice to the discovery target.
        /// </summary>
        private void Publish(IPEndPoint announceTo)
        {
            int sequence = 0;
            var lastAnnounce = TimeSpan.Zero;
            while (_running)
            {
                Thread.Sleep(_rate);
                long now = _clock.Elapsed.Ticks * 100;
                var outgoing = new List<Tuple<Client, JObject>>();
                lock (_lock)
                {
                    foreach (var client in _clients)
                    {
                        var values = new JArray { new JArray(now) };
                        foreach (var handle in client.Sent.Keys.ToList())
                        {
                            var value = _signals[handle - 1].Value;
                            if (!JToken.DeepEquals(client.Sent[handle], value))
                            {
                                client.Sent[handle] = value;
                                values.Add(new JArray(handle, value, now));
                            }
                        }
                        if (values.Count > 1)
                        {
                            outgoing.Add(Tuple.Create(client, Notification(values)));
                        }
                    }
                }
                foreach (var o in outgoing)
                {
                    Send(o.Item1, o.Item2);
                }
                if (_clock.Elapsed - lastAnnounce >= TimeSpan.FromSeconds(1))
                {
                    lastAnnounce = _clock.Elapsed;
                    sequence = sequence % 255 + 1;
                    var json = Encoding.UTF8.GetBytes(Notification(new JArray { new JArray(now) }).ToString(Formatting.None));
                    var datagram = new byte[] { (byte)sequence, 0xC0 }.Concat(json).ToArray();
                    try
                    {
                        _announcer.Send(datagram, datagram.Length, announceTo);
                    }
                    catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
                    {
                    }
                }
            }
        }

        private static JObject Notification(JArray parameters)
        {
            return new JObject(new JProperty("jsonrpc", "2.0"), new JProperty("method", "Signal"), new JProperty("params", parameters));
        }

        /// <summary>Messages go out as they come, with no separator between them.</summary>
        private static void Send(Client client, JObject message)
        {
            var bytes = Encoding.UTF8.GetBytes(message.ToString(Formatting.None));
            lock (client)
            {
                try
                {
                    client.Socket.GetStream().Write(bytes, 0, bytes.Length);
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                }
            }
        }

        private class SignalData
        {
            public string Path, Unit;
            public JTokenType Type;
            public JToken Value;
        }

        private class Client
        {
            public TcpClient Socket;

            /// <summary>Subscribed handles and the value last sent for each.</summary>
            public readonly Dictionary<int, JToken> Sent = new Dictionary<int, JToken>();
        }

        private class RpcException : Exception
        {
            public readonly int Code;

            public RpcException(int code, string message) : base(message)
            {
                Code = code;
            }
        }
    }
}
