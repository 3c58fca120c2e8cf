/*
 * Root of the browser tree for one controller. It takes the controller's URL as both its name and
 * its Url, creates the fixed top-level section nodes, and clears every section's cache when the
 * connection drops. Descendants find this node through Browser to reach the controller adapter.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using System;

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class ObjectBrowser : BrowserNode, IControllerBoundObject
	{
		private ControllerInternal _controller;
		private ConfigNode _config;
		private IOSystemNode _ioSystem;
		private RapidNode _rapid;
		private MotionSystemNode _motion;
		private EventLogsNode _eventLog;
		private DevicesNode _device;
		private InfoStreamNode _infoStream;
		private StreamsNode _stream;

		public ObjectBrowser(ControllerInternal controller) : base(controller.Url.ToString())
		{
			// Assigned before any child is built, because cached children such as ConfigNode read
			// this node's Url, which comes from the controller, in their constructors.
			this._controller = controller;
			this._config = new ConfigNode(this);
			this._ioSystem = new IOSystemNode(this);
			this._rapid = new RapidNode(this);
			this._motion = new MotionSystemNode(this);
			this._eventLog = new EventLogsNode(this);
			this._device = new DevicesNode(this);
			this._infoStream = new InfoStreamNode(this);
			this._stream = new StreamsNode(this);
		}

		/// <summary>
		/// Empty because the root has no parent to build a URL from; Url is served from the
		/// controller instead.
		/// </summary>
		protected override void LoadUrl()
		{
		}

		public ControllerInternal ControllerInternal
		{
			get
			{
				return this._controller;
			}
			set
			{
				this._controller = value;
			}
		}

		public override DRAVEVIO.Robotics.Url Url
		{
			get
			{
				return this._controller.Url;
			}
			set
			{
				throw new InvalidOperationException();
			}
		}

		public ConfigNode Config
		{
			get
			{
				return this._config;
			}
		}

		public IOSystemNode IOSystem
		{
			get
			{
				return this._ioSystem;
			}
		}

		public RapidNode Rapid
		{
			get
			{
				return this._rapid;
			}
		}

		public MotionSystemNode Motion
		{
			get
			{
				return this._motion;
			}
		}

		public EventLogsNode EventLog
		{
			get
			{
				return this._eventLog;
			}
		}

		public DevicesNode Device
		{
			get
			{
				return this._device;
			}
		}

		public InfoStreamNode InfoStream
		{
			get
			{
				return this._infoStream;
			}
		}

		public StreamsNode Stream
		{
			get
			{
				return this._stream;
			}
		}
        public void Init()
        {
        }

        public void HandleLogoff(bool completed)
        {
        }

        public void HandleLogon(bool completed)
        {
        }

        public void HandleConnectionChanged(bool connected)
        {
            if (!connected)
            {
			    // The root's own ClearCache does nothing because it is built uncached; each
			    // section is cleared explicitly, and sections with fixed children pass the call
			    // on.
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
    }
}
