namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    partial class ToolMappingDialogue
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolMappingDialogue));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.btnSaveMapping = new System.Windows.Forms.Button();
            this.btnImportModel = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.colTooldata = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.colBrowseStandardToolAsset = new System.Windows.Forms.DataGridViewButtonColumn();
            this.colBrowseUserToolAsset = new System.Windows.Forms.DataGridViewButtonColumn();
            this.colToolAsset = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSprayDistance = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colUserData = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colMenuInclude = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.colLoadImage = new System.Windows.Forms.DataGridViewImageColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colTooldata,
            this.colBrowseStandardToolAsset,
            this.colBrowseUserToolAsset,
            this.colToolAsset,
            this.colSprayDistance,
            this.colUserData,
            this.colMenuInclude,
            this.colLoadImage});
            this.dataGridView1.Location = new System.Drawing.Point(0, 0);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new System.Drawing.Size(1032, 430);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellClick);
            this.dataGridView1.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
            this.dataGridView1.CurrentCellDirtyStateChanged += new System.EventHandler(this.dataGridView1_CurrentCellDirtyStateChanged);
            this.dataGridView1.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView1_DataError);
            this.dataGridView1.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridView1_EditingControlShowing);
            this.dataGridView1.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.dataGridView1_PreviewKeyDown);
            // 
            // btnSaveMapping
            // 
            this.btnSaveMapping.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSaveMapping.Location = new System.Drawing.Point(804, 452);
            this.btnSaveMapping.Name = "btnSaveMapping";
            this.btnSaveMapping.Size = new System.Drawing.Size(125, 34);
            this.btnSaveMapping.TabIndex = 2;
            this.btnSaveMapping.Text = "Save and Close";
            this.btnSaveMapping.UseVisualStyleBackColor = true;
            this.btnSaveMapping.Click += new System.EventHandler(this.btnSaveMapping_Click);
            // 
            // btnImportModel
            // 
            this.btnImportModel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnImportModel.Location = new System.Drawing.Point(12, 452);
            this.btnImportModel.Name = "btnImportModel";
            this.btnImportModel.Size = new System.Drawing.Size(150, 34);
            this.btnImportModel.TabIndex = 3;
            this.btnImportModel.Text = "Import 3D model ...";
            this.btnImportModel.UseVisualStyleBackColor = true;
            this.btnImportModel.Click += new System.EventHandler(this.btnImportModel_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(946, 452);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 34);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // colTooldata
            // 
            this.colTooldata.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.colTooldata.HeaderText = "Tooldata Name";
            this.colTooldata.MinimumWidth = 200;
            this.colTooldata.Name = "colTooldata";
            this.colTooldata.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colTooldata.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.colTooldata.Width = 200;
            // 
            // colBrowseStandardToolAsset
            // 
            this.colBrowseStandardToolAsset.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.NullValue = "...";
            this.colBrowseStandardToolAsset.DefaultCellStyle = dataGridViewCellStyle1;
            this.colBrowseStandardToolAsset.HeaderText = "Browse Standard Tool";
            this.colBrowseStandardToolAsset.MinimumWidth = 70;
            this.colBrowseStandardToolAsset.Name = "colBrowseStandardToolAsset";
            this.colBrowseStandardToolAsset.Text = "...";
            this.colBrowseStandardToolAsset.UseColumnTextForButtonValue = true;
            this.colBrowseStandardToolAsset.Width = 70;
            // 
            // colBrowseUserToolAsset
            // 
            this.colBrowseUserToolAsset.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.NullValue = "...";
            this.colBrowseUserToolAsset.DefaultCellStyle = dataGridViewCellStyle2;
            this.colBrowseUserToolAsset.HeaderText = "Browse User Tool";
            this.colBrowseUserToolAsset.MinimumWidth = 70;
            this.colBrowseUserToolAsset.Name = "colBrowseUserToolAsset";
            this.colBrowseUserToolAsset.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colBrowseUserToolAsset.Text = "...";
            this.colBrowseUserToolAsset.UseColumnTextForButtonValue = true;
            this.colBrowseUserToolAsset.Width = 70;
            // 
            // colToolAsset
            // 
            this.colToolAsset.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colToolAsset.HeaderText = "Tool Asset Name (.xnb)";
            this.colToolAsset.MinimumWidth = 200;
            this.colToolAsset.Name = "colToolAsset";
            this.colToolAsset.ReadOnly = true;
            // 
            // colSprayDistance
            // 
            this.colSprayDistance.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCellsExceptHeader;
            this.colSprayDistance.HeaderText = "Spray Distance";
            this.colSprayDistance.MinimumWidth = 180;
            this.colSprayDistance.Name = "colSprayDistance";
            this.colSprayDistance.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colSprayDistance.Width = 180;
            // 
            // colUserData
            // 
            this.colUserData.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.colUserData.HeaderText = "User Data";
            this.colUserData.MinimumWidth = 10;
            this.colUserData.Name = "colUserData";
            this.colUserData.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colUserData.Visible = false;
            // 
            // colMenuInclude
            // 
            this.colMenuInclude.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.colMenuInclude.HeaderText = "Include in Menu";
            this.colMenuInclude.MinimumWidth = 10;
            this.colMenuInclude.Name = "colMenuInclude";
            this.colMenuInclude.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.colMenuInclude.Width = 110;
            // 
            // colLoadImage
            // 
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle3.NullValue = ((object)(resources.GetObject("dataGridViewCellStyle3.NullValue")));
            this.colLoadImage.DefaultCellStyle = dataGridViewCellStyle3;
            this.colLoadImage.HeaderText = "Load Image";
            this.colLoadImage.ImageLayout = System.Windows.Forms.DataGridViewImageCellLayout.Zoom;
            this.colLoadImage.Name = "colLoadImage";
            this.colLoadImage.Width = 62;
            // 
            // ToolMappingDialogue
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1033, 498);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnImportModel);
            this.Controls.Add(this.btnSaveMapping);
            this.Controls.Add(this.dataGridView1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ToolMappingDialogue";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Tool Manager";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Button btnSaveMapping;
        private System.Windows.Forms.Button btnImportModel;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.DataGridViewComboBoxColumn colTooldata;
        private System.Windows.Forms.DataGridViewButtonColumn colBrowseStandardToolAsset;
        private System.Windows.Forms.DataGridViewButtonColumn colBrowseUserToolAsset;
        private System.Windows.Forms.DataGridViewTextBoxColumn colToolAsset;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSprayDistance;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colUserData;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colMenuInclude;
        private System.Windows.Forms.DataGridViewImageColumn colLoadImage;
    }
}
