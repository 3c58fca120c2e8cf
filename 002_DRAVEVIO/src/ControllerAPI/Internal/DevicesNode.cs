/*
 * Uncached "DEVICES" node; its children are fetched from the controller on every request.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class DevicesNode : BrowserNode
	{
		public DevicesNode(BrowserNode parent) : base("DEVICES", parent)
		{
		}
	}
}
