/*
 * Cached child node named "EIO_UNIT" whose URL is fixed from its parent at construction.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class ConfigEIOUnitNode : BrowserNode
	{
		public ConfigEIOUnitNode(BrowserNode parent) : base("EIO_UNIT", parent, true)
		{
		}
	}
}
