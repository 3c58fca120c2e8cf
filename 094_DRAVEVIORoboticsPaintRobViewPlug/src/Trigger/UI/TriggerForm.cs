using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.Action;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger.UI
{
    /// <summary>
    /// The trigger editor: one row per trigger (signal, operator, value, action), the data
    /// source to take the signals from, and the editor of the selected row's action.
    /// </summary>
    internal class TriggerForm : Form
    {
        private readonly ComboBox _cmbDataSource = new ComboBox();
        private readonly DataGridView _grid = new DataGridView();
        private readonly Panel _actionPanel = new Panel();
        private readonly DataGridViewComboBoxColumn _colSignal = new DataGridViewComboBoxColumn();
        private readonly DataGridViewComboBoxColumn _colOperation = new DataGridViewComboBoxColumn();
        private readonly DataGridViewTextBoxColumn _colValue = new DataGridViewTextBoxColumn();
        private readonly DataGridViewComboBoxColumn _colAction = new DataGridViewComboBoxColumn();
        private readonly DataGridViewTextBoxColumn _colTag = new DataGridViewTextBoxColumn();
        private TriggerFormController _controller;
        private bool _binding;

        public TriggerForm()
        {
            Text = Translation.GetString("Triggers");
            Width = 700;
            Height = 400;
            StartPosition = FormStartPosition.CenterParent;

            _cmbDataSource.Dock = DockStyle.Top;
            _cmbDataSource.DropDownStyle = ComboBoxStyle.DropDownList;
            _cmbDataSource.SelectedIndexChanged += CmbDataSource_SelectedIndexChanged;

            _colSignal.Name = "colSignal";
            _colSignal.HeaderText = Translation.GetString("Signal");
            _colSignal.DataPropertyName = "colSignal";
            _colOperation.Name = "colOperation";
            _colOperation.HeaderText = Translation.GetString("Operator");
            _colOperation.DataPropertyName = "Operator";
            _colValue.Name = "Value";
            _colValue.HeaderText = Translation.GetString("Value");
            _colValue.DataPropertyName = "Value";
            _colAction.Name = "colAction";
            _colAction.HeaderText = Translation.GetString("Action");
            _colTag.Name = "colTag";
            _colTag.DataPropertyName = "Tag";
            _colTag.Visible = false;

            _grid.Dock = DockStyle.Fill;
            _grid.AutoGenerateColumns = false;
            _grid.Columns.AddRange(new DataGridViewColumn[] { _colSignal, _colOperation, _colValue, _colAction, _colTag });
            _grid.CellValueChanged += Grid_CellValueChanged;
            _grid.CurrentCellDirtyStateChanged += (s, e) => _grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            _grid.SelectionChanged += (s, e) => ShowActionEditor();
            _grid.DataError += (s, e) => e.ThrowException = false;

            _actionPanel.Dock = DockStyle.Bottom;
            _actionPanel.Height = 30;

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = Translation.GetString("Cancel"), DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = Translation.GetString("OK"), DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;

            Controls.Add(_grid);
            Controls.Add(_cmbDataSource);
            Controls.Add(_actionPanel);
            Controls.Add(buttons);
        }

        /// <summary>
        /// Fills the lists and the rows from <paramref name="controller"/>; called again when
        /// another data source is picked.
        /// </summary>
        internal void Databind(TriggerFormController controller)
        {
            _controller = controller;
            _binding = true;
            try
            {
                _cmbDataSource.Items.Clear();
                if (controller.DataSources != null)
                {
                    foreach (IDataSource dataSource in controller.DataSources)
                    {
                        _cmbDataSource.Items.Add(dataSource.Name);
                    }
                }
                IDataSource selected = controller.GetSelectedDataSource();
                if (selected != null)
                {
                    _cmbDataSource.SelectedItem = selected.Name;
                }

                _colSignal.Items.Clear();
                foreach (string tag in controller.GetTags())
                {
                    if (!_colSignal.Items.Contains(tag))
                    {
                        _colSignal.Items.Add(tag);
                    }
                }
                _colOperation.Items.Clear();
                _colOperation.Items.AddRange(controller.GetOperators().ToArray());
                _colAction.Items.Clear();
                _colAction.Items.AddRange(controller.GetActionNames().ToArray());

                if (_grid.DataSource == null)
                {
                    DataTable table = controller.CreateTable();
                    foreach (DataRow row in table.Rows)
                    {
                        if (row["colSignal"] is string && !_colSignal.Items.Contains(row["colSignal"]))
                        {
                            _colSignal.Items.Add(row["colSignal"]);
                        }
                    }
                    _grid.DataSource = table;
                    foreach (DataGridViewRow row in _grid.Rows)
                    {
                        EmptyAction action = row.Cells["colTag"].Value as EmptyAction;
                        if (action != null)
                        {
                            row.Cells["colAction"].Value = action.ActionInfo.GetActionName();
                        }
                    }
                }
            }
            finally
            {
                _binding = false;
            }
        }

        internal IEnumerable GetRows()
        {
            return _grid.Rows;
        }

        private void CmbDataSource_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_binding || _controller == null || _controller.DataSources == null)
            {
                return;
            }
            IDataSource dataSource = _controller.DataSources.Find(d => d.Name == (string)_cmbDataSource.SelectedItem);
            if (dataSource != null)
            {
                _controller.SetDataSource(dataSource);
            }
        }

        private void Grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (_binding || e.RowIndex < 0 || _grid.Columns[e.ColumnIndex].Name != "colAction")
            {
                return;
            }
            string actionName = _grid.Rows[e.RowIndex].Cells["colAction"].Value as string;
            _grid.Rows[e.RowIndex].Cells["colTag"].Value = actionName == null ? null : _controller.CreateAction(actionName);
            ShowActionEditor();
        }

        private void ShowActionEditor()
        {
            _actionPanel.Controls.Clear();
            if (_grid.CurrentRow == null)
            {
                return;
            }
            EmptyAction action = _grid.CurrentRow.Cells["colTag"].Value as EmptyAction;
            Control editor = action != null ? action.GetActionEditControl() : null;
            if (editor != null)
            {
                editor.Dock = DockStyle.Fill;
                _actionPanel.Controls.Add(editor);
            }
        }
    }
}
