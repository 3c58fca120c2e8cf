/*
 * Base for module and routine symbol sources; it keeps the owning task and derives the name and
 * block URL from its URL on first use.
 */
using System.ComponentModel;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class RapidSymbolSource : UrlBoundObject, IRapidSymbolSource
	{
		protected Url _block;
		protected string _name;
		protected RapidTaskInternal _task;

        public RapidSymbolSource(RapidTaskInternal task, Url url)
            :base(url)
		{
			_task = task;
		}

		public string Name
		{
			get 
			{
				// Cached on first read without locking; concurrent first reads may each compute
				// it.
				if (_name == null)
					_name = Url.LastPartAsName;
				return _name;
			}
		}

        public RapidTaskInternal Task
		{
			get { return _task; }
		}

		public Url BlockUrl
		{
			get
			{
				if (_block == null)
					_block = Url.CreateChild(Url);
				return _block;
			}
		}
	}
}
