/*
 * Cached child node named "EIO_SIGNAL" whose URL is fixed from its parent at construction.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class ConfigEIOSignalNode : BrowserNode
	{
		public ConfigEIOSignalNode(BrowserNode parent) : base("EIO_SIGNAL", parent, true)
		{
		}
	}
}
