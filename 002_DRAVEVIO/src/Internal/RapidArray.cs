/*
 * Abstract class with only a private constructor, so only nested types could derive from it.
 */
using DRAVEVIO.Robotics;
using System.ComponentModel;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal abstract class RapidArray
	{
		private RapidArray()
		{
		}

		public int[,,] Parse(string rapid)
		{
			return null;
		}
	}
}
