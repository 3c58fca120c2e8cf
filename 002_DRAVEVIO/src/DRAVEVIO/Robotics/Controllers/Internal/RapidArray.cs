/*
 * Abstract RAPID array type whose private constructor allows no outside subclass or instance.
 */
using System.ComponentModel;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal abstract class RapidArray
	{
		private RapidArray()
		{
		}

		public int[, ,] Parse(string rapid)
		{

			return null;
		}
	}

}
