/*
 * A combo box column bound to a table column by name, whose cells use CavityComboBoxCell. Both
 * named constructors chain to the parameterless one first, so every column starts with -1 in its
 * item list and can show New.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor
{
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
    using System;
    using System.Data;
    using System.Windows.Forms;

    public class CavityComboBoxColumn : DataGridViewComboBoxColumn
    {
        public CavityComboBoxColumn(DataColumn dataColumn) : this()
        {
            this.Name = dataColumn.ColumnName;
            this.HeaderText = dataColumn.Caption;
            this.DataPropertyName = dataColumn.ColumnName;
        }

        public CavityComboBoxColumn(String dataPropertyName):this()
        {
            this.Name = dataPropertyName;
            this.HeaderText = dataPropertyName;
            this.DataPropertyName = dataPropertyName;
        }


        public CavityComboBoxColumn()
        {
            Items.Add(-1);
            this.CellTemplate = new CavityComboBoxCell();
        }
    }
}
