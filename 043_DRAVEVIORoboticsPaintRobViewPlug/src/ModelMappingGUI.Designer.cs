namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProgramVisualizer {
    partial class ModelMappingGUI {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {

            if (disposing && (components != null)) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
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
            this.btnImportModel = new System.Windows.Forms.Button();
            this.btnSaveMapping = new System.Windows.Forms.Button();
            this.cbToolType = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cbRobotType = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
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
            this.colScale});
            // Set once the columns are in: Mono sizes each added column against the new-row's cells, which are not there yet.
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dataGridView1.Location = new System.Drawing.Point(0, 0);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new System.Drawing.Size(1032, 430);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellClick);
            this.dataGridView1.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView1_DataError);
            // 
            // colBrowseModule
            // 
            this.colBrowseModule.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.NullValue = "...";
            this.colBrowseModule.DefaultCellStyle = dataGridViewCellStyle1;
            this.colBrowseModule.HeaderText = "Browse Module";
            this.colBrowseModule.MinimumWidth = 50;
            this.colBrowseModule.Name = "colBrowseModule";
            this.colBrowseModule.Text = "...";
            this.colBrowseModule.UseColumnTextForButtonValue = true;
            this.colBrowseModule.Width = 50;
            // 
            // colModule
            // 
            this.colModule.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.colModule.HeaderText = "ModuleName";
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
            this.colBrowseModel.MinimumWidth = 50;
            this.colBrowseModel.Name = "colBrowseModel";
            this.colBrowseModel.Text = "...";
            this.colBrowseModel.UseColumnTextForButtonValue = true;
            this.colBrowseModel.Width = 50;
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
            this.colTransXmm.MinimumWidth = 70;
            this.colTransXmm.Name = "colTransXmm";
            this.colTransXmm.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colTransXmm.Width = 70;
            // 
            // colTransYmm
            // 
            this.colTransYmm.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCellsExceptHeader;
            this.colTransYmm.HeaderText = "TranxY (mm)";
            this.colTransYmm.MinimumWidth = 70;
            this.colTransYmm.Name = "colTransYmm";
            this.colTransYmm.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colTransYmm.Width = 70;
            // 
            // colTransZmm
            // 
            this.colTransZmm.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCellsExceptHeader;
            this.colTransZmm.HeaderText = "TransZ (mm)";
            this.colTransZmm.MinimumWidth = 70;
            this.colTransZmm.Name = "colTransZmm";
            this.colTransZmm.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colTransZmm.Width = 70;
            // 
            // colRotXDegrees
            // 
            this.colRotXDegrees.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCellsExceptHeader;
            this.colRotXDegrees.HeaderText = "RotX (Degrees)";
            this.colRotXDegrees.MinimumWidth = 70;
            this.colRotXDegrees.Name = "colRotXDegrees";
            this.colRotXDegrees.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colRotXDegrees.Width = 70;
            // 
            // colRotYDegrees
            // 
            this.colRotYDegrees.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCellsExceptHeader;
            this.colRotYDegrees.HeaderText = "RotY (Degrees)";
            this.colRotYDegrees.MinimumWidth = 70;
            this.colRotYDegrees.Name = "colRotYDegrees";
            this.colRotYDegrees.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colRotYDegrees.Width = 70;
            // 
            // colRotZDegrees
            // 
            this.colRotZDegrees.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCellsExceptHeader;
            this.colRotZDegrees.HeaderText = "RotZ (Degrees)";
            this.colRotZDegrees.MinimumWidth = 70;
            this.colRotZDegrees.Name = "colRotZDegrees";
            this.colRotZDegrees.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colRotZDegrees.Width = 70;
            // 
            // colScale
            // 
            this.colScale.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
            this.colScale.HeaderText = "Scale";
            this.colScale.MinimumWidth = 50;
            this.colScale.Name = "colScale";
            this.colScale.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.colScale.Width = 50;
            // 
            // btnImportModel
            // 
            this.btnImportModel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnImportModel.Location = new System.Drawing.Point(669, 452);
            this.btnImportModel.Name = "btnImportModel";
            this.btnImportModel.Size = new System.Drawing.Size(200, 34);
            this.btnImportModel.TabIndex = 1;
            this.btnImportModel.Text = "Import Workpiece model (.fbx or .x)...";
            this.btnImportModel.UseVisualStyleBackColor = true;
            this.btnImportModel.Click += new System.EventHandler(this.btnImportModel_Click);
            // 
            // btnSaveMapping
            // 
            this.btnSaveMapping.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSaveMapping.Location = new System.Drawing.Point(896, 452);
            this.btnSaveMapping.Name = "btnSaveMapping";
            this.btnSaveMapping.Size = new System.Drawing.Size(125, 34);
            this.btnSaveMapping.TabIndex = 2;
            this.btnSaveMapping.Text = "Save And Close";
            this.btnSaveMapping.UseVisualStyleBackColor = true;
            this.btnSaveMapping.Click += new System.EventHandler(this.btnSaveMapping_Click);
            // 
            // cbToolType
            // 
            this.cbToolType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.cbToolType.FormattingEnabled = true;
            this.cbToolType.ItemHeight = 13;
            this.cbToolType.Location = new System.Drawing.Point(74, 465);
            this.cbToolType.Name = "cbToolType";
            this.cbToolType.Size = new System.Drawing.Size(251, 21);
            this.cbToolType.TabIndex = 3;
            this.cbToolType.SelectedIndexChanged += new System.EventHandler(this.cbToolType_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.label1.Location = new System.Drawing.Point(4, 468);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(55, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "ToolType:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.label2.Location = new System.Drawing.Point(4, 441);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "RobotType:";
            // 
            // cbRobotType
            // 
            this.cbRobotType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.cbRobotType.FormattingEnabled = true;
            this.cbRobotType.ItemHeight = 13;
            this.cbRobotType.Location = new System.Drawing.Point(74, 438);
            this.cbRobotType.Name = "cbRobotType";
            this.cbRobotType.Size = new System.Drawing.Size(251, 21);
            this.cbRobotType.TabIndex = 5;
            this.cbRobotType.SelectedIndexChanged += new System.EventHandler(this.cbRobotType_SelectedIndexChanged);
            // 
            // ModelMappingGUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1033, 498);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cbRobotType);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbToolType);
            this.Controls.Add(this.btnSaveMapping);
            this.Controls.Add(this.btnImportModel);
            this.Controls.Add(this.dataGridView1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ModelMappingGUI";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Use this form to setup mapping between program and 3D model (workpiece)";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Button btnImportModel;
        private System.Windows.Forms.Button btnSaveMapping;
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
        private System.Windows.Forms.ComboBox cbToolType;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cbRobotType;
    }
}
