/*
 * Save modes and file formats; None and Unknown are the zero defaults.
 */
using DRAVEVIO.Robotics.Math;
using DRAVEVIO.Robotics.RobotStudio;


namespace RobotStudio.API.Persistence
{
	internal enum PimSaveMode
	{
		None,
		Save,
		SaveAs,
		AutoSave
	}
	internal enum PimFileFormat
	{
		Unknown,
		StructuredStorage,
		Zip
	}
}
