/*
 * Declares two empty classes whose constructors do nothing and store nothing.
 */
using DRAVEVIO.Robotics.Controllers;
using RobotStudio.Services.RobApi;

namespace Adapters
{
	public class LongConverter
	{
		public LongConverter()
		{
		}
	}

	public class DateTimeConverter
	{
		public DateTimeConverter()
		{
		}
	}
}
