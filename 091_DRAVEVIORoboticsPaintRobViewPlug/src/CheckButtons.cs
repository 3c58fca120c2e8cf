/*
 * Holds on/off flags for which panels and overlay details are shown, with defaults set in the
 * constructor. The properties carry no XML attributes, so the serializer writes each flag as an
 * element.
 */
using System.Xml.Serialization;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
	public class CheckButtons
	{
		public bool ShowModuleTreeView { get; set; }

		public bool ShowRobtargetTableEditor { get; set; }

		public bool ShowModuleTextView { get; set; }

		public bool ShowInstructionView { get; set; }

		public bool ShowErrorList { get; set; }

		public bool ShowNavigationButtons { get; set; }

		public bool ShowRoutineName { get; set; }

		public bool ShowRobtargetName { get; set; }

		public bool ShowSpeedInfo { get; set; }

		public bool ShowBrushes { get; set; }

		public bool ShowBrushTriggerPositions { get; set; }

		public bool ShowPointOrientation { get; set; }

		public bool ShowZoneData { get; set; }

		public bool ShowTool{ get; set; }

		public bool ShowWorkpiece { get; set; }

		public bool ShowGrid { get; set; }

		/// <summary>
		/// Of the sixteen flags, twelve start on. Navigation buttons, zone data, workpiece and grid
		/// start off. Flags missing from a deserialized file keep these values, because
		/// XmlSerializer runs this constructor before it sets properties.
		/// </summary>
		public CheckButtons()
		{
			ShowModuleTreeView = true;
			ShowRobtargetTableEditor = true;
			ShowModuleTextView = true;
			ShowInstructionView = true;
			ShowErrorList = true;
			ShowNavigationButtons = false;
			ShowRoutineName = true;
			ShowRobtargetName = true;
			ShowSpeedInfo = true;
			ShowBrushes = true;
			ShowBrushTriggerPositions = true;
			ShowPointOrientation = true;
			ShowZoneData = false;
			ShowTool = true;
			ShowWorkpiece = false;
			ShowGrid = false;
		}
	}


}
