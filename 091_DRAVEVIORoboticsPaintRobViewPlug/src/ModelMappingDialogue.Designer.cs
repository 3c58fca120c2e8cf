namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
    partial class ModelMappingDialogue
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
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.colBrowseModule = new System.Windows.Forms.DataGridViewButtonColumn();
            this.colModule = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colBrowseModel = new System.Windows.Forms.DataGridViewButtonColumn();
            this.colModel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colTransXmm = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colTransYmm = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colTransZmm = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colRotXDegrees = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colRotYDegrees = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colRotZDegrees = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colScale = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colCullMode = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.btnImportModel = new System.Windows.Forms.Button();
            this.btnSaveMapping = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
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
            this.colBrowseModule,
            this.colModule,
            this.colBrowseModel,
            this.colModel,
            this.colTransXmm,
            this.colTransYmm,
            this.colTransZmm,
            this.colRotXDegrees,
            this.colRotYDegrees,
            this.colRotZDegrees,
            this.colScale,
            this.colCullMode});
            this.dataGridView1.Location = new System.Drawing.Point(0, 0);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new System.Drawing.Size(1032, 430);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellClick);
            this.dataGridView1.CurrentCellDirtyStateChanged += new System.EventHandler(this.dataGridView1_CurrentCellDirtyStateChanged);
            this.dataGridView1.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView1_DataError);
            // 
            // colBrowseModule
            // 
            this.colBrowseModule.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.NullValue = "...";
            this.colBrowseModule.DefaultCellStyle = dataGridViewCellStyle1;
            this.colBrowseModule.HeaderText = "Browse Module";
            this.colBrowseModule.MinimumWidth = 60;
            this.colBrowseModule.Name = "colBrowseModule";
            this.colBrowseModule.Text = "...";
            this.colBrowseModule.UseColumnTextForButtonValue = true;
            this.colBrowseModule.Width = 60;
            // 
            // colModule
            // 
            this.colModule.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.colModule.HeaderText = "Module Name";
            this.colModule.MinimumWidth = 120;
            this.colModule.Name = "colModule";
            this.colModule.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colModule.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.colModule.Width = 120;
            // 
            // colBrowseModel
            // 
            this.colBrowseModel.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.NullValue = "...";
            this.colBrowseModel.DefaultCellStyle = dataGridViewCellStyle2;
            this.colBrowseModel.HeaderText = "Browse Model";
            this.colBrowseModel.MinimumWidth = 60;
            this.colBrowseModel.Name = "colBrowseModel";
            this.colBrowseModel.Text = "...";
            this.colBrowseModel.UseColumnTextForButtonValue = true;
            this.colBrowseModel.Width = 60;
            // 
            // colModel
            // 
            this.colModel.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colModel.HeaderText = "Workpiece AssetName (.xnb)";
            this.colModel.MinimumWidth = 200;
            this.colModel.Name = "colModel";
            // 
            // colTransXmm
            // 
            this.colTransXmm.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            this.colTransXmm.HeaderText = "TransX (mm)";
            this.colTransXmm.MinimumWidth = 72;
            this.colTransXmm.Name = "colTransXmm";
            this.colTransXmm.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colTransXmm.Width = 72;
            // 
            // colTransYmm
            // 
            this.colTransYmm.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCellsExceptHeader;
            this.colTransYmm.HeaderText = "TranxY (mm)";
            this.colTransYmm.MinimumWidth = 72;
            this.colTransYmm.Name = "colTransYmm";
            this.colTransYmm.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colTransYmm.Width = 72;
            // 
            // colTransZmm
            // 
            this.colTransZmm.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCellsExceptHeader;
            this.colTransZmm.HeaderText = "TransZ (mm)";
            this.colTransZmm.MinimumWidth = 72;
            this.colTransZmm.Name = "colTransZmm";
            this.colTransZmm.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colTransZmm.Width = 72;
            // 
            // colRotXDegrees
            // 
            this.colRotXDegrees.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCellsExceptHeader;
            this.colRotXDegrees.HeaderText = "RotX (Degrees)";
            this.colRotXDegrees.MinimumWidth = 72;
            this.colRotXDegrees.Name = "colRotXDegrees";
            this.colRotXDegrees.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colRotXDegrees.Width = 72;
            // 
            // colRotYDegrees
            // 
            this.colRotYDegrees.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCellsExceptHeader;
            this.colRotYDegrees.HeaderText = "RotY (Degrees)";
            this.colRotYDegrees.MinimumWidth = 72;
            this.colRotYDegrees.Name = "colRotYDegrees";
            this.colRotYDegrees.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colRotYDegrees.Width = 72;
            // 
            // colRotZDegrees
            // 
            this.colRotZDegrees.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCellsExceptHeader;
            this.colRotZDegrees.HeaderText = "RotZ (Degrees)";
            this.colRotZDegrees.MinimumWidth = 72;
            this.colRotZDegrees.Name = "colRotZDegrees";
            this.colRotZDegrees.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colRotZDegrees.Width = 72;
            // 
            // colScale
            // 
            this.colScale.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            this.colScale.HeaderText = "Scale";
            this.colScale.MinimumWidth = 54;
            this.colScale.Name = "colScale";
            this.colScale.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colScale.Width = 54;
            // 
            // colCullMode
            // 
            this.colCullMode.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            this.colCullMode.HeaderText = "Cull Mode";
            this.colCullMode.MinimumWidth = 54;
            this.colCullMode.Name = "colCullMode";
            this.colCullMode.Width = 54;
            // 
            // btnImportModel
            // 
            this.btnImportModel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnImportModel.Location = new System.Drawing.Point(12, 452);
            this.btnImportModel.Name = "btnImportModel";
            this.btnImportModel.Size = new System.Drawing.Size(150, 34);
            this.btnImportModel.TabIndex = 1;
            this.btnImportModel.Text = "Import 3D model ...";
            this.btnImportModel.UseVisualStyleBackColor = true;
            this.btnImportModel.Click += new System.EventHandler(this.btnImportModel_Click);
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
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(946, 452);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 34);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // ModelMappingDialogue
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1033, 498);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSaveMapping);
            this.Controls.Add(this.btnImportModel);
            this.Controls.Add(this.dataGridView1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(724, 251);
            this.Name = "ModelMappingDialogue";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Workpiece Manager";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Button btnImportModel;
        private System.Windows.Forms.Button btnSaveMapping;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.DataGridViewButtonColumn colBrowseModule;
        private System.Windows.Forms.DataGridViewTextBoxColumn colModule;
        private System.Windows.Forms.DataGridViewButtonColumn colBrowseModel;
        private System.Windows.Forms.DataGridViewTextBoxColumn colModel;
        private System.Windows.Forms.DataGridViewTextBoxColumn colTransXmm;
        private System.Windows.Forms.DataGridViewTextBoxColumn colTransYmm;
        private System.Windows.Forms.DataGridViewTextBoxColumn colTransZmm;
        private System.Windows.Forms.DataGridViewTextBoxColumn colRotXDegrees;
        private System.Windows.Forms.DataGridViewTextBoxColumn colRotYDegrees;
        private System.Windows.Forms.DataGridViewTextBoxColumn colRotZDegrees;
        private System.Windows.Forms.DataGridViewTextBoxColumn colScale;
        private System.Windows.Forms.DataGridViewCheckBoxColumn colCullMode;
    }
}
