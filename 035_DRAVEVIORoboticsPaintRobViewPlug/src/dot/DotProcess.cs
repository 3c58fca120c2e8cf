/*
 * Runs a Graphviz layout tool as a child process to turn the text from a DotStructure into a
 * picture and a clickable area map, and repeats this on a timer. A System.Timers.Timer tick, or
 * DrawImage, calls RunUpdateThread. That method starts a worker thread only if it can take the
 * single slot of a one-count semaphore within 100 ms; otherwise it re-arms the timer. The worker
 * sends one graph command to the tool twice: once for the image, which is raised through
 * OnNewImage, and once for cmapx output, which is parsed into _mappings for hit testing in
 * PointToIpsDeviceName. When a worker finishes without being aborted, UpdateThreadCompleted
 * restarts the timer, so each tick comes one interval after the previous run ends. Nothing runs
 * until Active is set or DrawImage is called, and nothing is drawn until SetDotCreator supplies a
 * structure.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Timers;
using System.Xml;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CommStatus.IciTopology.dot
{
    public class DotProcess : IDisposable
    {
        #region Creators

        public DotProcess()
        {
            // Graphviz install folder from the host GUI. Executable paths are built by appending
            // to it, so it needs a trailing separator.
            _graphVizDir = API.GUI.PathToGraphVizDot;
            Init();
        }

        #endregion Creators

        #region Initialization

        /// <summary>
        /// Connects the completion event to the timer restart, sets the worker's entry point and
        /// configures the timer without starting it. The constructor calls it once.
        /// </summary>
        internal void Init()
        {
            {
                _dotProcess = new Process();
                UpdateThreadCompleted += IpsToDot_UpdateThreadCompleted;
                _threadStart = DotUpdateOnUpdateThread;
                _updateTimer = new System.Timers.Timer();
                _updateTimer.Interval = _updateinterval;
                _updateTimer.Elapsed += _updateTimer_Elapsed;
            }
        }

        #endregion Initialization

        #region Event Handling

        internal delegate void NewImageDelegate(Image image);

        /// <summary>
        /// Raised on the worker thread. The image passed is the same object as TreeImage and is
        /// disposed at the start of the next image generation, so a handler that keeps it needs its
        /// own copy.
        /// </summary>
        internal event NewImageDelegate OnNewImage; 

        internal delegate void DotProgressDelegate(string message, bool done = false);

        /// <summary>
        /// Reports "Analyzing..." and then "Generating image..." with done set to true; both come
        /// before the tool is started.
        /// </summary>
        internal event DotProgressDelegate OnProgressUpdate; 

        internal delegate void DotProcessExitDelegate(string message);

        /// <summary>
        /// Raised with "Process Done." after a run that threw no exception while _aborted was
        /// false. This includes runs where RunDotProcess did nothing because no structure could
        /// run.
        /// </summary>
        internal event DotProcessExitDelegate OnProcessExit; 

        /// <summary>
        /// Private signal from the worker's finally block; its only subscriber restarts the timer.
        /// </summary>
        private event EventHandler UpdateThreadCompleted; 


        #endregion Event Handling

        #region EventHandling Methods

        private void IpsToDot_UpdateThreadCompleted(object sender, EventArgs e)
        {
            StartUpdateTimer();
        }

        #endregion EventHandling Methods

        #region Methods

        #region Public Methods

        /// <summary>
        /// Forces an immediate redraw. Any running worker is aborted and its semaphore slot is
        /// reclaimed first, so RunUpdateThread can take the slot at once instead of waiting for a
        /// later tick. _aborted stays true until StartUpdateThread clears it.
        /// </summary>
        public void DrawImage()
        {
            AbortUpdateThread();
            _aborted = true;
            RunUpdateThread();
        }

        #endregion Public Methods Methods

        #region Private Methods
            
        /// <summary>
        /// Timer elapsed handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _updateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            RunUpdateThread();
        }

        /// <summary>
        /// Stops the timer first so no tick arrives while a worker runs. If a worker still holds
        /// the semaphore after the 100 ms wait, this call gives up and re-arms the timer, so it
        /// tries again one interval later. The lock keeps this from interleaving with the slot
        /// reset in AbortUpdateThread.
        /// </summary>
        private void RunUpdateThread()
        {
            // Stop timer
            StopUpdateTimer();

            lock (_runLock)
            {
                if (_createNewUpdateThreadSemaphore.WaitOne(100))
                {
                    StartUpdateThread();
                }
                else
                {
                    // Start timer again
                    StartUpdateTimer();
                }
            }
        }

        private void StartUpdateThread()
        {
            // A new thread is created for each run. The worker itself releases the semaphore slot
            // that the caller took.
            _updateThread = new Thread(_threadStart);
            _updateThread.Name = "DotUpdateThread";
            _updateThread.Start();
            _aborted = false;
        }

        private void AbortUpdateThread()
        {
            if (_updateThread != null)
            {
                // Abort raises ThreadAbortException in the worker, whose catch block logs it.
                _updateThread.Abort();
                // Once the worker has ended, make sure its slot is free even if it was stopped
                // before reaching the code that releases it. A worker still blocked in the tool's
                // output frees the slot itself when the abort reaches it. The lock keeps a timer
                // tick from taking the slot for a new worker in between.
                lock (_runLock)
                {
                    // If the worker has not ended within 1000 ms, the slot is left for the
                    // worker's own finally block to release.
                    if (_updateThread.Join(1000))
                    {
                        // Resets the slot count to exactly one. If the slot is free (count 1),
                        // WaitOne(0) takes it and Release gives it back. If the ended worker still
                        // held it (count 0), WaitOne(0) fails at once and Release frees it.
                        // Calling Release alone on a free slot would exceed the maximum of 1 and
                        // throw.
                        _createNewUpdateThreadSemaphore.WaitOne(0);
                        _createNewUpdateThreadSemaphore.Release();
                    }
                }
            }
        }

        /// <summary>
        /// Worker body. Every path releases the semaphore slot once: through finally when active,
        /// directly when inactive. An inactive instance skips the tool and only re-arms the timer,
        /// so polling continues until Active becomes true again.
        /// </summary>
        private void DotUpdateOnUpdateThread()
        {
            if (_active)
            {
                try
                {
                    RunDotProcess();
                    if (!_aborted)
                    {
                        FireExitMessage("Process Done.");
                    }
                }
                catch (ThreadAbortException e)
                {
                    DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogMessage(Severity.Info,
                                                          "DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsExplorer",
                                                          _updateThread.Name + ": " + e.Message);
                }
                catch (Exception e)
                {
                    DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(e);
                }
                finally
                {
                    // A run ended by an abort must not restart the timer, because DrawImage has
                    // already started the replacement worker. A run that failed with any other
                    // exception still raises the event, so polling resumes after errors.
                    if (_updateThread.ThreadState != System.Threading.ThreadState.Aborted &&
                        _updateThread.ThreadState != System.Threading.ThreadState.AbortRequested &&
                        UpdateThreadCompleted != null)
                    {
                        UpdateThreadCompleted(this, EventArgs.Empty);
                    }
                    _createNewUpdateThreadSemaphore.Release();
                }
            }
            else
            {
                _createNewUpdateThreadSemaphore.Release();
                StartUpdateTimer();
            }
        }

        /// <summary>
        /// Calling Stop before Start restarts the countdown, so the next tick comes a full interval
        /// from now even if the timer was already running.
        /// </summary>
        private void StartUpdateTimer()
        {
            if (_updateTimer != null)
            {
                _updateTimer.Stop();
                _updateTimer.Start();
            }
        }

        private void StopUpdateTimer()
        {
            if (_updateTimer != null)
            {
                _updateTimer.Stop();
            }
        }

        private void RunDotProcess()
        {
            // Does no work, not even launching the tool, when no structure is set or it cannot
            // run. Otherwise the tool is started once for the image and again in GenerateMapFile
            // for the area map, and both receive the same command text.
            if (_dotStructure != null && _dotStructure.CanRun())
            {
                FireDotProgress("Analyzing...");
                var dot_structure = _dotStructure.MakeDot();
                FireDotProgress("Generating image...",true);
                // FileName and Arguments must be set before StartDotProcess launches the tool.
                SetDotProcessFileName();
                SetImageExtension();
                StartDotProcess();
                var command = CreateCommand(dot_structure);
                GenerateImage(command);
                // Reads only when standard error is redirected. StartDotProcess sets that to
                // false, so here the call returns without reading.
                GetStandardErrorString();
                GenerateMapFile(command);
                GetStandardErrorString();
                if (OnNewImage != null && _treeImage != null)
                {
                    OnNewImage(_treeImage);
                }
            }
        }

        private string CreateCommand(string dot_structure)
        {
            {
                // Wraps the structure's statements in a digraph with fixed layout settings. With
                // the defaults of 250 and 200, the size attribute becomes size="250 ,200". Every
                // node gets tooltip and URL set to \N, the Graphviz escape for the node's name, so
                // each cmapx area's href and title carry that node's id; GetMapping uses the href
                // as its key. A character with code 26 follows the closing brace.
                string command =
                    "digraph G {" + "size=\"" + _imageWidth + " ," + _imageHeight 
                    + "\"" + "ranksep=1.0;nodesep=.2;" + "charset=Latin1;" +   
                    "node[fontsize = 12, height = 1.4, width = 1.4, fixedsize = " +
                    "true, tooltip=\"\\N\", URL=\"\\N\"]" + dot_structure + "}" + (char)26;

                return command;
            }
        }

        private void GetStandardErrorString()
        {
            if (_dotProcess.StartInfo.RedirectStandardError)
            {
                _dotProcess.StandardError.ReadToEnd();
            }
        }

        private void GenerateImage(string command)
        {
            {
                // Sends the whole command on standard input, then decodes the tool's standard
                // output as an image. Output that cannot be decoded makes Image.FromStream throw,
                // and the worker catches and logs the exception.
                _dotProcess.StandardInput.Write(command);
                // Disposes the image handed out by the previous run before the new one is read.
                DisposeImage();
                // The image is copied, so it no longer depends on the process output stream,
                // which GDI+ may read from lazily.
                using (var image = Image.FromStream(_dotProcess.StandardOutput.BaseStream))
                {
                    _treeImage = new Bitmap(image);
                }
            }
        }

        private void DisposeImage()
        {
            if (_treeImage != null)
            {
                _treeImage.Dispose();
            }
        }

        private void StartDotProcess()
        {
            {
                // Redirecting input and output lets the command be piped in and the result read
                // back, and UseShellExecute must be false for redirection to work. The working
                // directory is the Graphviz folder.
                _dotProcess.StartInfo.CreateNoWindow = true;
                _dotProcess.StartInfo.RedirectStandardOutput = true;
                _dotProcess.StartInfo.UseShellExecute = false;
                _dotProcess.StartInfo.RedirectStandardOutput = true;
                _dotProcess.StartInfo.RedirectStandardError = false;
                _dotProcess.StartInfo.RedirectStandardInput = true;
                _dotProcess.StartInfo.WorkingDirectory = _graphVizDir;
                _dotProcess.Start();
            }
        }

        private void SetImageExtension()
        {
            {
                // Chooses the -T output format from GraphicType; any value outside the enum falls
                // back to gif. GenerateMapFile later overwrites Arguments with cmapx, which is why
                // this runs again before every image.
                switch (_graphPicType)
                {
                    case GraphPicType.png:
                        _dotProcess.StartInfo.Arguments = "-T png";
                        break;

                    case GraphPicType.jpg:
                        _dotProcess.StartInfo.Arguments = "-T jpg";
                        break;

                    case GraphPicType.gif:
                        _dotProcess.StartInfo.Arguments = "-T gif";
                        break;

                    default:
                        _dotProcess.StartInfo.Arguments = "-T gif";
                        break;
                }
            }
        }

        private void SetDotProcessFileName()
        {
            {
                // Chooses the layout executable under bin in the Graphviz folder by plain
                // concatenation, so a folder X\ gives X\bin\dot.exe. Any unknown value falls back
                // to dot.
                switch (_graphGenTool)
                {
                    case GraphGenTool.dot:
                        _dotProcess.StartInfo.FileName = _graphVizDir + "bin\\dot.exe";
                        break;

                    case GraphGenTool.twopi:
                        _dotProcess.StartInfo.FileName = _graphVizDir + "bin\\twopi.exe";
                        break;

                    case GraphGenTool.neato:
                        _dotProcess.StartInfo.FileName = _graphVizDir + "bin\\neato.exe";
                        break;

                    case GraphGenTool.circo:
                        _dotProcess.StartInfo.FileName = _graphVizDir + "bin\\circo.exe";
                        break;

                    case GraphGenTool.fdp:
                        _dotProcess.StartInfo.FileName = _graphVizDir + "bin\\fdp.exe";
                        break;

                    default:
                        _dotProcess.StartInfo.FileName = _graphVizDir + "bin\\dot.exe";
                        break;
                }
            }
        }

        private void FireDotProgress(string message, bool done = false)
        {
            if (OnProgressUpdate != null)
            {
                // Handlers run synchronously on the calling thread, which during a run is the
                // worker.
                OnProgressUpdate(message, done);
            }
        }

        private void FireExitMessage(string message = "")
        {
            if (OnProcessExit != null)
            {
                OnProcessExit(message);
            }
        }

        public void Dispose()
        {
            // The timer is stopped and disposed first so no new tick can start a worker. Then any
            // worker is aborted and the process is disposed.
            if (_updateTimer != null)
            {
                _updateTimer.Stop();
                _updateTimer.Dispose();
            }

            if (_updateThread != null)
            {
                _updateThread.Abort();
            }

            if (_dotProcess != null)
            {
                _dotProcess.Dispose();
            }

            // Once the completion handler is dropped, a worker that finishes after disposal no
            // longer restarts the timer through it.
            UpdateThreadCompleted = null;
        }

        #endregion Private Methods

        #endregion Methods

        #region Member Fields

        /// <summary>
        /// Selects which Graphviz layout executable SetDotProcessFileName launches.
        /// </summary>
        public enum GraphGenTool
        {
            dot,
            twopi,
            neato,
            circo, 
            fdp
        };

        /// <summary>
        /// Output format passed as the -T argument for the image run.
        /// </summary>
        public enum GraphPicType
        {
            png,
            jpg,
            gif,
        };

        #endregion Member Fields

        #region Properties

        internal bool Active
        {
            get
            {
                return _active;
            }
            // The setter starts the timer for either value. When Active is false, each tick's
            // worker skips the tool and re-arms the timer, so drawing pauses while polling
            // continues.
            set
            {
                _active = value;
                if (_updateTimer != null)
                {
                    _updateTimer.Start();
                }
            }
        }

        /// <summary>
        /// Image created for the IPS-tree.
        /// </summary>
        public Image TreeImage
        {
            get
            {
                return _treeImage;
            }
        }

        public GraphGenTool GraphGenToolAlgo
        {
            get
            {
                return _graphGenTool;
            }
            set
            {
                _graphGenTool = value;
            }
        }

        public GraphPicType GraphicType
        {
            get
            {
                return _graphPicType;
            }
            set
            {
                _graphPicType = value;
            }
        }

        /// <summary>
        /// Milliseconds from the end of one run, or from an inactive tick, to the next tick. The
        /// timer's Interval setter throws for zero or less.
        /// </summary>
        public int UpdateInterval
        {
            get
            {
                return _updateinterval;
            }  
            set
            {
                _updateinterval = value;
                if (_updateTimer != null)
                {
                    _updateTimer.Interval = value;
                }
            }
        }
        #endregion Properties

        #region Private Fields

        private System.Timers.Timer _updateTimer;
        private Process _dotProcess;
        private string _graphVizDir;
        private GraphGenTool _graphGenTool;
        private GraphPicType _graphPicType;
        private Image _treeImage;
        private bool _aborted;
        private DotStructure _dotStructure;
        private int _updateinterval = 7000;
        /// <summary>
        /// Width and height are written into the graph's size attribute by CreateCommand.
        /// </summary>
        private int _imageWidth = 250;
        private int _imageHeight = 200;
        /// <summary>
        /// Single slot, held by at most one worker at a time. RunUpdateThread takes it, and the
        /// worker releases it or AbortUpdateThread resets it.
        /// </summary>
        private readonly Semaphore _createNewUpdateThreadSemaphore = new Semaphore(1, 1);
        private readonly object _runLock = new object();

        private bool _active = true;

        /// <summary>
        /// Maps each area's href to its Mapping. It is locked on itself because the worker rebuilds
        /// it while PointToIpsDeviceName may read it from another thread.
        /// </summary>
        Hashtable _mappings = new Hashtable();
        private ThreadStart _threadStart;
        private Thread _updateThread;

        #endregion Private Fields

        #region Interface Funcitons

        /// <summary>
        /// Sets the source of the graph text; until it is set, RunDotProcess does nothing.
        /// </summary>
        internal void SetDotCreator(DotStructure dotStructure)
        {
            _dotStructure = dotStructure;
        }

        #endregion


        /// <summary>
        /// Clears the old regions, restarts the same Process object with cmapx output and sends the
        /// same command. FileName and the working directory carry over from the image run. The
        /// output is loaded as XML, so a load failure goes to the worker's catch and leaves
        /// _mappings empty.
        /// </summary>
        private void GenerateMapFile(string command)
        {
            lock (_mappings)
            {
                _mappings.Clear();
            }

            _dotProcess.StartInfo.Arguments = "-T cmapx";
            _dotProcess.Start();

            _dotProcess.StandardInput.Write(command);

            var xmlDocument = new XmlDocument();
            xmlDocument.Load(_dotProcess.StandardOutput.BaseStream);

            GetMapping(xmlDocument);

        }

        /// <summary>
        /// Builds one Mapping for each child of the /map root from its shape, href, title and
        /// coords attributes, keyed by href. Hashtable.Add throws on a duplicate or null href; the
        /// catch logs the error, children before that point stay and later ones are not added. A
        /// missing root also ends in the catch.
        /// </summary>
        private void GetMapping(XmlDocument doc)
        {
            string shape = null;
            string href = null;
            string tooltip = null;
            string coord = null;
            try
            {
                lock (_mappings)
                {
                    XmlNode root = doc.SelectSingleNode("/map");

                    foreach (XmlNode node in root.ChildNodes)
                    {
                        XmlAttribute attr = node.Attributes["shape"];
                        if (attr != null)
                        {
                            shape = attr.Value;
                        }

                        attr = node.Attributes["href"];
                        if (attr != null)
                        {
                            href = attr.Value;
                        }

                        attr = node.Attributes["title"];
                        if (attr != null)
                        {
                            tooltip = attr.Value;
                        }

                        attr = node.Attributes["coords"];
                        if (attr != null)
                        {
                            coord = attr.Value;
                        }

                        _mappings.Add(href, new Mapping(shape, href, tooltip, coord));

                    }
                }

            }
            catch (Exception e)
            {
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(e);
            }
        }

        /// <summary>
        /// Returns the Name of the first Mapping whose IsPointInRegion accepts the point, or an
        /// empty string when none does, including before any map is built. Hashtable enumeration
        /// order is not specified, so for overlapping regions the winner is not fixed.
        /// </summary>
        public string PointToIpsDeviceName(Point imagePoint)
        {
            lock (_mappings)
            {
                foreach (Mapping mapping in _mappings.Values)
                {
                    if (mapping.IsPointInRegion(imagePoint))
                    {
                        {
                            return mapping.Name;
                        }
                    }
                }
            }
            return "";
        }
    }
}
