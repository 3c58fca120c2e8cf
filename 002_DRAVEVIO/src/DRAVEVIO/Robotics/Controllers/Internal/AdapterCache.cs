/*
 * Holds the adapters for one controller URL. There are seven URL-keyed object pools (config types,
 * data, object browser, modules, IO signals, units and buses), each built with capacity PoolSize.
 * There are also four single adapters (controller, IO system, Rapid, Uas), each created on first
 * read. The pools are built in the constructor and handed out as they are. Each single adapter is
 * built under one shared ReaderWriterLock by checking, upgrading and checking again. Dispose takes
 * the writer lock, disposes and clears whichever single adapters exist, then disposes every pool.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using DRAVEVIO.Robotics.Internal;
    using System.Threading;

    internal class AdapterCache : ControllerBoundObject, IAdapterCache
    {
        /// <summary>
        /// Capacity passed to every pool in the constructor; how it limits the number of adapters
        /// is decided by ObjectPool.
        /// </summary>
        private const int PoolSize = 5;
        private ObjectPool<Adapters.ConfigType, Url> _typePool;
        private ObjectPool<IDataAdapter, Url> _dataPool;
        /// <summary>
        /// The single adapters are written only while the writer lock is held. Null means the
        /// adapter has not been created yet or has already been disposed.
        /// </summary>
        private volatile Adapters.Controller _controller;
        private volatile Adapters.IOSystem _ioSystem;
        private volatile Adapters.Uas _uas;
        /// <summary>
        /// Copied from the controller at construction. Only the IOSystem getter builds from it; the
        /// other single adapters read base.Controller.Url when they are created.
        /// </summary>
        private Url _url;
        /// <summary>
        /// Lock timeout in milliseconds for the lazy getters. Dispose waits with no limit (-1)
        /// instead.
        /// </summary>
        private int _timeout = 5000;
        /// <summary>
        /// Guards creation and disposal of the four single adapters, and disposal of the pools.
        /// </summary>
        private ReaderWriterLock _lock = new ReaderWriterLock();
        private ObjectPool<IObjectBrowserAdapter, Url> _obPool;
        private ObjectPool<Adapters.Module, Url> _modulePool;
        private volatile Adapters.Rapid _rapid;
        private ObjectPool<Adapters.IOSignal, Url> _iosPool;
        private ObjectPool<Adapters.IOUnit, Url> _unitPool;
        private ObjectPool<Adapters.IOBus, Url> _busPool;

        public AdapterCache(Controllers.Internal.Controller controller) : base(controller)
        {
            // Each factory receives the URL given to the pool and builds a new adapter for it. The
            // data and object browser pools are typed by interface but build the concrete Data and
            // ObjectBrowser adapters.
            this._typePool = new ObjectPool<Adapters.ConfigType, Url>(PoolSize, new PoolFactory<Adapters.ConfigType, Url>(url => new Adapters.ConfigType(url)));
            this._dataPool = new ObjectPool<IDataAdapter, Url>(PoolSize, new PoolFactory<IDataAdapter, Url>(url => new Adapters.Data(url)));
            this._obPool = new ObjectPool<IObjectBrowserAdapter, Url>(PoolSize, new PoolFactory<IObjectBrowserAdapter, Url>(url => new Adapters.ObjectBrowser(url)));
            this._modulePool = new ObjectPool<Adapters.Module, Url>(PoolSize, new PoolFactory<Adapters.Module, Url>(url => new Adapters.Module(url)));
            this._iosPool = new ObjectPool<Adapters.IOSignal, Url>(PoolSize, new PoolFactory<Adapters.IOSignal, Url>(url => new Adapters.IOSignal(url)));
            this._unitPool = new ObjectPool<Adapters.IOUnit, Url>(PoolSize, new PoolFactory<Adapters.IOUnit, Url>(url => new Adapters.IOUnit(url)));
            this._busPool = new ObjectPool<Adapters.IOBus, Url>(PoolSize, new PoolFactory<Adapters.IOBus, Url>(url => new Adapters.IOBus(url)));
            this._url = base.Controller.Url;
        }

        /// <summary>
        /// Builds a fresh controller adapter on every call without caching it. ControllerAdapter
        /// calls it once to fill the cache.
        /// </summary>
        public Adapters.Controller CreateController()
        {
            return new Adapters.Controller(base.Controller.Url);
        }

        public override void Dispose()
        {
            // The base object is disposed before the lock is taken and the cached adapters are
            // released.
            base.Dispose();
            try
            {
                // Waits without limit for the writer lock, so no getter can create an adapter
                // while teardown is running.
                this._lock.AcquireWriterLock(-1);
                if (this._controller != null)
                {
                    this._controller.Dispose();
                    // Each field is reset to null after disposal, so a later getter call builds a
                    // new adapter.
                    this._controller = null;
                }
                if (this._ioSystem != null)
                {
                    this._ioSystem.Dispose();
                    this._ioSystem = null;
                }
                if (this._rapid != null)
                {
                    this._rapid.Dispose();
                    this._rapid = null;
                }
                if (this._uas != null)
                {
                    this._uas.Dispose();
                    this._uas = null;
                }
                // The pools are disposed after the single adapters, still under the writer lock.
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

        public ObjectPool<IDataAdapter, Url> DataPool
        {
            get
            {
                return this._dataPool;
            }
        }

        public Adapters.Controller ControllerAdapter
        {
            get
            {
                Adapters.Controller controller;
                try
                {
                    // Readers share the lock, so once the adapter exists, concurrent callers
                    // return it without blocking each other.
                    this._lock.AcquireReaderLock(this._timeout);
                    if (this._controller == null)
                    {
                        // UpgradeToWriterLock can release the reader lock while it waits, so
                        // another thread may create the adapter in between. The second null check
                        // stops a duplicate from being built.
                        this._lock.UpgradeToWriterLock(this._timeout);
                        if (this._controller == null)
                        {
                            this._controller = this.CreateController();
                        }
                    }
                    controller = this._controller;
                }
                finally
                {
                    // ReleaseLock drops whichever lock is held, reader or upgraded writer, in one
                    // call.
                    this._lock.ReleaseLock();
                }
                return controller;
            }
        }

        /// <summary>
        /// Explicit interface member that routes to ControllerAdapter, so interface callers get the
        /// same cached instance.
        /// </summary>
        IControllerAdapter IAdapterCache.Controller
        {
            get
            {
                return this.ControllerAdapter;
            }
        }

        public ObjectPool<Adapters.ConfigType, Url> ConfigTypePool
        {
            get
            {
                return this._typePool;
            }
        }

        public ObjectPool<Adapters.IOBus, Url> BusPool
        {
            get
            {
                return this._busPool;
            }
        }

        public ObjectPool<Adapters.IOSignal, Url> SignalPool
        {
            get
            {
                return this._iosPool;
            }
        }

        /// <summary>
        /// Same lazy pattern as ControllerAdapter, but built from the URL stored at construction.
        /// </summary>
        public Adapters.IOSystem IOSystem
        {
            get
            {
                Adapters.IOSystem system;
                try
                {
                    this._lock.AcquireReaderLock(this._timeout);
                    if (this._ioSystem == null)
                    {
                        this._lock.UpgradeToWriterLock(this._timeout);
                        if (this._ioSystem == null)
                        {
                            this._ioSystem = new Adapters.IOSystem(this._url);
                        }
                    }
                    system = this._ioSystem;
                }
                finally
                {
                    this._lock.ReleaseLock();
                }
                return system;
            }
        }

        public ObjectPool<Adapters.Module, Url> ModulePool
        {
            get
            {
                return this._modulePool;
            }
        }

        public ObjectPool<IObjectBrowserAdapter, Url> ObjectBrowserPool
        {
            get
            {
                return this._obPool;
            }
        }

        /// <summary>
        /// Lazy; created once from the controller's URL at the time of the first read.
        /// </summary>
        public Adapters.Rapid Rapid
        {
            get
            {
                Adapters.Rapid rapid;
                try
                {
                    this._lock.AcquireReaderLock(this._timeout);
                    if (this._rapid == null)
                    {
                        this._lock.UpgradeToWriterLock(this._timeout);
                        if (this._rapid == null)
                        {
                            this._rapid = new Adapters.Rapid(base.Controller.Url);
                        }
                    }
                    rapid = this._rapid;
                }
                finally
                {
                    this._lock.ReleaseLock();
                }
                return rapid;
            }
        }

        public ObjectPool<Adapters.IOUnit, Url> UnitPool
        {
            get
            {
                return this._unitPool;
            }
        }

        /// <summary>
        /// Lazy; created once, and used by LocalUserContext for logon and logoff.
        /// </summary>
        public Adapters.Uas UasAdapter
        {
            get
            {
                Adapters.Uas uas;
                try
                {
                    this._lock.AcquireReaderLock(this._timeout);
                    if (this._uas == null)
                    {
                        this._lock.UpgradeToWriterLock(this._timeout);
                        if (this._uas == null)
                        {
                            this._uas = new Adapters.Uas(base.Controller.Url);
                        }
                    }
                    uas = this._uas;
                }
                finally
                {
                    this._lock.ReleaseLock();
                }
                return uas;
            }
        }
    }
}
