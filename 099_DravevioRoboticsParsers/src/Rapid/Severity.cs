/*
 * Defines three severity levels with fixed values one, two and ten.
 */
using Antlr4.Runtime;

namespace Dravevio.Robotics.Parsers.Rapid
{
	public enum Severity
	{
		Error = 1,
		Warning = 2,
		Info = 10
	}
}
