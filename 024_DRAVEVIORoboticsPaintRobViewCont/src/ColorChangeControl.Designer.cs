namespace DRAVEVIO.Robotics.Paint.RobView.Controls
{
    using System.ComponentModel;
    using System.Windows.Forms;
    using DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessStatus;
    using DRAVEVIO.Robotics.Paint.RobView.GUILibrary;

    partial class ColorChangeControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        private System.Windows.Forms.DataGridView grvCavities;
        private BindingSource iCavityBindingSource;
        private Panel panel1;
        private Button btnClean;
        private Button btnCancle;
        private ToolTip toolTip;
        private DataGridViewTextBoxColumn nameDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn sequenceDataGridViewTextBoxColumn;
        private ProcessStatus.ColorChangeStateColumn stateDataGridViewTextBoxColumn;
        private SendingCommandControl sendingCommandControl;
        private Button btnResume;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.grvCavities = new System.Windows.Forms.DataGridView();
            this.nameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sequenceDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.stateDataGridViewTextBoxColumn = new DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessStatus.ColorChangeStateColumn();
            this.iCavityBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnCancle = new System.Windows.Forms.Button();
            this.btnClean = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.sendingCommandControl = new DRAVEVIO.Robotics.Paint.RobView.GUILibrary.SendingCommandControl();
            this.btnResume = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.grvCavities)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.iCavityBindingSource)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // grvCavities
            // 
            this.grvCavities.AllowUserToAddRows = false;
            this.grvCavities.AllowUserToDeleteRows = false;
            this.grvCavities.AutoGenerateColumns = false;
            this.grvCavities.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.grvCavities.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grvCavities.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.nameDataGridViewTextBoxColumn,
            this.sequenceDataGridViewTextBoxColumn,
            this.stateDataGridViewTextBoxColumn});
            this.grvCavities.DataSource = this.iCavityBindingSource;
            this.grvCavities.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grvCavities.Location = new System.Drawing.Point(0, 0);
            this.grvCavities.MultiSelect = false;
            this.grvCavities.Name = "grvCavities";
            this.grvCavities.ReadOnly = true;
            this.grvCavities.RowHeadersVisible = false;
            this.grvCavities.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.grvCavities.Size = new System.Drawing.Size(341, 151);
            this.grvCavities.TabIndex = 0;
            this.grvCavities.SelectionChanged += new System.EventHandler(this.grvCavities_SelectionChanged);
            // 
            // nameDataGridViewTextBoxColumn
            // 
            this.nameDataGridViewTextBoxColumn.DataPropertyName = "Name";
            this.nameDataGridViewTextBoxColumn.HeaderText = "Name";
            this.nameDataGridViewTextBoxColumn.Name = "nameDataGridViewTextBoxColumn";
            this.nameDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // sequenceDataGridViewTextBoxColumn
            // 
            this.sequenceDataGridViewTextBoxColumn.DataPropertyName = "Sequence";
            this.sequenceDataGridViewTextBoxColumn.HeaderText = "Sequence";
            this.sequenceDataGridViewTextBoxColumn.Name = "sequenceDataGridViewTextBoxColumn";
            this.sequenceDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // stateDataGridViewTextBoxColumn
            // 
            this.stateDataGridViewTextBoxColumn.DataPropertyName = "MtrlIndex";
            this.stateDataGridViewTextBoxColumn.HeaderText = "State";
            this.stateDataGridViewTextBoxColumn.Materials = null;
            this.stateDataGridViewTextBoxColumn.Name = "stateDataGridViewTextBoxColumn";
            this.stateDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // iCavityBindingSource
            // 
            this.iCavityBindingSource.DataSource = typeof(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.ICavity);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnResume);
            this.panel1.Controls.Add(this.btnCancle);
            this.panel1.Controls.Add(this.btnClean);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 151);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(341, 29);
            this.panel1.TabIndex = 1;
            // 
            // btnCancle
            // 
            this.btnCancle.Location = new System.Drawing.Point(84, 3);
            this.btnCancle.Name = "btnCancle";
            this.btnCancle.Size = new System.Drawing.Size(133, 23);
            this.btnCancle.TabIndex = 1;
            this.btnCancle.Text = "Cancel";
            this.toolTip.SetToolTip(this.btnCancle, "Cancel Material Change on all cavities");
            this.btnCancle.UseVisualStyleBackColor = true;
            this.btnCancle.Click += new System.EventHandler(this.btnCancle_Click);
            // 
            // btnClean
            // 
            this.btnClean.Enabled = false;
            this.btnClean.Location = new System.Drawing.Point(3, 3);
            this.btnClean.Name = "btnClean";
            this.btnClean.Size = new System.Drawing.Size(75, 23);
            this.btnClean.TabIndex = 0;
            this.btnClean.Text = "Clean";
            this.toolTip.SetToolTip(this.btnClean, "Force a clean on selected cavity");
            this.btnClean.UseVisualStyleBackColor = true;
            this.btnClean.Click += new System.EventHandler(this.btnClean_Click);
            // 
            // sendingCommandControl
            // 
            this.sendingCommandControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sendingCommandControl.Location = new System.Drawing.Point(0, 0);
            this.sendingCommandControl.Name = "sendingCommandControl";
            this.sendingCommandControl.Size = new System.Drawing.Size(341, 151);
            this.sendingCommandControl.TabIndex = 2;
            this.sendingCommandControl.Text = "Sending....";
            this.sendingCommandControl.Visible = false;
            // 
            // btnResume
            // 
            this.btnResume.Enabled = false;
            this.btnResume.Location = new System.Drawing.Point(223, 3);
            this.btnResume.Name = "btnResume";
            this.btnResume.Size = new System.Drawing.Size(75, 23);
            this.btnResume.TabIndex = 2;
            this.btnResume.Text = "Resume";
			this.btnResume.UseVisualStyleBackColor = true;
            this.toolTip.SetToolTip(this.btnResume, "Resume color change");
            this.btnResume.Click += new System.EventHandler(this.btnResume_Click);
            // 
            // ColorChangeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.sendingCommandControl);
            this.Controls.Add(this.grvCavities);
            this.Controls.Add(this.panel1);
            this.Name = "ColorChangeControl";
            this.Size = new System.Drawing.Size(341, 180);
            ((System.ComponentModel.ISupportInitialize)(this.grvCavities)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.iCavityBindingSource)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
