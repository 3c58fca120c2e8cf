/*
 * Modal dialog that lets the user pick or type a file name in one replica folder, and asks before
 * overwriting. Databind stores the replica and starts a background listing of the folder. The
 * listing is repeated once when the replica reports a finished cache update, and the list box is
 * filled on the UI thread. Save validates the name and checks it against the loaded list. On
 * success it sets DialogResult to OK, after which the caller reads FileName, FilenameFullPath and
 * File.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor
{
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    public partial class SaveAsDialog : Form
    {
        private IReplica _replica;
        /// <summary>
        /// Last listing from the replica; while it is null the Save button does nothing.
        /// </summary>
        private IList<IFile> _files;
        /// <summary>
        /// Set only when the chosen name matches an existing entry and the user agrees to replace
        /// it; stays null for a new name.
        /// </summary>
        private IFile _file;
        private string _folderPath;

        public SaveAsDialog(string folderPath)
        {
            this.InitializeComponent();
            lstFiles.SelectedIndexChanged += new EventHandler(this.lstFiles_SelectedIndexChanged);
            _folderPath = folderPath;

            // A null folder leaves the title unchanged.
            if (folderPath != null)
                this.Text += string.Format(" (@ {0})", folderPath);
        }

        public string FilenameFullPath
        {
            get { return Path.Combine(_folderPath, this.txtFileName.Text); }
        }

        public string FileName
        {
            get { return txtFileName.Text; }
        }

        public IFile File
        {
            get { return _file; }
        }

        /// <summary>
        /// Must be called for the list and Save to work; with a null replica the list stays empty
        /// and Save stays inert.
        /// </summary>
        public void Databind(IReplica replica, string suggestedName)
        {
            if (replica == null)
                return;
            
            _replica = replica;

            txtFileName.Text = suggestedName;

            // Subscribed before the first listing, so a cache update that finishes meanwhile still
            // triggers a second, fresher listing.
            _replica.CacheUpdateComplete += Replica_CacheUpdateComplete;
            GetProgramFiles();
        }
        
        private void GetProgramFiles()
        {
            // The replica query runs off the UI thread, and only the list box update is posted
            // back. A ReplicaException leaves the previous list, or null, in place.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    _files = _replica.GetFiles(_folderPath, true);

                    this.BeginInvokeCheckDisposed(() =>
                    {
                        if (_files == null)
                            return;
                        
                        lstFiles.Items.Clear();
                        foreach (var item in _files.OrderBy(d => d.Name))
                            lstFiles.Items.Add(new FileVm(item));
                    });
                }
                catch (ReplicaException)
                {
                    // do nothing
                }
            });
        }

        private void Replica_CacheUpdateComplete(object sender, EventArgs e)
        {
            // Unsubscribing first limits this to a single refresh per Databind.
            _replica.CacheUpdateComplete -= Replica_CacheUpdateComplete;
            GetProgramFiles();
        }

        private void lstFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.lstFiles.SelectedIndex > -1)
            {
                // Selecting an entry copies its display text into the name box.
                txtFileName.Text = lstFiles.Items[lstFiles.SelectedIndex].ToString();
            }
        }

        private void lstFiles_DoubleClick(object sender, EventArgs e)
        {
            if (this.lstFiles.SelectedIndex > -1)
            {
                // Uses the same validation and overwrite check as the Save button.
                btnSave_Click(this, null);
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (_files == null)
                return;

            if (string.IsNullOrWhiteSpace(this.txtFileName.Text))
            {
                errorProvider.SetError(this.txtFileName, Translation.GetString("Missing filename", "Missing filename"));
                return;
            }
            // Rejects '..' and characters not allowed in a file name, such as path separators, so
            // the name stays inside _folderPath.
            if (this.txtFileName.Text.Contains("..") || this.txtFileName.Text.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                errorProvider.SetError(this.txtFileName, Translation.GetString("Invalid filename", "Invalid filename"));
                return;
            }

            // Check if program module already exists
            IEnumerable<IFile> result = _files.Where(f => f.Name.Equals(this.txtFileName.Text, StringComparison.OrdinalIgnoreCase));
            // The match ignores case, so Prog.txt matches an existing PROG.TXT.
            if (result != null && result.Count() > 0)
            {
                // ask for permission to overwrite
                if (MessageBox.Show(string.Format(Translation.GetString("Already Exist", "{0} already exist.\nDo you want to replace it?"), this.txtFileName.Text), Translation.GetString("Confirm Save As", "Confirm Save As"), MessageBoxButtons.YesNo) == DialogResult.No)
                {
                    return;
                }
                _file = result.FirstOrDefault();//the file information is needed to delete the original file before saving the new one.
            }

            // Setting DialogResult closes the modal dialog, and ShowDialog returns OK.
            DialogResult = DialogResult.OK;
        }

        private void txtFileName_TextChanged(object sender, EventArgs e)
        {
            // Any edit removes a previous validation error.
            errorProvider.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // Detaches the handler in case no cache update arrived before closing, so the replica
            // no longer holds a reference to the disposed dialog.
            if (_replica != null)
                _replica.CacheUpdateComplete -= Replica_CacheUpdateComplete;
        }
    }
}
