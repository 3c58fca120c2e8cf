			using DRAVEVIO.Robotics.Paint.Rapid;

namespace DRAVEVIO.Robotics.Paint.RobView.S4pConverter.Converters
{
    /// <summary>
    /// Has no members here.
    /// </summary>
    class MainProcConverter
	{
	}
}
