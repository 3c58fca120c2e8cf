/*
 * Shows an integer severity as an icon in a grid. The column installs the cell type and header
 * type. Each cell turns its value into one of four images from a single image list that all cells
 * share.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using DRAVEVIO.Robotics.Paint.Logging;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogCommon.Columns;

namespace DRAVEVIO.Robotics.Paint.RobView.InternalPlugins
{
    /// <summary>
    /// Every cell in this column is a SeverityImageCell holding an int, drawn centered.
    /// </summary>
    internal class SeverityImageColumn : DataGridViewImageColumn
    {
        public SeverityImageColumn()
            : base()
        {
            this.DefaultHeaderCellType = typeof(SeverityImageColumnHeader);
			this.CellTemplate = new SeverityImageCell();
			this.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
			this.ValueType = typeof(int);
        }
    }


	public class SeverityImageCell : DataGridViewImageCell
	{
		const int IMAGEWIDTH = 58;
		static ImageList imageList;

		static SeverityImageCell()
		{
			// Images are stored at 16x16, so any larger resource is scaled down; the order they
			// are added fixes the indices that GetFormattedValue returns.
			imageList = new ImageList();
			imageList.ColorDepth = ColorDepth.Depth32Bit;
			imageList.ImageSize = new Size(16, 16);
        
			imageList.Images.Add(Properties.Resources.information48);
			imageList.Images.Add(Properties.Resources.warning);
			imageList.Images.Add(Properties.Resources.error48);
            imageList.Images.Add(Properties.Resources.debug);
		}


		public SeverityImageCell()
			: base()
		{
			this.ValueType = typeof(int);
		}


		/// <summary>
		/// Info maps to index 0, Warning to 1 and Error to 2; any other int falls to index 3. A
		/// null or non-int value makes the cast throw; the exception is logged and the Info image
		/// is shown.
		/// </summary>
		protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
		{
			try
			{
				switch ((int)value)
				{
					case (int)Log.Severity.Info :
						return imageList.Images[0];
					case (int)Log.Severity.Warning :
						return imageList.Images[1];
					case (int)Log.Severity.Error :
						return imageList.Images[2];
					default :
						return imageList.Images[3];
				}
			}
			catch (Exception ex)
			{
                Logger.Internal.LogException(ex);

				if (imageList != null)
					return imageList.Images[0];
				else
					return null;
			}
		}
	}
}
