/*
 * Uncached IOSYSTEM node that holds a cached IOSIGNALS child in a field; ClearCache clears that
 * child too, since the base only clears browsed children.
 */
using System.ComponentModel;

namespace Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class IOSystemNode : BrowserNode
	{
		private IOSignalsNode _ioSignals;

		public IOSystemNode(BrowserNode parent)
			: base("IOSYSTEM", parent)
		{
			_ioSignals = new IOSignalsNode(this);
		}

		public IOSignalsNode IOSignals
		{
			get
			{
				return _ioSignals;
			}
		}

		public override void ClearCache()
		{
			base.ClearCache();
			_ioSignals.ClearCache();
		}
	}
}
