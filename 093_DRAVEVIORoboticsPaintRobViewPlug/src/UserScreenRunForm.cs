/*
 * Loads a screen definition file and shows it as live controls on this plugin form. SetFile starts
 * a background task that stores the path and builds a View from it. That task then queues AddView
 * onto the form's UI thread, which reads the view's XML into a new ScreenRootControl. The fields
 * _view and _viewFile are shared between the background task and that UI callback. Failures are
 * logged, not rethrown.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens.Host;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens
{
    public class UserScreenRunForm : PluginBase
    {
        /// <summary>
        /// Holds both the true and the false DesignerVisible attribute; it is passed to
        /// ReadXMLDocument as the property attribute filter for every loaded view.
        /// </summary>
        internal static readonly Attribute[] m_lstPropertyAttributesFilter = {new DesignerVisible(true),
                                                                        new DesignerVisible(false)};

        private View _view;
        private string _viewFile;
        #region Initialization
        /// <summary>
        /// Default constructor to initialize the plugin.
        /// </summary>
        public UserScreenRunForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Initialize the dependencies of the plugin form.
        /// </summary>
        protected override void OnPluginInit()
        {
            // register user login changed event
            this.API.UAS.OnUserLoginChanged += UAS_OnUserLoginChanged;
        }

        #endregion

        private void LoadCurrentProject()
        {
            try
            {
                // Runs on the background task, so building the View keeps the UI thread free;
                // SaveNeededChanged is handed in as its change callback.
                _view = new View(null, _viewFile, SaveNeededChanged);

                // Adding controls must happen on the UI thread, so AddView is queued there and not
                // called directly from the task.
                this.BeginInvokeCheckDisposed(() =>
                {
                    AddView(_view);
                }
                );
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        #region Events

        private void AddView(View view)
        {
            if (view == null) return;

            try
            {
                // The Loaded flag keeps a view that was already added from getting a second root
                // control.
                if ((view != null) && !view.Loaded)
                {
                    this.Cursor = Cursors.WaitCursor;


                    // Instantiate and lay out controls from DOM
                    ScreenRootControl root = new ScreenRootControl();
                    Controls.Add(root);
                    BasicHostLoader.ReadXMLDocument(root, view, m_lstPropertyAttributesFilter, null);

                    root.Enabled = true;
                    root.SetViewVisibleState(true);

                    view.Loaded = true;

                    // Cleared after reading so that a freshly loaded screen does not start out
                    // marked as needing a save.
                    view.BasicHostLoader.SaveNeeded = false;

                    this.Cursor = Cursors.Default;
                }
            }
            catch (Exception ex)
            {
                // The view's name is included so the log shows which screen failed to load.
                Logger.Internal.LogMessage(Severity.Error, "UserScreens", "AddNewScreenTab({0}) - {1}", view.ViewName, ex.Message);
            }
        }

        private void SaveNeededChanged(bool saveNeeded)
        {
        }

        private void UAS_OnUserLoginChanged()
        {
        }

        public void SetFile(string file)
        {
            // Each call starts its own task, so repeated calls overwrite _viewFile and _view, and
            // each one adds its own root control.
            Task.Factory.StartNew(() =>{

                _viewFile = file;
                LoadCurrentProject();
            });
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// The container of the screen's components.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit Dispose, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "UserScreenRunForm";

        }
        #endregion
    }//endUIPlugin


}
