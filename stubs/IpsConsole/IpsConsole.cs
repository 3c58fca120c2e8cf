// Stand-in for the user-command console of an IPS process controller (TCP port 23 on a real
// IPS), which 061 UserCommandClient and 009 IPS.Base talk to. Not the real console: it answers the
// commands those clients send from a small fixed device tree whose values the commands change.
// It listens on 127.0.0.1 only; IPS_CONSOLE_PORT points the client at its port.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace IpsStandIn
{
    public sealed class IpsConsole : IDisposable
    {
        private const string Prompt = ">\u001a";
        private const int Scale = 4096;

        private class Sig { public string Name; public int Unit; public double Value; }
        private class Par { public string Name; public int Unit; public double Value, Min, Max; }
        private class Dev
        {
            public string Name, Type, Parent, Path;
            public int Mac;
            public Sig[] Signals;   // null entries are unused slots, listed as "-"
            public Par[] Params;
            public string[] Children = new string[0]; // "connection child [signal]"
            public string CalState = "idle";
            public DateTime CalDone;
        }

        private readonly object _lock = new object();
        private readonly List<Dev> _devices = new List<Dev>();
        private readonly string[] _filterFactors = { "TimeConstant", "Gain" };
        private readonly double[] _filterValues = { 0.5, 1 };
        private readonly double[][] _curves = new double[64][];
        private readonly Version _version;
        private TcpListener _listener;
        private volatile bool _running;

        public IpsConsole(string version = "4.40")
        {
            _version = new Version(version);
            _devices.Add(new Dev
            {
                Name = "Pump1", Type = "pump", Mac = 1, Parent = "Brush1", Path = "IPS/Brush1/Pump1",
                Signals = new[] { S("Enable", 2, 1), S("Connect", 2, 1), S("Value", 1, 0), S("SetPoint", 1, 0), null, S("CurveNo", 3, 1) },
                Params = new[] { P("MaxVal", 1, 1000, 0, 2000), P("MinVal", 1, 0, 0, 2000), null, P("Gain", 1, 1, 0.5, 2) },
            });
            _devices.Add(new Dev
            {
                Name = "Brush1", Type = "brushdevice", Mac = 1, Path = "IPS/Brush1",
                Signals = new[] { S("Enable", 2, 1), S("Connect", 2, 1), S("Value", 3, 0) },
                Params = new Par[0],
                Children = new[] { "Paint Pump1 SetPoint" },
            });
            _devices.Add(new Dev
            {
                Name = "Remote1", Type = "pump", Mac = 2, Path = "IPS/Remote1",
                Signals = new[] { S("Enable", 2, 1) }, Params = new Par[0],
            });
            for (int n = 0; n < 2; n++)
            {
                _curves[n] = new double[] { 0, 20, 40, 60, 80, 100 };
                _curves[n + 32] = new double[] { 0, 10, 30, 50, 70, 90 };
            }
        }

        private static Sig S(string name, int unit, double value) { return new Sig { Name = name, Unit = unit, Value = value }; }
        private static Par P(string name, int unit, double value, double min, double max) { return new Par { Name = name, Unit = unit, Value = value, Min = min, Max = max }; }

        public int Port { get; private set; }

        /// <summary>
        /// Listens on 127.0.0.1; port 0 takes a free one (see Port).
        /// </summary>
        public void Start(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _running = true;
            new Thread(AcceptLoop) { IsBackground = true, Name = "IPS console stand-in" }.Start();
        }

        public void Dispose()
        {
            _running = false;
            if (_listener != null)
                _listener.Stop();
        }

        private void AcceptLoop()
        {
            while (_running)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Session(client)) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// A session starts with echo and carriage returns on; the greeting ends with the MAC id.
        /// Every reply is [echo] text "$code" prompt.
        /// </summary>
        private void Session(TcpClient client)
        {
            bool echo = true, cr = true;
            using (client)
            {
                client.NoDelay = true;
                NetworkStream stream = client.GetStream();
                Send(stream, "IPS user command console (stand-in)\r\n1" + Prompt);
                StringBuilder line = new StringBuilder();
                byte[] buffer = new byte[1024];
                try
                {
                    int n;
                    while (_running && (n = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        for (int i = 0; i < n; i++)
                        {
                            char c = (char)buffer[i];
                            if (c != '\n')
                            {
                                if (c != '\r') line.Append(c);
                                continue;
                            }
                            string command = line.ToString().Trim();
                            line.Clear();
                            string nl = cr ? "\r\n" : "\n";
                            StringBuilder reply = new StringBuilder();
                            if (echo)
                                reply.Append(command).Append(nl);
                            string text;
                            int code = Execute(command, out text, ref echo, ref cr);
                            if (text.Length > 0)
                                reply.Append(text.Replace("\n", nl)).Append(nl);
                            reply.Append('$').Append(code).Append(nl).Append(Prompt);
                            Send(stream, reply.ToString());
                        }
                    }
                }
                catch (Exception) { }
            }
        }

        private static void Send(NetworkStream stream, string text)
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            stream.Write(data, 0, data.Length);
        }

        private Dev Find(string name) { return _devices.FirstOrDefault(d => d.Name == name); }
        private static string Code(double v) { return ((long)Math.Round(v * Scale)).ToString(CultureInfo.InvariantCulture); }
        private static double Decode(string s) { return long.Parse(s, CultureInfo.InvariantCulture) / (double)Scale; }
        private static string Plain(double v) { return v.ToString(CultureInfo.InvariantCulture); }

        /// <summary>
        /// Codes: 0 ok, 1 command not found, 2 parameter missing, 3 parameter illegal.
        /// </summary>
        private int Execute(string command, out string text, ref bool echo, ref bool cr)
        {
            text = "";
            string[] w = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            lock (_lock)
            {
                try
                {
                    switch (command)
                    {
                        case "ver appinfo":
                        case "!ver appinfo": text = "IPS v" + _version.Major + "." + _version.Minor.ToString("00") + " (console stand-in)"; return 0;
                        case "con echoon": echo = true; return 0;
                        case "con echooff": echo = false; return 0;
                        case "con crmodon": cr = true; return 0;
                        case "con crmodoff": cr = false; return 0;
                        case "pibic 1 0": text = "0"; return 0;
                    }
                    if (w.Length < 2 || w[0] != "ips")
                        return 1;
                    if (w[1] == "ic")
                        return InfoCommand(w, out text);
                    Dev dev = Find(w[1]);
                    if (dev == null || w.Length < 3)
                        return 3;
                    if (w[2] == "why")
                    {
                        text = dev.Name + ": " + (dev.Signals[0].Value == 0 ? "disabled" : "no problem");
                        return 0;
                    }
                    if (w[2] == "cal")
                        return CalCommand(dev, w, out text);
                    return 1;
                }
                catch (FormatException) { return 3; }
                catch (IndexOutOfRangeException) { return 2; }
            }
        }

        private int InfoCommand(string[] w, out string text)
        {
            text = "";
            int ic = int.Parse(w[2]);
            Dev dev = w.Length > 3 ? Find(w[3]) : null;
            switch (ic)
            {
                case 0:
                    int mac;
                    if (w.Length > 3 && !int.TryParse(w[3], out mac))
                    {
                        text = string.Join("\n", _devices.Where(d => d.Type == w[3]).Select(d => d.Name));
                        return 0;
                    }
                    text = string.Join("\n", _devices.Where(d => w.Length == 3 || d.Mac == int.Parse(w[3]))
                        .Select(d => d.Name + " " + d.Signals.Length + " " + d.Params.Length + " " + d.Mac));
                    return 0;
                case 1:
                    if (dev == null) return 3;
                    text = string.Join("\n", dev.Signals.Select(s => s == null ? "- 0" : s.Name + " " + s.Unit)
                        .Concat(dev.Params.Select(p => p == null ? "- 0 0 0 0" : p.Name + " " + p.Unit + " " + Code(p.Value) + " " + Code(p.Min) + " " + Code(p.Max))));
                    return 0;
                case 2:
                case 4:
                    if (dev == null) return 3;
                    int mask = Convert.ToInt32(w[4], 16);
                    double[] values = ic == 2
                        ? dev.Signals.Select(s => s == null ? 0 : s.Value).ToArray()
                        : dev.Params.Select(p => p == null ? 0 : p.Value).ToArray();
                    text = string.Join(" ", Enumerable.Range(0, values.Length).Where(i => (mask & (1 << i)) != 0).Select(i => Code(values[i])));
                    return 0;
                case 3:
                    {
                        Sig s = dev == null ? null : dev.Signals.FirstOrDefault(x => x != null && x.Name == w[4]);
                        if (s == null) return 3;
                        s.Value = Decode(w[5]);
                        if (s.Unit == 2) s.Value = s.Value != 0 ? 1 : 0;
                        return 0;
                    }
                case 5:
                    {
                        Par p = dev == null ? null : dev.Params.FirstOrDefault(x => x != null && x.Name == w[4]);
                        double v = Decode(w[5]);
                        if (p == null || v < p.Min || v > p.Max) return 3;
                        p.Value = v;
                        return 0;
                    }
                case 6:
                    if (dev == null || dev.Signals.All(s => s == null || s.Name != "CurveNo")) return 3;
                    text = string.Join("\n", Enumerable.Range(0, 64).Where(n => _curves[n] != null)
                        .Select(n => n + " " + _curves[n].Length + " " + Code(0) + " " + Code(100)));
                    return 0;
                case 7:
                    {
                        int n = int.Parse(w[4]);
                        if (dev == null || n < 0 || n >= 64 || _curves[n] == null) return 3;
                        text = string.Join("\n", _curves[n].Select(Code));
                        return 0;
                    }
                case 10:
                    text = "3 " + _version.Major + " " + _version.Minor + " 0 12";
                    return 0;
                case 15:
                    text = "0 0\n1 0 ccm/min\n2 2\n3 1";
                    return 0;
                case 16:
                    if (dev == null || dev.Name != "Pump1" || w[4] != "Value") return 3;
                    text = "Pump1ValueFilter";
                    return 0;
                case 17:
                    if (w[3] != "Pump1ValueFilter") return 3;
                    text = w.Length > 4 && w[4] == "names" ? string.Join(" ", _filterFactors) : string.Join(" ", _filterValues.Select(Plain));
                    return 0;
                case 18:
                    if (w[3] != "Pump1ValueFilter" || w.Length - 4 > _filterValues.Length) return 3;
                    for (int i = 4; i < w.Length; i++)
                        _filterValues[i - 4] = double.Parse(w[i].Replace(',', '.'), CultureInfo.InvariantCulture);
                    return 0;
                case 19:
                    if (dev == null) return 3;
                    text = string.Join("\n", (dev.Parent != null ? new[] { dev.Parent } : new string[0]).Concat(dev.Children));
                    return 0;
                case 20:
                    if (dev == null) return 3;
                    text = dev.Path;
                    return 0;
                case 21:
                    text = "/ips/" + w[3];
                    return 0;
            }
            return 1;
        }

        /// <summary>
        /// A calibration runs for one second; when it ends, the dynamic curve of the channel follows
        /// the calibrated volume.
        /// </summary>
        private int CalCommand(Dev dev, string[] w, out string text)
        {
            text = "";
            if (dev.CalState == "calibrating" && DateTime.Now >= dev.CalDone)
                dev.CalState = "idle";
            if (dev.Name != "Pump1") return 3;
            switch (w[3])
            {
                case "ic":
                    text = w[4] == "0" ? "Flow calibration:flow" : "Volume: 0 1000 100 1";
                    return 0;
                case "status":
                    text = dev.CalState;
                    return 0;
                case "abort":
                    dev.CalState = "idle";
                    return 0;
                case "report":
                    text = "Flow calibration of Pump1\nstate " + dev.CalState;
                    return 0;
                case "flow":
                    double volume = double.Parse(w[4], CultureInfo.InvariantCulture);
                    if (volume < 0 || volume > 1000) return 3;
                    int channel = (int)Find("Pump1").Signals[5].Value;
                    _curves[channel + 32] = _curves[channel].Select(x => x * volume / 100).ToArray();
                    dev.CalState = "calibrating";
                    dev.CalDone = DateTime.Now.AddSeconds(1);
                    return 0;
            }
            return 1;
        }

        public static void Main(string[] args)
        {
            using (IpsConsole console = new IpsConsole(args.Length > 1 ? args[1] : "4.40"))
            {
                console.Start(args.Length > 0 ? int.Parse(args[0]) : 23);
                Console.WriteLine("IPS console stand-in on 127.0.0.1:" + console.Port);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
