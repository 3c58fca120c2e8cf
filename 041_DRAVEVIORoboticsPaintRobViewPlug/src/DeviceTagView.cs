using System;
using System.Globalization;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls
{
    /// <summary>
    /// Grid of the tags of one device group of an IPS data server: name, value and unit, kept up
    /// to date from the group's updates. A value typed into the grid is written to its tag.
    /// </summary>
    public class DeviceTagView : UserControl
    {
        private readonly DataGridView m_grid = new DataGridView();
        private IDataServerGroup m_group;
        private IDataServer m_server;
        private string m_deviceName;

        public DeviceTagView()
        {
            m_grid.Dock = DockStyle.Fill;
            m_grid.AllowUserToAddRows = false;
            m_grid.AllowUserToDeleteRows = false;
            m_grid.RowHeadersVisible = false;
            m_grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            m_grid.Columns.Add("Name", "Name");
            m_grid.Columns.Add("Value", "Value");
            m_grid.Columns.Add("Unit", "Unit");
            m_grid.Columns[0].ReadOnly = true;
            m_grid.Columns[2].ReadOnly = true;
            m_grid.CellEndEdit += Grid_CellEndEdit;
            Controls.Add(m_grid);
        }

        /// <summary>Binds the view to a device group (null unbinds it) and lists its tags.</summary>
        public void Databind(IDataServerGroup group, IDataServer server, string deviceName)
        {
            if (m_group != null)
            {
                m_group.OnGroupUpdate -= Group_OnGroupUpdate;
            }
            m_group = group;
            m_server = server;
            m_deviceName = deviceName;
            if (m_group != null)
            {
                m_group.OnGroupUpdate += Group_OnGroupUpdate;
            }
            ForceRefresh();
        }

        /// <summary>Rebuilds the rows from the group's current tag list.</summary>
        public void ForceRefresh()
        {
            m_grid.Rows.Clear();
            if (m_group == null)
            {
                return;
            }
            foreach (IDataServerTag tag in m_group.TagList)
            {
                int row = m_grid.Rows.Add(DisplayName(tag.Name), tag.ValueToString(), tag.Unit);
                m_grid.Rows[row].Tag = tag;
            }
        }

        /// <summary>
        /// The name shown is the segment after the server's device prefix and the last segment of
        /// the tag, e.g. "X.ObjectModel.A1Atom.Signal.Actual" gives "A1Atom.Actual".
        /// </summary>
        private string DisplayName(string tagName)
        {
            if (m_server == null)
            {
                return tagName;
            }
            string prefix = IpsStringConstants.GetDevicePrefix(m_server);
            int index = tagName.IndexOf(prefix) + prefix.Length + 1;
            int end = index < tagName.Length ? tagName.IndexOf('.', index) : -1;
            if (end < 0)
            {
                return tagName;
            }
            return tagName.Substring(index, end - index) + "." + tagName.Substring(tagName.LastIndexOf('.') + 1);
        }

        private void Group_OnGroupUpdate(IDataServerGroup group)
        {
            this.BeginInvokeCheckDisposed(() =>
            {
                foreach (DataGridViewRow row in m_grid.Rows)
                {
                    IDataServerTag tag = row.Tag as IDataServerTag;
                    if (tag != null && !row.Cells[1].IsInEditMode)
                    {
                        row.Cells[1].Value = tag.ValueToString();
                    }
                }
            });
        }

        private void Grid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewRow row = m_grid.Rows[e.RowIndex];
            IDataServerTag tag = row.Tag as IDataServerTag;
            if (tag == null)
            {
                return;
            }
            string text = Convert.ToString(row.Cells[1].Value, CultureInfo.CurrentCulture);
            double number;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
            {
                tag.Value = number;
            }
            else
            {
                tag.Value = text;
            }
            row.Cells[1].Value = tag.ValueToString();
        }
    }

    /// <summary>The parameters page of the IPS monitor: the device's parameter group.</summary>
    public class DeviceParam : DeviceTagView
    {
    }

    /// <summary>The signals page of the IPS monitor: the device's signal group.</summary>
    public class DeviceSignal : DeviceTagView
    {
    }
}
