/*
 * Defines four named scope modes with fixed values, None being zero.
 */
namespace Dravevio.Robotics.Parsers.Rapid.RobApi2
{
	public enum BrushDataScopeMode
	{
		None = 0,

		Strict3= 1,

		Strict4 = 2,

		LaxParseValue = 3
	}
}
