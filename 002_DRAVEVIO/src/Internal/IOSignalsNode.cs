/*
 * Cached browser node named IOSIGNALS beneath a given parent.
 */
using System.ComponentModel;

namespace Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class IOSignalsNode : BrowserNode
	{
		public IOSignalsNode(BrowserNode parent)
			: base("IOSIGNALS", parent, true)
		{
		}
	}
}
