using System;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.UserScreen
{
    /// <summary>
    /// Lists the tags of a data source with their live values; a value typed into the list is
    /// written to its tag. The IPS explorer shows one for a device's signals and one for its
    /// parameters.
    /// </summary>
    public class SignalEditViewControl : ControlBase
    {
        private readonly DataGridView _grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            RowHeadersVisible = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect
        };
        private IDataSource _dataSource;
        private IDataServerTag[] _tags = new IDataServerTag[0];
        private string _guid;
        private bool _filling;

        public SignalEditViewControl()
        {
            _grid.Columns.Add("Name", "Signal");
            _grid.Columns.Add("Value", "Value");
            _grid.Columns.Add("Unit", "Unit");
            _grid.Columns[0].ReadOnly = true;
            _grid.Columns[2].ReadOnly = true;
            _grid.CellValueChanged += grid_CellValueChanged;
            Controls.Add(_grid);
        }

        public IDataSource DataSource
        {
            get { return _dataSource; }
            set
            {
                if (_dataSource != null)
                {
                    _dataSource.OnDataUpdate -= DataSource_OnDataUpdate;
                }
                _dataSource = value;
            }
        }

        public string GUID
        {
            get { return _guid ?? (_guid = Guid.NewGuid().ToString()); }
            set { _guid = value; }
        }

        /// <summary>Shows the whole tag name ("ObjectModel.Dev.Signal.X@IPS") instead of its last part.</summary>
        public bool ShowFullName { get; set; }

        /// <summary>Lists parameters rather than signals (the first column's heading).</summary>
        public bool UseAsParamEdit
        {
            get { return _grid.Columns[0].HeaderText == "Parameter"; }
            set { _grid.Columns[0].HeaderText = value ? "Parameter" : "Signal"; }
        }

        /// <summary>The trend setup of the listed signals; the explorer's views set none.</summary>
        public object TrendSetup { get; set; }

        /// <summary>Lists the data source's tags and follows their values.</summary>
        public void Init()
        {
            if (_dataSource == null)
            {
                return;
            }
            _dataSource.OnDataUpdate -= DataSource_OnDataUpdate;
            _dataSource.OnDataUpdate += DataSource_OnDataUpdate;
            Fill(_dataSource.Tags);
        }

        private void DataSource_OnDataUpdate(IDataSource sender, IDataServerTag[] newValue)
        {
            this.BeginInvokeCheckDisposed(() => Fill(newValue));
        }

        private void Fill(IDataServerTag[] tags)
        {
            _filling = true;
            try
            {
                tags = tags ?? new IDataServerTag[0];
                if (tags.Length != _grid.Rows.Count)
                {
                    _grid.Rows.Clear();
                    foreach (IDataServerTag tag in tags)
                    {
                        _grid.Rows.Add();
                    }
                }
                for (int i = 0; i < tags.Length; i++)
                {
                    if (tags[i] == null || _grid.Rows[i].Cells[1].IsInEditMode)
                    {
                        continue;
                    }
                    string name = tags[i].Name ?? string.Empty;
                    _grid.Rows[i].Cells[0].Value = ShowFullName ? name : ShortName(name);
                    _grid.Rows[i].Cells[1].Value = tags[i].ValueToString();
                    _grid.Rows[i].Cells[2].Value = tags[i].Unit;
                }
                _tags = tags;
            }
            finally
            {
                _filling = false;
            }
        }

        /// <summary>"ObjectModel.Dev.Signal.Flow@IPS1" gives "Flow".</summary>
        private static string ShortName(string name)
        {
            int at = name.IndexOf('@');
            string path = at >= 0 ? name.Substring(0, at) : name;
            return path.Substring(path.LastIndexOf('.') + 1);
        }

        private void grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (_filling || e.RowIndex < 0 || e.ColumnIndex != 1 || e.RowIndex >= _tags.Length || _tags[e.RowIndex] == null)
            {
                return;
            }
            try
            {
                _tags[e.RowIndex].Value = _grid.Rows[e.RowIndex].Cells[1].Value;
            }
            catch (Exception ex)
            {
                PluginAPI.Logger.Internal.LogException(ex);
            }
        }
    }
}
