/*
 * Normalises a robot type string by removing a unit prefix. It also checks, from the controller's
 * retained MOC ROBOT configuration, whether a unit's robot type starts with one of eight fixed
 * prefixes.
 */
using System;
using System.Text.RegularExpressions;
using RobotStudio.Services.RobApi;
namespace RobotStudio.Services.RobApi
{
	public static class RobUtils
	{
		public static string StripMechUnitPrefix(string robotType)
		{
			// For example, "rob2_6700" becomes "6700" and "IRP3_X" becomes "IRP_X"; the
			// ROB_R_/ROB_L_ check is case-sensitive.
			if (Regex.IsMatch(robotType, "^ROB[1-4]_", RegexOptions.IgnoreCase))
			{
				return robotType.Substring(5);
			}
			if (robotType.StartsWith("ROB_R_") || robotType.StartsWith("ROB_L_"))
			{
				return robotType.Substring(6);
			}
			if (Regex.IsMatch(robotType, "^IRP[1-4]_"))
			{
				return "IRP_" + robotType.Substring(5);
			}
			return robotType;
		}
		public static bool HasStressSignalSupport(RobControllerConnection conn, string mechUnitName)
		{
			// .Result blocks the caller until the configuration request completes.
			var cfgInstance = conn.GetRetained().GetCfgType("MOC", "ROBOT").Result.Instances[mechUnitName];
			string robotType = cfgInstance?["use_robot_type"];
			if (robotType == null)
			{
				return false;
			}
			robotType = StripMechUnitPrefix(robotType);
			if (!robotType.StartsWith("6710") && !robotType.StartsWith("6720") && !robotType.StartsWith("6730") && !robotType.StartsWith("6740") && !robotType.StartsWith("5710") && !robotType.StartsWith("5720") && !robotType.StartsWith("7710"))
			{
				return robotType.StartsWith("7720");
			}
			return true;
		}
	}
}
