/*
 * Root node of a browse tree for one controller. At construction it creates the configuration,
 * I/O, RAPID, motion, event log, device, info stream and stream child nodes, handing each a
 * reference to itself. Its URL always follows the bound controller. On disconnect it clears its
 * own cache and every child's cache, and it accepts and ignores the other controller
 * notifications.
 */
using System;
using System.ComponentModel;
using System.IO;

using DRAVEVIO.Robotics.Controllers;

using Adapters = DRAVEVIO.Robotics.Controllers.Adapters;

namespace Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	sealed class ObjectBrowser : BrowserNode, IControllerBoundObject
	{
		/// <summary>
		/// The base node receives the controller URL as text once, while the Url property below
		/// reads the controller's current URL on every access.
		/// </summary>
		public ObjectBrowser(ControllerInternal controller) : base(controller.Url.ToString())
		{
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

		/// <summary>
		/// Replacing the controller changes the Url reported afterwards; child nodes keep their
		/// reference to this browser.
		/// </summary>
		public ControllerInternal Controller
		{
			get
			{
				return _controller;
			}
			set
			{
				_controller = value;
			}
		}

		protected override void LoadUrl()
		{
		}

		/// <summary>
		/// The URL cannot be set directly and always comes from the controller, so the setter
		/// throws.
		/// </summary>
		public override Url Url
		{
			get
			{
				return _controller.Url;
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
				return _config;
			}
		}

		public IOSystemNode IOSystem
		{
			get
			{
				return _ioSystem;
			}
		}

		public RapidNode Rapid
		{
			get
			{
				return _rapid;
			}
		}

		public MotionSystemNode Motion
		{
			get
			{
				return _motion;
			}
		}

		public EventLogsNode EventLog
		{
			get
			{
				return _eventLog;
			}
		}

		public DevicesNode Device
		{
			get
			{
				return _device;
			}
		}

		public InfoStreamNode InfoStream
		{
			get
			{
				return _infoStream;
			}
		}

		public StreamsNode Stream
		{
			get
			{
				return _stream;
			}
		}

		#region IControllerBoundObject
		public void Init()
		{
		}

		public void HandleLogoff(Boolean completed)
		{
		}

		public void HandleLogon(Boolean completed)
		{
		}

		/// <summary>
		/// Only a disconnect clears caches, discarding content cached under the old connection; a
		/// reconnect does nothing here.
		/// </summary>
		public void HandleConnectionChanged(Boolean connected)
		{
			if(connected == false)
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

		private ControllerInternal _controller;
		private ConfigNode _config;
		private IOSystemNode _ioSystem;
		private RapidNode _rapid;
		private MotionSystemNode _motion;
		private EventLogsNode _eventLog;
		private DevicesNode _device;
		private InfoStreamNode _infoStream;
		private StreamsNode _stream;
	}
}
