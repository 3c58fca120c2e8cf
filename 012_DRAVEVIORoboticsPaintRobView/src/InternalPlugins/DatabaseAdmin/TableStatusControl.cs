using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.Database;

namespace DRAVEVIO.Robotics.Paint.RobView.InternalPlugins.DatabaseAdmin
{
    /// <summary>
    /// Rows and size of one log table, with a button that deletes the rows of a time range
    /// (DeleteDataDialog) and shows the new figures.
    /// </summary>
    public class TableStatusControl : UserControl
    {
        private GroupBox grpTable;
        private Label lblRowsText;
        private Label lblRows;
        private Label lblSizeText;
        private Label lblSize;
        private Button btnDelete;
        private IRobViewTableBroker m_broker;

        public TableStatusControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The caption, shown as the title of the box.
        /// </summary>
        public override string Text
        {
            get { return grpTable.Text; }
            set { grpTable.Text = value; }
        }

        /// <summary>
        /// Shows the status of the broker's table; Delete works on that table.
        /// </summary>
        public void Databind(IRobViewTableBroker broker)
        {
            m_broker = broker;
            btnDelete.Enabled = broker != null;
            UpdateStatus();
        }

        private void UpdateStatus()
        {
            ITableStatus status = m_broker != null ? m_broker.GetStatus() : null;
            if (status == null)
            {
                lblRows.Text = "-";
                lblSize.Text = "-";
                return;
            }
            lblRows.Text = status.RowCount.ToString("N0");
            lblSize.Text = status.SizeKb.ToString("N0") + " KB";
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (m_broker == null)
                return;
            using (DeleteDataDialog dialog = new DeleteDataDialog())
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                int deleted = m_broker.Delete(dialog.From, dialog.To);
                PluginAPI.Logger.Operator.LogInformationMessage("Database admin", string.Format("{0}: {1} rows deleted", Text, deleted));
            }
            UpdateStatus();
        }

        private void InitializeComponent()
        {
            this.grpTable = new GroupBox();
            this.lblRowsText = new Label();
            this.lblRows = new Label();
            this.lblSizeText = new Label();
            this.lblSize = new Label();
            this.btnDelete = new Button();
            this.grpTable.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblRowsText
            // 
            this.lblRowsText.Location = new Point(8, 24);
            this.lblRowsText.Size = new Size(60, 20);
            this.lblRowsText.Text = "Rows:";
            // 
            // lblRows
            // 
            this.lblRows.Location = new Point(70, 24);
            this.lblRows.Size = new Size(110, 20);
            this.lblRows.Text = "-";
            // 
            // lblSizeText
            // 
            this.lblSizeText.Location = new Point(8, 50);
            this.lblSizeText.Size = new Size(60, 20);
            this.lblSizeText.Text = "Size:";
            // 
            // lblSize
            // 
            this.lblSize.Location = new Point(70, 50);
            this.lblSize.Size = new Size(110, 20);
            this.lblSize.Text = "-";
            // 
            // btnDelete
            // 
            this.btnDelete.Enabled = false;
            this.btnDelete.Location = new Point(8, 84);
            this.btnDelete.Size = new Size(100, 26);
            this.btnDelete.Text = "Delete...";
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            // 
            // grpTable
            // 
            this.grpTable.Controls.Add(this.lblRowsText);
            this.grpTable.Controls.Add(this.lblRows);
            this.grpTable.Controls.Add(this.lblSizeText);
            this.grpTable.Controls.Add(this.lblSize);
            this.grpTable.Controls.Add(this.btnDelete);
            this.grpTable.Dock = DockStyle.Fill;
            // 
            // TableStatusControl
            // 
            this.Controls.Add(this.grpTable);
            this.Name = "TableStatusControl";
            this.Size = new Size(200, 140);
            this.grpTable.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
