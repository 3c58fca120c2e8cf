namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool
{
    partial class MachineViewControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.colSync = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colReplica = new System.Windows.Forms.DataGridViewImageColumn();
            this.colPath = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colReplicaText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colNotify = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colTag = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnPublish = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colSync,
            this.colReplica,
            this.colPath,
            this.colDescription,
            this.colReplicaText,
            this.colNotify,
            this.colTag});
            this.dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView.Location = new System.Drawing.Point(0, 0);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.Size = new System.Drawing.Size(762, 374);
            this.dataGridView.TabIndex = 1;
            // 
            // colSync
            // 
            this.colSync.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.colSync.DataPropertyName = "Sync";
            this.colSync.HeaderText = "Publish";
            this.colSync.Name = "colSync";
            this.colSync.Width = 47;
            // 
            // colReplica
            // 
            this.colReplica.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.colReplica.HeaderText = "Replica";
            this.colReplica.ImageLayout = System.Windows.Forms.DataGridViewImageCellLayout.Zoom;
            this.colReplica.Name = "colReplica";
            this.colReplica.ReadOnly = true;
            this.colReplica.Width = 49;
            // 
            // colPath
            // 
            this.colPath.DataPropertyName = "Path";
            this.colPath.FillWeight = 80F;
            this.colPath.HeaderText = "Path";
            this.colPath.Name = "colPath";
            this.colPath.ReadOnly = true;
            // 
            // colDescription
            // 
            this.colDescription.DataPropertyName = "Description";
            this.colDescription.HeaderText = "Description";
            this.colDescription.Name = "colDescription";
            this.colDescription.ReadOnly = true;
            // 
            // colReplicaText
            // 
            this.colReplicaText.DataPropertyName = "Replica";
            this.colReplicaText.HeaderText = "ReplicaText";
            this.colReplicaText.Name = "colReplicaText";
            this.colReplicaText.ReadOnly = true;
            this.colReplicaText.Visible = false;
            // 
            // colNotify
            // 
            this.colNotify.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.colNotify.DataPropertyName = "NotifyOnReplicaOnline";
            this.colNotify.HeaderText = "Notification";
            this.colNotify.Name = "colNotify";
            this.colNotify.Width = 66;
            // 
            // colTag
            // 
            this.colTag.DataPropertyName = "Tag";
            this.colTag.HeaderText = "Tag";
            this.colTag.Name = "colTag";
            this.colTag.Visible = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnPublish);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 374);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(762, 36);
            this.panel1.TabIndex = 3;
            // 
            // btnPublish
            // 
            this.btnPublish.AutoSize = true;
            this.btnPublish.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnPublish.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.25F);
            this.btnPublish.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool.Properties.Resources.publish24;
            this.btnPublish.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnPublish.Location = new System.Drawing.Point(3, 3);
            this.btnPublish.Name = "btnPublish";
            this.btnPublish.Size = new System.Drawing.Size(141, 30);
            this.btnPublish.TabIndex = 0;
            this.btnPublish.Text = "Publish selected";
            this.btnPublish.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnPublish.UseVisualStyleBackColor = true;
            this.btnPublish.Visible = false;
            this.btnPublish.Click += new System.EventHandler(this.btnPublish_Click);
            // 
            // MachineViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.panel1);
            this.Name = "MachineViewControl";
            this.Size = new System.Drawing.Size(762, 410);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnPublish;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colSync;
        private System.Windows.Forms.DataGridViewImageColumn colReplica;
        private System.Windows.Forms.DataGridViewTextBoxColumn colPath;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDescription;
        private System.Windows.Forms.DataGridViewTextBoxColumn colReplicaText;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colNotify;
        private System.Windows.Forms.DataGridViewTextBoxColumn colTag;
    }
}
