/*
 * Uncached "IOSYSTEM" node that owns a cached "IOSIGNALS" child and forwards ClearCache to it; its
 * own base ClearCache does nothing because caching is off.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class IOSystemNode : BrowserNode
	{
		private IOSignalsNode _ioSignals;

		public IOSystemNode(BrowserNode parent) : base("IOSYSTEM", parent)
		{
			this._ioSignals = new IOSignalsNode(this);
		}

		public IOSignalsNode IOSignals
		{
			get
			{
				return this._ioSignals;
			}
		}

        public override void ClearCache()
        {
			base.ClearCache();
			this._ioSignals.ClearCache();
        }
    }
}
