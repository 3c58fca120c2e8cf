using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor
{
    /// <summary>Shared layout of the brush editor's small dialogs: content above OK/Cancel.</summary>
    public class BrushDialog : Form
    {
        protected readonly Button btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
        private readonly Button _btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
        protected readonly TableLayoutPanel content = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };

        public BrushDialog()
        {
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            buttons.Controls.Add(btnOk);
            buttons.Controls.Add(_btnCancel);
            Controls.Add(content);
            Controls.Add(buttons);
            AcceptButton = btnOk;
            CancelButton = _btnCancel;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Width = 320;
            Height = 160;
        }

        protected void AddRow(string label, Control control)
        {
            content.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            control.Dock = DockStyle.Fill;
            content.Controls.Add(control);
        }
    }

    /// <summary>
    /// Offset for the selected cells: a value added to each (IsOffset) or a percentage of each.
    /// </summary>
    public class DlgOffsetSelection : BrushDialog
    {
        private readonly TextBox _value = new TextBox { Text = "0" };
        private readonly RadioButton _offset = new RadioButton { Text = "Offset", Checked = true, AutoSize = true };
        private readonly RadioButton _percent = new RadioButton { Text = "Percent", AutoSize = true };

        public DlgOffsetSelection()
        {
            Text = "Offset";
            AddRow("Value", _value);
            var mode = new FlowLayoutPanel { AutoSize = true };
            mode.Controls.Add(_offset);
            mode.Controls.Add(_percent);
            AddRow("Mode", mode);
            _value.TextChanged += (s, e) => btnOk.Enabled = TryValue(out _);
        }

        public double Value => TryValue(out double value) ? value : 0;

        public bool IsOffset => _offset.Checked;

        private bool TryValue(out double value)
        {
            return double.TryParse(_value.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value)
                || double.TryParse(_value.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }

    /// <summary>
    /// Number and size of a new brush table on a brush device, suggesting a free table number.
    /// </summary>
    public class DlgNewBrushTable : BrushDialog
    {
        private readonly NumericUpDown _tableNo = new NumericUpDown { Minimum = 1, Maximum = 9999 };
        private readonly NumericUpDown _brushes = new NumericUpDown { Minimum = 1, Maximum = 999, Value = 10 };

        public class Result
        {
            public int TableNo { get; set; }
            public int Brushes { get; set; }
        }

        public DlgNewBrushTable(IBrushDevice device, int suggestedTableNo)
        {
            Text = "New brush table" + (device != null ? " - " + device.Name : string.Empty);
            AddRow("Table number", _tableNo);
            AddRow("Brushes", _brushes);
            if (suggestedTableNo > 0)
            {
                _tableNo.Value = Math.Min(suggestedTableNo, (int)_tableNo.Maximum);
            }
            else if (device != null && device.BrushTables != null && device.BrushTables.Count > 0)
            {
                _tableNo.Value = Math.Min(device.BrushTables.Max(t => t.Number) + 1, (int)_tableNo.Maximum);
            }
        }

        public Result InputResult => new Result { TableNo = (int)_tableNo.Value, Brushes = (int)_brushes.Value };
    }

    /// <summary>
    /// Lists the brush table files (*.bt) of the machine's brush devices in its IPS replica.
    /// </summary>
    public class RobotBrushFileDialog : BrushDialog
    {
        protected readonly ComboBox cbDevice = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        protected readonly ListBox lstFiles = new ListBox { Height = 160, DisplayMember = "Name" };
        protected IReplica replica;

        public RobotBrushFileDialog()
        {
            Height = 320;
            AddRow("Brush device", cbDevice);
            AddRow("Files", lstFiles);
            cbDevice.SelectedIndexChanged += (s, e) => LoadFiles();
        }

        /// <summary>The device folder in the replica: the device's name, e.g. "A1Brush".</summary>
        protected string Folder => cbDevice.SelectedItem as string ?? string.Empty;

        public void Databind(IMachine machine)
        {
            replica = machine?.IPS?.Replica;
            cbDevice.Items.Clear();
            foreach (IBrushDevice device in machine?.IPS?.BrushDevices ?? new List<IBrushDevice>())
            {
                cbDevice.Items.Add(device.Name);
            }
            if (cbDevice.Items.Count > 0)
            {
                cbDevice.SelectedIndex = 0;
            }
        }

        private void LoadFiles()
        {
            lstFiles.Items.Clear();
            IList<IFile> files = replica?.GetFiles(Folder, "*.bt");
            foreach (IFile file in (files ?? new List<IFile>()).OrderBy(f => f.Name, StringComparer.OrdinalIgnoreCase))
            {
                lstFiles.Items.Add(file);
            }
        }
    }

    /// <summary>Picks a brush table file on the robot to open.</summary>
    public class OpenFromRobotDialog : RobotBrushFileDialog
    {
        public OpenFromRobotDialog()
        {
            Text = "Open from robot";
            btnOk.Enabled = false;
            lstFiles.SelectedIndexChanged += (s, e) => btnOk.Enabled = SelectedFile != null;
        }

        public IFile SelectedFile => lstFiles.SelectedItem as IFile;
    }

    /// <summary>Names the brush table file to write into a brush device folder on the robot.</summary>
    public class SaveAsToRobotDialog : RobotBrushFileDialog
    {
        private readonly TextBox _fileName = new TextBox();

        public SaveAsToRobotDialog()
        {
            Text = "Save to robot";
            AddRow("File name", _fileName);
            lstFiles.SelectedIndexChanged += (s, e) => { if (lstFiles.SelectedItem is IFile f) _fileName.Text = f.Name; };
            _fileName.TextChanged += (s, e) => btnOk.Enabled = FileName.Length > 0;
        }

        public void Databind(IMachine machine, string fileName)
        {
            Databind(machine);
            _fileName.Text = fileName ?? string.Empty;
        }

        /// <summary>The typed name, with the .bt extension added when it has none.</summary>
        public string FileName
        {
            get
            {
                string name = _fileName.Text.Trim();
                return name.Length == 0 || Path.HasExtension(name) ? name : name + ".bt";
            }
        }

        public string FilenameFullPath => Folder.Length == 0 ? FileName : Folder + "/" + FileName;
    }
}
