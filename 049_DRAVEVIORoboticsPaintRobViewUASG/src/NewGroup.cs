using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.UAS.GUI
{
	/// <summary>
	/// Adds a group with a name and a description and saves the UAS configuration.
	/// </summary>
	public class NewGroup : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public NewGroup()
		{
			InitializeComponent();
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			string name = txtName.Text.Trim();
			if (name.Length == 0) {
				MessageBox.Show(Translation.GetString("Enter a group name", "Enter a group name"), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			if (UASControl.theUASBase.Groups.FindGroupByName(name) != null) {
				MessageBox.Show(string.Format(Translation.GetString("A group named {0} already exists", "A group named {0} already exists"), name), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			UASControl.theUASBase.AddGroup(name, txtDescription.Text);
			UASControl.theUASBase.SaveConfig();
			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			this.lblName = new System.Windows.Forms.Label();
			this.lblDescription = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(12, 15);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(80, 20);
			this.lblName.Text = "Name:";
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new System.Drawing.Point(12, 45);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(80, 20);
			this.lblDescription.Text = "Description:";
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(100, 12);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(220, 20);
			this.txtName.TabIndex = 0;
			// 
			// txtDescription
			// 
			this.txtDescription.Location = new System.Drawing.Point(100, 42);
			this.txtDescription.Name = "txtDescription";
			this.txtDescription.Size = new System.Drawing.Size(220, 20);
			this.txtDescription.TabIndex = 1;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(164, 78);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 24);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(245, 78);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 24);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			// 
			// NewGroup
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(334, 114);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.txtDescription);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NewGroup";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "New Group";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
