/*
 * Declares an empty class whose constructor does nothing and stores nothing.
 */
using DRAVEVIO.Robotics.Controllers;

namespace Adapters
{
	public class RobApiEventData
    {
		public RobApiEventData()
		{
		}
	}
}
