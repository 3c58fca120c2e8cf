/*
 * Models the controller's object browser as a tree of named nodes, each addressed by its parent's
 * URL plus "/" and its name. ObjectBrowser is the root: it takes its URL from the controller and
 * creates a fixed set of system nodes below it, some of which have their own fixed children. Any
 * node lists its children by asking an Adapters.ObjectBrowser bound to its URL. Nodes built with
 * the cache flag keep that array behind a weak reference and fetch it again once it is collected
 * or cleared. On disconnect the root clears its fixed nodes, and overrides pass the call on to
 * nested fixed nodes.
 */
using System.ComponentModel;
using DRAVEVIO.Robotics.Controllers.Internal.Adapters;
using System.Diagnostics;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class BrowserNode : NamedObject, IUrlBoundObject
	{
		private BrowserNode _parent;
		/// <summary>
		/// When true, child arrays are reused through _childrens and the URL is computed during
		/// construction instead of on first read.
		/// </summary>
		private bool _cache;
		/// <summary>
		/// Weak so the child array can be collected between calls; GetCachedChildNodes loads it
		/// again when that happens.
		/// </summary>
		private System.WeakReference _childrens;
		private Url _url;
		private object _cacheSync = new object();

		protected BrowserNode(string name, BrowserNode parent, bool cache)
			: base(name)
		{
			_parent = parent;
			_cache = cache;

			// LoadUrl reads the parent's Url, so the parent must already be able to answer it when
			// a caching node is built.
			if (_cache)
			{
				// Force binding
				LoadUrl();
			}
		}

		protected BrowserNode(string name, BrowserNode parent)
			: this(name, parent, false)
		{
		}

		protected BrowserNode(string name)
			: this(name, null, false)
		{
		}

		/// <summary>
		/// Builds a new non-caching node on every call without asking the controller whether the
		/// name exists. Its URL is this node's URL plus "/" plus the name.
		/// </summary>
		public BrowserNode this[string name]
		{
			get { return new BrowserNode(name, this); }
		}

		public virtual BrowserNode Parent
		{
			get { return _parent; }
			set { _parent = value; }
		}

		public virtual Url Url
		{
			get
			{
				// Double-checked under _cacheSync so that concurrent first reads compute the URL
				// once. This path needs a parent; the root overrides Url and never reaches it.
				if (_url == null)
				{
					lock (_cacheSync)
					{
						if (_url == null)
							_url = _parent.Url + ("/" + Name);
					}
				}

				return _url;
			}
			// URLs are only derived, so setting one always throws.
			set { throw new System.InvalidOperationException(); }
		}

		/// <summary>
		/// Passes the call to children that are still alive in the weak cache, then drops this
		/// node's cached children; the array may be collected at any time anyway.
		/// </summary>
		public virtual void ClearCache()
		{
			// Non-caching nodes do nothing here. Subclasses that hold fixed children override this
			// method to reach them.
			if (_cache)
			{
				if (_childrens != null)
				{
					BrowserNode[] nodes = _childrens.Target as BrowserNode[];

					if (nodes != null)
					{
						foreach (BrowserNode node in nodes)
						{
							node.ClearCache();
						}
					}
				}

				lock (_cacheSync)
				{
					_childrens = null;
				}
			}
		}

		protected virtual void LoadUrl()
		{
			_url = _parent.Url + ("/" + Name);
		}

		/// <summary>
		/// Caching nodes return the same array instance until it is collected or cleared, while
		/// non-caching nodes query the controller on every call.
		/// </summary>
		public virtual BrowserNode[] GetChildNodes()
		{
			if (_cache)
				return GetCachedChildNodes();

			return InternalGetChildNodes();
		}

		/// <summary>
		/// Depth starts at 1 and grows by one per ancestor. The root therefore traces its children
		/// with width 1, and a child of the root traces with width 2.
		/// </summary>
		public void Trace()
		{
			int level = 1;

			BrowserNode node = Parent;
			while (node != null)
			{
				level++;
				node = node.Parent;
			}

			Trace(level);
		}

		private BrowserNode[] GetCachedChildNodes()
		{
			BrowserNode[] result = null;

			// The adapter call runs inside the lock, so concurrent callers wait for a single load
			// instead of each querying the controller.
			lock (_cacheSync)
			{
				if (_childrens != null)
					result = _childrens.Target as BrowserNode[];

				if (result == null)
				{
					result = InternalGetChildNodes();
					// With trackResurrection false, the reference lets go as soon as the array
					// becomes collectable.
					_childrens = new System.WeakReference(result, false);
				}
			}

			return result;
		}

		private BrowserNode[] InternalGetChildNodes()
		{
			// Children created here never cache, whatever the kind of this node, and the adapter
			// is disposed once the names are read.
			using (Adapters.ObjectBrowser adapter = new Adapters.ObjectBrowser(this.Url))
			{
				List<string> list = adapter.GetChildren();
				BrowserNode[] result = new BrowserNode[list.Count];

				for (int i = 0; i < result.Length; i++)
					result[i] = new BrowserNode(list[i], this, false);

				return result;
			}
		}

		private void Trace(int level)
		{
			int n = level + 1;
			// The escaped braces build a composite format. For level 3 it becomes "{0,3}{1}::{2}",
			// which right-aligns '+' in three columns and gives "  +name::url".
			string format = string.Format("{{0,{0}}}{{1}}::{{2}}", level);
			BrowserNode[] childNodes = GetChildNodes();

			foreach (BrowserNode child in childNodes)
			{
				string text = string.Format(format, '+', child.Name, child.Url);
				System.Diagnostics.Trace.WriteLine(text);
				// The recursion visits the whole subtree and queries the controller for every
				// child that does not cache.
				child.Trace(n);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class ObjectBrowser : BrowserNode, IControllerBoundObject
	{
		private Controller _controller;

		// Fixed system nodes
		private ConfigNode _config;
		private IOSystemNode _ioSystem;
		private RapidNode _rapid;
		private MotionSystemNode _motion;
		private EventLogsNode _eventLog;
		private DevicesNode _device;
		private InfoStreamNode _infoStream;
		private StreamsNode _stream;

		public ObjectBrowser(Controller controller)
			: base(controller.Url.ToString())
		{
			// _controller must be set before the child nodes below are built, because caching
			// children read this node's Url, which comes from the controller, during construction.
			_controller = controller;
			_config = new ConfigNode(this);
			_ioSystem = new IOSystemNode(this);
			_rapid = new RapidNode(this);
			_motion = new MotionSystemNode(this);
			_eventLog = new EventLogsNode(this);
			_device = new DevicesNode(this);
			_infoStream = new InfoStreamNode(this);
			_stream = new StreamsNode(this);
		}

		public Controller Controller
		{
			get { return _controller; }
			set { _controller = value; }
		}

		/// <summary>
		/// The root's URL always comes from the controller, so there is nothing to bind here.
		/// </summary>
		protected override void LoadUrl()
		{
			// Nothing
		}

		public override Url Url
		{
			get { return _controller.Url; }
			set { throw new System.InvalidOperationException(); }
		}

		public ConfigNode Config
		{
			get { return _config; }
		}

		public IOSystemNode IOSystem
		{
			get { return _ioSystem; }
		}

		public RapidNode Rapid
		{
			get { return _rapid; }
		}

		public MotionSystemNode Motion
		{
			get { return _motion; }
		}

		public EventLogsNode EventLog
		{
			get { return _eventLog; }
		}

		public DevicesNode Device
		{
			get { return _device; }
		}

		public InfoStreamNode InfoStream
		{
			get { return _infoStream; }
		}

		public StreamsNode Stream
		{
			get { return _stream; }
		}

		#region IControllerBoundObject

		public void Init()
		{
		}

		public void HandleLogoff(bool completed)
		{
		}

		public void HandleLogon(bool completed)
		{
		}

		/// <summary>
		/// Only a disconnect clears caches, so after reconnecting the next GetChildNodes call
		/// reloads from the controller.
		/// </summary>
		public void HandleConnectionChanged(bool connected)
		{
			if (!connected)
			{
				ClearCache();
				_config.ClearCache();
				_ioSystem.ClearCache();
				_rapid.ClearCache();
				_motion.ClearCache();
				_eventLog.ClearCache();
				_device.ClearCache();
				_infoStream.ClearCache();
				_stream.ClearCache();
			}
		}

		#endregion
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class ConfigNode : BrowserNode
	{
		private ConfigEIONode _eio;

		public ConfigNode(BrowserNode parent)
			: base("CONFIG", parent, true)
		{
			_eio = new ConfigEIONode(this);
		}

		public ConfigEIONode EIO
		{
			get { return _eio; }
		}

		/// <summary>
		/// Also clears the fixed EIO child, which is not among the child nodes loaded from the
		/// controller.
		/// </summary>
		public override void ClearCache()
		{
			base.ClearCache();
			_eio.ClearCache();
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class ConfigEIONode : BrowserNode
	{
		private ConfigEIOUnitNode _unit;
		private ConfigEIOSignalNode _signal;

		public ConfigEIONode(BrowserNode parent)
			: base("EIO", parent, true)
		{
			_unit = new ConfigEIOUnitNode(this);
			_signal = new ConfigEIOSignalNode(this);
		}

		public ConfigEIOSignalNode Signal
		{
			get { return _signal; }
		}

		public ConfigEIOUnitNode Unit
		{
			get { return _unit; }
		}

		public override void ClearCache()
		{
			base.ClearCache();
			_unit.ClearCache();
			_signal.ClearCache();
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class ConfigEIOUnitNode : BrowserNode
	{
		public ConfigEIOUnitNode(BrowserNode parent)
			: base("EIO_UNIT", parent, true)
		{
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class ConfigEIOSignalNode : BrowserNode
	{
		public ConfigEIOSignalNode(BrowserNode parent)
			: base("EIO_SIGNAL", parent, true)
		{
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class IOSystemNode : BrowserNode
	{
		private IOSignalsNode _ioSignals;

		public IOSystemNode(BrowserNode parent)
			: base("IOSYSTEM", parent, false)
		{
			_ioSignals = new IOSignalsNode(this);
		}

		public IOSignalsNode IOSignals
		{
			get { return _ioSignals; }
		}

		/// <summary>
		/// The base call does nothing because this node does not cache, but the call still reaches
		/// the caching IOSIGNALS child.
		/// </summary>
		public override void ClearCache()
		{
			base.ClearCache();
			_ioSignals.ClearCache();
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class IOSignalsNode : BrowserNode
	{
		public IOSignalsNode(BrowserNode parent)
			: base("IOSIGNALS", parent, true)
		{
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class RapidNode : BrowserNode
	{
		public RapidNode(BrowserNode parent)
			: base("RAPID", parent, false)
		{
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class MotionSystemNode : BrowserNode
	{
		public MotionSystemNode(BrowserNode parent)
			: base("MOTIONSYSTEM", parent, false)
		{
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class EventLogsNode : BrowserNode
	{
		public EventLogsNode(BrowserNode parent)
			: base("EVENTLOGS", parent, false)
		{
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class DevicesNode : BrowserNode
	{
		public DevicesNode(BrowserNode parent)
			: base("DEVICES", parent, false)
		{
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class InfoStreamNode : BrowserNode
	{
		public InfoStreamNode(BrowserNode parent)
			: base("INFOSTREAM", parent, false)
		{
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class StreamsNode : BrowserNode
	{
		public StreamsNode(BrowserNode parent)
			: base("STREAMS", parent, false)
		{
		}
	}
}
