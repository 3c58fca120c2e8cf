/*
 * Lets the user browse folders on an IReplica and pick program files to open. Databind must be
 * called before the dialog is used: it chooses a start folder, builds the FolderHelper and hooks
 * events, then starts loading folders and files. Dir and GetFiles run on background tasks and
 * their results are applied back on the form through BeginInvokeCheckDisposed. Changing the folder
 * combo reloads both lists. Open collects the selected entries into SelectedFiles and returns
 * DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    public partial class OpenProgramsDialog : Form
    {
        /// <summary>
        /// Source of folder and file listings; also raises CacheUpdateComplete, which triggers a
        /// one-time reload.
        /// </summary>
        private IReplica _replica;

        private FolderHelper _folderHelper;
        /// <summary>
        /// Filled only by btnOpen_Click and read by the caller through SelectedFiles.
        /// </summary>
        private List<IFile> _files = new List<IFile>();

        public OpenProgramsDialog()
        {
            this.InitializeComponent();
        }

        public string FolderPath 
        {
            get
            {
                return this._folderHelper.ActiveFolder;
            }
        }

        public List<IFile> SelectedFiles
        {
            get
            {
                return this._files;
            }
        }

        /// <summary>
        /// With a null replica it returns before creating the FolderHelper or subscribing to any
        /// event.
        /// </summary>
        public void Databind(IReplica replica, string programsFolder)
        {
            this._replica = replica;

            if (_replica == null)
            {
                return;
            }

            // Fallback order: the requested folder, then "/programs" on a controller or
            // "/!program" otherwise, then the root. Empty is normalized to "/" by FolderHelper.
            if (!this._replica.DirectoryExist(programsFolder))
            {
                programsFolder = this._replica.ReplicaElement == ReplicatorElement.Controller ? "/programs" : "/!program";
                if (!this._replica.DirectoryExist(programsFolder))
                {
                    programsFolder = string.Empty;
                }
            }

            this._folderHelper = new FolderHelper(this.cmbFolder, programsFolder);
            this._replica.CacheUpdateComplete += this.Replica_CacheUpdateComplete;
            this.cmbFolder.SelectedIndexChanged += this.cmbFolder_SelectedIndexChanged;
            this.lstFiles.SelectedIndexChanged += this.lstFiles_SelectedIndexChanged;
            this.GetFolders();
            this.GetProgramFiles();
        }

        /// <summary>
        /// Unsubscribes itself first, so only the first cache update causes a reload.
        /// </summary>
        private void Replica_CacheUpdateComplete(object sender, EventArgs e)
        {
            this._replica.CacheUpdateComplete -= this.Replica_CacheUpdateComplete;
            this.GetFolders();
            this.GetProgramFiles();
        }

        /// <summary>
        /// A ReplicaException is swallowed, leaving the combo as it was.
        /// </summary>
        private void GetFolders()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    IList<IFileServiceInfo> folders = this._replica.Dir(_folderHelper.ActiveFolder, true);

                    this.BeginInvokeCheckDisposed(() =>
                    {
                        // The handler is detached while the combo is refilled, so setting
                        // SelectedItem in GetFolders does not start another reload.
                        this.cmbFolder.SelectedIndexChanged -= this.cmbFolder_SelectedIndexChanged;
                        this._folderHelper.GetFolders(folders);
                        this.cmbFolder.SelectedIndexChanged += this.cmbFolder_SelectedIndexChanged;
                    });
                }
                catch (ReplicaException)
                {
                }
            });
        }

        /// <summary>
        /// A ReplicaException is swallowed; after a folder change the list then stays disabled
        /// showing the loading entry.
        /// </summary>
        private void GetProgramFiles()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var replicaElement = this._replica.ReplicaElement;
                    // Controllers list ".mod" files and other elements ".prg" files; ".sys" files
                    // are accepted for both.
                    string fileExtension = replicaElement == ReplicatorElement.Controller ? ".mod" : ".prg";
                    IList<IFile> files = this._replica.GetFiles(_folderHelper.ActiveFolder, "*.*", true);
                    this.BeginInvokeCheckDisposed(() =>
                    {
                        this.lstFiles.Items.Clear();
                        this.lstFiles.Enabled = true;
                        this.lstFiles.Focus();

                        if (files != null)
                        {
                            // Sorted by name with a NaturalComparer set to IgnoreCase, and wrapped
                            // in FileVm so the ListBox shows each file's Name.
                            foreach (IFile file in files.OrderBy(d => d.Name, new NaturalComparer<string>(d => d, NaturalComparerOptions.IgnoreCase, true)))
                            {
                                if (file.Name.EndsWith(fileExtension, StringComparison.OrdinalIgnoreCase) || file.Name.EndsWith(".sys", StringComparison.OrdinalIgnoreCase))
                                {
                                    this.lstFiles.Items.Add(new FileVm(file));
                                }
                            }
                        }
                    });
                }
                catch (ReplicaException)
                {
                }
            });
        }

        /// <summary>
        /// Shows a disabled placeholder entry while loading, so it cannot be selected or opened.
        /// </summary>
        private void cmbFolder_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.btnOpen.Enabled = false;
            this.lstFiles.Items.Clear();
            this.lstFiles.Enabled = false;
            this.lstFiles.Items.Add(Translation.GetString("Loading"));
            this._folderHelper.SetFolder();

            // ActiveFolder is null when the combo's selected item is not a string; no reload
            // happens then.
            if (_folderHelper.ActiveFolder != null)
            {
                this.GetFolders();
                this.GetProgramFiles();
            }
        }

        /// <summary>
        /// Open is enabled only while at least one file is selected.
        /// </summary>
        private void lstFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.lstFiles.SelectedIndex > -1)
            {
                this.btnOpen.Enabled = true;
            }
            else
            {
                this.btnOpen.Enabled = false;
            }
        }

        /// <summary>
        /// Setting DialogResult closes the modal form; the caller then reads SelectedFiles and
        /// FolderPath.
        /// </summary>
        private void btnOpen_Click(object sender, EventArgs e)
        {
            foreach (object file in this.lstFiles.SelectedItems)
            {
                this._files.Add((file as FileVm).File);
            }
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Reuses the Open handler with null event arguments, only when a file is selected.
        /// </summary>
        private void lstFiles_DoubleClick(object sender, EventArgs e)
        {
            if (this.lstFiles.SelectedIndex > -1)
            {
                this.btnOpen_Click(this, null);
            }
        }
    }

    /// <summary>
    /// ListBox item wrapper: the list displays ToString, which is the file name, and btnOpen_Click
    /// unwraps File.
    /// </summary>
    internal class FileVm
    {
        private IFile _file;

        public FileVm(IFile file)
        {
            this._file = file;
        }

        public IFile File
        {
            get
            {
                return this._file;
            }
        }

        public override string ToString()
        {
            return this._file.Name;
        }
    }

    /// <summary>
    /// Keeps ActiveFolder in sync with the folder combo, where "&lt;root&gt;" stands for "/".
    /// </summary>
    internal class FolderHelper
    {
        private const string _rootFolder = "<root>";
        private const string _folderDelimiter = "/";

        private ComboBox _comboBox;

        public FolderHelper(ComboBox comboBox, string programsFolder)
        {
            this._comboBox = comboBox;

            // Normalizes to one leading slash and no trailing slash. Examples: "programs/" becomes
            // "/programs", and "" becomes "/", shown as "<root>".
            this.ActiveFolder = _folderDelimiter + programsFolder.Trim(_folderDelimiter.ToCharArray());
            if (this.ActiveFolder == _folderDelimiter)
            {
                this._comboBox.Items.Add(_rootFolder);
                this._comboBox.SelectedItem = _rootFolder;
            }
            else
            {
                this._comboBox.Items.Add(this.ActiveFolder);
                this._comboBox.SelectedItem = this.ActiveFolder;
            }
        }

        public string ActiveFolder { get; private set; }

        /// <summary>
        /// Maps the "&lt;root&gt;" entry back to "/"; any other string is used as the path
        /// unchanged.
        /// </summary>
        internal void SetFolder()
        {
            this.ActiveFolder = this._comboBox.SelectedItem as string;
            if (this.ActiveFolder != null && this.ActiveFolder == _rootFolder)
            {
                this.ActiveFolder = _folderDelimiter;
            }
        }

        /// <summary>
        /// Rebuilds the combo with the parent folder (if any), the active folder and its
        /// subdirectories, then reselects the active folder.
        /// </summary>
        internal void GetFolders(IList<IFileServiceInfo> fileServiceInfos)
        {
            this._comboBox.Items.Clear();
            if (this.ActiveFolder.Equals(_folderDelimiter))
            {
                this._comboBox.Items.Add(_rootFolder);
            }
            else
            {
                // Cuts at the last slash. Examples: "/programs/sub" gives "/programs", and
                // "/programs" gives "", which becomes "<root>".
                string parentFolder = this.ActiveFolder.Remove(this.ActiveFolder.LastIndexOf(_folderDelimiter));

                if (parentFolder.Equals(string.Empty))
                {
                    parentFolder = _rootFolder;
                }
                this._comboBox.Items.Add(parentFolder);
                this._comboBox.Items.Add(this.ActiveFolder);
            }

            // Only directories are added, ordered by Name, each under its full Path.
            if (fileServiceInfos != null)
            {
                foreach (IFileServiceInfo fileServiceInfo in fileServiceInfos.OrderBy(d => d.Name))
                {
                    if (fileServiceInfo.IsDirectory)
                    {
                        this._comboBox.Items.Add(fileServiceInfo.Path);
                    }
                }
            }

            // The root is shown as "<root>", so selecting it matches the entry added above.
            this._comboBox.SelectedItem = this.ActiveFolder.Equals(_folderDelimiter) ? _rootFolder : this.ActiveFolder;
        }
    }
}
