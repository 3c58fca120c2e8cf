/*
 * View models for a tree of machines, their data servers and the tags each server offers. The root
 * model lists one MachineViewModel per plant machine and follows the plant's create and remove
 * events. Each machine rebuilds its server nodes on connection or content changes. A
 * ServerViewModel browses its server's tags on a pool thread into a ServerSignalGroup tree, then
 * turns it into group and signal nodes when the browse completes. Adding a server or a signal is
 * passed on to GlobalServerGroupControl by name, and the root model must be built before any tree
 * item because they all read its static dispatcher.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Threading;
using DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using System.Collections.ObjectModel;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup.Model
{
    public class SignalTreeViewViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so each new SignalTreeViewViewModel replaces the dispatcher for every tree item
        /// created after it.
        /// </summary>
        private static Dispatcher _guiDispatcher;
        private GlobalServerGroupControl _globalServerGroupControl;
        private IPlantStructure _plantStructure;

        /// <summary>
        /// Machine nodes, wrapped with the dispatcher of the thread that builds this model.
        /// </summary>
        private readonly DispatchingCollection<ObservableCollection<TreeViewItemViewModel>, TreeViewItemViewModel> _machines;

        public static Dispatcher GuiDispatcher
        {
            get { return _guiDispatcher; } 
        }
                
        internal SignalTreeViewViewModel(GlobalServerGroupControl globalServerGroupControl, IPlantStructure plantStructure)
        { 
            // Set before any MachineViewModel is created below, because their base constructor
            // reads GuiDispatcher.
            _guiDispatcher = Dispatcher.CurrentDispatcher;
            _globalServerGroupControl = globalServerGroupControl;

            _plantStructure = plantStructure;
            _machines = new DispatchingCollection<ObservableCollection<TreeViewItemViewModel>, TreeViewItemViewModel>(new ObservableCollection<TreeViewItemViewModel>(), Dispatcher.CurrentDispatcher);
            if (_plantStructure != null)
            {
                // Existing machines are added once here; later ones arrive through ElementCreated.
                foreach (IMachine machine in _plantStructure.GetAllElements<IMachine>())
                {
                    Machines.Add(new MachineViewModel(null,this, machine));
                }

                _plantStructure.ElementCreated += plantStructure_ElementCreated;
                _plantStructure.ElementRemoved += plantStructure_ElementRemoved;
            }
        }

        void plantStructure_ElementRemoved(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.IElement element)
        {
            // Elements that are not machines are ignored.
            var machine = element as IMachine;
            if (machine != null)
            {
                // Matches by machine name, not by reference, and the first match wins. The cast
                // assumes each entry is a MachineViewModel.
                TreeViewItemViewModel machineViewModel = (from x in _machines where ((MachineViewModel)x).Machine.Name == machine.Name select x).FirstOrDefault();
                if (machineViewModel != null)
                {
                    // Disposing detaches the node from the machine's events before it leaves the
                    // tree.
                    machineViewModel.Dispose();
                    Machines.Remove(machineViewModel);
                }
            }
        }

        private void plantStructure_ElementCreated(IElement element)
        {
            var machine = element as IMachine;
            if (machine != null)
            {
                Machines.Add(new MachineViewModel(null,this,machine));
            }
        }

        /// <summary>
        /// Forwards the server name to the control; ServerViewModel's AddServerCommand ends here.
        /// </summary>
        public void AddServer(string serverName)
        {
            _globalServerGroupControl.AddServer(serverName);

        }
        /// <summary>
        /// Receives the "group.signal@server" names sent by the tree's double-click handler.
        /// </summary>
        public void AddSignal(string signalTag)
        {
            _globalServerGroupControl.AddSignal(signalTag);
        }

        
        public DispatchingCollection<ObservableCollection<TreeViewItemViewModel>, TreeViewItemViewModel> Machines
        {
            get { return _machines; }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Disposes each machine node, which detaches its event handlers, then detaches from the
        /// plant structure. The Machines collection itself is left unchanged.
        /// </summary>
        public void Dispose()
        {
            if (_plantStructure != null)
            {
                foreach (TreeViewItemViewModel machine in Machines)
                {
                    machine.Dispose();
                }

                _plantStructure.ElementCreated -= plantStructure_ElementCreated;
                _plantStructure.ElementRemoved -= plantStructure_ElementRemoved;
            }
        }
    }

    /// <summary>
    /// Tree node for one machine. It has no placeholder child, so its server children are built at
    /// once and rebuilt whenever the machine reports a change.
    /// </summary>
    public class MachineViewModel : TreeViewItemViewModel
    {
        private IMachine _machine;
        private System.Windows.Media.Imaging.BitmapImage _image;
        private SignalTreeViewViewModel _signalTreeViewVM;

        public MachineViewModel(TreeViewItemViewModel parent, SignalTreeViewViewModel signalTreeViewVM, IMachine machine)
            : base(parent)
        {
            _machine = machine;
            _signalTreeViewVM = signalTreeViewVM;
            _machine.ConnectionChanged += machine_ConnectionChanged;
            _machine.ContentChanged += machine_ContentChanged;

            BuildMachine();
        }

        /// <summary>
        /// Children come in this order: the IPS data server, then the controller's data server,
        /// each shown with its owner's image, then every other server that is an IDataServer, shown
        /// with the server's own image. Clearing first means each rebuild replaces all server nodes
        /// and drops any tags they had browsed.
        /// </summary>
        private void BuildMachine()
        {
            // The lock is on the machine object itself, so it only orders this rebuild against
            // other code that locks the same object.
            lock (_machine)
            {
                Children.Clear();
                if (_machine.IPS != null && _machine.IPS.DataServer != null)
                {
                    Children.Add(new ServerViewModel(this, _signalTreeViewVM, _machine.IPS.DataServer, _machine.IPS.Image));
                }
                if (_machine.Controller != null && _machine.Controller.DataServer != null)
                {
                    Children.Add(new ServerViewModel(this, _signalTreeViewVM, _machine.Controller.DataServer, _machine.Controller.Image));
                }

                foreach (IServer server in _machine.Servers)
                {
                    IDataServer dataServer = server as IDataServer;
                    if (dataServer != null)
                        Children.Add(new ServerViewModel(this, _signalTreeViewVM, dataServer));
                }
            }

        }

        /// <summary>
        /// Rebuilding creates new ServerViewModels, whose constructors fetch their menu texts from
        /// Translation again.
        /// </summary>
        internal void Translate()
        {
            BuildMachine();
        }

        private void machine_ConnectionChanged(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.IMachine sender,
            object content, bool connected)
        {
            BuildMachine();
            // Clearing the cache makes the next Image read convert the machine image again.
            _image = null;

            OnPropertyChanged("Image");
        }

        private void machine_ContentChanged(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.IMachine sender)
        {
            BuildMachine();
            _image = null;

            OnPropertyChanged("Image");
            // Bindings re-read Name from the machine after this notification.
            OnPropertyChanged("Name");
        }

        internal IMachine Machine
        {
            get { return _machine; }
        }

        public string Name
        {
            get { return _machine.Name; }
        }
        public System.Windows.Media.Imaging.BitmapImage Image
        {
            get
            {
                // Converts the System.Drawing image to a WPF BitmapImage once and caches it. It
                // does this by writing PNG into a memory stream and decoding from that stream.
                if (_image == null)
                {
                    _image = new System.Windows.Media.Imaging.BitmapImage();

                    try
                    {
                        using (var ms = new System.IO.MemoryStream())
                        {
                            _machine.Image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                            // Rewinds so the decoder reads the PNG just written from its start.
                            ms.Seek(0, System.IO.SeekOrigin.Begin);

                            _image.BeginInit();
                            // OnLoad decodes the whole stream during EndInit, so the image stays
                            // valid after the using block disposes the stream.
                            _image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                            _image.StreamSource = ms;
                            _image.EndInit();
                        }
                    }
                    catch
                    {
                        // On any failure, such as a missing machine image, null is returned and
                        // the next read tries again.
                        _image = null;
                    }
                }

                return _image;
            }
            
        }

        /// <summary>
        /// Only detaches this node's own handlers; its server children keep the base no-op Dispose.
        /// </summary>
        public override void Dispose()
        {
            if (_machine != null)
            {
                _machine.ConnectionChanged -= machine_ConnectionChanged;
                _machine.ContentChanged -= machine_ContentChanged;
            }
        }
    }

    /// <summary>
    /// Group node built eagerly: its constructor creates nodes for the whole subtree below the
    /// group at once.
    /// </summary>
    public class ServerSignalGroupViewModel : TreeViewItemViewModel
    {

        private ServerSignalGroup _signalGroup;
        

        public ServerSignalGroupViewModel(TreeViewItemViewModel parent, ServerSignalGroup signalGroup)
            : base(parent)
        {
            _signalGroup = signalGroup;
            
            // Signals come before subgroups here, each set ordered by name with NaturalComparer.
            // The server node uses the opposite order at its top level.
            foreach (ServerSignal signal in signalGroup.Signals.OrderBy(x => x.Name, new NaturalComparer<string>(x => x, NaturalComparerOptions.InsertStringComparer)))
            {
                Children.Add(new ServerSignalViewModel(this, signal));
            }

            foreach (ServerSignalGroup signalGroup1 in signalGroup.Children.OrderBy(x => x.Name, new NaturalComparer<string>(x => x, NaturalComparerOptions.InsertStringComparer)))
            {
                Children.Add(new ServerSignalGroupViewModel(this, signalGroup1));
            }
        }

        public string Name
        {
            get
            {
                return _signalGroup.Name;
            }
        }
    }

    public class ServerSignalViewModel : TreeViewItemViewModel
    {
        ServerSignal _signal;
        public ServerSignalViewModel(TreeViewItemViewModel parent,
            ServerSignal signal)
            : base(parent)
        {
            _signal = signal;
        }

        public string Name
        {
            get
            {
                return _signal.Name;
            }
        }

        /// <summary>
        /// For example "A.B.X@S". This is the string the double-click handler sends to AddSignal.
        /// </summary>
        public string GetFullName()
        {
            return _signal.FullName();
        }

        public string GetServerName()
        {
            return _signal.GetServerName();
        }
    }

    /// <summary>
    /// Lazily loaded node for one data server. Expanding or refreshing it starts a tag browse whose
    /// results become its children.
    /// </summary>
    public class ServerViewModel : TreeViewItemViewModel
    {
        private IDataServer _server;
        private System.Windows.Media.Imaging.BitmapImage _image;
        private bool _loading = false;
        private ServerSignalGroup _signalGroup;
        private System.Drawing.Image _serverImage;
        private MachineViewModel _machineParent;
        private SignalTreeViewViewModel _signalTreeViewVM;
        private System.Windows.Input.ICommand _refreshCommand;
        private System.Windows.Input.ICommand _addServerCommand;
        private string _refreshText;
        private string _addServerText;

        /// <summary>
        /// Used for the IPS and controller servers, whose images come from their owner rather than
        /// from the server.
        /// </summary>
        public ServerViewModel(TreeViewItemViewModel parent,SignalTreeViewViewModel signalTreeViewVM,IDataServer server, System.Drawing.Image image)
            : this(parent, signalTreeViewVM, server)
        {
            _serverImage = image;
            _machineParent = parent as MachineViewModel;
        }

        /// <summary>
        /// Passes true to the base so the node starts with the placeholder child and can be
        /// expanded before any tags are loaded.
        /// </summary>
        public ServerViewModel(TreeViewItemViewModel parent, SignalTreeViewViewModel signalTreeViewVM, IDataServer server)
            : base(parent, true)
        {
            _signalTreeViewVM = signalTreeViewVM;
            _server = server;
            // Menu texts are fetched once per node; SetRefreshText and SetAddServerText replace
            // them and notify bindings.
            _refreshText = Translation.GetString("menuItemRefresh", "Refresh");
            _addServerText = Translation.GetString("menuItemAddServer", "Add server");
        }

        public string Name
        {
            get
            {
                if (_loading)
                {
                    // Shown while a browse is in progress.
                    return "Loading tags from " + _server.Name;
                }
                return _server.Name;
            }
        }

        public System.Windows.Media.Imaging.BitmapImage Image
        {
            get
            {
                if (_image == null)
                {
                    _image = new System.Windows.Media.Imaging.BitmapImage();

                    try
                    {
                        using (var ms = new System.IO.MemoryStream())
                        {
                            // A supplied owner image is used in place of the server's own image.
                            if (_serverImage != null)
                            {
                                _serverImage.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                            }
                            else
                            {
                                _server.Image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                            }
                            
                            ms.Seek(0, System.IO.SeekOrigin.Begin);

                            _image.BeginInit();
                            _image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                            _image.StreamSource = ms;
                            _image.EndInit();
                            
                        }
                    }
                    catch 
                    {
                        // A failed conversion returns null and is retried on the next read.
                        _image = null;
                    }
                }

                return _image;
            }
            
        }

        public System.Windows.Input.ICommand RefreshCommand
        {
            get
            {
                if (_refreshCommand == null)
                {
                    // Created on first use and reused afterwards.
                    _refreshCommand = new RelayCommand(x => Refresh());
                }
                return _refreshCommand;
            }
        }

        public void SetRefreshText(string text)
        {
            _refreshText = text;
            OnPropertyChanged("RefreshText");
        }
        public string RefreshText
        {
            get
            {
                return _refreshText;
            }
        }

        private void Refresh()
        {
            // Clearing also removes the placeholder if the node was never expanded. As a result,
            // the later IsExpanded = true in the completion handler does not start a second
            // browse.
            Children.Clear();

            LoadChildren();

            
        }

        /// <summary>
        /// Browsing runs on a pool thread. A fresh root group is created each time, so the results
        /// of a second browse replace the first rather than merging with it; the tags and the
        /// completion of a browse that a later one has replaced are dropped.
        /// </summary>
        protected override void LoadChildren()
        {
            System.Threading.ThreadPool.QueueUserWorkItem(x =>
                {
                    // These run on the pool thread, so the Name change is raised off the GUI
                    // thread.
                    _loading = true;
                    OnPropertyChanged("Name");
                    // Root group with no parent and the server name as ServerName, so its signals
                    // get "...@server" names and its own name stays out of their paths.
                    var signalGroup = new ServerSignalGroup(null, _server.Name);
                    signalGroup.ServerName = _server.Name;
                    _signalGroup = signalGroup;
                    _server.BrowseTags((s, tag) => { if (_signalGroup == signalGroup) currentServer_OnTagFound(s, tag); },
                        (s, tags, result) => { if (_signalGroup == signalGroup) currentServer_OnSearchComplete(s, tags, result); });
                });
        }

        public System.Windows.Input.ICommand AddServerCommand
        {
            get
            {
                if (_addServerCommand == null)
                {
                    _addServerCommand = new RelayCommand(x => AddServer());
                }
                return _addServerCommand;
            }
        }
        public void SetAddServerText(string text)
        {
            _addServerText = text;
            OnPropertyChanged("AddServerText");
        }
        public string AddServerText
        {
            get
            {
                return _addServerText;
            }
        }
        private void AddServer()
        {
            _signalTreeViewVM.AddServer(_server.Name);
            
        }

        /// <summary>
        /// Children are added only for Complete or TagLimitReached; any other result only clears
        /// _loading and restores the name.
        /// </summary>
        void currentServer_OnSearchComplete(IDataServer server, IEnumerable<TagMetadata> tags, SearchResult result)
        {
            // Top-level groups are added before top-level signals, each set ordered by name with
            // NaturalComparer.
            if (result == SearchResult.Success || result == SearchResult.IncompleteDueResource)
            {
                foreach (ServerSignalGroup singalGroup in _signalGroup.Children.OrderBy(x => x.Name, new NaturalComparer<string>(x => x, NaturalComparerOptions.InsertStringComparer)))
                {
                    Children.Add(new ServerSignalGroupViewModel(this, singalGroup));
                }

                foreach (ServerSignal signal in _signalGroup.Signals.OrderBy(x => x.Name, new NaturalComparer<string>(x => x, NaturalComparerOptions.InsertStringComparer)))
                {
                    Children.Add(new ServerSignalViewModel(this, signal));
                }

                _loading = false;
                // Expands this node and, through the setter, every ancestor. No placeholder is
                // left, so no further load starts.
                IsExpanded = true;
                OnPropertyChanged("Name");

            }
            else
            {
                _loading = false;
                OnPropertyChanged("Name");
            }
            
        }

        void currentServer_OnTagFound(IDataServer server, TagMetadata tag)
        {
            // Each found tag path is split into groups and a signal under the current root group,
            // e.g. "A.B.X" becomes group A, group B and signal X.
            _signalGroup.AddTag(tag.TagName);
        }

        public override string ToString()
        {
            // Gives the loading text while a browse is running.
            return Name;
        }
    }
}
