using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens
{
    /// <summary>
    /// Asks for the name of a new user-screen project; the suggested name is filled in.
    /// </summary>
    public class NewProject : Form
    {
        private readonly TextBox txtProjectName = new TextBox();
        private readonly Label lblProjectName = new Label();
        private readonly Button btnOK = new Button();
        private readonly Button btnCancel = new Button();

        /// <summary>
        /// The name entered, trimmed; set when OK is pressed.
        /// </summary>
        public string m_ProjectName;

        public NewProject(string suggestedName)
        {
            Text = Translation.GetString("New project", "New project");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new System.Drawing.Size(300, 100);

            lblProjectName.Text = Translation.GetString("Project name:", "Project name:");
            lblProjectName.SetBounds(10, 12, 280, 20);
            txtProjectName.Text = suggestedName;
            txtProjectName.SetBounds(10, 35, 280, 20);
            btnOK.Text = Translation.GetString("OK", "OK");
            btnOK.DialogResult = DialogResult.OK;
            btnOK.SetBounds(130, 68, 75, 23);
            btnOK.Click += (s, e) => m_ProjectName = txtProjectName.Text.Trim();
            btnCancel.Text = Translation.GetString("Cancel", "Cancel");
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(215, 68, 75, 23);

            Controls.AddRange(new Control[] { lblProjectName, txtProjectName, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }
    }
}
