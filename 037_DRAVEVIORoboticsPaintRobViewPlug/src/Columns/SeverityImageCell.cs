/*
 * Shows each record's severity number as one of three icons. The icons are loaded once in the
 * static constructor and shared by all cells. Even-numbered rows are shaded light yellow while the
 * value is formatted.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogCommon.Columns
{
    /* Implements a DataGridView cell that determines its formatting based
     * on the severity of the data record. */
    public class SeverityImageCell : DataGridViewImageCell
    {
        private const int IMAGEWIDTH = 58;

        /// <summary>
        /// Indexed 0 error, 1 warning and 2 information, in the order the static constructor fills
        /// it.
        /// </summary>
        private static Image[] starImages;

        static SeverityImageCell()
        {
            starImages = new Image[3];
            
			starImages[0] = Properties.Resources.error16;
            starImages[1] = Properties.Resources.warning16;
            starImages[2] = Properties.Resources.information16;
        }

        public SeverityImageCell()
            : base()
        {
            this.ValueType = typeof(System.Int32);
        }

        protected override object GetFormattedValue(object value,
            int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter,
            TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            try
            {
                // Colour every second row the lightest shade of yellow.
                if (rowIndex % 2 == 0)
                {
                    cellStyle.BackColor = Color.LightYellow;
                }

                // Severity 1 maps to the information image and 2 to the warning image; any other
                // number, for example 4, gets the error image.
                switch ((int)value)
                {
                    // Information
                    case 1:
                        return starImages[2];

                    // Warning
                    case 2:
                        return starImages[1];

                    // Error
                    default:
                        return starImages[0];
                }
            }
            catch (Exception e)
            {
                // A value that cannot be unboxed to int, such as null or DBNull, lands here and is
                // shown as the error image once the images exist.
                RobView.PluginAPI.Logger.Internal.LogException(e);
                if (starImages != null)
                {
                    return starImages[0];
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
