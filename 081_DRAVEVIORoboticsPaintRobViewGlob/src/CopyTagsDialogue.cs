using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

namespace DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup
{
    /// <summary>
    /// Asks which server the selected mapping tags are copied to; the choices are the allowed
    /// server ids handed in.
    /// </summary>
    public class CopyTagsDialogue : Form
    {
        private readonly ComboBox cbServerIds = new ComboBox();
        private readonly Label lblServerId = new Label();
        private readonly Button btnOK = new Button();
        private readonly Button btnCancel = new Button();

        public CopyTagsDialogue(List<string> allowedServerIds)
        {
            Text = "Copy tags";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new System.Drawing.Size(300, 100);

            lblServerId.Name = "lblServerId";
            lblServerId.Text = "Copy to server:";
            lblServerId.SetBounds(10, 12, 280, 20);
            cbServerIds.Name = "cbServerIds";
            cbServerIds.DropDownStyle = ComboBoxStyle.DropDownList;
            cbServerIds.SetBounds(10, 35, 280, 21);
            foreach (string id in allowedServerIds)
                cbServerIds.Items.Add(id);
            if (cbServerIds.Items.Count > 0)
                cbServerIds.SelectedIndex = 0;

            btnOK.Name = "btnOK";
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Enabled = cbServerIds.Items.Count > 0;
            btnOK.SetBounds(130, 68, 75, 23);
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(215, 68, 75, 23);

            Controls.AddRange(new Control[] { lblServerId, cbServerIds, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        /// <summary>
        /// The server id chosen, or null when there was none to choose.
        /// </summary>
        public string SelectedServerId
        {
            get { return cbServerIds.SelectedItem as string; }
        }

        /// <summary>
        /// Translates the texts with the given assembly's translations.
        /// </summary>
        public void Translate(Assembly ownerAssembly)
        {
            Translation.TranslateGUI(ownerAssembly, this, null);
        }
    }
}
