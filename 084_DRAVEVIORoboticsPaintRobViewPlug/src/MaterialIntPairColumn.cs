namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor
{
    using System.Data;
    using System.Windows.Forms;

    /// <summary>
    /// Grid column for an int mapping column of the add-a-color table (material index to valve,
    /// brush table or sequence index), bound to the data column of the same name.
    /// </summary>
    public class MaterialIntPairColumn : DataGridViewTextBoxColumn
    {
        public MaterialIntPairColumn(DataColumn dataColumn)
        {
            Name = dataColumn.ColumnName;
            HeaderText = dataColumn.Caption;
            DataPropertyName = dataColumn.ColumnName;
            ValueType = dataColumn.DataType;
            // The data column's tag (cavity and map, or mapping file) goes with the grid column.
            var addAColorColumn = dataColumn as AddAColorDataColumn;
            if (addAColorColumn != null)
            {
                Tag = addAColorColumn.Tag;
            }
        }
    }
}
