namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.GUI
{
    partial class SourceFilterForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.CheckedListBox chkSources;
        private System.Windows.Forms.Label lblSources;
        private System.Windows.Forms.Label lblSeverity;
        private System.Windows.Forms.CheckedListBox chkSeverity;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem mnuSelectAll;
        private System.Windows.Forms.ToolStripMenuItem mnuDeselectAll;
        private System.Windows.Forms.Button btnSelectAll;
        private GUILibrary.ProgressControl progressControl1;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.chkSources = new System.Windows.Forms.CheckedListBox();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDeselectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.lblSources = new System.Windows.Forms.Label();
            this.chkSeverity = new System.Windows.Forms.CheckedListBox();
            this.lblSeverity = new System.Windows.Forms.Label();
            this.btnSelectAll = new System.Windows.Forms.Button();
            this.progressControl1 = new DRAVEVIO.Robotics.Paint.RobView.GUILibrary.ProgressControl();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(229, 377);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(310, 377);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // chkSources
            // 
            this.chkSources.CheckOnClick = true;
            this.chkSources.ContextMenuStrip = this.contextMenuStrip;
            this.chkSources.FormattingEnabled = true;
            this.chkSources.Location = new System.Drawing.Point(13, 25);
            this.chkSources.Name = "chkSources";
            this.chkSources.Size = new System.Drawing.Size(372, 229);
            this.chkSources.TabIndex = 2;
            this.chkSources.SelectedValueChanged += new System.EventHandler(this.chkSources_SelectedValueChanged);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuSelectAll,
            this.mnuDeselectAll});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(134, 48);
            // 
            // mnuSelectAll
            // 
            this.mnuSelectAll.Name = "mnuSelectAll";
            this.mnuSelectAll.Size = new System.Drawing.Size(133, 22);
            this.mnuSelectAll.Text = "Select all";
            this.mnuSelectAll.Visible = false;
            this.mnuSelectAll.Click += new System.EventHandler(this.mnuSelectAll_Click);
            // 
            // mnuDeselectAll
            // 
            this.mnuDeselectAll.Name = "mnuDeselectAll";
            this.mnuDeselectAll.Size = new System.Drawing.Size(133, 22);
            this.mnuDeselectAll.Text = "Deselect all";
            this.mnuDeselectAll.Click += new System.EventHandler(this.mnuDeselectAll_Click);
            // 
            // lblSources
            // 
            this.lblSources.AutoSize = true;
            this.lblSources.BackColor = System.Drawing.Color.Transparent;
            this.lblSources.Location = new System.Drawing.Point(12, 9);
            this.lblSources.Name = "lblSources";
            this.lblSources.Size = new System.Drawing.Size(221, 13);
            this.lblSources.TabIndex = 3;
            this.lblSources.Text = "Please select sources to include in histogram:";
            // 
            // chkSeverity
            // 
            this.chkSeverity.CheckOnClick = true;
            this.chkSeverity.FormattingEnabled = true;
            this.chkSeverity.Location = new System.Drawing.Point(12, 302);
            this.chkSeverity.Name = "chkSeverity";
            this.chkSeverity.Size = new System.Drawing.Size(372, 64);
            this.chkSeverity.TabIndex = 5;
            // 
            // lblSeverity
            // 
            this.lblSeverity.AutoSize = true;
            this.lblSeverity.BackColor = System.Drawing.Color.Transparent;
            this.lblSeverity.Location = new System.Drawing.Point(12, 285);
            this.lblSeverity.Name = "lblSeverity";
            this.lblSeverity.Size = new System.Drawing.Size(228, 13);
            this.lblSeverity.TabIndex = 5;
            this.lblSeverity.Text = "Please select severities to include in histogram:";
            // 
            // btnSelectAll
            // 
            this.btnSelectAll.Location = new System.Drawing.Point(13, 260);
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.Size = new System.Drawing.Size(75, 23);
            this.btnSelectAll.TabIndex = 7;
            this.btnSelectAll.Text = "Deselect all";
            this.btnSelectAll.UseVisualStyleBackColor = true;
            this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
            // 
            // progressControl1
            // 
            this.progressControl1.BackColor = System.Drawing.Color.White;
            this.progressControl1.Location = new System.Drawing.Point(0, 100);
            this.progressControl1.Name = "progressControl1";
            this.progressControl1.Size = new System.Drawing.Size(450, 160);
            this.progressControl1.TabIndex = 8;
            this.progressControl1.Text = "progressControl1";
            this.progressControl1.Visible = false;
            // 
            // SourceFilterForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(397, 412);
            this.ControlBox = false;
            this.Controls.Add(this.progressControl1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.chkSources);
            this.Controls.Add(this.lblSources);
            this.Controls.Add(this.lblSeverity);
            this.Controls.Add(this.chkSeverity);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnSelectAll);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SourceFilterForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Histogram filter";
            this.TopMost = true;
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
