/*
 * Uncached browser node named STREAMS beneath a given parent.
 */
using System.ComponentModel;

namespace Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class StreamsNode : BrowserNode
	{
		public StreamsNode(BrowserNode parent)
			: base("STREAMS", parent)
		{
		}
	}
}
