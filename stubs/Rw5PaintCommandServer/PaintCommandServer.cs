// Stand-in for the paint-command server of an RW5 robot controller (a device, not rebuilt). It
// listens on 127.0.0.1 (port 8888 unless told otherwise) and answers each command, sent as
// "command client serial parameters...", with "command client serial result parameters..."
// computed from its own state: the command master, the loaded material, the job queue, the
// accumulated volumes, the brush factors and the execution state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Rw5StandIn
{
    public class PaintCommandServer : IDisposable
    {
        private const int Success = 0, CommandFailed = -1, UnknownCommand = -2, NotMaster = -3, InvalidValue = -5;

        private readonly object _lock = new object();
        private readonly TcpListener _listener;
        private readonly List<int[]> _queue = new List<int[]>(); // program, material, option, quantity, id
        private readonly Dictionary<string, double> _volumes = new Dictionary<string, double>();
        private readonly Dictionary<string, double> _brushFactors = new Dictionary<string, double>();
        private int _master;
        private int _jobIds;

        public PaintCommandServer(int port = 8888)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        /// <summary>The material loaded last (0: none).</summary>
        public int Material { get; private set; }

        /// <summary>stopped, running or cancelled.</summary>
        public string Execution { get; private set; } = "stopped";

        /// <summary>
        /// Milliseconds between a reply and its last field, which then go out as two segments; 0
        /// sends each reply whole.
        /// </summary>
        public int SegmentPause { get; set; }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public void Start()
        {
            _listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "RW5 paint commands" }.Start();
        }

        public void Dispose() => _listener.Stop();

        public static void Main(string[] args)
        {
            using (var server = new PaintCommandServer(args.Length > 0 ? int.Parse(args[0]) : 8888))
            {
                server.Start();
                Console.WriteLine("RW5 paint-command server stand-in on 127.0.0.1:" + server.Port + " (Enter stops it)");
                Console.ReadLine();
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var buffer = new byte[4096];
                try
                {
                    int count;
                    while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        byte[] reply = Encoding.ASCII.GetBytes(Execute(Encoding.ASCII.GetString(buffer, 0, count)));
                        int split = SegmentPause > 0 ? Array.LastIndexOf(reply, (byte)' ') : reply.Length;
                        stream.Write(reply, 0, split);
                        Thread.Sleep(SegmentPause);
                        stream.Write(reply, split, reply.Length - split);
                    }
                }
                catch (Exception)
                {
                    // The client went away.
                }
            }
        }

        /// <summary>
        /// Answers one command line; a line that is not "command client serial ..." fails.
        /// </summary>
        public string Execute(string command)
        {
            var parts = command.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 3 || !int.TryParse(parts[0], out int id) || !int.TryParse(parts[1], out int client))
                return "FAIL: " + command;
            var args = parts.Skip(3).ToArray();
            string head = string.Join(" ", parts.Take(3));
            lock (_lock)
            {
                if (id != 1 && id != 2 && _master != 0 && _master != client)
                    return head + " " + NotMaster;
                var result = new List<object>();
                int code = Run(id, client, args, result);
                return head + " " + code + string.Concat(result.Select(r => " " + Convert.ToString(r, CultureInfo.InvariantCulture)));
            }
        }

        private static int Int(string[] args, int i) => i < args.Length && int.TryParse(args[i], out int v) ? v : 0;

        private static double Double(string[] args, int i) => i < args.Length && double.TryParse(args[i], NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : 0;

        private int Run(int id, int client, string[] a, List<object> result)
        {
            switch (id)
            {
                case 1: // request the command master: holder, 0, 0, 0, 0 when granted
                    if (_master == 0)
                        _master = client;
                    result.AddRange(new object[] { _master, 0, 0, 0, _master == client ? 0 : 1 });
                    return Success;
                case 2: // release it
                    if (_master == client)
                        _master = 0;
                    return Success;
                case 101: case 105: case 106: case 201:
                    return Success;
                case 102:
                    Execution = "stopped";
                    return Success;
                case 103: case 107: case 200: case 400: case 402: case 408:
                    Execution = "running";
                    return Success;
                case 104: case 403:
                    Execution = "cancelled";
                    return Success;
                case 401: // material load: index [force cavity]
                    if (a.Length == 0 || Int(a, 0) < 0)
                        return InvalidValue;
                    Material = Int(a, 0);
                    return Success;
                case 409: // material change state: idle
                    result.Add(0);
                    return Success;
                case 416: case 428:
                    _queue.Clear();
                    return Success;
                case 420: // peek at position (1 = first): program material option quantity id
                    int peek = Int(a, 0);
                    if (peek < 1 || peek > _queue.Count)
                        return InvalidValue;
                    result.AddRange(_queue[peek - 1].Cast<object>());
                    return Success;
                case 421: // append: program material option 0 0 quantity
                    _queue.Add(new[] { Int(a, 0), Int(a, 1), Int(a, 2), Int(a, 5), ++_jobIds });
                    return Success;
                case 422: // insert: program material option 0 0 quantity 0 position
                    int at = Int(a, 7);
                    if (at < 1 || at > _queue.Count + 1)
                        return InvalidValue;
                    _queue.Insert(at - 1, new[] { Int(a, 0), Int(a, 1), Int(a, 2), Int(a, 5), ++_jobIds });
                    return Success;
                case 423: // shift: the first job leaves the queue
                    if (_queue.Count == 0)
                        return CommandFailed;
                    _queue.RemoveAt(0);
                    return Success;
                case 424: // queue length
                    result.Add(_queue.Count);
                    return Success;
                case 426: // delete: id
                    return _queue.RemoveAll(j => j[4] == Int(a, 0)) > 0 ? Success : InvalidValue;
                case 427: // modify: program material option 0 0 quantity 0 id
                    var job = _queue.FirstOrDefault(j => j[4] == Int(a, 7));
                    if (job == null)
                        return InvalidValue;
                    job[0] = Int(a, 0); job[1] = Int(a, 1); job[2] = Int(a, 2); job[3] = Int(a, 5);
                    return Success;
                case 570: // set accumulated volume: program material volume
                    _volumes[Int(a, 0) + "/" + Int(a, 1)] = Double(a, 2);
                    return Success;
                case 571:
                    _volumes.TryGetValue(Int(a, 0) + "/" + Int(a, 1), out double volume);
                    result.Add(volume);
                    return Success;
                case 572: // reset: program material, or every volume without arguments
                    if (a.Length == 0)
                        _volumes.Clear();
                    else
                        _volumes.Remove(Int(a, 0) + "/" + Int(a, 1));
                    return Success;
                case 320: // brush factor: applicator material channel factor
                    if (Int(a, 2) < 1 || Int(a, 2) > 5)
                        return InvalidValue;
                    _brushFactors[Int(a, 0) + "/" + Int(a, 1) + "/" + Int(a, 2)] = Double(a, 3);
                    return Success;
                case 321: // all five channels of applicator and material; 1 where never set
                    for (int channel = 1; channel <= 5; channel++)
                        result.Add(_brushFactors.TryGetValue(Int(a, 0) + "/" + Int(a, 1) + "/" + channel, out double f) ? f : 1.0);
                    return Success;
            }
            return UnknownCommand;
        }
    }
}
