/*
 * Hosts a plugin screen with two modes over one selected project of user screens. In run mode each
 * view is read from its XML into a ScreenRootControl on a tabControlScreens page. In edit mode
 * each view opens in a design surface on a tabControlDesigner page, with a toolbox and a property
 * grid. SetMode flips EditMode, tears down the other mode's pages and rebuilds the current mode
 * from disk through LoadCurrentProject. Projects are the *.usp files under the Projects folder of
 * the plugin path, and the current one is stored as a relative path in UserScreens.xml. UAS access
 * levels decide who may edit and which views are shown or enabled, and premium license checks
 * limit extra views and projects.
 */
using DRAVEVIO.Robotics.Paint.Controls.ToolBox;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens.Host;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens.Properties;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Custom;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS.Attributes;
using DRAVEVIO.Robotics.Paint.XML;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens
{
	/// <summary>
	/// Summary description for UserScreens.
	/// </summary>
	[PluginInfo("User Screens", "Production", "resources.userScreens24.png", "resources.factory32.png", Vendors.None)]
    [UASFunction("Category_1", "Defines access to category 1 screens", FunctionType.Category)]
    [UASFunction("Category_2", "Defines access to category 2 screens", FunctionType.Category)]
    [UASFunction("Category_3", "Defines access to category 3 screens", FunctionType.Category)]
    [UASFunction("Category_4", "Defines access to category 4 screens", FunctionType.Category)]
    [UASFunction("Category_5", "Defines access to category 5 screens", FunctionType.Category)]
    [UASFunction("Category_6", "Defines access to category 6 screens", FunctionType.Category)]
    [UASFunction("Category_7", "Defines access to category 7 screens", FunctionType.Category)]
    [UASFunction("Category_8", "Defines access to category 8 screens", FunctionType.Category)]
    [UASFunction("Category_9", "Defines access to category 9 screens", FunctionType.Category)]
    [UASFunction("Edit User Screens", "Allow user to edit user screens")]
    [PluginIcon("User Screens", "User Screens", "resources.userScreens32.png")]
	public class UserScreens : PluginBase, IUserScreens
	{
        /// <summary>
        /// Folder under the plugin root that holds one subfolder per project. MakeRelativePath,
        /// MakeAbsolutePath, ScanAvailableProjects, CreateProject and ImportProject all build their
        /// paths from it.
        /// </summary>
        const string PROJECTS_FOLDER = "Projects";

        /// <summary>
        /// Both dialogs are static and created lazily by ShowDialog on first use, then reused by
        /// every later call from any instance.
        /// </summary>
        private static FolderBrowserDialog m_FolderBrowser = null;
        private static OpenFileDialog m_OpenFileDialog = null;

		#region Private/protected variables and constants etc...
		//List of browsable property attributes for the PropertyGrid
		internal static readonly Attribute[] m_lstPropertyAttributesFilter = new Attribute[] {new  DesignerVisible(true), new DesignerVisible(false)};
		/// <summary>
		/// Rebuilt from disk by ScanAvailableProjects on each LoadCurrentProject and mirrored into
		/// cbProjects by UpdateAvailableProjects. It is null until the first scan, and
		/// FindProjectByName checks for that.
		/// </summary>
		private List<Project> m_AvailableProjects = null;
        /// <summary>
        /// The project shown in both modes. LoadCurrentProject sets it to null and then resolves it
        /// again from the settings file, so handlers that run between those steps see null.
        /// </summary>
        internal Project m_CurrentProject;

        /// <summary>
        /// Static, so only the first Init in the process may go on into edit mode when the run-mode
        /// tab control ends up empty.
        /// </summary>
        private static bool _firstLaunch = true;
        /// <summary>
        /// Per instance: the toolbox categories are filled only on the first SetupEditMode of this
        /// instance, because adding them again would duplicate the tools.
        /// </summary>
        private bool _firstEditLaunch = true;

        /// <summary>
        /// Static plugin root. Every constructor overwrites it with PluginPath, and
        /// MakeAbsolutePath falls back to the assembly's directory when no instance has set it yet.
        /// </summary>
        private static string m_root;

        /// <summary>
        /// Path of the settings XML that stores the current project. LoadCurrentProject sets it
        /// lazily to PluginPath\UserScreens.xml, and SetCurrentProject saves to it.
        /// </summary>
        private string m_strFileName = null;
		/// <summary>
		/// Settings document: LoadCurrentProject reads the CurrentProject attribute of the
		/// /UserScreens node, and SetCurrentProject writes that attribute back.
		/// </summary>
		private XML.XmlDocument m_xmlDoc = new XML.XmlDocument();

        /// <summary>
        /// Created once by SetupHostManager. DisposeEditModeObjects disposes its design surfaces
        /// but keeps the manager, so its services stay registered across mode switches.
        /// </summary>
        private HostSurfaceManager m_hostSurfaceManager = null;

		/// <summary>
		/// Tab pages collected here have their child controls disposed, and the list is cleared, by
		/// DisposeRunTimeObjects. The page's Tag holds its former index.
		/// </summary>
		private List<UserScreenTabPage> m_HiddenPages = new List<UserScreenTabPage>();

		//List of browsable property attributes for the PropertyGrid
		private readonly Attribute[] m_lstBrowsablePropertyAttributesFilter = new Attribute[] {new  DesignerVisible(true)};
		/// <summary>
		/// Wraps the DesignerVisible(true) filter, so propertyGrid1_SelectedObjectsChanged can put
		/// it back after clearing the grid's filter.
		/// </summary>
		private AttributeCollection m_attribColl = null;
		#endregion

		/// <summary>
		/// Starts true because SetMode inverts the flag before acting, so the first SetMode from
		/// Init ends in run mode.
		/// </summary>
		private bool m_bEditMode = true;
		
		/// <summary>
		/// Setting this only stores the flag and changes no UI. Switching modes must go through
		/// SetMode, which also builds the other side.
		/// </summary>
		public bool EditMode
		{
			get { return m_bEditMode; }
			set { m_bEditMode = value; }
		}

        /// <summary>
        /// Set only while SetupEditMode selects the current project in cbProjects, so the
        /// SelectedIndexChanged this raises does not make SelectNewProject reload the project.
        /// </summary>
        private bool m_PreventProjectComboChange = false;

        /// <summary>
        /// Index of the last selected screen, shared by both tab controls. SetMode reselects it in
        /// the new mode, and SetViewVisibleState marks only the run page at this index as live.
        /// </summary>
        private int m_nSelectedScreenIndex;

        #region Windows Form Designer generated code
        /// <summary>
        /// Static and shared by all instances. CheckLicense passes it as the first argument of the
        /// first license message it logs and then clears it, so every later license message in the
        /// process gets false.
        /// </summary>
        private static bool ForceNotifyUserOnLicense = true;
        /// <summary>
        /// InitializeComponent must run first because the property grid and the other controls used
        /// below are created there. The constructor then points the static root at this plugin's
        /// path and limits the grid to DesignerVisible(true) properties.
        /// </summary>
        public UserScreens()
		{
			//This call is required by the Windows.Forms Designer.
			InitializeComponent();
            // Overwrites the static root for every instance, so path helpers called afterwards
            // resolve against this plugin's folder.
            m_root = this.PluginPath;

            this.m_attribColl = new AttributeCollection(m_lstBrowsablePropertyAttributesFilter);
            this.propertyGrid1.BrowsableAttributes = m_attribColl;
            this.propertyGrid1.SelectedObjectsChanged += new EventHandler(propertyGrid1_SelectedObjectsChanged);
        }

        /// <summary>
        /// Strips the "&lt;root&gt;\Projects\" prefix with a case-sensitive Replace. Example: with
        /// root C:\P, C:\P\Projects\A\A.usp becomes A\A.usp, while a path outside that folder is
        /// returned unchanged.
        /// </summary>
        internal static string MakeRelativePath(string filename)
		{
            string root = Path.Combine(m_root, PROJECTS_FOLDER + "\\");
            return filename.Replace(root,string.Empty);
        }

        /// <summary>
        /// Inverse of MakeRelativePath, and it also accepts paths stored with a leading backslash
        /// or a leading Projects folder. Example with root C:\P: "\Projects\A\A.usp" is trimmed to
        /// "Projects\A\A.usp", the Projects segment and its separator are cut, and the result is
        /// C:\P\Projects\A\A.usp. A path that already starts with the root, compared
        /// case-sensitively, is returned as it is.
        /// </summary>
        internal static string MakeAbsolutePath(string filename)
        {
            if(m_root == null)
            {
                m_root = Path.GetDirectoryName(typeof(UserScreens).Assembly.ManifestModule.FullyQualifiedName);
            }
            if(!filename.StartsWith(m_root))
            {
                filename = filename.TrimStart('\\');
                if(filename.StartsWith(PROJECTS_FOLDER))
                {
                    // The +1 also drops the separator that follows the folder name, so
                    // "Projects\A\A.usp" becomes "A\A.usp".
                    filename = filename.Substring(PROJECTS_FOLDER.Length + 1);
                }
                return Path.Combine(m_root + "\\" + PROJECTS_FOLDER, filename);
            }
            return filename;
        }
		
		#endregion

		/// <summary>
		/// While true, OnSelectedView does not record the selected tab index. DisposeRunTimeObjects
		/// sets it and only UpdateScreens clears it, so in edit mode switching designer tabs leaves
		/// m_nSelectedScreenIndex unchanged.
		/// </summary>
		private bool m_bPreventIndexChange;
		
		#region Private events

        /// <summary>
        /// Keeps the component combo, the two delete buttons and the grid's attribute filter in
        /// step with the grid's selection. A single selected component is selected by its site name
        /// in cbAllComponents, and the name is added first if the combo lacks it. Any other
        /// selection count clears the combo.
        /// </summary>
        private void propertyGrid1_SelectedObjectsChanged(object sender, EventArgs e)
        {
            bool valid = true;
			if (this.propertyGrid1.SelectedObjects.Length == 1)
            {
                Component comp = this.propertyGrid1.SelectedObject as Component;
                if (comp != null)
                {
                    // Components on a design surface are sited, and the site name is the key the
                    // combo and cbAllComponents_SelectedIndexChanged use to find the component
                    // again.
                    if (!cbAllComponents.Items.Contains(comp.Site.Name))
                    {
                        int i = cbAllComponents.Items.Add(comp.Site.Name);
                        cbAllComponents.SelectedIndex = i;
                    }
                    else
                    {
                        cbAllComponents.SelectedItem = comp.Site.Name;
                    }
                }
            }
            else
            {
                cbAllComponents.SelectedIndex = -1;
            }

			// Only the view's root component, selected alone, can be deleted as a view. Any other
			// selection, including several objects, enables control deletion instead.
			if (this.propertyGrid1.SelectedObjects.Length == 1 && this.propertyGrid1.SelectedObject == this.CurrentBasicHostLoader.RootComponent)
			{
				this.tsbDeleteView.Enabled = true;
				this.tsbDeleteControl.Enabled = false;
			}
			else
			{
				this.tsbDeleteView.Enabled = false;
				this.tsbDeleteControl.Enabled = true;
			}

            // When every selected object is a ControlBase or a ComponentBase, the grid keeps the
            // DesignerVisible(true) filter. One standard control, such as a Label from the common
            // tools, clears the filter so all of its browsable properties show. With an empty
            // selection the loop does not run and the filter is kept.
            foreach (object cb in this.propertyGrid1.SelectedObjects)
            {
                if ((cb is ControlBase) || (cb is ComponentBase))
                {
                    continue;
                }
                valid = false;
                break;
            }
            if (!valid)
            {
                this.propertyGrid1.BrowsableAttributes = null;
                return;
            }
            // Puts the filter back only when it is not already in place, so the grid is not reset
            // when the selection merely moves between plugin controls.
            if (!this.propertyGrid1.BrowsableAttributes.Contains(new DesignerVisible(true)))
            {
                this.propertyGrid1.BrowsableAttributes = m_attribColl;
            }
        }
        #endregion

        #region Plugin functions

		/// <summary>
		/// Hands the toolstrip to the host as this plugin's menu, then queues Init with BeginInvoke
		/// so it runs later on the UI thread instead of inside the init callback.
		/// </summary>
		protected override void OnPluginInit()
		{
			this.Plugin.Menu = toolStrip1;
			this.BeginInvoke(new MethodInvoker(Init));
		}

		

		/// <summary>
		/// The first SetMode turns the initial EditMode of true into run mode and loads the
		/// project's screens. On the first launch in the process, an empty run-mode tab control
		/// makes a second SetMode switch to edit mode. The login subscription and UpdateUASAccess
		/// come last, so access is applied to whichever mode was built.
		/// </summary>
		private void Init()
		{
			SetMode();

			if (_firstLaunch)
			{
				_firstLaunch = false;
				if (this.tabControlScreens.TabCount == 0)
				{
					SetMode(); //switch to edit mode
				}
			}
			// Subscribe to Login Unchange event
			this.API.UAS.OnUserLoginChanged += new UserLoginChanged(OnUserLoginChanged);
			this.UpdateUASAccess();
		}

		/// <summary>
		/// A different user may have different rights, so the edit button and each view's access
		/// are evaluated again.
		/// </summary>
		void OnUserLoginChanged()
		{
			UpdateUASAccess();
		}
		

		/// <summary>
		/// The mode button is shown when the user has any access other than NoAccess to "Edit User
		/// Screens". If it becomes hidden while editing, SetMode leaves edit mode, which can prompt
		/// to save, and a Cancel there keeps edit mode. Exceptions from the UAS calls are logged
		/// and not thrown.
		/// </summary>
		private void UpdateUASAccess()
		{
            try
            {
                AccessLevel accessLevel = this.API.UAS.GetAccessLevel(this.Plugin, "Edit User Screens");
                tsbtnMode.Visible = (accessLevel != AccessLevel.NoAccess);

                if (!tsbtnMode.Visible && this.EditMode)
                {
                    SetMode();
                }

                this.SetViewAccess();
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
		}

		/// <summary>
		/// Works on the tab control of the current mode. In edit mode each page whose first child
		/// is a ScreenRootControl is enabled only with full access. In run mode pages whose view
		/// category has NoAccess are removed. The decrement keeps the loop on the page that moved
		/// into the freed slot; for example, with [A,B,C] and B denied, j returns to 0 after
		/// removing B, so C at the new index 1 is checked next.
		/// </summary>
		private void SetViewAccess()
		{
			try
			{
                TabControl tc = this.EditMode ? tabControlDesigner : tabControlScreens;
                if (this.EditMode)
                {
                    for (int i = 0; i < tc.TabPages.Count; i++)
                    {
                        UserScreenTabPage tp = (UserScreenTabPage)tc.TabPages[i];
                        if (tp.Controls != null && tp.Controls.Count >= 1)
                        {
                            ScreenRootControl viewRootControl = tp.Controls[0] as ScreenRootControl;
                            if (viewRootControl != null)
                            {
                                AccessLevel accessLevel = this.GetViewAccess(viewRootControl);
                                viewRootControl.Enabled = (accessLevel == AccessLevel.FullAccess);

                                if (!EditMode && accessLevel == AccessLevel.NoAccess)
                                {
                                    tp.Tag = i;
                                    m_HiddenPages.Add(tp);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // View tab page. If NoAccess go ahead and remove it.
                    for (int j = 0; j < tc.TabPages.Count; j++)
                    {
                        UserScreenTabPage tp = (UserScreenTabPage)tc.TabPages[j];

                        View view = tp.View;
                        if (view != null)
                        {
                            //  Get access level
                            AccessLevel accessLevel = this.GetViewAccess(view.ViewAccessCategory);
                            if (accessLevel == AccessLevel.NoAccess)
                            {
                                tc.TabPages.Remove(tp);
                                j--;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }   
		}

        /// <summary>
        /// The visible mode button stands for the edit right, so editors get full access to every
        /// view whatever its category.
        /// </summary>
        private AccessLevel GetViewAccess(ScreenRootControl view)
        {
			//	Users with edit rights always get modify access
			if (this.tsbtnMode.Visible)
			{
				return AccessLevel.FullAccess;
			}
			return GetViewAccess(view.ViewAccessCategory);
        }

		/// <summary>
		/// The category's enum name is used as the UAS function name, matching the Category_1 to
		/// Category_9 functions declared by the attributes on this class.
		/// </summary>
		private AccessLevel GetViewAccess(AccessCategory access)
		{
			return this.API.UAS.GetAccessLevel(this.Plugin,access.ToString());
		}

        /// <summary>
        /// _userDispose is set first so OnSelectedView ignores the tab selection events raised
        /// while pages are removed. The toolstrip given to the host as the plugin menu is disposed
        /// explicitly, then both modes' pages are torn down and the login handler is removed.
        /// Removing it with a new delegate works because delegates compare by target and method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _userDispose = true;
			if (disposing)
			{
				//	Remove RobView plugin toolstip
                if (toolStrip1 != null)
                {
                    toolStrip1.Dispose();
                }
				toolStrip1 = null;

			    DisposeEditModeObjects();
				DisposeRunTimeObjects();
				//	Unsubscribe from Login changed event
				this.API.UAS.OnUserLoginChanged -= new UserLoginChanged(OnUserLoginChanged);
			}

			base.Dispose(disposing);
        }

        /// <summary>
        /// The mode button's text offers the other mode: "Switch To Run Mode" while editing,
        /// "Switch To Edit Mode" otherwise. The update is queued through BeginInvokeCheckDisposed
        /// instead of run at once.
        /// </summary>
        public override void OnTranslation(string language)
        {
            base.OnTranslation(language);
            this.BeginInvokeCheckDisposed(delegate
                                              {
                                                  if (EditMode)
                                                      tsbtnMode.Text = Translation.GetString("Switch To Run Mode", "Switch To Run Mode");
                                                  else
                                                      tsbtnMode.Text = Translation.GetString("Switch To Edit Mode", "Switch To Edit Mode");

                                                  toolStripLabel1.Text = Translation.GetString("Current Project:", "Current Project:");
                                              });
        }
        #endregion

        #region Help Functions
		
		/// <summary>
        /// Adds the most common Windows controls to the toolbox.
        /// </summary>
        private void AddCommonTools()
        {
            // Three standard WinForms controls, each named by its type name, go into a category
            // that is expanded at once. SetupEditMode calls this only on the first edit launch, so
            // the category is not duplicated.
            Type[] relevantTypes = new Type[]   { typeof(WebBrowser), typeof(Label), typeof(PictureBox)};

            ToolBoxCategory commonControls = this.toolbox1.AddCategory("Common Windows Controls");
            foreach (Type type in relevantTypes)
            {
				commonControls.AddTool(type.Name, type);
            }
            commonControls.Expand();
		}

		/// <summary>
		/// Builds one toolbox category per control category reported by the plugin API, holding a
		/// ToolboxItem for each control type in it, keyed by the control's name.
		/// </summary>
		private void AddRobViewTools()
		{
			IControlTypeList controltypes = this.API.Controls.GetPluginControlTypes();

			foreach (IControlCategory pcsui in controltypes.Categories)
			{
				List<DRAVEVIO.Robotics.Paint.Controls.ToolBox.ToolboxItem> pcsControls = new List<DRAVEVIO.Robotics.Paint.Controls.ToolBox.ToolboxItem>();
				foreach (IControl pcsType in pcsui.Controls)
				{
					pcsControls.Add(new DRAVEVIO.Robotics.Paint.Controls.ToolBox.ToolboxItem(pcsType.Name, pcsType.ControlType));
				}
				
				this.toolbox1.AddTools(pcsui.Name, pcsControls, true);
			}
		}

        /// <summary>
        /// Reads the designer tab control whatever the mode. It returns null when no tab is
        /// selected or the selected tab's view has no host yet, for example before LoadView has run
        /// for it.
        /// </summary>
        private HostControl CurrentHostControl
        {
            get
            {
                HostControl host = null;
                UserScreenTabPage tabPage = this.tabControlDesigner.SelectedTab as UserScreenTabPage;
                if (tabPage != null)
                {
                    host = tabPage.HostControl;
                }
                return host;
            }
        }
		
		/// <summary>
		/// Goes through the host manager's active design surface, not the selected tab, so it only
		/// matches the selected tab after SetDesignerHost has run. It returns null when there is no
		/// manager or active surface, and any exception, such as a failed cast, is logged and gives
		/// null.
		/// </summary>
		private BasicHostLoader CurrentBasicHostLoader
		{
			get
			{
                try
                {
                    if (m_hostSurfaceManager == null ||
                        m_hostSurfaceManager.ActiveDesignSurface == null )
                    {
                        return null;
                    }

                    return ((HostSurface)m_hostSurfaceManager.ActiveDesignSurface).Loader;
                }
                catch (Exception e)
                {
                    Logger.Internal.LogException( e);
                    return null;
                }
			}
		}    

		/// <summary>
		/// Looks up the view by the name of the active loader, so it is null with no current
		/// project or no active design surface.
		/// </summary>
		private View CurrentView
		{
			get
			{
				if (this.m_CurrentProject != null && this.CurrentBasicHostLoader != null)
				{
					return m_CurrentProject.GetView(this.CurrentBasicHostLoader.ViewName);
				}
				return null;
			}
		}

		/// <summary>
		/// Idempotent: the manager is created once and registers the toolbox as IToolboxService and
		/// the grid under its PropertyGrid type, so each design surface it creates can reach both.
		/// </summary>
		private void SetupHostManager()
		{
			if (m_hostSurfaceManager == null)
			{
				m_hostSurfaceManager = new HostSurfaceManager(m_lstPropertyAttributesFilter);
				m_hostSurfaceManager.AddService(typeof(IToolboxService), this.toolbox1);
				m_hostSurfaceManager.AddService(typeof(PropertyGrid), this.propertyGrid1);
			}
		}

        /// <summary>
        /// Needs SetupHostManager to have run, otherwise it logs a warning and returns null. The
        /// new host is docked into the tab page and stored on it, which is where CurrentHostControl
        /// finds it, and the toolbox is pointed at this host so dropped tools land on this view.
        /// </summary>
        private HostControl GetNewHost(View view, UserScreenTabPage parentTabPage)
        {
            if (m_hostSurfaceManager == null)
            {
                Logger.Internal.LogMessage(Severity.Warning, "UserScreens", "GetNewHost({0}) m_hostSurfaceManager is null", view.ViewName);
                return null;
            }

            
			HostControl host = m_hostSurfaceManager.GetNewHost(view);
            if (host == null)
            {
                Logger.Internal.LogMessage(Severity.Warning,"UserScreens", "GetNewHost({0}) returned null", view.ViewName);
                return null;
            }

            this.toolbox1.DesignerHost = host.DesignerHost;
			host.Parent = parentTabPage;
			host.Dock = DockStyle.Fill;

			parentTabPage.HostControl = host;
			return host;
        }

		/// <summary>
		/// Shows the active surface's selection in the grid, or the view's root component when
		/// nothing is selected, so the grid is never left empty while a designer tab exists.
		/// Failures are logged as warnings.
		/// </summary>
		void SelectDesignerComponents()
		{
            if (this.CurrentHostControl == null)
            {
                return;
            }
            try
            {
                if (CurrentHostControl.HostSurface.SelectionService.SelectionCount <= 0)
                {
                    SetViewAsSelectedComponent();
                }
                else
                {
                    this.propertyGrid1.SelectedObjects = CurrentHostControl.HostSurface.GetSelectedComponents();
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(Severity.Warning,"UserScreens", "SelectDesignerComponents() - {0}", ex.Message);
            }	
		}
		
		void SetViewAsSelectedComponent()
        {
            if (this.CurrentBasicHostLoader != null)
            {
                this.propertyGrid1.SelectedObject = this.CurrentBasicHostLoader.RootComponent;
            }
		}

        /// <summary>
        /// Each member maps one-to-one onto the StandardCommands entry of the same name in
        /// ExecuteDesignerCommand.
        /// </summary>
        enum DesignerCommands
        {
            Cut,
            Copy,
            Paste,
            Undo,
            Redo,
            Delete,
            SelectAll,
            AlignLeft,
            AlignRight,
            AlignTop,
            AlignBottom,
            AlignHorizontalCenters,
            AlignVerticalCenters,
            BringToFront,
            SendToBack
        };

        /// <summary>
        /// Called from ProcessCmdKey for every key in edit mode. Only the four arrow keys invoke
        /// the designer's KeyMove commands, and other keys do nothing here. Exceptions are logged
        /// and not thrown.
        /// </summary>
        void MoveSelectedComponents(Keys key)
        {
            try
            {
                IMenuCommandService mcs = CurrentHostControl.HostSurface.GetService(typeof(IMenuCommandService)) as IMenuCommandService;

                if (mcs != null)
                {
                    if (key == Keys.Left)
                    {
                        mcs.GlobalInvoke(MenuCommands.KeyMoveLeft);
                    }
                    else if (key == Keys.Right)
                    {
                        mcs.GlobalInvoke(MenuCommands.KeyMoveRight);
                    }
                    else if (key == Keys.Up)
                    {
                        mcs.GlobalInvoke(MenuCommands.KeyMoveUp);
                    }
                    else if (key == Keys.Down)
                    {
                        mcs.GlobalInvoke(MenuCommands.KeyMoveDown);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }
        /// <summary>
        /// Runs the command through the surface's IMenuCommandService and returns GlobalInvoke's
        /// result: true when the service found and ran the command. It returns false when no
        /// designer tab is selected or an exception occurs, and with a debugger attached an
        /// exception also breaks into it.
        /// </summary>
        bool ExecuteDesignerCommand(DesignerCommands cmd)
        {
            bool bRet = false;
            if (CurrentHostControl == null)
            {
                return bRet;
            }

            try
            {
                IMenuCommandService mcs = CurrentHostControl.HostSurface.GetService(typeof(IMenuCommandService)) as IMenuCommandService;

                switch (cmd)
                {
                    case DesignerCommands.Copy:
                        bRet = mcs.GlobalInvoke(StandardCommands.Copy);
                        break;
                    case DesignerCommands.Cut:
                        bRet = mcs.GlobalInvoke(StandardCommands.Cut);
                        break;
                    case DesignerCommands.Delete:
                        bRet = mcs.GlobalInvoke(StandardCommands.Delete);
                        break;
                    case DesignerCommands.Paste:
                        bRet = mcs.GlobalInvoke(StandardCommands.Paste);
                        break;
                    case DesignerCommands.Undo:
                        bRet = mcs.GlobalInvoke(StandardCommands.Undo);
                        break;
                    case DesignerCommands.Redo:
                        bRet = mcs.GlobalInvoke(StandardCommands.Redo);
                        break;
                    case DesignerCommands.SelectAll:
                        bRet = mcs.GlobalInvoke(StandardCommands.SelectAll);
                        break;
                    case DesignerCommands.AlignLeft:
                        bRet = mcs.GlobalInvoke(StandardCommands.AlignLeft);
                        break;
                    case DesignerCommands.AlignHorizontalCenters:
                        bRet = mcs.GlobalInvoke(StandardCommands.AlignHorizontalCenters);
                        break;
                    case DesignerCommands.AlignRight:
                        bRet = mcs.GlobalInvoke(StandardCommands.AlignRight);
                        break;
                    case DesignerCommands.AlignTop:
                        bRet = mcs.GlobalInvoke(StandardCommands.AlignTop);
                        break;
                    case DesignerCommands.AlignVerticalCenters:
                        bRet = mcs.GlobalInvoke(StandardCommands.AlignVerticalCenters);
                        break;
                    case DesignerCommands.AlignBottom:
                        bRet = mcs.GlobalInvoke(StandardCommands.AlignBottom);
                        break;
                    case DesignerCommands.SendToBack:
                        bRet = mcs.GlobalInvoke(StandardCommands.SendToBack);
                        break;
                    case DesignerCommands.BringToFront:
                        bRet = mcs.GlobalInvoke(StandardCommands.BringToFront);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }
            return bRet;
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Adding a view needs a current project. The license is checked only when the designer
        /// already has a tab, so the first view is always allowed; with one tab, for example, a
        /// second view needs the premium license, and the activation dialog may be shown.
        /// </summary>
        private void tsbtnNew_Click(object sender, EventArgs e)
        {
            if (m_CurrentProject != null)
            {
                bool r = this.CheckLicense(tabControlDesigner.TabPages.Count >= 1, true, Translation.GetString("NewViewRejected", "New view was rejected"), Translation.GetString("UseMultipleViews", "To use multiple views"));
                if (r)
                {
                    this.AddDesignView();
                }
            }
        }

        /// <summary>
        /// With checkLicense false the check is skipped and the call passes. A failed check logs
        /// noLicenseText followed by a translated "missing Premium license" suffix as a warning. A
        /// passing trial license logs trialLicenseText with a trial notice as information. Only the
        /// returned bool decides whether the caller goes on.
        /// </summary>
        private bool CheckLicense(bool checkLicense, bool showActivationDialog, string noLicenseText, string trialLicenseText)
        {
            bool passedLicense = true;

            if (checkLicense)
            {
                passedLicense = PluginAPI.RobView.API.License.CheckForPremiumLicense(showActivationDialog);
            }

            if (!passedLicense)
            {
                Logger.Operator.LogWarningMessage(ForceNotifyUserOnLicense, this.Name,
                    noLicenseText + Translation.GetString("MissingPremiumLicense", ", due to missing Premium license."));
                ForceNotifyUserOnLicense = false;
            }
            else
            {
                if (PluginAPI.RobView.API.License.IsTrial())
                {
                    Logger.Operator.LogInformationMessage(ForceNotifyUserOnLicense, this.Name,
                        trialLicenseText + Translation.GetString("CurrentlyOnTrialVersion", " Premium license is needed. You are currently on a trial version, this function will not be available once the trial is over."));
                    ForceNotifyUserOnLicense = false;
                }
            }
            return passedLicense;
        }

        /// <summary>
        /// Callers make sure a current project exists. The new view is added with a null name and
        /// Category_1, and its tab is built and loaded at once (loadNow is true) so the design
        /// surface exists. The tab is then selected, the root component shown and the buttons
        /// refreshed.
        /// </summary>
        private void AddDesignView()
        {
			View currentView = m_CurrentProject.AddView(null, AccessCategory.Category_1);

			UserScreenTabPage tp =  AddView(currentView, true);
			if (tp != null)
			{
				this.tabControlDesigner.SelectTab(tp);

				SetViewAsSelectedComponent();


				this.VerifyEditModeGUI();
			}
        }

        /// <summary>
        /// Saves the whole current project, not only the view on screen.
        /// </summary>
        private void tsbtnSave_Click(object sender, EventArgs e)
        {
            if (m_CurrentProject != null)
            {
                m_CurrentProject.Save();
            }
        }

        /// <summary>
        /// The button's checked state is never read. Each change of it just flips the mode through
        /// SetMode.
        /// </summary>
        private void tsbtnEdit_CheckStateChanged(object sender, EventArgs e)
        {
            SetMode();
        }

        private void tsbDeleteControl_Click(object sender, EventArgs e)
        {
            this.ExecuteDesignerCommand(DesignerCommands.Delete); 
        }
        #endregion

        #region Help Functions
        /// <summary>
        /// The flag is flipped first and the new side is built from it. A Cancel at SetupRunMode's
        /// save prompt restores edit mode; nothing was torn down on that path, so the designer
        /// stays intact. The stored index is then reselected. When it is already selected, no
        /// Selected event fires, so the view is loaded directly, and otherwise OnSelectedView loads
        /// it. Live state and the designer host are refreshed last, and any exception is logged as
        /// a warning.
        /// </summary>
        private void SetMode()
        {
            try
            {
                EditMode = !EditMode;

                if (EditMode)
                {
                    SetupEditMode();
                }
                else
                {
                    if (SetupRunMode() == DialogResult.Cancel)
                    {
                        EditMode = true;
                    }
                }

                TabControl tc = this.EditMode ? tabControlDesigner : tabControlScreens;

                if (tc.SelectedIndex != m_nSelectedScreenIndex)
                {
                    tc.SelectedIndex = m_nSelectedScreenIndex;
                }
                else
                {
                    LoadView(tc.SelectedTab as UserScreenTabPage);
                }
                SetViewVisibleState();
                SetDesignerHost();
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(Severity.Warning, "UserScreens", "SetMode() - {0}", ex.Message);
            }
        }

        /// <summary>
        /// The save prompt comes first, and Cancel returns with nothing changed. Otherwise the
        /// designer is disposed, the button and menu switch to run mode, old run pages are cleared,
        /// and the project is reloaded. Because EditMode is already false here, AddView puts the
        /// reloaded pages into tabControlScreens.
        /// </summary>
        private DialogResult SetupRunMode()
        {
            DialogResult result = this.CheckChanges();
            if (result != DialogResult.Cancel)
            {
                DisposeEditModeObjects();

                tsbtnMode.Text = Translation.GetString("Switch To Edit Mode", "Switch To Edit Mode");
                tsbtnMode.ToolTipText = Translation.GetString("Switch to Edit Mode. Enables you to modify all screens", "Switch to Edit Mode. Enables you to modify all screens");
                tsbtnMode.Image = Resources.application_edit24;
                SetupPluginMenuMode();

                UpdateScreens();
                
				LoadCurrentProject();
				panelScreens.Visible = true;
				panelDesigner.Visible = false;
			}
            return result;
        }

        /// <summary>
        /// Returns None when there is no project or nothing to save, so only a Cancel chosen in the
        /// prompt stops the mode change. Yes saves the project first, and No goes on without
        /// saving.
        /// </summary>
        private DialogResult CheckChanges()
        {
            DialogResult res = DialogResult.None;
			if (m_CurrentProject != null && m_CurrentProject.SaveNeeded)
            {
                string message = Translation.GetString("Do you want to save the changes ?", "Do you want to save the changes ?");
                string caption = Translation.GetString("Save designer work...", "Save designer work...");
                res = MessageBox.Show(message, caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (res == DialogResult.Yes)
                {
					m_CurrentProject.Save();
                }
            }
            return res;
        }
                
        /// <summary>
        /// Order matters: run pages are disposed before the project is reloaded, and the host
        /// manager must exist before any view is loaded into a design surface. Then the grid shows
        /// a selection, a project with no views gets a first view, and cbProjects is synced to the
        /// current project under the guard flag. Exceptions are logged.
        /// </summary>
        private void SetupEditMode()
        {
            try
            {   // perform some init the first time a view is loaded.
                if (_firstEditLaunch)
                {
                    _firstEditLaunch = false;
                    this.AddCommonTools();
                    this.AddRobViewTools();
                }

                DisposeRunTimeObjects();
                tsbtnMode.Text = Translation.GetString("Switch To Run Mode", "Switch To Run Mode");
                tsbtnMode.ToolTipText = Translation.GetString("Switch back to Run Mode. All screens will go live.", "Switch back to Run Mode. All screens will go live.");
                tsbtnMode.Image = Resources.application_run24;
                SetupPluginMenuMode();
                panelDesigner.Visible = true;
                this.panelScreens.Visible = false;

                this.SetupHostManager();
                this.LoadCurrentProject();

                this.SelectDesignerComponents();

                this.SetViewAsSelectedComponent();

                this.API.PlantStructure.Selector.HideMachineSelector(this);

                // An empty project gets a first view at once, so the designer never opens with no
                // surface; otherwise the buttons are only refreshed.
                if (this.m_CurrentProject != null && this.tabControlDesigner.TabCount == 0)
                {
                    this.AddDesignView();
                }
                else
                {
                    VerifyEditModeGUI();
                }

                // The guard stops this programmatic selection from making SelectNewProject reload
                // the project it is already showing.
                if (this.cbProjects.SelectedItem == null && this.m_CurrentProject != null)
				{
					m_PreventProjectComboChange = true;
					cbProjects.SelectedItem = m_CurrentProject;
					m_PreventProjectComboChange = false;
				}
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// cbProjects is sorted, so the current project is found with IndexOf and not by its
        /// position in m_AvailableProjects. A project missing from the list gives -1, which clears
        /// the selection. Setting the index raises SelectedIndexChanged and so calls
        /// SelectNewProject.
        /// </summary>
        private void UpdateAvailableProjects()
        {
            this.cbProjects.Items.Clear();
            foreach (Project project in m_AvailableProjects)
            {
                this.cbProjects.Items.Add(project);
            }

            if (m_CurrentProject != null)
            {
                this.cbProjects.SelectedIndex = this.cbProjects.Items.IndexOf(m_CurrentProject);
            }
        }

        /// <summary>
        /// The toolbox, the grid and the view-level buttons need at least one designer tab. Delete
        /// control also needs a selection other than the root component. The project-level buttons
        /// depend only on whether a current project exists.
        /// </summary>
        private void VerifyEditModeGUI()
        {
			bool bEnabled = true;
			if (this.tabControlDesigner.TabCount <= 0)
			{
				bEnabled = false;
			}
			this.toolbox1.Enabled = bEnabled;
			this.propertyGrid1.Enabled = bEnabled;

            if (bEnabled && this.CurrentBasicHostLoader != null && this.propertyGrid1.SelectedObject != this.CurrentBasicHostLoader.RootComponent)
            {
                this.tsbDeleteControl.Enabled = true;
            }
            else
            {
                this.tsbDeleteControl.Enabled = false;
            }

			this.tsbDeleteView.Enabled = bEnabled;
			this.tsbtnSave.Enabled = bEnabled;
			this.tsbExportProject.Enabled = this.tsbImportView.Enabled = (this.m_CurrentProject != null);
			this.tsbExportView.Enabled = bEnabled && this.m_CurrentProject != null;
			this.tsbtnNew.Enabled = (this.m_CurrentProject != null);
			this.tsbDeleteProject.Enabled = (this.m_CurrentProject != null);
		}

        /// <summary>
        /// Shows the designer tool buttons in edit mode and hides them in run mode.
        /// </summary>
		private void SetupPluginMenuMode()
		{
			foreach (ToolStripItem tsItem in this.toolStrip1.Items)
			{
				if (tsItem != this.tsbtnMode &&
					tsItem != this.tsbtnAlignBottom &&
					tsItem != this.tsbtnAlignLeft &&
					tsItem != this.tsbtnAlignTop &&
					tsItem != this.tsbtnAlignRight)
				{
					tsItem.Visible = this.EditMode;
				}
			}
		}

        /// <summary>
        /// The Selected handler is detached while pages go away so OnSelectedView is not called for
        /// each removed tab, and finally attaches it again even after an exception.
        /// m_bPreventIndexChange is left true; UpdateScreens clears it when entering run mode.
        /// </summary>
        private void DisposeRunTimeObjects()
        {
            try
            {
                this.tabControlScreens.Selected -= this.OnSelectedView;
                m_bPreventIndexChange = true;
                foreach (UserScreenTabPage tp in this.tabControlScreens.TabPages)
                {
                    tp.Dispose();
                }
                foreach (UserScreenTabPage tp in m_HiddenPages)
                {
                    foreach (Control c in tp.Controls)
                    {
                        c.Dispose();
                    }
                    tp.Controls.Clear();
                }
                m_HiddenPages.Clear();
                this.tabControlScreens.TabPages.Clear();
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(Severity.Warning, "UserScreens", "DisposeRunTimeObjects - {0}", ex.Message);
            }
            finally
            {
                this.tabControlScreens.Selected += this.OnSelectedView;
            }
        }

        /// <summary>
        /// Disposes every designer tab's child controls, clears the tabs, then disposes each design
        /// surface still held by the manager. The manager itself and its registered services are
        /// kept for the next edit session.
        /// </summary>
        private void DisposeEditModeObjects()
        {
            try
            {
                foreach (UserScreenTabPage tp in this.tabControlDesigner.TabPages)
                {
                    foreach (Control c in tp.Controls)
                    {
                        c.Dispose();
                    }
                    tp.Controls.Clear();
                }
                tabControlDesigner.TabPages.Clear();
                if (m_hostSurfaceManager != null)
                {
                    foreach (DesignSurface ds in this.m_hostSurfaceManager.DesignSurfaces)
                    {
                        ds.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(Severity.Warning, "UserScreens", "DisposeEditModeObjects - {0}", ex.Message);
            }
        }

        /// <summary>
        /// Clearing the index guard after disposal lets run-mode tab selections update
        /// m_nSelectedScreenIndex again.
        /// </summary>
        private void UpdateScreens()
        {
            DisposeRunTimeObjects();
            m_bPreventIndexChange = false;
        }

        /// <summary>
        /// Rescans the projects, then resolves the current one. With no settings file, a "Default"
        /// project is found or created and SetCurrentProject writes a new settings file. Otherwise
        /// the CurrentProject attribute is resolved; for example "A\A.usp" matches the scanned
        /// project at &lt;root&gt;\Projects\A\A.usp and is loaded. A missing or empty attribute
        /// leaves no current project and no tabs. Each view gets an unloaded tab, loaded later on
        /// selection, and SaveNeeded is reset because adding tabs is not an edit.
        /// </summary>
        private void LoadCurrentProject()
        {
            try
            {
                this.ScanAvailableProjects();

                if (this.m_CurrentProject != null)
                {
                    this.m_CurrentProject = null;
                }

                if (this.m_strFileName == null)
                {
                    this.m_strFileName = this.PluginPath + "\\UserScreens.xml";
                }
                //	Create a default if file does not exist
                if (!File.Exists(this.m_strFileName))
                {
                    Project project = FindOrCreateProjectByName("Default");
                    SetCurrentProject(project);
                }


                if (this.m_CurrentProject == null)
                {
                    this.m_xmlDoc.XmlResolver = null;
                    this.m_xmlDoc.Load(this.m_strFileName);
                    XmlNode node = this.m_xmlDoc.SelectSingleNode("/UserScreens");

                    XmlAttribute strAttribute = node.Attributes["CurrentProject"];

                    if (strAttribute != null && !string.IsNullOrEmpty(strAttribute.Value))
                    {
                        this.m_CurrentProject = FindOrCreateProjectByFile(strAttribute.Value);
                        m_CurrentProject.Load();
                    }
                }
                if (m_CurrentProject != null)
                {
                    foreach (View v in m_CurrentProject)
                    {
                        AddView(v, false);
                    }
                    m_CurrentProject.SaveNeeded = false;
                }

            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

		/// <summary>
		/// A new list is made on every call. When the Projects folder is missing, the list stays
		/// empty and cbProjects is not refreshed. All *.usp files in its subtree are found. When
		/// more than one is found, the license is checked without an activation dialog, and on
		/// failure the loop stops after the first project; for example, three files without a
		/// license give a list of one.
		/// </summary>
		private void ScanAvailableProjects()
		{
			m_AvailableProjects = new List<Project>();
            DirectoryInfo directoryInfo = new DirectoryInfo(Path.Combine(m_root, PROJECTS_FOLDER));
			
			if (directoryInfo.Exists)
			{
				m_AvailableProjects.Clear();
				FileInfo[] fiaProjects = directoryInfo.GetFiles("*.usp", SearchOption.AllDirectories);
                bool passedLic = true;
                passedLic = CheckLicense(fiaProjects.Length > 1, false, Translation.GetString("OnlyOneProjectLoaded", "Only one project will be loaded"), Translation.GetString("UseMultipleProjects", "To use multiple projects"));

				foreach(FileInfo fi in fiaProjects)
				{
					Project project = new Project(fi.FullName, this.SaveNeededChanged);
					m_AvailableProjects.Add(project);
                    if (!passedLic)
                    {
                        break;
                    }
				}
				this.UpdateAvailableProjects();

			}
		}



		/// <summary>
		/// Names are compared case-insensitively: an existing "line1" is returned for "Line1" and
		/// an info message is logged. A new project gets the file
		/// &lt;root&gt;\Projects\&lt;name&gt;\&lt;name&gt;.usp; for example, "Line1" becomes
		/// Projects\Line1\Line1.usp. It is added to the list, and cbProjects is rebuilt.
		/// </summary>
		private Project CreateProject(string projectName)
		{
			foreach (Project p in m_AvailableProjects)
			{
				if (p.Name.ToLower() == projectName.ToLower())
				{
					Logger.Operator.LogMessage(true, Severity.Info, "UserScreens", "The UserScreens project named '{0}', already exists", projectName);
					return p;
				}
			}

            string strFileName = Path.Combine(Path.Combine(Path.Combine(m_root, PROJECTS_FOLDER), projectName), projectName + ".usp");

			Project project = new Project(strFileName, projectName, this.SaveNeededChanged);

			m_AvailableProjects.Add(project);
			
			UpdateAvailableProjects();

			return project;
		}

        /// <summary>
        /// Every Project created here receives this callback, which mirrors its save-needed flag
        /// onto the save button. Nothing is queued once the handle is gone or the form is disposed,
        /// because BeginInvoke needs a live handle.
        /// </summary>
        void SaveNeededChanged(bool saveNeeded)
        {
            MethodInvoker invoker = null;
            try
            {
                //  The changed event triggered from another thread so
                // we need to invoke the method.
                if (IsHandleCreated && !IsDisposed)
                {
                    // perform the same action if it's needed.
                    if (invoker == null)
                    {
                        invoker = delegate
                        {

                            this.tsbtnSave.Enabled = saveNeeded;

                        };
                    }

                    BeginInvoke(invoker);
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

		/// <summary>
		/// Find A project by project name. Done by scanning the reference list
		/// </summary>
		/// <param name="name">Project Name</param>
		/// <returns>Project - null if not found</returns>
		private Project FindProjectByName(string name)
		{
			if (m_AvailableProjects != null)
			{
				foreach(Project p in m_AvailableProjects)
				{
					if (p.Name.ToLower() == name.ToLower())
						return p;
				}
			}
			return null;
		}

		/// <summary>
		/// Falls back to CreateProject, which checks the name case-insensitively again and adds the
		/// new project to the list and the combo.
		/// </summary>
		private Project FindOrCreateProjectByName(string name)
		{
			Project  p = FindProjectByName(name);
			if (p != null)
			{
				return p;
			}

			return CreateProject(name);
		}

		/// <summary>
		/// The stored path is made absolute first, so relative and older-style paths match scanned
		/// files, compared case-insensitively. When nothing matches, a project named
		/// "Project&lt;N&gt;" is created, where N is the current count; for example, two scanned
		/// projects give "Project2" under its own new path, not the requested one.
		/// </summary>
		private Project FindOrCreateProjectByFile(string filename)
		{   // Convert potential old paths.
            filename = UserScreens.MakeAbsolutePath(filename);
            if (m_AvailableProjects != null)
			{
				foreach(Project p in m_AvailableProjects)
				{
					if (p.FileName.ToLower() == filename.ToLower())
						return p;
				}
			}
			return CreateProject("Project" + m_AvailableProjects.Count.ToString());
		}

        /// <summary>
        /// A null project is ignored; what deletion removes is up to the Project's Delete.
        /// </summary>
        void DeleteProject(Project project)
		{
			if (project != null)
			{
				project.Delete();
			}
		}
		
        /// <summary>
        /// The settings file is written on every call, holding the project's path relative to the
        /// Projects folder, or an empty string for null. The field is set and the buttons refreshed
        /// only after the save, so a failed save leaves the previous current project in place.
        /// </summary>
        private void SetCurrentProject(Project project)
		{
			XmlNode node = this.m_xmlDoc.SetNode("/UserScreens", "");
            this.m_xmlDoc.SetAttribute(node, "CurrentProject", project != null ? MakeRelativePath(project.FileName): "");
			this.m_xmlDoc.Save(this.m_strFileName);
		
			m_CurrentProject = project;

			VerifyEditModeGUI();
		}

        /// <summary>
        /// Returns null for a null view. The tab is named after the view and goes into the current
        /// mode's tab control. With loadNow false the view is loaded later, when the tab is
        /// selected. After an exception the tab built so far is returned, and it may not have been
        /// added to the tab control.
        /// </summary>
        private UserScreenTabPage AddView(View view, bool loadNow)
        {
            if (view == null)
            {
                return null;
            }
            UserScreenTabPage tp = null;
            try
            {
                TabControl tc = this.EditMode ? tabControlDesigner : tabControlScreens;

                tp = new UserScreenTabPage(view.ViewName);
                tp.View = view;

                if (loadNow)
                {
                    this.LoadView(view, tp);
                }
                tc.TabPages.Add(tp);

                return tp;
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(Severity.Warning, "UserScreens", "AddNewScreenTab({0}) - {1}", view.ViewName, ex.Message);
                return tp;
            }
        }

		/// <summary>
		/// The view is found by the tab's text, which AddView set to the view name. A null tab is
		/// ignored, and errors are logged.
		/// </summary>
		private void LoadView(UserScreenTabPage tabpage)
		{
			try
			{
				if (tabpage != null)
				{
					View view = m_CurrentProject.GetView(tabpage.Text);
					LoadView(view, tabpage);
				}
			}
			catch (Exception ex)
			{
				Logger.Internal.LogException(ex);
			}
		}

		/// <summary>
		/// Each view is loaded once, guarded by its Loaded flag. In edit mode a designer host is
		/// created on the page. In run mode a ScreenRootControl is added to the page, filled from
		/// the view's XML through the static ReadXMLDocument, and enabled only with full access.
		/// SaveNeeded is then cleared, since loading is not an edit.
		/// </summary>
		private void LoadView(View view, UserScreenTabPage tabpage)
		{
			try
			{
				if (view != null)
				{
					if (!view.Loaded)
					{
						this.Cursor = Cursors.WaitCursor;

						if (this.EditMode)
						{
                            HostControl host = this.GetNewHost(view, tabpage);
						}
						else
						{
							// Create a new root control and read the view into it.
                            ScreenRootControl root = new ScreenRootControl();
                            tabpage.Controls.Add(root);

							BasicHostLoader.ReadXMLDocument(root, view, m_lstPropertyAttributesFilter, null);

							AccessLevel accessLevel = this.GetViewAccess(root);
							root.Enabled = (accessLevel == AccessLevel.FullAccess);

						}
						view.Loaded = true;
						view.BasicHostLoader.SaveNeeded = false;

						this.Cursor = Cursors.Default;
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Internal.LogException(ex);
			}
		}

        /// <summary>
        /// Removes the view from the project first, then the first tab of the current mode whose
        /// text matches the view name case-insensitively.
        /// </summary>
        void RemoveView(View view)
		{
			try
			{
				m_CurrentProject.RemoveView(view);
                
				TabControl tc = this.EditMode ? tabControlDesigner : tabControlScreens;
				foreach (UserScreenTabPage tp in tc.TabPages)
				{
					if (tp.Text.ToLower() == view.ViewName.ToLower())
					{
                        tc.TabPages.Remove(tp);
						break;
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Internal.LogException(ex);
			}
		}

        /// <summary>
        /// Shared by both tab controls. It is ignored once Dispose has begun. It records the new
        /// index unless m_bPreventIndexChange is set, loads the selected page's view on first
        /// selection, then refreshes which run screen is live and which design surface is active.
        /// </summary>
        private void OnSelectedView(object sender, TabControlEventArgs e)
        {
            if (_userDispose)
            {
                return;
            }
            try
            {

                TabControl tc = (TabControl)sender;

                if (tc.SelectedIndex != -1)
                {
                    if (!m_bPreventIndexChange)
                    {
                        m_nSelectedScreenIndex = tc.SelectedIndex;
                    }
                    
                }

                LoadView(e.TabPage as UserScreenTabPage);

                SetViewVisibleState();
                SetDesignerHost();
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(Severity.Warning, "UserScreens", "OnSelectedView() - {0}", ex.Message);
            }
        }
        /// <summary>
        /// Set by Dispose so OnSelectedView ignores selection events raised during teardown.
        /// </summary>
        private bool _userDispose = false;

		/// <summary>
		/// Selects the first tab whose text equals the name, ignoring case. A null or unknown name
		/// leaves the selection unchanged.
		/// </summary>
		private void SetCurrentView(string viewName)
		{
			//	Select current designertab page
			TabControl tc = this.EditMode ? tabControlDesigner : tabControlScreens;
			foreach (UserScreenTabPage tp in tc.TabPages)
			{
                if (tp.Text.Equals(viewName, StringComparison.OrdinalIgnoreCase))
				{
					tc.SelectedTab = tp;
					return;
				}
			}
		}


		/// <summary>
		/// Run mode only. For each page whose first child is a ScreenRootControl, that is each
		/// loaded page, it sets enablement from the view's category and makes live only the page at
		/// m_nSelectedScreenIndex, and only while the plugin is both visible and activated. For
		/// example, with index 2 only page 2 gets true, and deactivating gives every page false.
		/// Errors are logged.
		/// </summary>
		private void SetViewVisibleState()
		{
			try
			{
				if (this.EditMode)
				{
					return;
				}

				TabControl tc = this.EditMode ? tabControlDesigner : tabControlScreens;

				foreach (UserScreenTabPage tp in tc.TabPages)
				{
					if (tp.Controls != null && tp.Controls.Count >= 1)
					{
						ScreenRootControl viewRootControl = tp.Controls[0] as ScreenRootControl;
                        if (viewRootControl != null)
                        {
							AccessLevel accessLevel = this.GetViewAccess(tp.View.ViewAccessCategory);
							viewRootControl.Enabled = (accessLevel == AccessLevel.FullAccess);
							viewRootControl.SetViewVisibleState(this.Visible && m_Activated && (tc.TabPages.IndexOf(tp) == m_nSelectedScreenIndex));
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Internal.LogException(ex);
			}
		}

		/// <summary>
		/// Edit mode only. It makes the selected tab's host the toolbox target and the manager's
		/// active surface, so CurrentBasicHostLoader and the grid follow the selected tab. It does
		/// nothing until that tab's host exists.
		/// </summary>
		private void SetDesignerHost()
		{
			if (this.EditMode)
			{
				if (this.CurrentHostControl != null)
				{
                    toolbox1.DesignerHost = this.CurrentHostControl.DesignerHost;
                    m_hostSurfaceManager.ActiveDesignSurface = CurrentHostControl.HostSurface;
					SelectDesignerComponents();
				}
			}
		}
        /// <summary>
        /// The confirmation uses the name of the active surface's view, and Yes removes that view
        /// and its tab. The buttons are refreshed whatever the answer, and exceptions are logged as
        /// warnings.
        /// </summary>
        private void tsbDeleteView_Click(object sender, EventArgs e)
        {
            try
            {
                string message = Translation.GetString("Are you sure you want to delete the view named: ", "Are you sure you want to delete the view named: ");
                string caption = Translation.GetString("Delete view...", "Delete view...");
                if (MessageBox.Show(message + this.CurrentView.ViewName + " ?", caption, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    this.RemoveView(this.CurrentView);
                }

                VerifyEditModeGUI();
            }
            catch (Exception ex)
            {
                Logger.Internal.LogMessage(Severity.Warning, "UserScreens", "tsbDeleteView_Click() - {0}", ex.Message);
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// In edit mode, with focus outside the grid and the toolbox, arrow keys nudge the designer
        /// selection. The key is still passed to the base class for normal handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (EditMode && !propertyGrid1.ContainsFocus && !toolbox1.ContainsFocus)
            {
                this.MoveSelectedComponents(keyData);
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Receives keys before child controls because KeyPreview is set. Leaving edit mode with
        /// Ctrl+M is always allowed. Designer shortcuts work only in edit mode and not while the
        /// property grid has focus: Ctrl with A, C, V, X, Z, Y or S, and Delete without Ctrl. Ctrl
        /// with B, T, U or W does nothing here, and other keys are ignored.
        /// </summary>
        private void UserScreens_KeyDown(object sender, KeyEventArgs e)
        {
			// Ctrl+M toggles the mode in both run and edit mode. Entering edit mode needs the edit right.
			if (e.Control && e.KeyCode == Keys.M)
			{
				//	Along with the run menu and edit menu, handle Run Mode/Edit Mode toggle
				if (this.EditMode || this.API.UAS.GetAccessLevel(this.Plugin, "Edit User Screens") != AccessLevel.NoAccess)
				{
					// SetMode may still stay in edit mode when the user cancels the save prompt.
					SetMode();
				}
			}
            else
            {
                if (EditMode && !propertyGrid1.ContainsFocus)
                {
                    if (e.Control)
                    {
                        switch (e.KeyCode)
                        {
                            // Avoid clashes with RobView hotkeys.
                            case Keys.B:
                            case Keys.T:
                            case Keys.U:
                            case Keys.W:
                                break;
                            case Keys.A:
                                this.ExecuteDesignerCommand(DesignerCommands.SelectAll);
                                break;
                            case Keys.C:
                                this.ExecuteDesignerCommand(DesignerCommands.Copy);
                                break;
                            case Keys.V:
                                this.ExecuteDesignerCommand(DesignerCommands.Paste);
                                break;
                            case Keys.X:
                                this.ExecuteDesignerCommand(DesignerCommands.Cut);
                                break;
                            case Keys.Z:
                                this.ExecuteDesignerCommand(DesignerCommands.Undo);
                                break;
                            case Keys.Y:
                                this.ExecuteDesignerCommand(DesignerCommands.Redo);
                                break;
                            case Keys.S:
                                this.tsbtnSave_Click(this, new EventArgs());
                                break;
                        }
                    }
                    else
                    {
                        switch (e.KeyCode)
                        {
                            case Keys.Delete:
                                this.ExecuteDesignerCommand(DesignerCommands.Delete);
                                break;
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// The combo is rebuilt from the root's container each time it gets focus, so it lists
        /// every component on the active surface, including the root.
        /// </summary>
        private void cbAllComponents_Enter(object sender, EventArgs e)
        {
            cbAllComponents.Items.Clear();

			if (CurrentBasicHostLoader != null && CurrentBasicHostLoader.RootComponent != null)
			{
				foreach (IComponent comp in CurrentBasicHostLoader.RootComponent.Site.Container.Components)
				{
					cbAllComponents.Items.Add(comp.Site.Name);
				}
			}

        }

        /// <summary>
        /// Acts only when the user picks an item while the combo has focus. Selections set by
        /// propertyGrid1_SelectedObjectsChanged are ignored, so the two handlers do not feed back
        /// into each other. The first component with a matching site name is selected on the
        /// surface, and the grid then follows through its selection handler.
        /// </summary>
        private void cbAllComponents_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbAllComponents.SelectedItem == null || !cbAllComponents.ContainsFocus)
            {
                return;
            }

            foreach (Component comp in CurrentBasicHostLoader.RootComponent.Site.Container.Components)
            {
                if (comp.Site.Name == cbAllComponents.SelectedItem.ToString())
                {
                    CurrentHostControl.HostSurface.SetSelectedComponents(new Object[] { comp });
                    break;
                }
            }
        }

        /// <summary>
        /// Unchecking the button collapses the toolbox panel of the outer splitter.
        /// </summary>
        private void tsbToolBoxToggle_CheckStateChanged(object sender, EventArgs e)
        {
			splitContainer1.Panel1Collapsed = !tsbToolBoxToggle.Checked;
        }

        /// <summary>
        /// Unchecking the button collapses the property panel of the inner splitter.
        /// </summary>
        private void tsbPropertiesToggle_CheckStateChanged(object sender, EventArgs e)
        {
			splitContainer2.Panel2Collapsed = !tsbPropertiesToggle.Checked;
        }

#endregion

        #region Project Functions
        /// <summary>
        /// The license is needed only when a project already exists. The dialog suggests
        /// "Project&lt;N&gt;" with N equal to the current count. An empty name is rejected with a
        /// message. Selecting the created or existing project in cbProjects raises
        /// SelectedIndexChanged, which switches to it through SelectNewProject.
        /// </summary>
        private void tsbCreateProject_Click(object sender, EventArgs e)
        {
            try
            {
                bool r = this.CheckLicense(m_AvailableProjects.Count >= 1, true, Translation.GetString("CreateProjectRejected", "Create project was rejected"), Translation.GetString("CreateMultipleProjects", "To create multiple projects")); 
                if (r)
                {
                    NewProject newProject = new NewProject("Project" + m_AvailableProjects.Count.ToString());

                    if (newProject.ShowDialog() == DialogResult.OK)
                    {
                        if (string.IsNullOrEmpty(newProject.m_ProjectName))
                        {
                            string msg = Translation.GetString("You cannot create a project without a proper name.\nPlease try again.", "You cannot create a project without a proper name.\nPlease try again.");
                            string title = Translation.GetString("Warning", "Warning");
                            MessageBox.Show(msg, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }

                        Project project = this.CreateProject(newProject.m_ProjectName);
                        cbProjects.SelectedItem = project;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }


		/// <summary>
		/// Every index change in cbProjects, whether the user's or the code's, goes through
		/// SelectNewProject and its guards.
		/// </summary>
		private void cbProjects_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.SelectNewProject(cbProjects.SelectedItem as Project);
		}

		/// <summary>
		/// Switches when there is no current project, or when the guard is off and the new
		/// project's name differs (compared case-sensitively). Order matters: the choice is written
		/// to the settings file first, so SetupEditMode's LoadCurrentProject reloads this project.
		/// The designer pages are dropped before they are rebuilt, and the selected tab's view is
		/// loaded last.
		/// </summary>
		private void SelectNewProject(Project newProject)
		{
			try
			{
				if (m_CurrentProject == null || (!m_PreventProjectComboChange && newProject != null && newProject.Name != m_CurrentProject.Name))
				{
                    SetCurrentProject(newProject);
                    DisposeEditModeObjects();
                    this.SetupEditMode();
                    this.LoadView(this.tabControlDesigner.SelectedTab as UserScreenTabPage);
				}
			}
			catch (Exception ex)
			{
				Logger.Internal.LogException(ex);
			}
		}

		/// <summary>
		/// The prompt shows the current project's name, but Yes removes the item selected in
		/// cbProjects. The buttons are refreshed afterwards, and exceptions are logged.
		/// </summary>
		private void tsbDeleteProject_Click(object sender, EventArgs e)
		{
			try
			{
				string message = Translation.GetString("Are you sure you want to delete the project named: ", "Are you sure you want to delete the project named: ");
				string caption = Translation.GetString("Delete project...", "Delete project...");
				if (MessageBox.Show(message + this.m_CurrentProject.Name + " ?", caption, MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
				    RemoveProject(cbProjects.SelectedItem as Project);
					VerifyEditModeGUI();
				}
			}
			catch (Exception ex)
			{
				Logger.Internal.LogException(ex);
			}
		}


		/// <summary>
		/// Asks the project to delete itself, then removes it from the list and the combo. If it
		/// was the current project, the current one is cleared and whatever cbProjects now has
		/// selected, possibly nothing, is stored as current. The designer pages are disposed in
		/// every case.
		/// </summary>
		private void RemoveProject(Project removeProject)
		{
            Project p = removeProject;
            this.DeleteProject(p);
            m_AvailableProjects.Remove(p);
            this.cbProjects.Items.Remove(p);


            if (removeProject == m_CurrentProject)
            {   // User deleted current project
                // DO some extra work to find a new project to load.
                m_CurrentProject = null;
                this.SetCurrentProject(this.cbProjects.SelectedItem as Project);
            }

            // get rid of loaded items.
			DisposeEditModeObjects();
        }

        private void tsbSendToBack_Click(object sender, EventArgs e)
        {
            this.ExecuteDesignerCommand(DesignerCommands.SendToBack);
        }

        private void tsbBringToFront_Click(object sender, EventArgs e)
        {
            this.ExecuteDesignerCommand(DesignerCommands.BringToFront);
        }
        #endregion

        /// <summary>
        /// Showing or hiding the plugin changes whether the selected run screen should be live.
        /// </summary>
        private void UserScreens_VisibleChanged(object sender, EventArgs e)
        {
            SetViewVisibleState();
        }

        /// <summary>
        /// The activation data may carry a string naming a view to select. Any other type becomes
        /// null and matches no tab. Live state is refreshed afterwards so the selected screen
        /// starts updating.
        /// </summary>
        protected override void OnPluginActivate(object sender, ActivationData activationdata)
        {
			m_Activated = true;

            if (activationdata != null && activationdata.UserData != null)
            {
                SetCurrentView(activationdata.UserData as string);
            }
            SetViewVisibleState();
        }

        /// <summary>
        /// Clearing the flag makes SetViewVisibleState mark every run screen as not live.
        /// </summary>
        protected override void OnPluginDeactivate()
        {
            m_Activated = false;
			SetViewVisibleState();
        }

		/// <summary>
		/// True between activation and deactivation, and needed for a run screen to be live.
		/// </summary>
		private bool m_Activated = false;

        public enum DialogType
        {   BrowseFolder,
            BrowseFile
        }

        /// <summary>
        /// Returns the chosen folder or file path, or null on cancel. Any type other than
        /// BrowseFolder opens the file dialog, which lists project (.usp) and view (.usv) files.
        /// Both dialogs are owned by no window, since null is passed to ShowDialog.
        /// </summary>
        internal static string ShowDialog(DialogType type)
        {
            switch(type)
            {   // Dialog type Browse folder
                case DialogType.BrowseFolder:
                    if (m_FolderBrowser == null)
                    {
                        m_FolderBrowser = new FolderBrowserDialog();
                        m_FolderBrowser.RootFolder = Environment.SpecialFolder.MyComputer;
                    }
                    if (m_FolderBrowser.ShowDialog(null) == DialogResult.OK)
                    {
                        return m_FolderBrowser.SelectedPath;
                    }
                    break;
                default: // Dialog type Browse for file
                    if (m_OpenFileDialog == null)
                    {
                        m_OpenFileDialog = new OpenFileDialog();
                        m_OpenFileDialog.Filter = "UserScreen Files(*.USP, *.USV)|*.USP;*.USV|All files (*.*)|*.*";
                    }
                    if (m_OpenFileDialog.ShowDialog(null) == DialogResult.OK)
                    {
                        return m_OpenFileDialog.FileName;
                    }
                    break;
            }

            return null;
        }
        #region IUserScreens Members

        /// <summary>
        /// Copies the files matching "*.us?" from a chosen folder into
        /// &lt;root&gt;\Projects\&lt;folder name&gt;; for example, D:\Exports\Line1 is imported as
        /// project Line1. An existing target asks for confirmation with No as default, and Yes
        /// first removes a listed project of that name, remembering whether it was current. Copies
        /// overwrite existing files. The last copied file ending in ".usp", compared
        /// case-sensitively, becomes the project file. If there is none, nothing is registered and
        /// no message is shown.
        /// </summary>
        internal void ImportProject()
        {
            string folderName = UserScreens.ShowDialog(DialogType.BrowseFolder);

            if (folderName != null)
            {
                string[] files = Directory.GetFiles(folderName, "*.us?");
                string createProject = folderName.Substring(folderName.LastIndexOfAny(new char[] { '\\', '/' }) + 1);

                string targetPath = Path.Combine(Path.Combine(m_root, PROJECTS_FOLDER), createProject);
                bool wasCurrent = false;

                // remove imported project if it already exist.
                if (Directory.Exists(targetPath))
                {
                    // The translated text has two placeholders: the project name and a line break.
                    string err = string.Format(Translation.GetString("OverwriteExistingProject", "The imported project named {0} already exist.{1}Do you want to overwrite existing project?"), createProject, Environment.NewLine);
                    string caption = Translation.GetString("Overwrite Existing project?", "Overwrite Existing project?");
                    if(MessageBox.Show( err, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    {
                        return;
                    }

                    // The name is matched case-sensitively here, unlike CreateProject, so a
                    // project whose name differs only in case is not removed.
                    Project remove = m_AvailableProjects.Find(delegate(Project project) { return project.Name == createProject; });
                    
                    if (remove != null)
                    {
                        wasCurrent = m_CurrentProject == remove;
                        this.RemoveProject(remove);
                    }
                }
                
                if (!Directory.Exists(targetPath))
                {
                    Directory.CreateDirectory(targetPath);
                }
                
                string projectFile = null;

                foreach (string filePath in files)
                {
                    string copyTo = Path.Combine(targetPath, Path.GetFileName(filePath));
                    File.Copy(filePath, copyTo, true);

                    if (copyTo.EndsWith(".usp"))
                    {
                        projectFile = copyTo;
                    }
                }

                if(projectFile != null)
                {
                    Project p = new Project(projectFile, createProject, this.SaveNeededChanged);
                    m_AvailableProjects.Add(p);

                    // The current project is cleared first so SelectNewProject's null check
                    // accepts the new instance, even though its name equals the removed one.
                    if (wasCurrent)
                    {
                        this.m_CurrentProject = null;
                        this.SelectNewProject(p);
                    }

                    this.UpdateAvailableProjects();

                    string imported = string.Format(Translation.GetString("ProjectSuccessfullyImported", "The project named {0} was successfully imported.{1}It is available from the Projects dropdown menu."), createProject, Environment.NewLine);

                    MessageBox.Show(imported);
                }

            }
        }
        
        #endregion

        #region IUserScreens Members

        /// <summary>
        /// Names of the current project's views, wrapped read-only by AsReadOnly, which wraps the
        /// returned list without copying it. Callers need a current project.
        /// </summary>
        public System.Collections.Generic.IList<string> Views
        {
            get
            {
                List<string> names = this.m_CurrentProject.GetViewNames();
                return names.AsReadOnly();
            }
        }
        #endregion

        private void tsbImportProject_Click(object sender, EventArgs e)
        {
            ImportProject();
        }

        /// <summary>
        /// Export needs a current project; how it is written out is up to the Project.
        /// </summary>
        private void tsbExportProject_Click(object sender, EventArgs e)
        {
            if (m_CurrentProject != null)
            {
                m_CurrentProject.ExportProject();
            }
        }

        /// <summary>
        /// An imported view gets its tab in the current mode's tab control and is loaded at once.
        /// </summary>
        private void tsbImportView_Click(object sender, EventArgs e)
        {
            if (m_CurrentProject != null)
            {
                View view = m_CurrentProject.ImportView();
                if (view != null)
                {
                    AddView(view, true);
                }
            }
        }

        /// <summary>
        /// Exports the view of the active design surface. Nothing happens when there is no current
        /// project or active surface.
        /// </summary>
        private void tsbExportView_Click(object sender, EventArgs e)
        {
            if (CurrentView != null)
            {
                CurrentView.ExportView();
            }
        }
		/// <summary>
		/// Same value as EditMode, exposed for callers of IUserScreens.
		/// </summary>
		public bool InDesignMode { get { return this.EditMode; } }

        #region Windows Form Designer generated code
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton tsbtnSave;
        private System.Windows.Forms.ToolStripButton tsbtnNew;
        private System.Windows.Forms.ToolStripButton tsbDeleteView;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton tsbDeleteControl;
        private System.Windows.Forms.ToolStripButton tsbtnAlignRight;
        private System.Windows.Forms.ToolStripButton tsbtnAlignLeft;
        private System.Windows.Forms.ToolStripButton tsbtnAlignTop;
        private System.Windows.Forms.ToolStripButton tsbtnAlignBottom;
        private System.Windows.Forms.Panel panelDesigner;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private DRAVEVIO.Robotics.Paint.Controls.ToolBox.Toolbox toolbox1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        /// <summary>
        /// Edit-mode pages, each holding the HostControl that GetNewHost created for its view.
        /// </summary>
        private System.Windows.Forms.TabControl tabControlDesigner;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.PropertyGrid propertyGrid1;
        private System.Windows.Forms.ComboBox cbAllComponents;
        private System.Windows.Forms.Panel panelScreens;
        /// <summary>
        /// Run-mode pages, each holding the ScreenRootControl that LoadView read from its view's
        /// XML.
        /// </summary>
        private System.Windows.Forms.TabControl tabControlScreens;
        private System.Windows.Forms.ToolStripButton tsbToolBoxToggle;
        private System.Windows.Forms.ToolStripButton tsbPropertiesToggle;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        /// <summary>
        /// Sorted drop-down list of Project objects. Every index change goes through
        /// SelectNewProject.
        /// </summary>
        private System.Windows.Forms.ToolStripComboBox cbProjects;
        private System.Windows.Forms.ToolStripButton tsbDeleteProject;
        private System.Windows.Forms.ToolStripButton tsbCreateProject;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton tsbSendToBack;
        private System.Windows.Forms.ToolStripButton tsbBringToFront;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton tsbImportProject;
        private System.Windows.Forms.ToolStripButton tsbExportProject;
        private System.Windows.Forms.ToolStripButton tsbImportView;
        private System.Windows.Forms.ToolStripButton tsbExportView;
        /// <summary>
        /// Checks on click, so each click raises CheckStateChanged and flips the mode through
        /// SetMode. SetupPluginMenuMode leaves its visibility alone, and UpdateUASAccess controls
        /// it.
        /// </summary>
        private System.Windows.Forms.ToolStripButton tsbtnMode;

        /// <summary>
        /// Builds the layout. panelScreens starts hidden and panelDesigner shown, matching the
        /// initial EditMode of true until Init's first SetMode. Both tab controls send Selected to
        /// OnSelectedView. KeyPreview lets UserScreens_KeyDown see keys before child controls. The
        /// align buttons start hidden and disabled, and no click handler is wired to them here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserScreens));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbtnSave = new System.Windows.Forms.ToolStripButton();
            this.tsbtnNew = new System.Windows.Forms.ToolStripButton();
            this.tsbDeleteView = new System.Windows.Forms.ToolStripButton();
            this.tsbDeleteControl = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.cbProjects = new System.Windows.Forms.ToolStripComboBox();
            this.tsbCreateProject = new System.Windows.Forms.ToolStripButton();
            this.tsbDeleteProject = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbImportProject = new System.Windows.Forms.ToolStripButton();
            this.tsbExportProject = new System.Windows.Forms.ToolStripButton();
            this.tsbImportView = new System.Windows.Forms.ToolStripButton();
            this.tsbExportView = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbSendToBack = new System.Windows.Forms.ToolStripButton();
            this.tsbBringToFront = new System.Windows.Forms.ToolStripButton();
            this.tsbtnAlignRight = new System.Windows.Forms.ToolStripButton();
            this.tsbtnAlignLeft = new System.Windows.Forms.ToolStripButton();
            this.tsbtnAlignTop = new System.Windows.Forms.ToolStripButton();
            this.tsbtnAlignBottom = new System.Windows.Forms.ToolStripButton();
            this.tsbtnMode = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbToolBoxToggle = new System.Windows.Forms.ToolStripButton();
            this.tsbPropertiesToggle = new System.Windows.Forms.ToolStripButton();
            this.panelDesigner = new System.Windows.Forms.Panel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.toolbox1 = new DRAVEVIO.Robotics.Paint.Controls.ToolBox.Toolbox();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.tabControlDesigner = new System.Windows.Forms.TabControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.cbAllComponents = new System.Windows.Forms.ComboBox();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.panelScreens = new System.Windows.Forms.Panel();
            this.tabControlScreens = new System.Windows.Forms.TabControl();
            this.toolStrip1.SuspendLayout();
            this.panelDesigner.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panelScreens.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.AutoSize = false;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbtnSave,
            this.tsbtnNew,
            this.tsbDeleteView,
            this.tsbDeleteControl,
            this.toolStripSeparator1,
            this.toolStripLabel1,
            this.cbProjects,
            this.tsbCreateProject,
            this.tsbDeleteProject,
            this.toolStripSeparator4,
            this.tsbImportProject,
            this.tsbExportProject,
            this.tsbImportView,
            this.tsbExportView,
            this.toolStripSeparator2,
            this.tsbSendToBack,
            this.tsbBringToFront,
            this.tsbtnAlignRight,
            this.tsbtnAlignLeft,
            this.tsbtnAlignTop,
            this.tsbtnAlignBottom,
            this.tsbtnMode,
            this.toolStripSeparator3,
            this.tsbToolBoxToggle,
            this.tsbPropertiesToggle});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(996, 32);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tsbtnSave
            // 
            this.tsbtnSave.AutoSize = false;
            this.tsbtnSave.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.tsbtnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtnSave.Image = Resources.floppy_disk24;
            this.tsbtnSave.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbtnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnSave.Name = "tsbtnSave";
            this.tsbtnSave.Size = new System.Drawing.Size(29, 29);
            this.tsbtnSave.Text = "toolStripButton1";
            this.tsbtnSave.ToolTipText = "Save this view";
            this.tsbtnSave.Click += new System.EventHandler(this.tsbtnSave_Click);
            // 
            // tsbtnNew
            // 
            this.tsbtnNew.AutoSize = false;
            this.tsbtnNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbtnNew.Image = Resources.window_add24;
            this.tsbtnNew.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbtnNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnNew.Name = "tsbtnNew";
            this.tsbtnNew.Size = new System.Drawing.Size(29, 29);
            this.tsbtnNew.Text = "toolStripButton2";
            this.tsbtnNew.ToolTipText = "Add a view";
            this.tsbtnNew.Click += new System.EventHandler(this.tsbtnNew_Click);
            // 
            // tsbDeleteView
            // 
            this.tsbDeleteView.AutoSize = false;
            this.tsbDeleteView.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbDeleteView.Enabled = false;
            this.tsbDeleteView.Image = Resources.window_delete24;
            this.tsbDeleteView.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbDeleteView.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDeleteView.Name = "tsbDeleteView";
            this.tsbDeleteView.Size = new System.Drawing.Size(29, 29);
            this.tsbDeleteView.Text = "toolStripButton1";
            this.tsbDeleteView.ToolTipText = "Delete a view";
            this.tsbDeleteView.Click += new System.EventHandler(this.tsbDeleteView_Click);
            // 
            // tsbDeleteControl
            // 
            this.tsbDeleteControl.AutoSize = false;
            this.tsbDeleteControl.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbDeleteControl.Enabled = false;
            this.tsbDeleteControl.Image = Resources.gear_delete24;
            this.tsbDeleteControl.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbDeleteControl.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDeleteControl.Name = "tsbDeleteControl";
            this.tsbDeleteControl.Size = new System.Drawing.Size(29, 29);
            this.tsbDeleteControl.Text = "Delete control";
            this.tsbDeleteControl.Click += new System.EventHandler(this.tsbDeleteControl_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 32);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(142, 29);
            this.toolStripLabel1.Text = "Current Project:";
            // 
            // cbProjects
            // 
            this.cbProjects.DropDownHeight = 200;
            this.cbProjects.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbProjects.DropDownWidth = 150;
            this.cbProjects.Font = new System.Drawing.Font("Arial", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbProjects.IntegralHeight = false;
            this.cbProjects.MaxDropDownItems = 20;
            this.cbProjects.Name = "cbProjects";
            this.cbProjects.Size = new System.Drawing.Size(251, 32);
            this.cbProjects.Sorted = true;
            this.cbProjects.ToolTipText = "Select current project...";
            this.cbProjects.SelectedIndexChanged += new System.EventHandler(this.cbProjects_SelectedIndexChanged);
            // 
            // tsbCreateProject
            // 
            this.tsbCreateProject.AutoSize = false;
            this.tsbCreateProject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbCreateProject.Image = Resources.folder_new24;
            this.tsbCreateProject.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbCreateProject.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbCreateProject.Name = "tsbCreateProject";
            this.tsbCreateProject.Size = new System.Drawing.Size(29, 29);
            this.tsbCreateProject.Text = "toolStripButton2";
            this.tsbCreateProject.ToolTipText = "Create a new project";
            this.tsbCreateProject.Click += new System.EventHandler(this.tsbCreateProject_Click);
            // 
            // tsbDeleteProject
            // 
            this.tsbDeleteProject.AutoSize = false;
            this.tsbDeleteProject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbDeleteProject.Image = Resources.folder_delete24;
            this.tsbDeleteProject.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbDeleteProject.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbDeleteProject.Name = "tsbDeleteProject";
            this.tsbDeleteProject.Size = new System.Drawing.Size(29, 29);
            this.tsbDeleteProject.Text = "toolStripButton1";
            this.tsbDeleteProject.ToolTipText = "Delete current project";
            this.tsbDeleteProject.Click += new System.EventHandler(this.tsbDeleteProject_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 32);
            // 
            // tsbImportProject
            // 
            this.tsbImportProject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbImportProject.Image = Resources.data_into24;
            this.tsbImportProject.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbImportProject.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbImportProject.Name = "tsbImportProject";
            this.tsbImportProject.Size = new System.Drawing.Size(28, 29);
            this.tsbImportProject.Text = "toolStripButton4";
            this.tsbImportProject.ToolTipText = "Import Project";
            this.tsbImportProject.Click += new System.EventHandler(this.tsbImportProject_Click);
            // 
            // tsbExportProject
            // 
            this.tsbExportProject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExportProject.Image = Resources.data_out24;
            this.tsbExportProject.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbExportProject.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbExportProject.Name = "tsbExportProject";
            this.tsbExportProject.Size = new System.Drawing.Size(28, 29);
            this.tsbExportProject.Text = "toolStripButton3";
            this.tsbExportProject.ToolTipText = "Export Current Project";
            this.tsbExportProject.Click += new System.EventHandler(this.tsbExportProject_Click);
            // 
            // tsbImportView
            // 
            this.tsbImportView.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbImportView.Image = Resources.window_into24;
            this.tsbImportView.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbImportView.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbImportView.Name = "tsbImportView";
            this.tsbImportView.Size = new System.Drawing.Size(28, 29);
            this.tsbImportView.Text = "toolStripButton2";
            this.tsbImportView.ToolTipText = "Import View";
            this.tsbImportView.Click += new System.EventHandler(this.tsbImportView_Click);
            // 
            // tsbExportView
            // 
            this.tsbExportView.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExportView.Image = Resources.window_out24;
            this.tsbExportView.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbExportView.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbExportView.Name = "tsbExportView";
            this.tsbExportView.Size = new System.Drawing.Size(28, 29);
            this.tsbExportView.Text = "toolStripButton1";
            this.tsbExportView.ToolTipText = "Export Current View";
            this.tsbExportView.Click += new System.EventHandler(this.tsbExportView_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 32);
            // 
            // tsbSendToBack
            // 
            this.tsbSendToBack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSendToBack.Image = Resources.back24;
            this.tsbSendToBack.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbSendToBack.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSendToBack.Name = "tsbSendToBack";
            this.tsbSendToBack.Size = new System.Drawing.Size(28, 29);
            this.tsbSendToBack.Text = "SendToBack";
            this.tsbSendToBack.ToolTipText = "Send control to the back of the z-order";
            this.tsbSendToBack.Visible = false;
            this.tsbSendToBack.Click += new System.EventHandler(this.tsbSendToBack_Click);
            // 
            // tsbBringToFront
            // 
            this.tsbBringToFront.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbBringToFront.Image = Resources.front24;
            this.tsbBringToFront.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbBringToFront.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbBringToFront.Name = "tsbBringToFront";
            this.tsbBringToFront.Size = new System.Drawing.Size(28, 29);
            this.tsbBringToFront.Text = "BringToFront";
            this.tsbBringToFront.ToolTipText = "Bring control to the front of the z-order";
            this.tsbBringToFront.Visible = false;
            this.tsbBringToFront.Click += new System.EventHandler(this.tsbBringToFront_Click);
            // 
            // tsbtnAlignRight
            // 
            this.tsbtnAlignRight.Enabled = false;
            this.tsbtnAlignRight.Image = ((System.Drawing.Image)(resources.GetObject("tsbtnAlignRight.Image")));
            this.tsbtnAlignRight.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbtnAlignRight.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnAlignRight.Name = "tsbtnAlignRight";
            this.tsbtnAlignRight.Size = new System.Drawing.Size(63, 29);
            this.tsbtnAlignRight.Text = "Right";
            this.tsbtnAlignRight.Visible = false;
            // 
            // tsbtnAlignLeft
            // 
            this.tsbtnAlignLeft.Enabled = false;
            this.tsbtnAlignLeft.Image = ((System.Drawing.Image)(resources.GetObject("tsbtnAlignLeft.Image")));
            this.tsbtnAlignLeft.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbtnAlignLeft.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnAlignLeft.Name = "tsbtnAlignLeft";
            this.tsbtnAlignLeft.Size = new System.Drawing.Size(55, 29);
            this.tsbtnAlignLeft.Text = "Left";
            this.tsbtnAlignLeft.Visible = false;
            // 
            // tsbtnAlignTop
            // 
            this.tsbtnAlignTop.Enabled = false;
            this.tsbtnAlignTop.Image = ((System.Drawing.Image)(resources.GetObject("tsbtnAlignTop.Image")));
            this.tsbtnAlignTop.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbtnAlignTop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnAlignTop.Name = "tsbtnAlignTop";
            this.tsbtnAlignTop.Size = new System.Drawing.Size(56, 29);
            this.tsbtnAlignTop.Text = "Top";
            this.tsbtnAlignTop.Visible = false;
            // 
            // tsbtnAlignBottom
            // 
            this.tsbtnAlignBottom.Enabled = false;
            this.tsbtnAlignBottom.Image = ((System.Drawing.Image)(resources.GetObject("tsbtnAlignBottom.Image")));
            this.tsbtnAlignBottom.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbtnAlignBottom.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnAlignBottom.Name = "tsbtnAlignBottom";
            this.tsbtnAlignBottom.Size = new System.Drawing.Size(75, 28);
            this.tsbtnAlignBottom.Text = "Bottom";
            this.tsbtnAlignBottom.Visible = false;
            // 
            // tsbtnMode
            // 
            this.tsbtnMode.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbtnMode.CheckOnClick = true;
            this.tsbtnMode.Image = Resources.application_edit24;
            this.tsbtnMode.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbtnMode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbtnMode.Name = "tsbtnMode";
            this.tsbtnMode.Size = new System.Drawing.Size(144, 28);
            this.tsbtnMode.Text = "Switch To Edit Mode";
            this.tsbtnMode.ToolTipText = "Switch to edit mode. Enables you to modify all screens";
            this.tsbtnMode.CheckStateChanged += new System.EventHandler(this.tsbtnEdit_CheckStateChanged);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 32);
            // 
            // tsbToolBoxToggle
            // 
            this.tsbToolBoxToggle.Checked = true;
            this.tsbToolBoxToggle.CheckOnClick = true;
            this.tsbToolBoxToggle.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsbToolBoxToggle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbToolBoxToggle.Image = Resources.toolbox24;
            this.tsbToolBoxToggle.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbToolBoxToggle.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbToolBoxToggle.Name = "tsbToolBoxToggle";
            this.tsbToolBoxToggle.Size = new System.Drawing.Size(28, 28);
            this.tsbToolBoxToggle.Text = "toolStripButton1";
            this.tsbToolBoxToggle.ToolTipText = "Click to hide/show ToolBox";
            this.tsbToolBoxToggle.CheckStateChanged += new System.EventHandler(this.tsbToolBoxToggle_CheckStateChanged);
            // 
            // tsbPropertiesToggle
            // 
            this.tsbPropertiesToggle.Checked = true;
            this.tsbPropertiesToggle.CheckOnClick = true;
            this.tsbPropertiesToggle.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsbPropertiesToggle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbPropertiesToggle.Image = Resources.window_preferences24;
            this.tsbPropertiesToggle.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsbPropertiesToggle.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbPropertiesToggle.Name = "tsbPropertiesToggle";
            this.tsbPropertiesToggle.Size = new System.Drawing.Size(28, 28);
            this.tsbPropertiesToggle.Text = "toolStripButton2";
            this.tsbPropertiesToggle.ToolTipText = "Click to hide/show Properties";
            this.tsbPropertiesToggle.CheckStateChanged += new System.EventHandler(this.tsbPropertiesToggle_CheckStateChanged);
            // 
            // panelDesigner
            // 
            this.panelDesigner.BackColor = System.Drawing.SystemColors.Control;
            this.panelDesigner.Controls.Add(this.splitContainer1);
            this.panelDesigner.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelDesigner.Location = new System.Drawing.Point(0, 32);
            this.panelDesigner.Name = "panelDesigner";
            this.panelDesigner.Size = new System.Drawing.Size(996, 554);
            this.panelDesigner.TabIndex = 2;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.toolbox1);
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new System.Drawing.Size(996, 554);
            this.splitContainer1.SplitterDistance = 195;
            this.splitContainer1.TabIndex = 1;
            // 
            // toolbox1
            // 
            this.toolbox1.DesignerHost = null;
            this.toolbox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolbox1.Location = new System.Drawing.Point(0, 0);
            this.toolbox1.Name = "toolbox1";
            this.toolbox1.SelectedCategory = null;
            this.toolbox1.Size = new System.Drawing.Size(195, 554);
            this.toolbox1.TabIndex = 0;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Panel1.Controls.Add(this.tabControlDesigner);
            this.splitContainer2.Panel2.Controls.Add(this.tableLayoutPanel1);
            this.splitContainer2.Size = new System.Drawing.Size(797, 554);
            this.splitContainer2.SplitterDistance = 606;
            this.splitContainer2.TabIndex = 0;
            // 
            // tabControlDesigner
            // 
            this.tabControlDesigner.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlDesigner.Location = new System.Drawing.Point(0, 0);
            this.tabControlDesigner.Name = "tabControlDesigner";
            this.tabControlDesigner.SelectedIndex = 0;
            this.tabControlDesigner.Size = new System.Drawing.Size(606, 554);
            this.tabControlDesigner.TabIndex = 0;
            this.tabControlDesigner.Selected += new System.Windows.Forms.TabControlEventHandler(this.OnSelectedView);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Controls.Add(this.cbAllComponents, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.propertyGrid1, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(187, 554);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // cbAllComponents
            // 
            this.cbAllComponents.Dock = System.Windows.Forms.DockStyle.Top;
            this.cbAllComponents.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAllComponents.Location = new System.Drawing.Point(3, 3);
            this.cbAllComponents.MaxDropDownItems = 20;
            this.cbAllComponents.Name = "cbAllComponents";
            this.cbAllComponents.Size = new System.Drawing.Size(181, 21);
            this.cbAllComponents.TabIndex = 0;
            this.cbAllComponents.SelectedIndexChanged += new System.EventHandler(this.cbAllComponents_SelectedIndexChanged);
            this.cbAllComponents.Enter += new System.EventHandler(this.cbAllComponents_Enter);
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid1.Location = new System.Drawing.Point(3, 30);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new System.Drawing.Size(181, 554);
            this.propertyGrid1.TabIndex = 0;
            // 
            // panelScreens
            // 
            this.panelScreens.BackColor = System.Drawing.Color.Transparent;
            this.panelScreens.Controls.Add(this.tabControlScreens);
            this.panelScreens.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelScreens.Location = new System.Drawing.Point(0, 32);
            this.panelScreens.Name = "panelScreens";
            this.panelScreens.Size = new System.Drawing.Size(996, 554);
            this.panelScreens.TabIndex = 3;
            this.panelScreens.Visible = false;
            // 
            // tabControlScreens
            // 
            this.tabControlScreens.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlScreens.Location = new System.Drawing.Point(0, 0);
            this.tabControlScreens.Name = "tabControlScreens";
            this.tabControlScreens.SelectedIndex = 0;
            this.tabControlScreens.Size = new System.Drawing.Size(996, 554);
            this.tabControlScreens.TabIndex = 0;
            this.tabControlScreens.Selected += new System.Windows.Forms.TabControlEventHandler(this.OnSelectedView);
            // 
            // UserScreens
            // 
            this.ClientSize = new System.Drawing.Size(996, 586);
            this.Controls.Add(this.panelScreens);
            this.Controls.Add(this.panelDesigner);
            this.Controls.Add(this.toolStrip1);
            this.KeyPreview = true;
            this.Name = "UserScreens";
            this.VisibleChanged += new System.EventHandler(this.UserScreens_VisibleChanged);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.UserScreens_KeyDown);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panelDesigner.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panelScreens.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
