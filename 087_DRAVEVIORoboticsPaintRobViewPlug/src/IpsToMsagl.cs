/*
 * Builds an MSAGL graph of the devices in a machine's IPS and keeps it live in a GViewer. Devices
 * become nodes and child connections become edges. Setting RootDevice, or switching Active on,
 * starts a one-shot System.Threading.Timer. Its first tick builds the graph on the timer thread,
 * and every tick marshals onto the viewer's thread through BeginInvoke to refresh labels, node
 * styles and edge dotting before re-arming itself for 200 ms. A generation counter, read by the
 * timer callback and bumped by the Active setter, makes callbacks from a replaced timer discard
 * their work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using System.Threading;
using Microsoft.Msagl.Drawing;
using Microsoft.Msagl.GraphViewerGdi;
using Microsoft.Msagl.Core.Routing;
using Microsoft.Msagl.Core.Layout;
using Microsoft.Msagl.Layout.Layered;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsExplorer
{
    class IpsToMsagl
    {
        /// <summary>
        /// Progress messages are raised from the timer thread; done is true only for the "initial
        /// scan done" message.
        /// </summary>
        public delegate void MsaglProgressDelegate(string message, bool done = false);
        public event MsaglProgressDelegate OnProgressUpdate;

        IMachine _machine;
        public IMachine Machine
        {
            get { return _machine; }
            set
            {
                _machine = value;
            }
        }
        /// <summary>
        /// Names the device the graph grows from; when IPS finds no device by this name, every
        /// device is shown.
        /// </summary>
        string _rootDevice = "";
        public string RootDevice
        {
            get { return _rootDevice; }
            set
            {
                _rootDevice = value;
                // Any change restarts the timer, so the graph is rebuilt from the new root.
                ResetImage();
            }
        }
        /// <summary>
        /// Entries are matched case-insensitively and trimmed, as substrings of device names (see
        /// ExcludeDevice).
        /// </summary>
        List<string> _excludeList = new List<string>();
        public List<string> ExcludeList
        {
            get { return _excludeList; }
            set { _excludeList = value; }
        }
        /// <summary>
        /// Groups nodes into subgraphs by AddressPath. The setter does not rebuild, so a change
        /// shows only after the next rebuild.
        /// </summary>
        bool _nodeClustering = false;
        public bool NodeClustering
        {
            get { return _nodeClustering; }
            set
            {
                _nodeClustering = value;
            }
        }

        public GViewer Viewer = new GViewer();

        System.Threading.Timer _updateTimer = null;
        /// <summary>
        /// Volatile because the timer thread and the UI thread both read it. Each activation
        /// increments it and passes the new value to its timer as state.
        /// </summary>
        volatile int _generation = 0;
        public bool Active
        {
            get { return _updateTimer != null; }
            set
            {
                if (Active != value)
                {
                    if (value)
                    {
                        // A null graph makes the next tick build a fresh one.
                        Viewer.Graph = null;
                        // Due time 0 fires at once, and an infinite period makes the timer
                        // one-shot; the callback's finally block re-arms it.
                        _updateTimer = new System.Threading.Timer(_updateTimer_Elapsed, ++_generation, 0, Timeout.Infinite);
                    }
                    else
                    {
                        // Nulling the field stops any callback still running from re-arming this
                        // timer, because its finally block sees null.
                        _updateTimer.Change(Timeout.Infinite, Timeout.Infinite);
                        _updateTimer = null;
                    }
                }
            }
        }
        public void Dispose()
        {
            Active = false;
        }

        public IpsToMsagl()
        {
            Viewer.Dock = System.Windows.Forms.DockStyle.Fill;
            ResetImage();
        }

        /// <summary>
        /// Clears the pan/zoom transform and puts zoom back to 1.
        /// </summary>
        public void ResetView()
        {
            Viewer.Transform = null;
            var t = Viewer.Transform;
            Viewer.ZoomF = 1;
        }

        /// <summary>
        /// Turning it off then on works even when already active: the graph is cleared and a new
        /// generation starts, so a callback from the old timer neither publishes its graph nor
        /// re-arms the new timer.
        /// </summary>
        void ResetImage()
        {
            Active = false;
            Active = true;
        }

        void _updateTimer_Elapsed(object state)
        {
            // The generation this timer was started with, compared against the current one to
            // detect a restart.
            int generation = (int)state;
            try
            {
                if (Viewer.Graph == null)
                {
                    // The graph is built on the timer thread; only assigning it to the viewer
                    // happens on the UI thread.
                    var g = MakeNewImage();
                    Viewer.BeginInvoke(new System.Windows.Forms.MethodInvoker(() =>
                    {
                        // A newer activation began while this graph was being built, so it is
                        // dropped.
                        if (generation != _generation)
                            return;
                        g.Attr.OptimizeLabelPositions = true;
                        Viewer.Graph = g;
                        Viewer.CurrentLayoutMethod = LayoutMethod.UseSettingsOfTheGraph;
                        g.LayoutAlgorithmSettings = new SugiyamaLayoutSettings();
                        g.LayoutAlgorithmSettings.NodeSeparation = 50;
                        g.LayoutAlgorithmSettings.EdgeRoutingSettings.EdgeRoutingMode = EdgeRoutingMode.Rectilinear;
                    }));
                    // Raised once the graph has been queued, possibly before the UI thread has
                    // shown it.
                    if (OnProgressUpdate != null)
                        OnProgressUpdate("initial scan done", true);
                }
                // Every tick refreshes node labels, styles and edge styles from the current
                // signal values, then repaints the existing graph.
                Viewer.BeginInvoke(new System.Windows.Forms.MethodInvoker(() =>
                {
                    // Graph can still be null here when the queued first-build delegate was
                    // discarded as stale.
                    var g = Viewer.Graph;
                    if (g != null)
                        UpdateImage();
                    Viewer.Invalidate();
                }));
            }
            catch (Exception ex)
            {
                // Only exceptions thrown on the timer thread land here, for example while building
                // the graph. Exceptions inside the queued delegates are raised on the UI thread
                // instead. Machine must be set for the build to succeed; until then the error is
                // reported and the next tick tries again.
                FireDotProgress(ex.Message);
            }
            finally
            {
                var timer = _updateTimer;
                // Re-arms only if this timer's activation is still the current one, giving a 200
                // ms refresh cycle.
                if (timer != null && generation == _generation)
                    timer.Change(200 /*ms*/, Timeout.Infinite);
            }
        }

        Graph MakeNewImage()
        {
            FireDotProgress("Generating image...");
            var graph = make_graph(Machine.IPS, RootDevice);
            // With clustering off, this sets layered Sugiyama layout with rectilinear edge routing
            // and 50 units of node separation.
            if (!NodeClustering)
            {
                Viewer.CurrentLayoutMethod = LayoutMethod.UseSettingsOfTheGraph;
                graph.LayoutAlgorithmSettings = new SugiyamaLayoutSettings();
                graph.LayoutAlgorithmSettings.NodeSeparation = 50;
                graph.LayoutAlgorithmSettings.EdgeRoutingSettings.EdgeRoutingMode = EdgeRoutingMode.Rectilinear;
            }
            return graph;
        }
        void UpdateImage()
        {
            // Relies on add_device having stored each node's IDevice in UserData.
            foreach (Node n in Viewer.Graph.Nodes)
                UpdateNodeState(n, n.UserData as IDevice);
            foreach (Edge e in Viewer.Graph.Edges)
                UpdateEdgeState(e, e.SourceNode.UserData as IDevice, e.TargetNode.UserData as IDevice);
        }
        void UpdateNodeState(Node node, IDevice device)
        {
            node.LabelText = label(device, NodeClustering);
            style(node, device);
        }
        /// <summary>
        /// An edge is solid when the parent's Connect signal is absent or true. If the parent also
        /// has a non-null DeviceNo, the child's name must equal the parent's name followed by that
        /// number. For example, a parent "Pump" with DeviceNo 2 keeps only the edge to "Pump2"
        /// solid. Every other edge is dotted.
        /// </summary>
        void UpdateEdgeState(Edge edge, IDevice parent, IDevice child)
        {
            var sig = parent.FindSignalByName("Connect");
            bool connect = true;
            if(sig != null)
            {
                // A null Connect value counts as disconnected.
                connect = (bool?)sig.Value ?? false;
            }
            if (connect) // overwrite with device number
            {
                sig = parent.FindSignalByName("DeviceNo");
                if (sig != null && sig.Value != null)
                {
                    var no = (int)sig.Value;
                    if (child.Name != parent.Name + no.ToString())
                        connect = false;
                }
            }
            
            if (connect)
            {
                edge.Attr.RemoveStyle(Style.Dotted);
                return;
            }
            edge.Attr.AddStyle(Style.Dotted);
        }

        IDevice DeviceUnderMouseCursor()
        {
            // Returns null when the cursor is over nothing or over something other than a node.
            var dobj = Viewer.ObjectUnderMouseCursor?.DrawingObject;
            return (dobj as Node)?.UserData as IDevice;
        }

        public string IpsDeviceUnderMouseCursor()
        {
            var dev = DeviceUnderMouseCursor();
            return dev == null ? string.Empty : dev.Name;
        }

        public string ProblemTextUnderMouseCursor()
        {
            var dev = DeviceUnderMouseCursor();
            return dev == null ? string.Empty : dev.ProblemText;
        }

        private void FireDotProgress(string message, bool done = false)
        {
            if (OnProgressUpdate != null)
                OnProgressUpdate(message, done);
        }
        /// <summary>
        /// Selects the devices to draw, builds the graph and highlights the root node.
        /// </summary>
        private Graph make_graph(IIPS ips, string root)
        {
            FireDotProgress("Analyzing " + ips.IPAddress.ToString() + "...");

            KeyList<IDevice> list = new KeyList<IDevice>();

            IDevice start = ips.FindDeviceByName(root);
            if (start == null) // add all
                list.AddRange(ips.Devices);
            else
            {
                // Collects the root and all its descendants, then adds devices outside the set
                // that have a child inside it.
                add_device(list, start);
                add_relations(list, ips);
            }

            var graph = make_graph(list);
            if (start != null)
            {
                // The root is filled light blue. style sets the fill only for alarm devices with
                // both signals present, so for other devices this survives later refreshes.
                var startNode = graph.FindNode(start.Name);
                if (startNode != null)
                    startNode.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightBlue;
            }

            return graph;
        }

        /// <summary>
        /// Adds a node for each device in the list that is not excluded, and an edge for each child
        /// connection whose device is also in the list and not excluded.
        /// </summary>
        Graph make_graph(KeyList<IDevice> list)
        {
            var graph = new Graph("graph");
            graph.Attr.OptimizeLabelPositions = true;
            graph.Attr.MinNodeWidth = 130;
            graph.Attr.MinNodeHeight = 50;

            foreach (var dev in list)
            {
                FireDotProgress("Analyzing " + dev.Name);
                if (ExcludeDevice(dev))
                    continue;

                add_device(graph, dev, NodeClustering);

                if (dev != null && dev.Children != null && dev.Children.Count > 0)
                {
                    // Copies the children into an array, so the loop works on a snapshot of the
                    // collection.
                    IDeviceConnection[] cnns = new IDeviceConnection[dev.Children.Count];
                    dev.Children.CopyTo(cnns, 0);
                    if (cnns != null)
                    {
                        foreach (var cnn in cnns)
                        {
                            FireDotProgress("Analyzing " + dev.Name+ ", ChildConnection: " +cnn.Name);

                            var child = cnn.Device;
                            if (ExcludeDevice(child))
                                continue;
                            // A child whose name is not found in the list lies outside the
                            // selected set and gets no edge.
                            if (list[child.Name] == null)
                                continue;
                            string name = cnn.Name.ToLower();
                            // A connection counts as an input when its lowercased name contains
                            // "input" or equals "target", or when its signal is named "Value". For
                            // example, "AnalogInput1" becomes "analoginput1" and counts. Inputs
                            // get the arrow at the parent end.
                            bool isInput = name.Contains("input") || name == "target" || (cnn.Signal != null && cnn.Signal.Name == "Value");

                            add_link(graph, dev, child, cnn.Name, isInput);
                        }
                    }
                }
            }
            return graph;
        }

        /// <summary>
        /// Returns the first signal whose lowercased name contains none of "status", "enable" or
        /// "connect", or null if every signal is filtered out. For signals "Enable" and "Pressure"
        /// it returns "Pressure".
        /// </summary>
        static ISignal get_main_signal(IDevice dev)
        {
            var names = new string[] { "status", "enable", "connect" };
            foreach (ISignal sig in dev.Signals)
            {
                if (names.Any(name => sig.Name.ToLower().Contains(name)))
                    continue;
                return sig;
            }
            return null;
        }

        /// <summary>
        /// Puts a line break after each '/' in the name, then appends the main signal. For example,
        /// "A/B" with main signal Pressure = 1.5 bar gives "A/", "B", "Pressure :", "1.50 bar" on
        /// separate lines.
        /// </summary>
        static string label(IDevice dev, bool clusterNodes)
        {
            var text = dev.Name;

            StringBuilder sb = new StringBuilder();
            foreach (var c in text)
            {
                sb.Append(c);
                if (c == '/')
                    sb.Append('\n');
            }
            text = sb.ToString();

            string add = "";

            var main_signal = get_main_signal(dev);
            if (main_signal != null)
            {
                string add1 = "\n";
                string lower = main_signal.Name.ToLower();
                // Signals named value or setpoint show only their number and unit, without the
                // signal name.
                if (lower != "value" && lower != "setpoint")
                    add1 = add1 + main_signal.Name + " : \n";

                add1 += string.Format("{0:0.00} {1}", main_signal.Value, main_signal.Unit);

                add += add1;
            }
            text += add;
            return text;
        }

        /// <summary>
        /// A device counts as an alarm when it has a child connection named "Target".
        /// </summary>
        static bool isAlarm(IDevice dev)
        {
            return dev.Children != null && dev.FindChildConnection("Target") != null;
        }

        static bool? getBoolSignal(ISignal sig)
        {
            if (sig == null)
                return null;
            // A value that is not a bool yields null, as does a missing signal.
            return sig.Value as bool?;
        }
        static bool? getBoolSignal(IDevice dev, string name)
        {
            return getBoolSignal(dev.FindSignalByName(name));
        }

        /// <summary>
        /// Alarms become diamonds. Their fill is OrangeRed when the main signal is true, LightGreen
        /// when only enable is true, and LightGray otherwise. If either value is missing, the fill
        /// is left unchanged. Other devices are circles or double circles, outlined by their
        /// ProblemCode; codes not listed here get a green outline.
        /// </summary>
        static void style(Node node, IDevice dev)
        {
            node.Attr.LineWidth = 3;

            if (isAlarm(dev))
            {
                node.Attr.Shape = Shape.Diamond;
                var enabled = getBoolSignal(dev, "enable");
                var status = getBoolSignal(get_main_signal(dev));

                if (enabled.HasValue && status.HasValue)
                    if (status.Value)
                        node.Attr.FillColor = Microsoft.Msagl.Drawing.Color.OrangeRed;
                    else
                        if (enabled.Value)
                        node.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightGreen;
                    else
                        node.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightGray;
            }
            else
            {
                var problem = dev.Problem;

                switch (problem)
                {
                    case ProblemCode.NoProblem:
                    case ProblemCode.ConfigurationError:
                        node.Attr.Shape = Shape.Circle;
                        node.Attr.Color = Microsoft.Msagl.Drawing.Color.LightGray;
                        break;
                    case ProblemCode.Answers:
                    case ProblemCode.Warning:
                    case ProblemCode.Fatal:
                        node.Attr.Shape = Shape.DoubleCircle;
                        node.Attr.Color = Microsoft.Msagl.Drawing.Color.OrangeRed;
                        break;
                    default:
                        node.Attr.Shape = Shape.Circle;
                        node.Attr.Color = Microsoft.Msagl.Drawing.Color.LightGreen;
                        break;
                }
            }
            node.Attr.LabelMargin = 10;
        }

        static void add_device(Graph graph, IDevice dev, bool clusterNodes)
        {
            Node node = graph.AddNode(dev.Name);
            node.LabelText = label(dev, clusterNodes);

            node.UserData = dev;
            style(node, dev);

            if (clusterNodes)
            {
                // Creates one subgraph per AddressPath, on first use, with a blue outline; each
                // later device with that path joins it.
                var parent = graph.RootSubgraph.Subgraphs.Where(x => x.Id == dev.AddressPath).FirstOrDefault();
                if (parent == null)
                {
                    parent = new Subgraph(dev.AddressPath);
                    parent.Attr.Color = Microsoft.Msagl.Drawing.Color.Blue;
                    graph.RootSubgraph.AddSubgraph(parent);
                }
                parent.AddNode(node);
            }
        } //add_device

        static void add_link(Graph graph, IDevice parent, IDevice child, string link_name, bool input)
        {
            // The edge is labelled with the connection name and runs from parent to child.
            var edge = graph.AddEdge(parent.Name, link_name, child.Name);

            if (input)
            {
                edge.Attr.ArrowheadAtSource = ArrowStyle.Normal;
                edge.Attr.ArrowheadAtTarget = ArrowStyle.None;
            }
        }

        /// <summary>
        /// For example, an entry " pump " excludes both "Pump2" and "MainPump".
        /// </summary>
        bool ExcludeDevice(IDevice dev)
        {
            foreach (var exlude in _excludeList)
                if (dev.Name.ToLower().Contains(exlude.ToLower().Trim()))
                    return true;

            return false;
        }

        /// <summary>
        /// Depth-first walk over child connections. The Contains check stops the walk from looping
        /// on cycles and from adding a device twice.
        /// </summary>
        static void add_device(KeyList<IDevice> list, IDevice dev)
        {
            if (!list.Contains(dev))
            {
                list.Add(dev);
                foreach (IDeviceConnection cnn in dev.Children)
                {
                    IDevice child = cnn.Device;
                    add_device(list, child);
                }
            }
        }
        /// <summary>
        /// Adds only direct parents of the collected set, not their ancestors. Candidates are
        /// gathered first and added afterwards, so devices added here do not pull in further
        /// parents in the same pass.
        /// </summary>
        static void add_relations(KeyList<IDevice> list, IIPS ips)
        {
            List<IDevice> adds = new List<IDevice>();
            foreach (IDevice dev in ips.Devices)
            {
                if (dev.Children == null || list.Contains(dev)) continue;
                foreach (var cnn in dev.Children)
                {
                    if (list.Contains(cnn.Device))
                        adds.Add(dev);
                }
            }
            foreach (var add in adds)
            {
                if (!list.Contains(add))
                    list.Add(add);
            }
        }

    }
}
