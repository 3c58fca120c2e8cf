using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CcEditor
{
    /// <summary>
    /// Base of the open and save-as dialogs: lists the colour-change modules (*.mod) in the
    /// controller's mcdata folder through the machine's replica.
    /// </summary>
    public class McDataDialog : Form
    {
        public const string McDataFolder = "mcdata";

        protected readonly ListBox lstFiles = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        protected readonly TextBox txtFileName = new TextBox { Dock = DockStyle.Bottom };
        protected readonly Button btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
        private readonly Button _btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
        protected IList<IFile> _files = new List<IFile>();

        public McDataDialog()
        {
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            buttons.Controls.Add(btnOk);
            buttons.Controls.Add(_btnCancel);
            Controls.Add(lstFiles);
            Controls.Add(txtFileName);
            Controls.Add(buttons);
            AcceptButton = btnOk;
            CancelButton = _btnCancel;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Width = 320;
            Height = 360;
            lstFiles.DisplayMember = "Name";
        }

        /// <summary>The listed modules, sorted by name; none when the machine has no controller.</summary>
        protected void LoadFiles(IMachine machine)
        {
            lstFiles.Items.Clear();
            _files = machine?.Controller?.Replica?.GetFiles(McDataFolder, "*.mod") ?? new List<IFile>();
            foreach (IFile file in _files.OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase))
            {
                lstFiles.Items.Add(file);
            }
        }

        protected IFile FindFile(string name)
        {
            return _files.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>Picks a module in the controller's mcdata folder to open.</summary>
    public class OpenMcDataDialog : McDataDialog
    {
        public OpenMcDataDialog()
        {
            Text = "Open from controller";
            txtFileName.Visible = false;
            btnOk.Enabled = false;
            lstFiles.SelectedIndexChanged += (s, e) => btnOk.Enabled = lstFiles.SelectedItem != null;
            lstFiles.DoubleClick += (s, e) => { if (SelectedFile != null) DialogResult = DialogResult.OK; };
        }

        public IFile SelectedFile => lstFiles.SelectedItem as IFile;

        public void Databind(IMachine machine)
        {
            LoadFiles(machine);
        }
    }

    /// <summary>
    /// Names the module to save in the controller's mcdata folder. File is the existing module of
    /// that name, or null for a new one, which is then created at FilenameFullPath.
    /// </summary>
    public class SaveAsToMcDataDialog : McDataDialog
    {
        public SaveAsToMcDataDialog()
        {
            Text = "Save to controller";
            lstFiles.SelectedIndexChanged += (s, e) => { if (lstFiles.SelectedItem is IFile f) txtFileName.Text = f.Name; };
            txtFileName.TextChanged += (s, e) => btnOk.Enabled = FileName.Length > 0;
        }

        public void Databind(IMachine machine, string fileName)
        {
            LoadFiles(machine);
            txtFileName.Text = fileName ?? string.Empty;
            btnOk.Enabled = FileName.Length > 0;
        }

        /// <summary>The typed name, with the .mod extension added when it has none.</summary>
        public string FileName
        {
            get
            {
                string name = txtFileName.Text.Trim();
                return name.Length == 0 || System.IO.Path.HasExtension(name) ? name : name + ".mod";
            }
        }

        public IFile File => FindFile(FileName);

        public string FilenameFullPath => McDataFolder + "/" + FileName;
    }
}
