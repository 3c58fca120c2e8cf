/*
 * Cached "CONFIG" node that creates its "EIO" child itself and cascades ClearCache to it, since
 * that child lives outside the fetched child array.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal class ConfigNode : BrowserNode
	{
		private ConfigEIONode _eio;

		public ConfigNode(BrowserNode parent) : base("CONFIG", parent, true)
		{
			this._eio = new ConfigEIONode(this);
		}

		public ConfigEIONode EIO
		{
			get
			{
				return this._eio;
			}
		}
        public override void ClearCache()
        {
			base.ClearCache();
			this._eio.ClearCache();
        }
    }
}
