using System;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using EventLog = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogCommon.Columns
{
    /* Implements a DataGridView cell that determines its formatting based
     * on the value of the data record's "Category" property. */
    public class CategoryCell : DataGridViewTextBoxCell
    {
        public CategoryCell()
            : base()
        {
            this.ValueType = typeof(System.Int32);
        }

        /// <summary>
        /// The base GetFormattedValue is not called, so the grid's CellFormatting does not run for
        /// these cells. The striping and gray-out are repeated here for that reason.
        /// </summary>
        protected override object GetFormattedValue(object value,
            int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter,
            TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            try
            {
                CategoryColumn cc = this.OwningColumn as CategoryColumn;
                // A cell outside a CategoryColumn grays out by default.
                bool grayOutRows = cc != null ? cc.GrayOutRows : true;

                // Colour every second row the lightest shade of yellow
                // and any acknowledged message gray.
                if (rowIndex%2 == 0)
                {
                    cellStyle.BackColor = Color.LightYellow;
                }
                if (grayOutRows && ((EventLogTDS.EventLogMessageRow)(((DataRowView)this.DataGridView.Rows[rowIndex].DataBoundItem).Row)).Status == (int)EventLogMessageState.Read)
                {
                    cellStyle.ForeColor = Color.Gray;
                }

                // A number with no enum name comes back as its digits, so 42 gives "42". A null or
                // DBNull value throws, which is logged, and the method returns null.
                return ((EventLog.Category)value).ToString();  // Return the string representation of the Category enum.
            }
            catch (Exception e)
            {
                RobView.PluginAPI.Logger.Internal.LogException(e);
                return null;
            }
        }
    }
}
