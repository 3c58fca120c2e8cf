/*
 * Uncached browser node named EVENTLOGS beneath a given parent.
 */
using System.ComponentModel;

namespace Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class EventLogsNode : BrowserNode
	{
		public EventLogsNode(BrowserNode parent)
			: base("EVENTLOGS", parent)
		{
		}
	}
}
