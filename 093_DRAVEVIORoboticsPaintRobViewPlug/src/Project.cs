using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Resources;
using PaintXmlDocument = DRAVEVIO.Robotics.Paint.XML.XmlDocument;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens.Host;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens
{
    using IO = System.IO;
    /// <summary>
    /// Project
    /// --------------
    /// Represents a project file (.uspf) containing references to views
    /// </summary>
    internal class Project : IEnumerable<View>
    {
        #region Member fields

        /// <summary> List of views included in project </summary>
        private List<View> m_views = new List<View>();

        /// <summary> XML-document representing contents of this project </summary>
        private PaintXmlDocument m_xmlDoc;

        /// <summary> Path of file in which this project is saved </summary>
        private string m_fileName;

        /// <summary> The name of this project </summary>
        private string m_ProjectName;

        /// <summary> A delegate to a method that should be called when change of this project is made </summary>
        private SaveNeededCallback m_SaveNeededCallback;

        /// <summary> Marker flag </summary>
        private bool m_SaveProjectFile;
        #endregion

        #region Constructors
        internal Project(string filename, SaveNeededCallback saveNeededCallback) : this(filename, null, saveNeededCallback)
        {
        }

        internal Project(string filename, string projectName, SaveNeededCallback saveNeededCallback)
        {
            m_xmlDoc = new PaintXmlDocument();
            // The given file name may be relative; FolderPath and every later file operation use
            // this absolute form.
            this.m_fileName = UserScreens.MakeAbsolutePath(filename);
            this.m_ProjectName = projectName;
            this.m_SaveNeededCallback = saveNeededCallback;

            //create project folder if it does not exist
            if (!IO.Directory.Exists(this.FolderPath))
            {
                IO.Directory.CreateDirectory(this.FolderPath);
            }

            // A new project file is written at once, so later Name and Load calls always find a
            // file on disk.
            if (!IO.File.Exists(this.m_fileName))
            {
                //not found - create a new project
                CreateDefaultProjectXmlStub();
                m_xmlDoc.Save(m_fileName);
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or Sets the name of the project
        /// Tries to load it from file, otherwise it returns an empty string
        /// </summary>
        public string Name
        {
            get
            {
                try
                {
                    // Do not load if we already know the name
                    if (string.IsNullOrEmpty(this.m_ProjectName) && IO.File.Exists(this.m_fileName))
                    {
                        // Load the Xml doc
                        PaintXmlDocument nameDoc = new PaintXmlDocument();
                        nameDoc.Load(this.m_fileName);

                        // Get the project node
                        XmlNode node = nameDoc.SelectSingleNode("/UserScreens/Project");
                        if (node != null)
                        {
                            XmlAttribute atri = node.Attributes["Name"];
                            if (atri != null)
                            {
                                this.m_ProjectName = atri.Value;
                            }
                        }
                        // Remove all nodes to save memory!
                        nameDoc.RemoveAll();
                    }
                }
                catch (Exception err)
                {
                    Logger.Internal.LogException(err);
                }
                // A null name is reported as an empty string, never null.
                return this.m_ProjectName == null ? "" : this.m_ProjectName;
            }
            set
            {
                this.m_ProjectName = value;
            }
        }

        internal PaintXmlDocument XmlDoc
        {
            get { return this.m_xmlDoc; }
            set { this.m_xmlDoc = value; }
        }

        /// <summary> Gets or sets a value indicating whether needs saving or not </summary>
        internal bool SaveNeeded
        {
            get
            {
                // The project counts as changed when any view's loader reports changes; changes in
                // the project file itself are tracked by m_SaveProjectFile instead.
                foreach (View view in this.m_views)
                {
                    if (view.BasicHostLoader.SaveNeeded)
                    {
                        return true;
                    }
                }
                return false;
            }
            set
            {
                foreach (View view in this.m_views)
                {
                    view.BasicHostLoader.SaveNeeded = value;
                }
            }
        }

        /// <summary> Gets or sets value of field containing the path of file containing this project </summary>
        internal string FileName
        {
            get
            {
                return this.m_fileName;
            }
            set
            {
                this.m_fileName = value;
            }
        }

        /// <summary> Gets the path to this project on disk </summary>
        internal string FolderPath
        {
            get
            {
                return IO.Path.GetDirectoryName(this.m_fileName);
            }
        }


        #endregion Properties

        private void CreateDefaultProjectXmlStub()
        {
            XmlNode node = this.m_xmlDoc.SetNode("/UserScreens/Project", "");
            // Name never returns null, so the Name attribute is always written; reading Name may
            // load the file into a separate document when m_ProjectName is empty and the file exists.
            if (this.Name != null)
            {
                this.m_xmlDoc.SetAttribute(node, "Name", this.m_ProjectName);
            }
        }

        /// <summary> Loads this project </summary>
        internal void Load()
        {
            try
            {
                // already loaded!
                if (m_xmlDoc.HasChildNodes)
                {
                    return;
                }

                // load the views in this project
                if (IO.File.Exists(this.m_fileName))
                {
                    m_xmlDoc.Load(this.m_fileName);
                    XmlNodeList projectNodeList = this.m_xmlDoc.SelectNodes("/UserScreens/Project/Screen");

                    bool addView = true;

                    // The licence is checked only when the file lists two or more screens; a
                    // single screen always loads without it.
                    if (projectNodeList.Count > 1)
                    {
                        addView = PluginAPI.RobView.API.License.CheckForPremiumLicense(false);
                    }

                    if (!addView)
                    {
                        Logger.Operator.LogWarningMessage(true, this.Name, "Only one view in project will be loaded, due to missing Premium license");
                    }

                    foreach (XmlNode node in projectNodeList)
                    {
                        XmlAttribute fileNameAtri = node.Attributes["FileName"];

                        XmlAttribute viewAccessCategoryAtri = node.Attributes["ViewAccessCategory"];

                        // A missing or unparsable ViewAccessCategory falls back to Category_1; a
                        // parse failure is logged and the screen still loads.
                        AccessCategory viewCategory = AccessCategory.Category_1;
                        try
                        {
                            if (viewAccessCategoryAtri != null)
                            {
                                string viewCat = viewAccessCategoryAtri.Value;
                                viewCategory = (AccessCategory)Enum.Parse(typeof(AccessCategory), viewCat);
                            }
                        }
                        catch (Exception err)
                        {
                            Logger.Internal.LogException(err);
                        }

                        if (fileNameAtri != null)
                        {
                            string relativeViewFileName = fileNameAtri.Value;

                            //To get the view file name, just take the project path
                            AddView(IO.Path.Combine(IO.Path.GetDirectoryName(this.m_fileName), IO.Path.GetFileName(relativeViewFileName)), viewCategory);
                        }

                        // The break follows the first screen entry whether or not it produced a
                        // view, so without a licence at most one view is added, and none when the
                        // first entry has no FileName or its file is missing.
                        if (!addView)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception err)
            {
                Logger.Internal.LogException(err);
            }
        }

        /// <summary> Saves this project to associated file </summary>
        internal void Save()
        {
            try
            {
                // The project file is rewritten only after AddView set the flag; view files are
                // saved independently below, each only when its own loader reports changes.
                if (this.m_SaveProjectFile)
                {
                    // The whole document is rebuilt from m_views, so screen entries that exist
                    // only in the XML and not in m_views are dropped on save.
                    this.m_xmlDoc.RemoveAll();
                    this.CreateDefaultProjectXmlStub();
                    foreach (View view in this.m_views)
                    {
                        // SetNode with the same path is expected to return the node made by
                        // CreateDefaultProjectXmlStub, so all Screen elements share one Project
                        // parent.
                        XmlNode rootNode = this.m_xmlDoc.SetNode("/UserScreens/Project", "");
                        XmlNode node = this.m_xmlDoc.CreateElement("Screen");
                        XmlNode nodeScreenInfo = rootNode.AppendChild(node);

                        //write the file name but exclude the path, since the path is relative
                        this.m_xmlDoc.SetAttribute(nodeScreenInfo, "FileName", IO.Path.GetFileName(view.FileName));

                        this.m_xmlDoc.SetAttribute(nodeScreenInfo, "ViewAccessCategory", view.ViewAccessCategory.ToString());
                    }

                    this.m_xmlDoc.Save(this.m_fileName);
                    this.m_SaveProjectFile = false;
                }

                foreach (View view in this.m_views)
                {
                    if (view.BasicHostLoader.SaveNeeded)
                    {
                        view.Save();
                    }
                }
            }
            catch (Exception err)
            {
                Logger.Internal.LogException(err);
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }
            }
        }

        /// <summary> Adds a view from a specified view file </summary>
        internal View AddView(string viewFileName, AccessCategory cat)
        {
            try
            {
                View view = new View(this, viewFileName, this.m_SaveNeededCallback);
                view.ViewAccessCategory = cat;

                // A null ViewName means the view file could not be read; such a view is neither
                // added nor marks the project for saving.
                if (view.ViewName == null)
                {
                    Logger.Internal.LogMessage(Severity.Warning, "UserScreens.Project", "The view file does not exist on disk - ({0})", view.FileName);
                    return null;
                }

                this.m_views.Add(view);

                if (view.FileName != null)
                {
                    this.m_SaveProjectFile = true;
                }

                return view;
            }
            catch (Exception err)
            {
                Logger.Internal.LogException(err);
                return null;
            }
        }

        /// <summary>
        /// Removes a view from this project
        /// </summary>
        internal void RemoveView(View view)
        {
            try
            {
                // The loader is deleted and disposed before the file is removed because the file
                // must be closed before it can be deleted.
                view.BasicHostLoader.DeleteView();
                view.BasicHostLoader.Dispose();

                //look for this screen entry in project, if found, remove it
                XmlNode screenNode = this.FindScreenNode(view.FileName);
                if (screenNode != null)
                {
                    screenNode.ParentNode.RemoveChild(screenNode);
                    // The project file is written straight away only when a matching Screen entry
                    // exists; the view file is deleted in either case.
                    this.m_xmlDoc.Save(this.m_fileName);
                }
                m_views.Remove(view);

                // delete file even if screen is not found
                //delete the file
                //this file must be closed first before deleting
                IO.File.Delete(view.FileName);
            }
            catch (Exception err)
            {
                Logger.Internal.LogException(err);
            }
        }

        private XmlNode FindScreenNode(string fileName)
        {
            try
            {
                XmlNodeList projectNodeList = m_xmlDoc.SelectNodes("/UserScreens/Project");
                foreach (XmlNode projectNode in projectNodeList)
                {
                    // Child nodes without attributes give a null Attributes collection; the
                    // resulting exception is caught and the search returns null.
                    foreach (XmlNode screenNode in projectNode.ChildNodes)
                    {
                        XmlAttribute atriFileName = screenNode.Attributes["FileName"];
                        if (atriFileName != null)
                        {
                            string viewFileName = atriFileName.Value;
                            // Entries match on file name only, ignoring folder and letter case,
                            // the same way Load resolves them.
                            if (IO.Path.GetFileName(viewFileName).ToLower() == IO.Path.GetFileName(fileName).ToLower())
                            {
                                return screenNode;
                            }
                        }
                    }
                }
                return null;
            }
            catch (Exception err)
            {
                Logger.Internal.LogException(err);
                return null;
            }
        }

        /// <summary> Returns the project name as string </summary>
        public override string ToString()
        {
            return this.Name;
        }

        internal void Delete()
        {
            //kill views belonging to this project
            foreach (View view in this.m_views)
            {
                view.Delete();
            }

            if (IO.File.Exists(this.m_fileName))
            {
                IO.File.Delete(this.m_fileName);
                // The whole project folder is removed recursively, including any other files in
                // it, but only when the project file still exists.
                IO.Directory.Delete(IO.Path.GetDirectoryName(this.m_fileName), true);
            }
        }

        /// <summary> Get all the names of the views in this projects as a list </summary>
        internal List<string> GetViewNames()
        {
            List<string> namelst = new List<string>();
            foreach (View view in this.m_views)
            {
                namelst.Add(view.ViewName);
            }
            return namelst;
        }

        /// <summary> Get the view with the specified view name </summary>
        internal View GetView(string viewName)
        {
            foreach (View view in this.m_views)
            {
                if (view.ViewName == viewName)
                {
                    return view;
                }
            }
            return null;
        }

        /// <summary> Returns true if project contains view with the specified view name, otherwise returns false </summary>
        internal bool ContainsViewName(string viewName)
        {
            return this.GetView(viewName) != null;
        }

        /// <summary> Returns a view name that does not exist in referenced view </summary>
        internal string GetUniqueViewName()
        {
            string newViewName = "";
            int viewNr = 1;
            do
            {
                // Names are tried as "View 1", "View 2", ... and the first one not used by a
                // loaded view is returned.
                newViewName = string.Format("View {0}", viewNr++);
            }
            while (this.ContainsViewName(newViewName));

            return newViewName;
        }

        /// <summary> Returns a view file name that does not exist in associated folder </summary>
        internal string GetUniqueFileName()
        {
            string localFn = null;
            int viewNr = 1;
            do
            {
                localFn = IO.Path.Combine(this.FolderPath, string.Format("View {0}", viewNr++) + ".usv");
            }
            while (IO.File.Exists(localFn) || this.FileNameInUse(localFn));

            return localFn;
        }

        /// <summary> Returns true if filename is in use by another file </summary>
        private bool FileNameInUse(string fullPath)
        {
            foreach (View view in this.m_views)
            {
                // Paths are compared case-insensitively, matching how Windows treats file names.
                if (view.FileName.ToLower() == fullPath.ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Imports a view from an existing view file (.usv).
        /// </summary>
        internal View ImportView()
        {
            string selectedFullPath = UserScreens.ShowDialog(UserScreens.DialogType.BrowseFile);

            View newView = null;

            if (selectedFullPath != null)
            {
                // An imported file keeps its own name unless that name is already taken in the
                // project folder; then a generated "View n.usv" name is used instead.
                string path = IO.Path.Combine(IO.Path.GetDirectoryName(this.m_fileName), IO.Path.GetFileName(selectedFullPath));
                if (IO.File.Exists(path) == true)
                {
                    path = GetUniqueFileName();
                }

                // The file is copied into the project folder before AddView, because views are
                // always resolved relative to that folder.
                IO.File.Copy(selectedFullPath, path, true);

                newView = AddView(path, AccessCategory.Category_1);
            }
            return newView;
        }

        /// <summary>
        /// Export the project to an external disk location
        /// </summary>
        internal void ExportProject()
        {
            string destinationFullPath = UserScreens.ShowDialog(UserScreens.DialogType.BrowseFolder);
            if (destinationFullPath != null)
            {
                //export project file
                string destinationProjectFileName = IO.Path.Combine(destinationFullPath, UserScreens.MakeRelativePath(this.m_fileName).TrimStart('\\'));
                if (!IO.Directory.Exists(IO.Path.GetDirectoryName(destinationProjectFileName)))
                {
                    IO.Directory.CreateDirectory(IO.Path.GetDirectoryName(destinationProjectFileName));
                }

                IO.File.Copy(
                    this.m_fileName,
                    destinationProjectFileName,
                    true
                );

                //then export all views within	
                foreach (View view in this.m_views)
                {
                    // View files sit in the project folder, which is created above, so no further
                    // directory creation is needed.
                    destinationProjectFileName = IO.Path.Combine(destinationFullPath, UserScreens.MakeRelativePath(view.FileName).TrimStart('\\'));
                    IO.File.Copy(
                        view.FileName,
                        destinationProjectFileName,
                        true
                    );
                }
            }
        }

        /// <summary> Returns an enumerator that iterates through the collection </summary>
        public IEnumerator<View> GetEnumerator()
        {
            return this.m_views.GetEnumerator();
        }

        /// <summary> Returns an enumerator that iterates through a collection </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.m_views.GetEnumerator();
        }
    }
}
