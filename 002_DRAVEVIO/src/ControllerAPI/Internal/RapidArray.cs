/*
 * Abstract type with only a private constructor; its Parse returns null for any input.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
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
