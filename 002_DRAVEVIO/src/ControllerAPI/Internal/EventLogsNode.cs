/*
 * Uncached "EVENTLOGS" node whose child list is fetched anew on every request.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class EventLogsNode : BrowserNode
	{
		public EventLogsNode(BrowserNode parent) : base("EVENTLOGS", parent)
		{
		}
	}
}
