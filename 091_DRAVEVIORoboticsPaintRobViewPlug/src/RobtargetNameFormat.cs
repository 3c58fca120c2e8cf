/*
 * Holds settings for robtarget names: two prefixes, a routine flag and a postfix, which default to
 * P, off, empty and 0.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
	public class RobtargetNameFormat
	{
		public string Prefix1 { get; set; }

		public bool RoutineFlag { get; set; }

		public string Prefix2 { get; set; }

		public string Postfix { get; set; }

		public RobtargetNameFormat()
		{
			Prefix1 = "P";
			RoutineFlag = false;
			Prefix2 = string.Empty;
			Postfix = "0";
		}
	}
}
