namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.GUI
{
    partial class TriggerConfigForm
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
            this.components = new System.ComponentModel.Container();
            this.errorProviderName = new System.Windows.Forms.ErrorProvider(this.components);
            this.errorProviderValue = new System.Windows.Forms.ErrorProvider(this.components);
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.textBoxTriggerName = new System.Windows.Forms.TextBox();
            this.textBoxTriggerValue = new System.Windows.Forms.TextBox();
            this.comboBoxAvailableSignals = new System.Windows.Forms.ComboBox();
            this.comboBoxConditions = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderValue)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProviderName
            // 
            this.errorProviderName.ContainerControl = this;
            // 
            // errorProviderValue
            // 
            this.errorProviderValue.ContainerControl = this;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(234, 133);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(141, 133);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // textBoxTriggerName
            // 
            this.textBoxTriggerName.Location = new System.Drawing.Point(21, 31);
            this.textBoxTriggerName.Name = "textBoxTriggerName";
            this.textBoxTriggerName.Size = new System.Drawing.Size(297, 20);
            this.textBoxTriggerName.TabIndex = 2;
            this.textBoxTriggerName.Text = "Test Trigger Name";
            this.textBoxTriggerName.TextChanged += new System.EventHandler(this.textBoxTriggerName_TextChanged);
            // 
            // textBoxTriggerValue
            // 
            this.textBoxTriggerValue.Location = new System.Drawing.Point(187, 84);
            this.textBoxTriggerValue.Name = "textBoxTriggerValue";
            this.textBoxTriggerValue.Size = new System.Drawing.Size(131, 20);
            this.textBoxTriggerValue.TabIndex = 3;
            this.textBoxTriggerValue.Text = "0";
            this.textBoxTriggerValue.TextChanged += new System.EventHandler(this.textBoxTriggerValue_TextChanged);
            // 
            // comboBoxAvailableSignals
            // 
            this.comboBoxAvailableSignals.FormattingEnabled = true;
            this.comboBoxAvailableSignals.Location = new System.Drawing.Point(21, 57);
            this.comboBoxAvailableSignals.Name = "comboBoxAvailableSignals";
            this.comboBoxAvailableSignals.Size = new System.Drawing.Size(297, 21);
            this.comboBoxAvailableSignals.TabIndex = 7;
            this.comboBoxAvailableSignals.Text = "<Signal>";
            this.comboBoxAvailableSignals.SelectedIndexChanged += new System.EventHandler(this.comboBoxAvailableSignals_SelectedIndexChanged);
            // 
            // comboBoxConditions
            // 
            this.comboBoxConditions.FormattingEnabled = true;
            this.comboBoxConditions.Location = new System.Drawing.Point(21, 84);
            this.comboBoxConditions.Name = "comboBoxConditions";
            this.comboBoxConditions.Size = new System.Drawing.Size(160, 21);
            this.comboBoxConditions.TabIndex = 8;
            this.comboBoxConditions.Text = "<Condition>";
            this.comboBoxConditions.SelectedIndexChanged += new System.EventHandler(this.comboBoxConditions_SelectedIndexChanged);
            // 
            // TriggerConfigForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(348, 168);
            this.Controls.Add(this.comboBoxConditions);
            this.Controls.Add(this.comboBoxAvailableSignals);
            this.Controls.Add(this.textBoxTriggerValue);
            this.Controls.Add(this.textBoxTriggerName);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TriggerConfigForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "TriggerConfigForm";
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderValue)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ErrorProvider errorProviderName;
        private System.Windows.Forms.ErrorProvider errorProviderValue;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ComboBox comboBoxConditions;
        private System.Windows.Forms.ComboBox comboBoxAvailableSignals;
        private System.Windows.Forms.TextBox textBoxTriggerValue;
        private System.Windows.Forms.TextBox textBoxTriggerName;
    }
}
