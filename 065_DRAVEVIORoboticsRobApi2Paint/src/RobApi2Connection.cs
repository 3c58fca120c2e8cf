/*
 * Entry point that owns one RwsTransport and exposes each functional area of the controller as a
 * domain object. Each domain is built from that shared transport on first access. SetupDomains
 * only registers Lazy factories; each factory logs any construction exception and rethrows it.
 * InfoStream instead uses a plain null check. The transport's connection-state changes are cached
 * in ConnectionState and passed on through this class's own ConnectionChanged event on the thread
 * pool. The transport subscription is held only while at least one handler is attached. Dispose
 * releases the transport once; the small exception classes and the set-once transport factory
 * holder are declared alongside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.RobApi2.Paint.Controller;
using DRAVEVIO.Robotics.RobApi2.Paint.FileServices;
using DRAVEVIO.Robotics.RobApi2.Paint.InfoStream;
using DRAVEVIO.Robotics.RobApi2.Paint.IoSystem;
using DRAVEVIO.Robotics.RobApi2.Paint.Mastership;
using DRAVEVIO.Robotics.RobApi2.Paint.Panel;
using DRAVEVIO.Robotics.RobApi2.Paint.Rapid;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    public class RobApi2Connection : IDisposable
    {
      
        /// <summary>
        /// Shared by every domain; Dispose disposes it and sets it to null.
        /// </summary>
        private RwsTransport _transport;
        private Lazy<IoSystemDomain> _ioSystemDomain;
        private Lazy<PaintDomain> _paintDomain;
        private Lazy<RapidDomain> _rapidDomain;
        private Lazy<MastershipDomain> _mastershipDomain;
        /// <summary>
        /// Makes Dispose run its body only once.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Written only by the transport event handler, which is attached only while
        /// ConnectionChanged has subscribers, so it keeps its default until then.
        /// </summary>
        private RobApi2ConnectionState _connectionState;
        private Lazy<ControllerDomain> _controllerDomain;
        private Lazy<PanelDomain> _panelDomain;
        private Lazy<FileServicesDomain> _fileServiceDomain;
        private InfoStreamDomain _infoStream;

        /// <summary>
        /// Takes the transport factory directly instead of reading it from TransportFactoryFactory.
        /// </summary>
        internal RobApi2Connection(string host, string userName, string password, ITransportFactory factory)
        {
            _transport = new RwsTransport(host, userName, password, factory);
          
            SetupDomains();
        }

        /// <summary>
        /// Uses whatever factory TransportFactoryFactory currently holds, and port 80 unless
        /// another is given.
        /// </summary>
        public RobApi2Connection(string host, string userName, string password, int port = 80)
        {
            _transport = new RwsTransport(host, userName, password, TransportFactoryFactory.GetCurrent(), port);
            SetupDomains();
        }

        /// <summary>
        /// No domain is built here; each factory runs on the first read of its property.
        /// </summary>
        private void SetupDomains()
        {
            // With a thread-safe Lazy, the factory runs at most once; if it throws, the exception
            // is cached and rethrown on every later access without another attempt.
            _ioSystemDomain = new Lazy<IoSystemDomain>(() =>
            {
                try
                {
                    return new IoSystemDomain(_transport);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    throw;
                }
            }, true);
           
            // Paint, Controller, Panel and FileServices domains also receive this connection,
            // alongside the transport.
            _paintDomain = new Lazy<PaintDomain>(() =>
            {
                try
                {
                    return new PaintDomain(_transport, this);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    throw;
                }
            }, true);

            _rapidDomain = new Lazy<RapidDomain>(() =>
            {
                try
                {
                    return new RapidDomain(_transport);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    throw;
                }
            }, true);
            _mastershipDomain = new Lazy<MastershipDomain>(() =>
            {
                try
                {
                    return new MastershipDomain(_transport);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    throw;
                }
            }, true);
            _controllerDomain = new Lazy<ControllerDomain>(() =>
            {
                try
                {
                    return new ControllerDomain(_transport,this);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    throw;
                }
            });
            _panelDomain = new Lazy<PanelDomain>(() =>
            {
                try
                {
                    return new PanelDomain(_transport, this);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    throw;
                }
            });
            _fileServiceDomain = new Lazy<FileServicesDomain>(() =>
            {
                try
                {
                    return new FileServicesDomain(_transport, this);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    throw;
                }
            });
        }

        /// <summary>
        /// Connection state changed event
        /// </summary>
        public event EventHandler<ConnectionChangedEventArgs> ConnectionChanged
        {
            add
            {
                // The first handler also hooks the transport's event; later handlers are only
                // added to the local list.
                if (_connectionChanged == null || _connectionChanged.GetInvocationList().Any() == false)
                {
                    _connectionChanged += value;
                    _transport.ConnectionChanged += _transport_ConnectionChanged;
                }
                else
                {
                    _connectionChanged += value;
                }
            }
            remove
            {
                // Once the last handler is removed, the transport hook is dropped as well, so
                // ConnectionState stops updating.
                _connectionChanged -= value;
                if (_connectionChanged == null || _connectionChanged.GetInvocationList().Any() == false)
                {
                    _transport.ConnectionChanged -= _transport_ConnectionChanged;
                }
            }
        }
        /// <summary>
        /// Private backing delegate for the custom add and remove accessors above.
        /// </summary>
        private event EventHandler<ConnectionChangedEventArgs> _connectionChanged;

        /// <summary>
        /// Returns the <see cref="RobApi2ConnectionState"/> for the connection.
        /// </summary>
        public RobApi2ConnectionState ConnectionState
        {
            get { return _connectionState; }
        }

        /// <summary>
        /// Returns the subscription details for the connection.
        /// </summary>
        /// <returns></returns>
        public IList<string> GetSubscriptionDetails()
        {
            return _transport.GetSubscriptionDetails();
        }

        /// <summary>
        /// The state is cached at once on the transport's thread, while subscribers are invoked
        /// later on the thread pool.
        /// </summary>
        void _transport_ConnectionChanged(object sender, ConnectionChangedEventArgs e)
        {
            _connectionState = e.ConnectionState;
            Task.Run(() =>
            {
                _connectionChanged?.Invoke(this, e);
            });
        }

        /// <summary>
        /// Gets the <see cref="IoSystemDomain"/>.
        /// </summary>
        public IoSystemDomain IoSystem
        {
            get
            {
                return _ioSystemDomain.Value;
            }
        }

        /// <summary>
        /// Gets the <see cref="PaintDomain"/>.
        /// </summary>
        public PaintDomain Paint
        {
            get
            {
                return _paintDomain.Value;
            }
        }



        /// <summary>
        /// Gets the <see cref="InfoStreamDomain"/>.
        /// </summary>
        public InfoStreamDomain InfoStream
        {
            // Built on first access with a null check and no locking, unlike the Lazy domains.
            get
            {
                if (_infoStream == null)
                {
                    _infoStream = new InfoStreamDomain(_transport);
                }
                return _infoStream;
            }
        }

        /// <summary>
        /// Gets the <see cref="PanelDomain"/>.
        /// </summary>
        public PanelDomain Panel
        {
            get
            {
                return _panelDomain.Value;
            }
        }

        /// <summary>
        /// Gets the <see cref="RapidDomain"/>.
        /// </summary>
        public RapidDomain Rapid
        {
            get
            {
                return _rapidDomain.Value;
            }
        }

        /// <summary>
        /// Gets the <see cref="ControllerDomain"/>.
        /// </summary>
        public ControllerDomain Controller
        {
            get
            {
                return _controllerDomain.Value;
            }
        }

        /// <summary>
        /// Gets the <see cref="MastershipDomain"/>.
        /// </summary>
        public MastershipDomain Mastership
        {
            get
            {
                return _mastershipDomain.Value;
            }
        }



        public FileServicesDomain FileServiceDomain
        {
            get { return _fileServiceDomain.Value; }
        }

        /// <summary>
        /// Lets the virual controller act RobAPI 1 is online
        /// </summary>
        public void RobApi1Online()
        {
            // Tells the transport it is online, then restarts the connection only when the
            // transport state is Unknown or Error.
            Logger.LogDebugMessage(nameof(RobApi2Connection), "RobAPI1Online");
            this._transport.RobAPIOnline();
            if (_transport.ConnectionState == RobApi2ConnectionState.Unknown || _transport.ConnectionState == RobApi2ConnectionState.Error)
                _transport.RestartConnection();
        }

        /// <summary>
        /// Lets the virual controller act RobAPI 1 is offline
        /// </summary>
        public void RobApi1Offline()
        {
            // Restarts the connection unconditionally before the transport is told it is offline.
            Logger.LogDebugMessage(nameof(RobApi2Connection), "RobAPI1Offline");
           this._transport.RestartConnection();
            this._transport.RobAPIOffline();
        }

        /// <summary>
        /// Tests the connection to the virtual controller
        /// </summary>
        /// <returns></returns>
        public async Task<bool> IsConnectedAsync()
        {
            // Sends a GET to the root path; a non-success status gives false, and any exception is
            // logged and also gives false.
            try
            {

                using (var result = await _transport.GetAsync("/"))
                {
                    return result.IsSuccessStatusCode;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// When disposing is true the managed transport is released; a second call returns at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                if (_transport != null)
                {
                    _transport.Dispose();
                    _transport = null;
                }
            }

            _disposed = true;
        }

        /// <summary>
        /// Public dispose runs the full path and tells the garbage collector not to finalize this
        /// object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Connection error that, unlike the two exceptions below, can also carry an inner exception.
    /// </summary>
    public class RobApi2ConnectionException : Exception
    {
        public RobApi2ConnectionException(string message) : base(message)
        {
        }
        public RobApi2ConnectionException(string message, Exception ex) : base(message, ex)
        {
        }
    }

    public class RobApi2Exception : Exception
    {
        public RobApi2Exception(string message) : base(message)
        {
        }
    }

    public class RobApi2NotWorkingCorrectlyException : Exception
    {
        public RobApi2NotWorkingCorrectlyException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Static holder of the factory the public RobApi2Connection constructor uses.
    /// </summary>
    public class TransportFactoryFactory
    {
        private static ITransportFactory _current;

        /// <summary>
        /// Returns null until SetCurrent has been called, and the public constructor passes that
        /// value on as it is.
        /// </summary>
        internal static ITransportFactory GetCurrent()
        {
            return _current;
        }

        /// <summary>
        /// Only the first factory is stored; later calls are ignored, even with a different
        /// factory.
        /// </summary>
        internal static void SetCurrent(TransportFactory transportFactory)
        {
            if (_current == null)
            {
                _current = transportFactory;
            }
        }
    }
}
