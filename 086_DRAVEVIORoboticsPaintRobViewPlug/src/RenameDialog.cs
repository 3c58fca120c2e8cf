/*
 * Asks for a new file name inside a folder of a replica and checks the name as it is typed. Each
 * text change queues a background check that reads the text on the UI thread, then rejects blank
 * names, names holding ".." or characters invalid in file names, and names the replica reports as
 * existing. A rejected name disables OK and shows the reason through the error provider. Callers
 * build the dialog with the three-argument constructor and read GetFullPath after OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.GenericFileEditor
{
    public class RenameDialog : Form
    {
        /// <summary>
        /// Asked whether the proposed path exists; only the three-argument constructor sets it.
        /// </summary>
        private IReplica m_replica;

        private string m_folderPath;

        private string m_fileName;

        private bool m_valid;

        private IContainer components;

        private Button btnCancel;

        private ErrorProvider errorProvider;

        private Button btnOK;

        private TextBox txtFilename;

        private Label lblFileName;

        public RenameDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The folder may be null; it is then treated as empty in every path join and the title is
        /// left as is. With folder "jobs" the title becomes "Rename (@ jobs)".
        /// </summary>
        public RenameDialog(IReplica replica, string folderPath, string fileName) : this()
        {
            this.m_replica = replica;
            this.m_folderPath = folderPath;
            this.m_fileName = fileName;
            if (folderPath != null)
            {
                Text += string.Format(" (@ {0})", folderPath);
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Shows the current name and runs the validator for it, so the OK button and error state
        /// are right from the start.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            txtFilename.Text = this.m_fileName;
            this.txtFileName_TextChanged(this, new EventArgs());
        }

        /// <summary>
        /// Joins the folder, or an empty string if it is null, with the typed text: "jobs" and
        /// "b.mod" give "jobs\b.mod".
        /// </summary>
        public string GetFullPath()
        {
            return Path.Combine(this.m_folderPath ?? string.Empty, txtFilename.Text);
        }

        /// <summary>
        /// Validation runs on a thread-pool thread so the replica query does not block typing;
        /// every control access is sent back to the UI thread.
        /// </summary>
        private void txtFileName_TextChanged(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(delegate(object obj)
            {
                var fileName = "";
                try
                {
                // Invoke waits, so fileName holds the current text before any check runs; OK is
                // re-enabled and old errors are cleared, so a name that fails no check below stays
                // accepted.
                btnOK.Invoke((MethodInvoker) delegate
                {
                    fileName = txtFilename.Text;
                    errorProvider.Clear();
                    btnOK.Enabled = true;
                });
                    // A name that differs from the original only in case, such as "A.MOD" for
                    // "a.mod", skips every check and stays accepted.
                    if (fileName.ToLower() != this.m_fileName.ToLower())
                    {
                        if (string.IsNullOrWhiteSpace(fileName))
                        {
                            btnOK.BeginInvokeCheckDisposed(delegate
                            {
                                btnOK.Enabled = false;
                                errorProvider.SetError(txtFilename, Translation.GetString("Missing filename", "Missing filename"));
                            });
                        }
                        else if (fileName.Contains("..") || fileName.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
                        {
                            btnOK.BeginInvokeCheckDisposed(delegate
                            {
                                btnOK.Enabled = false;
                                errorProvider.SetError(txtFilename, Translation.GetString("Invalid filename", "Invalid filename"));
                            });
                        }
                        else
                        {
                            m_valid = !m_replica.FileExists(Path.Combine(m_folderPath ?? string.Empty, fileName));
                            if (!m_valid)
                            {
                                btnOK.BeginInvokeCheckDisposed(delegate
                                {
                                    btnOK.Enabled = false;
                                    errorProvider.SetError(txtFilename, Translation.GetString("Filename is already in use", "Filename is already in use"));
                                });
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including the replica query throwing, is logged and shown as
                    // the error with OK disabled.
                    Logger.Internal.LogException(ex);
                    btnOK.BeginInvokeCheckDisposed(delegate
                    {
                        btnOK.Enabled = false;
                        errorProvider.SetError(txtFilename, ex.Message);
                    });
                }
            });
        }

        /// <summary>
        /// btnOK has no DialogResult of its own, so setting it here closes the modal dialog with
        /// OK; Enter reaches this through AcceptButton.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.btnCancel = new Button();
            this.errorProvider = new ErrorProvider(this.components);
            this.btnOK = new Button();
            this.txtFilename = new TextBox();
            this.lblFileName = new Label();
            ((System.ComponentModel.ISupportInitialize)this.errorProvider).BeginInit();
            SuspendLayout();
            this.btnCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.btnCancel.Location = new System.Drawing.Point(260, 95);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(112, 32);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.errorProvider.ContainerControl = this;
            this.btnOK.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.btnOK.Location = new System.Drawing.Point(142, 95);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(112, 32);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += this.btnOK_Click;
            this.txtFilename.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.txtFilename.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.txtFilename.Location = new System.Drawing.Point(12, 52);
            this.txtFilename.Name = "txtFilename";
            this.txtFilename.Size = new System.Drawing.Size(360, 26);
            this.txtFilename.TabIndex = 6;
            this.txtFilename.Text = "New name";
            this.txtFilename.TextChanged += this.txtFileName_TextChanged;
            this.lblFileName.AutoSize = true;
            this.lblFileName.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblFileName.Location = new System.Drawing.Point(12, 22);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new System.Drawing.Size(101, 18);
            this.lblFileName.TabIndex = 9;
            this.lblFileName.Text = "New filename:";
            AcceptButton = this.btnOK;
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = this.btnCancel;
            ClientSize = new System.Drawing.Size(384, 139);
            Controls.Add(this.lblFileName);
            Controls.Add(this.btnCancel);
            Controls.Add(this.btnOK);
            Controls.Add(this.txtFilename);
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new System.Drawing.Size(400, 160);
            Name = "RenameDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.Manual;
            Text = "Rename";
            ((System.ComponentModel.ISupportInitialize)this.errorProvider).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
