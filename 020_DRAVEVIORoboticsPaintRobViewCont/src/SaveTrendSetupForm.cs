using System;
using System.IO;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls
{
    /// <summary>
    /// Asks for a name and saves a device's trend setup as "device.name.xml" in the trend setup
    /// folder (the setting TrendSetupFolderPath below the control's folder).
    /// </summary>
    public class SaveTrendSetupForm : Form
    {
        private readonly TextBox txtName = new TextBox();
        private readonly Button btnOk = new Button();
        private readonly Button btnCancel = new Button();
        private string m_controlPath;
        private DeviceTrendSetup m_setup;
        private string m_deviceName;

        public SaveTrendSetupForm()
        {
            Text = Translation.GetString("Save trend setup");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new System.Drawing.Size(260, 70);
            txtName.SetBounds(10, 10, 240, 20);
            btnOk.SetBounds(94, 40, 75, 23);
            btnOk.Text = Translation.GetString("OK");
            btnOk.Click += btnOk_Click;
            btnCancel.SetBounds(175, 40, 75, 23);
            btnCancel.Text = Translation.GetString("Cancel");
            btnCancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { txtName, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        public void DataBind(string controlPath, DeviceTrendSetup setup, string deviceName)
        {
            m_controlPath = controlPath;
            m_setup = setup;
            m_deviceName = deviceName;
        }

        /// <summary>The name typed for the setup.</summary>
        public string SetupName
        {
            get { return txtName.Text.Trim(); }
            set { txtName.Text = value; }
        }

        /// <summary>The file the setup is saved in: device.name.xml.</summary>
        public string FileName
        {
            get { return m_deviceName + "." + SetupName + ".xml"; }
        }

        /// <summary>Saves the setup under the typed name; false (nothing saved) for an empty or invalid name.</summary>
        public bool Save()
        {
            if (SetupName.Length == 0 || SetupName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return false;
            }
            Directory.CreateDirectory(DeviceTrendSetup.GetSettingsPath(m_controlPath));
            DeviceTrendSetup.Save(m_controlPath, FileName, m_setup);
            return true;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            if (Save())
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                MessageBox.Show(this, Translation.GetString("Enter a valid name for the setup."), Text);
            }
        }
    }
}
