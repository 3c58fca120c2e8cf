using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.UAS.GUI
{
	/// <summary>
	/// Adds a user (name, description, language, password typed twice) and saves the UAS
	/// configuration. Groups and access are given in the user's properties afterwards.
	/// </summary>
	public class NewUser : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.Label lblLanguage;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.Label lblConfirm;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.ComboBox cmbLanguage;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.TextBox txtConfirm;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public NewUser()
		{
			InitializeComponent();
		}

		private void OnLoad(object sender, System.EventArgs e)
		{
			cmbLanguage.Items.Clear();
			var languages = Translation.GetLanguages();
			if (languages != null) {
				foreach (ILanguage lang in languages) {
					int index = cmbLanguage.Items.Add(lang);
					if (lang.ID == Translation.CurrentLanguage)
						cmbLanguage.SelectedIndex = index;
				}
			}
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			string name = txtName.Text.Trim();
			if (name.Length == 0) {
				MessageBox.Show(Translation.GetString("Enter a user name", "Enter a user name"), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			if (UASControl.theUASBase.Users.FindUserByName(name) != null || name == UASBase.AdminUser.Name) {
				MessageBox.Show(string.Format(Translation.GetString("A user named {0} already exists", "A user named {0} already exists"), name), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			if (txtPassword.Text != txtConfirm.Text) {
				MessageBox.Show(Translation.GetString("The passwords do not match", "The passwords do not match"), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			ILanguage lang = cmbLanguage.SelectedItem as ILanguage;
			UASControl.theUASBase.AddUser(name, txtDescription.Text, lang != null ? lang.ID : Translation.CurrentLanguage, txtPassword.Text);
			UASControl.theUASBase.SaveConfig();
			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			this.lblName = new System.Windows.Forms.Label();
			this.lblDescription = new System.Windows.Forms.Label();
			this.lblLanguage = new System.Windows.Forms.Label();
			this.lblPassword = new System.Windows.Forms.Label();
			this.lblConfirm = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.cmbLanguage = new System.Windows.Forms.ComboBox();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.txtConfirm = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labels
			// 
			this.lblName.Location = new System.Drawing.Point(12, 15);
			this.lblName.Size = new System.Drawing.Size(110, 20);
			this.lblName.Text = "Name:";
			this.lblDescription.Location = new System.Drawing.Point(12, 45);
			this.lblDescription.Size = new System.Drawing.Size(110, 20);
			this.lblDescription.Text = "Description:";
			this.lblLanguage.Location = new System.Drawing.Point(12, 75);
			this.lblLanguage.Size = new System.Drawing.Size(110, 20);
			this.lblLanguage.Text = "Language:";
			this.lblPassword.Location = new System.Drawing.Point(12, 105);
			this.lblPassword.Size = new System.Drawing.Size(110, 20);
			this.lblPassword.Text = "Password:";
			this.lblConfirm.Location = new System.Drawing.Point(12, 135);
			this.lblConfirm.Size = new System.Drawing.Size(110, 20);
			this.lblConfirm.Text = "Confirm password:";
			// 
			// fields
			// 
			this.txtName.Location = new System.Drawing.Point(130, 12);
			this.txtName.Size = new System.Drawing.Size(200, 20);
			this.txtName.TabIndex = 0;
			this.txtDescription.Location = new System.Drawing.Point(130, 42);
			this.txtDescription.Size = new System.Drawing.Size(200, 20);
			this.txtDescription.TabIndex = 1;
			this.cmbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbLanguage.Location = new System.Drawing.Point(130, 72);
			this.cmbLanguage.Size = new System.Drawing.Size(200, 21);
			this.cmbLanguage.TabIndex = 2;
			this.txtPassword.Location = new System.Drawing.Point(130, 102);
			this.txtPassword.Size = new System.Drawing.Size(200, 20);
			this.txtPassword.TabIndex = 3;
			this.txtPassword.UseSystemPasswordChar = true;
			this.txtConfirm.Location = new System.Drawing.Point(130, 132);
			this.txtConfirm.Size = new System.Drawing.Size(200, 20);
			this.txtConfirm.TabIndex = 4;
			this.txtConfirm.UseSystemPasswordChar = true;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(174, 168);
			this.btnOK.Size = new System.Drawing.Size(75, 24);
			this.btnOK.TabIndex = 5;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(255, 168);
			this.btnCancel.Size = new System.Drawing.Size(75, 24);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "Cancel";
			// 
			// NewUser
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(344, 204);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.lblName, this.lblDescription, this.lblLanguage, this.lblPassword, this.lblConfirm,
				this.txtName, this.txtDescription, this.cmbLanguage, this.txtPassword, this.txtConfirm,
				this.btnOK, this.btnCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NewUser";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "New User";
			this.Load += new System.EventHandler(this.OnLoad);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
