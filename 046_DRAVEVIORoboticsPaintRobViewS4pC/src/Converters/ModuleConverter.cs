			using DRAVEVIO.Robotics.Paint.Rapid;

namespace DRAVEVIO.Robotics.Paint.RobView.S4pConverter.Converters
{
	/// <summary>
	/// Analyze the module and eventually add module-specific code to the new document
	/// </summary>
    class ModuleConverter
	{
	}
}
