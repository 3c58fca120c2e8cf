using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator.VersionControl;

namespace DRAVEVIO.Robotics.Paint.RobView.GUI
{
    /// <summary>
    /// Asks for the comment of a version control commit: of one file of a replica, or, when a
    /// transaction is given, of the whole transaction. OK commits with the comment, Cancel
    /// commits with none.
    /// </summary>
    internal class GitAddCommitComment : Form
    {
        private readonly string _relativeFilePath;
        private readonly string _replicaId;
        private readonly IVersionControlTransaction _transaction;
        private Label lblFile;
        private TextBox txtComment;
        private Button btnOK;
        private Button btnCancel;

        public GitAddCommitComment(string workingDirPath, string relativeFilePath, string replicaId, IVersionControlTransaction transaction)
        {
            _relativeFilePath = relativeFilePath;
            _replicaId = replicaId;
            _transaction = transaction;
            InitializeComponent();
            lblFile.Text = transaction != null ? "Comment for the changes:" : string.Format("Comment for the change of {0} ({1}):", relativeFilePath, replicaId);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            string comment = DialogResult == DialogResult.OK ? txtComment.Text : string.Empty;
            try
            {
                if (_transaction != null)
                {
                    _transaction.CommitTransaction(comment);
                }
                else
                {
                    GitFileService service = GitFactory.Current.GetCacheFileService(_replicaId) as GitFileService;
                    var user = PluginAPI.RobView.API.UAS.CurrentUser;
                    if (service != null)
                        service.StageAndCommit(_relativeFilePath, comment, user != null ? user.Name : Environment.UserName);
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        private void InitializeComponent()
        {
            this.lblFile = new Label();
            this.txtComment = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            this.lblFile.Location = new Point(12, 12);
            this.lblFile.Size = new Size(400, 20);
            this.txtComment.Location = new Point(12, 36);
            this.txtComment.Multiline = true;
            this.txtComment.Size = new Size(400, 100);
            this.txtComment.TabIndex = 0;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(256, 146);
            this.btnOK.Size = new Size(75, 24);
            this.btnOK.Text = "OK";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(337, 146);
            this.btnCancel.Size = new Size(75, 24);
            this.btnCancel.Text = "Cancel";
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(424, 182);
            this.Controls.AddRange(new Control[] { this.lblFile, this.txtComment, this.btnOK, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GitAddCommitComment";
            this.ShowInTaskbar = false;
            this.Text = "Version control comment";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// Tells that a replica operation (a transaction's end) failed: what, on which path, and the
    /// error.
    /// </summary>
    internal class CacheOperationFailedDialog : Form
    {
        private TextBox txtDetails;
        private Button btnOK;

        public CacheOperationFailedDialog()
        {
            this.txtDetails = new TextBox { Location = new Point(12, 12), Size = new Size(400, 120), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
            this.btnOK = new Button { DialogResult = DialogResult.OK, Location = new Point(337, 142), Size = new Size(75, 24), Text = "OK" };
            this.AcceptButton = this.btnOK;
            this.ClientSize = new Size(424, 178);
            this.Controls.AddRange(new Control[] { this.txtDetails, this.btnOK });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.Text = "Operation failed";
        }

        public void Databind(PluginAPI.Replicator.OperationFailedEventArgs e)
        {
            txtDetails.Text = string.Format("The {0} operation on {1} failed{2}.{3}{4}",
                e.ReplicaOperation, e.Path, e.Online ? "" : " (offline)", Environment.NewLine,
                e.Exception != null ? e.Exception.Message : "");
        }
    }

    /// <summary>
    /// The default task list of a quick launch item: opens the item's plug-in; hides itself when
    /// it loses the focus.
    /// </summary>
    internal class DefaultTaskListForm : Form
    {
        private readonly FlowLayoutPanel _tasks = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };

        public DefaultTaskListForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(200, 40);
            Controls.Add(_tasks);
            Deactivate += (s, e) => Hide();
        }

        public void Databind(RobViewPluginBase plugin)
        {
            _tasks.Controls.Clear();
            Button open = new Button { Text = plugin.AppCaption, Width = 190 };
            open.Click += (s, e) =>
            {
                Hide();
                PluginAPI.RobView.API.Plugins.ActivatePlugin(plugin.Name, null);
            };
            _tasks.Controls.Add(open);
        }
    }
}
