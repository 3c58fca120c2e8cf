namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool
{
    partial class SyncToolForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SyncToolForm));
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.btnGetFiles = new System.Windows.Forms.ToolStripButton();
            this.separator = new System.Windows.Forms.ToolStripSeparator();
            this.btnPublish = new System.Windows.Forms.ToolStripButton();
            this.btnDelete = new System.Windows.Forms.ToolStripButton();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.plantStructureTree = new DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool.PlantStructureTree();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.statusControl = new DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool.StatusControl();
            this.toolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "Machine48.png");
            this.imageList.Images.SetKeyName(1, "Replica.png");
            this.imageList.Images.SetKeyName(2, "file.png");
            this.imageList.Images.SetKeyName(3, "replica ready to sync.png");
            this.imageList.Images.SetKeyName(4, "file ready to sync.png");
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnGetFiles,
            this.separator,
            this.btnPublish,
            this.btnDelete});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(1265, 25);
            this.toolStrip.TabIndex = 7;
            this.toolStrip.Text = "toolStrip1";
            // 
            // btnGetFiles
            // 
            this.btnGetFiles.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool.Properties.Resources.publish32;
            this.btnGetFiles.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnGetFiles.Name = "btnGetFiles";
            this.btnGetFiles.Size = new System.Drawing.Size(71, 22);
            this.btnGetFiles.Text = "Get Files";
            this.btnGetFiles.Visible = false;
            this.btnGetFiles.Click += new System.EventHandler(this.btnGetFiles_Click);
            // 
            // separator
            // 
            this.separator.Name = "separator";
            this.separator.Size = new System.Drawing.Size(6, 25);
            // 
            // btnPublish
            // 
            this.btnPublish.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool.Properties.Resources.publish32;
            this.btnPublish.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPublish.Name = "btnPublish";
            this.btnPublish.Size = new System.Drawing.Size(66, 22);
            this.btnPublish.Text = "Publish";
            this.btnPublish.Click += new System.EventHandler(this.btnPublish_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Image = global::DRAVEVIO.Robotics.Paint.RobView.Plugin.TemporaryStorageSyncTool.Properties.Resources.delete32;
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(95, 22);
            this.btnDelete.Text = "Discard work";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // splitContainer
            // 
            this.splitContainer.BackColor = System.Drawing.Color.Transparent;
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 25);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.plantStructureTree);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.pnlBottom);
            this.splitContainer.Panel2.Controls.Add(this.statusControl);
            this.splitContainer.Size = new System.Drawing.Size(1265, 541);
            this.splitContainer.SplitterDistance = 421;
            this.splitContainer.TabIndex = 12;
            this.splitContainer.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer_SplitterMoved);
            // 
            // plantStructureTree
            // 
            this.plantStructureTree.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawAll;
            this.plantStructureTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.plantStructureTree.ImageIndex = 0;
            this.plantStructureTree.ImageList = this.imageList;
            this.plantStructureTree.Location = new System.Drawing.Point(0, 0);
            this.plantStructureTree.Name = "plantStructureTree";
            this.plantStructureTree.SelectedImageIndex = 0;
            this.plantStructureTree.Size = new System.Drawing.Size(421, 541);
            this.plantStructureTree.TabIndex = 4;
            this.plantStructureTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            // 
            // pnlBottom
            // 
            this.pnlBottom.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBottom.Location = new System.Drawing.Point(0, 100);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(840, 441);
            this.pnlBottom.TabIndex = 1;
            // 
            // statusControl
            // 
            this.statusControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.statusControl.Location = new System.Drawing.Point(0, 0);
            this.statusControl.Name = "statusControl";
            this.statusControl.Size = new System.Drawing.Size(840, 100);
            this.statusControl.TabIndex = 0;
            // 
            // SyncToolForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1265, 566);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.toolStrip);
            this.Name = "SyncToolForm";
            this.Text = "SyncToolForm";
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private PlantStructureTree plantStructureTree;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton btnGetFiles;
        private System.Windows.Forms.ToolStripSeparator separator;
        private System.Windows.Forms.ToolStripButton btnPublish;
        private System.Windows.Forms.ToolStripButton btnDelete;
        private System.Windows.Forms.SplitContainer splitContainer;
        private StatusControl statusControl;
        private System.Windows.Forms.Panel pnlBottom;
    }
}
