/*
 * Base UserControl for plugin controls. It re-declares standard layout and appearance properties
 * with DesignerVisible so a designer can list them, supplies an accessibility object and keeps a
 * trigger list. InitPlugin sets an initializing flag under a lock on the instance, forces handle
 * creation, then queues InitPluginThread on the thread pool. That thread calls OnInitControl and
 * OnTranslation, then clears the flag and sets HasBeenInitialized. A static
 * Translation.LanguageChanged subscription made in the constructor re-runs OnTranslation until
 * Dispose removes it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Attribute;
using System.Reflection;
using System.Threading;
using System.Drawing.Design;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
 
namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls
{
    public class ControlBase : UserControl, ICustomTranslation
    {
        /// <summary>
        /// Created by InitializeComponent; its components are disposed with the control, outside
        /// design mode.
        /// </summary>
        private IContainer _components;
        /// <summary>
        /// Guarded by lock(this); true from InitPlugin until the background initialization
        /// succeeds.
        /// </summary>
        private bool _initializing;
        /// <summary>
        /// Cache for ControlPath, filled on first read.
        /// </summary>
        private string _folder;
        private bool _hasBeenInitialized;
        /// <summary>
        /// Replaceable through Triggers, including with null, which is why Dispose and
        /// UserScreenLoadFinished check it.
        /// </summary>
        private TriggerList _triggers = new TriggerList();
        /// <summary>
        /// Only used to pass on the screen-load notification.
        /// </summary>
        private EventList _events = new EventList();

        #region ControlBaseAccessibleObject Class
        /// <summary>
        /// Holds info needed for Accessibility on a control base object
        /// </summary>
        public class ControlBaseAccessibleObject : Control.ControlAccessibleObject
        {
            private ControlBase ctrl;

            public ControlBaseAccessibleObject(ControlBase owner)
                : base(owner)
            {
                ctrl = owner;
            }

            /// <summary>
            /// Reads the owner's AccessibleName and falls back to its Text when that is null; the
            /// setter goes to the base object, not to the owner.
            /// </summary>
            public override string Name
            {
                get
                {
                    var name = ctrl.AccessibleName;
                    return name ?? ctrl.Text;
                }
                set
                {
                    base.Name = value;
                }
            }

            public override AccessibleRole Role
            {
                get
                {
                    return ctrl.AccessibleRole;
                }
            }

            public override AccessibleStates State
            {
                get
                {
                    // Reports ReadOnly whatever the owner's actual state is.
                    return AccessibleStates.ReadOnly;
                }
            }

            public override AccessibleObject GetChild(int index)
            {
                // Out-of-range indexes give null; with 3 child controls, index 3 or -1 returns
                // null.
                if (index >= 0 && index < GetChildCount())
                {
                    return ctrl.Controls[index].AccessibilityObject;
                }
                return null;
            }

            public override int GetChildCount()
            {
                return ctrl.Controls.Count;
            }

            public override string Description
            {
                get
                {
                    return ctrl.AccessibleDescription;
                }
            }
        }
        #endregion

        #region Constructor
        public ControlBase()
        {
            // DoubleBuffered reduces flicker on repaint; InitializeComponent must run before
            // anything uses _components.
            DoubleBuffered = true;
            this.InitializeComponent();
            // The static event keeps a reference to this control until Dispose unsubscribes.
            Translation.LanguageChanged += Translation_LanguageChanged;
            // No automatic font or DPI scaling, so sizes set on the control stay as given.
            AutoScaleMode = AutoScaleMode.None;
            this.QueryAccessibilityHelp += this.ControlBase_QueryAccessibilityHelp;
        }

        void ControlBase_QueryAccessibilityHelp(object sender, QueryAccessibilityHelpEventArgs e)
        {
            // Help text is the runtime type's full name, so a subclass reports its own type.
            e.HelpString = GetType().ToString();
        }
        #endregion

        #region CreateAccessibilityInstance()

        protected override AccessibleObject CreateAccessibilityInstance()
        {
            return new ControlBaseAccessibleObject(this);
        }

        #endregion

        #region Properties
        /// <summary>
        /// These new members only forward to the base so the attributes can be attached; base-typed
        /// references bypass them.
        /// </summary>
        [ChangePropertyAction("Hide or show the control")]
        [DesignerVisible(true)]
        public new bool Visible
        {
            get { return base.Visible; }
            set { base.Visible = value; }
        }

        [DesignerVisible(true)]
        public new Size Size
        {
            get { return base.Size; }
            set { base.Size = value; }
        }

        [DesignerVisible(true)]
        public new Point Location
        {
            get { return base.Location; }
            set { base.Location = value; }
        }

        [DesignerVisible(true)]
        public new AnchorStyles Anchor
        {
            get { return base.Anchor; }
            set { base.Anchor = value; }
        }

        [DesignerVisible(true)]
        public new DockStyle Dock
        {
            get { return base.Dock; }
            set { base.Dock = value; }
        }

        [DesignerVisible(true)]
        public new int TabIndex
        {
            get { return base.TabIndex; }
            set { base.TabIndex = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DesignerVisible(true)]
        public new string Name
        {
            get { return base.Name; }
            set { base.Name = value; }
        }


        [DesignerVisible(true)]
        public new Font Font
        {
            get { return base.Font; }
            set { base.Font = value; }
        }

        /// <summary>
        /// Setting this through the base raises BackColorChanged when the value changes, which
        /// derived controls can listen for.
        /// </summary>
        [ChangePropertyAction("Change background color of the control")]
        [DesignerVisible(true)]
        public override Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        [DesignerVisible(true)]
        [ChangePropertyAction("Change foreground color of the control")]
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set { base.ForeColor = value; }
        }

        /// <summary>
        /// Gets the components container.
        /// </summary>
        /// <value>The components container.</value>
        public IContainer ComponentsContainer
        {
            get { return _components; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has been initialized.
        /// </summary>
        protected bool HasBeenInitialized
        {
            get { return _hasBeenInitialized; }
        }

        /// <summary>
        /// Get a value indicating whether this instance is initializing.
        /// </summary>
        internal bool IsInitializing
        {
            get
            {
                // Locked like the writes in InitPlugin and InitPluginThread, since the flag
                // changes on a pool thread.
                lock (this)
                {
                    return this._initializing;
                }
            }
        }

        /// <summary>
        /// Gets the public API.
        /// </summary>
        public IRobView API
        {
            // Returns the static RobView.API, so every control sees the same instance.
            get { return RobView.API; }
        }
        #endregion

        #region IService Members

        /// <summary>
        /// Gets the dir path of the folder containing this control.
        /// </summary>
        /// <value>The control path.</value>
        public string ControlPath
        {
            get
            {
                if (_folder == null)
                {
                    // Directory of the file holding the assembly that defines the runtime type, so
                    // a subclass in another assembly gets that assembly's folder.
                    _folder = Path.GetDirectoryName(GetType().Assembly.ManifestModule.FullyQualifiedName);
                }

                return _folder;
            }
        }

        /// <summary>
        /// Get and set the triggerlist of the control
        /// </summary>
        [DesignerVisible(true)]
        [System.ComponentModel.DefaultValue(typeof(TriggerList), "")]
        [Category("Triggers")]
        [Editor(typeof(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.UI.Designer.TriggerTypeEditor), typeof(UITypeEditor))]
        [Description("Setup triggers on Control")]
        public TriggerList Triggers
        {
            get { return _triggers; }
            set { _triggers = value; }
        }
        #endregion

        #region OnClosing
        /// <summary>
        /// Releases the unmanaged resources used by the 
        /// <see cref="T:System.Windows.Forms.Control"/> and its child controls and 
        /// optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged 
        /// resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The base control is disposed first, then the triggers and the components.
            base.Dispose(disposing);

            if (_triggers != null)
            {
                _triggers.Dispose();
            }

            // In design mode the site's container is disposed instead of this control's own
            // container.
            var components = DesignMode ? Site.Container.Components : this.ComponentsContainer.Components;
            Translation.LanguageChanged -= Translation_LanguageChanged;
            foreach (Component comp in components)
            {
                comp.Dispose();
            }
        }
        #endregion

        #region InitializeComponent

        /// <summary>
        /// Inits the plugin.
        /// </summary>
        internal void InitPlugin()
        {
            // The flag is set before the handle loop and the queued work, so IsInitializing is
            // already true when InitPlugin returns.
            lock (this)
            {
                _initializing = true;
            }

            //force handle creation to ensure InvokeRequired works
            while (!IsHandleCreated)
            {
                // Reading Handle creates the window on the calling thread, which then becomes the
                // thread Invoke and InvokeRequired refer to.
                IntPtr handle = this.Handle;
            }

            // Returns before initialization finishes; use IsInitializing and HasBeenInitialized to
            // find out when it has.
            System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(InitPluginThread));
        }

        /// <summary>
        /// Inits the plugin in its own thread.
        /// </summary>
        /// <param name="state">The state.</param>
        private void InitPluginThread(object state)
        {
            try
            {
                // Runs on a thread-pool thread, so overrides that touch the UI must marshal to the
                // control's thread.
                OnInitControl();
                OnTranslation(Translation.CurrentLanguage);

                lock (this)
                {
                    // Only reached when both calls succeed; after an exception _initializing stays
                    // true and _hasBeenInitialized stays false.
                    _initializing = false;
                    _hasBeenInitialized = true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the control name and not rethrown, so callers are not
                // told of the failure.
                Logger.Internal.LogMessage(Severity.Error, Name, "OnInitControl() threw an exception - {0}", ex.Message);
            }
        }

        /// <summary>
        /// Inheritors of the control use this function to initialize the control
        /// </summary>
        protected virtual void OnInitControl() { }
        #endregion

        /// <summary>
        /// Creates the components container, removes the margin and sets a default name;
        /// ResumeLayout(false) skips an immediate layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            _components = new System.ComponentModel.Container();
            SuspendLayout();
            Margin = new System.Windows.Forms.Padding(0);
            Name = "ControlBase";
            ResumeLayout(false);
        }

        #region Translation of GUI

        /// <summary>
        /// Occurs when the RobView language has changed.
        /// </summary>
        /// <param name="strLanguage">The new language.</param>
        void Translation_LanguageChanged(string strLanguage)
        {
            // Raised by the translation service, so this may run on whatever thread raises it.
            OnTranslation(strLanguage);
        }

        /// <summary>
        /// Called when [translation].
        /// </summary>
        /// <param name="language">The language.</param>
        public virtual void OnTranslation(string language)
        {
            // Ignores the language argument and translates the control using the assembly that
            // defines its runtime type.
            Translation.TranslateGUI(Assembly.GetAssembly(GetType()), this, null);
        }
        #endregion

        /// <summary>
        /// Hack for initilize Usecontrol list box
        /// </summary>
        internal void UserScreenLoadFinished()
        {
            // Passes this control to the trigger list and the event list so they can act once the
            // screen has loaded; a null list is skipped.
            if (_triggers != null)
            {
                _triggers.UserScreenLoadFinished(this);
            }

            if (_events != null)
            {
                _events.UserScreenLoadFinished(this);
            }
        }
    }

}
