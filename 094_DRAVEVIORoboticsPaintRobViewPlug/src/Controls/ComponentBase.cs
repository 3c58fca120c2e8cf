/*
 * Base component for RobView controls that gives them the shared API, their assembly folder, a
 * designer-aware Name and a background initialization step. InitPlugin marks the component as
 * initializing and runs the overridable OnInitComponent on a thread-pool thread, clearing the flag
 * when it returns normally. IsInitializing reads that flag under the same lock.
 */
using System;
using System.ComponentModel;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System.IO;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls
{
    /// <summary>
    /// Base class, which is inherited and used by other Robview controls.
    /// </summary>
    [DesignerCategory("")]
    public class ComponentBase : Component
    {
        private string _name;
        
        private bool _initializing = false; // use for OnInitComponent etc
        private string _folder = null;
        private bool _isDisposed = false;

        public bool IsDisposed
        {
            get { return _isDisposed; }
            protected set { _isDisposed = value; }
        }

        public ComponentBase()
        {
            InitializeComponent();
        }

        public ComponentBase(IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);

            InitializeComponent();
        }

        internal bool IsInitializing
        {
            get
            {
                // Reads and writes of _initializing share a lock on this instance because the flag
                // is cleared on a thread-pool thread.
                lock (this)
                {
                    return _initializing;
                }
            }
        }

        public IRobView API
        {
            get { return DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView.API; }
        }

        public string ComponentPath
        {
            // Uses the folder of the assembly that defines the runtime type, so a derived control
            // in another assembly gets its own folder; computed once and cached.
            get
            {   if( _folder == null )
                    _folder = System.IO.Path.GetDirectoryName(this.GetType().Assembly.ManifestModule.FullyQualifiedName);

                return _folder;
            }
        }

        internal void InitPlugin()
        {
            lock (this)
            {
                _initializing = true;
            }

            // OnInitComponent runs off the caller's thread, so InitPlugin returns before
            // initialization completes.
            ThreadPool.QueueUserWorkItem(InitPluginThread);
        }

        private void InitPluginThread(object state)
        {
            try
            {
                OnInitComponent();

                lock (this)
                {
                    _initializing = false;
                }
            }
            catch (Exception e)
            {
                // An exception from OnInitComponent is logged with the component's Name and the
                // exception message, and is not rethrown.
                PluginAPI.Logger.Internal.LogMessage(Severity.Error, Name, "OnInitComponent() threw an exception - {0}", e.Message);
            }

        }

        protected virtual void OnInitComponent()
        {
        }

        protected internal virtual void OnParentVisibleChanged(bool visible)
        {
        }

        #region Properties

        [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DesignerVisible(true)]
        public string Name
        {
            get 
            {
                // A designer site name takes precedence when it is non-empty; otherwise the
                // locally stored name is returned.
                if (Site != null && Site.Name != null && Site.Name != "")
                    return Site.Name;

                return _name; 
            }
            set 
            {
                // The setter updates both the site and the local field, so the getter still has
                // the name when there is no site.
                if (Site != null)
                    Site.Name = value;

                _name = value; 
            }
        }



        #endregion Properties

        #region Overrides

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
        		components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        #endregion Component Designer generated code

        #endregion Overrides
    }
}
