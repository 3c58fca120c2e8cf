/*
 * Sets up the severity column with the image-filter header, the severity icon cell template,
 * centred cells and Int32 values, so each cell shows an icon instead of a number.
 */
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogCommon.Columns
{
    public class SeverityImageColumn : DataGridViewImageColumn
    {
        public SeverityImageColumn()
            : base()
        {
            this.DefaultHeaderCellType = typeof(SeverityImageColumnHeader);
            this.CellTemplate = new SeverityImageCell();
            this.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            this.ValueType = typeof(System.Int32);
        }
    }
}
