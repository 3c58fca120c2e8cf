/*
 * Publishes a group of machines to the host as tags. Each machine gets a bypass tag, and the group
 * adds local Error, ErrorCode, CommandNumber and arg2 to arg9 tags. CellGroupDescriptor supplies
 * the tag names. The tag objects are built once, under a lock, on the first access outside design
 * mode, and saved bypass values are then reloaded from a per-component file. A one-shot timer,
 * rearmed after each tick, raises OnDataUpdate with all tags and then drains the GUI work queue.
 * Internal helpers let other cell code read arguments, the command tag and the machines not on
 * bypass, and SaveTagValues persists the bypass values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Drawing;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeConverters;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeEditors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Custom;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using System.Drawing.Design;
using System.IO;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProtoTypes
{
    [ControlInfo("Cell Group", "Cell controls", "DRAVEVIO AS, Robotics"), ToolboxBitmap(typeof(CellGroup), "Resources.Bitmaps.arrayView.png")]
    public class CellGroup : ComponentBase, IDataSource
    {
        public event DataUpdateEventHandler OnDataUpdate;
        public event TagListChangeEventHandler OnTagListChanged;
        /// <summary>
        /// Raised synchronously by AddLogMessage, and only when a handler is attached.
        /// </summary>
        public event Action<string> OnLogMessage;

        /// <summary>
        /// The tag list is built from this list only once, so machines assigned after the first tag
        /// access get no bypass tag.
        /// </summary>
        List<IMachine> _machines = new List<IMachine>();
        /// <summary>
        /// Guards only the one-time construction of _tags; reads of the finished list take no lock.
        /// </summary>
        private object _lockObject = new object();

        public CellGroup()
        {
            InitializeComponent();
            _guiQueue = new GUIQueue();
            _metaData = new CellGroupDescriptor(this);
            // Started last because the first tick reads Tags, which needs _metaData, and then
            // drains _guiQueue.
            StartUpdateTimer();
        }

        /// <summary>
        /// This constructor also adds the group to the given container.
        /// </summary>
        public CellGroup(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
            _guiQueue = new GUIQueue();
            _metaData = new CellGroupDescriptor(this);
            StartUpdateTimer();
        }

        [
        TypeConverter(typeof(IMachineListTypeConverter)),
        Editor(typeof(MultipleMachineEditor), typeof(UITypeEditor)),
        DesignerVisible(true), Category("Data")]
        public List<IMachine> Machines
        {
            get { return _machines; }
            set { _machines = value; }
        }

        public IGroupDescriptor MetaData
        {
            get { return _metaData; }
        }

        public uint UpdateRate
        {
            // Milliseconds, used as the timer's due time. Each tick rearms the timer after its
            // work, so updates come about 250 ms after the previous tick ends rather than at a
            // fixed rate.
            get { return 250; }
        }

        public IDataServerTag[] Tags
        {
            get
            {
                CreateTagListIfNeeded();
                // Returns a copied array. In design mode the list is never built, so an empty
                // array is returned.
                return _tags != null ? _tags.ToArray() : new IDataServerTag[0];
            }
        }

        public bool Ready // if the data source is part of a custom GUI then this must say yes
        {
            get { return true; }
        }

        protected override void OnInitComponent()
        {
            base.OnInitComponent();
        }

        public IDataServerTag GetTag(string name)
        {
            CreateTagListIfNeeded();
            // The name comparison ignores case and returns the first match, or null if no tag has
            // that name.
            return _tags.Where(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        }

        public IDataServerTag GetTag(string name, CancellationToken token)
        {
            // The token is not consulted; the lookup is synchronous.
            return GetTag(name);
        }


        /// <summary>
        /// Created the tag list that we use to report back to RobView
        /// We need to generate it when the tags are read from the design control
        /// </summary>
        private void CreateTagListIfNeeded()
        {
            if (InDesignMode())
                return;

            lock (_lockObject)
            {
                // Checked inside the lock so that two threads arriving at once build the list only
                // once.
                if (_tags == null)
                {
                    _tags = new List<CellTag>();

                    foreach (string tag in _metaData.Tags)
                    {
                        // A tag binds to the machine whose bypass tag name it equals exactly.
                        // Tags matching no machine become local tags.
                        IMachine machine = _machines.Where(r => tag.Equals(r.Name + ".bypass")).FirstOrDefault();

                        if (machine != null)
                            _tags.Add(new CellTag(tag, machine, this));
                        else
                        {
                            // CommandNumber gets the command tag type that GetCommandTag looks
                            // for. The Error and ErrorCode tags are kept for SetError, and the
                            // case-insensitive match lets the descriptor's "Error" and "ErrorCode"
                            // qualify.
                            CellTag newTag = tag.Equals("CommandNumber", StringComparison.OrdinalIgnoreCase) ? new CellCommandTag(tag, this) : new CellTag(tag, this);
                            if (tag.Equals("error", StringComparison.OrdinalIgnoreCase))
                                _errorTag = newTag;
                            if (tag.Equals("errorcode", StringComparison.OrdinalIgnoreCase))
                                _errorCodeTag = newTag;

                            _tags.Add(newTag);
                        }
                    }
                    // Values load on a worker task after the list is in place, so early reads may
                    // still see unloaded values.
                    LoadValues();
                }
            }
        }


        readonly GUIQueue _guiQueue; // to be able to use the graphical systems
        readonly IGroupDescriptor _metaData;
        private Timer _dataUpateTimer = null;
        private List<CellTag> _tags;
        private CellTag _errorTag;
        private CellTag _errorCodeTag;
        private IContainer components;

        private void StartUpdateTimer()
        {
            if (!InDesignMode())
                _dataUpateTimer = new Timer(FireOnDataUpdate, null, UpdateRate, Timeout.Infinite);
        }


        private void FireOnDataUpdate(object state)
        {
            if (IsDisposed)
                return;

            // The GUI queue is drained only when a subscriber exists, so queued work waits until
            // something listens.
            if (OnDataUpdate != null)
            {
                OnDataUpdate(this, Tags);
                _guiQueue.ProcessQueue();
            }

            try
            {
                // Rearms the one-shot timer. Dispose can run between the IsDisposed check and this
                // call, which makes Change throw ObjectDisposedException.
                _dataUpateTimer.Change(UpdateRate, Timeout.Infinite);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        internal IEnumerable<IMachine> GetMachinesNotOnBypass()
        {
            if (_tags == null)
                CreateTagListIfNeeded();

            // The query is deferred, so bypass values are read when the result is enumerated. A
            // bypass value of 0 means not bypassed: if "Robot1.bypass" is 0, Robot1 is included,
            // and if it is 1, Robot1 is left out.
            IEnumerable<IMachine> machines = _tags.Where(x => x.Machine != null && x.InternalValue == 0).Select(x => x.Machine);
            return machines;
        }

        internal void AddLogMessage(string message)
        {
            if (OnLogMessage != null)
                OnLogMessage(message);
        }

        internal void SetError(uint errorCode)
        {
            // Both fields are set only by CreateTagListIfNeeded, so the tag list must already be
            // built.
            _errorTag.InternalValue = 1;
            _errorCodeTag.InternalValue = (int)errorCode;

        }

        /// <summary>
        /// We need to check if were runnging a design time test, in wich case we totally can not
        /// expect to be hooked up to a simulator or a robot
        /// </summary>
        /// <returns></returns>
        private bool InDesignMode()
        {
            IPlugin plugin = API.Plugins.GetActivePlugin();
            if (plugin != null)
            {
                IUserScreens screens = plugin.GetService<IUserScreens>() as IUserScreens;
                if (screens != null && screens.InDesignMode)
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Get an argument. names are 0 based 
        /// </summary>
        /// <param name="argNum"></param>
        /// <returns></returns>
        internal CellTag GetArg(int argNum)
        {
            const string prefix = "arg";
            CreateTagListIfNeeded();

            // GetArg(3) looks for "arg3" regardless of case. The descriptor creates only arg2 to
            // arg9, so other numbers return null.
            string tagName = prefix + argNum;
            if (_tags == null)
                return null;

            return _tags.Where(x => x.Name.Equals(tagName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        }

        /// <summary>
        /// The CellGroup can not handle saving when it gets closed 
        /// Instead we need to dump the values once they change.
        /// </summary>
        internal void SaveTagValues()
        {
            // Writes on a worker task and returns at once. Only machine bypass tags are saved, one
            // "name:value" line each, for example "Robot1.bypass:1", and the file is overwritten.
            Task.Factory.StartNew(() =>
            {
                using (StreamWriter file = File.CreateText(GetFileName()))
                {
                    foreach (CellTag tag in _tags)
                    {
                        if (tag.Machine != null)
                            file.WriteLine(tag.Name + ":" + tag.Value);
                    }
                }
            }
            );
        }

        private string GetFileName()
        {
            // For a component named "Cell1" this gives "Cell1.dat" inside ComponentPath.
            return Path.Combine(ComponentPath, Name + ".dat");
        }

        private void LoadValues()
        {
            Task.Factory.StartNew(() =>
            {
                string fileName = GetFileName();

                // A missing file leaves every tag at its initial value.
                if (!File.Exists(fileName))
                    return;
                using (StreamReader file = File.OpenText(fileName))
                {
                    string content = file.ReadToEnd();
                    // Splitting on '\n' leaves the '\r' from WriteLine's line ending on each line.
                    // int.Parse accepts that as trailing whitespace.
                    string[] lines = content.Split('\n');
                    foreach (string line in lines)
                    {
                        if (!String.IsNullOrWhiteSpace(line.Trim()))
                        {
                            string[] parts = line.Split(':');
                            string tagName = parts[0];
                            // The value is the text after the first colon, and it must be an
                            // integer.
                            int tagValue = int.Parse(parts[1]);

                            // Unlike GetTag, this match is case-sensitive. Names with no matching
                            // tag are ignored.
                            CellTag tag = _tags.Where(x => x.Name.Equals(tagName)).FirstOrDefault();
                            if (tag != null)
                                tag.SetValue(tagValue);
                        }
                    }
                }
            }
            );
        }

        internal CellCommandTag GetCommandTag()
        {
            // Only CommandNumber is built as a CellCommandTag, so this returns that tag or null.
            return _tags.OfType<CellCommandTag>().FirstOrDefault();
        }

        /// <summary>
        /// Execute work on the GUI thread.
        /// </summary>
        /// <param name="work"></param>
        public void QueueGuiWork(Action work)
        {
            // FireOnDataUpdate drains this queue after each update that has subscribers.
            _guiQueue.QueueGuiWork(work);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposed regardless of the disposing flag; a tick already running checks IsDisposed,
            // and a Change on the disposed timer is caught there.
            if (_dataUpateTimer != null)
                _dataUpateTimer.Dispose();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #region Component Designer generated code
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        #endregion

        /// <summary>
        /// The explicit interface member exposes the component's Name, which is also the base name
        /// of the value file.
        /// </summary>
        string IDataSource.Name { get { return base.Name; } }
    }



    /// <summary>
    /// Description of the Group. All tags must be known when the group starts
    /// The tags exported are auto generated from the tags of the machine
    /// and a few local tags
    /// </summary>
    internal class CellGroupDescriptor : IGroupDescriptor
    {
        private CellGroup _cellGroup = null;

        public CellGroupDescriptor(CellGroup cellGroup)
        {
            _cellGroup = cellGroup;
        }

        #region Implementation of IGroupDescriptor
        public int UpdateRate
        {
            get { return 100; }
        }

        public IList<string> Tags
        {
            get
            {
                // Builds a new list on every call, in this order: machines in Machines order, then
                // Error, ErrorCode, CommandNumber and the arguments. Two machines give 2 + 3 + 8 =
                // 13 names.
                List<string> tagList = new List<string>();
                foreach (IMachine machine in _cellGroup.Machines)
                    tagList.Add(machine.Name + ".bypass");
                tagList.Add("Error");
                tagList.Add("ErrorCode");
                tagList.Add("CommandNumber");
                // The range i = 2 to 9 gives eight tags, arg2 to arg9.
                for (int i = 2; i < 10; i++)
                    tagList.Add("arg" + i);

                return tagList;
            }
        }
        #endregion
    }
}
