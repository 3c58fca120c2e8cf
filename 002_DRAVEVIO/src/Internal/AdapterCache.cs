/*
 * Holds one controller's adapter objects so callers share them rather than building new ones per
 * call. Four adapters (controller, IO system, RAPID, UAS) are created lazily as single instances
 * behind one ReaderWriterLock. Each getter takes a reader lock and upgrades to a writer lock only
 * while its field is still null. Seven typed object pools, each built with a size argument of 5
 * and a factory that makes an adapter from a Url, are exposed directly, and Dispose tears down
 * both kinds under a writer lock.
 */
using System.Threading;
using DRAVEVIO.Robotics;

namespace Internal
{
	internal class AdapterCache : ControllerBoundObject
	{
		/// <summary>
		/// Captures the controller URL once; only IOSystem is built from this stored copy, while
		/// Controller, Rapid and Uas read Controller.Url at the moment they are first created.
		/// </summary>
		public AdapterCache(ControllerInternal controller) : base(controller)
		{
			this._url = Controller.Url;
		}

		public ObjectPool<Adapters.ConfigType, Url> ConfigTypePool
		{
			get
			{
				return _typePool;
			}
		}

		public ObjectPool<IDataAdapter, Url> DataPool
		{
			get
			{
				return _dataPool;
			}
		}

		public Adapters.Controller ControllerAdapter
		{
			get
			{
				Adapters.Controller result;
				try
				{
					// A reader lock first, so that once the adapter exists concurrent callers read
					// it without blocking each other; AcquireReaderLock throws
					// ApplicationException if the 5000 ms timeout passes.
					_lock.AcquireReaderLock(_timeout);
					bool flag = _controller == null;
					if (flag)
					{
						_lock.UpgradeToWriterLock(_timeout);
						// Checked again because UpgradeToWriterLock may release the reader lock
						// before granting the writer lock, so another thread can have created the
						// adapter in between; without this a second instance would be made and the
						// first overwritten.
						bool flag2 = _controller == null;
						if (flag2)
						{
							_controller = CreateController();
						}
					}
					result = _controller;
				}
				finally
				{
					// ReleaseLock drops whatever this thread holds, reader or upgraded writer, so
					// one call covers both paths.
					_lock.ReleaseLock();
				}
				return result;
			}
		}

		public ObjectPool<Adapters.Module, Url> ModulePool
		{
			get
			{
				return _modulePool;
			}
		}

		public ObjectPool<IObjectBrowserAdapter, Url> ObjectBrowserPool
		{
			get
			{
				return _obPool;
			}
		}

		public ObjectPool<Adapters.IOSignal, Url> SignalPool
		{
			get
			{
				return _iosPool;
			}
		}

		public ObjectPool<Adapters.IOUnit, Url> UnitPool
		{
			get
			{
				return this._unitPool;
			}
		}

        public ObjectPool<Adapters.IOBus, Url> BusPool
        {
            get
            {
                return this._busPool;
            }
        }

		public Adapters.IOSystem IOSystem
		{
			get
			{
				Adapters.IOSystem result;
				try
				{
					this._lock.AcquireReaderLock(this._timeout);
					bool flag = this._ioSystem == null;
					if (flag)
					{
						this._lock.UpgradeToWriterLock(this._timeout);
						bool flag2 = this._ioSystem == null;
						if (flag2)
						{
							this._ioSystem = new Adapters.IOSystem(this._url);
						}
					}
					result = this._ioSystem;
				}
				finally
				{
					this._lock.ReleaseLock();
				}
				return result;
			}
		}

		public Adapters.Rapid Rapid
		{
			get
			{
				Adapters.Rapid result;
				try
				{
					this._lock.AcquireReaderLock(this._timeout);
					bool flag = this._rapid == null;
					if (flag)
					{
						this._lock.UpgradeToWriterLock(this._timeout);
						bool flag2 = this._rapid == null;
						if (flag2)
						{
							this._rapid = new Adapters.Rapid(this.Controller.Url);
						}
					}
					result = this._rapid;
				}
				finally
				{
					this._lock.ReleaseLock();
				}
				return result;
			}
		}

		public Adapters.Uas UasAdapter
		{
			get
			{
				Adapters.Uas result;
				try
				{
					this._lock.AcquireReaderLock(this._timeout);
					bool flag = this._uas == null;
					if (flag)
					{
						this._lock.UpgradeToWriterLock(this._timeout);
						bool flag2 = this._uas == null;
						if (flag2)
						{
							this._uas = new Adapters.Uas(this.Controller.Url);
						}
					}
					result = this._uas;
				}
				finally
				{
					this._lock.ReleaseLock();
				}
				return result;
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			try
			{
				// Timeout -1 waits without limit, so disposal blocks until any getter in progress
				// finishes; since each field is nulled, a getter called afterwards would build a
				// new adapter.
				this._lock.AcquireWriterLock(-1);
				bool flag = this._controller != null;
				if (flag)
				{
					this._controller.Dispose();
					this._controller = null;
				}
				bool flag2 = this._ioSystem != null;
				if (flag2)
				{
					this._ioSystem.Dispose();
					this._ioSystem = null;
				}
				bool flag3 = this._rapid != null;
				if (flag3)
				{
					this._rapid.Dispose();
					this._rapid = null;
				}
				bool flag4 = this._uas != null;
				if (flag4)
				{
					this._uas.Dispose();
					this._uas = null;
				}
				// The pools are disposed but their fields are kept, so the pool properties still
				// return these same instances.
				this._typePool.Dispose();
				this._dataPool.Dispose();
				this._obPool.Dispose();
				this._modulePool.Dispose();
				this._iosPool.Dispose();
				this._unitPool.Dispose();
				this._busPool.Dispose();
			}
			finally
			{
				this._lock.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Returns a new, separate controller adapter on every call; ControllerAdapter uses it only
		/// to fill the shared one, and a direct caller owns disposing what it gets.
		/// </summary>
		public Adapters.Controller CreateController()
		{
			return new Adapters.Controller(Controller.Url);
		}

		private ReaderWriterLock _lock = new ReaderWriterLock();

		private int _timeout = 5000;

		private volatile Adapters.Controller _controller;

		private volatile Adapters.IOSystem _ioSystem;

		private volatile Adapters.Rapid _rapid;

		private volatile Adapters.Uas _uas;

		private const int PoolSize = 5;

		private Url _url;

		/// <summary>
		/// Each pool is given 5 and a lambda that builds one adapter type from a Url; the Data and
		/// ObjectBrowser pools are typed by interface but fill with concrete Adapters classes.
		/// </summary>
		private ObjectPool<Adapters.ConfigType, Url> _typePool = new ObjectPool<Adapters.ConfigType, Url>(5, (Url url) => new Adapters.ConfigType(url));

		private ObjectPool<IDataAdapter, Url> _dataPool = new ObjectPool<IDataAdapter, Url>(5, (Url url) => new Adapters.Data(url));

		private ObjectPool<IObjectBrowserAdapter, Url> _obPool = new ObjectPool<IObjectBrowserAdapter, Url>(5, (Url url) => new Adapters.ObjectBrowser(url));

		private ObjectPool<Adapters.Module, Url> _modulePool = new ObjectPool<Adapters.Module, Url>(5, (Url url) => new Adapters.Module(url));

		private ObjectPool<Adapters.IOSignal, Url> _iosPool = new ObjectPool<Adapters.IOSignal, Url>(5, (Url url) => new Adapters.IOSignal(url));

		private ObjectPool<Adapters.IOUnit, Url> _unitPool = new ObjectPool<Adapters.IOUnit, Url>(5, (Url url) => new Adapters.IOUnit(url));

        private ObjectPool<Adapters.IOBus, Url> _busPool = new ObjectPool<Adapters.IOBus, Url>(5, (Url url) => new Adapters.IOBus(url));
    }
}
