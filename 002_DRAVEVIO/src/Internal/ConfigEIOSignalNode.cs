/*
 * Cached browser node named EIO_SIGNAL placed beneath a given parent.
 */
using System.ComponentModel;

namespace Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class ConfigEIOSignalNode : BrowserNode
	{
		public ConfigEIOSignalNode(BrowserNode parent)
			: base("EIO_SIGNAL", parent, true)
		{
		}
	}
}
