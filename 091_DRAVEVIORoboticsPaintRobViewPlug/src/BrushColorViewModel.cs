/*
 * Holds an editable copy of one brush's name and color for the brush list. Only a change to Color
 * raises a property-changed notification, so a row refreshes when code such as the reset buttons
 * sets its color.
 */
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
	public class BrushColorViewModel : BindableBase
	{
		internal BrushColor BrushColor { get; private set; }

		internal List<BrushColor> BrushColors { get; private set; }

		public BrushColorViewModel(BrushColor brushColor)
		{
			BrushColor = new BrushColor(brushColor.Name, brushColor.Color);
		}

		public string Name
		{
			get { return BrushColor.Name; }
			set { BrushColor.Name = value; }
		}
		public string Color
		{
			get
			{
				return BrushColor.Color;
			}

			set
			{
				BrushColor.Color = value;
				OnPropertyChanged("Color");
			}
		}
	}
}
