/*
 * Modal WinForms dialog that lists the .prg files under "/brushes" of a replica and returns the
 * one the user picks. Databind stores the replica and starts a background fetch, and the list is
 * filled again once the replica reports a finished cache update. Open, or a double click on an
 * item, stores the selected file in SelectedFile and closes with OK. Cancel closes with Cancel and
 * leaves SelectedFile null.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

    public class OpenFromS4pRobotDialog : Form
    {
        private const string _brushFolder = "/brushes";
        private const string _fileExtension = ".prg";
        private IReplica _replica;
        private IFile _file;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnOpen;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ListBox lstFiles;
        private System.Windows.Forms.Label lblFiles;

        public OpenFromS4pRobotDialog()
        {
            this.InitializeComponent();
            this.lstFiles.SelectedIndexChanged += this.lstFiles_SelectedIndexChanged;
        }

        public IFile SelectedFile
        {
            get
            {
                return _file;
            }
        }

        /// <summary>
        /// A null replica leaves the list empty and subscribes to nothing.
        /// </summary>
        public void Databind(IReplica replica)
        {
            _replica = replica;
            if (_replica == null)
            {
                return;
            }

            _replica.CacheUpdateComplete += this.Replica_CacheUpdateComplete;
            this.UpdateFileList();
        }

        private void Replica_CacheUpdateComplete(object sender, EventArgs e)
        {
            // The handler removes itself, so only the first cache update after Databind triggers a
            // refresh.
            _replica.CacheUpdateComplete -= this.Replica_CacheUpdateComplete;
            this.UpdateFileList();
        }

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
        /// Setting DialogResult closes the modal form and makes ShowDialog return OK.
        /// </summary>
        private void btnOpen_Click(object sender, EventArgs e)
        {
            _file = (this.lstFiles.SelectedItem as FileVm).File;
            this.DialogResult = DialogResult.OK;
        }

        private void lstFiles_DoubleClick(object sender, EventArgs e)
        {
            if (this.lstFiles.SelectedIndex > -1)
            {
                this.btnOpen_Click(this, null);
            }
        }

        private void cmbBrushDevice_SelectedIndexChanged(object sender, EventArgs e)       
        {
            this.lstFiles.Items.Clear();
            this.lstFiles.Enabled = false;
            // A translated placeholder is shown in the disabled list until the background refresh
            // replaces it.
            this.lstFiles.Items.Add(Translation.GetString("textId4"));
            this.UpdateFileList();
        }

        private void UpdateFileList()
        {
            // The replica query runs off the UI thread. The list is then rebuilt, sorted by file
            // name, through BeginInvokeCheckDisposed on the UI thread. A ReplicaException is
            // swallowed and leaves the list as it was.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    IList<IFile> files = null;
                    
                    files = _replica.GetFiles(_brushFolder, "*.prg", true);
                    
                    this.BeginInvokeCheckDisposed(() =>
                    {
                        this.lstFiles.Items.Clear();
                        this.lstFiles.Enabled = true;
                        this.lstFiles.Focus();
                        if (files != null)
                        {
                            foreach (IFile f in files.OrderBy(d => d.Name))
                            {
                                this.lstFiles.Items.Add(new FileVm(f));
                            }
                        }
                    });
                }
                catch (ReplicaException)
                { 
                }
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            
            // Unsubscribing here covers a dialog closed before the cache update arrived, so the
            // replica no longer holds this form through its handler.
            if (_replica != null)
            {
                _replica.CacheUpdateComplete -= this.Replica_CacheUpdateComplete;
            }
        }

        private void InitializeComponent()
        {
            this.btnOpen = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lstFiles = new System.Windows.Forms.ListBox();
            this.lblFiles = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnOpen
            // 
            this.btnOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOpen.Enabled = false;
            this.btnOpen.Location = new System.Drawing.Point(139, 439);
            this.btnOpen.Margin = new System.Windows.Forms.Padding(4);
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Size = new System.Drawing.Size(112, 32);
            this.btnOpen.TabIndex = 1;
            this.btnOpen.Text = "Open";
            this.btnOpen.UseVisualStyleBackColor = true;
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(259, 439);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(112, 32);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // lstFiles
            // 
            this.lstFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstFiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.lstFiles.FormattingEnabled = true;
            this.lstFiles.ItemHeight = 18;
            this.lstFiles.Location = new System.Drawing.Point(13, 31);
            this.lstFiles.Margin = new System.Windows.Forms.Padding(4);
            this.lstFiles.Name = "lstFiles";
            this.lstFiles.Size = new System.Drawing.Size(358, 382);
            this.lstFiles.TabIndex = 0;
            this.lstFiles.DoubleClick += new System.EventHandler(this.lstFiles_DoubleClick);
            // 
            // lblFiles
            // 
            this.lblFiles.AutoSize = true;
            this.lblFiles.Location = new System.Drawing.Point(13, 9);
            this.lblFiles.Name = "lblFiles";
            this.lblFiles.Size = new System.Drawing.Size(43, 18);
            this.lblFiles.TabIndex = 5;
            this.lblFiles.Text = "Files:";
            // 
            // OpenFromS4pRobotDialog
            // 
            this.AcceptButton = this.btnOpen;
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(384, 484);
            this.Controls.Add(this.lblFiles);
            this.Controls.Add(this.lstFiles);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOpen);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(400, 500);
            this.Name = "OpenFromS4pRobotDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Open from S4P+ robot";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
