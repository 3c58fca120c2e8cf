using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CcControl.ViewModel;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CcEditor
{
    /// <summary>Asks for one RAPID identifier; OK is enabled only for a valid, accepted name.</summary>
    public class NameDialog : Form
    {
        private static readonly Regex RapidIdentifier = new Regex("^[A-Za-z][A-Za-z0-9_]{0,31}$");
        protected readonly TextBox txtName = new TextBox { Dock = DockStyle.Top };
        private readonly Button _btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
        private readonly Button _btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };

        public NameDialog()
        {
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
            buttons.Controls.Add(_btnOk);
            buttons.Controls.Add(_btnCancel);
            Controls.Add(buttons);
            Controls.Add(txtName);
            AcceptButton = _btnOk;
            CancelButton = _btnCancel;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Width = 300;
            Height = 90;
            txtName.TextChanged += (s, e) => _btnOk.Enabled = IsValid(txtName.Text.Trim());
        }

        protected virtual bool IsValid(string name)
        {
            return RapidIdentifier.IsMatch(name);
        }

        protected void SetName(string name)
        {
            txtName.Text = name ?? string.Empty;
            _btnOk.Enabled = IsValid(txtName.Text.Trim());
        }
    }

    /// <summary>The module name to save the module under, when it differs from the file name.</summary>
    public class ModuleNameDialog : NameDialog
    {
        public ModuleNameDialog()
        {
            Text = "Module name";
        }

        public void Databind(string moduleName)
        {
            SetName(moduleName);
        }

        public string ModuleName => txtName.Text.Trim();
    }

    /// <summary>The name of a new routine; it must not repeat one of the module's routines.</summary>
    public class RoutineNameDialog : NameDialog
    {
        private List<string> _existing = new List<string>();

        public RoutineNameDialog()
        {
            Text = "New routine";
        }

        public void Databind(IEnumerable<CcRoutineVM> routines)
        {
            _existing = routines.Select(r => r.Name).ToList();
            SetName(string.Empty);
        }

        public string RoutineName => txtName.Text.Trim();

        protected override bool IsValid(string name)
        {
            return base.IsValid(name) && !_existing.Any(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
