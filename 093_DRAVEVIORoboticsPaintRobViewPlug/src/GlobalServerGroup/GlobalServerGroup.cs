/*
 * Exposes the tags of the shared GlobalTaglist instance as a designer data source: the constructor
 * hooks two callbacks on that list, and each one is raised again as this component's own event. A
 * data update first goes to OnDataUpdate subscribers, and then any GUI work queued through
 * QueueGuiWork is run. In the designer, Tags and GetTag return null and data updates are dropped.
 * Dispose unhooks both callbacks so the shared list no longer calls into a disposed component.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;
using DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens.GlobalServerGroup
{
    class GlobalGroupDescriptor : IGroupDescriptor
    {
        /// <summary>
        /// Default rate used only by the parameterless constructor; the other constructor
        /// overwrites it.
        /// </summary>
        int _groupUpdateRate = 250;
        List<string> _lstActiveTags = new List<string>();

        public GlobalGroupDescriptor()
        {
        }

        public GlobalGroupDescriptor(int groupUpdateRate ,List<string> activeTags)
        {
            // The list is kept by reference, not copied, so the read-only view returned by Tags
            // shows any later changes made to that same list object.
            this._lstActiveTags = activeTags;
            this._groupUpdateRate = groupUpdateRate;
        }
        public int UpdateRate
        {
            get
            {
                return _groupUpdateRate;
            }
        }

        public IList<string> Tags
        {
            get 
            {
                return _lstActiveTags.AsReadOnly(); 
            }
        }
    }

    [DoNotPersist]
    [ControlInfo("GlobalServerGroup", "Data Binding", "DRAVEVIO AS, Robotics")]
    [ToolboxBitmap(typeof(GlobalServerGroup), "server_earth.png")]
    public class GlobalServerGroup : ComponentBase, IDataSource
    {
        private GlobalTaglist _globalTaglist = null;
        GlobalGroupDescriptor _globalGroupDescriptor = null;
        GUIQueue _guiQueue = null;
        private IContainer components;

        public GlobalServerGroup()
        {
            InitializeComponent();
            // The name is fixed to the type name, "GlobalServerGroup", and the Name property below
            // is read-only in the designer.
            Name = this.GetType().Name;

            _globalTaglist = GlobalTaglist.Instance;
            // The rate of 250 given here is the value that UpdateRate reports.
            _globalGroupDescriptor = new GlobalGroupDescriptor(250, _globalTaglist.TagNameList);

            // These subscriptions must be removed in Dispose, or the shared list keeps this
            // component alive and keeps calling it.
            _globalTaglist.OnDataUpdateCallback += new DataUpdateCallback(_globalTaglist_OnDataUpdateCallback);
            _globalTaglist.OnTagListChangeCallback += new TagListChangeCallback(_globalTaglist_OnTagListChangeCallback);
            _guiQueue = new GUIQueue();
        }

        void _globalTaglist_OnTagListChangeCallback(IDataServerTag[] tags)
        {
            if (OnTagListChanged != null)
            {
                OnTagListChanged(this, tags);
            }
        }

        [DesignerVisible(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [ReadOnly(true)]
        public new string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
            }
        }

        #region IDataSource Members

        public event DataUpdateEventHandler OnDataUpdate;
        public event TagListChangeEventHandler OnTagListChanged;

        public IGroupDescriptor MetaData
        {
            get
            {
                return _globalGroupDescriptor;
            }
        }

        public uint UpdateRate
        {
            get
            {
                // The descriptor is set in the constructor, so this fallback only matches its
                // value of 250 rather than changing behavior.
                if(_globalGroupDescriptor == null)
                {
                    return 250;
                }
                
                return (uint)_globalGroupDescriptor.UpdateRate;
            }
        }

        public IDataServerTag[] Tags
        {
            get {
                // At design time no tags are exposed, so consumers must handle a null array.
                if (base.DesignMode) 
                {
                    return null;
                }
                return _globalTaglist.Tags;
            }
        }

        public bool Ready
        {
            get { return true; }
        }

        public void QueueGuiWork(Action work)
        {
            _guiQueue.QueueGuiWork(work);
        }
    
        #endregion
    
        #region IDataProvider Members

        public IDataServerTag GetTag(string name)
        {
            return GetTag(name, CancellationToken.None);
        }

        public IDataServerTag GetTag(string name, CancellationToken token)
        {
            // The token is not used; a null name or design mode gives null instead of passing the
            // call to the tag list.
            if (base.DesignMode || name == null)
            {
                return null;
            }

            return _globalTaglist.GetTag(name);
        }

        #endregion

        void _globalTaglist_OnDataUpdateCallback(IDataServerTag[] value)
        {
            try
            {
                if (base.DesignMode)
                {
                    return;
                }
                // Queued GUI work is processed only when at least one handler is attached, and
                // only after all handlers have run; with no handlers it stays in the queue.
                if (OnDataUpdate != null)
                {
                    OnDataUpdate(this, value);
                    _guiQueue.ProcessQueue();
                }
            }
            catch (Exception excep)
            {
                // Exceptions from handlers or queued work are logged by message only and not
                // rethrown, so the tag list's callback always returns normally.
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogMessage(PluginAPI.Severity.Error, "GlobalServerGroup", "Global_OnDataUpdate() - {0}", excep.Message);
            }
        }


        #region Clean up

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // DETACH DATASOURCE FROM DATASERVER
            if (_globalTaglist != null)
            {
                // A new delegate with the same target and method compares equal, so this removes
                // the handler added in the constructor; a second Dispose finds nothing to remove.
                _globalTaglist.OnDataUpdateCallback -= new DataUpdateCallback(_globalTaglist_OnDataUpdateCallback);
                _globalTaglist.OnTagListChangeCallback -= new TagListChangeCallback(_globalTaglist_OnTagListChangeCallback);
            }

            base.Dispose(disposing);
        }

        #endregion

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
