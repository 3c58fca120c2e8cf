using System;
using System.IO;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls
{
    /// <summary>
    /// Lists the trend setups saved for a device (SaveTrendSetupForm) and gives the chosen one's
    /// file name.
    /// </summary>
    public class LoadTrendSetupForm : Form
    {
        private readonly ListBox lstSetups = new ListBox();
        private readonly Button btnOk = new Button();
        private readonly Button btnCancel = new Button();
        private string m_deviceName;

        public LoadTrendSetupForm()
        {
            Text = Translation.GetString("Load trend setup");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new System.Drawing.Size(260, 200);
            lstSetups.SetBounds(10, 10, 240, 150);
            lstSetups.DoubleClick += (sender, e) => Accept();
            btnOk.SetBounds(94, 170, 75, 23);
            btnOk.Text = Translation.GetString("OK");
            btnOk.Click += (sender, e) => Accept();
            btnCancel.SetBounds(175, 170, 75, 23);
            btnCancel.Text = Translation.GetString("Cancel");
            btnCancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { lstSetups, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        /// <summary>Lists the setups of the device found in the trend setup folder of this library.</summary>
        public void DataBind(string deviceName)
        {
            m_deviceName = deviceName;
            lstSetups.Items.Clear();
            string folder = DeviceTrendSetup.GetSettingsPath(Path.GetDirectoryName(typeof(LoadTrendSetupForm).Assembly.Location));
            if (!Directory.Exists(folder))
            {
                return;
            }
            string prefix = deviceName + ".";
            foreach (string file in Directory.GetFiles(folder, prefix + "*.xml"))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                lstSetups.Items.Add(name.Substring(prefix.Length));
            }
        }

        /// <summary>The names of the listed setups.</summary>
        public ListBox.ObjectCollection SetupNames
        {
            get { return lstSetups.Items; }
        }

        public string SelectedSetupName
        {
            get { return lstSetups.SelectedItem as string; }
            set { lstSetups.SelectedItem = value; }
        }

        /// <summary>The chosen setup's file (device.name.xml); null when none is chosen.</summary>
        public string SelectedFileName
        {
            get { return SelectedSetupName == null ? null : m_deviceName + "." + SelectedSetupName + ".xml"; }
        }

        private void Accept()
        {
            if (SelectedSetupName != null)
            {
                DialogResult = DialogResult.OK;
            }
        }
    }
}
