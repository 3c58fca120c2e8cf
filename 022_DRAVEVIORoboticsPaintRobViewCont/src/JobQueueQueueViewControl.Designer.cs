using System;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.JobQueueControl
{
    partial class JobQueueQueueViewControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lstJobQueue = new System.Windows.Forms.ListView();
            this.hdrQueueJob = new System.Windows.Forms.ColumnHeader();
            this.hdrProgramIndex = new System.Windows.Forms.ColumnHeader();
            this.hdrProgramName = new System.Windows.Forms.ColumnHeader();
            this.hdrMaterialIndex = new System.Windows.Forms.ColumnHeader();
            this.hdrOptionCode = new System.Windows.Forms.ColumnHeader();
            this.hdrQuantity = new System.Windows.Forms.ColumnHeader();
            this.lblLoadingListView = new System.Windows.Forms.Label();
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnEdit = new System.Windows.Forms.Button();
            this.btnClearQueue = new System.Windows.Forms.Button();
            this.btnInhibit = new System.Windows.Forms.Button();
            this.btnInsert = new System.Windows.Forms.Button();
            this.btnAppend = new System.Windows.Forms.Button();
            this.lblInhibit = new System.Windows.Forms.Label();
            this.pnlTop = new System.Windows.Forms.Panel();
            this.sjvCurrentJobView = new SingleJobViewControl();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.pnlBottom.SuspendLayout();
            this.pnlTop.SuspendLayout();
            this.SuspendLayout();
            // 
            // lstJobQueue
            // 
            this.lstJobQueue.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.hdrQueueJob,
            this.hdrProgramIndex,
            this.hdrProgramName,
            this.hdrMaterialIndex,
            this.hdrOptionCode,
            this.hdrQuantity});
            this.lstJobQueue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstJobQueue.Location = new System.Drawing.Point(0, 57);
            this.lstJobQueue.MultiSelect = false;
            this.lstJobQueue.Name = "lstJobQueue";
            this.lstJobQueue.Size = new System.Drawing.Size(513, 172);
            this.lstJobQueue.TabIndex = 5;
            this.lstJobQueue.UseCompatibleStateImageBehavior = false;
            this.lstJobQueue.View = System.Windows.Forms.View.Details;
            this.lstJobQueue.DoubleClick += new System.EventHandler(this.lstJobQueue_DoubleClick);
            this.lstJobQueue.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lstJobQueue_KeyUp);
            // 
            // hdrQueueJob
            // 
            this.hdrQueueJob.Text = "Job";
            this.hdrQueueJob.Width = 37;
            // 
            // hdrProgramIndex
            // 
            this.hdrProgramIndex.Text = "Program Id";
            this.hdrProgramIndex.Width = 72;
            // 
            // hdrProgramName
            // 
            this.hdrProgramName.Text = "Program Name";
            this.hdrProgramName.Width = 93;
            // 
            // hdrMaterialIndex
            // 
            this.hdrMaterialIndex.Text = "Material";
            this.hdrMaterialIndex.Width = 68;
            // 
            // hdrOptionCode
            // 
            this.hdrOptionCode.Text = "Option";
            // 
            // hdrQuantity
            // 
            this.hdrQuantity.Text = "Quantity";
            this.hdrQuantity.Width = 63;
            // 
            // lblLoadingListView
            // 
            this.lblLoadingListView.BackColor = System.Drawing.SystemColors.Info;
            this.lblLoadingListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblLoadingListView.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLoadingListView.ForeColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.lblLoadingListView.Location = new System.Drawing.Point(0, 57);
            this.lblLoadingListView.Name = "lblLoadingListView";
            this.lblLoadingListView.Size = new System.Drawing.Size(513, 172);
            this.lblLoadingListView.TabIndex = 7;
            this.lblLoadingListView.Text = "Loading...";
            this.lblLoadingListView.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblLoadingListView.Visible = false;
            // 
            // pnlBottom
            // 
            this.pnlBottom.Controls.Add(this.btnDelete);
            this.pnlBottom.Controls.Add(this.btnEdit);
            this.pnlBottom.Controls.Add(this.btnClearQueue);
            this.pnlBottom.Controls.Add(this.btnInhibit);
            this.pnlBottom.Controls.Add(this.btnInsert);
            this.pnlBottom.Controls.Add(this.btnAppend);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(0, 229);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(513, 31);
            this.pnlBottom.TabIndex = 11;
            // 
            // btnDelete
            // 
            this.btnDelete.Enabled = false;
            this.btnDelete.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnDelete.ImageIndex = 4;
            this.btnDelete.ImageList = imageList;
            this.btnDelete.Location = new System.Drawing.Point(330, 5);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(75, 23);
            this.btnDelete.TabIndex = 5;
            this.btnDelete.Text = "Delete";
            this.toolTip.SetToolTip(this.btnDelete, "Deletes the selected Job");
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnEdit
            // 
            this.btnEdit.Enabled = false;
            this.btnEdit.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnEdit.ImageIndex = 2;
            this.btnEdit.ImageList = imageList;
            this.btnEdit.Location = new System.Drawing.Point(168, 5);
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.Size = new System.Drawing.Size(75, 23);
            this.btnEdit.TabIndex = 4;
            this.btnEdit.Text = "Edit";
            this.toolTip.SetToolTip(this.btnEdit, "Edit job selected in the above view");
            this.btnEdit.UseVisualStyleBackColor = true;
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // btnClearQueue
            // 
            this.btnClearQueue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClearQueue.Enabled = false;
            this.btnClearQueue.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnClearQueue.ImageIndex = 4;
            this.btnClearQueue.ImageList = imageList;
            this.btnClearQueue.Location = new System.Drawing.Point(411, 5);
            this.btnClearQueue.Name = "btnClearQueue";
            this.btnClearQueue.Size = new System.Drawing.Size(91, 23);
            this.btnClearQueue.TabIndex = 3;
            this.btnClearQueue.Text = "Delete All";
            this.toolTip.SetToolTip(this.btnClearQueue, "Clears the queue.(All job(s) are deleted)");
            this.btnClearQueue.UseVisualStyleBackColor = true;
            this.btnClearQueue.Click += new System.EventHandler(this.btnClearQueue_Click);
            // 
            // btnInhibit
            // 
            this.btnInhibit.Enabled = false;
            this.btnInhibit.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnInhibit.ImageIndex = 5;
            this.btnInhibit.ImageList = imageList;
            this.btnInhibit.Location = new System.Drawing.Point(249, 5);
            this.btnInhibit.Name = "btnInhibit";
            this.btnInhibit.Size = new System.Drawing.Size(75, 23);
            this.btnInhibit.TabIndex = 2;
            this.btnInhibit.Text = "Inhibit";
            this.toolTip.SetToolTip(this.btnInhibit, "Pauses the Jobqueue, prevents the robot from picking up new jobs from queue");
            this.btnInhibit.UseVisualStyleBackColor = true;
            this.btnInhibit.Click += new System.EventHandler(this.btnInhibit_Click);
            // 
            // btnInsert
            // 
            this.btnInsert.Enabled = false;
            this.btnInsert.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnInsert.ImageIndex = 1;
            this.btnInsert.ImageList = imageList;
            this.btnInsert.Location = new System.Drawing.Point(87, 5);
            this.btnInsert.Name = "btnInsert";
            this.btnInsert.Size = new System.Drawing.Size(75, 23);
            this.btnInsert.TabIndex = 1;
            this.btnInsert.Text = "Insert";
            this.toolTip.SetToolTip(this.btnInsert, "Creates one more job based on last job.");
            this.btnInsert.UseVisualStyleBackColor = true;
            this.btnInsert.Click += new System.EventHandler(this.btnInsert_Click);
            // 
            // btnAppend
            // 
            this.btnAppend.Enabled = false;
            this.btnAppend.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnAppend.ImageIndex = 0;
            this.btnAppend.ImageList = imageList;
            this.btnAppend.Location = new System.Drawing.Point(6, 5);
            this.btnAppend.Name = "btnAppend";
            this.btnAppend.Size = new System.Drawing.Size(75, 23);
            this.btnAppend.TabIndex = 0;
            this.btnAppend.Text = "Append";
            this.btnAppend.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolTip.SetToolTip(this.btnAppend, "Appends a new job to the queue.");
            this.btnAppend.UseVisualStyleBackColor = true;
            this.btnAppend.Click += new System.EventHandler(this.btnAppend_Click);
            // 
            // lblInhibit
            // 
            this.lblInhibit.AutoSize = true;
            this.lblInhibit.BackColor = System.Drawing.Color.White;
            this.lblInhibit.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInhibit.ForeColor = System.Drawing.Color.Gold;
            this.lblInhibit.Location = new System.Drawing.Point(131, 227);
            this.lblInhibit.Name = "lblInhibit";
            this.lblInhibit.Size = new System.Drawing.Size(275, 24);
            this.lblInhibit.TabIndex = 3;
            this.lblInhibit.Text = "Job queue is in Inhibit mode";
            this.lblInhibit.Visible = false;
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.sjvCurrentJobView);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.Size = new System.Drawing.Size(513, 57);
            this.pnlTop.TabIndex = 12;
            // 
            // sjvCurrentJobView
            // 
            this.sjvCurrentJobView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sjvCurrentJobView.FlashColor = System.Drawing.Color.OrangeRed;
            this.sjvCurrentJobView.FlashOnUpdate = true;
            this.sjvCurrentJobView.Location = new System.Drawing.Point(6, 3);
            this.sjvCurrentJobView.MaterialName = "";
            this.sjvCurrentJobView.MaximumSize = new System.Drawing.Size(1000, 56);
            this.sjvCurrentJobView.MinimumSize = new System.Drawing.Size(324, 47);
            this.sjvCurrentJobView.Name = "sjvCurrentJobView";
            this.sjvCurrentJobView.Options = "";
            this.sjvCurrentJobView.ProgramName = "";
            this.sjvCurrentJobView.Size = new System.Drawing.Size(499, 47);
            this.sjvCurrentJobView.TabIndex = 11;
            // 
            // JobQueueQueueViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblLoadingListView);
            this.Controls.Add(this.lstJobQueue);
            this.Controls.Add(this.pnlTop);
            this.Controls.Add(this.pnlBottom);
            this.Name = "JobQueueQueueViewControl";
            this.Size = new System.Drawing.Size(513, 260);
            this.Resize += new System.EventHandler(this.JobQueueQueueViewControl_Resize);
            this.pnlBottom.ResumeLayout(false);
            this.pnlTop.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView lstJobQueue;
        private System.Windows.Forms.ColumnHeader hdrQueueJob;
        private System.Windows.Forms.ColumnHeader hdrProgramIndex;
        private System.Windows.Forms.ColumnHeader hdrProgramName;
        private System.Windows.Forms.ColumnHeader hdrMaterialIndex;
        private System.Windows.Forms.ColumnHeader hdrOptionCode;
        private System.Windows.Forms.ColumnHeader hdrQuantity;
        private System.Windows.Forms.Label lblLoadingListView;
        private System.Windows.Forms.Panel pnlBottom;
        private System.Windows.Forms.Button btnAppend;
        private System.Windows.Forms.Button btnClearQueue;
        private System.Windows.Forms.Button btnInhibit;
        private System.Windows.Forms.Button btnInsert;
        private System.Windows.Forms.Panel pnlTop;
        private SingleJobViewControl sjvCurrentJobView;
        private System.Windows.Forms.ToolTip toolTip;
        private Button btnEdit;
        private Button btnDelete;
        private Label lblInhibit;
    }
}
