using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.UAS.GUI
{
	/// <summary>
	/// Properties of the built-in Administrator: description, language and password (typed
	/// twice; left empty, the password stays). OK saves the UAS configuration.
	/// </summary>
	public class AdminProperties : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.Label lblLanguage;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.Label lblConfirm;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.ComboBox cmbLanguage;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.TextBox txtConfirm;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public AdminProperties()
		{
			InitializeComponent();
		}

		private void OnLoad(object sender, System.EventArgs e)
		{
			User admin = UASBase.AdminUser;
			txtDescription.Text = admin.Description;
			cmbLanguage.Items.Clear();
			var languages = Translation.GetLanguages();
			if (languages != null) {
				foreach (ILanguage lang in languages) {
					int index = cmbLanguage.Items.Add(lang);
					if (lang.ID == admin.Language)
						cmbLanguage.SelectedIndex = index;
				}
			}
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if (txtPassword.Text != txtConfirm.Text) {
				MessageBox.Show(Translation.GetString("The passwords do not match", "The passwords do not match"), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			User admin = UASBase.AdminUser;
			admin.Description = txtDescription.Text;
			ILanguage lang = cmbLanguage.SelectedItem as ILanguage;
			if (lang != null)
				admin.Language = lang.ID;
			if (txtPassword.Text.Length > 0)
				admin.Password = txtPassword.Text;
			UASControl.theUASBase.SaveConfig();
			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			this.lblDescription = new System.Windows.Forms.Label();
			this.lblLanguage = new System.Windows.Forms.Label();
			this.lblPassword = new System.Windows.Forms.Label();
			this.lblConfirm = new System.Windows.Forms.Label();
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
			this.lblDescription.Location = new System.Drawing.Point(12, 15);
			this.lblDescription.Size = new System.Drawing.Size(110, 20);
			this.lblDescription.Text = "Description:";
			this.lblLanguage.Location = new System.Drawing.Point(12, 45);
			this.lblLanguage.Size = new System.Drawing.Size(110, 20);
			this.lblLanguage.Text = "Language:";
			this.lblPassword.Location = new System.Drawing.Point(12, 75);
			this.lblPassword.Size = new System.Drawing.Size(110, 20);
			this.lblPassword.Text = "New password:";
			this.lblConfirm.Location = new System.Drawing.Point(12, 105);
			this.lblConfirm.Size = new System.Drawing.Size(110, 20);
			this.lblConfirm.Text = "Confirm password:";
			// 
			// fields
			// 
			this.txtDescription.Location = new System.Drawing.Point(130, 12);
			this.txtDescription.Size = new System.Drawing.Size(200, 20);
			this.txtDescription.TabIndex = 0;
			this.cmbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbLanguage.Location = new System.Drawing.Point(130, 42);
			this.cmbLanguage.Size = new System.Drawing.Size(200, 21);
			this.cmbLanguage.TabIndex = 1;
			this.txtPassword.Location = new System.Drawing.Point(130, 72);
			this.txtPassword.Size = new System.Drawing.Size(200, 20);
			this.txtPassword.TabIndex = 2;
			this.txtPassword.UseSystemPasswordChar = true;
			this.txtConfirm.Location = new System.Drawing.Point(130, 102);
			this.txtConfirm.Size = new System.Drawing.Size(200, 20);
			this.txtConfirm.TabIndex = 3;
			this.txtConfirm.UseSystemPasswordChar = true;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(174, 138);
			this.btnOK.Size = new System.Drawing.Size(75, 24);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(255, 138);
			this.btnCancel.Size = new System.Drawing.Size(75, 24);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			// 
			// AdminProperties
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(344, 174);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.lblDescription, this.lblLanguage, this.lblPassword, this.lblConfirm,
				this.txtDescription, this.cmbLanguage, this.txtPassword, this.txtConfirm,
				this.btnOK, this.btnCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AdminProperties";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Administrator Properties";
			this.Load += new System.EventHandler(this.OnLoad);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
