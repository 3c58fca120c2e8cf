/*
 * A combo box cell for int mapping values that shows -1 as New on a light gray background and any
 * other value as its text. Formatting errors are logged and return null instead of reaching the
 * grid.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.AddAColorEditor
{
    using System;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class CavityComboBoxCell : DataGridViewComboBoxCell
    {
        public CavityComboBoxCell()
            : base()
        {
            this.ValueType = typeof(int);
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
            TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            try
            {
                if (value is int)
                {
                    int v = (int)value;
                    // -1 is the placeholder the table factory writes for a material with no entry
                    // in a cavity mapping file.
                    if (v == -1)
                    {
                        cellStyle.BackColor = System.Drawing.Color.LightGray;

                        return "New";
                    }
                }
                if (value != null)
                    return value.ToString();
                return value;
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
                return null;
            }
        }
    }
}
